using System;
using System.Collections;
using System.Collections.Generic;
using Telerik.Cms;
using Telerik.Configuration;
using Telerik.DataAccess;
using Telerik.Utilities;
using Telerik.Utilities.Reflection;
using System.ComponentModel;
using System.Configuration;
using Telerik.Sitefinity.Configuration;

namespace Telerik.Sitefinity 
{
    public class SitefinityManager : ManagerBase<SitefinityProvider>
    {

        #region Set Homepage
        /// <summary>
        /// Sets the home page of the site.
        /// </summary>
        /// <param name="pageId">Id of the page</param>
        public void SetHomePage(Guid pageId)
        {
            this.SetHomePage((CmsPage)this.GetPage(pageId));
        }

        /// <summary>
        /// Sets the home page of the site.
        /// </summary>
        /// <param name="page">Page to be set.</param>
        public void SetHomePage(CmsPage page)
        {
            this.SetVariable(Variables.HomePage, page.DefaultUrl.Url);
            this.SetVariable(Variables.HomePageID, page.ID.ToString());
            Telerik.DataAccess.CacheDependencyHandler.Notify(typeof(CmsPage));
        } 
        #endregion

        #region Root Page
        public RootPage GetRootPage()
        {
            RootPage rootPage = this.Provider.GetRootPage();

            if (rootPage == null)
                rootPage = this.Provider.CreateRootPage();

            return rootPage;
        }
        #endregion

        #region Site Variables
        public void SetVariable(Variables name, string value)
        {
            this.Provider.SetVariable(name.ToString(), value);
        }

        public string GetVariable(Variables name)
        {
            return this.Provider.GetVariable(name.ToString());
        }
        #endregion

        #region PageOperations
        public PageBase GetPage(Guid id)
        {
            return this.Provider.GetPage(id);
        }

        public PageBase GetPage(Guid id, bool forEdit)
        {
            return this.Provider.GetPage(id, forEdit);
        }

        public IList GetPages()
        {
            return this.Provider.GetPages();
        }

        public IList GetPages(Guid parentId)
        {
            return this.Provider.GetPages(parentId);
        }

        private IList GetSortedRangedItems(ArrayList list, int from, int maxRows, string sortExpr, ListSortDirection sortDirection)
        {
            if (list.Count == 0) return list;
            if (!String.IsNullOrEmpty(sortExpr))
            {
                Type itemType = list[0].GetType();
                IPropertyAccessor accessor = new PropertyAccessor(itemType, sortExpr);
                ObjectPropertyComparer comparer = new ObjectPropertyComparer(accessor, sortDirection);
                list.Sort(comparer);
            }
            if (maxRows < 0) return list;
            return list.GetRange(from, Math.Min(list.Count - from, maxRows));
        }

        /// <summary>
        /// Saves the page (PageBase) in the database.
        /// </summary>
        /// <param name="page">Page to be saved.</param>
        public void SavePage(PageBase page)
        {
            this.Provider.SavePage(page);
        }
        public void DeletePage(Guid pageId)
        {
            this.Provider.DeletePage(pageId);
        }
        public void DeletePage(PageBase page)
        {
            this.Provider.DeletePage(page);
        }
        public void SetParent(Guid childId, Guid parentId)
        {
            this.Provider.SetParent(childId, parentId, -1);
        }

        public void SetParent(Guid childId, Guid parentId, int ordinal)
        {
            this.Provider.SetParent(childId, parentId, ordinal);
        }

        public void SetParent(CmsPage child, CmsPage parent)
        {
            this.Provider.SetParent(child, parent, -1);
        }

        public void SetParent(CmsPage child, CmsPage parent, int ordinal)
        {
            this.Provider.SetParent(child, parent, ordinal);
        }

        /// <summary>
        /// Sets the new ordinal value of the Page.
        /// </summary>
        /// <param name="pageId">Id of the page which ordinal value is to be changed.</param>
        /// <param name="ordinal">New ordinal value.</param>
        public void SetPageOrdinal(Guid pageId, int ordinal)
        {
            this.Provider.SetPageOrdinal(pageId, ordinal);
        }

        /// <summary>
        /// Sets the new ordinal value of the Page.
        /// </summary>
        /// <param name="page">Page which ordinal value is to be changed.</param>
        /// <param name="ordinal">New ordinal value.</param>
        public void SetPageOrdinal(CmsPage page, int ordinal)
        {
            this.Provider.SetPageOrdinal(page, ordinal);
        }

        #endregion

        #region IManager Members

        /// <summary>
        /// Gets the name of the default provider.
        /// </summary>
        public override string DefaultProvider
        {
            get
            {
                return Telerik.Sitefinity.Configuration.ConfigHelper.Handler.DefaultProvider;
            }
        }

        protected override ProviderSettingsCollection ProvidersSettings
        {
            get
            {
                return Telerik.Sitefinity.Configuration.ConfigHelper.Handler.Providers;
            }
        }

        /// <summary>
        /// Gets the name of the module.
        /// </summary>
        public override string ModuleName
        {
            get
            {
                return "Sitefinity";
            }
        }

        #endregion
    }
}
