/*
 * Renders a div listing the pages that use a CMS page template. Child creation looks up the
 * template named by PageTemplate, loads the markup at the path in Template into this control, then
 * shows either the "pages" placeholder, with a count and a bound repeater, or the "noPages"
 * placeholder. A client script include is registered before rendering.
 */
#region Using Directives

using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Telerik.Cms;
using Telerik.Web.UI;

#endregion

namespace Telerik.Cms.Web.UI
{
    public class TemplatePages : CompositeControl
    {
        #region Fields

        /// <summary>
        /// Set during CreateChildControls, and null when PageTemplate is empty or the lookup finds
        /// nothing.
        /// </summary>
        PageTemplate pTemp;

        HtmlGenericControl strong1;
        HtmlGenericControl strong2;
        string temp;
        string template;

        #endregion

        #region Properties

        public string PageTemplate
        {
            get { return temp; }
            set { temp = value; }
        }

        public string Template
        {
            get { return template; }
            set { template = value; }
        }

        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Div;
            }
        }

        #endregion

        #region Protected Methods

        protected override void CreateChildControls()
        {
            CmsManager manager = new CmsManager();

            // Cleared first so a result from an earlier call is never reused.
            pTemp = null;

            if (!string.IsNullOrEmpty(PageTemplate))
                pTemp = manager.GetTemplate(PageTemplate);

            // Both must hold; otherwise no children are created and only an empty div renders.
            if (!string.IsNullOrEmpty(Template) && pTemp != null)
            {
                this.Page.LoadTemplate(Template).InstantiateIn(this);

                PlaceHolder ph1 = ControlHelper.GetChildControl<PlaceHolder>(this, "noPages");
                PlaceHolder ph2 = ControlHelper.GetChildControl<PlaceHolder>(this, "pages");

                // A count of 3 shows the "pages" placeholder, and both strong elements read "3"
                // followed directly by the Pages message, with no separator added.
                if (pTemp.PagesCount > 0)
                {
                    ph2.Visible = true;

                    strong1 = ControlHelper.GetChildControl<HtmlGenericControl>(this, "strongPages");
                    strong2 = ControlHelper.GetChildControl<HtmlGenericControl>(this, "strongPagesHead");
                    strong1.InnerText = strong2.InnerText = pTemp.PagesCount + Telerik.Cms.Resources.Messages.Pages;

                    Repeater repeater = ControlHelper.GetChildControl<Repeater>(this, "pagesRepeater");
                    repeater.DataSource = pTemp.AllPages;
                    repeater.DataBind();
                }
                else
                {
                    ph1.Visible = true;
                }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The key "pageTemplatesJs" makes several instances on one page include the script
            // once.
            this.Page.ClientScript.RegisterClientScriptInclude("pageTemplatesJs",
                this.Page.ResolveUrl("~/Admin/Common/Scripts/pageTemplates.js"));
        }

        #endregion
    }
}
