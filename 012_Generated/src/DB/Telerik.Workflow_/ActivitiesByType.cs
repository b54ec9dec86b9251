namespace Telerik.Workflow
{
	using System;
	using System.ComponentModel;
	using System.CodeDom.Compiler;
	using Norrinex.ORMapper.Base;
	using Norrinex.ORMapper.Base.Designer;

	[ToolboxItem(false)]
	[QueryProcedure("ActivitiesByType", ProcedureName="sf_ActivitiesByType")]
	public class ActivitiesByType: QueryProcedure<PersistedActivity>
	{

		private Nullable<ActivityExecutionStatus> _fld__Status;
		private String _fld__Type;

        // ActivitiesByType - Constructor
		[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		public ActivitiesByType()
		{
		}

		[EnumValue]
		[QueryCondition(QueryCondition.ByValueCompare, ConditionField="Status")]
		public virtual Nullable<ActivityExecutionStatus> Status
		{
			get
			{
				return _fld__Status;
			}
			set
			{
				_fld__Status = value;
			}
		}

		[StringValue(Length = 256)]
		[QueryCondition(QueryCondition.ByValueCompare, ConditionField="Type")]
		public virtual String Type
		{
			get
			{
				return _fld__Type;
			}
			set
			{
				_fld__Type = value;
			}
		}

		[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		protected override void nn_SaveQueryData(OdbQuerySerialization serInfo) {
			base.nn_SaveQueryData(serInfo);
			serInfo.SetValue("Status", this, _fld__Status.HasValue ? (object)(int)(byte)_fld__Status.Value : null, typeof(int));
			serInfo.SetValue("Type", this, _fld__Type, typeof(String));
		}

	}

	[ToolboxItem(typeof(QueryToolBoxItem))]
	public class ActivitiesByType_TB: Query
	{

		[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		public override Type ActualType() {
			return typeof(ActivitiesByType);
		}

		[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		public ActivitiesByType_TB() {
		}

	}

}
