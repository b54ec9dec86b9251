using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Telerik.Cms
{
	/// <summary>
	/// The section telerik/cms of the configuration:
	/// &lt;cms entryPoint="cmsentrypoint.aspx" disabled="false" defaultProvider="Sitefinity"
	///      allowPageHistory="true" allowPageWorkflow="false" pageWorkflowFile=""&gt;
	///   &lt;providers&gt;&lt;add name="Sitefinity" type="Telerik.Cms.NorrinexCmsProvider, Telerik.Cms" connectionStringName="..."/&gt;&lt;/providers&gt;
	///   &lt;toolboxControls&gt;&lt;add name="..." type="..." (or url="~/....ascx") section="..." description="..."/&gt;&lt;/toolboxControls&gt;
	/// &lt;/cms&gt;
	/// </summary>
	public class CmsSectionHandler : ConfigurationSection
	{
		public CmsSectionHandler()
		{
		}

		/// <summary>
		/// The page, relative to the application, that shows the CMS pages (cmsentrypoint.aspx when empty).
		/// </summary>
		[ConfigurationProperty("entryPoint", DefaultValue = "")]
		public string EntryPoint
		{
			get { return (string)this["entryPoint"]; }
			set { this["entryPoint"] = value; }
		}

		/// <summary>
		/// True while the site is not set up: every page request goes to the start-up wizard.
		/// </summary>
		[ConfigurationProperty("disabled", DefaultValue = false)]
		public bool Disabled
		{
			get { return (bool)this["disabled"]; }
			set { this["disabled"] = value; }
		}

		/// <summary>
		/// The name of the provider CmsManager uses; the first provider when not given.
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
		/// The CMS providers (CmsProvider).
		/// </summary>
		[ConfigurationProperty("providers")]
		public ProviderSettingsCollection Providers
		{
			get { return (ProviderSettingsCollection)this["providers"]; }
		}

		/// <summary>
		/// Whether every check-out of a page keeps the former version (page history).
		/// </summary>
		[ConfigurationProperty("allowPageHistory", DefaultValue = true)]
		public bool AllowPageHistory
		{
			get { return (bool)this["allowPageHistory"]; }
			set { this["allowPageHistory"] = value; }
		}

		/// <summary>
		/// Whether edited pages go through the approval workflow (PageWorkflow) instead of being published at once.
		/// </summary>
		[ConfigurationProperty("allowPageWorkflow", DefaultValue = false)]
		public bool AllowPageWorkflow
		{
			get { return (bool)this["allowPageWorkflow"]; }
			set { this["allowPageWorkflow"] = value; }
		}

		/// <summary>
		/// The file of the page workflow's definition.
		/// </summary>
		[ConfigurationProperty("pageWorkflowFile", DefaultValue = "")]
		public string PageWorkflowFile
		{
			get { return (string)this["pageWorkflowFile"]; }
			set { this["pageWorkflowFile"] = value; }
		}

		/// <summary>
		/// The controls of the page editor's toolbox.
		/// </summary>
		[ConfigurationProperty("toolboxControls")]
		[ConfigurationCollection(typeof(ToolboxControlElement))]
		public ToolBoxControlCollection ToolboxControls
		{
			get { return (ToolBoxControlCollection)this["toolboxControls"]; }
		}

		#region Writing

		/// <summary>
		/// Writes the section from its current values when the configuration is saved (ControlUploader adds
		/// toolbox controls, the start-up wizard sets disabled). Mono's own writer leaves out an unchanged
		/// providers collection, and the parameters (connectionStringName, ...) of the providers it writes.
		/// </summary>
		protected override string SerializeSection(ConfigurationElement parentElement, string name, ConfigurationSaveMode saveMode)
		{
			StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
			XmlTextWriter writer = new XmlTextWriter(text);
			writer.Formatting = Formatting.Indented;
			writer.WriteStartElement(name);
			WriteAttributes(writer, this);
			WriteProviders(writer, this.Providers);
			if (this.ToolboxControls.Count > 0)
			{
				writer.WriteStartElement("toolboxControls");
				foreach (ToolboxControlElement element in this.ToolboxControls)
				{
					writer.WriteStartElement("add");
					WriteAttributes(writer, element);
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			writer.Flush();
			return text.ToString();
		}

		/// <summary>
		/// Writes the attributes of an element that are set or differ from their defaults.
		/// </summary>
		internal static void WriteAttributes(XmlWriter writer, ConfigurationElement element)
		{
			foreach (PropertyInformation property in element.ElementInformation.Properties)
			{
				if (typeof(ConfigurationElement).IsAssignableFrom(property.Type) || property.Value == null)
					continue;
				if (property.ValueOrigin != PropertyValueOrigin.SetHere && Object.Equals(property.Value, property.DefaultValue))
					continue;
				string value;
				if (property.Value is bool)
					value = (bool)property.Value ? "true" : "false";
				else
					value = Convert.ToString(property.Value, CultureInfo.InvariantCulture);
				writer.WriteAttributeString(property.Name, value);
			}
		}

		/// <summary>
		/// Writes a providers element with the name, type and parameters of each provider.
		/// </summary>
		internal static void WriteProviders(XmlWriter writer, ProviderSettingsCollection providers)
		{
			if (providers.Count == 0)
				return;
			writer.WriteStartElement("providers");
			foreach (ProviderSettings settings in providers)
			{
				writer.WriteStartElement("add");
				writer.WriteAttributeString("name", settings.Name);
				writer.WriteAttributeString("type", settings.Type);
				foreach (string key in settings.Parameters)
				{
					if (key != "name" && key != "type")
						writer.WriteAttributeString(key, settings.Parameters[key]);
				}
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		#endregion
	}
}
