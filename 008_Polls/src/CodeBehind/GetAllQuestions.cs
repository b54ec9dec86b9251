/*
 * Declares a stored-procedure query that returns Question objects whose PollId matches the ID
 * property. It also declares a toolbox entry type whose ActualType points designers at the query
 * class.
 */
namespace Telerik.Polls
{
	using System;
	using Norrinex.ORMapper.Base;
	using Norrinex.ORMapper.Base.Designer;

	[QueryProcedure("GetAllQuestions", ProcedureName="sf_Polls_GetAllQuestions")]
	[System.ComponentModel.ToolboxItem(false)]
	public class GetAllQuestions : QueryProcedure<Question>
	{
		public GetAllQuestions() { }
		System.Guid _fld__ID;
		[QueryCondition(QueryCondition.Forward, ConditionField="PollId")]
		[GuidValue]
		public virtual System.Guid ID
		{
			get { return _fld__ID; }
			set { _fld__ID = value; }
		}
		protected override void nn_SaveQueryData(OdbQuerySerialization serInfo)
		{
			base.nn_SaveQueryData(serInfo);
			// Writes ID after the base class's data, so the saved query state carries the PollId
			// filter value.
			serInfo.SetValue(@"ID", this, _fld__ID, typeof(System.Guid));
		}
	}
	[System.ComponentModel.ToolboxItem(typeof(QueryToolBoxItem))]
	public class GetAllQuestions_TB : Query
	{
		public override Type ActualType()
		{
			return typeof(GetAllQuestions);
		}
	}
}
