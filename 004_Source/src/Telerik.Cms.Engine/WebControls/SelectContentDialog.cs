/*
 * Shows a pick-list dialog of content items from one content provider, with optional search, and
 * reports which item the user chose. Show(providerName) turns the dialog on, creates a
 * ContentManager and builds the child controls. Hide turns it off and rebuilds an empty control
 * tree. The on/off flag, provider name and search filter are kept in control state, so the manager
 * can be recreated on every postback. CreateChildControls loads a template into a Container, wires
 * an ObjectDataSource and a GridView to the shared manager, and OnPreRender binds the grid and
 * shows or hides the no-results message.
 */
namespace Telerik.Cms.Engine.WebControls
{
    #region Using Directives

    using System;
    using System.IO;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    using Telerik.Web.UI;
    using Telerik.Cms.Engine.Resources;
    using Telerik.WebControls;

	#endregion
	
    public class SelectContentDialog : CompositeControl
    {
        #region Private fields

        /// <summary>
        /// True only between Show and Hide. It decides whether child controls and the manager are
        /// created, and it is the first entry saved in control state.
        /// </summary>
        private bool binding;
        private string providerName;
        /// <summary>
        /// Guid.Empty until a grid row is selected. It holds the last chosen item's ID after that.
        /// </summary>
        private Guid selectedId;
        private ITemplate dialogTemplate;
        /// <summary>
        /// One instance serves the data source (through ObjectCreating), the count in OnPreRender,
        /// the search field list and the default template's columns. It is rebuilt on each request
        /// while binding is true.
        /// </summary>
        private ContentManager manager;
        /// <summary>
        /// Null whenever the dialog is not binding. OnPreRender relies on this to skip all grid
        /// work.
        /// </summary>
        private Container container;

        /// <summary>
        /// Either empty or "fieldKey:words", as built by the Search command. It is persisted so
        /// paging and sorting postbacks keep the filter.
        /// </summary>
        private string filterExp;
        /// <summary>
        /// Innermost exception message from a failed grid bind. When set, it replaces the formatted
        /// no-results text.
        /// </summary>
        private string searchErrorMessage;

        #endregion

        /// <summary>
        /// Raised with a null sender right before the dialog hides itself. Handlers read
        /// SelectedItemID to get the choice.
        /// </summary>
        public event EventHandler<EventArgs> Changed;

        #region Control Management

        #region Properties

        public Guid SelectedItemID
        {
            get { return this.selectedId; }
        }

        /// <summary>
        /// Gets or sets the virtual path for a user control that contains a content editor dialog template. 
        /// </summary>       
        public string DialogTemplatePath
        {
            get
            {
                string value = (string)ViewState["DialogTemplatePath"];
                // A missing or empty value comes back as string.Empty, never null.
                return string.IsNullOrEmpty(value) ? string.Empty : value;
            }
            set
            {
                ViewState["DialogTemplatePath"] = value;
            }
        }

        /// <summary>
        ///  Specifies the user control for a content editor dialog. This is the template that renders the select content dialog form
        /// </summary>
        public ITemplate DialogTemplate
        {
            get { return this.dialogTemplate; }
            set { this.dialogTemplate = value; }
        }
        #endregion

        #region Stub Methods
        /// <summary>
        /// No wrapper tag is written, so only the template's own markup reaches the page.
        /// </summary>
        public override void RenderBeginTag(HtmlTextWriter writer) { }
        public override void RenderEndTag(HtmlTextWriter writer) { }
        #endregion

        #region Events Overrides

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (this.Page != null) // can be null at design time
                this.Page.RegisterRequiresControlState(this);

            // On a postback the flag is still false here, because control state is loaded after
            // Init. LoadControlState then creates the manager instead.
            if (binding)
                manager = new ContentManager(this.providerName);
        }

        protected override void LoadControlState(object savedState)
        {
            if (savedState != null)
            {
                // Entries are read in the order SaveControlState writes them: binding, provider
                // name, filter. Changing one side means changing the other.
                object[] state = (object[])savedState;
                this.binding = (bool)state[0];
                this.providerName = (string)state[1];
                this.filterExp = (string)state[2];
                if (this.binding)
                    this.manager = new ContentManager(this.providerName);
            }
        }

        protected override object SaveControlState()
        {
            // This is saved even while hidden, so after Hide the stored flag is false and the
            // provider name is null.
            return new object[] {
                this.binding,
                this.providerName,
                this.filterExp
            };
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (this.container != null)
            {
                // after the GridView is initialized we can load data
                // then check if the box should be empty or displayed with a note
                //the rule is that if there is no data at start the box should be empty

                try
                {
                    // Binding makes the ObjectDataSource call GetContent/SelectCount on
                    // this.manager, using the filter and the grid's current page and sort.
                    container.Grid.DataBind();
                }
                catch (Exception ex)
                {
                    // Walks down to the innermost exception, so the message shown is the root
                    // cause rather than a wrapper's.
                    while (ex.InnerException != null)
                    ex = ex.InnerException;
                    this.searchErrorMessage = ex.Message;
                }

                if (container.SearchResult != null)
                {
                    int count = this.manager.SelectCount();
                    // No items and no filter means the store is simply empty, and the message
                    // stays hidden. For example, count 0 with filter "Title:abc" shows the
                    // message; count 0 with no filter hides it; count 7 hides it.
                    bool emptyList = count == 0 && string.IsNullOrEmpty(this.filterExp);
                    ITextControl lb = container.SearchResult;
                    Control lbc = (Control)lb;

                    if(count == 0 && !emptyList)
                    {
                        // show the message
                        if (string.IsNullOrEmpty(this.searchErrorMessage))
                            lb.Text = string.Format(lb.Text, this.filterExp);
                        else
                            lb.Text = searchErrorMessage;

                        lbc.EnableViewState = false; //do no data bind it again and remove the filter
                        lbc.Visible = true;
                    }
                    else
                    {
                        lbc.Visible = false;
                    }
                }
            }
        }
        #endregion

        protected override void CreateChildControls()
        {
            // Clearing first means each rebuild triggered by Show or Hide starts from an empty
            // tree.
            this.Controls.Clear();

            // While hidden the control has no children, so it renders nothing at all.
            if (!this.binding)
                return;

            this.container = new Container(this);

            // instantiate the default template if there is no specified one
            if (dialogTemplate == null)
            {
                if (Page != null)
                {
                    // Requires the parent to be an HtmlContentEditor whose TypeContainer is
                    // GenericContent. Any other parent makes this cast throw.
                    GenericContent tp = (GenericContent)((HtmlContentEditor)this.Parent).TypeContainer;
                    // A path set on the content type wins. The provider's template path is used
                    // only when that one is empty.
                    string path = tp.SelectContentDialogTemplate;
                    if (string.IsNullOrEmpty(path))
                        path = this.manager.Provider.SelectContentDialogTemplate;

                    // If the mapped file does not exist, the built-in DefaultTemplate is used
                    // instead.
                    if (File.Exists(Page.MapPath(path)))
                        dialogTemplate = Page.LoadTemplate(path);
                    else
                        dialogTemplate = new DefaultTemplate(this);
                }
            }

            // Controls that are mother controls are directly stored in container instance.
            dialogTemplate.InstantiateIn(container);
            // under Mono a loaded template builds its controls when it joins the page: add the container first
            Controls.Add(container);
            // set default values in specific controls with database data 
            if (container.CanSearch) // this displayes placeholders for the fields also
            {
                // Each searchable meta field becomes an option, with its caption as text and its
                // key as value. The key later becomes the prefix of filterExp.
                ListControl search = container.SerachField;

                // The list is filled only when the template supplies no items of its own.
                if(search.Items.Count == 0)
                {
                    foreach (IMetaInfo field in this.manager.MetaKeys.Values)
                    {
                        if (field.Searchable)
                            search.Items.Add(new ListItem(field.Caption, field.Key));
                    }
                }
            
                container.SearchButton.CommandName = "Search";
                container.SearchButton.Command += new CommandEventHandler(Button_Command);
            }

            // Create the DataSource
            ObjectDataSource dataSource = new ObjectDataSource();
            dataSource.ID = "ObjectDataSource1";
            dataSource.TypeName = "Telerik.Cms.Engine.ContentManager";
            dataSource.SelectMethod = "GetContent";
            dataSource.MaximumRowsParameterName = "max";
            dataSource.StartRowIndexParameterName = "from";
            dataSource.SortParameterName = "sortExp";
            dataSource.SelectCountMethod = "SelectCount";
            dataSource.EnablePaging = true;
            // Supplies this dialog's configured manager instead of letting the data source
            // construct a new ContentManager from TypeName. Without it, the provider and filter
            // would be lost.
            dataSource.ObjectCreating += new ObjectDataSourceObjectEventHandler(dataSource_ObjectCreating);
            container.Controls.Add(dataSource);
            
            // Reapplies the persisted filter to the freshly created manager, so a postback for
            // paging or sorting shows the same filtered set.
            manager.FilterExpression = this.filterExp;

            // Init The Grid
            container.Grid.DataKeyNames = new string[] { "ID" };
            container.Grid.DataSourceID = dataSource.ID;
            container.Grid.SelectedIndexChanged += new EventHandler(grid_SelectedIndexChanged);

        
            // The back button is optional, while the cancel button is looked up as required. Both
            // send "Cancel", which hides the dialog.
            if (container.BackButton != null)
            {
                container.BackButton.CommandName = "Cancel";
                container.BackButton.Command += new CommandEventHandler(this.Button_Command);
            }

            if (this.container.CancelButton != null)
            {

                this.container.CancelButton.CommandName = "Cancel";
                this.container.CancelButton.Command += new CommandEventHandler(this.Button_Command);
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Call this to open the dialog. Because the flag and provider go into control state, later
        /// postbacks rebuild the dialog without calling Show again.
        /// </summary>
        public void Show(string providerName)
        {
            this.binding = true;
            this.providerName = providerName;
            this.manager = new ContentManager(this.providerName);
            // Mono's RecreateChildControls builds the children twice, and the dropped ones keep their places
            // in the control state: build them once
            this.ChildControlsCreated = false;
            this.EnsureChildControls();
        }

        /// <summary>
        /// Closes the dialog and rebuilds it empty, so its grid and template controls leave the
        /// page.
        /// </summary>
        public void Hide()
        {
            // the list's controls give up their control state (Mono)
            ControlHelper.ReleaseControlState(this);
            // Clearing the flag makes the rebuild below return early. It also makes the next
            // SaveControlState store false.
            this.binding = false;
            this.providerName = null;
            this.ChildControlsCreated = false;
            this.EnsureChildControls();
        }
        #endregion

        #region Event Handlers

        private void dataSource_ObjectCreating(object sender, ObjectDataSourceEventArgs e)
        {
            // Hands the data source the same manager that holds the provider and the current
            // FilterExpression.
            e.ObjectInstance = this.manager;
        }

        private void grid_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedValue comes from the "ID" data key set in CreateChildControls and is cast
            // straight to Guid.
            this.selectedId = (Guid)((GridView)sender).SelectedValue;
            if (Changed != null) //raise the changed event
                Changed(null, EventArgs.Empty);
            this.Hide();
        }
        private void grid_ItemCommand(object source, GridCommandEventArgs e)
        {
            switch (e.CommandName)
            {
                case "EditContent":                    
                    {
                        this.selectedId = (Guid)(((System.Collections.Hashtable)(e.Item.OwnerTableView.DataKeyValues[e.Item.ItemIndex]))["ID"]);
                        if (Changed != null) //raise the changed event
                            Changed(null, EventArgs.Empty);
                        this.Hide();
                    }
                    break;

            }
        }
        private void Button_Command(object sender, CommandEventArgs e)
        {
            switch (e.CommandName)
            {
                case "Cancel":                    
                    this.Hide();
                    break;

                case "Search":
                    {
                        // Starts from empty, so searching with blank words clears any earlier
                        // filter.
                        this.filterExp = string.Empty;
                        ITextControl txt = container.SearchWords;
                        ListControl ddlist = container.SerachField;

                        // Colons, semicolons and commas in the typed words become spaces, so they
                        // cannot add extra separators to the expression. For example, field
                        // "Title" with words "a:b,c" gives "Title:a b c".
                        if (ddlist != null && txt != null && txt.Text.Length > 0)
                            this.filterExp = ddlist.SelectedValue + ":" + txt.Text.Replace(':', ' ').Replace(';', ' ').Replace(',', ' ');

                        // Only the filter changes here. The grid picks it up when OnPreRender
                        // binds.
                        this.manager.FilterExpression = this.filterExp;
                    }
                    break;
            }

        }
        #endregion

        #region Template

        /// <summary>
        /// Built-in layout used when no template file is found. It creates no controls with the
        /// search IDs the container looks up, so search stays off with it.
        /// </summary>
        private class DefaultTemplate : ITemplate
        {
            #region Interesting stuff
            private SelectContentDialog parent;
            public  DefaultTemplate(SelectContentDialog parent)
            {
                this.parent = parent;
            }

            #endregion
    
            #region ITemplate Members
         
            /// <summary>
            /// The IDs "backButton", "cancelButton" and "contentList" are the ones Container finds.
            /// The grid is required, and a template without it fails in Container.Grid.
            /// </summary>
            public void InstantiateIn(Control cont)
            {
                #region Box Creation

                /// General background
                HtmlGenericControl div3 = new HtmlGenericControl("div");
                div3.Attributes.Add("class", "configEditor");
                cont.Controls.Add(div3);

                LinkButton close = new LinkButton();
                close.ID = "backButton";
                close.Text = "Close";
                close.Attributes.Add("class", "close");               
                div3.Controls.Add(close);

                /// Title of the Pop up
                HtmlGenericControl h3 = new HtmlGenericControl("h3");
                h3.Attributes.Add("class", "title");
                h3.InnerText = Telerik.Cms.Engine.Resources.Messages.SelectSharedContent;
                div3.Controls.Add(h3);

                /// Background behind the search table
                HtmlGenericControl label3 = new HtmlGenericControl("div");
                label3.Attributes.Add("class", "configTools");
                div3.Controls.Add(label3);

                /// Search Table
                HtmlGenericControl ol = new HtmlGenericControl("fieldset");
                label3.Controls.Add(ol);

                HtmlGenericControl li = new HtmlGenericControl("legent");
                li.InnerText = Telerik.Cms.Engine.Resources.Messages.Select;
                ol.Controls.Add(li);
                
                /// Grid
                GridView rg = new GridView();
                rg.ID = "contentList";
                rg.AutoGenerateColumns = false;
                rg.AllowSorting = true;
                rg.AllowPaging = true;
                rg.PageSize = 10;
                
                rg.GridLines = GridLines.None;
                
                // The select column is what raises SelectedIndexChanged, which records the choice
                // and hides the dialog.
                CommandField select = new CommandField();
                select.ShowSelectButton = true;
                rg.Columns.Add(select);
                ol.Controls.Add(rg);

                /// Create Metafield Collumns
                BoundField gc;
                // Reads the parent's manager, so it works only after Show has created it. Each
                // meta key becomes one column used as data field, sort expression and header.
                foreach (IMetaInfo m in this.parent.manager.MetaKeys.Values)
                {
                    gc = new BoundField();
                    gc.DataField = m.Key;
                    gc.SortExpression = m.Key;
                    gc.HeaderText = m.Key;
                    gc.ItemStyle.CssClass = "gridTitle";
                    rg.Columns.Add(gc);
                }

                #region Buttons

                /// General background
                LinkButton ok = new LinkButton();
                ok.CssClass = "CmsButLeft ok";
                ok.CommandName = "Submit";
                div3.Controls.Add(ok);

                /// Done Label
                HtmlGenericControl strong1 = new HtmlGenericControl("strong");
                strong1.Attributes.Add("class", "CmsButRight light");
                strong1.InnerText = Telerik.Cms.Engine.Resources.Messages.DoneMessage;
                ok.Controls.Add(strong1);

                /// Or Label
                div3.Controls.Add(new LiteralControl("<span class=\"cmsorlbl\"> " + Telerik.Cms.Engine.Resources.Messages.Or + " </span>"));

                /// Cancel Button
                LinkButton cancel = new LinkButton();
                cancel.Text = Telerik.Cms.Engine.Resources.Messages.Cancel;
                cancel.Attributes.Add("class", "cmscclcmd");
                cancel.ID = "cancelButton";
                cancel.CommandName = "Cancel";
                div3.Controls.Add(cancel);
                #endregion 
                
                #endregion
            }
            #endregion
        }

        #endregion
        
        /// <summary>
        /// Represents a container that it is passed inside the template and also used internally to store all the mother controls of the control.         
        /// </summary>
        private class Container : GenericContainer<SelectContentDialog>
        {
            /// <summary>
            /// Set on the first lookup, so the optional controls are searched for only once.
            /// </summary>
            private bool optianlLoaded;
            // The remaining controls depend on whetrher we can search and whether we have somebody to go back to
            private ListControl searchField;
            private IEditableTextControl searchWords;
            private ITextControl searchResult;
            private IButtonControl backButton;
            private IButtonControl cancelButton;
            private IButtonControl searchButton;
            private GridView grid;

            public Container(SelectContentDialog owner)
                : base(owner)
            {
            }

            public GridView Grid
            {
                // Looked up again on every access, not cached.
                get { return this.FindRequiredControl<GridView>("contentList");}
            }

            public ListControl SerachField
            {
                get
                {
                    this.LoadOptialnalControls();
                    return this.searchField;
                }
            }

            public IEditableTextControl SearchWords
            {
                get
                {
                    this.LoadOptialnalControls();
                    return this.searchWords;
                }
            }
            
            public IButtonControl SearchButton
            {
                get
                {
                    this.LoadOptialnalControls();
                    return this.searchButton;
                }
            }

            public ITextControl SearchResult
            {
                get
                {
                    this.LoadOptialnalControls();
                    return searchResult;
                }
            }
            
            public IButtonControl CancelButton
            {
                get 
                {
                    // Cached after the first successful lookup. The button is required, unlike the
                    // optional ones.
                    if (this.cancelButton == null)
                        this.cancelButton = (IButtonControl)FindRequiredControl<Control>("cancelButton");

                    return this.cancelButton; 
                }
            }

            public IButtonControl BackButton
            {
                get
                {
                    this.LoadOptialnalControls();
                    return this.backButton;
                }
            }

            public bool CanSearch
            {
                get
                {
                    this.LoadOptialnalControls();
                    return this.searchButton != null && this.searchWords != null && this.searchButton!= null;
                }
            }
            
            /// <summary>
            /// Must first run after the template has been instantiated into the container. A call
            /// before that would cache nulls for good. In CreateChildControls the first call comes
            /// through CanSearch, after InstantiateIn.
            /// </summary>
            private void LoadOptialnalControls()
            {
                if (!this.optianlLoaded)
                {
                    this.optianlLoaded = true;
                    searchField = this.FindOptionalControl<ListControl>("searchField");   
                    searchWords = (IEditableTextControl)this.FindOptionalControl<Control>("searchWords");
                    searchButton = (IButtonControl)this.FindOptionalControl<Control>("searchButton");
                    backButton = (IButtonControl)this.FindOptionalControl<Control>("backButton");
                    
                    searchResult = (ITextControl)FindOptionalControl<Control>("searchResult");
                }
            }

            
        }
    }
}
