/*
 * Wraps an object of type T so it can be written and read as XML through IXmlSerializable, nesting
 * the serialized T inside an extra element named by RootName, which defaults to T's type name. A
 * subclass supplies GroupName, which is passed to MakeOverrides to build the attribute overrides
 * for the XmlSerializer. That serializer is created on the first ReadXml or WriteXml call and
 * reused by both afterwards. The static GetSchema exports a schema for T into a caller's schema
 * set.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace Norrinex.ORMapper.NXmlSerializer
{
	/// <summary>
	/// Pentru obiect serializat
	/// </summary>
	public abstract class NXmlSerializeWrapper<T> : IXmlSerializable
	{
		private T innerObject;
		/// <summary>
		/// Cached serializer built from GroupName on first use, so GroupName is read only once per
		/// wrapper instance.
		/// </summary>
		private XmlSerializer xs;

		public NXmlSerializeWrapper() {}
		public NXmlSerializeWrapper(T innerObject) { this.innerObject = innerObject; }

		public T InnerObject { get { return innerObject; } set { innerObject = value; } }
		
		protected abstract string GroupName { get; }

		/// <summary>
		/// The root name for this serializable object. 
		/// </summary>
		/// <remarks>
		/// We use the inner object name as a convention but this can be anything. 
		/// </remarks>
		protected virtual string RootName { get { return typeof(T).Name; } }

		/// <summary>
		/// Produce a schema for this object
		/// </summary>
		protected static XmlQualifiedName GetSchema(string groupName, XmlSchemaSet set)
		{
			// Imports T's type mapping with the group's overrides, exports it to schemas, adds
			// each one to the caller's set and returns the mapped root element's qualified name.
			XmlAttributeOverrides ao = MakeOverrides(groupName);

			XmlReflectionImporter importer = new XmlReflectionImporter(ao);
			XmlTypeMapping xtm = importer.ImportTypeMapping(typeof(T));
			XmlSchemas schemas = new XmlSchemas();

			XmlSchemaExporter exporter = new XmlSchemaExporter(schemas);
			exporter.ExportTypeMapping(xtm);
			foreach( XmlSchema s in schemas)
			{
				set.Add(s);
			}
			return new XmlQualifiedName(xtm.ElementName, xtm.Namespace);
		}

		/// <summary>
		/// Creeaza XmlAttributeOverrides pentru grup
		/// </summary>
		/// <param name="groupName">grupul</param>
		/// <returns>XmlAttributeOverrides</returns>
		private static XmlAttributeOverrides MakeOverrides(string groupName)
		{
			XmlAttributeOverrides overrides = new XmlAttributeOverrides();

			XmlAttributes xaClass	= new XmlAttributes();
			return overrides;
		}
		/// <summary>
		/// Analizeaza recursiv un Type cautand atributele care in XmlAttributeOverrides
		/// </summary>
		/// <param name="overrides"></param>
		/// <param name="groupName"></param>
		/// <param name="tNolClass"></param>
		private static void MakeOverride(XmlAttributeOverrides overrides, string groupName, Type tNolClass)
		{
			object[] att;
			foreach(System.Reflection.MemberInfo mi in tNolClass.GetMembers())
			{
				att = mi.GetCustomAttributes(typeof(XmlGroupAttributeAttribute), false);
				foreach(XmlGroupAttributeAttribute gAttr in att)
				{
					if(gAttr.HasGroup(groupName))
					{
						XmlAttributes xAttr = new XmlAttributes();
						xAttr.XmlAttribute =  (XmlAttributeAttribute) gAttr;
						overrides.Add(tNolClass, mi.Name, xAttr);
					}
				}
				att = mi.GetCustomAttributes(typeof(XmlGroupIgnoreAttribute), false);
				foreach(XmlGroupIgnoreAttribute giAttr in att)
				{
					if(giAttr.HasGroup(groupName))
					{
						XmlAttributes xAttr = new XmlAttributes();
						xAttr.XmlIgnore = true;
						overrides.Add(tNolClass, mi.Name, xAttr);
					}
				}
				if(mi is System.Reflection.PropertyInfo)
				{
					NXmlSerializeWrapper<T>.MakeOverride(overrides, groupName, ((System.Reflection.PropertyInfo)mi).PropertyType);
				}

			}
		}

		#region IXmlSerializable Members

		public System.Xml.Schema.XmlSchema GetSchema()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public void ReadXml(XmlReader reader)
		{
			if(xs == null)
			{
				xs = new XmlSerializer(typeof(T), MakeOverrides(GroupName));
			}

			// Expects the layout WriteXml produces inside the outer element: first Read steps past
			// the outer start tag, then the RootName start tag, T's own element, the RootName end
			// tag, and finally the outer end tag are consumed in that order.
			reader.Read();
			reader.ReadStartElement(RootName);
			innerObject = (T) xs.Deserialize(reader);
			reader.ReadEndElement();
			reader.Read();

		}

		public void WriteXml(XmlWriter writer)
		{
			// The outer element is written by the caller; this adds the RootName level that
			// ReadXml later unwraps.
			writer.WriteStartElement(RootName);
			if(xs == null)
			{
				xs = new XmlSerializer(typeof(T), MakeOverrides(GroupName));
			}
			xs.Serialize(writer, innerObject); 
			writer.WriteEndElement();
		}

		#endregion
	}
}
