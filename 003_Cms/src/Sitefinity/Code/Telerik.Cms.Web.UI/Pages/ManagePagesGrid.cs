/*
 * A composite web control that lists CMS pages in a GridView fed by a PagesDataSource, with
 * optional workflow status filtering and bulk workflow actions. CreateChildControls adds an error
 * paragraph, the data source and a ListContainer, then fills the container from a list template;
 * the container finds the grid and the workflow controls inside it by ID. The data source's
 * Selected event sets the grid title and picks which workflow actions to offer, based on the pages
 * it returned. Filter and action commands change the data source's filter or run workflow
 * activities, then rebind. OnPreRender shows any error, rebinds if Refresh was called, switches
 * the empty view and wires the checkboxes to client script, while row selection and deletion
 * update the parent editor's site map panel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Security;
using Telerik.Cms.Permissions;
using System.Collections;
using Telerik.Security.Principals;
using Telerik.Workflow.WebControls;
using Telerik.Workflow;
using System.Web.UI.HtmlControls;
using System.Security;
using Telerik.Sitefinity;
using Telerik.Web.UI;

namespace Telerik.Cms.Web.UI
{
    [DefaultProperty("Text")]
    [ToolboxData("<{0}:PagesSummary runat=server></{0}:PagesSummary>")]
    public class ManagePagesGrid : CompositeControl
    {
        /// <summary>
        /// Filled by inline markup, or in CreateChildControls from a path or the default template,
        /// then instantiated into listCnt.
        /// </summary>
        private ITemplate listTemplate;
        private ListContainer listCnt;
        /// <summary>
        /// Recreated on each CreateChildControls call; its FilterType and FilterExpr decide the
        /// title, the selected filter item and whether the empty view shows.
        /// </summary>
        private PagesDataSource dataSource;
        /// <summary>
        /// Created lazily by Manager and shared by the data source (through ObjectCreating) and
        /// WorkflowActions_Command, so both work against the same manager instance.
        /// </summary>
        private Sitefinity.SitefinityManager manager;
        /// <summary>
        /// May be null, so the handlers that touch the site map check it first.
        /// </summary>
        private PageEditor ParentPageEditor;
        /// <summary>
        /// Set only by dataSource_Deleted when a SecurityException occurs, and rendered in
        /// OnPreRender.
        /// </summary>
        private string errorMessage;
        private HtmlGenericControl messageControl;
        /// <summary>
        /// Set by Refresh and read in OnPreRender to force a grid rebind late in the request.
        /// </summary>
        private bool refreshNeeded = false;

        public ManagePagesGrid(PageEditor parent)
        {
            ParentPageEditor = parent;
        }

        public Sitefinity.SitefinityManager Manager
        {
            get
            {
                // Built on first access and then reused for the rest of this control's lifetime.
                if (manager == null)
                {
                    manager = new Sitefinity.SitefinityManager();
                }

                return manager;
            }
        }

        /// <summary>
        /// Only sets a flag, so several calls in one request still give a single DataBind in
        /// OnPreRender, which runs after postback event handlers.
        /// </summary>
        public void Refresh()
        {
            refreshNeeded = true;
        }

        /// <summary>
        /// Left empty so no outer wrapper tag is written and only the child controls render.
        /// </summary>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
        }

        /// <summary>
        /// Left empty to match RenderBeginTag, so no closing wrapper tag is written.
        /// </summary>
        public override void RenderEndTag(HtmlTextWriter writer)
        {
        }

        #region Properties

        public string ListTemplatePath
        {
            get
            {
                string templatePath = (string)ViewState["ListTemplatePath"];
                // A null value comes back as an empty string, which makes CreateChildControls fall
                // back to the configured template path.
                return string.IsNullOrEmpty(templatePath) ? string.Empty : templatePath;
            }
            set
            {
                ViewState["ListTemplatePath"] = value;
            }
        }

        [TemplateContainer(typeof(ManagePagesGrid))]
        [Browsable(false)]
        [DefaultValue(null)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ITemplate ListTemplate
        {
            get { return listTemplate; }
            set { listTemplate = value; }
        }

        #endregion

        #region Control Methods

        protected override void CreateChildControls()
        {
            // Clearing first keeps a repeated call from adding a second set of child controls.
            Controls.Clear();

            messageControl = new HtmlGenericControl("p");
            Controls.Add(messageControl);

            // The data source is added to Controls under a fixed ID before the grid refers to it
            // through DataSourceID.
            dataSource = new PagesDataSource();
            dataSource.ID = "PagesDataSource1";
            dataSource.ObjectCreating += new PagesDataSourceObjectEventHandler(dataSource_ObjectCreating);
            dataSource.Deleted += new ObjectDataSourceStatusEventHandler(dataSource_Deleted);
            dataSource.Selected += new PagesDataSourceStatusEventHandler(dataSource_Selected);
            Controls.Add(dataSource);

            listCnt = new ListContainer(this);
            // under Mono a loaded template is a user control that makes its controls when it joins the page
            Controls.Add(listCnt);
            // Template order is: inline ListTemplate, then ListTemplatePath, then the configured
            // AllPagesListTemplate, then DefaultListTemplate when the path is empty or the file is
            // not found on disk. For example, with no ListTemplatePath and a configured path whose
            // mapped file exists, that file is loaded.
            if (listTemplate == null)
            {
                if (Page != null)
                {
                    string path = this.ListTemplatePath;
                    if (string.IsNullOrEmpty(path))
                        path = Sitefinity.Configuration.ConfigHelper.Handler.AllPagesListTemplate;
                    if (!string.IsNullOrEmpty(path) && File.Exists(Page.MapPath(path)))
                        listTemplate = Page.LoadTemplate(path);
                    else
                        listTemplate = new DefaultListTemplate(this);
                }
            }

            listTemplate.InstantiateIn(listCnt);
            // Grid looks up "GridView1" inside the instantiated template, so the template must
            // contain a GridView with that ID.
            GridView grid = listCnt.Grid;
            // Keying rows by ID lets DataKeys and SelectedValue return the page Guid, which the
            // action and selection handlers cast to Guid.
            grid.DataKeyNames = new string[] { "ID" };
            grid.DataSourceID = dataSource.ID;
            grid.SelectedIndexChanged += new EventHandler(grid_SelectedIndexChanged);
            grid.RowDataBound += new GridViewRowEventHandler(grid_RowDataBound);
            
            // HasWorkflow triggers the one-time lookup of the workflow controls and is true only
            // when workflow is enabled in configuration and the filter repeater was found.
            if (listCnt.HasWorkflow)
            {
                // Only the data source is assigned here; the repeater is bound in OnPreRender,
                // after the filter state for this request is known.
                listCnt.WorkflowFilter.DataSource = GetFilterItems();
                listCnt.WorkflowFilter.ItemCommand += new RepeaterCommandEventHandler(WorkflowFilter_ItemCommand);
                listCnt.ViewAllButton.Command += new CommandEventHandler(ViewAllButton_Command);
                listCnt.WorkflowActions.Command += new CommandEventHandler(WorkflowActions_Command);
            }
            else
            {
                //no worflow components, hide select column
                grid.Columns[0].Visible = false;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (!string.IsNullOrEmpty(errorMessage))
            {
                messageControl.InnerHtml = errorMessage;
                messageControl.Attributes.Add("class", "Error");
                messageControl.Visible = true;
            }
            else
            {
                messageControl.Visible = false;
            }

            GridView grid = listCnt.Grid;
            if (refreshNeeded)
                grid.DataBind();

            // The empty view is used only for the unfiltered list with no rows; an empty status
            // filter keeps the grid visible, and its title reads "- no pages".
            if (dataSource.FilterType == PagesFilterType.All && grid.Rows.Count == 0)
                listCnt.SetNoPagesView();
            else
                listCnt.SetDefaultView();

            if(listCnt.HasWorkflow)
            {
                Repeater rp = listCnt.WorkflowFilter;
                // The ItemDataBound handler is attached right before rp.DataBind so it marks the
                // chosen status item; in All mode the view-all button gets the "sel" class.
                if (dataSource.FilterType == PagesFilterType.ByWorkflowStatus)
                {
                    rp.ItemDataBound += new RepeaterItemEventHandler(WorkflowFilter_ItemDataBound);
                    ((WebControl)listCnt.ViewAllButton).CssClass = "";
                }
                else
                {
                    ((WebControl)listCnt.ViewAllButton).CssClass = "sel";
                }

                rp.DataBind();
            }

            // Checkbox wiring needs the select column to be shown and at least one row, because
            // HeaderRow is read below.
            if (grid.Columns[0].Visible && grid.Rows.Count > 0)
            {
                // True when the template has no gridActionsPanel, or when that panel was left
                // visible by dataSource_Selected.
                bool hasActions = listCnt.HasActions;
                //disable header checkbox?
                CheckBox checkAll = grid.HeaderRow.Cells[0].FindControl("checkAll") as CheckBox;
                if (checkAll != null)
                {
                    if (!hasActions)
                    {
                        checkAll.Enabled = false;
                        grid.HeaderRow.Cells[0].CssClass = "checkOff";
                    }
                    checkAll.Enabled = hasActions;
                    checkAll.Attributes.Add("onclick", "ChangeAllCheckBoxStates(this.checked);");
                    // Each call adds a client ID to the client-side CheckBoxIDs array: the header
                    // box here, and below each row box that stays enabled.
                    this.Page.ClientScript.RegisterArrayDeclaration("CheckBoxIDs", "'" + checkAll.ClientID + "'");
                }

                foreach (GridViewRow row in grid.Rows)
                {
                    checkAll = row.Cells[0].FindControl("rowCheck") as CheckBox;
                    if (checkAll != null)
                    {
                        if (!hasActions)
                        {
                            checkAll.Enabled = false;
                            row.Cells[0].CssClass = "checkOff";
                        }
                        // Rows disabled for locked pages in grid_RowDataBound, or because there
                        // are no actions, stay out of CheckBoxIDs and get no onclick handler.
                        if (checkAll.Enabled)
                        {
                            checkAll.Attributes.Add("onclick", "ChangeHeaderAsNeeded();");
                            this.Page.ClientScript.RegisterArrayDeclaration("CheckBoxIDs", "'" + checkAll.ClientID + "'");
                        }
                    }
                }
            }

            Page.ClientScript.RegisterClientScriptResource(GetType(), "Telerik.Cms.Resources.managePagesGrid.js");
        }

        /// <summary>
        /// Locked pages get the cms_locked class and a disabled checkbox, so they cannot be picked
        /// for bulk actions; WorkflowActions_Command also skips locked pages on the server.
        /// </summary>
        void grid_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                CmsPageInfo page = (CmsPageInfo)e.Row.DataItem;
                if (page.Locked)
                {
                    e.Row.CssClass = "cms_locked";
                    CheckBox check = e.Row.FindControl("rowCheck") as CheckBox;
                    if (check != null)
                    {
                        check.Enabled = false;
                    }

                    e.Row.CssClass = "cms_locked";

                }
            }
        }

        /// <summary>
        /// Gives the first control of each item the class "sel" when its value matches FilterExpr,
        /// ignoring case; for example, FilterExpr "draft" selects the item whose value is "Draft",
        /// and every other item gets an empty class.
        /// </summary>
        void WorkflowFilter_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                if (e.Item.Controls.Count > 0)
                {
                    FilterItem item = (FilterItem)e.Item.DataItem;
                    IAttributeAccessor attributes = e.Item.Controls[0] as IAttributeAccessor;

                    if (dataSource.FilterType == PagesFilterType.ByWorkflowStatus &&
                        dataSource.FilterExpr.Equals(item.Value, System.StringComparison.OrdinalIgnoreCase))
                    {
                        attributes.SetAttribute("class", "sel");
                    }
                    else
                    {
                        attributes.SetAttribute("class", "");
                    }
                }
            }
        }

        /// <summary>
        /// Hands the shared Manager to the data source as the object it calls, instead of letting
        /// it create its own.
        /// </summary>
        void dataSource_ObjectCreating(object sender, PagesDataSourceEventArgs e)
        {
            e.ObjectInstance = Manager;
        }

        /// <summary>
        /// For each checked row, the page is loaded by its key and skipped if its staged version is
        /// locked. The right it needs depends on its workflow's approval status: Draft needs
        /// Modify, WaitingForApproval needs Approve, Published needs Publish, and any other status
        /// needs no check. The command argument is then matched against the workflow's
        /// EventActivity command names.
        /// </summary>
        void WorkflowActions_Command(object sender, CommandEventArgs e)
        {
            string actionCommand = (string)e.CommandArgument;
            bool affectedGridItem = false;

            GridView grid = listCnt.Grid;

            foreach (GridViewRow row in grid.Rows)
            {
                CheckBox check = row.FindControl("rowCheck") as CheckBox;
                if (check != null && check.Checked)
                {
                    //interested in this page
                    Guid pageID = (Guid)grid.DataKeys[row.RowIndex].Value;
                    CmsPage page = (CmsPage)Manager.GetPage(pageID);
                    if (page.Staged.Locked)
                        continue;

                    // Pages with no workflow instance are passed over without error.
                    WorkflowInstance wfi = WorkflowRuntime.Instance.GetWorkflow(pageID);
                    if (wfi != null)
                    {
                        PagePermission permission = new PagePermission(page);
                        PageWorkflow pageWorkflow = (PageWorkflow)wfi.Activity;
                        
                        bool hasPermission = true;
                        switch (pageWorkflow.ApprovalStatus)
                        {
                            case ApprovalStatus.Draft: hasPermission = permission.CheckDemand(PageRights.Modify); break;
                            case ApprovalStatus.WaitingForApproval: hasPermission = permission.CheckDemand(PageRights.Approve); break;
                            case ApprovalStatus.Published: hasPermission = permission.CheckDemand(PageRights.Publish); break;
                        }

                        if (hasPermission)
                        {
                            // A command that matches no activity in this page's workflow has no
                            // effect on that page.
                            EventActivity activity = FindActivity(actionCommand, pageWorkflow.Activities);
                            if (activity != null)
                            {
                                activity.Execute(WorkflowRuntime.Instance);
                                affectedGridItem = true;
                            }
                        }
                    }
                }
            }

            // The grid is rebound only when at least one activity ran, so a command that changed
            // nothing keeps the current rows.
            if (affectedGridItem)
            {
                BindGrid();
            }
        }

        void ViewAllButton_Command(object sender, CommandEventArgs e)
        {
            // Only the filter type is reset; FilterExpr keeps its last value but is ignored in All
            // mode.
            dataSource.FilterType = PagesFilterType.All;
            BindGrid();
        }

        void WorkflowFilter_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            // The command argument is the FilterItem value, an ApprovalStatus name from
            // GetFilterItems.
            dataSource.FilterExpr = (string)e.CommandArgument;
            dataSource.FilterType = PagesFilterType.ByWorkflowStatus;
            BindGrid();

            // The event source's first child gets the "sel" class if it is a WebControl.
            if (((Control)source).Controls.Count > 0)
            {
                WebControl wc = ((Control)source).Controls[0] as WebControl;
                if (wc != null)
                    wc.CssClass = "sel";
            }
        }

        void grid_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedValue is the page Guid, because the grid's DataKeyNames is "ID".
            Guid pageID = (Guid)((GridView)sender).SelectedValue;
            if (ParentPageEditor != null)
            {
                ParentPageEditor.Select(pageID);
                string id = ParentPageEditor.SiteMapPanelId;
                // The site map panel is found by ID in the editor's naming container and made to
                // select the same page, keeping tree and grid in step.
                SiteMapPanel smp = (SiteMapPanel)ParentPageEditor.NamingContainer.FindControl(id);
                smp.SelectedPageID = pageID;
            }
        }

        void dataSource_Deleted(object sender, ObjectDataSourceStatusEventArgs e)
        {
            // A SecurityException is marked handled so it does not propagate; its message is shown
            // by OnPreRender. In any other case, including other exceptions, the site tree is
            // refreshed when there is a parent editor.
            if (e.Exception != null && e.Exception is SecurityException)
            {
                errorMessage = e.Exception.Message;
                e.ExceptionHandled = true;
            }
            else if (ParentPageEditor != null)
            {
                //this must refresh the master page sitemap
                string id = ParentPageEditor.SiteMapPanelId;
                SiteMapPanel siteTreePanel = (SiteMapPanel)ParentPageEditor.NamingContainer.FindControl(id);
                siteTreePanel.Refresh();
            }
        }

        /// <summary>
        /// Runs only in workflow mode and expects ReturnValue to be a list of CmsPageInfo. With
        /// FilterExpr "Draft", three pages give the title "Draft pages" and none give "Draft - no
        /// pages"; the unfiltered list hides the title.
        /// </summary>
        void dataSource_Selected(object sender, PagesDataSourceStatusEventArgs e)
        {
            if(listCnt.HasWorkflow)
            {
                IList pages = (IList)e.ReturnValue;
                CmsPageInfo page = null;
                string gridTitle;
                if (dataSource.FilterType == PagesFilterType.ByWorkflowStatus)
                {
                    page = GetFirstWorkflowPage(pages, true);
                    gridTitle = dataSource.FilterExpr;
                    if (pages.Count > 0)
                    {
                        gridTitle += " pages";
                    }
                    else
                    {
                        gridTitle += " - no pages";
                    }
                    listCnt.SetGridTitle(gridTitle);
                }
                else
                {
                    page = GetFirstWorkflowPage(pages, false);
                    listCnt.HideGridTitle();
                }

                // The actions panel stays hidden when no page qualifies, that is, when every page
                // is locked or the unlocked pages have mixed statuses.
                bool actionsVisible = false;
                if (page != null)
                {
                    // Actions are bound to a single representative page's ID, so the offered
                    // commands are those valid for that page's status.
                    listCnt.WorkflowActions.DataSource = new Guid[] { page.ID };
                    listCnt.WorkflowActions.DataBind();
                    actionsVisible = listCnt.WorkflowActions.CommandsCount > 0;
                }

                listCnt.SetActionsVisibility(actionsVisible);
            }
        }

        #endregion

        #region Util

        /// <summary>
        /// Finds the first unlocked page, other pages must lock or have the same workflow status as the first unlocked page.
        /// </summary>
        /// <param name="pages">List of CmsPageInfo to filter pages out of.</param>
        /// <returns></returns>
        CmsPageInfo GetFirstWorkflowPage(IList pages, bool filtered)
        {
            CmsPageInfo firstPage = null;
            if (pages.Count > 0)
            {
                firstPage = ((CmsPageInfo)pages[0]);

                if (firstPage.Locked)
                    firstPage = null;

                if (pages.Count == 1)
                {
                    return firstPage;
                }

                CmsPageInfo nextPage = null;
                for (int i = 1; i < pages.Count; i++)
                {
                    nextPage = (CmsPageInfo)pages[i];
                    if (nextPage.Locked)
                    {
                        nextPage = null;
                    }
                    else if (firstPage == null)
                    {
                        firstPage = nextPage;
                        if (filtered)
                            return firstPage;
                    }
                    else if (!firstPage.WorkflowStatus.Equals(nextPage.WorkflowStatus))
                    {
                        return null;
                    }
                }
            }

            return firstPage;
        }

        /// <summary>
        /// Depth-first search that tests each activity before its children and returns the first
        /// EventActivity whose CommandName equals name, or null if none matches.
        /// </summary>
        EventActivity FindActivity(string name, IList<Activity> activities)
        {
            EventActivity act;
            foreach (Activity a in activities)
            {
                if (a is EventActivity && ((EventActivity)a).CommandName == name)
                    return (EventActivity)a;

                act = FindActivity(name, a.Activities);
                if (act != null)
                    return act;
            }

            return null;
        }

        void BindGrid()
        {
            listCnt.Grid.DataBind();
        }

        /// <summary>
        /// Builds one item per ApprovalStatus name, skipping the member whose value is 0. The text
        /// comes from the "PageStatus_" resource for that name and falls back to the name itself;
        /// the value is the name, which becomes FilterExpr.
        /// </summary>
        IList<FilterItem> GetFilterItems()
        {
            IList<FilterItem> items = new List<FilterItem>();
            string status, message;
            string[] statusList = Enum.GetNames(typeof(Workflow.ApprovalStatus));
            for (int i = 0; i < statusList.Length; i++)
            {
                status = statusList[i];
                if (status != ((Workflow.ApprovalStatus)0).ToString())
                {
                    message = Resources.Messages.ResourceManager.GetString("PageStatus_" + status);
                    items.Add(new FilterItem(message ?? status, status));
                }
            }
            return items;
        }
        #endregion

        /// <summary>
        /// A read-only text/value pair bound to the workflow filter repeater.
        /// </summary>
        public class FilterItem
        {
            string text;
            string val;

            public FilterItem(string text, string val)
            {
                this.text = text;
                this.val = val;
            }

            public string Text
            {
                get { return this.text; }
            }

            public string Value
            {
                get { return this.val; }
            }
        }

        /// <summary>
        /// Holds the instantiated list template and finds its named controls on demand, caching
        /// them so each lookup happens once.
        /// </summary>
        public class ListContainer : GenericContainer<ManagePagesGrid>
        {
            private IButtonControl viewAllButton;
            private GridView grid;
            private Repeater workflowFilter;
            private WorkflowActionCommnads workflowActions;
            private HtmlGenericControl gridActionsPanel;
            /// <summary>
            /// Guards LoadWorkflowControls so the lookups and the default visibility run once per
            /// container.
            /// </summary>
            private bool workflowLoaded = false;

            public ListContainer(ManagePagesGrid owner)
                : base(owner)
            {
            }

            public GridView Grid
            {
                get
                {
                    if (grid == null)
                        grid = FindRequiredControl<GridView>("GridView1");
                    return grid;
                }
            }

            public bool HasWorkflow
            {
                get
                {
                    LoadWorkflowControls();
                    return workflowFilter != null;
                }
            }

            public Repeater WorkflowFilter
            {
                get
                {
                    LoadWorkflowControls();
                    return workflowFilter;
                }
            }

            public WorkflowActionCommnads WorkflowActions
            {
                get
                {
                    LoadWorkflowControls();
                    return workflowActions;
                }
            }

            public IButtonControl ViewAllButton
            {
                get
                {
                    LoadWorkflowControls();
                    return viewAllButton;
                }
            }

            /// <summary>
            /// A template without gridActionsPanel counts as always having actions.
            /// </summary>
            public bool HasActions
            {
                get
                {
                    LoadWorkflowControls();
                    return gridActionsPanel == null || gridActionsPanel.Visible;
                }
            }

            /// <summary>
            /// Does nothing when the template has no gridActionsPanel.
            /// </summary>
            public void SetActionsVisibility(bool visible)
            {
                LoadWorkflowControls();

                if (gridActionsPanel != null)
                    gridActionsPanel.Visible = visible;
            }

            /// <summary>
            /// Shows and fills the optional "gridTitle" element; a template without it simply shows
            /// no title.
            /// </summary>
            public void SetGridTitle(string title)
            {
                HtmlGenericControl hgc = FindOptionalControl<HtmlGenericControl>("gridTitle");
                if (hgc != null)
                {
                    hgc.Visible = true;
                    hgc.InnerText = title;
                }
            }

            public void HideGridTitle()
            {
                HtmlGenericControl hgc = FindOptionalControl<HtmlGenericControl>("gridTitle");
                if (hgc != null)
                {
                    hgc.Visible = false;
                }
            }

            /// <summary>
            /// Hides every child of the container and then shows "emptyWindow". Nothing happens if
            /// that element is missing or already visible, so repeated calls do nothing.
            /// </summary>
            public void SetNoPagesView()
            {
                HtmlGenericControl noPages = FindOptionalControl<HtmlGenericControl>("emptyWindow");
                if (noPages != null && !noPages.Visible)
                {
                    foreach (Control c in Container.Controls)
                    {
                        c.Visible = false;
                    }

                    noPages.Visible = true;
                }
            }

            /// <summary>
            /// Shows every child again and hides "emptyWindow", then reapplies the workflow
            /// visibility rules, because showing every child would otherwise show the tools and
            /// actions panels as well.
            /// </summary>
            public void SetDefaultView()
            {
                HtmlGenericControl noPages = FindOptionalControl<HtmlGenericControl>("emptyWindow");
                if (noPages != null && noPages.Visible)
                {
                    foreach (Control c in Container.Controls)
                    {
                        c.Visible = true;
                    }
                    noPages.Visible = false;
                    SetDefaultVisibility(ConfigHelper.CmsHandler.AllowPageWorkflow);
                }
            }

            /// <summary>
            /// gridActionsPanel is looked up whether or not workflow is enabled; the filter
            /// repeater and actions control are required only when configuration allows page
            /// workflow.
            /// </summary>
            private void LoadWorkflowControls()
            {
                if (!workflowLoaded)
                {
                    bool workflowAllowed = ConfigHelper.CmsHandler.AllowPageWorkflow;
                    gridActionsPanel = FindOptionalControl<HtmlGenericControl>("gridActionsPanel");
                    
                    if (workflowAllowed)
                    {
                        workflowFilter = FindRequiredControl<Repeater>("workflowFilter");
                        workflowActions = FindRequiredControl<WorkflowActionCommnads>("workflowActions");
                        viewAllButton = (IButtonControl)FindControl(typeof(IButtonControl), "viewAll", false);
                    }

                    workflowLoaded = true;
                    SetDefaultVisibility(workflowAllowed);
                }
            }

            /// <summary>
            /// toolsPanel is shown only when workflow is allowed. The &amp;&amp; stops before
            /// workflowActions.CommandsCount when workflow is off, so workflowActions, which stays
            /// null then, is not read.
            /// </summary>
            private void SetDefaultVisibility(bool allowWorkflow)
            {
                HtmlGenericControl toolsPanel = FindOptionalControl<HtmlGenericControl>("toolsPanel");
                if (toolsPanel != null)
                    toolsPanel.Visible = allowWorkflow;
                SetActionsVisibility((allowWorkflow && workflowActions.CommandsCount > 0));
            }
        }

        #region DefaultListTemplate

        /// <summary>
        /// Provides a default implementation of 
        /// the <see cref="System.Web.UI.ITemplate"/> interface called by 
        /// the <see cref="ListTemplate"/> 
        /// property if no other template is provided.
        /// </summary>
        private class DefaultListTemplate : ITemplate
        {
            private ManagePagesGrid parent;

            public DefaultListTemplate(ManagePagesGrid parent)
            {
                this.parent = parent;
            }

            public void InstantiateIn(Control container)
            {
            }
        }

        #endregion
    }
}
