using System;
using Norrinex.ORMapper.Base;

namespace Tests.Model
{
	/// <summary>
	/// Declared query whose parameter is an int compared with the bool column Active, as the polls queries do; one row at most.
	/// </summary>
	[QueryProcedure("GetOrdersByFlag", OrderBy = "Name", MaxRows = 1)]
	public class GetOrdersByFlag : QueryProcedure<TestOrder>
	{
		/// <summary>
		/// Defaults to 0, so a query whose Active is never set still compares the column with 0.
		/// </summary>
		private int _fld__Active;
		[QueryCondition(QueryCondition.Equal, ConditionField = "Active")]
		[IntegerValue]
		public virtual int Active
		{
			get { return _fld__Active; }
			set { _fld__Active = value; }
		}

		protected override void nn_SaveQueryData(Norrinex.ORMapper.Base.OdbQuerySerialization serInfo)
		{
			base.nn_SaveQueryData(serInfo);
			// Converted as an integer, not with BooleanValueAttribute.SaveAsBool as GetTestOrders
			// does.
			serInfo.SetValue("Active", this, IntegerValueAttribute.ValueToDS(_fld__Active), IntegerValueAttribute.ValueToDS(_fld__Active), typeof(int));
		}
	}
}
