/*
 * Two attributes take a resource key instead of literal text and look it up in
 * Messages.ResourceManager on first read, then keep the result. Each overrides TypeId to return
 * its base attribute type, so TypeDescriptor treats it as that standard attribute kind.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using Telerik;
using Telerik.Cms.Resources;
using Telerik.Web.UI;

namespace Telerik.Cms.Web.UI
{
	[AttributeUsage(AttributeTargets.All)]
	sealed class WebSysDefaultValueAttribute : DefaultValueAttribute
	{
		internal WebSysDefaultValueAttribute(string value): base(value) { }
		internal WebSysDefaultValueAttribute(Type type, string value): base(value) { _type = type; }
		
		// This is to bypass limitation that no non-constant loading expressions allowed in attributes
		private bool _localized;
		private Type _type;
		
		public override object TypeId 
		{
			get 
			{ 
				return typeof(DefaultValueAttribute);
			}
		}

		/// <summary>
		/// On the first read, a non-empty key is replaced by its resource string. When a type was
		/// given, the string is then converted with that type's converter, for example "true" with
		/// typeof(bool) becomes true. NotSupportedException yields null. Later reads return the
		/// stored value.
		/// </summary>
		public override object Value
		{
			get 
			{
				if (!_localized)
				{
					_localized = true;
					string valueName = (string)base.Value;
					if (!string.IsNullOrEmpty(valueName))
					{
						object valueFromResx = Messages.ResourceManager.GetString(valueName);
						if (_type != null)
						{
							try 
							{
								valueFromResx = System.ComponentModel.TypeDescriptor.GetConverter(_type).ConvertFromInvariantString((string)valueFromResx);
							}
							catch (NotSupportedException) 
							{
								valueFromResx = null;
							}
						}
						SetValue(valueFromResx);
					}
				}
				return base.Value;
			}
		}
	}

	[AttributeUsage(AttributeTargets.All)]
	class WebSysDescriptionAttribute : DescriptionAttribute
	{
		private bool replaced;

		internal WebSysDescriptionAttribute(string key)	: base(key) {}

		/// <summary>
		/// The key is swapped for its resource text once. A key missing from the resources yields
		/// null.
		/// </summary>
		public override string Description 
		{
			get 
			{
				if (!replaced) 
				{
					replaced = true;
					DescriptionValue = Messages.ResourceManager.GetString(base.Description);
				}
				return base.Description;
			}
		}

		public override object TypeId 
		{
			get
			{
				return typeof(DescriptionAttribute);
			}
		}
	}
}
