/*
 * Runs a stored-procedure query that returns EditorOptionsControl rows matching a control ID and,
 * as an optional condition, a property name. Callers normally use GetResults, which fills both
 * parameters and then loads every matching row into the query object it returns. nn_SaveQueryData
 * is what hands the two parameter values to the data layer. A companion designer class exposes the
 * query type to the toolbox, while the query class itself is hidden there.
 */
using Norrinex.ORMapper.Base;
using System;
using System.Web;

namespace Telerik.Cms
{
	[System.ComponentModel.ToolboxItem(false),
	QueryProcedureAttribute("EditorOprionsById", ProcedureName="sf_EditorOptionsById")]
	public class EditorOprionsById : QueryProcedure<EditorOptionsControl>
	{
		public EditorOprionsById()
		{
		}

		#region Parameters

		Guid _fld__ControlID;
		[QueryConditionAttribute(QueryCondition.EqualTo, ConditionField="ControlID")]
		[GuidValueAttribute]
		public virtual Guid ControlID
		{
			get{return _fld__ControlID;}
			set
			{
				_fld__ControlID = value;
			}
		}

		string _fld__PropertyName;
		[QueryConditionAttribute(QueryCondition.EqualTo, ConditionField="PropertyName", Optional=true)]
		[StringValueAttribute(Length=50)]
		public virtual string PropertyName
		{
			get{return _fld__PropertyName;}
			set
			{
				_fld__PropertyName = value;
			}
		}

		#endregion
		protected override void nn_SaveQueryData(OdbQuerySerialization serInfo)
		{
			base.nn_SaveQueryData (serInfo);
			// Query parameters have no original value to track, so the current value is passed in
			// both the current and original slots.
			serInfo.SetValue("ControlID", this, GuidValueAttribute.ValueToDS(_fld__ControlID), GuidValueAttribute.ValueToDS(_fld__ControlID), typeof(Guid));
			serInfo.SetValue("PropertyName", this, _fld__PropertyName, _fld__PropertyName, typeof(string));
		}

		public static EditorOprionsById GetResults(Guid p__ControlID, String p__PropertyName)
		{
			EditorOprionsById _q = new EditorOprionsById();
			_q.ControlID = p__ControlID;
			_q.PropertyName = p__PropertyName;
			_q.LoadAll();
			return _q;
		}
	}

	[System.ComponentModel.ToolboxItem(typeof(Norrinex.ORMapper.Base.Designer.QueryToolBoxItem))]
	public class EditorOprionsById_TB:Norrinex.ORMapper.Base.Designer.Query
	{
		public override System.Type ActualType()
		{
			return typeof(EditorOprionsById);
		}
	}
}
