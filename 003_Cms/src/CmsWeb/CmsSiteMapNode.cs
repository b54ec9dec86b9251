/*
 * Site map node for one CMS page, keyed by the page ID and titled by the menu name; Title cannot
 * be set. A default URL containing ':' is replaced by the page's first URL, then given a "~/"
 * prefix: "about.aspx" and "/about.aspx" both become "~/about.aspx".
 */
using System;
using System.Web;

namespace Telerik.Cms.Web
{
    public class CmsSiteMapNode : SiteMapNode
    {
        protected CmsPage page;

        public CmsSiteMapNode(CmsSiteMapProvider provider, CmsPage page)
            : base(provider, page.ID.ToString())
        {
            this.page = page;
            string url = page.DefaultUrl.Url;

            if (url.IndexOf(':') != -1) url = page.Urls[0].Url;

            if (url.StartsWith("~/"))
                base.Url = url;
            else if (url.StartsWith("/"))
                base.Url = "~" + url;
            else base.Url = "~/" + url;
        }

        public override string Title
        {
            set
            {
                throw new NotSupportedException();
            }
            get
            {
                return page.MenuName;
            }
        }

        public CmsPage CmsPage
        {
            get { return page; }
        }
    }
}
