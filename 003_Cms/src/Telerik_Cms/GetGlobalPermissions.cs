/*
 * Runs a stored-procedure query for GlobalPermissions rows whose Application equals a given name.
 * GetResults fills that single parameter and loads all matches into the query object it returns.
 * nn_SaveQueryData passes the parameter value to the data layer, and a companion designer class
 * exposes the query type to the toolbox.
 */
using Norrinex.ORMapper.Base;
using System;
using System.Web;

namespace Telerik.Cms
{
	[System.ComponentModel.ToolboxItem(false),
	QueryProcedureAttribute("GetGlobalPermissions", ProcedureName="sf_GetGlobalPermissions")]
	public class GetGlobalPermissions : QueryProcedure<GlobalPermissions>
	{
		public GetGlobalPermissions()
		{
		}

		#region Parameters

		string _fld__Application;
		[QueryConditionAttribute(QueryCondition.EqualTo, ConditionField="Application")]
		[StringValueAttribute(Length=50)]
		public virtual string Application
		{
			get{return _fld__Application;}
			set
			{
				_fld__Application = value;
			}
		}

		#endregion
		protected override void nn_SaveQueryData(OdbQuerySerialization serInfo)
		{
			base.nn_SaveQueryData (serInfo);
			// The parameter has no original value, so the current one fills both the current and
			// original slots.
			serInfo.SetValue("Application", this, _fld__Application, _fld__Application, typeof(string));
		}

		public static GetGlobalPermissions GetResults(String p__Application)
		{
			GetGlobalPermissions _q = new GetGlobalPermissions();
			_q.Application = p__Application;
			_q.LoadAll();
			return _q;
		}
	}

	[System.ComponentModel.ToolboxItem(typeof(Norrinex.ORMapper.Base.Designer.QueryToolBoxItem))]
	public class GetGlobalPermissions_TB:Norrinex.ORMapper.Base.Designer.Query
	{
		public override System.Type ActualType()
		{
			return typeof(GetGlobalPermissions);
		}
	}
}
