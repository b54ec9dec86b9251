using Telerik.Configuration;
using Telerik.DataAccess;

namespace Telerik.Cms
{
	/// <summary>
	/// Specifies the status of a page.
	/// </summary>
	public enum PageStatus
	{
		New = 0,
		Published = 1,
		Archived = 2,
	}
}
