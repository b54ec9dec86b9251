namespace Telerik.Utilities.Reflection
{
	using System;
	using System.ComponentModel;
	using System.Reflection;

	/// <summary>
	/// Reflection helpers of the pages that replace controls of the framework's pages.
	/// </summary>
	public static class ReflectionHelper
	{
		private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>
		/// Copies the fields of source, declared in the types they have in common, into target.
		/// </summary>
		public static void ShallowCopy(object target, object source)
		{
			Type type = source.GetType();
			while (type != null && !type.IsAssignableFrom(target.GetType()))
				type = type.BaseType;
			for (; type != null; type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(InstanceFields | BindingFlags.DeclaredOnly))
					field.SetValue(target, field.GetValue(source));
			}
		}

		/// <summary>
		/// Sets a private field declared by the given type.
		/// </summary>
		public static void SetPrivateField(object target, Type declaringType, string fieldName, object value)
		{
			FieldInfo field = declaringType.GetField(fieldName, InstanceFields);
			if (field == null)
				throw new MissingFieldException(declaringType.FullName, fieldName);
			field.SetValue(target, value);
		}

		/// <summary>
		/// Converts a string to the type of the property through the property's converter.
		/// </summary>
		public static object GetPropertyValueFromString(PropertyDescriptor property, string value)
		{
			if (value == null)
				return null;
			return property.Converter.ConvertFromInvariantString(value);
		}
	}
}
