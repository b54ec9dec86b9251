/*
 * Base page for CMS pages. It holds the CmsPage that derived pages assign, exposes the requested
 * path from UrlHelper, and resets a per-request context value before rendering.
 */
using System.Web.UI;
using System.Web;
using System.Drawing.Design;
using Telerik.Framework.Design.ImageEditors;

namespace Telerik.Cms.Web
{
    public abstract class CmsPageBase:System.Web.UI.Page
    {        
        private CmsPage cmsPage;

        #region  Properties

        public virtual CmsPage CmsPage
        {
            get { return cmsPage;}
            protected set { cmsPage = value;}
        }

        public virtual string RequestedPath
        {
            get { return UrlHelper.GetRequsetedPaht();}
        }

        #endregion

        #region  Render

        protected override void Render(HtmlTextWriter writer)
        {
            // HttpContext.Items lives only for the current request, so the value is reset to zero
            // on each render.
            HttpContext.Current.Items["RadControlRandomNumber"] = 0;
            base.Render(writer);
        }


        #endregion
        
    }
}
