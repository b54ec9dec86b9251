/*
 * Query for CmsPage rows that runs through sf_GetRootPages ordered by Ordinal, with an optional
 * Application filter. The __DBNull property ties a NullValue equality condition to the ParentID
 * field. GetResults needs only the application, sets it, calls LoadAll and returns the loaded
 * query.
 */
using System;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Base.Special;
using Norrinex.ORMapper.Application;

namespace Telerik.Cms
{
	[QueryProcedure("GetRootPages", ProcedureName = "sf_GetRootPages", OrderBy = "Ordinal")]
	[System.ComponentModel.ToolboxItem(false)]
	public class GetRootPages : QueryProcedure<CmsPage>
	{
		#region " Constructor "

		public GetRootPages() : base()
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
		/// <summary>
		/// Never assigned inside this class, so it stays null unless a caller sets it.
		/// </summary>
		private System.DBNull _fld____DBNull;
		[NullValue]
		[QueryCondition(QueryCondition.Equal, ConditionField = "ParentID")]
		public virtual System.DBNull __DBNull
		{
			get
			{
				return _fld____DBNull;
			}
			set
			{
				_fld____DBNull = value;
			}
		}

		#endregion

		#region " Set Parameters "

		protected override void nn_SaveQueryData(Norrinex.ORMapper.Base.OdbQuerySerialization serInfo)
		{
			base.nn_SaveQueryData(serInfo);
			// Only Application is passed to the serializer here, after the base values.
			serInfo.SetValue("Application", this, _fld__Application, _fld__Application, typeof(string));
		}

		#endregion

		#region " Get Results "

		public static GetRootPages GetResults(string p__Application)
		{
			GetRootPages query = new GetRootPages();
			query.Application = p__Application;
			query.LoadAll();
			return query;
		}

		#endregion
	}
}
