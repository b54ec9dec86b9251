using System;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;

namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// Looks up translated texts in the embedded string tables of an assembly.
	/// </summary>
	public static class ResourceAccess
	{
		private static Dictionary<string, ResourceManager> managers = new Dictionary<string, ResourceManager>();

		/// <summary>
		/// Returns the text named name of the table (an embedded "*.table.resources") of the
		/// assembly for the current UI culture, or null when there is no such table or text.
		/// </summary>
		public static string GetResource(Assembly asm, string table, string name)
		{
			ResourceManager rm = GetManager(asm, table);
			if (rm == null)
				return null;
			try
			{
				return rm.GetString(name);
			}
			catch (MissingManifestResourceException)
			{
				return null;
			}
		}

		/// <summary>
		/// Returns the mapper's text named name, or the default text, formatted with the arguments.
		/// </summary>
		public static string GetResourceString(string name, string defaultText, params object[] args)
		{
			string text = GetResource(typeof(ResourceAccess).Assembly, "Errors", name);
			if (text == null)
				text = defaultText;
			// String.Format is applied even with no arguments, so literal braces in a text must be
			// doubled.
			return String.Format(text, args);
		}

		private static ResourceManager GetManager(Assembly asm, string table)
		{
			// Managers are cached per assembly and table. A miss is stored as null, so a failed
			// lookup is not scanned again.
			string key = asm.FullName + "|" + table;
			lock (managers)
			{
				ResourceManager rm;
				if (managers.TryGetValue(key, out rm))
					return rm;
				string suffix = "." + table + ".resources";
				foreach (string res in asm.GetManifestResourceNames())
				{
					// The first resource whose name ends in ".<table>.resources"
					// (case-insensitive), or that is exactly "<table>.resources", is used.
					if (res.EndsWith(suffix, StringComparison.OrdinalIgnoreCase) || res == table + ".resources")
					{
						rm = new ResourceManager(res.Substring(0, res.Length - ".resources".Length), asm);
						break;
					}
				}
				managers[key] = rm;
				return rm;
			}
		}
	}
}
