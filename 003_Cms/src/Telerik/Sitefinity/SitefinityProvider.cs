using System;
using System.Collections.Generic;
using System.Configuration.Provider;
using Telerik.Cms;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.DataProviders;
using System.Collections;

namespace Telerik.Sitefinity
{
	/// <summary>
	/// Abstracts underlying source for pages
	/// </summary>
    public abstract class SitefinityProvider : ProviderBase
    {
		/// <summary>
		/// Recieve the application
		/// </summary>
		public abstract string Application{get;}
		#region "Variables"
		/// <summary>
		/// Gets value from variable storage
		/// </summary>
		public abstract string GetVariable(string name);
		/// <summary>
		/// Sets a value in variable storage
		/// </summary>
		public abstract void SetVariable(string name, string value);
		#endregion
		#region "Page operations"
		/// <summary>
		/// Gets a page storage
		/// </summary>
		public abstract Telerik.Cms.PageBase GetPage(Guid id);
		/// <summary>
		/// Gets a page form storage
		/// </summary>
		public abstract Telerik.Cms.PageBase GetPage(Guid id,bool forEdit);
		/// <summary>
		/// Gets all pages from storage
		/// </summary>
		public abstract IList GetPages();
		/// <summary>
		/// Gets a page children
		/// </summary>
		public abstract IList GetPages(Guid parentId);
		
		/// <summary>
		/// Writes a page to the storage
		/// </summary>
		public abstract void SavePage(Telerik.Cms.PageBase page);
		/// <summary>
		/// Sets a page ordinal in the parent collection
		/// </summary>
		public abstract void SetPageOrdinal(Guid pageId, int ordinal);
		/// <summary>
		/// Sets a page ordinal in the parent collection
		/// </summary>
		public abstract void SetPageOrdinal(CmsPage page, int ordinal);
		
		/// <summary>
		/// Deletes the page from storage
		/// </summary>
		public abstract void DeletePage(Guid id);
		/// <summary>
		/// Deletes the page from storage
		/// </summary>
		public abstract void DeletePage(Telerik.Cms.PageBase page);
		/// <summary>
		/// Sets the page parent
		/// </summary>
		public abstract void SetParent(Guid sourceId,Guid targetId,int ordinal);
		/// <summary>
		/// Sets the page parent
		/// </summary>
		public abstract void SetParent(CmsPage source,CmsPage target,int ordinal);
		/// <summary>
		/// Gets a root page
		/// </summary>
		public abstract RootPage GetRootPage();
		/// <summary>
		/// Creates a root page
		/// </summary>
		public abstract RootPage CreateRootPage();
		#endregion
    }
}
