using System;

namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// Marks a constant error text as translatable: FendatoException looks the text up by the
	/// constant's name in the Errors resources and falls back to the constant's value.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public sealed class TranslatableAttribute : Attribute
	{
	}
}
