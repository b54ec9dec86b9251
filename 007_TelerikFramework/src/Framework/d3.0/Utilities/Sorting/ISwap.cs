namespace Telerik.Utilities.Sorting
{
	using System.Collections;

	/// <summary>
	/// Primitive swap operation abstraction to support different immediate support structures.
	/// </summary>
	public interface ISwap
	{
		/// <summary>
		/// Swaps two elements in a structure. Adequate to all structures supporting random access.
		/// </summary>
		/// <param name="array">A <see cref="IList"/> implementor holding the data.</param>
		/// <param name="left">The index of the left element.</param>
		/// <param name="right">The index of the right element.</param>
		void Swap(IList array, int left, int right);

		void Set(IList array, int left, int right);

		void Set(IList array, int left, object obj);
	}
}
