/*
 * Extends the XML attribute marker with a groups string; each constructor stores it in a GroupList
 * and passes any attribute name or type on to the base attribute.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using Norrinex.ORMapper.Base;

namespace Norrinex.ORMapper.NXmlSerializer
{
	/// <summary>
	/// Atribut NXmlSerializable
	/// </summary>
	public class XmlGroupAttributeAttribute : XmlAttributeAttribute
	{
		GroupList groups;
		public XmlGroupAttributeAttribute(string groups) 
		{
			this.groups.Groups = groups;
		}
		public XmlGroupAttributeAttribute(string groups, string attributeName) : base(attributeName)
		{
			this.groups.Groups = groups;
		}

		public XmlGroupAttributeAttribute(string groups, Type type) : base(type) 
		{
			this.groups.Groups = groups;
		}
		
		public XmlGroupAttributeAttribute(string groups, string attributeName, Type type) : base(attributeName, type)
		{
			this.groups.Groups = groups;
		}
		public string Groups
		{
			get { return groups.Groups;}
		}
		/// <summary>
		/// Answers by delegating to the GroupList, so the rules for matching a group against the
		/// stored string live there.
		/// </summary>
		public bool HasGroup(string group)
		{
			return groups.HasGroup(group);
		}
	}
}
