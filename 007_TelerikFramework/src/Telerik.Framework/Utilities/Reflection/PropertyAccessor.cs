/*
 * Finds a public instance property once by name, ignoring case, and then reads or writes it on any
 * object through reflection.
 */
namespace Telerik.Utilities.Reflection
{
	using System;
	using System.Reflection;

	/// <summary>
	/// Reads and writes a named property of objects of a type.
	/// </summary>
	public class PropertyAccessor : IPropertyAccessor
	{
		private PropertyInfo property;

		public PropertyAccessor(Type targetType, string propertyName)
		{
			// The case of the name need not match, so "name" finds Name; a type without the
			// property fails here rather than at Get or Set.
			property = targetType.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
			if (property == null)
				throw new ArgumentException(String.Format("The type {0} has no property {1}.", targetType.FullName, propertyName), "propertyName");
		}

		public object Get(object target)
		{
			return property.GetValue(target, null);
		}

		public void Set(object target, object value)
		{
			property.SetValue(target, value, null);
		}
	}
}
