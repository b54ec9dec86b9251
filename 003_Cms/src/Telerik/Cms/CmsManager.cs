using System;
using System.Collections.Generic;
using System.Configuration;
using Norrinex.ORMapper.Base;
using Telerik.DataAccess;

namespace Telerik.Cms
{
	/// <summary>
	/// The facade of the CMS data: pages, templates and controls of the default CmsProvider
	/// (section telerik/cms). Changes are made in the manager's Transaction (the one given to the
	/// constructor, or one the manager creates); when a commit of it changes pages or their URLs
	/// (publishing a page among them) the caches of the pages, the site map first, are notified.
	/// The first manager builds the providers (each creates its schema) and the root pages.
	/// </summary>
	public class CmsManager : ManagerBase<CmsProvider>
	{
		private static object rootLock = new object();
		private bool pagesChanged;

		/// <summary>
		/// Creates a manager over the default provider; its Transaction is created on first use.
		/// </summary>
		public CmsManager()
		{
			AutoCreateTransaction = true;
		}

		/// <summary>
		/// Creates a manager over the default provider that works in the given transaction.
		/// </summary>
		/// <param name="transaction">The transaction of the caller (a new one is created when null).</param>
		public CmsManager(Transaction transaction)
			: base(transaction)
		{
			AutoCreateTransaction = true;
		}

		#region Pages

		/// <summary>
		/// Gets a page by its id, or null.
		/// </summary>
		public CmsPage GetPage(Guid id)
		{
			return this.Provider.GetPage(id);
		}

		/// <summary>
		/// Gets the root page of the application; it is created the first time.
		/// </summary>
		public RootPage GetRootPage()
		{
			return EnsureRootPage(this.Provider);
		}

		private static RootPage EnsureRootPage(CmsProvider provider)
		{
			RootPage rootPage = provider.GetRootPage();
			if (rootPage == null)
			{
				lock (rootLock)
				{
					rootPage = provider.GetRootPage();
					if (rootPage == null)
					{
						// its own transaction: a manager's may hold changes the caller has not committed yet
						Transaction tran = new Transaction();
						rootPage = provider.CreateRootPage(tran);
						tran.Commit();
					}
				}
			}
			return rootPage;
		}

		/// <summary>
		/// Gets the child pages of a page; Guid.Empty gives the pages at the top of the site.
		/// </summary>
		public IList<CmsPage> GetPages(Guid parentId)
		{
			return this.Provider.GetPages(parentId);
		}

		#endregion

		#region Templates

		/// <summary>
		/// Creates a page template in the manager's transaction.
		/// </summary>
		public PageTemplate CreateTemplate()
		{
			return this.Provider.CreateTemplate(this.Transaction);
		}

		/// <summary>
		/// Gets a page template by its id, or null.
		/// </summary>
		public PageTemplate GetTemplate(Guid id)
		{
			return this.Provider.GetTemplate(id);
		}

		/// <summary>
		/// Gets a page template by its name, or null.
		/// </summary>
		public PageTemplate GetTemplate(string name)
		{
			return this.Provider.GetTemplate(name);
		}

		/// <summary>
		/// Gets all page templates.
		/// </summary>
		public IList<PageTemplate> GetTemplates()
		{
			return this.Provider.GetTemplates();
		}

		/// <summary>
		/// Gets the page templates that are active (not broken), or those that are not.
		/// </summary>
		public IList<PageTemplate> GetTemplates(bool active)
		{
			return this.Provider.GetTemplates(active);
		}

		#endregion

		#region Controls

		/// <summary>
		/// Gets a stored web control by its id, or null.
		/// </summary>
		public CmsWebControl GetControl(Guid id)
		{
			return this.Provider.GetControl(id);
		}

		/// <summary>
		/// Gets the stored web controls of the given type.
		/// </summary>
		public IList<CmsWebControl> GetControls(Type type)
		{
			return this.Provider.GetControls(type);
		}

		#endregion

		#region Cache notification

		/// <summary>
		/// Notes whether the transaction changes pages or page URLs; the pages it saves are modified now.
		/// </summary>
		protected override void OnBeginCommit(object sender, EventArgs e)
		{
			pagesChanged = false;
			Transaction tran = sender as Transaction;
			if (tran != null)
			{
				foreach (IOdbClass item in tran)
				{
					if (item is PageBase || item is CmsUrl)
						pagesChanged = true;
					if (item is PageBase && item.CurrentState != OdbObjectStates.Deleted)
						((PageBase)item).DateModified = DateTime.Now;
				}
			}
			base.OnBeginCommit(sender, e);
		}

		/// <summary>
		/// Tells the caches of the pages (the site map) that the pages have changed.
		/// </summary>
		protected override void OnEndCommit(object sender, EventArgs e)
		{
			base.OnEndCommit(sender, e);
			if (pagesChanged)
			{
				pagesChanged = false;
				CacheDependencyHandler.Notify(typeof(CmsPage));
			}
		}

		#endregion

		#region ManagerBase members

		/// <summary>
		/// Runs once, when the first manager has built the providers (and each provider its schema):
		/// gives every provider's application its root page.
		/// </summary>
		protected override void OnInitialized()
		{
			base.OnInitialized();
			foreach (CmsProvider provider in Providers.Values)
				EnsureRootPage(provider);
		}

		/// <summary>
		/// Gets the name of the default provider of section telerik/cms.
		/// </summary>
		public override string DefaultProvider
		{
			get
			{
				CmsSectionHandler handler = ConfigHelper.CmsHandler;
				if (handler == null)
					return String.Empty;
				return handler.DefaultProvider;
			}
		}

		/// <summary>
		/// Gets the providers of section telerik/cms.
		/// </summary>
		protected override ProviderSettingsCollection ProvidersSettings
		{
			get
			{
				CmsSectionHandler handler = ConfigHelper.CmsHandler;
				if (handler == null)
					return new ProviderSettingsCollection();
				return handler.Providers;
			}
		}

		/// <summary>
		/// Gets the name of the module.
		/// </summary>
		public override string ModuleName
		{
			get
			{
				return "Cms";
			}
		}

		#endregion
	}
}
