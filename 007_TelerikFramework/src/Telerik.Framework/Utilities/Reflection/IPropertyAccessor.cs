namespace Telerik.Utilities.Reflection
{
	/// <summary>
	/// Provides generic access to properties.
	/// </summary>
	/// <remarks>
	/// References
	/// <list type="number">Set property using reflection  http://www.codeproject.com/csharp/Set_Property_Using_Reflection.asp</list>
	/// </remarks>
	public interface IPropertyAccessor
	{
		/// <summary>
		/// Gets the value of the property for the given object.
		/// </summary>
		/// <param name="target">The object to access.</param>
		/// <returns>The value of the property.</returns>
		object Get(object target);

		/// <summary>
		/// Sets the value of the property for the given object.
		/// </summary>
		/// <param name="target">The object to access.</param>
		/// <param name="value">The new value of the property.</param>
		void Set(object target, object value);
	}
}
