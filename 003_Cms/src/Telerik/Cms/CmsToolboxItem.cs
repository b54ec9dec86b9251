using System;
using System.Drawing.Design;
using System.Collections;
namespace Telerik.Cms
{
	/// <summary>
	/// CMS toolbox item
	/// </summary>
	public class CmsToolboxItem:ToolboxItem
	{
		private Exception exception;
		/// <summary>
		/// Create a CMS toolbox item based on another toolbox item
		/// </summary>
		public CmsToolboxItem(ToolboxItem item,string section)
		{
			foreach (DictionaryEntry entry in item.Properties)
				Properties.Add(entry.Key,entry.Value);
			Section = section;
		}
		/// <summary>
		/// Create a CMS toolbox item based on another toolbox item
		/// </summary>
		public CmsToolboxItem(ToolboxItem item,string section,string name,string description):
			this(item,section,name,description,true)
		{
		}
		/// <summary>
		/// Create a CMS toolbox item based on another toolbox item
		/// </summary>
		public CmsToolboxItem(ToolboxItem item,string section,string name,string description, bool overrideToolboxItem):
			this(item,section)
		{
			if (overrideToolboxItem)
			{
				if (!string.IsNullOrEmpty(name))
					this.DisplayName = name;
				if (!string.IsNullOrEmpty(description))
					this.Description = description;
			}
			else
			{
				if (string.IsNullOrEmpty(DisplayName))
					this.DisplayName = name;
				if (string.IsNullOrEmpty(Description))
					this.Description = description;
			}
		}
		/// <summary>
		///  Create a CMS toolbox item based on .net type
		/// </summary>
		public CmsToolboxItem(Type type,string section):base(type)
		{
			Section = section;
		}
		/// <summary>
		/// Create a CMS toolbox item based on .net type
		/// </summary>
		public CmsToolboxItem(Type type,string section, string name, string description):base(type)
		{
			Section = section;
			if (!string.IsNullOrEmpty(name))
				this.DisplayName = name;
			if (!string.IsNullOrEmpty(description))
				this.Description = description;
		}
		/// <summary>
		/// Create a CMS toolbox item for user control
		/// </summary>
		public CmsToolboxItem(string url, string section, string name, string description)
		{
			this.Url = url;
			this.Section = section;
			this.DisplayName = name;
			this.Description = description;
		}
		/// <summary>
		/// Create and initialize toolbox item from exception
		/// </summary>
		public CmsToolboxItem(Exception exception, string section)
		{
			this.exception = exception;
			Section = section;
			DisplayName = Cms.Resources.Messages.ErrorLodingControl;
			Description = exception.Message;
		}
		
		/// <summary>
		/// Gets or sets the section in the toolbox
		/// </summary>
		public string Section
		{
			get { return (string)Properties["Section"]; }
			set { Properties["Section"] = value; }
		}
		public string Url
		{
			get { return (string)Properties["Url"]; }
			set { Properties["Url"] = value; }
		}
		public Exception Exception
		{
			get { return exception; }
		}
		/// <summary>
		/// Type of the containing object
		/// </summary>
		public Type GetItemType()
		{
			if (exception!=null) return null;
			return Type.GetType(TypeName+", "+AssemblyName.FullName);
		}
		public override int GetHashCode()
		{
			int res=0;
			if (exception!=null)
				res=exception.GetHashCode();
			return (Section+Url+DisplayName+Description).GetHashCode() | res;
		}
	}
}
