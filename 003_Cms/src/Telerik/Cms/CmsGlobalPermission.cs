using Telerik.Security;

namespace Telerik.Cms
{
	/// <summary>
	/// Security requests against the global rights of the CMS (PermissionSettings.Default)
	/// </summary>
	public class CmsGlobalPermission : AccessPermission
	{
		/// <summary>
		/// Requests the given global rights for the current user; CheckDemand() tests them,
		/// CheckDemand(int) tests the rights given to it instead.
		/// </summary>
		public CmsGlobalPermission(GlobalRights requestedRights) : base(PermissionSettings.Default, (int)requestedRights)
		{
		}
	}
}
