using System;

namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// A declared query: [QueryProcedure] on the derived class names it, its [QueryCondition]
	/// parameters are the conditions, and the generated nn_SaveQueryData saves their values.
	/// </summary>
	public class QueryProcedure<T> : QueryBase<T>
	{
		public QueryProcedure()
		{
		}
	}
}
