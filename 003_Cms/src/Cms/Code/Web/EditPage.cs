/*
 * Shows a CMS page or page template in edit mode. OnPreInit takes the item id from
 * HttpContext.Items and looks for a template first, then a page. It demands modify rights and then
 * either uses the already locked staged copy or checks one out. A theme or template change in the
 * query is saved, followed by a redirect. A user other than the staged copy's Modifier is sent to
 * preview. The staged copy then sets the master page, theme and title. CreateChildControls adds
 * the toolbar and swaps in a CmsForm. LoadCmsControls wraps each content placeholder in a
 * ZoneDesigner and runs again whenever the toolbar reports a change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.ComponentModel.Design.Serialization;

using System.Text;
using Norrinex.ORMapper.Base;
using Telerik.Cms;
using Telerik.Cms.Hosting;
using Telerik.Cms.Web.UI;
using Telerik.Cms.Resources;
using Telerik.Security;
using Telerik.Utilities.Reflection;
using Telerik.Web.UI;

namespace Telerik.Cms.Web
{
	[System.ComponentModel.Designer(typeof(CmsWebRootDesigner), typeof(IRootDesigner))]
    public class EditPage : CmsPageBase
	{
        /// <summary>
        /// Content placeholders of the master. Filled on the first LoadCmsControls call and reused
        /// when the toolbar event runs it again.
        /// </summary>
        private List<ContentPlaceHolder> list;
        /// <summary>
        /// Holds either a PageTemplate or a CmsPage, depending on which lookup in OnPreInit matched
        /// the id.
        /// </summary>
        private PageBase cmsPage;
        /// <summary>
        /// Staged copy being edited. Set in OnPreInit and read by every later step, so those steps
        /// rely on OnPreInit having completed.
        /// </summary>
        private StagedPage stgPage;
        private ToolBar toolBar;
        /// <summary>
        /// Added to the master's controls. Receives every loaded control that implements
        /// IDataSource.
        /// </summary>
        private PlaceHolder dataSrcCtrlHldr;
        /// <summary>
        /// Designer host also published in HttpContext.Items under "host". LoadCmsControls adds the
        /// ID of each loaded control to its ComponentNames.
        /// </summary>
        private DesignerHost host;

        public override CmsPage CmsPage
        {
            get
            {
                // Returns null while a template is being edited, so callers must handle null in
                // that case.
                if (cmsPage is CmsPage)
                    return (CmsPage)cmsPage;
                else
                    return null;
            }
            protected set
            {
                // The edited item is only assigned through the cmsPage field in OnPreInit.
                throw new NotSupportedException();
            }
        }

        public string Name
        {
            get
            {
                this.EnsureChildControls();
                if (cmsPage != null)
                    return cmsPage.Name;
                else
                    return string.Empty;
            }
        }

		/// <summary>
		/// Built-in fallback for the no-template message, used when the .ascx message cannot be
		/// loaded. It renders a "mess" div with a bold heading, a sentence and a three-item list of
		/// choices.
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
				msg1strong.InnerText = Messages.DeprecatedPage;
				msg1.Controls.Add(msg1strong);
				msg1.Controls.Add(new LiteralControl(Messages.DeletedTemplate));

				HtmlGenericControl msg2 = new HtmlGenericControl("p");
				msg2.InnerText = Messages.DoTheFollowing;
				msgBox.Controls.Add(msg2);
				
				HtmlGenericControl msg3 = new HtmlGenericControl("ul");
				msgBox.Controls.Add(msg3);

				HtmlGenericControl li1 = new HtmlGenericControl("li");
				li1.InnerText = Messages.ChooseNewTemplate;
				msg3.Controls.Add(li1);
			
				HtmlGenericControl li2 = new HtmlGenericControl("li");
				li2.InnerText = Messages.UploadOldMaster;
				msg3.Controls.Add(li2);

				HtmlGenericControl li3 = new HtmlGenericControl("li");
				li3.InnerText = Messages.DeletePage;
				msg3.Controls.Add(li3);
			}
		}

		#region events

		protected override void OnPreInit(EventArgs e)
		{	
			base.OnPreInit(e);

			// The designer host gets a name-creation service and is stored in the request items
			// before the page is added to it.
			ServiceContainer sc = new ServiceContainer();
			sc.AddService(typeof(INameCreationService), new NameService());

			host = new DesignerHost(sc);
			HttpContext.Current.Items.Add("host", host);
			host.Add(this);

			// The id must be put into the request items before this page runs. Without it the
			// request ends with a 404.
			object cmsPageId = HttpContext.Current.Items["cmspageid"];
			if (cmsPageId == null)
				throw new HttpException(404, Messages.InvalidPageRequest);

			CmsManager mgr = new CmsManager();
            // The page lookup runs only when no template has this id.
            cmsPage = mgr.GetTemplate((Guid)cmsPageId);
            if (this.cmsPage == null)
                cmsPage = mgr.GetPage((Guid)cmsPageId);

			if (cmsPage == null)
				throw new InvalidOperationException(Messages.E0000);

			// Demand throws when the current user lacks Modify rights, which stops the request
			// before anything is checked out.
			new PagePermission(cmsPage, PageRights.Modify).Demand();

			// A locked staged copy is reused as is. Otherwise the else branch checks one out.
			if (cmsPage.Staged.Locked)
			{
				this.stgPage = cmsPage.Staged;

				string themeValue = Request["cmstheme"];
				string templateValue = Request["cmstemplate"];

                // A cmstheme value is saved to the staged copy in its own transaction. For pages,
                // a cmstemplate value (a GUID string) also replaces the template and master page.
                // The two keys are then removed from the query and the browser is redirected, so a
                // reload does not apply them again.
                if (themeValue != null)
                {
                    Transaction t = new Transaction();
                    t.Join(this.stgPage);

                    stgPage.Theme = themeValue;

                    if (cmsPage is CmsPage && templateValue != null)
                    {
                        PageTemplate templ = mgr.GetTemplate(new Guid(templateValue));
                        stgPage.Template = templ;
                        stgPage.MasterPage = templ.MasterPage;
                    }

                    t.Commit();

                    HttpUrlQuery q = HttpUrlQuery.Current;
                    q.Remove("cmstheme");
                    q.Remove("cmstemplate");
                    Response.Redirect(RequestedPath + q.ToString());
                }

                // When another user is the Modifier of the locked copy, the editor is redirected
                // to the preview. Templates use the HTML-encoded template name plus ".template".
                // Pages use the default URL, or their first URL when the default URL is absolute.
                if (!SecurityManager.GetCurrentUserName().Equals(stgPage.Modifier, StringComparison.OrdinalIgnoreCase))
				{
					string url;
					if (cmsPage is PageTemplate)
					{
						url = (HttpUtility.HtmlEncode(((PageTemplate)cmsPage).Name)) + ".template";
					}
					else
					{
						url = ((CmsPage)cmsPage).DefaultUrl.Url;
                        if (UrlPath.IsAbsolute(url))
                            url = UrlPath.ResolveUrl(((CmsPage)cmsPage).Urls[0].Url, true);
                        else
                            url = UrlPath.ResolveUrl(url, true);
					}
                    Response.Redirect(
                        url +
                        "?cmspagemode=preview");
				}
			}
			else
			{	Transaction t = ((IOdbClass)cmsPage.Staged).CurrentTransaction;
				
				// Reuses the transaction the staged object already belongs to, or joins it to a
				// new one, then commits after CheckOut.
				if (t == null)
				{	t = new Transaction();
					t.Join(cmsPage.Staged);
				}

				this.stgPage = cmsPage.Staged.CheckOut();
				
				t.Commit();
			}
				
			string master;
            // Picks the master page: a page's template's master if it has a template, a page
            // template's own staged master, otherwise none. For example, a template whose master
            // is "Site.master" resolves to ~/App_Master/Site.master.
            if (this.stgPage.Template != null)
                master = this.stgPage.Template.MasterPage;
            else if (this.stgPage.Parent is PageTemplate)
                master = this.stgPage.MasterPage;
            else
				master = string.Empty;

			if (!string.IsNullOrEmpty(master))
				this.MasterPageFile = this.ResolveUrl("~/App_Master/" + master);

			// The staged theme wins. For pages with a template, the template's theme is the
			// fallback.
			if (!string.IsNullOrEmpty(this.stgPage.Theme))
				this.Theme = this.stgPage.Theme;
            else if (this.stgPage.Parent is CmsPage && this.stgPage.Template != null && !string.IsNullOrEmpty(this.stgPage.Template.Theme))
				this.Theme = this.stgPage.Template.Theme;

			this.Title = string.Format(Messages.Edit_PageName, this.stgPage.Parent.MenuName) + " - " + Telerik.Cms.Web.CmsHelper.ProductShortVersion;

			#region navigation

			// Client script that cancels form submits while cmscancelsubmit is true. It also
			// points every anchor without an allowDesignTime attribute, other than the listed
			// editor classes, to javascript:void(0), so clicks in the editor do not navigate away.
			string script = @"
var cmscancelsubmit = true;

SubmitHandler = function(e) {
	if (!e)
		var e = event;
	if (e.preventDefault && cmscancelsubmit)
		e.preventDefault();
	return cmscancelsubmit == false;
};

function RemoveNavigation(){
	var els = document.getElementsByTagName(""a"");
	for (i = 0; i < els.length; i++){
		var el = els[i];
		if (typeof(el.attributes[""allowDesignTime""]) == ""undefined""){
			if (el.className != ""edit"" && el.className != ""delete""
				&& el.className != ""CmsButLeft ok"" && el.className != ""CmsButLeft light""
				&& el.className != ""cmscclcmd"" && el.className != ""cmstoolbox"" && el.className != ""uplCtrl"")
				el.href = ""javascript:void(0)"";
		}
	}
	var form = document.getElementById(""aspnetForm"");
	if (document.all && form.attachEvent){	
		form.attachEvent (""onsubmit"", SubmitHandler);
	} 
	else if (document.addEventListener){
        form.style.cursor = """";
        form.addEventListener(""submit"", SubmitHandler, false);
	}
}

RemoveNavigation();
";

			ClientScript.RegisterStartupScript(GetType(), "CancelNavigate", script, true);
			
			#endregion
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// the toolbar and the swapped form stand where they stood when the view state was saved: Mono loads the
			// states of the form's controls by their places
			EnsureChildControls();
		}

		protected override void CreateChildControls()
		{
			dataSrcCtrlHldr = new PlaceHolder();
			Master.Controls.Add(dataSrcCtrlHldr);

			toolBar = new ToolBar();
			toolBar.ControlsCollectionChanged += new EventHandler<EventArgs>(toolBar_ControlsCollectionChanged);
			toolBar.ID = "toolBar";
			// The toolbar is inserted as the first control of the form.
			Form.Controls.AddAt(0, toolBar);

            // A template with no parent template is edited in page-template mode.
            if (this.stgPage.Template == null && stgPage.Parent is PageTemplate)
				toolBar.DataMode = ToolBar.PageMode.PageTemplate;

			toolBar.StagedPage = stgPage;

			// Replaces the page's form with a CmsForm that keeps the original form's field values.
			// The new form's parent is cleared and Page's private _form is set to it. It then goes
			// in at the same index in the outermost master, or in the page itself when there is no
			// master.
			if (!(Form is CmsForm))
			{
                HtmlForm frm = Form;
                CmsForm cmsFrm = new CmsForm(RequestedPath, new string[] { "cmstemplate", "cmstheme" });
                ReflectionHelper.ShallowCopy(cmsFrm, frm);
                ReflectionHelper.SetPrivateField(cmsFrm, typeof(Control), "_parent", null);
                ReflectionHelper.SetPrivateField(this, typeof(Page), "_form", cmsFrm);
				
                Control current = this;
                if (Master != null)
                {
                    MasterPage page1;
                    for (page1 = Master; page1.Master != null; page1 = page1.Master)
                    {
                    }
                    current = page1;
                }
                int index = current.Controls.IndexOf(frm);
                current.Controls.RemoveAt(index);
                current.Controls.AddAt(index, cmsFrm);
			}

			// True when at least one content placeholder received no control, and the toolbar gets
			// that value.
			bool controlsLoaded = LoadCmsControls();

			toolBar.ExpandToolbox(controlsLoaded);

            // The description meta falls back to the template's description when the page has
            // none.
            if (!string.IsNullOrEmpty(cmsPage.Description))
                Header.Controls.Add((CmsHelper.CreateMeta("Description", cmsPage.Description)));
            else if (string.IsNullOrEmpty(cmsPage.Description) && cmsPage is CmsPage && ((CmsPage)cmsPage).Template != null)
                Header.Controls.Add((CmsHelper.CreateMeta("Description", ((CmsPage)cmsPage).Template.Description)));

            // Keywords join page and template lists. For example, page "a, b" and template "c"
            // give "a, b, c", and an empty page list with template "c" gives "c".
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(cmsPage.Keywords))
                sb.Append(cmsPage.Keywords);
            if (sb.Length > 0)
                sb.Append(", ");
            if (cmsPage is CmsPage && ((CmsPage)cmsPage).Template != null)
                sb.Append(((CmsPage)cmsPage).Template.Keywords);
            Header.Controls.Add(CmsHelper.CreateMeta("Keywords", sb.ToString()));

            // Header controls are sorted by Ordinal and added to the head in that order.
            if (cmsPage.HeaderControls.Count > 0)
            {
                cmsPage.HeaderControls_static.Sort("Ordinal", System.ComponentModel.ListSortDirection.Ascending);
                foreach (HeaderControl ctrl in cmsPage.HeaderControls_static)
                {
                    Header.Controls.Add(ctrl.LoadControl());
                }
            }

            //Register PageEditor.css
            HtmlLink cssLink = new HtmlLink();
			cssLink.Href = this.ResolveUrl("~/Admin/Common/PageEditor.css");
            cssLink.Attributes.Add("rel", "stylesheet");
			cssLink.Attributes.Add("type", "text/css");
            Header.Controls.Add(cssLink);

            // Registers the common.js resource from the assembly that contains HelpBox.
            ClientScript.RegisterClientScriptResource(typeof(HelpBox), "Telerik.Web.UI.Resources.common.js");
		}

		#endregion

		/// <summary>
		/// Reruns loading when the toolbar changes the control set. Existing ZoneDesigners are
		/// rebuilt, and their MasterControls are moved over.
		/// </summary>
		private void toolBar_ControlsCollectionChanged(object sender, EventArgs e)
		{
			LoadCmsControls();
		}
		
		/// <summary>
		/// For a page without a template, it shows the no-template message and returns false.
		/// Otherwise it returns whether at least one placeholder ended up without controls.
		/// </summary>
		private bool LoadCmsControls()
		{
            if (stgPage.Parent is CmsPage && this.stgPage.Template == null)
			{
                try
                {
                    // This .ascx must contain a PlaceHolder with ID "errorMessage". If loading
                    // throws HttpException, the built-in template is used instead.
                    ITemplate tpl = Page.LoadTemplate("~/Admin/Templates/Page Templates/NoTemplateTemplate.ascx");

                    tpl.InstantiateIn(this);

                    PlaceHolder msgBoxPlaceHolder = ControlHelper.GetChildControl<PlaceHolder>(this, "errorMessage");
                    msgBoxPlaceHolder.Controls.Add(new LiteralControl(Messages.UnderConstructionEdit));
                }
                catch (HttpException)
                {
                    NoTemplateTemplate tpl = new NoTemplateTemplate();
                    tpl.InstantiateIn(this);
                }

				return false;
			}

			if (this.list == null)
			{
				this.list = new List<ContentPlaceHolder>();
                CmsHelper.FindContentPlaceHolders(Master, this.list);
			}

			Control ctrl;

            // First pass: loads every template control, then every staged control. Their IDs are
            // registered with the host and data sources go to the data-source holder. Controls for
            // the zones are loaded again below.
            if (this.stgPage.Template != null)
            {
                if (stgPage.Template.CmsControls.Count > 0)
                    stgPage.Template.CmsControls_static.Sort("Ordinal", System.ComponentModel.ListSortDirection.Ascending);
                foreach (CmsWebControlLink link in this.stgPage.Template.CmsControls_static)
                {
                    ctrl = link.Control.LoadControl(this);

                    if (!string.IsNullOrEmpty(ctrl.ID))
                        host.ComponentNames.Add(ctrl.ID);

                    if (ctrl is IDataSource)
                        dataSrcCtrlHldr.Controls.Add(ctrl);
                }
            }
            if (this.stgPage.CmsControls.Count > 0)
                stgPage.CmsControls_static.Sort("Ordinal", System.ComponentModel.ListSortDirection.Ascending);
            foreach (StagedControlLink link in this.stgPage.CmsControls_static)
			{
				StagedControlLink lnk = link;
				ctrl = lnk.Control.LoadControl(this);

                if (!string.IsNullOrEmpty(ctrl.ID))
                    host.ComponentNames.Add(ctrl.ID);

				if (ctrl is IDataSource)
					dataSrcCtrlHldr.Controls.Add(ctrl);
			}

			// j counts the placeholders that received at least one control, and first keeps each
			// placeholder to one increment. For example, with 3 placeholders and controls in 2, j
			// is 2 and the method returns true.
			int j = 0;
			foreach (ContentPlaceHolder plc in list)
			{
				bool first = true;
                ZoneDesigner des = new ZoneDesigner();
                des.ControlDeleting += new EventHandler<ControlDeletingEventArgs>(des_ControlDeleting);
                // Current children of the placeholder move into the new designer. A ZoneDesigner
                // left by an earlier run hands over its MasterControls instead of being nested.
                foreach (Control c in plc.Controls)
				{
					ctrl = c;
					
					// if this is designer and controls were already added
					if (ctrl is ZoneDesigner)
					{
						foreach (Control ic in ((ZoneDesigner)ctrl).MasterControls)
							des.AddControl(ic);
					}
					else
					{
						des.AddControl(ctrl);
					}
				}
				// The placeholder's only child becomes the designer, and the designer is labelled
				// with the placeholder's ID.
				plc.Controls.Clear();
				plc.Controls.Add(des);
                des.Text = plc.ID;

                if (this.stgPage.Template != null)
                {
                    // Template controls whose ContainerID matches this placeholder are loaded
                    // again as MasterControls. Staged controls are passed to the designer as
                    // links.
                    foreach (CmsWebControlLink link in this.stgPage.Template.CmsControls_static)
                    {
                        if (link.ContainerID == plc.ID)
                        {
                            ctrl = link.Control.LoadControl(this);
                            des.MasterControls.Add(ctrl);
                            if (first)
                            {
                                j++;
                                first = false;
                            }
                        }
                    }
                }

				foreach (StagedControlLink link in this.stgPage.CmsControls_static)
				{
					StagedControlLink lnk = link;
					if (lnk.ContainerID == plc.ID)
					{
						des.AddControl(lnk);
						if (first)
						{
							j++;
							first = false;
						}
					}
				}
			}
			return j < list.Count;
		}

        /// <summary>
        /// Forwards a control deletion in a zone to the toolbar by the control's ID.
        /// </summary>
        private void des_ControlDeleting(object sender, ControlDeletingEventArgs e)
        {
            toolBar.DeleteControl(e.Control.ID);
        }
	}
}
