/*
 * Shows the version history of one page or template in a grid, lets the user preview a version,
 * and rolls the item back to a chosen version. The item arrives as the first entry of the
 * control's own data source, is cached in sourcePage, and is handed to an inner
 * PageHistoryDataSource through its ObjectCreating event; the grid, built from a loaded or default
 * template, binds to that inner source. A rollback can start from a grid row command or from a
 * client postback that carries the version in a hidden field. Both routes end in Rollback, which
 * asks for the control to be data bound again.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using System.Web.Caching;
using System.Xml.Serialization;
using Telerik.Cms.Resources;
using Telerik.Cms.Web.UI.Utility;
using Telerik.Sitefinity.Data.ContentLinks;
using Telerik.Sitefinity.Web.UI;
using Telerik.WebControls;
using System.Web;
using Norrinex.ORMapper.Base;
using Telerik.Sitefinity.Configuration;
using RadWindow = Telerik.WebControls.RadWindow;
using RadWindowManager = Telerik.WebControls.RadWindowManager;



namespace Telerik.Cms.Web.UI
{
    [ToolboxData("<{0}:PageHistory runat=server></{0}:PageHistory>")]
    public partial class PageHistory : CompositeDataBoundControl, IPostBackEventHandler
    {
        /// <summary>
        /// Created on first use of Manager and reused for the rest of the control's life.
        /// </summary>
        private CmsManager _manager;
        private Guid pageId;
        
        public CmsManager Manager
        {
            get
            {
                if( this._manager == null )
                    this._manager = new CmsManager();
                return this._manager;
            }
        }

        /// <summary>
        /// Kept in view state; an empty or unset value means the configured page history template
        /// is used instead.
        /// </summary>
        public string ListTemplatePath
        {
            get
            {           
                string s=(string)this.ViewState["ListTemplatePath"];
                return s == null ? String.Empty : s;
            }
            set
            {				
                this.ViewState["ListTemplatePath"] = value;
            }
        }
        
        private ITemplate listTemplate;

        /// <summary>
        /// Gets or sets the ListTemplate
        /// </summary>
        [ 
        DefaultValue( null ),
        Browsable( false ),
        PersistenceMode( PersistenceMode.InnerProperty ),
        TemplateContainer( typeof( ManagePagesGrid ) )
        ]
        public ITemplate ListTemplate
        {
            get { return this.listTemplate; }
            set { this.listTemplate = value; }
        }

        private ListContainer listCnt;
        private PageHistoryDataSource dataSource;
        private PageBase sourcePage;
      
        /// <summary>
        /// Do not remove! Required to avoid visible markup for main container
        /// </summary>
        public override void RenderBeginTag(HtmlTextWriter writer)
        { 
        }
      
        /// <summary>
        /// Do not remove! Required to avoid visible markup for main container
        /// </summary>
        public override void RenderEndTag(HtmlTextWriter writer)
        { 
        }
        
        /// <summary>
        /// Registering is needed, or SaveControlState and LoadControlState are never called and
        /// pageId is lost across postbacks.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if( this.Page != null )
                this.Page.RegisterRequiresControlState( this );
        }

        /// <summary>
        /// -2 means the actions column has not been searched for yet; -1 means it was searched and
        /// not found; any other value is the cell index holding the preview link.
        /// </summary>
        private int actionsColIndex = -2;

        protected override object SaveControlState()
        {
            return new object[] { this.pageId };
        }
        
        protected override void LoadControlState(object savedState)
        {
            object[] ss=(object[])savedState;
            this.pageId=(Guid)ss[0];
        }

        /// <summary>
        /// Returns 1 when the bound data yields at least one item and 0 otherwise; only the first
        /// item is used, as the page whose history is shown.
        /// </summary>
        protected override int CreateChildControls(IEnumerable dataSource, bool dataBinding)
        {
            int count = 0;

            if (dataSource != null)
            {
                IEnumerator sEnum = dataSource.GetEnumerator();
                if (sEnum.MoveNext())
                {
                    count = 1;
                    this.sourcePage = (PageBase)sEnum.Current;
                }
            }

            // The handler wired here makes the inner source ask this control for the page, so the
            // history query always targets sourcePage.
            this.dataSource = new PageHistoryDataSource();
			this.dataSource.ID = "DataSource1";
			this.dataSource.ObjectCreating += this.dataSource_ObjectCreating;
			this.Controls.Add(this.dataSource);
			
            // Added before the template is instantiated, so a loaded template joins the page and
            // builds its controls.
            this.listCnt = new ListContainer(this);
            // under Mono a loaded template is a user control that makes its controls when it joins the page
            this.Controls.Add(listCnt);
            // Create grid                  
			if (this.listTemplate == null)
			{
				if((Page!=null))
				{
				    string currentListTemplate=this.ListTemplatePath;
                    if (String.IsNullOrEmpty(currentListTemplate))
                        currentListTemplate = Telerik.Sitefinity.Configuration.ConfigHelper.Handler.PageHistoryTemplate;
                    // A configured path is used only if the file exists on disk; otherwise the
                    // built-in grid layout is used.
                    if (!String.IsNullOrEmpty(currentListTemplate) && System.IO.File.Exists(Page.MapPath(currentListTemplate)))
                        this.listTemplate = Page.LoadTemplate(currentListTemplate);
                    else
                        this.listTemplate = new DefaultListTemplate();
                }
			}
			// Any template must create a GridView with ID GridView1, because Grid is read right
			// after this call.
			this.listTemplate.InstantiateIn(this.listCnt);
	        GridView grid = this.listCnt.Grid;
	        // Row keys come from the ID field, which the default layout binds in a hidden column.
	        grid.DataKeyNames = new String[] { "ID" };
            grid.DataSourceID = this.dataSource.ID;
			grid.RowDataBound += new GridViewRowEventHandler(this.grid_RowDataBound);
			grid.RowCommand += new GridViewCommandEventHandler(this.grid_RowCommand);
			
			
			           

            // When no page was bound there is nothing to query, so the grid is not bound.
            if (dataBinding && this.sourcePage != null)
            {
                grid.DataBind();
            }

            // The window manager hosts the 800 by 600 preview window that the client script opens
            // for a version.
            winManager = new RadWindowManager();
            this.winManager.SkinsPath = "~/Admin/Common/Skins/Window";
            this.winManager.Skin = "Sitefinity";
            this.winManager.ID = "winManager";
            this.winManager.VisibleOnPageLoad = false;
            this.Controls.Add(winManager);

            this.preview = new RadWindow();
            this.preview.ID = "preview";
            this.preview.SkinsPath = "~/Admin/Common/Skins/Window";
            this.preview.Skin = "Sitefinity";
            this.preview.InitialBehavior |= RadWindowBehaviorFlags.Close;
            this.preview.Width = 800;
            this.preview.Height = 600;

            this.preview.Title = "Preview";
            winManager.Windows.Add(this.preview);

            // Client script writes the chosen version number here before posting back with the
            // Rollback argument.
            this.versionHolder = new HiddenField();
            Controls.Add(this.versionHolder);
            return count;
        }

        private void grid_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "Rollback")
            {
                // The argument is the version number that grid_RowDataBound stored on the rollback
                // button.
                int versionId = Int32.Parse((string)e.CommandArgument);

                Rollback(versionId);
            }
        }
        private void grid_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                StagedPage p = (StagedPage)e.Row.DataItem;

                HyperLink prevLink=null;
                // The cell search runs only for the first data row; later rows reuse the index
                // found there.
                if (actionsColIndex == -2)
                {
                    actionsColIndex = -1;
                    for (int i = 0; i < e.Row.Cells.Count; i++)
                    {
                        Control ctrl = e.Row.Cells[i].FindControl("PreviewLink");
                      
                        if(ctrl!=null)
                        {
                            actionsColIndex = i;
                            prevLink=(HyperLink)ctrl;
                            break;
                        }
                    }
                }

                // prevLink is already set for the first row; later rows look the link up in the
                // cached cell.
                if(actionsColIndex > -1) 
                {
                    if(prevLink==null)
                        prevLink = (HyperLink)e.Row.Cells[actionsColIndex].FindControl("PreviewLink");
				
				    string url = string.Empty;
				    // Pages preview by their default URL and templates by their HTML-encoded name
				    // plus ".template"; any other parent leaves the URL empty.
				    if (p.Parent is CmsPage)
				        url = ((CmsPage)p.Parent).DefaultUrl.Url;
				    else if(p.Parent is PageTemplate)
					    url = HttpUtility.HtmlEncode(((PageTemplate)p.Parent).Name) + ".template";

				    // The URL is escaped because it is placed inside a single-quoted script string
				    // in the link's href.
				    prevLink.NavigateUrl = String.Format("javascript:pageHistory.PreviewVersion('{0}','{1}')", EscapeScriptString(url), p.Version.ToString());

				    // Rollback button
				    IButtonControl rbBtn = e.Row.Cells[actionsColIndex].FindControl("RollbackButton") as IButtonControl;
				    if (rbBtn != null)
				    {
				        bool visible = true;
				        if (p.Parent is CmsPage)
				        {
				            // For pages, the button shows only if the user holds the Delete right;
				            // templates skip this check.
				            PagePermission perm = new PagePermission(p.Parent, PageRights.Delete);
				            visible = perm.CheckDemand();
				        }
				        // The version equal to the history count is treated as the current one and
				        // gets no button; with 5 versions, rows 1 to 4 show it and row 5 does not.
				        if (!visible || p.Version == p.Parent.History.Count)
				            ((Control)rbBtn).Visible = false;
				        else
				        {
				            rbBtn.CommandArgument = p.Version.ToString();
				            rbBtn.CommandName = "Rollback";
				            ((IAttributeAccessor)rbBtn).SetAttribute("onclick", "return confirm('" + Resources.Messages.AreYouSureRollback + "')");
				        }
				    }
				}
            }
        }


        /// <summary>
        /// Returns null or empty input unchanged.
        /// </summary>
        private static string EscapeScriptString(string value)
        {
            if (String.IsNullOrEmpty(value))
                return value;
            // Backslashes are doubled first, so the backslashes added by the later replacements
            // are not doubled again; "%" becomes "%25" so a literal percent sign survives URL
            // decoding of the javascript: href.
            return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\"", "\\\"")
                .Replace("\r", "\\r").Replace("\n", "\\n").Replace("%", "%25");
        }

        RadWindowManager winManager;
        RadWindow preview;
		HiddenField versionHolder;

		private void dataSource_ObjectCreating(object sender, ObjectDataSourceEventArgs e)
		{
		    e.ObjectInstance = this.GetSourcePage();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender (e);

			if (this.versionHolder != null)
			{
				// A trailing slash is added when missing, so "/cms" becomes "/cms/" and "/" stays
				// as it is.
				String appUrl = this.Page.Request.ApplicationPath;
				if (!appUrl.EndsWith("/"))
					appUrl += "/";

                // The postback reference built here carries the argument "Rollback", which
                // RaisePostBackEvent checks for.
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "create",
					"PageHistory.Create(\"" + appUrl + "\",\"cmspagemode\",\"pageversion\",\"" + this.versionHolder.ClientID + "\",\"" + Page.ClientScript.GetPostBackEventReference(this, "Rollback") + "\");",
					true);

                this.Page.ClientScript.RegisterClientScriptResource(this.GetType(), "Telerik.Cms.Resources.pagehistory.js");
            }
        }

		/// <summary>
		/// Demand throws when the Delete right is missing, so the version is never touched without
		/// that right.
		/// </summary>
		private void Rollback(int version)
		{
			PageBase p = this.GetSourcePage();

			// Test demands (throws SecurityException if not)
			PagePermission perm = new PagePermission(p, PageRights.Delete);
			perm.Demand();

			StagedPage sp = p.GetVersion(version);

			// Start Transaction
			Transaction trans = new Transaction();
			// The staged version joins the transaction before it is rolled back, so the change is
			// saved only on Commit.
			trans.Join(sp);
			sp.Rollback();
			trans.Commit();
            
            // the grid made before gives up its control state, as the history makes its grid again (Mono)
            ControlHelper.ReleaseControlState(this);
            // Marks the control for binding again, so the grid is rebuilt and shows the history
            // after the rollback.
            this.RequiresDataBinding = true;
		}

		/// <summary>
		/// Reads the first item of the bound data only while sourcePage is still null; after that
		/// the cached page is returned, or null when no data exists.
		/// </summary>
		private PageBase GetSourcePage()
		{
			if (this.sourcePage == null)
			{
                IEnumerable dataSource = null;
                if (this.IsBoundUsingDataSourceID)
                {
                    DataSourceView view = base.GetData();
                    if (view != null)
                    {
                        // The callback stores the selected rows in the local variable that the
                        // code below reads.
                        view.Select(DataSourceSelectArguments.Empty, delegate(IEnumerable data)
                        {
                            dataSource = data;
                        });
                    }
                }
                else
                    dataSource = (IEnumerable)base.DataSource;

                if (dataSource != null)
                {
                    IEnumerator sEnum = dataSource.GetEnumerator();
                    if (sEnum.MoveNext())
                    {
                        this.sourcePage = (PageBase)sEnum.Current;
                    }
                }
			}

            return this.sourcePage;
		}

        #region IPostBackEventHandler Members

        /// <summary>
        /// Handles the client-side rollback path; the postback is ignored when the hidden field is
        /// empty.
        /// </summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            if (eventArgument.Equals("Rollback") && !String.IsNullOrEmpty(versionHolder.Value))
            {
                // Throws FormatException if the hidden field holds text that is not a whole
                // number.
                int versionId = int.Parse(versionHolder.Value);
                Rollback(versionId);
            }
        }

        #endregion

        #region nested class ListContainer
        /// <summary>
        /// Holds the instantiated list template and gives typed access to its grid.
        /// </summary>
        public class ListContainer : GenericContainer<PageHistory>
        {
            private GridView grid;
            /// <summary>
            /// Creates an instance of the PageHistory.ListContainer class
            /// </summary>
            public ListContainer(PageHistory owner)
                : base(owner)
            {
            }

            public GridView Grid
            {
                get
                {
                    // The lookup runs once and the grid is cached for later calls.
                    if (this.grid == null)
                        grid = this.FindRequiredControl<GridView>("GridView1");
                    return this.grid;
                }
            }

        }
        #endregion

        #region nested class DefaultListTemplate
        /// <summary>
        /// Builds the fallback grid: a hidden ID column, a Version column and an Actions column.
        /// </summary>
        internal class DefaultListTemplate : ITemplate
        {
            public void InstantiateIn(Control container)
            {
                GridView grid = new GridView();
                grid.ID = "GridView1";
                grid.AutoGenerateColumns = false;
                BoundField fld = new BoundField();
                fld.DataField = "ID";
                fld.Visible = false;
                grid.Columns.Add(fld);
                fld = new BoundField();
                fld.DataField = "Version";
                fld.HeaderText = "Version";
                grid.Columns.Add(fld);

                TemplateField actions = new TemplateField();
                actions.HeaderText="Actions";

                // The actions cell holds a preview link and a rollback button for each row.
                actions.ItemTemplate = new GridActionColumnTemplate();

                grid.Columns.Add(actions);
                container.Controls.Add(grid);
            }
        }
        #endregion

        #region nested class GridActionColumnTemplate
        internal partial class GridActionColumnTemplate : ITemplate
        {
            public GridActionColumnTemplate() { }

            public void InstantiateIn(Control container)
            {
                HyperLink previewLink = new HyperLink();
                previewLink.Text = "Preview";
                previewLink.DataBinding +=new EventHandler(link_DataBinding);
                previewLink.CssClass = "Preview";
                container.Controls.Add(previewLink);

                HtmlGenericControl sep = new HtmlGenericControl("span");
                sep.InnerHtml = "&nbsp;";
                container.Controls.Add(sep);

                LinkButton lb = new LinkButton();
                lb.Text = "Rollback";
                lb.CommandName = "Rollback";
                lb.CssClass="Rollback";
                lb.DataBinding +=new EventHandler(linkBtn_DataBinding);
                container.Controls.Add(lb);
                // The confirm dialog cancels the postback when the user declines.
                lb.Attributes.Add("onclick", "return confirm('" + Resources.Messages.AreYouSure + "')");
            }
        }
        #endregion
    }
}
