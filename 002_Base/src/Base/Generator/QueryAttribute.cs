using System;

namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// Marks a query class. The attribute is inherited, so every class derived from
	/// QueryBase&lt;T&gt; is registered as a query; its name is the class name unless given.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class QueryAttribute : Attribute
	{
		private string queryName;

		public QueryAttribute()
		{
		}

		public QueryAttribute(string queryName)
		{
			this.queryName = queryName;
		}

		public string QueryName
		{
			get { return queryName; }
			set { queryName = value; }
		}
	}
}
