/*
 * Builds an ASP.NET site map tree from CMS pages and keeps it in root until a CmsPage change
 * clears it. BuildSiteMap and Clear both lock on this, so a rebuild and a reset cannot interleave.
 * When navigable is on, pages that are not navigable are left out together with their whole
 * subtree, and below the top level unpublished pages are left out as well.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.Configuration;
using System.Web.UI;

namespace Telerik.Cms.Web
{
    public class CmsSiteMapProvider : StaticSiteMapProvider
    {
        protected SiteMapNode root;
        protected bool navigable;

        public override void Initialize(string name, NameValueCollection attributes)
        {
            base.Initialize(name, attributes);

            // Any value other than "False" in any letter case, including a missing attribute,
            // leaves filtering on.
            navigable = !string.Equals(attributes["navigable"], "False", StringComparison.OrdinalIgnoreCase);

            // A page change runs Clear, so the next request rebuilds the tree from current data.
            Telerik.DataAccess.CacheDependencyHandler.Subscribe(typeof(CmsPage), OnPageChanged);
        }

        public void OnPageChanged(object sender, EventArgs e)
        {
            Clear();
        }

        protected override void Clear()
        {
            lock (this)
            {
                base.Clear();
                root = null;
            }
        }

        public override SiteMapNode BuildSiteMap()
        {
            lock (this)
            {
                if (root != null)
                    return root;

                // The root carries an all-zero Guid key and no URL, so it only groups the
                // top-level pages.
                root = new SiteMapNode(this, "00000000-0000-0000-0000-000000000000", string.Empty, "[" + Telerik.Cms.Resources.Messages.SiteMap + "]");

                CmsManager manager = new CmsManager();

                // The cast requires GetPages to return a QueryBase; otherwise it throws.
                Norrinex.ORMapper.Base.QueryBase<CmsPage> pageCollection = (Norrinex.ORMapper.Base.QueryBase<CmsPage>)manager.GetPages(Guid.Empty);

                pageCollection.Sort("Ordinal", System.ComponentModel.ListSortDirection.Ascending);

                foreach (CmsPage page in pageCollection)
                {
                    // Top-level pages are filtered only on Navigable, not on status.
                    if (this.navigable && !page.Navigable)
                        continue;

                    // Top-level nodes use the constructor directly, so an override of
                    // CreateSiteMapNode affects only descendants.
                    CmsSiteMapNode node = new CmsSiteMapNode(this, page);
                    base.AddNode(node, root);

                    LoadPagesRecursive(node, page);
                }

                return root;
            }
        }

        protected override SiteMapNode GetRootNodeCore()
        {
            return BuildSiteMap();
        }

        private void LoadPagesRecursive(CmsSiteMapNode parentNode, CmsPage parentPage)
        {
            if (parentPage.ChildPages.Count > 0)
            {
                parentPage.ChildPages_static.Sort("Ordinal", System.ComponentModel.ListSortDirection.Ascending);
                foreach (CmsPage page in parentPage.ChildPages_static)
                {
                    // Skipping a page also skips its descendants, since recursion starts only from
                    // added nodes.
                    if (this.navigable && (!page.Navigable || page.Status != PageStatus.Published))
                        continue;

                    CmsSiteMapNode node = CreateSiteMapNode(page);
                    base.AddNode(node, parentNode);

                    LoadPagesRecursive(node, page);
                }
            }
        }

        protected virtual CmsSiteMapNode CreateSiteMapNode(Telerik.Cms.CmsPage page)
        {
            return new CmsSiteMapNode(this, page);
        }
    }
}
