/*
 * Extends the XML ignore marker with a groups string kept in a GroupList; Groups returns it and
 * HasGroup asks the GroupList whether a given group is listed.
 */
using System.Xml.Serialization;
using System.Xml.Schema;
using Norrinex.ORMapper.Base;

namespace Norrinex.ORMapper.NXmlSerializer
{
	/// <summary>
	/// Summary description for XmlGroupIgnoreAttribute.
	/// </summary>
	public class XmlGroupIgnoreAttribute : XmlIgnoreAttribute
	{
		GroupList groups;
		public XmlGroupIgnoreAttribute(string groups) 
		{
			this.groups.Groups = groups;
		}
		public string Groups
		{
			get { return groups.Groups;}
		}
		public bool HasGroup(string group)
		{
			return groups.HasGroup(group);
		}
	}
}
