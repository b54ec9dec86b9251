using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Data;

using Norrinex.ORMapper;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Design;
using Norrinex.ORMapper.Base.Designer;
using Norrinex.ORMapper.DataProviders;
using Norrinex.ORMapper.WebBinding;
using Norrinex.ORMapper.WebBinding.Design;
using Norrinex.ORMapper.WebBinding.WebControls;
using Norrinex.ORMapper.FieldFormatter;

using Telerik.Samples.Jobs.Data.Queries;

namespace Telerik.Samples.Jobs.Data
{
	// JOBS FILTER CLASS

	/// <summary>
	/// Query class Telerik.Samples.Jobs.Data.JobsFilter
	/// </summary>
	public class JobsFilter : Query<Job>
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="Telerik.Samples.Jobs.Data.JobsFilter" /> class
        /// </summary>
		public JobsFilter() {
		}
	}

	// JOB LIST SUMMARY CLASS

	/// <summary>
	/// Query class Telerik.Samples.Jobs.Data.JobListSummary
	/// </summary>
    public class JobListSummary : Query<JobListSummary_View>
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="Telerik.Samples.Jobs.Data.JobListSummary" /> class
        /// </summary>
		public JobListSummary() {
		}
	}
  
	// JOB WEB SOURCE CLASS

	/// <summary>
	/// WEB Querydefinition class Telerik.Samples.Jobs.Data.Job_WB
	/// </summary>
	[ToolboxData("<{0}:Job_WB runat=server></{0}:Job_WB>")]
	[Designer(typeof(WebRootDesigner))]
	public class Job_WB : Norrinex.ORMapper.WebBinding.WebRoot
	{
		/// <summary>
		/// Type of the Root View object returned. Set the DefaultObjectView Property of the Binding Manager to automatically create a new instance
		/// </summary>
		[Browsable(false)]
		public Job Root {
			get {
				return (Job)BaseItem;
			}
			set {
				BaseItem = value;
			}
		}
		/// <summary>
		/// Create a new instance of the root object
		/// </summary>
		/// <returns>new instance of root object</returns>
		protected override IOdbView CreateInstance() {
			return new Job();
		}
	}

}
namespace Telerik.Samples.Jobs.Data.Queries
{
	// Get Jobs Query class

	/// <summary>
	/// Query class Telerik.Samples.Jobs.Data.Queries.GetJobs
	/// </summary>
    [QueryProcedure("GetJobs", ProcedureName = "sf_Job_GetJobs", OrderBy="DatePosted DESC", WebBinder = true)]
	[ToolboxItem(false)]
	public class GetJobs : QueryProcedure<Job>
	{
		/// <summary>
		///  Active job flag. Search field for QueryConditionAttribute with ConditionType Equals
		/// </summary>
    [QueryConditionAttribute(QueryCondition.Equals, ConditionField = "Active", Optional = true)]
		[BooleanValue()]
		public virtual bool Active
		{
			get { return _fld__Active; }
			set { _fld__Active = value; }
		}
		private bool _fld__Active;

		/// <summary>
		///  Job category ID. Search field for QueryConditionAttribute with ConditionType Equals
		/// </summary>
    [QueryConditionAttribute(QueryCondition.Equals, ConditionField = "JobCategory_ID", Optional = true)]
		[LongValue()]
		public virtual long JobCategoryID
		{
			get { return _fld__JobCategoryID; }
			set { _fld__JobCategoryID = value; }
		}
		private long _fld__JobCategoryID;

        protected override void nn_SaveQueryData(OdbQuerySerialization serInfo)
        {
            base.nn_SaveQueryData(serInfo);

            serInfo.SetValue("Active", this, BooleanValueAttribute.SaveAsBool(this._fld__Active), BooleanValueAttribute.SaveAsBool(this._fld__Active), typeof(bool));
            serInfo.SetValue("JobCategoryID", this, LongValueAttribute.ValueToDS(this._fld__JobCategoryID), LongValueAttribute.ValueToDS(this._fld__JobCategoryID), typeof(long));
        }

		/// <summary>
		/// Load the query
		/// </summary>
		/// <param name="p__Active">Query parameter with name Active. Active job flag</param>
		/// <param name="p__JobCategoryID">Query parameter with name JobCategoryID. Job category ID</param>
		/// <returns>New query object</returns>
		public static GetJobs GetResults(bool p__Active, long p__JobCategoryID) {
			GetJobs t = new GetJobs();
			t.Active = p__Active;
			t.JobCategoryID = p__JobCategoryID;
			t.LoadAll();
			return t;
		}
	}

	/// <summary>
	/// Designer toolbox element for Query Telerik.Samples.Jobs.Data.Queries.GetJobs
	/// </summary>
    [ToolboxItem(typeof(Norrinex.ORMapper.Base.Designer.QueryToolBoxItem))]
	public class GetJobs_TB : Norrinex.ORMapper.Base.Designer.Query
	{
		/// <summary>
		/// Returns the type of the query
		/// </summary>
		/// <returns>Type of the query</returns>
		public override System.Type ActualType()
		{
			return typeof(GetJobs );
		}
	}

	/// <summary>
	/// WEB Querydefinition class Telerik.Samples.Jobs.Data.Queries.GetJobs
	/// </summary>
	[ToolboxData("<{0}:GetJobs_WB runat=server></{0}:GetJobs_WB>")]
	[Designer(typeof(WebQueryDesigner))]
	public class GetJobs_WB : WebQuery
	{
		/// <summary>
		/// Type of the Query Object used by the Binding Control
		/// </summary>
		[Browsable(false)]
		public GetJobs Query {
			get {
				return (GetJobs)BaseQuery;
			}
			set {
				BaseQuery = value;
			}
		}

		protected override IOdbView CreateInstance()
		{
			return new Job();
		}
	}

}
namespace Telerik.Samples.Jobs.Data
{
	// JOB CATEGORY WEB SOURCE CLASS

	/// <summary>
	/// WEB Querydefinition class Telerik.Samples.Jobs.Data.JobCategory_WB
	/// </summary>
	[ToolboxData("<{0}:JobCategory_WB runat=server></{0}:JobCategory_WB>")]
	[Designer(typeof(WebRootDesigner))]
	public class JobCategory_WB : Norrinex.ORMapper.WebBinding.WebRoot
	{
		/// <summary>
		/// Type of the Root View object returned. Set the DefaultObjectView Property of the Binding Manager to automatically create a new instance
		/// </summary>
		[Browsable(false)]
		public JobCategory Root {
			get {
				return (JobCategory)BaseItem;
			}
			set {
				BaseItem = value;
			}
		}
		/// <summary>
		/// Create a new instance of the root object
		/// </summary>
		/// <returns>new instance of root object</returns>
		protected override IOdbView CreateInstance() {
			return new JobCategory();
		}
	}

}
namespace Telerik.Samples.Jobs.Data.Queries {
	// Get Job Categories Query class

	/// <summary>
	/// Query class Telerik.Samples.Jobs.Data.Queries.GetJobCategories
	/// </summary>
    [QueryProcedure("GetJobCategories", ProcedureName = "sf_Job_GetJobCategories", OrderBy="Category", WebBinder = true)]
	[ToolboxItem(false)]
	public class GetJobCategories : QueryProcedure<JobCategory>
	{

        protected override void nn_SaveQueryData(OdbQuerySerialization serInfo)
        {
            base.nn_SaveQueryData(serInfo);
        }

		/// <summary>
		/// Load the query
		/// </summary>
		/// <returns>New query object</returns>
		public static GetJobCategories GetResults() {
			GetJobCategories t = new GetJobCategories();
			t.LoadAll();
			return t;
		}
	}

	/// <summary>
	/// Designer toolbox element for Query Telerik.Samples.Jobs.Data.Queries.GetJobCategories
	/// </summary>
    [ToolboxItem(typeof(Norrinex.ORMapper.Base.Designer.QueryToolBoxItem))]
	public class GetJobCategories_TB : Norrinex.ORMapper.Base.Designer.Query
	{
		/// <summary>
		/// Returns the type of the query
		/// </summary>
		/// <returns>Type of the query</returns>
		public override System.Type ActualType()
		{
			return typeof(GetJobCategories );
		}
	}

	/// <summary>
	/// WEB Querydefinition class Telerik.Samples.Jobs.Data.Queries.GetJobCategories
	/// </summary>
	[ToolboxData("<{0}:GetJobCategories_WB runat=server></{0}:GetJobCategories_WB>")]
	[Designer(typeof(WebQueryDesigner))]
	public class GetJobCategories_WB : WebQuery
	{
		/// <summary>
		/// Type of the Query Object used by the Binding Control
		/// </summary>
		[Browsable(false)]
		public GetJobCategories Query {
			get {
				return (GetJobCategories)BaseQuery;
			}
			set {
				BaseQuery = value;
			}
		}

		protected override IOdbView CreateInstance()
		{
			return new JobCategory();
		}
	}

}
namespace Telerik.Samples.Jobs.Data.Queries
{
	// JOB LIST SUMMARY VIEW CLASS

	/// <summary>
	/// Summary View Telerik.Samples.Jobs.Data.Queries.JobListSummary_View
	/// </summary>
	[DataSource(ManualUpgrade=true)]
    [NView(ViewName = "dbo.sf_Jobs_JobListSummary_View")]
	[SQLView("AS Select COUNT(ID) AS JobCount From sf_Jobs_Job Where Active=1")]
	public class JobListSummary_View : IOdbView
	{
		/// <summary>
		/// Default constructor default constructor which will construct all default constructed Groups
		/// </summary>
		public JobListSummary_View() {
			OdbClassHelper.ContructClass(this);
		}
		/// <summary>
		/// Globally accessible SQL data provider
		/// </summary>
		OdbDataProvider IOdbView.Provider {
			get {
				return nn_provider;
			}
		}
		/// <summary>
		/// Context that handles caching of different data features
		/// </summary>
		ObDataCache IOdbView.Cache {
			get {
				return nn_cache;
			}
		}
		OdbDataProvider nn_provider;
		ObDataCache nn_cache;

		/// <summary>
		/// Total number of jobs
		/// </summary>
		[IntegerValue(FieldName="JobCount")]
		public virtual int JobCount
		{
			get { return _fld__JobCount; }
			set { _fld__JobCount = value; }
		}
		private int _fld__JobCount;

		void IOdbView.Attach(OdbDataProvider provider, ObDataCache cache)
		{
			OdbClassHelper.AttachProvider(this, provider, cache, ref nn_provider, ref nn_cache);
		}
		IOdbView IOdbView.LoadDSData(OdbSerializationLoad serInfo)
		{
			nn_LoadDSData(serInfo);
			return OdbClassHelper.EndLoadClass(this, serInfo, ref nn_provider, ref nn_cache);
		}
		/// <summary>
		/// Allows custom code to load the dataset data
		/// </summary>
		protected virtual void nn_LoadDSData(OdbSerializationLoad serInfo) {
			_fld__JobCount = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("JobCount", false));
		}
		void IOdbView.LoadedDSData(GroupLoader loader)
		{
			nn_LoadedDSData(loader);
		}
		/// <summary>
		/// Allows custom code to post process the loaded data
		/// </summary>
		protected virtual void nn_LoadedDSData(GroupLoader loader) {
		}
		void IOdbView.SaveDSData(OdbSerializationSave serInfo)
		{
			OdbClassHelper.SaveClass(this, serInfo);
			nn_SaveDSData(serInfo);
		}
		/// <summary>
		/// Allows custom code to save the dataset data
		/// </summary>
		protected virtual void nn_SaveDSData(OdbSerializationSave serInfo) {
			serInfo.SetValue("JobCount", this, IntegerValueAttribute.ValueToDS(this._fld__JobCount), IntegerValueAttribute.ValueToDS(this._fld__JobCount), typeof(int));
		}
	}
}
