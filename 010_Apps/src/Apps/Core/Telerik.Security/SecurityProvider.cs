using System;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration.Provider;
using System.Web.Security;
using Telerik.Security.Permissions;

namespace Telerik.Security
{
	/// <summary>
	/// Stores the permissions of secured objects (Telerik.Security.Permissions.ISecured) per role,
	/// for the users of a membership and a role provider.
	/// </summary>
	public abstract class SecurityProvider : ProviderBase
	{
		private string membershipProviderName;
		private string roleProviderName;

		/// <summary>
		/// Reads membershipProvider and roleProvider (names of the configured ASP.NET providers;
		/// the cmsProvidersName of telerik/security, then the default providers, when not given).
		/// </summary>
		public override void Initialize(string name, NameValueCollection config)
		{
			membershipProviderName = config["membershipProvider"];
			roleProviderName = config["roleProvider"];
			config.Remove("membershipProvider");
			config.Remove("roleProvider");
			base.Initialize(name, config);
		}

		public virtual MembershipProvider MembershipProvider
		{
			get
			{
				MembershipProvider provider = Membership.Providers[ProviderName(membershipProviderName)];
				return provider != null ? provider : Membership.Provider;
			}
		}

		public virtual RoleProvider RoleProvider
		{
			get
			{
				RoleProvider provider = Roles.Providers[ProviderName(roleProviderName)];
				return provider != null ? provider : Roles.Provider;
			}
		}

		private static string ProviderName(string configured)
		{
			if (!String.IsNullOrEmpty(configured))
				return configured;
			string cms = Configuration.ConfigHelper.Handler.CmsProvidersName;
			return String.IsNullOrEmpty(cms) ? String.Empty : cms;
		}

		/// <summary>
		/// The stored permission of the role on the object, or null.
		/// </summary>
		public abstract IAccessPermisson GetPermission(Permissions.ISecured securedObject, string role);

		/// <summary>
		/// The stored permissions (IAccessPermisson) of all roles on the object.
		/// </summary>
		public abstract IList GetPermissions(Permissions.ISecured securedObject);

		/// <summary>
		/// Stores the grant and deny masks of the roles on the object.
		/// </summary>
		public abstract void SetPermissions(Permissions.ISecured securedObject, int grant, int deny, params string[] roles);
	}
}
