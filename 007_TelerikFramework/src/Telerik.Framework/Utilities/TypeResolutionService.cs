namespace Telerik.Utilities
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Web.Compilation;
	using System.Web.Hosting;

	/// <summary>
	/// Resolves type names stored in the database and in the configuration. Names written as
	/// "Type, Assembly" may name assemblies that no longer exist (the modules were separate
	/// assemblies once): such a type is found by its full name in the registered assemblies, the
	/// assemblies of the web application and the assemblies already loaded.
	/// </summary>
	public static class TypeResolutionService
	{
		private static List<AssemblyName> assemblies = new List<AssemblyName>();

		/// <summary>
		/// Adds an assembly to the ones searched for types.
		/// </summary>
		public static void RegisterAssembly(AssemblyName assemblyName)
		{
			lock (assemblies)
			{
				foreach (AssemblyName name in assemblies)
				{
					if (name.FullName == assemblyName.FullName)
						return;
				}
				assemblies.Add(assemblyName);
			}
		}

		public static Type ResolveType(string typeName)
		{
			return ResolveType(typeName, false);
		}

		public static Type ResolveType(string typeName, bool throwOnError)
		{
			Type type = null;
			try
			{
				type = Type.GetType(typeName, false);
			}
			catch (System.IO.IOException)
			{
				// the assembly part names an assembly that can't be loaded
			}
			if (type == null)
			{
				string fullName = FullTypeName(typeName);
				if (HostingEnvironment.IsHosted)
					type = BuildManager.GetType(fullName, false);
				if (type == null)
					type = FindInRegistered(fullName);
				if (type == null)
				{
					foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
					{
						type = assembly.GetType(fullName, false);
						if (type != null)
							break;
					}
				}
			}
			if (type == null && throwOnError)
				throw new TypeLoadException(String.Format("Could not load type '{0}'.", typeName));
			return type;
		}

		private static Type FindInRegistered(string fullName)
		{
			AssemblyName[] names;
			lock (assemblies)
				names = assemblies.ToArray();
			foreach (AssemblyName name in names)
			{
				Type type = Assembly.Load(name).GetType(fullName, false);
				if (type != null)
					return type;
			}
			return null;
		}

		/// <summary>
		/// The type name without its assembly part ("A`1[[B, X]], Y" gives "A`1[[B, X]]").
		/// </summary>
		private static string FullTypeName(string typeName)
		{
			int depth = 0;
			for (int i = 0; i < typeName.Length; i++)
			{
				char c = typeName[i];
				if (c == '[')
					depth++;
				else if (c == ']')
					depth--;
				else if (c == ',' && depth == 0)
					return typeName.Substring(0, i).Trim();
			}
			return typeName.Trim();
		}
	}
}
