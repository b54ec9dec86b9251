/*
 * Scans assemblies for view, class and query types bound to one data source and writes their
 * schema as namespaced XML elements under a root element. WriteXml drives the scan and returns how
 * many elements were written. WriteClass writes a type after its base type, once for the base
 * table and once for the history table, with two maps so a type is emitted at most once per pass.
 * WriteQuery writes a query's result class before the query itself. CreateElement and
 * CreateAttribute are shared helpers that put every element in one namespace and format bools as 1
 * or 0.
 */
using System;
using System.Reflection;
using System.Xml;
using Norrinex.ORMapper.Collection;
using Norrinex.ORMapper.Base;
using static Norrinex.ORMapper.UpgradeTool.Upgrade_errors;

namespace Norrinex.ORMapper.Base
{
/// <summary>
/// Writes XML from class, query and view types
/// </summary>
public class WriteXmlStruct
	{
		/// <summary>
		/// Number of elements written by the current WriteXml call; reset at its start and
		/// incremented once per Class, View, removed or Query element.
		/// </summary>
		int writeCount;
		[Translatable]
		const string errInvalidBaseClass = "The baseclass of class {0} is not a database class or the NObject attribute is missing";
		public const string NN_Namespace = "http://www.norrinex.net/schemas/DataStruct1";
		/// <summary>
		/// A key present means the type was handled in the base-table pass; the value records
		/// whether it carries RemoveAttribute.
		/// </summary>
		Map<Type, bool> processed;	// true if type is a remove
		/// <summary>
		/// Same as processed, for the history-table pass.
		/// </summary>
		Map<Type, bool> histProcessed;  // true if type is a remove

		public WriteXmlStruct()
		{
			processed = new Map<Type, bool>();
			histProcessed = new Map<Type, bool>();
		}

		/// <summary>
		/// Views are matched on their own NViewAttribute but on a possibly inherited
		/// DataSourceAttribute; queries are matched through the DataSourceAttribute on the type of
		/// their Item property.
		/// </summary>
		public int WriteXml(XmlElement root, Assembly[] assemblies, string connection)
		{
			writeCount = 0;
			foreach (Assembly checkAssembly in assemblies)
			{
				foreach (Type checkClass in checkAssembly.GetTypes())
				{
					object[] db = checkClass.GetCustomAttributes(typeof(NViewAttribute), false);
					if (db.Length > 0)
					{
						object[] db2 = checkClass.GetCustomAttributes(typeof(DataSourceAttribute), true);
						if (db2.Length > 0)
						{
							DataSourceAttribute dsa = (DataSourceAttribute)db2[0];
							// Since && binds tighter than ||, a data source with no provider
							// matches only an empty connection, and otherwise the provider must
							// equal the connection; example: provider null with connection empty
							// is written, provider null with a non-empty connection is skipped.
							if (dsa.Provider == null && connection == "" || dsa.Provider == connection)
							{
								NViewAttribute noa = db[0] as NViewAttribute;
								// Base-table pass first, then the history pass, which returns
								// early unless the data source enables History.
								WriteClass(root, checkClass, noa, false);
								WriteClass(root, checkClass, noa, true);
							}
						}
					}
					else
					{
						db = checkClass.GetCustomAttributes(typeof(QueryProcedureAttribute), false);
						if (db.Length > 0)
						{
							// A query without an Item property throws, because its data source is
							// only looked up on Item's type.
							PropertyInfo pi = checkClass.GetProperty("Item");
							if (pi == null)
							{
								throw new FendatoException(SR.errQueryMetadata, checkClass);
							}
							object[] db2 = pi.PropertyType.GetCustomAttributes(typeof(DataSourceAttribute), true);
							if (db2.Length > 0)
							{
								DataSourceAttribute dsa = (DataSourceAttribute)db2[0];
								if (dsa.Provider == null && connection == "" || dsa.Provider == connection)
								{
									WriteQuery(root, checkClass, (QueryProcedureAttribute)db[0]);
								}
							}
						}
					}
				}
			}
			return writeCount;
		}

		void WriteClass(XmlElement doc, Type classType, NViewAttribute noa, bool fHistory)
		{
			// These guards keep each type written once per pass even when it is reached both
			// directly and as the base of a derived type.
			if (!fHistory && processed.HasKey(classType))
				return;

			if (fHistory && histProcessed.HasKey(classType))
				return;

			DataSourceAttribute origin = null;

			DataSourceAttribute ao = null;

			// origin is the data source declared on this type itself; ao may also come from an
			// ancestor, and if neither exists the type throws.
			object[] aog = classType.GetCustomAttributes(typeof(DataSourceAttribute), false);
	
			if (aog.Length > 0)
			{
				origin = aog[0] as DataSourceAttribute;
			}


			aog = classType.GetCustomAttributes(typeof(DataSourceAttribute), true);
			if (aog.Length > 0)
			{
				ao = aog[0] as DataSourceAttribute;
				
			}
			else
			{
				throw new FendatoException(NNErrors.SR.errMissignDataSourceAttribute, classType);
			}

			
			// ManualUpgrade on the type's own data source, or else on the inherited one, skips the
			// type without marking it processed.
			if (origin == null)
			{
				if (ao.ManualUpgrade)
				{
					return;
				}
			}
			else
			{
				if (origin.ManualUpgrade)
				{
					return;
				}
			}

			// A type without its own data source inherits its table, so its base type must carry
			// NObjectAttribute and is written first, placing the parent element before the child.
			if (origin == null)
			{
				object[] db2 = null;
				if (classType.BaseType != null)
					db2 = classType.BaseType.GetCustomAttributes(typeof(NObjectAttribute), false);
				if (db2.Length == 0)
				{
					throw new FendatoException(NNErrors.SR.errInvalidBaseClass, classType.BaseType, classType.FullName);
				}
				NObjectAttribute parentClass = db2[0] as NObjectAttribute;
				WriteClass(doc, classType.BaseType, parentClass, fHistory);
			}

			// Write the remove tags
			bool isRemove = classType.GetCustomAttributes(typeof(RemoveAttribute), false).Length > 0;

			// Marked before the history checks, so a type without history is not reconsidered on
			// later visits.
			if (fHistory)
				histProcessed.SetAt(classType, isRemove);
			else
				processed.SetAt(classType, isRemove);

			if (fHistory && origin != null && !origin.History)
				return;
			if (fHistory && !ao.History)
				return;

			XmlElement el;
			// The element name follows two choices: removed or not, and whether the attribute is
			// an NObjectAttribute (Class) or a plain view (View).
			if (isRemove)
			{
				if (noa is NObjectAttribute)
					el = CreateElement(doc, "RemovedClass");
				else
					el = CreateElement(doc, "RemovedView");
			}
			else if (noa is NObjectAttribute)
				el = CreateElement(doc, "Class");
			else
				el = CreateElement(doc, "View");

			writeCount++;

			CreateAttribute(el, "name", classType.FullName);
			// The bool becomes 1 or 0 through CreateAttribute.
			CreateAttribute(el, "historyTable", fHistory);

			if (origin != null)
				CreateAttribute(el, "History", origin.History ? "1" : "0");
			else
				CreateAttribute(el, "History", ao.History ? "1" : "0");

			// Derived types record their base class in an Inherits child instead of writing data
			// source attributes.
			if (origin == null)
			{
				XmlElement subEl = CreateElement(el, "Inherits");
				CreateAttribute(subEl, "fromClass", classType.BaseType.FullName);
			}

			noa.WriteAttributes(el, classType, fHistory);

			if (origin != null)
			{
				origin.WriteAttributes(el, classType);
			}

			WriteOtherAttributes(el, classType.GetCustomAttributes(false), classType, false);

			// Removed types get no property elements; fBaseType is true when the type declares its
			// own data source.
			if (!isRemove)
				WriteProperties(el, classType, origin != null, fHistory);
		}

		void WriteQuery(XmlElement root,
			Type queryType,
			QueryProcedureAttribute qpa)
		{
			// Queries whose result class lacks NViewAttribute are skipped without error.
			Type classType = OdbClassManager.QueryType(queryType);
			object[] db = classType.GetCustomAttributes(typeof(NViewAttribute), false);
			if (db.Length < 1)
				return;

			if (qpa.ManualUpgrade)
			{
				return;
			}

			// The result class is written in the base-table pass before the Query element, so it
			// precedes the query in the output.
			WriteClass(root, classType, (NViewAttribute)db[0], false);

			XmlElement classElement = CreateElement(root, "Query");
			qpa.WriteAttributes(classElement, queryType);
			writeCount++;

			WriteOtherAttributes(classElement, queryType.GetCustomAttributes(false), queryType, false);

			// Every instance property, public or not, that carries a FieldValueAttribute becomes a
			// field; Init binds the attribute to its property before writing.
			foreach (PropertyInfo propInfo in queryType.GetProperties(BindingFlags.Public|BindingFlags.NonPublic|BindingFlags.Instance))
			{
				db = propInfo.GetCustomAttributes(typeof(FieldValueAttribute), false);
				if (db.Length == 0)
					continue;

				FieldValueAttribute qa = (FieldValueAttribute)db[0];
				qa.Init(propInfo);
				qa.WriteAttribute(classElement, queryType, qa, true, false);
			}
		}

		void WriteProperties(XmlElement classElement, Type classType, bool fBaseType, bool fHistory)
		{
			FieldValueAttribute[] fvas = FieldValueAttribute.GetValueTypes(classType);
			foreach (FieldValueAttribute fva in fvas)
			{
				fva.WriteAttribute(classElement, classType, fva, fBaseType, fHistory);
			}
		}

		void WriteOtherAttributes(XmlElement classElement, object[] attributes,
			Type classType,
			bool fHistory)
		{
			// Only attributes implementing IXmlAttribute are written; all others are ignored.
			foreach (object attribute in attributes)
			{
				if (attribute is IXmlAttribute)
				{
					IXmlAttribute ixattribute = (IXmlAttribute)attribute;
					ixattribute.WriteAttribute(classElement, null, classType, null, fHistory);
				}
			}
		}


		/// <summary>
		/// The attribute is appended before its value is set: true becomes 1, false 0, null an
		/// empty string, and anything else its ToString, so 42 gives 42.
		/// </summary>
		public static XmlAttribute CreateAttribute(XmlElement parent, string name, object value)
		{
			XmlAttribute retVal = parent.OwnerDocument.CreateAttribute(name);
			parent.Attributes.Append(retVal);

			if (value is bool)
			{
				retVal.Value = (bool)value ? "1" : "0";
			}
			else if (value == null)
			{
				retVal.Value = "";
			}
			else
			{
				retVal.Value = value.ToString();
			}
			return retVal;
		}

		public static XmlElement CreateElement(XmlElement parent, string name)
		{
			// Every element gets the prefix n and NN_Namespace and is appended as the parent's
			// last child.
			XmlElement retVal = parent.OwnerDocument.CreateElement("n", name, NN_Namespace);
			parent.AppendChild(retVal);
			return retVal;
		}

	}

}
