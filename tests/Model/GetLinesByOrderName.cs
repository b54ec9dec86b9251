/*
 * Finds the TestLine rows whose linked order has a given name. GetResults builds a new query, sets
 * OrderName and calls LoadAll. nn_SaveQueryData passes the base parameters first and then
 * OrderName under that name.
 */
using System;
using Norrinex.ORMapper.Base;

namespace Tests.Model
{
	/// <summary>
	/// Declared query through a link: the lines of the order named OrderName.
	/// </summary>
	[QueryProcedure("GetLinesByOrderName")]
	[System.ComponentModel.ToolboxItem(false)]
	public class GetLinesByOrderName : QueryProcedure<TestLine>
	{
		#region " Constructor "

		public GetLinesByOrderName() : base()
		{
		}

		#endregion

		#region " Parameters "

		private string _fld__OrderName;
		/// <summary>
		/// ConditionField follows the Order_lnk link of TestLine to the Name of TestOrder, so the
		/// filter tests the order row, not the line itself.
		/// </summary>
		[QueryCondition(QueryCondition.Equal, ConditionField = "Order_lnk.Name")]
		[StringValue(Length = 50)]
		public virtual string OrderName
		{
			get
			{
				return _fld__OrderName;
			}
			set
			{
				_fld__OrderName = value;
			}
		}

		#endregion

		#region " Set Parameters "

		protected override void nn_SaveQueryData(Norrinex.ORMapper.Base.OdbQuerySerialization serInfo)
		{
			base.nn_SaveQueryData(serInfo);
			// The raw field goes in as both current and original value, with no ValueToDS
			// conversion, so a null name is passed as null.
			serInfo.SetValue("OrderName", this, _fld__OrderName, _fld__OrderName, typeof(string));
		}

		#endregion

		#region " Get Results "

		public static GetLinesByOrderName GetResults(string p__OrderName)
		{
			GetLinesByOrderName query = new GetLinesByOrderName();
			query.OrderName = p__OrderName;
			query.LoadAll();
			return query;
		}

		#endregion
	}
}
