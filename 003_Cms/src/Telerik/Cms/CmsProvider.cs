using System;
using System.Collections.Generic;
using System.Configuration.Provider;
using Norrinex.ORMapper.Base;

namespace Telerik.Cms
{
	/// <summary>
	/// Abstracts the storage of the pages, templates, controls, variables and shared content of the CMS.
	/// NorrinexCmsProvider stores them through the mapper; CmsManager is the facade the site uses.
	/// </summary>
	public abstract class CmsProvider : ProviderBase
	{
		/// <summary>
		/// Gets the application whose data the provider reads and writes
		/// </summary>
		public abstract string Application { get; }

		#region Pages

		/// <summary>
		/// Creates a page (with its first URL) in the given transaction
		/// </summary>
		public abstract CmsPage CreatePage(Transaction tran);

		/// <summary>
		/// Creates the root page of the application in the given transaction
		/// </summary>
		public abstract RootPage CreateRootPage(Transaction tran);

		/// <summary>
		/// Gets the root page of the application, or null when there is none yet
		/// </summary>
		public abstract RootPage GetRootPage();

		/// <summary>
		/// Gets a page by its id, or null
		/// </summary>
		public abstract CmsPage GetPage(Guid id);

		/// <summary>
		/// Gets the active URLs of the pages of the application
		/// </summary>
		public abstract IList<CmsUrl> GetUrls();

		/// <summary>
		/// Gets all pages of the application
		/// </summary>
		public abstract CmsPages GetPages();

		/// <summary>
		/// Gets the child pages of a page; Guid.Empty gives the pages at the top of the site
		/// </summary>
		public abstract IList<CmsPage> GetPages(Guid parentID);

		#endregion

		#region Templates

		/// <summary>
		/// Creates a page template in the given transaction
		/// </summary>
		public abstract PageTemplate CreateTemplate(Transaction tran);

		/// <summary>
		/// Gets a page template by its id, or null
		/// </summary>
		public abstract PageTemplate GetTemplate(Guid id);

		/// <summary>
		/// Gets a page template by its name, or null
		/// </summary>
		public abstract PageTemplate GetTemplate(string name);

		/// <summary>
		/// Gets all page templates of the application
		/// </summary>
		public abstract IList<PageTemplate> GetTemplates();

		/// <summary>
		/// Gets the page templates that are active (not broken), or those that are not
		/// </summary>
		public abstract IList<PageTemplate> GetTemplates(bool active);

		#endregion

		#region Controls

		/// <summary>
		/// Gets a stored web control by its id, or null
		/// </summary>
		public abstract CmsWebControl GetControl(Guid id);

		/// <summary>
		/// Gets the stored web controls of the given component type
		/// </summary>
		public abstract IList<CmsWebControl> GetControls(Type type);

		/// <summary>
		/// Gets the editor options stored for a property of a control, or null
		/// </summary>
		public abstract EditorOptionsControl GetEditorOptions(Guid id, string propName);

		#endregion

		#region Variables

		/// <summary>
		/// Sets a site variable
		/// </summary>
		public abstract void SetVariable(string name, string value);

		/// <summary>
		/// Gets a site variable; an empty string when it is not set
		/// </summary>
		public abstract string GetVariable(string name);

		#endregion

		#region Shared content

		/// <summary>
		/// Creates a shared content item of the application
		/// </summary>
		public abstract CmsContent CrateContent();

		/// <summary>
		/// Gets all shared content of the application
		/// </summary>
		public abstract IList<CmsContent> GetAllContent();

		/// <summary>
		/// Gets a shared content item by its id, or null
		/// </summary>
		public abstract CmsContent GetContentById(Guid id);

		#endregion
	}
}
