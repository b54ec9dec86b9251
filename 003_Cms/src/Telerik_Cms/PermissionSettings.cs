using System;
using System.Collections.Generic;
using System.Web;
using Norrinex.ORMapper.Base;
using Telerik.Security;

namespace Telerik.Cms
{
	/// <summary>
	/// The global permissions of the CMS (GlobalRights: managing users, roles, permissions, files)
	/// of an application, one GlobalPermissions row a role. Default holds those of the application
	/// of the default CMS provider; CmsGlobalPermission demands against it. Roles that the section
	/// telerik/security makes unrestricted hold every right.
	/// </summary>
	public class PermissionSettings : SecuredStatic
	{
		private static PermissionSettings defaultSettings;
		private static object syncRoot = new object();

		private string application;

		private PermissionSettings(string application)
		{
			this.application = application;
		}

		/// <summary>
		/// The global permissions of the application of the default CMS provider.
		/// </summary>
		public static PermissionSettings Default
		{
			get
			{
				if (defaultSettings == null)
				{
					lock (syncRoot)
					{
						if (defaultSettings == null)
							defaultSettings = new PermissionSettings(new CmsManager().Provider.Application);
					}
				}
				return defaultSettings;
			}
		}

		/// <summary>
		/// The global permissions of the given application.
		/// </summary>
		internal static PermissionSettings GetSettings(string application)
		{
			PermissionSettings settings = Default;
			if (String.Equals(settings.application, application, StringComparison.Ordinal))
				return settings;
			return new PermissionSettings(application);
		}

		/// <summary>
		/// The application the permissions belong to.
		/// </summary>
		public string Application
		{
			get { return application; }
		}

		/// <summary>
		/// The permissions by role, read from the database (once a request while there is one).
		/// </summary>
		public override IDictionary<string, AccessPermission> Permissions
		{
			get
			{
				HttpContext context = HttpContext.Current;
				string key = typeof(PermissionSettings).FullName + ":" + application;
				IDictionary<string, AccessPermission> permissions = null;
				if (context != null)
					permissions = context.Items[key] as IDictionary<string, AccessPermission>;
				if (permissions == null)
				{
					permissions = LoadPermissions();
					if (context != null)
						context.Items[key] = permissions;
				}
				return permissions;
			}
		}

		/// <summary>
		/// Creates the stored permission of a role in the given transaction.
		/// </summary>
		protected override IAccessPermission CreatePermission(Transaction tran, string role)
		{
			GlobalPermissions permission = new GlobalPermissions();
			permission.Parent = this;
			permission.Role = role;
			tran.Create(permission);
			return permission;
		}

		private IDictionary<string, AccessPermission> LoadPermissions()
		{
			Dictionary<string, AccessPermission> permissions = new Dictionary<string, AccessPermission>(StringComparer.OrdinalIgnoreCase);
			GetGlobalPermissions query = new GetGlobalPermissions();
			query.Application = application;
			query.LoadAll();
			foreach (GlobalPermissions permission in query)
				permissions[permission.Role] = new AccessPermission(permission);
			return permissions;
		}
	}
}
