/*
 * Builds a permissions editor: a tree on the left lists global permissions, the secured modules
 * and the page hierarchy, and a PermissionSet on the right edits the rights of the clicked node.
 * Each tree node's value encodes a key and an object type. A click stores that value in control
 * state, decodes it, loads the matching secured object with its right names and binds the
 * PermissionSet. The tree is filled only on the first build, and on later requests the stored key
 * lets CreateChildControls give the PermissionSet its data source again.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Telerik.Cms.Resources;
using Telerik.WebControls;
using Telerik.Security;
using Telerik.Security.Web.UI;

namespace Telerik.Cms.Web.UI
{
	
	[ToolboxData("<{0}:ManagePermissions runat=server></{0}:ManagePermissions>")]
	public class ManagePermissions : CompositeControl
	{
		/// <summary>
		/// The numeric values are written into each tree node value by GetTreeNodeValue and parsed
		/// back by GetSecuredObject, so they must stay the same between the request that builds the
		/// tree and the postback that reads it.
		/// </summary>
		private enum SecureObjectTypes : byte
		{
			None = 0,
			CmsGlobal = 1,
			Page = 2,
			RootPage = 3,
			Module = 4
		}

		/// <summary>
		/// Holds the key and type decoded from a tree node value.
		/// </summary>
		private class SecuredObject
		{
			private string _key;
			private SecureObjectTypes _type;

			public string Key
			{
				get { return _key; }
			}
			
			public SecureObjectTypes Type
			{
				get { return _type; }
			}

			public SecuredObject(string key, SecureObjectTypes type)
			{
				_key = key;
				_type = type;
			}
		}

		private RadTreeView treeView;
        private HtmlGenericControl notifyLabel;

		/// <summary>
		/// The encoded value of the selected tree node; it lives in control state, so it survives
		/// postbacks even with view state turned off.
		/// </summary>
		private string currentObjectKey;
		private PermissionSet permissions;

		[System.ComponentModel.Category("Appearance")]
		public virtual string Skin
		{
			// Falls back to "Sitefinity" when no skin has been set; the value is copied to the
			// splitter and tree when child controls are created.
			get 
			{
				object obj=this.ViewState["Skin"] ;
				
				if (obj!=null)
				{
					return (string) obj; 
				}
				return "Sitefinity";
			}
			set { this.ViewState["Skin"] = value; }
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit (e);
			if (this.Page != null)
			{
				// Without this registration SaveControlState and LoadControlState are never
				// called, and the selection is lost on every postback.
				this.Page.RegisterRequiresControlState(this);
			}
		}

		protected override object SaveControlState()
		{
			return currentObjectKey;
		}

		protected override void LoadControlState(object savedState)
		{
			currentObjectKey = (string)savedState;
		}

		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			// Defaults the CSS class to "dialog" at render time when none is given.
			if (string.IsNullOrEmpty(this.CssClass)) this.CssClass = "dialog";
			writer.AddAttribute(HtmlTextWriterAttribute.Class, this.CssClass);
		}
		protected override void CreateChildControls()
		{
			Controls.Clear();

			notifyLabel = new HtmlGenericControl("span");
			Controls.Add(notifyLabel);

			RadSplitter splitter = new RadSplitter();
			splitter.ID = "Splitter";
            splitter.SkinsPath = "~/Admin/Common/Skins/Splitter";
            splitter.Skin = this.Skin;
			splitter.Width = Unit.Percentage(100);
			splitter.Height = Unit.Pixel(600);
			splitter.ResizeMode = RadSplitterResizeMode.SimpleSplitter;
			splitter.LiveResize = true;

			RadSplitBar splitBar = new RadSplitBar();
			splitBar.ID = "SplitBar";

			RadPane leftPane = new RadPane();
			leftPane.Width = Unit.Pixel(250);
			leftPane.ID = "LeftPane";

			RadPane rightPane = new RadPane();
			rightPane.ID = "RightPane";

			splitter.Items.Add(leftPane);
			splitter.Items.Add(splitBar);
			splitter.Items.Add(rightPane);

			Controls.Add(splitter);

			treeView = new RadTreeView();
			treeView.SkinsPath = "~/Admin/Common/Skins/Treeview";
			treeView.Skin = this.Skin;
			treeView.ID = "pagesTree";
			treeView.AutoPostBack = true;
			treeView.NodeClick += new RadTreeView.RadTreeViewEventHandler(treeView_NodeClick);
			leftPane.Controls.Add(treeView);

			permissions = new PermissionSet();
			permissions.ID = "permissions";
			rightPane.Controls.Add(permissions);

			AjaxLoadingPanel loadPanel = new AjaxLoadingPanel();
			Image loadImg = new Image();
			loadImg.ImageUrl = "~/RadControls/AJAX/Skins/Default/loading3.gif";
			loadImg.AlternateText = "Loading...";
			loadPanel.Controls.Add(loadImg);

			RadAjaxManager ajaxMgr = new RadAjaxManager();
			// Clicks in the left pane refresh both panes through AJAX, while the right pane
			// refreshes only itself.
			ajaxMgr.AjaxSettings.AddAjaxSetting(leftPane, leftPane, loadPanel);
			ajaxMgr.AjaxSettings.AddAjaxSetting(leftPane, rightPane, loadPanel);
			ajaxMgr.AjaxSettings.AddAjaxSetting(rightPane, rightPane, loadPanel);
			Controls.Add(ajaxMgr);

			Controls.Add(loadPanel);

			// The view-state flag stops the tree nodes from being added again on every postback.
			if (this.ViewState["ItemsCount"] == null)
			{
				BindTreeview();
				this.ViewState["ItemsCount"] = 1;
			}

			// After a postback the restored key rebinds the data source, so the PermissionSet has
			// its data before it handles its own events.
			if (!string.IsNullOrEmpty(currentObjectKey))
				SetPermissionsDataSource();
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// On the first request only, a roleName query string value preselects that role in the
			// editor.
			if (!Page.IsPostBack)
			{
				if (Page.Request.QueryString.Get("roleName") != null)
				{
					permissions.SelectedRole = Page.Request.QueryString.Get("roleName");
				}
			}

			HtmlLink cssLink = new HtmlLink();
			cssLink.Href = ResolveUrl("~/Admin/Common/Permissions.css");
			cssLink.Attributes.Add("rel", "stylesheet");
			cssLink.Attributes.Add("type", "text/css");
			Page.Header.Controls.Add(cssLink);

            // Shows the L0011 hint when nothing is selected or the selection resolved to no
            // secured object.
            if (!permissions.Visible || string.IsNullOrEmpty(currentObjectKey))
            {
                notifyLabel.InnerText = Messages.L0011;
                notifyLabel.Visible = true;
            }
            else
            {
                notifyLabel.Visible = false;
            }
		}

		/// <summary>
		/// Resolves currentObjectKey to a secured object, its right names and a heading; returns
		/// false and hides the editor when no object is found, as for the None-typed Modules group
		/// node.
		/// </summary>
		private bool SetPermissionsDataSource()
		{
			string msg = string.Empty;
			ISecured securedObject = null;
			SecuredObject by = GetSecuredObject(currentObjectKey);

			switch (by.Type)
			{
				case SecureObjectTypes.CmsGlobal:
					securedObject = PermissionSettings.Default;
					permissions.Rights = Enum.GetNames(typeof(GlobalRights));
                    msg = string.Format(Messages.L0010, Messages.GlobalPermissions);
					break;
				case SecureObjectTypes.Module:
					// Module nodes store the module name, which is the lookup key into WebModules.
					Telerik.Security.ISecuredModule module = Telerik.ModuleManager.WebModules[by.Key] as Telerik.Security.ISecuredModule;
					securedObject = module.SecuredObject;
					permissions.Rights = module.GetRights();
					msg = string.Format(Messages.L0010, Messages.L0002+" > "+((Telerik.WebModule)module).Name);
					break;
				case SecureObjectTypes.Page:
					CmsManager manager1 = new CmsManager();
					// Page node keys come from site map node keys and are parsed here as a Guid.
					securedObject = manager1.GetPage(new Guid(by.Key));
					permissions.Rights = Enum.GetNames(typeof(PageRights));
					msg = string.Format(Messages.L0010, GetPageBreadcrumb((CmsPage)securedObject));
					break;
				case SecureObjectTypes.RootPage:
					CmsManager manager2 = new CmsManager();
					securedObject = manager2.GetRootPage();
					permissions.Rights = Enum.GetNames(typeof(PageRights));
                    msg = string.Format(Messages.L0010, Messages.L0001);

					break;
			}

			if (securedObject != null)
			{
				System.Collections.Generic.IList<ISecured> dataSource = new System.Collections.Generic.List<ISecured>(1);
				dataSource.Add(securedObject);

				permissions.Visible = true;
				permissions.DataSource = dataSource;
				permissions.Text = msg;

				return true;
			}
			else
			{
				permissions.Visible = false;
				return false;
			}
		}

		/// <summary>
		/// For a page "Team" whose parent is a top-level page "About", this yields the L0001 text
		/// followed by " &gt; About &gt; Team".
		/// </summary>
		private string GetPageBreadcrumb(CmsPage page)
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder(Messages.L0001);
			System.Collections.Generic.List<CmsPage> pages = GetPages(page);
			foreach (CmsPage p in pages)
			{
				result.Append(" > ");
				result.Append(p.MenuName);
			}
			return result.ToString();
		}

		/// <summary>
		/// Walks the Parent links upward, then reverses the list so the topmost ancestor comes
		/// first and the page itself comes last.
		/// </summary>
		private System.Collections.Generic.List<CmsPage> GetPages(CmsPage page)
		{
			System.Collections.Generic.List<CmsPage> pages = new System.Collections.Generic.List<CmsPage>();
			while (page != null)
			{
				pages.Add(page);
				page = page.Parent;
			}
			pages.Reverse();
			return pages;
		}

		private void treeView_NodeClick(object o, RadTreeNodeEventArgs e)
		{
			currentObjectKey = e.NodeClicked.Value;
			if (SetPermissionsDataSource()) permissions.DataBind();
		}

		private void BindTreeview()
		{
			RadTreeNode node;
			RadTreeNode parent = new RadTreeNode(Messages.GlobalPermissions, GetTreeNodeValue(string.Empty, SecureObjectTypes.CmsGlobal));
            treeView.Nodes.Add(parent);

            // The Modules group node has the None type, so clicking it shows no permissions.
            parent = new RadTreeNode(Messages.L0002, GetTreeNodeValue(string.Empty, SecureObjectTypes.None));
            treeView.Nodes.Add(parent);
			
			foreach (Telerik.IWebModule module in Telerik.ModuleManager.WebModules.Values)
			{
				if (module is Telerik.Security.ISecuredModule)
				{
					node = new RadTreeNode(module.Name, GetTreeNodeValue(module.Name, SecureObjectTypes.Module));
					parent.Nodes.Add(node);
				}
			}

			CmsSiteMapProvider provider = new CmsSiteMapProvider();
			System.Web.SiteMapNode rootNode = provider.RootNode;

			// The site map root becomes the RootPage node, and its children are added recursively
			// beneath it as Page nodes.
			parent = new RadTreeNode(rootNode.Title, GetTreeNodeValue(rootNode.Key, SecureObjectTypes.RootPage));
			treeView.Nodes.Add(parent);

			foreach (CmsSiteMapNode page in rootNode.ChildNodes)
			{
				node = new RadTreeNode(page.Title, GetTreeNodeValue(page.Key, SecureObjectTypes.Page));
				parent.Nodes.Add(node);

				BindPagesRecursive(page, node);
			}
		}

		private void BindPagesRecursive(CmsSiteMapNode parent, RadTreeNode parentTreeNode)
		{
			RadTreeNode node;
			foreach (CmsSiteMapNode page in parent.ChildNodes)
			{
				node = new RadTreeNode(page.Title, GetTreeNodeValue(page.Key, SecureObjectTypes.Page));
				parentTreeNode.Nodes.Add(node);

				BindPagesRecursive(page, node);
			}
		}

		/// <summary>
		/// Joins the key and the numeric type with the character of code 1, for example "Blogs"
		/// with Module gives "Blogs", that character, then "4".
		/// </summary>
		private string GetTreeNodeValue(string key, SecureObjectTypes type)
		{
			char c = Convert.ToChar(1);
			return key + c + ((byte)type).ToString();
		}

		/// <summary>
		/// Reverses GetTreeNodeValue: the part before the code-1 character is the key and the part
		/// after it is parsed as the type; Byte.Parse throws if that part is not a number.
		/// </summary>
		private SecuredObject GetSecuredObject(string value)
		{
			char c = Convert.ToChar(1);
			string[] _value = value.Split(c);

			return new SecuredObject(_value[0], (SecureObjectTypes)Byte.Parse(_value[1]));
		}
	}
}
