/*
 * Base class for admin pages that checks global rights, highlights the matching menu entry, loads
 * a stylesheet and sets the browser title. OnPreInit runs the rights check and, if it fails, shows
 * the error page and ends the response before later stages run. OnLoad hands KeysToRemove to the
 * form and selects the menu item, and OnPreRender uses the part of MenuItemName before the first
 * underscore to pick the stylesheet, the container class and the default title. The Form must be a
 * CmsForm, or the cast in OnLoad throws.
 */
using System;
using Telerik.Cms.Web.UI;
using Telerik.Web.UI;

namespace Telerik.Cms.Web
{
    public abstract class AdminPage : CmsPageBase
    {
        /// <summary>
        /// Derived pages set this before OnLoad, which passes it to the CmsForm.
        /// </summary>
        protected string[] KeysToRemove;

        public abstract string MenuItemName
        {
            get;
        }

        public virtual GlobalRights RightsRequired
        {
            get
            {
                return GlobalRights.None;
            }
        }

        public virtual string ContentTitle
        {
            get { return contentTitle; }
            set { contentTitle = value; }
        }

        private string contentTitle;

        protected virtual bool RenderIE6OnlyCss
        {
            get { return false; }
        }

        protected override void OnPreInit(EventArgs e)
        {
            // Pages that keep the default None skip the permission check entirely.
            if (RightsRequired != GlobalRights.None)
            {
                CmsGlobalPermission perm = new CmsGlobalPermission(RightsRequired);
                if (!perm.CheckDemand())
                {
                    // On denial the error page's output is written, this page is hidden and
                    // Response.End stops the request, so base.OnPreInit and later stages do not
                    // run.
                    Server.Execute("~/ErrorPage.aspx", false);
                    this.Visible = false;
                    Response.End();
                    return;
                }
            }


            base.OnPreInit(e);
        }
        
        protected override void OnLoad(EventArgs e)
        {
            ((CmsForm)Form).AddKeysToRemove(KeysToRemove);

            base.OnLoad(e);

            IMenuContainer container = Master as IMenuContainer;
            if (container != null) container.SelectMenuItem("mnu_" + MenuItemName);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Example: "Pages_Edit" gives cssName "Pages", the stylesheet ~/Admin/Common/Pages.css
            // and container class "Pages Edit"; any parts after the second are ignored.
            string[] cssParts = MenuItemName.Split('_');
            string cssName = cssParts[0];
            System.Web.UI.HtmlControls.HtmlLink link = new System.Web.UI.HtmlControls.HtmlLink();
            link.Href = this.ResolveUrl("~/Admin/Common/" + cssName + ".css");
            link.Attributes.Add("rel", "stylesheet");
            link.Attributes.Add("type", "text/css");
            this.Header.Controls.Add(link);

            if (this.RenderIE6OnlyCss)
            {
                System.Web.UI.LiteralControl ie6link = new System.Web.UI.LiteralControl(
                string.Format(@"<!--[if IE]>
<style type=""text/css"">
    @import url(""{0}"");
</style>
<![endif]-->", this.ResolveUrl("~/Admin/Common/" + cssName + "ie6.css")));
                this.Header.Controls.Add(ie6link);
            }

            IMenuContainer container = Master as IMenuContainer;
            if (container != null)
            {
                if (cssParts.Length > 1)
                    container.SetContainerClass(cssName + " " + cssParts[1]);
                else
                    container.SetContainerClass(cssName);
            }

            // Example: application path "/" gives an empty prefix, "/site" gives "site > ", so the
            // title becomes "site > Pages - " plus the version.
            string prefix = this.Request.ApplicationPath.Trim('/');
            if (prefix.Length > 0) prefix += " > ";

            this.Title = prefix + (string.IsNullOrEmpty(this.ContentTitle) ? cssName : this.ContentTitle) + " - " + CmsHelper.ProductShortVersion;
        }
    }
}
