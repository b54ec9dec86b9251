using System;
using System.Configuration;

namespace Telerik.Cms
{
	/// <summary>
	/// A control of the page editor's toolbox (section telerik/cms, element toolboxControls):
	/// &lt;add name="..." type="Namespace.Control, Assembly" section="..." description="..."/&gt;
	/// or, for a user control, &lt;add name="..." url="~/UserControls/Control.ascx" section="..."/&gt;.
	/// </summary>
	public class ToolboxControlElement : ConfigurationElement
	{
		public ToolboxControlElement()
		{
		}

		public ToolboxControlElement(string name)
		{
			this.Name = name;
		}

		/// <summary>
		/// The name of the control in the toolbox (the key of the element).
		/// </summary>
		[ConfigurationProperty("name", IsRequired = true, IsKey = true)]
		public string Name
		{
			get { return (string)this["name"]; }
			set { this["name"] = value; }
		}

		/// <summary>
		/// The type name of the control; either Type or Url is given.
		/// </summary>
		[ConfigurationProperty("type", DefaultValue = "")]
		public string Type
		{
			get { return (string)this["type"]; }
			set { this["type"] = value; }
		}

		/// <summary>
		/// The virtual path of the user control (.ascx); either Type or Url is given.
		/// </summary>
		[ConfigurationProperty("url", DefaultValue = "")]
		public string Url
		{
			get { return (string)this["url"]; }
			set { this["url"] = value; }
		}

		/// <summary>
		/// The section of the toolbox the control is listed in.
		/// </summary>
		[ConfigurationProperty("section", DefaultValue = "")]
		public string Section
		{
			get { return (string)this["section"]; }
			set { this["section"] = value; }
		}

		/// <summary>
		/// The description of the control shown in the toolbox.
		/// </summary>
		[ConfigurationProperty("description", DefaultValue = "")]
		public string Description
		{
			get { return (string)this["description"]; }
			set { this["description"] = value; }
		}

		/// <summary>
		/// Whether the name and description given here replace those of the control's own ToolboxItem
		/// (otherwise they only fill in what the ToolboxItem leaves empty).
		/// </summary>
		[ConfigurationProperty("overrideToolboxItem", DefaultValue = true)]
		public bool OverrideToolboxItem
		{
			get { return (bool)this["overrideToolboxItem"]; }
			set { this["overrideToolboxItem"] = value; }
		}
	}
}
