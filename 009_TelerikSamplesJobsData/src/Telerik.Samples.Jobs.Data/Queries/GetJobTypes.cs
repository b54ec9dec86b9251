/*
 * Defines a query that returns JobType records, whose attribute names the stored procedure
 * sf_Job_GetJobTypes and ordering by Type. GetResults builds the query and loads every row.
 * GetJobTypes_TB reports the query's type for the toolbox. GetJobTypes_WB exposes the query to web
 * pages.
 */
using Norrinex.ORMapper.Base;
using System.ComponentModel;
using Telerik.Samples.Jobs.Data;
using System;
using Norrinex.ORMapper.WebBinding;
using System.Web.UI;
using System.ComponentModel.Design;
using Norrinex.ORMapper.WebBinding.Design;
using Norrinex.ORMapper.Base.Designer;


namespace Telerik.Samples.Jobs.Data.Queries
{
#region QueryBase
	[ToolboxItem(false),QueryProcedure("GetJobTypes",OrderBy="Type",ProcedureName="sf_Job_GetJobTypes",WebBinder=true)]
	public class GetJobTypes : QueryProcedure<JobType>
#endregion QueryBase
	{
	  #region OnSaveQueryData
    protected override void nn_SaveQueryData(OdbQuerySerialization serInfo)
    {
      // Adds nothing of its own and defers entirely to the base serialization.
      base.nn_SaveQueryData(serInfo);
    }
      #endregion onsave

		public static GetJobTypes GetResults()
		{
			GetJobTypes retVal = new GetJobTypes();
			
			// Loads all rows before returning, so callers receive a query that is already filled.
			retVal.LoadAll();
			
			return retVal;
		}

  }

#region QueryToolBoxItem
  [ToolboxItem(typeof(QueryToolBoxItem))]
  public class GetJobTypes_TB : Query
  {
    public override Type ActualType()
    {
      // Tells the toolbox item which concrete query class it stands for.
      return typeof(GetJobTypes);
    }
  }
  #endregion ToolBox

#region WebProxy
  [ToolboxData("<{0}:GetJobTypes_WB runat=server></{0}:GetJobTypes_WB>")]
  [Designer(typeof(WebQueryDesigner),typeof(IDesigner))]
  public class GetJobTypes_WB : WebQuery
  {
    [Browsable(false)]
    public GetJobTypes Query
    {
      get { return (GetJobTypes)this.BaseQuery; }
      set { BaseQuery = value; }
    }

    protected override IOdbView CreateInstance()
    {
      // Returns a JobType row instance, not the GetJobTypes query that Query exposes.
      return (new JobType());
    }
  }
#endregion QueryWebProxy
}
