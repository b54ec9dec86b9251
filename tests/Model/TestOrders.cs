using Norrinex.ORMapper.Base;


namespace Tests.Model
{
	/// <summary>
	/// Ad hoc query over TestOrder: conditions are added with AndCondition / OrCondition.
	/// </summary>
	public class TestOrders : Query<TestOrder>
	{
		/// <summary>
		/// No conditions of its own; the caller adds each after construction.
		/// </summary>
		public TestOrders()
		{
		}
	}
}
