/*
 * Reads data-connection entries from XML configuration, creates a provider object for each through
 * reflection and copies matching attributes onto its writable properties. It works either as a
 * configuration section handler (Create) or on a file or document given directly (ReadConfig,
 * ConnectConfig, ConnectUsing). The file paths first rewrite assembly version text in attribute
 * values to this assembly's version. UpdateConfig goes the other way, registering this handler in
 * the document and writing every loaded provider back as a connection element. Each read appends
 * to loadedConnections and providerAssemblies, and nothing here clears them, so reading the same
 * section twice yields duplicate providers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Reflection;
using System.Xml;
using System.IO;

using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Collection;
using Norrinex.ORMapper.Support;

namespace Norrinex.ORMapper.DataProviders
{
	public class DSConfig : IConfigurationSectionHandler
	{
		[Translatable]
		const string errDriverType = "Unable to load driver {0} from assembly {1}. Check the driver and driverAttribute values in the application config file. \nNOTE! If you have upgraded from a previous version of Norrinex.net, you must ensure that the version numbers in the application config file are correct!";
		[Translatable]
		const string errDriverConstructor = "Driver {0} is missing a suitable constructor or the type isn't DataProvider.";

		/// <summary>
		/// These are matched against lowercased attribute values, so the match ignores case while
		/// the rewritten text keeps its original casing outside the replaced span.
		/// </summary>
		const string UpgString = "norrinex.engine.v4.2, version=4.2.";
		const string UpgString2 = "nn4_engine, version=4.0.";
		const string UpgStringPostfix = ", culture=neutral, publickeytoken=c50af72fde0670b7";

		List<OdbDataProvider> loadedConnections = new List<OdbDataProvider>();
		public DSConfig()
		{
			// Seeding the set with this assembly lets Providers list its provider types before any
			// driver has been loaded.
			providerAssemblies = new Set<Assembly>();
			providerAssemblies.Add(typeof(DSConfig).Assembly);
		}

		public object Create(object parent, object configContext, XmlNode section)
		{
			string path = ".";
			// path parameter is not provided in dotnet2 version, so we must get the path of current
			// executing assembly instead.
			if (Assembly.GetEntryAssembly() != null) {
				path = Path.GetDirectoryName(Assembly.GetEntryAssembly().CodeBase);
			}
			// Runtime mode: inactive connections are skipped and the source is passed to the
			// driver constructor.
			ReadConnections(false, section, path);
			return this;
		}

		public const string DefaultSourceName = "(default)";
		[Translatable]
		const string errNoSource = "No connection for source {0}";

		/// <summary>
		/// fConfig true loads every connection, inactive ones included, and constructs each with a
		/// null source for editing; false loads only active ones for use.
		/// </summary>
		public void ReadConnections(bool fConfig, XmlNode section, string path) {
			string baseDir = Path.GetDirectoryName(path);

			foreach (XmlNode node in section.ChildNodes) {
				if (node.LocalName != "connection") 
					continue;

				bool active = false;
				// The lowercase attribute wins; if neither spelling is present the indexer returns
				// null and this throws, and Boolean.Parse throws on anything but true or false.
				if (node.Attributes["active"] != null)
					active = Boolean.Parse(node.Attributes["active"].Value);
				else
					active = Boolean.Parse(node.Attributes["Active"].Value);

				if (!active && !fConfig)
					continue;

				string driverName = node.Attributes["driver"].Value;
				
				string assemblyName = null;
				if (node.Attributes["driverAssembly"] != null)
					assemblyName = node.Attributes["driverAssembly"].Value;

				// This one is used to MAKE OUR CODE work on different NAMESPACES
				// so we don't need registration for the Drivers :-|
				Type driverType = NNSettings.LoadHintedType(assemblyName, driverName, false);
				if (driverType == null) {
					throw new FendatoException("errDriverType", errDriverType, driverName, assemblyName);
				}
				
				
				string source = "";

				if (node.Attributes["source"] != null)
					source = node.Attributes["source"].Value;

				// When both attributes exist, DefaultSource overrides source.
				if (node.Attributes["DefaultSource"] != null)
					source = node.Attributes["DefaultSource"].Value;

				// The driver must have a public constructor taking exactly one string.
				ConstructorInfo constr_defaults = driverType.GetConstructor(new Type[] {typeof(string) });
				if (constr_defaults == null)
					throw new FendatoException("errDriverConstructor", errDriverConstructor, driverType.FullName);

				// The as-cast gives null for a type that is not an OdbDataProvider, which is
				// reported with the same constructor error.
				OdbDataProvider loadedConnection = constr_defaults.Invoke(new object[] {fConfig ? null : source }) as OdbDataProvider;
				if (loadedConnection == null) 
					throw new FendatoException("errDriverConstructor", errDriverConstructor, driverType.FullName);

				AddProviderAssembly(loadedConnection.GetType().Assembly);

				// Attribute values applied here can overwrite the source or active state the
				// constructor set.
				ReadFromNode(node, baseDir, loadedConnection);
				loadedConnections.Add(loadedConnection);
			}
		}
		
		void ReadFromNode(XmlNode conNode, string dir, OdbDataProvider provider) {
			PropertyDescriptorCollection allprops = TypeDescriptor.GetProperties(provider);
			foreach (PropertyDescriptor prop in allprops) {
				if (prop.IsReadOnly) 
					continue;
				string name = prop.Name;
				// Lookup is by exact property name first, then by legacy lowercase names; for
				// example a ConnectionString property with only connection="..." present reads
				// from the connection attribute.
				if (conNode.Attributes[name] == null) {
					if (prop.Name == "ConnectionString") 
						name = "connection";
					if (prop.Name == "DefaultSource")
						name = "source";
					if (prop.Name == "Active") 
						name = "active";
				}
				if (conNode.Attributes[name] != null) {
					TypeConverter conv = prop.Converter;
					// The property's TypeConverter parses the text, and any conversion failure
					// propagates to the caller.
					prop.SetValue(provider, conv.ConvertFromString(conNode.Attributes[name].Value));
				}
			}

		}

		public XmlDocument ReadConfig(string path) {
			return ReadConfig(path, true);
		}

		/// <summary>
		/// The version upgrade changes only the in-memory document; every dataConnections child of
		/// the root is read, with path treated as a file path.
		/// </summary>
		XmlDocument ReadConfig(string path, bool fConfig) {
			XmlDocument doc = new XmlDocument();
			doc.Load(path);
			UpgradeVersion(doc);

			foreach (XmlNode node in doc.DocumentElement.ChildNodes) {
				if (node.LocalName != "dataConnections") 
					continue;
				ReadConnections(fConfig, node, path);
			}
			return doc;
		}

		public void ConnectConfig(string path) {
			ReadConfig(path, false);
		}

		/// <summary>
		/// Starting from the document's children means the root and every nested element are
		/// visited recursively.
		/// </summary>
		public static void UpgradeVersion(XmlDocument doc) {
			// Upgrade must take place in all nodes.
			foreach (XmlNode node in doc.ChildNodes) {
				UpgradeNode(node);
			}
		}

		static void UpgradeNode(XmlNode node) 
		{
			if (node.Attributes != null) {
				foreach (XmlAttribute attr in node.Attributes) {
					UpgradeAttribute(attr);
				}
			}

			if (node.ChildNodes != null) {
				foreach (XmlNode node2 in node.ChildNodes) {
					UpgradeNode(node2);
				}
			}

		}

		static void UpgradeAttribute(XmlAttribute attr) {
			int indexOf = -1;
			if (attr.Value != null)
				indexOf = attr.Value.ToLower().IndexOf(UpgString);
			while (indexOf >= 0) {
				int indexOf2 = attr.Value.ToLower().IndexOf(UpgStringPostfix, indexOf);
				if (indexOf2 > 0) {
					// OK, found an upgrade string
					AssemblyName myName = typeof(DSConfig).Assembly.GetName();
					// UpgString is 34 characters, so subtracting 4 keeps everything up to and
					// including "version=", then appends this assembly's version and resumes at
					// the postfix, turning "Version=4.2.x.y, culture..." into "Version=<current>,
					// culture...".
					string newValue = attr.Value.Substring(0, indexOf + UpgString.Length - 4) + myName.Version.ToString() + attr.Value.Substring(indexOf2);
					attr.Value = newValue;
				}
				indexOf = attr.Value.ToLower().IndexOf(UpgString, indexOf + UpgString.Length);
			}

			indexOf = -1;
			if (attr.Value != null)
				indexOf = attr.Value.ToLower().IndexOf(UpgString2);
			while (indexOf >= 0) {
				int indexOf2 = attr.Value.ToLower().IndexOf(UpgStringPostfix, indexOf);
				if (indexOf2 > 0) {
					// OK, found an upgrade string
					AssemblyName myName = typeof(DSConfig).Assembly.GetName();
					// The older form is replaced wholesale, from its start up to the postfix, by
					// the current engine name and version.
					string newValue = attr.Value.Substring(0, indexOf) + "Norrinex.Engine.v4.2, Version=" + myName.Version.ToString() + attr.Value.Substring(indexOf2);
					attr.Value = newValue;
				}
				indexOf = attr.Value.ToLower().IndexOf(UpgString2, indexOf + UpgString2.Length);
			}
		}

		/// <summary>
		/// Like ConnectConfig but on an already loaded document, and no version upgrade is applied.
		/// </summary>
		public void ConnectUsing(XmlDocument configDoc, string path)
		{
			foreach (XmlNode node in configDoc.DocumentElement.ChildNodes) {
				if (node.LocalName != "dataConnections") 
					continue;
				ReadConnections(false, node, path);
			}
		}

		/// <summary>
		/// Every dataConnections element is emptied, including its attributes, and all loaded
		/// connections are written into the last one, or into a new one appended to the document's
		/// last child.
		/// </summary>
		public void UpdateConfig(XmlDocument doc) {
			UpdateHandler(doc);

			// Clear old connections from der' config document.
			foreach (XmlNode node in doc.DocumentElement.ChildNodes) {
				if (node.LocalName != "dataConnections")
					continue;
				node.RemoveAll();
			}

			XmlNode connNode = null;
			foreach (XmlNode node in doc.DocumentElement.ChildNodes) {
				if (node.LocalName != "dataConnections")
					continue;
				connNode = node;
			}

			if (connNode == null) {
				connNode = doc.CreateElement("dataConnections");
				doc.LastChild.AppendChild(connNode);
			}

			foreach (OdbDataProvider conn in loadedConnections) {
				XmlElement conNode = doc.CreateElement("connection");
				WriteToNode(conNode, conn);
				connNode.AppendChild(conNode);
			}

		}

		void WriteToNode(XmlElement conNode, OdbDataProvider provider) {
			// Properties are written under their exact names, which the reader finds before trying
			// the legacy names; properties whose value is null are omitted.
			AddAttribute(conNode, "driver", provider.GetType().AssemblyQualifiedName);
			AddAttribute(conNode, "driverAssembly", provider.GetType().Assembly.Location);
			PropertyDescriptorCollection allprops = TypeDescriptor.GetProperties(provider);
			foreach (PropertyDescriptor prop in allprops) {
				if (prop.IsReadOnly) 
					continue;
				string name = prop.Name;
				if (prop.GetValue(provider) != null)
					AddAttribute(conNode, name, prop.Converter.ConvertToString(prop.GetValue(provider)));
			}
		}

		void UpdateHandler(XmlDocument doc) {
			XmlNode sectionNode = null;
			// A configSections element is recognised only as the root's first child; an entry
			// without a name attribute throws here.
			if (doc.DocumentElement.FirstChild != null && doc.DocumentElement.FirstChild.LocalName == "configSections") {
				sectionNode = doc.DocumentElement.FirstChild;
				foreach (XmlNode node in sectionNode.ChildNodes) {
					string nodeName = node.Attributes["name"].Value;
					if (nodeName == "dataConnections") {
						node.Attributes["type"].Value = typeof(DSConfig).AssemblyQualifiedName;
						// An existing registration just has its type repointed at this class.
						return;
					}
				}
			}
			// If configSections was found without a matching entry, the new section element is
			// appended to it rather than to a new block.
			if (sectionNode == null) {
				sectionNode = doc.CreateElement("configSections");
				doc.LastChild.PrependChild(sectionNode);
			}
				
			XmlElement sect = doc.CreateElement("section");
			sectionNode.AppendChild(sect);
			AddAttribute(sect, "name", "dataConnections");
			AddAttribute(sect, "type", typeof(DSConfig).AssemblyQualifiedName);
		}

		internal static void AddAttribute(XmlNode node, string name, string val) {
			XmlAttribute attr = node.OwnerDocument.CreateAttribute(name);
			attr.Value = val;
			// SetNamedItem replaces any existing attribute of the same name.
			node.Attributes.SetNamedItem(attr);
		}

		public List<OdbDataProvider> Connections { get {
			return loadedConnections;
		} }

		/// <summary>
		/// Opens every loaded provider, including inactive ones loaded in config mode; the first
		/// failure stops the rest.
		/// </summary>
		public void ConnectAll()
		{
			foreach (OdbDataProvider provider in loadedConnections) {
				provider.Open();
			}
		}

		public OdbDataProvider Find(string source, bool fMustFind) 
		{
			foreach (OdbDataProvider provider in Connections) {
				// Returns the first active provider whose DefaultSource equals source by
				// case-sensitive string comparison, in load order.
				if (provider.Active && provider.DefaultSource == source)
					return provider;
			}
			if (fMustFind) 
				throw new FendatoException("errNoSource", errNoSource, source);
			return null;
		}

		Set<Assembly> providerAssemblies;
		
		public void AddProviderAssembly(Assembly assembly) {
			providerAssemblies.Add(assembly);
		}
		/// <summary>
		/// Recomputed on each read: concrete exported subclasses of OdbDataProvider from every
		/// registered assembly.
		/// </summary>
		public List<Type> Providers {
			get {
				List<Type> providers = new List<Type>();
				foreach (Assembly asm in providerAssemblies) {
					foreach (Type type in asm.GetExportedTypes()) {   
						if (type.IsSubclassOf(typeof(OdbDataProvider)) && (!type.IsAbstract))
							providers.Add(type);
					}
				}
				return providers;
			}
		}
    }
	
}
