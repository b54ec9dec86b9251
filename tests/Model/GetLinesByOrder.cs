using System;
using Norrinex.ORMapper.Base;

namespace Tests.Model
{
	/// <summary>
	/// Declared query: the lines of an order; Guid.Empty (stored as NULL) gives the lines of no order,
	/// as the CMS's GetPages gives the root pages.
	/// </summary>
	[QueryProcedure("GetLinesByOrder", OrderBy = "Text")]
	public class GetLinesByOrder : QueryProcedure<TestLine>
	{
		/// <summary>
		/// Guid.Empty is the default, so a query whose OrderID is never set asks for the lines of
		/// no order.
		/// </summary>
		private Guid _fld__OrderID;
		[QueryCondition(QueryCondition.Equal, ConditionField = "OrderID")]
		[GuidValue]
		public virtual Guid OrderID
		{
			get { return _fld__OrderID; }
			set { _fld__OrderID = value; }
		}

		protected override void nn_SaveQueryData(Norrinex.ORMapper.Base.OdbQuerySerialization serInfo)
		{
			base.nn_SaveQueryData(serInfo);
			// The converted value goes in as both current and original, since a query parameter
			// has no loaded value to compare with.
			serInfo.SetValue("OrderID", this, GuidValueAttribute.ValueToDS(_fld__OrderID), GuidValueAttribute.ValueToDS(_fld__OrderID), typeof(Guid));
		}
	}
}
