using System;

namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// Comparison used by a query condition
	/// </summary>
	public enum QueryCondition
	{
		/// <summary>
		/// Starts at 1, so the default value 0 names no comparison.
		/// </summary>
		EQ = 1,
		NE = 2,
		LT = 3,
		LE = 4,
		GT = 5,
		GE = 6,
		Like = 7,
		Null = 8,
		NotNull = 9,

		// The names the query classes use for the same comparisons
		Equal = EQ,
		/// <summary>
		/// Aliases share values, so a switch may list each value only once.
		/// </summary>
		Equals = EQ,
		EqualTo = EQ,
		EqualProp = EQ,
		Exact = EQ,
		ByValueCompare = EQ,
		Forward = EQ,
		MatchFullIgnoreCase = EQ,
		LowerOrEqualThan = LE,
		LessThanOrEqual = LE,
		GreaterEqual = GE,
		GreaterOrEqual = GE,
		LIKE = Like,
		Beginswith = Like
	}
}
