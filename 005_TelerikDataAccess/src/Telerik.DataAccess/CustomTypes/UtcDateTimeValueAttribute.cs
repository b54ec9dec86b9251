using System;
using Norrinex.ORMapper.Base;

namespace Telerik.DataAccess.CustomTypes
{
	/// <summary>
	/// A DateTime property stored in universal time: the local time of the property is written
	/// to the database as UTC and read back as local time.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class UtcDateTimeValueAttribute : DateValueAttribute
	{
		public static new object ValueToDS(DateTime val)
		{
			if (val.Ticks == 0)
				return null;
			return val.ToUniversalTime();
		}

		public static new DateTime ValueFromDS(object val)
		{
			if (val == null || val is DBNull)
				return new DateTime();
			return DateTime.SpecifyKind((DateTime)val, DateTimeKind.Utc).ToLocalTime();
		}
	}
}
