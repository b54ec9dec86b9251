/*
 * Query over CmsPage rows that runs through the sf_CmsPages procedure with Application as its only
 * parameter. GetResults creates the query, sets Application and calls LoadAll before returning it,
 * so callers receive a loaded query.
 */
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Application;

namespace Telerik.Cms
{
	[QueryProcedure("CmsPages", ProcedureName = "sf_CmsPages", WebBinder = true)]
	[System.ComponentModel.ToolboxItem(false)]
	public class CmsPages : QueryProcedure<CmsPage>
	{
		#region " Constructor "

		public CmsPages() : base()
		{
		}

		#endregion

		#region " Parameters "

		private string _fld__Application;
		[StringValue(Length = 50)]
		[QueryCondition(QueryCondition.Equal, ConditionField = "Application", Optional = true)]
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
			// The base values are written first; Application is an optional equality condition and
			// fills both value slots.
			serInfo.SetValue("Application", this, _fld__Application, _fld__Application, typeof(string));
		}

		#endregion

		#region " Get Results "

		public static CmsPages GetResults(string p__Application)
		{
			CmsPages query = new CmsPages();
			query.Application = p__Application;
			query.LoadAll();
			return query;
		}

		#endregion
	}
}
