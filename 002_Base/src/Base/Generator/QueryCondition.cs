using System;

namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// Comparison used by a query condition
	/// </summary>
	public enum QueryCondition
	{
		EQ = 1,
		NE = 2,
		LT = 3,
		LE = 4,
		GT = 5,
		GE = 6,
		Like = 7,
		Null = 8,
		NotNull = 9
	}
}
