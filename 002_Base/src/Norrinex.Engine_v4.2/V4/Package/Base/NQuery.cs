namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// Un element al query-ului
	/// </summary>
	public class QueryElement
	{
		/// <summary>
		/// Expresia NPath pentru membru in cauza
		/// </summary>
		public string Path;
		/// <summary>
		/// Daca legatura se face prin and sau or
		/// </summary>
		public bool ConditionOr;
		/// <summary>
		/// valoarea cu care se compara elementul
		/// </summary>
		public object ConditionValue;
		/// <summary>
		/// Conditia pentru element
		/// </summary>
		public QueryCondition Condition;
	}
}
