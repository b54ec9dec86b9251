using System.Configuration;

namespace Telerik.Cms.Engine.Configuration
{
	/// <summary>
	/// The generic content section of web.config (telerik/cmsEngine), read once.
	/// </summary>
	public class ConfigHelper
	{
		private static SectionHandler handler = (SectionHandler)ConfigurationManager.GetSection("telerik/cmsEngine");

		public static SectionHandler Handler
		{
			get
			{
				return handler;
			}
		}
	}

	/// <summary>
	/// The generic content section: the content providers and the meta fields of their items.
	/// </summary>
	public class SectionHandler : ConfigurationSection
	{
		[StringValidator()]
		[ConfigurationProperty("defaultProvider")]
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

		[ConfigurationProperty("metaFields")]
		public MetaFieldsCollection MetaFields
		{
			get { return (MetaFieldsCollection)this["metaFields"]; }
		}
	}

	/// <summary>
	/// The meta fields: &lt;add key="[provider.]Name" valueType="ShortText" .../&gt;
	/// </summary>
	[ConfigurationCollection(typeof(MetaFieldElement))]
	public class MetaFieldsCollection : ConfigurationElementCollection
	{
		protected override ConfigurationElement CreateNewElement()
		{
			return new MetaFieldElement();
		}

		protected override object GetElementKey(ConfigurationElement element)
		{
			return ((MetaFieldElement)element).Key;
		}
	}

	/// <summary>
	/// A meta field of the content items: its key (prefixed with a provider name and a dot for one provider only),
	/// its type, how lists show it and whether it must be given.
	/// </summary>
	public class MetaFieldElement : ConfigurationElement
	{
		[ConfigurationProperty("key", IsRequired = true, IsKey = true)]
		public string Key
		{
			get { return (string)this["key"]; }
			set { this["key"] = value; }
		}

		[ConfigurationProperty("valueType", DefaultValue = MetaValueTypes.ShortText)]
		public MetaValueTypes ValueType
		{
			get { return (MetaValueTypes)this["valueType"]; }
			set { this["valueType"] = value; }
		}

		[ConfigurationProperty("visible", DefaultValue = true)]
		public bool Visible
		{
			get { return (bool)this["visible"]; }
			set { this["visible"] = value; }
		}

		[ConfigurationProperty("searchable", DefaultValue = true)]
		public bool Searchable
		{
			get { return (bool)this["searchable"]; }
			set { this["searchable"] = value; }
		}

		[ConfigurationProperty("sortable", DefaultValue = true)]
		public bool Sortable
		{
			get { return (bool)this["sortable"]; }
			set { this["sortable"] = value; }
		}

		[ConfigurationProperty("mandatory", DefaultValue = false)]
		public bool Mandatory
		{
			get { return (bool)this["mandatory"]; }
			set { this["mandatory"] = value; }
		}

		[ConfigurationProperty("defaultValue")]
		public string DefaultValue
		{
			get { return (string)this["defaultValue"]; }
			set { this["defaultValue"] = value; }
		}

		[ConfigurationProperty("providerNames")]
		public string ProviderNames
		{
			get { return (string)this["providerNames"]; }
			set { this["providerNames"] = value; }
		}
	}
}
