using Telerik.Security;

namespace Telerik.Cms
{
	/// <summary>
	/// The stored global CMS permission of a role in an application (the class is generated in
	/// GlobalPermissions.gen.cs); PermissionSettings holds them.
	/// </summary>
	public partial class GlobalPermissions : IAccessPermission
	{
		/// <summary>
		/// The permission settings of the application the permission belongs to.
		/// </summary>
		public ISecured Parent
		{
			get { return PermissionSettings.GetSettings(this.Application); }
			set { this.Application = ((PermissionSettings)value).Application; }
		}
	}
}
