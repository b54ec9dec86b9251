/*
 * Loads TestOrder rows whose Name matches a Like condition, ordered by Amount, with a second
 * condition on Active. GetResults fills both parameters on a new query and then calls LoadAll.
 * nn_SaveQueryData hands them over under the names Name and Active, after the base parameters.
 */
using System;
using Norrinex.ORMapper.Base;

namespace Tests.Model
{
	/// <summary>
	/// Declared query: the orders whose name is like Name, optionally only the (in)active ones.
	/// </summary>
	[QueryProcedure("GetTestOrders", OrderBy = "Amount", MaxRows = 0)]
	[System.ComponentModel.ToolboxItem(false)]
	public class GetTestOrders : QueryProcedure<TestOrder>
	{
		#region " Constructor "

		public GetTestOrders() : base()
		{
		}

		#endregion

		#region " Parameters "

		private string _fld__Name;
		[QueryCondition(QueryCondition.Like, ConditionField = "Name")]
		[StringValue(Length = 50)]
		public virtual string Name
		{
			get
			{
				return _fld__Name;
			}
			set
			{
				_fld__Name = value;
			}
		}
		private bool? _fld__Active;
		/// <summary>
		/// This condition is marked Optional and the value is nullable, so callers may pass null
		/// for Active.
		/// </summary>
		[QueryCondition(QueryCondition.Equal, ConditionField = "Active", Optional = true)]
		[BooleanValue(Nullable = true)]
		public virtual bool? Active
		{
			get
			{
				return _fld__Active;
			}
			set
			{
				_fld__Active = value;
			}
		}

		#endregion

		#region " Set Parameters "

		protected override void nn_SaveQueryData(Norrinex.ORMapper.Base.OdbQuerySerialization serInfo)
		{
			base.nn_SaveQueryData(serInfo);
			serInfo.SetValue("Name", this, _fld__Name, _fld__Name, typeof(string));
			// Active goes through BooleanValueAttribute.SaveAsBool, as TestOrder saves its own
			// Active column, while Name is passed unconverted.
			serInfo.SetValue("Active", this, BooleanValueAttribute.SaveAsBool(_fld__Active), BooleanValueAttribute.SaveAsBool(_fld__Active), typeof(bool));
		}

		#endregion

		#region " Get Results "

		public static GetTestOrders GetResults(string p__Name, bool? p__Active)
		{
			GetTestOrders query = new GetTestOrders();
			query.Name = p__Name;
			query.Active = p__Active;
			// LoadAll runs only after both parameters are set; the query object itself is returned
			// as the result holder.
			query.LoadAll();
			return query;
		}

		#endregion
	}
}
