using System;
using System.Xml;
using Norrinex.ORMapper.WebBinding;
using Norrinex.ORMapper.Base.Generator;

namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// The IXmlAttribute interface is implemented by all morphing FieldValueAttributes
	/// </summary>
	public interface IXmlAttribute
	{
		void WriteAttribute(XmlElement classElement, XmlElement propertyElement, 
			Type boundToClass, FieldValueAttribute fva, bool fHistory);		
	}

	
	[AttributeUsage(AttributeTargets.Class, AllowMultiple=false)]
	public class RemoveAttribute : Attribute, IXmlAttribute
	{
		#region IXmlAttribute Members
		/// <summary>
		/// Writes the introspection information to an xml element. 
		/// </summary>
		public void WriteAttribute(System.Xml.XmlElement classElement, System.Xml.XmlElement propertyElement, 
			Type boundToClass, FieldValueAttribute boundToProperty, bool fHistory)
		{
			if (propertyElement != null)
			{
				WriteXmlStruct.CreateElement(propertyElement, "Remove");
			}
			else
			{
				WriteXmlStruct.CreateElement(classElement, "Remove");
			}
		}
		#endregion
	}
}
