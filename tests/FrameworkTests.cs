/*
 * Tests the framework services and the Telerik.DataAccess helpers directly, with no web request:
 * finding modules, resolving type names, notifying cache subscribers and building the providers of
 * a ManagerBase. TestWebModule, TestProvider and TestManager are used only by these tests.
 * TestManager counts its initializations in a static field, so the manager test can check that
 * several managers share one set of providers. Belonging to the PostgreSQL collection keeps these
 * tests from running in parallel with the other tests of that collection.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using Norrinex.ORMapper.Base;
using Telerik;
using Telerik.DataAccess;
using Telerik.Utilities;
using Tests.Model;
using Xunit;

namespace Tests
{
	/// <summary>
	/// A module of the test assembly, found by ModuleManager in the folder of the assemblies.
	/// </summary>
	public class TestWebModule : WebModule
	{
		/// <summary>
		/// The key under which ModuleManager.WebModules holds this module, the one the first test
		/// looks up.
		/// </summary>
		public override string Name { get { return "TestModule"; } }
		public override string Title { get { return "Test"; } }
		public override string Description { get { return "A module of the tests"; } }
		/// <summary>
		/// An empty toolbox: the module brings no controls.
		/// </summary>
		public override ToolboxItemCollection Controls { get { return new ToolboxItemCollection(new ToolboxItem[0]); } }
	}

	/// <summary>
	/// The framework's services (007) and the data access helpers of Telerik.DataAccess.
	/// </summary>
	[Collection("PostgreSQL")]
	public class FrameworkTests
	{
		[Fact]
		public void ModuleManagerFindsTheModulesInTheFolderOfTheAssemblies()
		{
			ModuleManager.LoadModules(true);
			// The entry is found by the module's Name and is an instance of this test class.
			Assert.IsType<TestWebModule>(ModuleManager.WebModules["TestModule"]);
			// abstract module classes (WebModule) are left out
			Assert.DoesNotContain(ModuleManager.WebModules.Values, m => m.GetType().IsAbstract);
		}

		[Fact]
		public void TypeResolutionServiceResolvesTypesOfOldAssemblies()
		{
			// A name that points at Telerik.Cms.Engine still resolves to the
			// CacheDependencyHandler of Telerik.DataAccess.
			Assert.Same(typeof(CacheDependencyHandler),
				TypeResolutionService.ResolveType("Telerik.DataAccess.CacheDependencyHandler, Telerik.Cms.Engine"));
			// An unknown type gives null by default; passing true as the second argument makes it
			// throw instead.
			Assert.Null(TypeResolutionService.ResolveType("Telerik.NoSuchType, Telerik.Polls"));
			Assert.Throws<TypeLoadException>(() => TypeResolutionService.ResolveType("Telerik.NoSuchType, Telerik.Polls", true));
		}

		[Fact]
		public void CacheDependencyHandlerNotifiesTheSubscribersOfAType()
		{
			List<object> orders = new List<object>();
			int lines = 0;
			// The TestOrder subscriber records the sender it receives, while the TestLine
			// subscriber only counts its calls.
			CacheDependencyHandler.Subscribe(typeof(TestOrder), delegate(object sender, EventArgs e) { orders.Add(sender); });
			CacheDependencyHandler.Subscribe(typeof(TestLine), delegate { lines++; });
			CacheDependencyHandler.Notify(typeof(TestOrder));
			// Notify passes the type itself as the sender. Only the subscribers of that type run,
			// so lines stays 0.
			Assert.Equal(new object[] { typeof(TestOrder) }, orders);
			Assert.Equal(0, lines);
		}

		[Fact]
		public void ManagerBaseBuildsTheProvidersOnceAndChoosesTheDefault()
		{
			// With no name given, the manager takes DefaultProvider, which is "second".
			TestManager manager = new TestManager();
			Assert.Equal("second", manager.Provider.Name);
			// The providers keep the order in which ProvidersSettings lists them.
			Assert.Equal(new[] { "first", "second" }, new List<string>(manager.GetProviders().Keys).ToArray());
			// A manager created for a named provider gets the very instance the first manager
			// built.
			Assert.Same(manager.GetProviders()["first"], new TestManager("first").Provider);
			// OnInitialized has run only once, even though several managers were created,
			// including the one it creates itself.
			Assert.Equal(1, TestManager.Initialized);
			// A name that is not in the settings raises a configuration error.
			Assert.Throws<System.Configuration.ConfigurationErrorsException>(() => new TestManager("none"));
		}

		public class TestProvider : System.Configuration.Provider.ProviderBase { }

		public class TestManager : ManagerBase<TestProvider>
		{
			/// <summary>
			/// Static, so it counts OnInitialized calls across all TestManager instances.
			/// </summary>
			public static int Initialized;

			public TestManager() { }
			public TestManager(string provider) : base(provider) { }

			public override string DefaultProvider { get { return "second"; } }
			public override string ModuleName { get { return "Test"; } }

			/// <summary>
			/// Built anew on each read: two providers of the same type, "first" and "second", in
			/// that order.
			/// </summary>
			protected override System.Configuration.ProviderSettingsCollection ProvidersSettings
			{
				get
				{
					System.Configuration.ProviderSettingsCollection settings = new System.Configuration.ProviderSettingsCollection();
					settings.Add(new System.Configuration.ProviderSettings("first", typeof(TestProvider).AssemblyQualifiedName));
					settings.Add(new System.Configuration.ProviderSettings("second", typeof(TestProvider).AssemblyQualifiedName));
					return settings;
				}
			}

			protected override void OnInitialized()
			{
				Initialized++;
				// a manager created while the providers are initialized finds them ready
				Assert.NotNull(new TestManager().Provider);
			}
		}
	}
}
