/*
 * Renders a published CMS page. OnPreInit loads the page by the id in HttpContext.Items, with a
 * 404 when the id is missing. It then sets the master page, theme and title from the page, falling
 * back to its template. OnInit swaps in a CmsForm and adds a data-source holder.
 * CreateChildControls writes meta tags and header controls and then shows one of two things. If
 * there is no template, it shows a no-template message. Otherwise it loads template controls, then
 * page controls, into the content placeholders whose ID matches each link's ContainerID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;


using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Cms;
using Telerik.Cms.Hosting;
using Telerik.Cms.Resources;

using Telerik.Utilities.Reflection;

namespace Telerik.Cms.Web
{
	[System.ComponentModel.Designer(typeof(CmsWebRootDesigner), typeof(IRootDesigner))]
    public class InternalPage : CmsPageBase
    {
        /// <summary>
        /// Created in OnInit and added to the outermost master, or to the page when the form is
        /// already a CmsForm or there is no master. Collects all IDataSource controls.
        /// </summary>
        private PlaceHolder dataSrcCtrlHldr;

        public string Name
        {
            get
            {
                if (CmsPage != null)
                    return CmsPage.Name;
                else
                    return string.Empty;
            }
        }

		/// <summary>
		/// Fallback message when the .ascx template cannot be loaded. It renders only a "mess" div
		/// with a bold heading.
		/// </summary>
		private class NoTemplateTemplate : ITemplate 
		{	public void InstantiateIn(System.Web.UI.Control container)
			{	
				HtmlGenericControl msgBox = new HtmlGenericControl("div");
				msgBox.Attributes.Add("class", "mess");
				container.Controls.Add(msgBox);
				
				HtmlGenericControl msg1 = new HtmlGenericControl("p");
				msg1.Attributes.Add("class", "head");
				msgBox.Controls.Add(msg1);
				
				HtmlGenericControl msg1strong = new HtmlGenericControl("strong");
				msg1strong.InnerText = Messages.UnderConstruction;
				msg1.Controls.Add(msg1strong);
			}
		}

		#region events

		protected override void OnPreInit(EventArgs e)
		{	
			base.OnPreInit(e);

			object cmsPageId = HttpContext.Current.Items["cmspageid"];
			if (cmsPageId == null)
				throw new HttpException(404, Messages.InvalidPageRequest);

            CmsManager mgr = new CmsManager();
            // Only pages are looked up here, not templates, and the result goes through the base
            // CmsPage setter.
            CmsPage = mgr.GetPage((Guid)cmsPageId);
			if (CmsPage == null)
				throw new InvalidOperationException(Messages.E0000);

			string master;
			// The template's master wins, and the page's own master is used only when there is no
			// template.
			if (CmsPage.Template != null)
				master = CmsPage.Template.MasterPage;
			else
				master = CmsPage.MasterPage;

			if (!string.IsNullOrEmpty(master))
				this.MasterPageFile = this.ResolveUrl("~/App_Master/" + master);

			if (!string.IsNullOrEmpty(CmsPage.Theme))
				this.Theme = CmsPage.Theme;
            else if (CmsPage.Template != null && !string.IsNullOrEmpty(CmsPage.Template.Theme))
                this.Theme = CmsPage.Template.Theme;

            // The page title wins, with the template title as fallback.
            if (!string.IsNullOrEmpty(CmsPage.Title))
                this.Title = CmsPage.Title;
            else if (string.IsNullOrEmpty(CmsPage.Title) && CmsPage.Template != null)
                this.Title = CmsPage.Template.Title;
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

            // The data-source holder is added wherever current points after the form swap below.
            Control current = this;
			if (!(Form is CmsForm))
			{
				HtmlForm frm = Form;
                // Same form swap as in edit mode: copy the fields, clear the parent, set Page's
                // private _form, and replace the form at the same index.
                CmsForm cmsFrm = new CmsForm(RequestedPath);
				ReflectionHelper.ShallowCopy(cmsFrm, frm);
				ReflectionHelper.SetPrivateField(cmsFrm, typeof(Control), "_parent", null);
				ReflectionHelper.SetPrivateField(this, typeof(Page), "_form", cmsFrm);
				

				if (Master != null)
				{
					MasterPage page1;
					for(page1 = Master; page1.Master != null; page1 = page1.Master)
					{
					}
					current = page1;
				}
				int index = current.Controls.IndexOf(frm);
				current.Controls.RemoveAt(index);
				current.Controls.AddAt(index, cmsFrm);
			}

            dataSrcCtrlHldr = new PlaceHolder();
			current.Controls.Add(dataSrcCtrlHldr);
		}
        #endregion

		protected override void CreateChildControls()
		{
            if (!string.IsNullOrEmpty(CmsPage.Description))
                Header.Controls.Add(CmsHelper.CreateMeta("Description", CmsPage.Description));
            else if(string.IsNullOrEmpty(CmsPage.Description) && CmsPage.Template != null)
                Header.Controls.Add(CmsHelper.CreateMeta("Description", CmsPage.Template.Description));

            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(CmsPage.Keywords))
                sb.Append(CmsPage.Keywords);
            if (sb.Length > 0)
                sb.Append(", ");
            if (CmsPage.Template != null)
                sb.Append(CmsPage.Template.Keywords);

            Header.Controls.Add(CmsHelper.CreateMeta("Keywords", sb.ToString()));

            if (CmsPage.HeaderControls.Count > 0)
            {
                CmsPage.HeaderControls_static.Sort("Ordinal", System.ComponentModel.ListSortDirection.Ascending);
                foreach (HeaderControl ctrl in CmsPage.HeaderControls_static)
                {
                    Header.Controls.Add(ctrl.LoadControl());
                }
            }
            
            // With no template, the page's controls are cleared and the no-template message is
            // shown, from the .ascx or from the built-in class when loading throws HttpException.
            if (CmsPage != null && CmsPage.Template == null)
			{
				Controls.Clear();
                try
                {
                    System.Web.UI.ITemplate tpl = this.Page.LoadTemplate("~/Common/Templates/NoTemplateTemplate.ascx");

                    tpl.InstantiateIn(this);
                }
                catch (HttpException)
                {
                    NoTemplateTemplate tpl = new NoTemplateTemplate();
                    tpl.InstantiateIn(this);
                }
			}
			else
			{
                // The Generator meta is written only when the page has a template.
                Header.Controls.Add(CmsHelper.CreateMeta("Generator", CmsHelper.ProductFullVersion));

                List<ContentPlaceHolder> list = new List<ContentPlaceHolder>();
                CmsHelper.FindContentPlaceHolders(Master, list);

                if (CmsPage.Template != null && CmsPage.Template.CmsControls.Count > 0)
                    CmsPage.Template.CmsControls_static.Sort("Ordinal", System.ComponentModel.ListSortDirection.Ascending);

                if (CmsPage.CmsControls.Count > 0)
                    CmsPage.CmsControls_static.Sort("Ordinal", System.ComponentModel.ListSortDirection.Ascending);

                // First pass: every control is loaded just to collect data sources. The
                // per-placeholder passes below load them again and skip data sources.
                if (CmsPage.Template != null)
                {
                    foreach (CmsWebControlLink link in CmsPage.Template.CmsControls_static)
                    {
                        CmsWebControlLink lnk = link;
                        Control ctrl = lnk.Control.LoadControl(this);
                        if (ctrl is IDataSource)
                            dataSrcCtrlHldr.Controls.Add(ctrl);
                    }
                }

                foreach (CmsWebControlLink link in CmsPage.CmsControls_static)
				{
					CmsWebControlLink lnk = link;
					Control ctrl = lnk.Control.LoadControl(this);
					
					if (ctrl is IDataSource)
						dataSrcCtrlHldr.Controls.Add(ctrl);
				}

				// In each placeholder, template controls come before page controls, each in
				// Ordinal order. For example, a link with ContainerID "Content1" lands in the
				// placeholder with ID Content1.
				foreach (ContentPlaceHolder plc in list)
				{
					if (CmsPage.Template != null)
					{
						foreach (CmsWebControlLink link in CmsPage.Template.CmsControls_static)
						{
							CmsWebControlLink lnk = link;
							if (lnk.ContainerID == plc.ID)
							{
								Control ctrl = lnk.Control.LoadControl(this);
								
								if (!(ctrl is IDataSource))
									plc.Controls.Add(ctrl);
                            }
						}
                    }

					foreach (CmsWebControlLink link in CmsPage.CmsControls_static)
					{
						CmsWebControlLink lnk = link;
						if (lnk.ContainerID == plc.ID)
						{
							Control ctrl = lnk.Control.LoadControl(this);

							if (!(ctrl is IDataSource))
								plc.Controls.Add(ctrl);
						}
					}
				}
			}
		}
	}
}
