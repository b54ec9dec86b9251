using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Cms.Resources;
using Telerik.Sitefinity;
using Telerik.Web.UI;

namespace Telerik.Cms.Web.UI
{
	/// <summary>
	/// The pages admin beside the site tree (<see cref="SiteMapPanel"/>, named by <see cref="SiteMapPanelId"/>):
	/// with no page selected, the grid of all pages (<see cref="ManagePagesGrid"/>); with a page selected, its
	/// overview (where it is, its state, links to edit and preview it, its version history) or its properties
	/// form (<see cref="PageProperties"/>); and the form that makes a new page.
	/// </summary>
	[ToolboxData("<{0}:PageEditor runat=server></{0}:PageEditor>")]
	public class PageEditor : CompositeControl
	{
		/// <summary>
		/// What the editor shows.
		/// </summary>
		private enum EditorView
		{
			AllPages,
			Overview,
			Properties,
			NewPage
		}

		private EditorView view = EditorView.AllPages;
		private Guid pageId;
		private Guid parentId;
		private bool rebind;
		private string errorMessage;
		private HtmlGenericControl messageControl;
		private SitefinityManager manager;

		#region Properties

		/// <summary>
		/// Gets or sets the ID of the <see cref="SiteMapPanel"/> that selects the pages of this editor; it is
		/// looked up in the naming container of the editor.
		/// </summary>
		public string SiteMapPanelId
		{
			get
			{
				string s = (string)ViewState["SiteMapPanelId"];
				return s == null ? string.Empty : s;
			}
			set { ViewState["SiteMapPanelId"] = value; }
		}

		private SitefinityManager Manager
		{
			get
			{
				if (manager == null)
					manager = new SitefinityManager();
				return manager;
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Shows a page: its overview, or the grid of all pages for <see cref="Guid.Empty"/>.
		/// </summary>
		/// <param name="pageId">The ID of the page.</param>
		public void Select(Guid pageId)
		{
			this.pageId = pageId;
			this.parentId = Guid.Empty;
			this.view = pageId == Guid.Empty ? EditorView.AllPages : EditorView.Overview;
			Recreate();
		}

		/// <summary>
		/// Shows the form that makes a new page.
		/// </summary>
		/// <param name="parentId">The ID of the parent of the new page; <see cref="Guid.Empty"/> for a page
		/// at the top of the site.</param>
		public void Insert(Guid parentId)
		{
			this.parentId = parentId;
			this.view = EditorView.NewPage;
			Recreate();
		}

		#endregion

		#region Control methods

		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			if (string.IsNullOrEmpty(CssClass))
				CssClass = "PageEditor";
			base.AddAttributesToRender(writer);
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			if (Page != null)
				Page.RegisterRequiresControlState(this);
		}

		protected override object SaveControlState()
		{
			return new object[] { (int)view, pageId, parentId };
		}

		protected override void LoadControlState(object savedState)
		{
			object[] state = savedState as object[];
			if (state != null)
			{
				view = (EditorView)(int)state[0];
				pageId = (Guid)state[1];
				parentId = (Guid)state[2];
			}
		}

		protected override void CreateChildControls()
		{
			Controls.Clear();

			messageControl = new HtmlGenericControl("p");
			messageControl.Attributes.Add("class", "Error");
			messageControl.EnableViewState = false;
			Controls.Add(messageControl);

			bool dataBind = rebind || Page == null || !Page.IsPostBack;
			rebind = false;

			switch (view)
			{
				case EditorView.Overview:
					CreateOverview(dataBind);
					break;
				case EditorView.Properties:
					CreatePropertiesForm("pageProperties", pageId, Guid.Empty);
					break;
				case EditorView.NewPage:
					CreatePropertiesForm("newPage", Guid.Empty, parentId);
					break;
				default:
					ManagePagesGrid grid = new ManagePagesGrid(this);
					grid.ID = "allPages";
					Controls.Add(grid);
					break;
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			EnsureChildControls();
			if (string.IsNullOrEmpty(errorMessage))
			{
				messageControl.Visible = false;
			}
			else
			{
				messageControl.Visible = true;
				messageControl.InnerText = errorMessage;
			}
		}

		#endregion

		#region Views

		/// <summary>
		/// The overview of the selected page: its name and URL, its state, the commands on it and its history.
		/// </summary>
		private void CreateOverview(bool dataBind)
		{
			CmsPage page = Manager.GetPage(pageId) as CmsPage;
			if (page == null)
			{
				errorMessage = "The page does not exist; it may have been deleted.";
				view = EditorView.AllPages;
				pageId = Guid.Empty;
				ManagePagesGrid grid = new ManagePagesGrid(this);
				grid.ID = "allPages";
				Controls.Add(grid);
				return;
			}

			PagePermission permission = new PagePermission(page);
			string url = GetPageUrl(page);

			HtmlGenericControl overview = new HtmlGenericControl("div");
			overview.Attributes.Add("class", "PageOverview");
			Controls.Add(overview);

			HtmlGenericControl title = new HtmlGenericControl("h2");
			title.InnerText = page.MenuName;
			overview.Controls.Add(title);

			HtmlGenericControl urlItem = new HtmlGenericControl("p");
			urlItem.Attributes.Add("class", "url");
			overview.Controls.Add(urlItem);
			HyperLink urlLink = new HyperLink();
			urlLink.NavigateUrl = url;
			urlLink.Text = HttpUtility.HtmlEncode(url);
			urlLink.Target = "_blank";
			urlItem.Controls.Add(urlLink);

			HtmlGenericControl facts = new HtmlGenericControl("dl");
			overview.Controls.Add(facts);
			AddFact(facts, "Status", page.Status.ToString());
			AddFact(facts, Messages.PageTemplate, page.Template != null ? page.Template.Name : "None");
			AddFact(facts, Messages.Theme, string.IsNullOrEmpty(page.Theme) ? Messages.NoTheme : page.Theme);
			AddFact(facts, "Modified", page.DateModified.ToString());
			if (page.History.Count > 0)
			{
				StagedPage staged = page.GetVersion(page.History.Count);
				if (staged != null && staged.Locked)
					AddFact(facts, "Being edited by", staged.Modifier);
			}

			HtmlGenericControl commands = new HtmlGenericControl("ul");
			commands.Attributes.Add("class", "PageCommands");
			overview.Controls.Add(commands);

			if (permission.CheckDemand(PageRights.Modify))
			{
				HyperLink edit = new HyperLink();
				edit.NavigateUrl = url + "?cmspagemode=edit";
				edit.Text = Messages.Edit;
				edit.CssClass = "edit";
				AddCommand(commands, edit);
			}

			HyperLink preview = new HyperLink();
			preview.NavigateUrl = url + "?cmspagemode=preview";
			preview.Text = Messages.Preview;
			preview.Target = "_blank";
			preview.CssClass = "preview";
			AddCommand(commands, preview);

			if (permission.CheckDemand(PageRights.ChangeProperties))
			{
				LinkButton properties = new LinkButton();
				properties.ID = "properties";
				properties.Text = Messages.Properties;
				properties.CssClass = "properties";
				properties.CausesValidation = false;
				properties.Click += new EventHandler(Properties_Click);
				AddCommand(commands, properties);
			}

			// the history binds through DataSourceID: after a roll back it binds itself again (RequiresDataBinding)
			ObjectDataSource historySource = new ObjectDataSource(typeof(SitefinityManager).FullName, "GetPage");
			historySource.ID = "historySource";
			historySource.SelectParameters.Add("id", pageId.ToString());
			// Mono hands the string of the "id" parameter on as it is: GetPage takes the Guid
			historySource.Selecting += delegate(object sender, ObjectDataSourceSelectingEventArgs e) { e.InputParameters["id"] = pageId; };
			Controls.Add(historySource);

			PageHistory history = new PageHistory();
			history.ID = "history";
			history.DataSourceID = historySource.ID;
			Controls.Add(history);
			if (dataBind)
				history.DataBind();
		}

		/// <summary>
		/// The properties form of the selected page, or of a new page under <paramref name="parent"/>.
		/// </summary>
		private void CreatePropertiesForm(string id, Guid page, Guid parent)
		{
			PageProperties properties = new PageProperties();
			properties.ID = id;
			Controls.Add(properties);
			properties.PageID = page;
			properties.ParentPageID = parent;
			properties.Saved += new EventHandler(Properties_Saved);
			properties.Canceled += new EventHandler(Properties_Canceled);
		}

		private static void AddFact(Control list, string term, string value)
		{
			HtmlGenericControl dt = new HtmlGenericControl("dt");
			dt.InnerText = term;
			list.Controls.Add(dt);
			HtmlGenericControl dd = new HtmlGenericControl("dd");
			dd.InnerText = value;
			list.Controls.Add(dd);
		}

		private static void AddCommand(Control list, Control command)
		{
			HtmlGenericControl item = new HtmlGenericControl("li");
			list.Controls.Add(item);
			item.Controls.Add(command);
		}

		/// <summary>
		/// The URL of a page as the browser asks for it: its default URL, or its first when the default one
		/// is an external (absolute) URL.
		/// </summary>
		private static string GetPageUrl(CmsPage page)
		{
			if (page.Urls.Count == 0)
				return string.Empty;
			string url = page.DefaultUrl.Url;
			if (UrlPath.IsAbsolute(url))
				url = page.Urls_static[0].Url;
			return UrlPath.ResolveUrl(url, true);
		}

		#endregion

		#region Event handlers

		private void Properties_Click(object sender, EventArgs e)
		{
			view = EditorView.Properties;
			Recreate();
		}

		private void Properties_Saved(object sender, EventArgs e)
		{
			Guid saved = ((PageProperties)sender).PageID;
			bool isNew = view == EditorView.NewPage;
			Select(saved);

			// the tree shows the new name and the new page
			SiteMapPanel siteMap = FindSiteMapPanel();
			if (siteMap != null)
			{
				if (isNew)
					siteMap.SelectedPageID = saved;
				else
					siteMap.Refresh();
			}
		}

		private void Properties_Canceled(object sender, EventArgs e)
		{
			if (view == EditorView.NewPage)
			{
				Select(parentId);
				SiteMapPanel siteMap = FindSiteMapPanel();
				if (siteMap != null)
					siteMap.SelectedPageID = pageId;
			}
			else
			{
				Select(pageId);
			}
		}

		#endregion

		private void Recreate()
		{
			// the controls of the view shown before give up their control state (Mono)
			ControlHelper.ReleaseControlState(this);
			rebind = true;
			ChildControlsCreated = false;
		}

		private SiteMapPanel FindSiteMapPanel()
		{
			string id = SiteMapPanelId;
			if (string.IsNullOrEmpty(id) || NamingContainer == null)
				return null;
			return NamingContainer.FindControl(id) as SiteMapPanel;
		}
	}
}
