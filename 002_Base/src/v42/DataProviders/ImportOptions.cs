/*
 * Holds import settings, an abstract base for importable items and a simple node tree.
 * ImportOptions carries two flags and the list of items to import. Each ImportItem subclass writes
 * its own output to a TextWriter through BuildImport. ImportDBObject nodes hold a name, a leaf
 * flag, an arbitrary tag and a list of child nodes.
 */
using System;
using System.Collections.Generic;

namespace Norrinex.ORMapper.DataProviders
{
	/// <summary>
	/// Options for importing
	/// </summary>
	public class ImportOptions
	{
		private bool camelCase;
		public bool CamelCase {
			get { return camelCase; }
			set { camelCase = value; }
		}

		private bool defaultQueries;

		public bool DefaultQueries {
			get { return defaultQueries; }
			set { defaultQueries = value; }
		}

		/// <summary>
		/// This list stays null until it is assigned.
		/// </summary>
		private List<ImportItem> importSet;

		public List<ImportItem> ImportSet {
			get { return importSet; }
			set { importSet = value; }
		}
	}

	public abstract class ImportItem
	{
		private string name;

		public string Name {
			get { return name; }
			set { name = value; }
		}
		private ImportItemTypes type;

		public ImportItemTypes Type {
			get { return type; }
			set { type = value; }
		}

		public abstract void BuildImport(Base.OdbDataProvider provider, ImportOptions options, System.IO.TextWriter output);

		/// <summary>
		/// Each underscore-separated chunk gets an uppercase first letter and a lowercase rest, so
		/// "ORDER_LINE" becomes "OrderLine". Null or empty input returns null.
		/// </summary>
		public static string CamelCase(string name) {
			if (name == null || name.Length == 0)
				return null;
			string[] names = name.Split("_".ToCharArray());
			string ret = null;
			// Empty chunks are skipped, so input made only of underscores, such as "__", also
			// returns null.
			foreach (string chunk in names) {
				if (chunk.Length > 0) {
					ret += chunk.Substring(0, 1).ToUpper() + chunk.Substring(1).ToLower();
				}
			}
			return ret;
		}
	}

	/// <summary>
	/// Will be removed.
	/// </summary>
	[Obsolete]
	public class ImportDBObject
	{
		public string Name;
		public bool Leaf;
		/// <summary>
		/// Carries the node's payload; both constructors create Childrens, so it is never null
		/// right after construction.
		/// </summary>
		public object Tag;
		public ImportDBObjectCollection Childrens;

		public ImportDBObject()
		{
			Childrens = new ImportDBObjectCollection();
		}

		public ImportDBObject(string name, bool leaf)
		{
			Name = name;
			Leaf = leaf;
			Childrens = new ImportDBObjectCollection();
		}
	}

	/// <summary>
	/// Will be removed.
	/// </summary>
	[Obsolete]
	public class ImportDBObjectCollection : List<ImportDBObject>
	{

	}

}
