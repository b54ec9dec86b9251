using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Xml;
using Telerik.Cms;

namespace Telerik.Sitefinity.Configuration
{
	/// <summary>
	/// Reads the section telerik/sitefinity of the configuration.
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
					handler = (SectionHandler)ConfigurationManager.GetSection("telerik/sitefinity");
					if (handler == null)
						handler = new SectionHandler();
				}
				return handler;
			}
		}
	}

	/// <summary>
	/// The section telerik/sitefinity: the providers of SitefinityManager (page tree editing) and the
	/// templates of the page administration controls:
	/// &lt;sitefinity defaultProvider="Sitefinity" pageHistoryTemplate="~/..." allPagesListTemplate="~/..." siteMapPanelTemplate="~/..."&gt;
	///   &lt;providers&gt;&lt;add name="Sitefinity" type="Telerik.Sitefinity.DefaultProvider, Telerik.Cms" connectionStringName="..."/&gt;&lt;/providers&gt;
	/// &lt;/sitefinity&gt;
	/// </summary>
	public class SectionHandler : ConfigurationSection
	{
		public SectionHandler()
		{
		}

		/// <summary>
		/// The name of the provider SitefinityManager uses; the first provider when not given.
		/// </summary>
		[ConfigurationProperty("defaultProvider", DefaultValue = "")]
		public string DefaultProvider
		{
			get
			{
				string name = (string)this["defaultProvider"];
				if (String.IsNullOrEmpty(name) && Providers.Count > 0)
					name = Providers[0].Name;
				return name;
			}
			set { this["defaultProvider"] = value; }
		}

		/// <summary>
		/// The providers of SitefinityManager (SitefinityProvider).
		/// </summary>
		[ConfigurationProperty("providers")]
		public ProviderSettingsCollection Providers
		{
			get { return (ProviderSettingsCollection)this["providers"]; }
		}

		/// <summary>
		/// The user control that lays out the page history list (PageHistory); the built-in list when the file is missing.
		/// </summary>
		[ConfigurationProperty("pageHistoryTemplate", DefaultValue = "~/Admin/ControlTemplates/Pages/PageHistory.ascx")]
		public string PageHistoryTemplate
		{
			get { return (string)this["pageHistoryTemplate"]; }
			set { this["pageHistoryTemplate"] = value; }
		}

		/// <summary>
		/// The user control that lays out the list of all pages (ManagePagesGrid); the built-in list when the file is missing.
		/// </summary>
		[ConfigurationProperty("allPagesListTemplate", DefaultValue = "~/Admin/ControlTemplates/Pages/AllPagesList.ascx")]
		public string AllPagesListTemplate
		{
			get { return (string)this["allPagesListTemplate"]; }
			set { this["allPagesListTemplate"] = value; }
		}

		/// <summary>
		/// The user control that lays out the site map panel (SiteMapPanel); the built-in one when the file is missing.
		/// </summary>
		[ConfigurationProperty("siteMapPanelTemplate", DefaultValue = "~/Admin/ControlTemplates/Pages/SiteMapPanel.ascx")]
		public string SiteMapPanelTemplate
		{
			get { return (string)this["siteMapPanelTemplate"]; }
			set { this["siteMapPanelTemplate"] = value; }
		}

		/// <summary>
		/// Writes the section from its current values when the configuration is saved
		/// (Mono's own writer loses the providers; see CmsSectionHandler).
		/// </summary>
		protected override string SerializeSection(ConfigurationElement parentElement, string name, ConfigurationSaveMode saveMode)
		{
			StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
			XmlTextWriter writer = new XmlTextWriter(text);
			writer.Formatting = Formatting.Indented;
			writer.WriteStartElement(name);
			CmsSectionHandler.WriteAttributes(writer, this);
			CmsSectionHandler.WriteProviders(writer, this.Providers);
			writer.WriteEndElement();
			writer.Flush();
			return text.ToString();
		}
	}
}
