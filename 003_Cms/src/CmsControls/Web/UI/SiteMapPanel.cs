/*
 * Shows CMS pages as a tree with a set of command buttons, and hands the chosen page to a
 * PageEditor found by ID in the same naming container. CreateChildControls builds a hidden field
 * and a hidden link button. It then instantiates an item template, which is either supplied,
 * loaded from a configured file, or the built-in default. It wires every button in the template to
 * button_Command and fills the tree view it finds, expanding only the branch that leads to the
 * selected page. The registered client script receives the IDs of the hidden field and hidden
 * button, and submit_Command reads the hidden field as either one page ID or a comma-separated
 * pair from a drag and drop. The editor ID and selected page survive postbacks in control state,
 * and most actions clear ChildControlsCreated so the tree is rebuilt around the new selection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Cms.Resources;
using Telerik.Sitefinity;
using Telerik.Sitefinity.Configuration;
using Telerik.Utilities;
using Telerik.Web.UI;
using Telerik.WebControls;

namespace Telerik.Cms.Web.UI
{
    public class SiteMapPanel : CompositeControl
    {
        /// <summary>
        /// The placeholder the template is instantiated into. After InstantiateIn it may instead
        /// point to the template's single naming-container child, and the button and tree searches
        /// start from whichever it holds.
        /// </summary>
        Control container;
        string pageEditroId;
        /// <summary>
        /// Guid.Empty means the "All Pages" root node is selected rather than a real page.
        /// </summary>
        Guid selectedPageId;
        ITemplate itemTemplate;
        /// <summary>
        /// Read by submit_Command after the client has posted back through submitButton.
        /// </summary>
        HtmlInputHidden selectedNode;
        LinkButton submitButton;
        SitefinityManager manager;
        /// <summary>
        /// Ancestors of the selected page, with the top-level ancestor on top, so LoadNodes can pop
        /// one per tree level.
        /// </summary>
        Stack<CmsPage> route;
        /// <summary>
        /// Every IButtonControl in the template. OnPreRender casts each one to WebControl, so
        /// template buttons must derive from WebControl.
        /// </summary>
        IList<Control> buttons;

        public string PageEditorID
        {
            get { return pageEditroId; }
            set { pageEditroId = value; }
        }

        public Guid SelectedPageID
        {
            get { return selectedPageId; }
            // Clearing ChildControlsCreated makes the next EnsureChildControls rebuild the tree
            // around the new page.
            set
            {
                selectedPageId = value;
                ChildControlsCreated = false;
            }
        }

        public ITemplate ItemTemplate
        {
            get { return itemTemplate; }
            set { itemTemplate = value; }
        }

        public string ItemTemplatePath
        {
            // Holds the virtual path of a template file; when empty, CreateChildControls falls
            // back to the configured SiteMapPanelTemplate path.
            get
            {
                string o = (string)ViewState["ItemTemplatePath"];
                return string.IsNullOrEmpty(o) ? string.Empty : o;
            }
            set
            {
                ViewState["ItemTemplatePath"] = value;
            }
        }

        /// <summary>
        /// Forces CreateChildControls to run again, which re-reads the pages from the manager.
        /// </summary>
        public void Refresh()
        {
            ChildControlsCreated = false;
        }

        /// <summary>
        /// Left empty, together with RenderEndTag, so no outer wrapper tag is written around the
        /// child controls.
        /// </summary>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            if (Page != null)
            {
                // Control state keeps the editor ID and selected page across postbacks even when
                // view state is disabled.
                Page.RegisterRequiresControlState(this);

                // Register client script
                Page.ClientScript.RegisterClientScriptResource(GetType(), "Telerik.Cms.Resources.SiteMapPanel.js");
            }

            // Every later data call and permission lookup goes through this manager, so it must
            // exist before child controls are created.
            manager = new SitefinityManager();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The hidden field and button are read here, so child controls must already exist by
            // pre-render.
            if (Page != null)
                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "id", "SiteMapPanel.Create('" + ClientID + "','" + selectedNode.ClientID + "','" + submitButton.ClientID + "');", true);

            // Permissions are checked against the root page when nothing is selected. Every button
            // except New is also disabled at the root.
            bool root = selectedPageId == Guid.Empty;
            PagePermission permission;
            if (root) permission = new PagePermission(manager.GetRootPage());
            else permission = new PagePermission(manager.GetPage(selectedPageId));
            // Update control enabled states
            foreach (IButtonControl item in buttons)
            {
                WebControl wc = (WebControl)item;
                string name = item.CommandName;
                // Buttons with other command names or no command name keep their current state.
                // For example, a selected page that grants ChangeProperties but not Delete gets
                // HomePage, MoveUp and MoveDown enabled and Delete disabled.
                if (name != null) switch (name)
                    {
                        case "New":
                            wc.Enabled = permission.CheckDemand(PageRights.Create);
                            break;
                        case "HomePage":
                            wc.Enabled = !root && permission.CheckDemand(PageRights.ChangeProperties);
                            break;
                        case "MoveUp":
                            wc.Enabled = !root && permission.CheckDemand(PageRights.ChangeProperties);
                            break;
                        case "MoveDown":
                            wc.Enabled = !root && permission.CheckDemand(PageRights.ChangeProperties);
                            break;
                        case "Delete":
                            wc.Enabled = !root && permission.CheckDemand(PageRights.Delete);
                            break;
                    }
            }          
        }

        protected override void LoadControlState(object savedState)
        {
            // Get state data and restore it to the object.
            // This essentially performs the opposite operation of the SaveControlState method.

            if (savedState != null)
            {
                // The indexes must match the array built in SaveControlState: 0 is the editor ID
                // and 1 is the selected page ID.
                object[] myState = (object[])savedState;
                pageEditroId = (string)myState[0];
                selectedPageId = (Guid)myState[1];
            }
        }

        protected override object SaveControlState()
        {
            // Save the necessary properties.
            return new object[] { pageEditroId, selectedPageId };
        }

        protected override void CreateChildControls()
        {
            // Clearing first stops a rebuild triggered by ChildControlsCreated = false from adding
            // a second set of controls.
            Controls.Clear();

            // Create child controls
            selectedNode = new HtmlInputHidden();
            Controls.Add(selectedNode);

            submitButton = new LinkButton();
            // Hidden from view; it exists so the client script can post back through it and raise
            // Command.
            submitButton.Style.Add(HtmlTextWriterStyle.Display,"none");
            submitButton.Command += submit_Command;
            Controls.Add(submitButton);

            // The container is added to Controls only at the end, after the template and the tree
            // have been filled.
            container = new PlaceHolder();

            // Create template container
            if (itemTemplate == null)
            {
                if (Page != null)
                {
                    string templatePath = string.IsNullOrEmpty(ItemTemplatePath) ? Telerik.Sitefinity.Configuration.ConfigHelper.Handler.SiteMapPanelTemplate : ItemTemplatePath;
                    // A template file missing on disk falls back to the built-in
                    // DefaultItemTemplate. The loaded template stays in the field, so later
                    // rebuilds reuse it.
                    if (File.Exists(Page.MapPath(templatePath)))
                        itemTemplate = Page.LoadTemplate(templatePath);
                    else
                        itemTemplate = new DefaultItemTemplate();
                }
            }
            InstantiateIn(itemTemplate);

            // Get all buttons
            buttons = ControlHelper.GetChildControls(container, typeof(IButtonControl));
            foreach (IButtonControl button in buttons)
                button.Command += button_Command;

            // Find RadTreeview
            RadTreeView tree = ControlHelper.GetChildControl<RadTreeView>(container);

            // A template with no tree view still gets working buttons but no page list.
            if (tree != null)
            {
                tree.NodeExpand += tree_NodeExpand;
                tree.BeforeClientClick = "TreeViewBeforeClickHandler";
                tree.BeforeClientDrop = "TreeViewBeforeDropHandler";
                tree.DragAndDrop = true;
                RadTreeNode homeNode = new RadTreeNode();
                homeNode.CssClass = "cmsRoot";
                homeNode.CssClassOver = "cmsRootOver";
                homeNode.CssClassSelect = "cmsRootSelect";
                // A value of Guid.Empty makes LoadNodes ask the manager for top-level pages
                // through GetPages(Guid.Empty).
                homeNode.Value = Guid.Empty.ToString();
                homeNode.Text = "All Pages";
                homeNode.Expanded = true;
                homeNode.ToolTip = Messages.ClickToManagePages;
                tree.Nodes.Add(homeNode);
                route = new Stack<CmsPage>();
                if (selectedPageId != Guid.Empty)
                {
                    CmsPage page = (CmsPage)manager.GetPage(selectedPageId);
                    // With C selected under B under A, this pushes C, then B, then A, so A is
                    // popped first at the top level.
                    while (page != null)
                    {
                        route.Push(page);
                        page = page.Parent;
                    }
                }
                else
                {
                    homeNode.Selected = true;
                }

                // Fills the top level and, through recursion, expands each ancestor of the
                // selected page.
                LoadNodes(homeNode);
            }

            Controls.Add(container);
        }

        void submit_Command(object sender, CommandEventArgs e)
        {
            // A comma marks a drag and drop. The first ID is the dragged page and the second is
            // the new parent, where Guid.Empty means top level.
            if (selectedNode.Value.IndexOf(',') > -1)
            {
                // Page was dragged and dropped
                string[] dd = selectedNode.Value.Split(',');
                Guid newParentID = new Guid(dd[0]);
                Guid targetParentID = new Guid(dd[1]);
                CmsPage newParent = (CmsPage)manager.GetPage(newParentID);
                // Dropping a page onto its current parent changes nothing; for a top-level page,
                // that parent is Guid.Empty.
                if (newParent.Parent == null && targetParentID == Guid.Empty ||
                    newParent.Parent != null && targetParentID == newParent.Parent.ID)
                {
                    // Moving the page caused no change
                    return;
                }
                // The move needs ChangeProperties on the moved page and Create on the target
                // parent, which is the root page for Guid.Empty. The name constraint then runs
                // before the parent is changed.
                PagePermission permission = new PagePermission(newParent, PageRights.ChangeProperties);
                permission.Demand();
                PagePermission targetPermission;
                if (targetParentID == Guid.Empty) targetPermission = new PagePermission(manager.GetRootPage(), PageRights.Create);
                else targetPermission = new PagePermission(manager.GetPage(targetParentID), PageRights.Create);
                targetPermission.Demand();
                Constraints.Enforce(new PageNameConstraint(targetParentID, newParent.Name, manager));
                manager.SetParent(newParentID, targetParentID);
            }
            else
            {
                // A plain click stores the clicked node's value, which is Guid.Empty for "All
                // Pages".
                selectedPageId = new Guid(selectedNode.Value);
            }

            // After a move, selectedPageId is unchanged, so the editor re-selects the previously
            // selected page.
            PageEditor editor = (PageEditor)NamingContainer.FindControl(pageEditroId);
            editor.Select(selectedPageId); // Shows the page or the create UI (if this is a new page)
            ChildControlsCreated = false;            
        }

        /// <summary>
        /// Adds the child pages of the node's page ID under that node. Each call pops at most one
        /// route entry, and only the child that matches it is expanded and filled right away.
        /// </summary>
        private void LoadNodes(RadTreeNode root)
        {
            CmsPage next = null;
            if (route.Count > 0)
                next = route.Pop();
            foreach (CmsPage p in manager.GetPages(new Guid(root.Value)))
            {
                RadTreeNode node = new RadTreeNode();
                node.Value = p.ID.ToString();
                node.Text = p.MenuName;
                node.ToolTip = p.MenuName;
                // The child on the path to the selected page is expanded and filled now, and it is
                // marked selected if it is the selected page itself.
                if (next != null && next.ID == p.ID)
                {
                    if (p.ChildPages.Count > 0)
                    {
                        node.Expanded = true;
                        LoadNodes(node);
                    }
                    if (p.ID == SelectedPageID) node.Selected = true;
                }
                else if (p.ChildPages.Count > 0)
                {
                    // Children of pages off the path load later through a server callback, which
                    // tree_NodeExpand handles.
                    node.ExpandMode = ExpandMode.ServerSideCallBack;
                }
                // Styling order: the home page look wins over external, and external wins over
                // group.
                if (p.ID == UrlHelper.HomePageID)
                {
                    node.CssClass = "cmsHomePageNode";
                    node.CssClassOver = "cmsHomePageNodeOver";
                    node.CssClassSelect = "cmsHomePageNodeSelect";
                }
                else if (p.External)
                {
                    node.CssClass = "cmsExternalPageNode";
                    node.CssClassOver = "cmsExternalPageNodeOver";
                    node.CssClassSelect = "cmsExternalPageNodeSelect";
                    node.ToolTip = Messages.ExternalPage + ": " + p.MenuName;
                }
                else if (p.IsGroup)
                {
                    node.CssClass = "cmsPageGroup";
                    node.CssClassOver = "cmsPageGroupOver";
                    node.CssClassSelect = "cmsPageGroupSelect";
                    node.ToolTip = Messages.GroupPage + ": " + p.MenuName;
                }
                root.Nodes.Add(node);
            }
        }

        /// <summary>
        /// Lazily fills a node expanded on the client. By then the route is normally empty, so
        /// nothing below the node is expanded.
        /// </summary>
        void tree_NodeExpand(object sender, RadTreeNodeEventArgs e)
        {
            LoadNodes(e.NodeClicked);
        }

        void InstantiateIn(ITemplate template)
        {
            if (template != null)
            {
                template.InstantiateIn(container);
                // A template that produced one naming container, such as a loaded user control,
                // becomes the container. Later searches and the final Controls.Add then use that
                // child.
                if (container != null && container.Controls.Count == 1 && container.Controls[0] is INamingContainer)
                    container = container.Controls[0];
            }
        }

        void button_Command(object sender, CommandEventArgs e)
        {
            CmsPage page = null;
            PagePermission permission = null;
            // Every case except New demands a permission, changes data, rebuilds the tree and
            // tells the editor which page to show.
            PageEditor editor = (PageEditor)NamingContainer.FindControl(pageEditroId);
            switch (e.CommandName)
            {
                case "New":
                    // The selected page is passed as the parent of the page to be created.
                    editor.Insert(selectedPageId);
                    break;
                case "HomePage":
                    page = (CmsPage)manager.GetPage(selectedPageId);
                    permission = new PagePermission(page, PageRights.ChangeProperties);
                    permission.Demand();
                    manager.SetHomePage(page);
                    ChildControlsCreated = false;
                    editor.Select(selectedPageId);
                    break;
                case "MoveUp":
                    MovePage(true);
                    ChildControlsCreated = false;
                    editor.Select(selectedPageId);
                    break;
                case "MoveDown":
                    MovePage(false);
                    ChildControlsCreated = false;
                    editor.Select(selectedPageId);
                    break;
                case "Delete":
                    page = (CmsPage)manager.GetPage(selectedPageId);
                    permission = new PagePermission(page, PageRights.Delete);
                    permission.Demand();
                    // The next selection is chosen before the page is deleted, while its siblings
                    // can still be read. A top-level page selects the root, an only child selects
                    // its parent, and any other page selects its next sibling, or its previous one
                    // when it is last.
                    if (page.Parent == null)
                    {
                        selectedPageId = Guid.Empty;
                    }
                    else
                    {
                        if (page.Parent.ChildPages.Count == 1)
                        {
                            selectedPageId = page.Parent.ID;
                        }
                        else
                        {
                            // With siblings [A, B, C], deleting C gives index 2 ≥ 2, so B is
                            // selected. Deleting A gives index 1, so B is selected.
                            int index = page.Parent.ChildPages.IndexOf(page);
                            if (index >= page.Parent.ChildPages.Count - 1)
                                index--;
                            else
                                index++;
                            selectedPageId = page.Parent.ChildPages[index].ID;
                        }
                    }
                    manager.DeletePage(page);
                    ChildControlsCreated = false;
                    editor.Select(selectedPageId);
                    break;
            }
        }

        private void MovePage(bool up)
        {
            // Permission is demanded before anything is counted or reordered.
            CmsPage page = (CmsPage)manager.GetPage(selectedPageId, true);
            PagePermission permission = new PagePermission(page, PageRights.ChangeProperties);
            permission.Demand();
            int count;
            // Top-level pages have no parent, so their siblings are counted from the manager's
            // top-level list.
            if (page.Parent != null) count = page.Parent.ChildPages.Count;
            else count = manager.GetPages(Guid.Empty).Count;
            // A page with no siblings has nowhere to move, so nothing is changed.
            if (count > 1)
            {
                int ordinal;
                if (up)
                {
                    // With 3 siblings, moving the first page up requests ordinal 3, and moving the
                    // last page down requests 0. Any other page requests its neighbour's ordinal.
                    if (page.Ordinal == 0)
                    {
                        ordinal = count; // to be decreased
                    }
                    else
                    {
                        ordinal = page.Ordinal - 1;
                    }
                }
                else
                {
                    if (page.Ordinal == count - 1)
                    {
                        ordinal = 0; // to be increased
                    }
                    else
                    {
                        ordinal = page.Ordinal + 1;
                    }
                }

                manager.SetPageOrdinal(page, ordinal);
            }
        }

        /// <summary>
        /// Builds the default UI: a New button, a list of HomePage, MoveUp, MoveDown and Delete
        /// buttons whose command names match the switch cases, and a tree view.
        /// </summary>
        private class DefaultItemTemplate : ITemplate
        {
            public void InstantiateIn(Control container)
            {
                LinkButton newButton = new LinkButton();
                newButton.CommandName = "New";
                newButton.CssClass = "CmsButLeft new";
                container.Controls.Add(newButton);
                HtmlGenericControl newLabel = new HtmlGenericControl("strong");
                newLabel.Attributes.Add("class", "CmsButRight light");
                newLabel.InnerText = Messages.CreateNewPage;
                newButton.Controls.Add(newLabel);

                HtmlGenericControl tools = new HtmlGenericControl("div");
                tools.Attributes.Add("class", "SiteMapTools");
                container.Controls.Add(tools);
                HtmlGenericControl list = new HtmlGenericControl("ul");
                tools.Controls.Add(list);

                HtmlGenericControl homeItem = new HtmlGenericControl("li");
                homeItem.Attributes.Add("class", "PageDefault");
                list.Controls.Add(homeItem);
                LinkButton homeButton = new LinkButton();
                homeButton.ToolTip = Messages.SetSelectedHomePage;
                homeButton.Text = Messages.SetHomePage;
                homeButton.CommandName = "HomePage";
                homeItem.Controls.Add(homeButton);

                HtmlGenericControl upItem = new HtmlGenericControl("li");
                upItem.Attributes.Add("class", "PageUp");
                list.Controls.Add(upItem);
                LinkButton upButton = new LinkButton();
                upButton.ToolTip = Messages.MoveUpTip;
                upButton.Text = Messages.MoveUp;
                upButton.CommandName = "MoveUp";
                upItem.Controls.Add(upButton);

                HtmlGenericControl downItem = new HtmlGenericControl("li");
                downItem.Attributes.Add("class", "PageDown");
                list.Controls.Add(downItem);
                LinkButton downButton = new LinkButton();
                downButton.ToolTip = Messages.MoveDownTip;
                downButton.Text = Messages.MoveDown;
                downButton.CommandName = "MoveDown";
                downItem.Controls.Add(downButton);

                HtmlGenericControl deleteItem = new HtmlGenericControl("li");
                deleteItem.Attributes.Add("class", "PageDelete");
                list.Controls.Add(deleteItem);
                LinkButton deleteButton = new LinkButton();
                deleteButton.ToolTip = "Delete the selected page";
                deleteButton.Text = "Delete";
                deleteButton.CommandName = "Delete";
                // When the user cancels the confirm dialog, returning false stops the postback, so
                // the Delete command never reaches the server.
                deleteButton.Attributes.Add("onclick", "return confirm('" + Messages.AreYouSure + "');");
                deleteItem.Controls.Add(deleteButton);

                RadTreeView tree = new RadTreeView();
                // A fixed ID keeps the tree's client ID stable across postbacks, so its nodes and
                // state line up with the rebuilt tree.
                tree.ID = "RadTreeView1";
                tree.SkinsPath = "~/Admin/Common/Skins/Treeview";
                tree.Skin = "Sitefinity";
                container.Controls.Add(tree);
            }
        }
    }
}
