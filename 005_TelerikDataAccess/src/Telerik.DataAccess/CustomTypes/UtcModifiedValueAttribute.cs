using System;

namespace Telerik.DataAccess.CustomTypes
{
	/// <summary>
	/// The time of the last save of the object, in universal time: every save stamps the current time.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class UtcModifiedValueAttribute : UtcDateTimeValueAttribute
	{
		public static new object ValueToDS(DateTime val)
		{
			return DateTime.UtcNow;
		}
	}
}
