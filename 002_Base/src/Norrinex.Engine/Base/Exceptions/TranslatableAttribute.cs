using System;

namespace Norrinex.ORMapper.Base.Exceptions
{
	/// <summary>
	/// Marks a constant error text as translatable (the name OdbClassHelper uses).
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public sealed class TranslatableAttribute : Attribute
	{
	}
}
