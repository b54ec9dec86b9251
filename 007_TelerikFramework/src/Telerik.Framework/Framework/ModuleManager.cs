namespace Telerik
{
	using System;
	using System.Reflection;
	using System.Collections;
	using System.Collections.Generic;
	using System.Web;
	using System.Web.UI;
	using System.Web.Compilation;
	using System.Web.Hosting;

	using Telerik.Resources;
	using Telerik.Utilities;
	
	/// <summary>
	/// Summary description for Assembly management
	/// </summary>
	public static class ModuleManager
	{
		private static bool loaded = false;

		private static object syncRoot = new object();
		private static Dictionary<string, IWebModule> webModules = new Dictionary<string, IWebModule>();
		private static Dictionary<string, IWinModule> winModules = new Dictionary<string, IWinModule>();

		public static IDictionary<string, IWebModule> WebModules
		{
			get { return webModules; }
		}

		public static IDictionary<string, IWinModule> WinModules
		{
			get	{ return winModules; }
		}

		/// <summary>
		/// The first use of any member runs a full load.
		/// </summary>
		static ModuleManager()
		{
			LoadModules();
		}

		public static void LoadModules()
		{
			LoadModules(true);
		}

		/// <summary>
		/// With reload false, nothing happens once a load has completed.
		/// </summary>
		public static void LoadModules(bool reload)
		{
			// clear the caches
			if (reload || !loaded )
			{
				lock (syncRoot)
				{
					
					string path		= Assembly.GetExecutingAssembly().Location;
					// PluginFinder is serializable, not MarshalByRefObject: a second AppDomain would hand back a
					// copy that searches in this domain anyway, and Mono's AppDomain.Unload is fragile
					PluginFinder pf = new PluginFinder();
					// search the folder of the assemblies (not of their shadow copies), the site's bin when hosted
					path = HostingEnvironment.IsHosted ? HttpRuntime.BinDirectory :
						System.IO.Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);

					// searching for IModules
					IList<Type> modules = pf.SearchPath(path);
					

					// clear the caches
					webModules.Clear();
					winModules.Clear();

					List<IModule> tmpWebModules = new List<IModule>();
					foreach (Type module in modules)
					{
						try 
						{
							IModule m = (IModule)Activator.CreateInstance(module);
						
							if (m is IWebModule)
								tmpWebModules.Add(m);

							if (m is IWinModule)
								winModules.Add(m.Name, (IWinModule)m);
						} 
						catch (Exception ex) 
						{
							Log.Exception(module, Messages.ErrorLoadingModule, ex);
						}
					}

					// load web modules only if service is running under HTTP context
					if (HostingEnvironment.IsHosted)
					{
						foreach (Assembly assembly in BuildManager.CodeAssemblies)
						{
							// locate types there implement IModule interface
							Type[] types;
							try
							{
								types = assembly.GetTypes();
							}
							catch (Exception ex)
							{
								Log.Exception(typeof(ModuleManager), Messages.ErrorLoadingModule, ex);
								// If GetTypes fails, the whole assembly is skipped, not just the
								// types that failed.
								continue;
							}
							foreach (Type module in types)
							{
								foreach (Type i in module.GetInterfaces())
								{
									// Interface types also count as abstract, so only concrete
									// classes are instantiated.
									if (i.Equals(typeof(IWebModule)) && !module.IsAbstract)
									{
										try
										{
											tmpWebModules.Add((IModule)Activator.CreateInstance(module));
										}
										catch (Exception ex)
										{
											Log.Exception(module, Messages.ErrorLoadingModule, ex);
											break;
										}

										TypeResolutionService.RegisterAssembly(assembly.GetName());
										
										// One match per type is enough. Stopping here adds each
										// type only once.
										break;
									}
								}
							}
						}
					}

					// Web modules are sorted by Name before they are put into webModules. A null
					// Name throws here.
					tmpWebModules.Sort(delegate( IModule mdl1,IModule mdl2 ) { return mdl1.Name.CompareTo(mdl2.Name); });
					
					foreach (IWebModule mdl in tmpWebModules)
						webModules.Add(mdl.Name, mdl);

					loaded = true;
				}
			}
		}
	}
}
