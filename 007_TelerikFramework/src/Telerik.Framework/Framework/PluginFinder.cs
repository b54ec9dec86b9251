/*
 * Scans a directory for DLLs, loads each one by assembly name into the current AppDomain,
 * registers it with TypeResolutionService, and collects the concrete types that implement IModule.
 * SearchPath clears and refills one shared list and returns that same instance, so a later search
 * also changes results returned earlier. A file that fails to load or reflect is logged and
 * skipped, and the scan moves on to the next file.
 */
namespace Telerik
{
	using System;
	using System.IO;
	using System.Collections.Generic;
	using System.Reflection;

	using Telerik.Resources;
	using Telerik.Utilities;
	
	/// <summary>
	/// Summary description for PluginFinder.
	/// </summary>
	[Serializable]
	internal sealed class PluginFinder
	{
		private List<Type> types = new List<Type>();

		// a default constructor is required
		public PluginFinder() {}

		public IList<Type> SearchPath(string path)
		{
			types.Clear();
			foreach (string file in Directory.GetFiles(path, "*.dll")) 
				TryLoadingPlugin(file);

			return types;
		}

		private void TryLoadingPlugin(string path)
		{
			try 
			{
				FileInfo fi = new FileInfo(path);
				if (fi == null)
					return;

				// ignore the Telerik.Framework.dll
				if (fi.Name.Equals("Telerik.Framework.dll", StringComparison.CurrentCultureIgnoreCase))
				{
					return;
				}
				
				// The file name without its extension becomes the assembly name, so "Foo.dll"
				// loads as "Foo" through the domain's normal resolution rather than from this
				// path.
				path = fi.Name.Replace(fi.Extension, String.Empty);
				Assembly assembly = AppDomain.CurrentDomain.Load(path);

				TypeResolutionService.RegisterAssembly(assembly.GetName());

				// find all Models available                
				foreach (Type module in assembly.GetTypes())
				{
					// we select all the classes that implements the IModule interface
					foreach (Type i in module.GetInterfaces())
					{
						// GetInterfaces includes inherited interfaces, so IWebModule types match
						// too; break stops a type being added twice.
						if (i.Equals(typeof(IModule)) && !module.IsAbstract)
						{
							types.Add(module);
							break;
						}
					}
				}
			} 
			catch (Exception ex) 
			{
				Log.Exception(this, Messages.ErrorLoadingModule, ex);
				ReflectionTypeLoadException reflectionException = ex as ReflectionTypeLoadException;

				// GetTypes throws this when some types fail to load, and the per-type causes are
				// logged separately.
				if (reflectionException != null)
				{
					foreach (Exception reflectionLoader in reflectionException.LoaderExceptions)
					{
						Log.Exception(this, Messages.ErrorLoadingModule, reflectionLoader);
					}
				}
			}
		}
	}
}
