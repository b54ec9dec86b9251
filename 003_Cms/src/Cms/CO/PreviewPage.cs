/*
 * Renders a read-only preview of a CMS page or template, showing either its current staged state
 * or a numbered version from its history when the query string asks for one. OnPreInit finds the
 * page from the request items and demands view rights. It then picks the staged version and sets
 * the master page, theme and title. OnInit swaps the page form for a CmsForm and can lock links
 * and submits. CreateChildControls adds meta tags, loads template and page controls into their
 * content placeholders, and adds a version toolbar when a history version was chosen; the
 * stagedPage and version fields carry OnPreInit's choice into these later steps.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web;
using System.Web.UI.WebControls;

using Telerik.Cms.Resources;
using Telerik.Cms.Engine;
using Telerik.Security;
using Telerik.Web.UI;

namespace Telerik.Cms.Web
{
	/// <summary>
	/// Represents the preview page for a page.
	/// </summary>
	public class PreviewPage : CmsPageBase
	{		
		protected override void OnPreInit(EventArgs e)
		{
			base.OnPreInit(e);
			// The page id is read from the request's Items collection, so whatever routes the
			// request here must store it under this key first; without it the request is answered
			// as not found.
			object cmsPageId = HttpContext.Current.Items["cmspageid"];
			if (cmsPageId == null)
				throw new HttpException(404, Messages.InvalidPageRequest);
			PageBase cmsPage;
			CmsManager manager = new CmsManager();
			// The IsTemplate flag in the same Items collection decides whether the id is loaded as
			// a template or as a page; a missing flag means a page.
			object isTemplate = HttpContext.Current.Items["IsTemplate"];
			if (isTemplate != null && (bool)isTemplate)
				cmsPage = manager.GetTemplate((Guid)cmsPageId);
			else
				cmsPage = manager.GetPage((Guid)cmsPageId);
			if (cmsPage == null)
				throw new InvalidOperationException(Messages.E0000);
			// View rights are checked through Demand before any version or layout is read.
			PagePermission permission = new PagePermission(cmsPage, PageRights.View);
			permission.Demand();
			string requestedVersion = HttpContext.Current.Request.QueryString["pageversion"];
			// A version is used only when the query string names one and the page has history;
			// otherwise the current staged state is shown and version stays 0. int.Parse throws on
			// a value that isn't a number.
			if (!string.IsNullOrEmpty(requestedVersion) && cmsPage.History.Count > 0)
			{
				this.version = int.Parse(requestedVersion);
				// The history is scanned for the first entry whose Version equals the requested
				// number; for pageversion=3 with history versions 1, 2 and 3, the third entry is
				// kept.
				foreach (StagedPage page in cmsPage.History)
				{
					if (page.Version == this.version)
					{
						this.stagedPage = page;
						break;
					}
				}
				// A number that matches no history entry is answered as not found rather than
				// falling back to the staged state.
				if (this.stagedPage == null)
					throw new HttpException(404, Messages.InvalidPageRequest);
			}
			else
			{
				this.stagedPage = cmsPage.Staged;
			}
			string masterPageName;
			// The template's master page takes priority over the page's own; an empty name leaves
			// MasterPageFile as it is.
			if (stagedPage.Template != null)
				masterPageName = stagedPage.Template.MasterPage;
			else
				masterPageName = stagedPage.MasterPage;
			if (!string.IsNullOrEmpty(masterPageName))
				this.MasterPageFile = this.ResolveUrl("~/App_Master/" + masterPageName);
			// The page's own theme comes first; the template's theme is used only when the parent
			// is a CmsPage and its template has a non-empty theme.
			if (!string.IsNullOrEmpty(stagedPage.Theme))
				this.Theme = stagedPage.Theme;
			else if (stagedPage.Parent is CmsPage && stagedPage.Template != null && !string.IsNullOrEmpty(stagedPage.Template.Theme))
				this.Theme = stagedPage.Template.Theme;
			this.Title = string.Format(Messages.PreviewOf, stagedPage.Parent.MenuName) + " - " + CmsHelper.ProductShortVersion;
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			Control control = this;
			// A plain HtmlForm is replaced by a CmsForm for the requested path. The form's fields
			// are shallow-copied, its parent is cleared and the page's private form field is
			// pointed at the replacement, so Page.Form returns it from here on.
			if (!(this.Form is CmsForm))
			{
				HtmlForm current = this.Form;
				CmsForm replacer = new CmsForm(RequestedPath);
				Telerik.Utilities.Reflection.ReflectionHelper.ShallowCopy(replacer, current);
				Telerik.Utilities.Reflection.ReflectionHelper.SetPrivateField(replacer, typeof(Control), "_parent", null);
				Telerik.Utilities.Reflection.ReflectionHelper.SetPrivateField(this, typeof(Page), "_form", replacer);
				// With nested master pages the form lives in the outermost one, so the walk climbs
				// Master links until it reaches one with no master; without any master the form is
				// looked for among the page's own controls.
				if (Master != null)
				{
					control = Master;
					while (((MasterPage)control).Master != null)
						control = ((MasterPage)control).Master;
				}
				// Removing and inserting at the same index keeps the replacement in the old form's
				// place among its siblings.
				int removeId = control.Controls.IndexOf(current);
				control.Controls.RemoveAt(removeId);
				control.Controls.AddAt(removeId, replacer);
			}
			// With locknavigation=true, a startup script points every anchor at javascript:void(0)
			// and cancels form submits. Anchors with the toolbar's minimize, maximize and rollback
			// classes are skipped, so the preview can't navigate away but the toolbar still works.
			if (this.Request.QueryString["locknavigation"] == "true")
			{
				string script = @"
SubmitHandler = function(e) {
	if (!e)
		var e = event;
	if (e.preventDefault)
		e.preventDefault();
	return false;
};
function RemoveNavigation(){
	var els = document.getElementsByTagName(""a"");
	for (i = 0; i < els.length; i++){
		var el = els[i];
        if (el.className == ""cmsVersionDetailsMin"" || el.className == ""cmsVersionDetailsMax"" ||  el.className == ""cmsVersionDetailsButLeft cmsVersionDetailsDark""){
            continue;    
        }
		el.href = ""javascript:void(0)"";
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
				ClientScript.RegisterStartupScript(this.GetType(), "CancelNavigate", script, true);
			}
		}

		/// <summary>
		/// Creates child controls.
		/// </summary>
		protected override void CreateChildControls()
		{
			// The data source placeholder is added to the form first; every data source loaded
			// below goes here instead of into a content placeholder.
			this.dataSrcCtrlHldr = new PlaceHolder();
			this.Form.Controls.Add(this.dataSrcCtrlHldr);
			// version is above 0 only when OnPreInit selected a history entry.
			if (this.version > 0) 
				this.CreatePageVersionToolbar();

			// The page's own description is used; when it is empty and the parent is a CmsPage
			// with a template, the template's description is used instead.
			if (!string.IsNullOrEmpty(stagedPage.Parent.Description))
				this.Header.Controls.Add(CmsHelper.CreateMeta("Description", this.stagedPage.Parent.Description));
			else if (string.IsNullOrEmpty(stagedPage.Parent.Description) && stagedPage.Parent is CmsPage && ((CmsPage)stagedPage.Parent).Template != null)
				this.Header.Controls.Add(CmsHelper.CreateMeta("Description", ((CmsPage)stagedPage.Parent).Template.Description));

			// The page's keywords and the template's keywords are joined with a comma and space;
			// page keywords "a, b" and template keywords "c" give "a, b, c".
			StringBuilder keywords = new StringBuilder();
			if (!string.IsNullOrEmpty(this.stagedPage.Parent.Keywords))
				keywords.Append(this.stagedPage.Parent.Keywords);
			if (keywords.Length > 0) 
				keywords.Append(", ");
			if (this.stagedPage.Parent is CmsPage && ((CmsPage)stagedPage.Parent).Template != null)
				keywords.Append(((CmsPage)stagedPage.Parent).Template.Keywords);
			if ( this.Header != null ) 
			{
				this.Header.Controls.Add( CmsHelper.CreateMeta( "Keywords", keywords.ToString() ) );
				this.Header.Controls.Add( CmsHelper.CreateMeta( "Generator", CmsHelper.ProductFullVersion ) );
			} else
				throw new NullReferenceException(Messages.HeaderNullReference);

			
            // A CmsPage version without a template can't be laid out, so all controls are cleared
            // and a notice is shown. The notice first comes from NoTemplateTemplate.ascx, with a
            // message put in its errorMessage placeholder; if loading that file raises
            // HttpException, the NoTemplateTemplate class builds it in code.
            if (stagedPage.Parent is CmsPage && stagedPage.Template == null)
            {
                this.Controls.Clear();
                try
                {
                    ITemplate template = this.Page.LoadTemplate("~/Admin/Templates/Page Templates/NoTemplateTemplate.ascx");
                    template.InstantiateIn(this);
                    PlaceHolder errorMessage = ControlHelper.GetChildControl<PlaceHolder>(this, "errorMessage");
                    errorMessage.Controls.Add(new LiteralControl(Messages.UnderConstructionPreview));
                }
                catch (HttpException)
                {
                    NoTemplateTemplate template = new NoTemplateTemplate();
                    template.InstantiateIn(this);
                }
            }
            else
            {
                // Content placeholders are collected from the master page so each control can be
                // placed by its ContainerID.
                List<ContentPlaceHolder> containers = new List<ContentPlaceHolder>();
                CmsHelper.FindContentPlaceHolders(this.Master, containers);

                // Both lists are sorted by Ordinal so controls appear within each placeholder in
                // that order, template controls before page controls.
                if (stagedPage.Template != null && stagedPage.Template.CmsControls.Count > 0)
                    stagedPage.Template.CmsControls.Sort("Ordinal", System.ComponentModel.ListSortDirection.Ascending);
                if (stagedPage.CmsControls.Count > 0)
                    stagedPage.CmsControls.Sort("Ordinal", System.ComponentModel.ListSortDirection.Ascending);

                CmsWebControlLink cmsControlLink;
                Control cmsControls;
                StagedControlLink stagedControlLink;
                // The first pass loads every template control and then every page control and
                // keeps only data sources, whatever their container.
                if (stagedPage.Template != null)
                {
                    foreach (CmsWebControlLink cwcl in this.stagedPage.Template.CmsControls)
                    {
                        cmsControlLink = cwcl;
                        cmsControls = cmsControlLink.Control.LoadControl(this);
                        if (cmsControls is IDataSource)
                            this.dataSrcCtrlHldr.Controls.Add(cmsControls);
                    }
                }
                foreach (StagedControlLink cwcl in this.stagedPage.CmsControls)
                {
                    stagedControlLink = cwcl;
                    cmsControls = stagedControlLink.Control.LoadControl(this);
                    if (cmsControls is IDataSource)
                        this.dataSrcCtrlHldr.Controls.Add(cmsControls);
                }

                // The second pass, for each placeholder, loads again each link whose ContainerID
                // matches the placeholder's ID and adds those that aren't data sources.
                foreach (ContentPlaceHolder ph in containers)
                {
                    if (stagedPage.Template != null)
                    {
                        foreach (CmsWebControlLink cwcl in this.stagedPage.Template.CmsControls)
                        {
                            cmsControlLink = cwcl;
                            if (cmsControlLink.ContainerID == ph.ID)
                            {
                                cmsControls = cmsControlLink.Control.LoadControl(this);
                                if (!(cmsControls is IDataSource))
                                    ph.Controls.Add(cmsControls);
                            }
                        }
                    }
                    foreach (StagedControlLink cwcl in this.stagedPage.CmsControls)
                    {
                        stagedControlLink = cwcl;
                        if (stagedControlLink.ContainerID == ph.ID)
                        {
                            cmsControls = stagedControlLink.Control.LoadControl(this);
                            if (!(cmsControls is IDataSource))
                                ph.Controls.Add(cmsControls);
                        }
                    }
                }



            }

		}

        /// <summary>
        /// Notice built in code: a div with class mess holding a bold heading with the
        /// deleted-template text, a line asking the user to act, and a three-item list of steps,
        /// all taken from Messages.
        /// </summary>
        private class NoTemplateTemplate : ITemplate
        {
            public void InstantiateIn(Control container)
            {
                HtmlGenericControl div1 = new HtmlGenericControl("div");
                div1.Attributes.Add("class", "mess");
                container.Controls.Add(div1);
                HtmlGenericControl p = new HtmlGenericControl("p");
                p.Attributes.Add("class", "head");
                div1.Controls.Add(p);
                HtmlGenericControl strong = new HtmlGenericControl("strong");
                strong.InnerText = Messages.DeprecatedPage;
                p.Controls.Add(strong);
                p.Controls.Add(new LiteralControl(Messages.DeletedTemplate));
                HtmlGenericControl pDoTheFollowing = new HtmlGenericControl("p");
                pDoTheFollowing.InnerText = Messages.DoTheFollowing;
                div1.Controls.Add(pDoTheFollowing);
                HtmlGenericControl ul = new HtmlGenericControl("ul");
                div1.Controls.Add(ul);
                HtmlGenericControl li1 = new HtmlGenericControl("li");
                li1.InnerText = Messages.ClickEditLink;
                ul.Controls.Add(li1);
                HtmlGenericControl li2 = new HtmlGenericControl("li");
                li2.InnerText = Messages.UploadOldMaster;
                ul.Controls.Add(li2);
                HtmlGenericControl li3 = new HtmlGenericControl("li");
                li3.InnerText = Messages.DeletePage;
                ul.Controls.Add(li3);
            }
        }

		/// <summary>
		/// Builds the Page Info box for a history version: name, version number, creation time,
		/// modifier, the template when there is one, and theme. A Rollback button is added when the
		/// version is below the history count, so with three entries versions 1 and 2 get it and
		/// version 3 doesn't.
		/// </summary>
		private void CreatePageVersionToolbar()
		{
			HtmlGenericControl versionControlsDetails = new HtmlGenericControl("div");//cmsVersionDetails
            versionControlsDetails.ID = "versionDetails";
			versionControlsDetails.Attributes.Add("class", "cmsVersionDetails");
			// Index 0 places the box ahead of all other form content.
			this.Form.Controls.AddAt( 0, versionControlsDetails);
            

			HtmlGenericControl versionControlsOpacity = new HtmlGenericControl("div");
			versionControlsOpacity.Attributes.Add("class", "cmsVersionDetailsOpacity");
			versionControlsDetails.Controls.Add(versionControlsOpacity);

			HtmlGenericControl versionControlsHeader = new HtmlGenericControl("div");//cmsVersionDetailsHeader
			versionControlsHeader.Attributes.Add("class", "cmsVersionDetailsHeader");
			versionControlsDetails.Controls.Add(versionControlsHeader);

			HtmlAnchor versionControlsMinAnchor = new HtmlAnchor();
            versionControlsMinAnchor.ID = "a1";
			// cmsVersionDetailsMin and cmsVersionDetailsMax are the classes the locknavigation
			// script skips, so minimizing still works when navigation is locked.
			versionControlsMinAnchor.Attributes.Add("class", "cmsVersionDetailsMin");
            versionControlsMinAnchor.HRef = "javascript:toggleDetails();";
			versionControlsMinAnchor.InnerText = "Minimize";
			versionControlsHeader.Controls.Add(versionControlsMinAnchor);


            versionControlsHeader.Controls.Add(new LiteralControl("Page Info"));

			HtmlGenericControl versionDetailsCont = new HtmlGenericControl("div");//cmsVersionDetailsCont
            versionDetailsCont.ID = "cont";
			versionDetailsCont.Attributes.Add("class", "cmsVersionDetailsCont");
			versionControlsDetails.Controls.Add(versionDetailsCont);

			HtmlGenericControl h3 = new HtmlGenericControl("h3");
			h3.InnerText = this.stagedPage.Name;
			versionDetailsCont.Controls.Add(h3);

			HtmlGenericControl h3versionInfo = new HtmlGenericControl("h3");
			h3versionInfo.InnerHtml = string.Format( "Version: <span>{0}</span>",  this.stagedPage.Version.ToString() );
			versionDetailsCont.Controls.Add(h3versionInfo);

			HtmlGenericControl dl = new HtmlGenericControl("dl");
			versionDetailsCont.Controls.Add(dl);
			HtmlGenericControl dt = new HtmlGenericControl("dt");
			dt.InnerHtml = "Created:";
			dl.Controls.Add(dt);
			HtmlGenericControl dd = new HtmlGenericControl("dd");
			// The format shows the day name, day, full month name, year and 24-hour time.
			dd.InnerText = this.stagedPage.Stamp.ToString("ddd, dd MMMM yyyy HH:mm");
			dl.Controls.Add(dd);

			
			dt = new HtmlGenericControl("dt");
			dt.InnerText = "Author:";
			dl.Controls.Add(dt);
			dd = new HtmlGenericControl("dd");
			dd.InnerText = this.stagedPage.Modifier;
			dl.Controls.Add(dd);

			if (stagedPage.Template != null)
			{
				dt = new HtmlGenericControl("dt");
				dt.InnerText = "Template:";
				dl.Controls.Add(dt);
				dd = new HtmlGenericControl("dd");
				dd.InnerText = stagedPage.Template.Name;
				dl.Controls.Add(dd);
			}

			dt = new HtmlGenericControl("dt");
			dt.InnerText = "Theme:";
			dl.Controls.Add(dt);
			dd = new HtmlGenericControl("dd");
			dd.InnerText = stagedPage.Theme;
			dl.Controls.Add(dd);

			if (this.version < this.stagedPage.Parent.History.Count)
			{
				HtmlAnchor revertVersion = new HtmlAnchor();
				// After a confirm prompt, the link calls Rollback on a pageHistory object of the
				// parent window, passing the version number.
				revertVersion.HRef = string.Format("javascript: if (confirm('{0}')) parent.pageHistory.Rollback('{1}');", Messages.AreYouSureRollback, version);
				revertVersion.Attributes.Add("class", "cmsVersionDetailsButLeft cmsVersionDetailsDark");
				versionDetailsCont.Controls.Add(revertVersion);
				HtmlGenericControl revertVersionSpan = new HtmlGenericControl("strong");
				revertVersionSpan.Attributes.Add("class", "cmsVersionDetailsButRight cmsVersionDetailsDark");
				revertVersionSpan.InnerText = "Rollback";
				revertVersion.Controls.Add(revertVersionSpan);
			}

			// CSS
			HtmlLink link = new HtmlLink();
			link.Href = this.ResolveUrl("~/Admin/Common/pageVersionPreview.css");
			link.Attributes.Add("rel", "stylesheet");
			link.Attributes.Add("type", "text/css");
			this.Page.Header.Controls.Add(link);

			// toggleDetails switches the box between cmsVersionDetails and
			// cmsVersionDetailsMinimized and swaps the anchor between Minimize and Maximize;
			// element ids are filled in from ClientID so they match the rendered markup.
			string script = @"
function toggleDetails(){
	var el1 = document.getElementById(""" + versionControlsDetails.ClientID + @""");
	var sender = document.getElementById(""" + versionControlsMinAnchor.ClientID + @""");
	if (el1){
		if (el1.className == ""cmsVersionDetails""){
			el1.className = ""cmsVersionDetailsMinimized"";
            sender.className = ""cmsVersionDetailsMax"";
            sender.innerHTML = ""Maximize"";
		} else {
			el1.className = ""cmsVersionDetails"";
            sender.className = ""cmsVersionDetailsMin"";
            sender.innerHTML = ""Minimize"";
		}
	}
}
";
			ClientScript.RegisterStartupScript(this.GetType(), "toggleDetails", script, true);
		}

		/// <summary>
		/// Gets the page being previewed from the data source
		/// </summary>
		/// <value></value>
		public override CmsPage CmsPage
		{
			get
			{
				// Null before OnPreInit has chosen a version, or when the version's parent isn't a
				// CmsPage.
				if (this.stagedPage != null && this.stagedPage.Parent is CmsPage)
					return (CmsPage)this.stagedPage.Parent;
				return null;
			}
			protected set
			{
				// The previewed page is fixed by the request, so setting it is refused.
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Gets the page being previewed from the data source
		/// </summary>
		/// <value></value>
		public StagedPage StagedPage
		{
			get 
			{
				return this.stagedPage;
			}
		}

		public string Name
		{
			get
			{
				// Empty until a staged version has been chosen.
				if (this.stagedPage != null)
					return this.stagedPage.Name;
				return string.Empty;
			}
		}
		
		/// <summary>
		/// Version chosen in OnPreInit and read by every later stage.
		/// </summary>
		private StagedPage stagedPage;
		private PlaceHolder dataSrcCtrlHldr;
		/// <summary>
		/// Requested history number; stays 0 when the staged state is previewed, which
		/// CreateChildControls treats as no toolbar.
		/// </summary>
		private int version = 0;

	}
}
