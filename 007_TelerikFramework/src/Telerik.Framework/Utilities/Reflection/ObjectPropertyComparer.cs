/*
 * Orders objects by one property: Compare reads the value from both objects through the accessor
 * and compares the two with Comparer.Default.
 */
namespace Telerik.Utilities.Reflection
{
	using System;
	using System.Collections;
	using System.ComponentModel;

	/// <summary>
	/// Compares objects by the value of one of their properties.
	/// </summary>
	public class ObjectPropertyComparer : IComparer
	{
		private IPropertyAccessor accessor;
		private ListSortDirection direction;

		public ObjectPropertyComparer(IPropertyAccessor accessor, ListSortDirection direction)
		{
			this.accessor = accessor;
			this.direction = direction;
		}

		public int Compare(object x, object y)
		{
			int result = Comparer.Default.Compare(accessor.Get(x), accessor.Get(y));
			// Descending negates the ascending result, so 1 (x after y) becomes -1.
			return direction == ListSortDirection.Descending ? -result : result;
		}
	}
}
