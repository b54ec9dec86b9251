namespace Telerik.Utilities.Sorting
{
	using System.Collections;

	/// <summary>
	/// The sort algorithm's contract.
	/// </summary>
	public interface ISorter
	{
		void Sort(IList list);
	}
}
