/*
 * Query for CmsPage rows that runs through sf_GetAllPages ordered by DateModified, with an
 * optional Application filter. GetResults sets the filter, calls LoadAll and returns the loaded
 * query.
 */
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Application;

namespace Telerik.Cms
{
	[QueryProcedure("GetAllPages", ProcedureName = "sf_GetAllPages", OrderBy = "DateModified")]
	[System.ComponentModel.ToolboxItem(false)]
	public class GetAllPages : QueryProcedure<CmsPage>
	{
		#region " Constructor "

		public GetAllPages() : base()
		{
		}

		#endregion

		#region " Parameters "

		private string _fld__Application;
		[QueryCondition(QueryCondition.Equal, ConditionField = "Application", Optional = true)]
		[StringValue(Length = 50)]
		public virtual string Application
		{
			get
			{
				return _fld__Application;
			}
			set
			{
				_fld__Application = value;
			}
		}

		#endregion

		#region " Set Parameters "

		protected override void nn_SaveQueryData(Norrinex.ORMapper.Base.OdbQuerySerialization serInfo)
		{
			base.nn_SaveQueryData(serInfo);
			// The base class writes its values first; Application then fills both value slots.
			serInfo.SetValue("Application", this, _fld__Application, _fld__Application, typeof(string));
		}

		#endregion

		#region " Get Results "

		public static GetAllPages GetResults(string p__Application)
		{
			GetAllPages query = new GetAllPages();
			query.Application = p__Application;
			query.LoadAll();
			return query;
		}

		#endregion
	}
}
