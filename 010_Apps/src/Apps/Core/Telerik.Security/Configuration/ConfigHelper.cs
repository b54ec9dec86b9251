using System;
using System.Configuration;
using System.Security.Permissions;

namespace Telerik.Security.Configuration
{
	/// <summary>
	/// Reads the section telerik/security of the configuration.
	/// </summary>
	public static class ConfigHelper
	{
		private static SectionHandler handler;

		public static SectionHandler Handler
		{
			get
			{
				if (handler == null)
				{
					handler = (SectionHandler)ConfigurationManager.GetSection("telerik/security");
					if (handler == null)
						handler = new SectionHandler();
				}
				return handler;
			}
		}

		/// <summary>
		/// True when the configuration gives the role unrestricted permissions.
		/// </summary>
		public static bool IsRoleUnrestricted(string role)
		{
			foreach (RoleSettings settings in Handler.Roles)
			{
				if (String.Equals(settings.Name, role, StringComparison.OrdinalIgnoreCase))
					return settings.Permission == PermissionState.Unrestricted;
			}
			return false;
		}
	}

	/// <summary>
	/// The section telerik/security: the security providers, the name of the membership and role
	/// providers of the CMS, and the roles with their permission.
	/// </summary>
	public class SectionHandler : ConfigurationSection
	{
		[ConfigurationProperty("defaultProvider", DefaultValue = "DefaultSecurityProvider")]
		public string DefaultProvider
		{
			get { return (string)this["defaultProvider"]; }
			set { this["defaultProvider"] = value; }
		}

		[ConfigurationProperty("providers")]
		public ProviderSettingsCollection Providers
		{
			get { return (ProviderSettingsCollection)this["providers"]; }
		}

		/// <summary>
		/// Name of the membership and role providers of the CMS users.
		/// </summary>
		[ConfigurationProperty("cmsProvidersName", DefaultValue = "")]
		public string CmsProvidersName
		{
			get { return (string)this["cmsProvidersName"]; }
			set { this["cmsProvidersName"] = value; }
		}

		[ConfigurationProperty("roles")]
		public RoleSettingsCollection Roles
		{
			get { return (RoleSettingsCollection)this["roles"]; }
		}
	}

	/// <summary>
	/// A role of the configuration: &lt;add name="Administrators" permission="Unrestricted"/&gt;
	/// </summary>
	public class RoleSettings : ConfigurationElement
	{
		[ConfigurationProperty("name", IsRequired = true, IsKey = true)]
		public string Name
		{
			get { return (string)this["name"]; }
			set { this["name"] = value; }
		}

		[ConfigurationProperty("permission", DefaultValue = PermissionState.None)]
		public PermissionState Permission
		{
			get { return (PermissionState)this["permission"]; }
			set { this["permission"] = value; }
		}
	}

	[ConfigurationCollection(typeof(RoleSettings))]
	public class RoleSettingsCollection : ConfigurationElementCollection
	{
		protected override ConfigurationElement CreateNewElement()
		{
			return new RoleSettings();
		}

		protected override object GetElementKey(ConfigurationElement element)
		{
			return ((RoleSettings)element).Name;
		}
	}
}
