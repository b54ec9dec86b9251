using Telerik.Security;
using System.Security.Permissions;

namespace Telerik.Cms
{
	/// <summary>
	/// Security requests against pages
	/// </summary>
	public class PagePermission:AccessPermission
	{
		/// <summary>
		/// Requests authorization to the given root page with no rights attached.
		/// </summary>
		public PagePermission(RootPage page):base(page,(int)PageRights.None)
		{
		}
		/// <summary>
		/// Requests authorization to the given page with no rights attached.
		/// </summary>
		public PagePermission(PageBase page):base(page,(int)PageRights.None)
		{
		}

		/// <summary>
		/// Requests the given rights on the given page.
		/// </summary>
		public PagePermission(PageBase page,PageRights requestedRights):base(page,(int)requestedRights)
		{
		}
		/// <summary>
		/// Requests the given rights on the given root page.
		/// </summary>
		public PagePermission(RootPage page, PageRights requestedRights) : base(page, (int)requestedRights)
		{
		}
		/// <summary>
		/// Constructs a permission based on the given state.
		/// </summary>
		public PagePermission(PermissionState state):base(state)
		{
		}
		public bool CheckDemand(PageRights rights)
		{
			return base.CheckDemand((int)rights);
		}
	}
}
