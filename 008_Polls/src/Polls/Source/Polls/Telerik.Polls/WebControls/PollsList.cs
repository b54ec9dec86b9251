/*
 * Shows polls from a PollManager in a paged, sortable RadGrid, with per-row View, Edit and Delete
 * commands gated by poll permissions. CreateChildControls builds a Polls_WB data source, fills it
 * through LoadPolls and binds the grid to it by ID, and OnLoad reloads the list on every load.
 * LoadPolls and the sort handler put the data source's Query list in a chosen order and then
 * rebuild OwnersSource, an array of owners in that same order. The command template indexes that
 * array by absolute row position to decide which links a row gets. Sort column and direction, the
 * filter and the owners array live in ViewState, so they survive postbacks. Row commands read the
 * poll's Guid from the grid's data keys, check permissions against its owner, and then raise View
 * or Delete to the host page, show a PollBox, or delete the poll through the manager's
 * transaction.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;
using System.ComponentModel;

using Telerik.WebControls;
using Telerik.Polls.Resources;

namespace Telerik.Polls.WebControls
{
	/// <summary>
	///  Displays a list of Polls created locally or by other users - depend on filter used 
	/// </summary>
	public class PollsList : CompositeControl
	{
        #region Private Fields
        
        /// <summary>
        /// LoadPolls replaces this data source's Query list, while sorting and deletion change that
        /// list in place; the grid finds the data source through its ID.
        /// </summary>
        private Polls_WB dataSource;
		/// <summary>
		/// Created on first use by the Manager property from ProviderName and kept for the life of
		/// this control instance.
		/// </summary>
		private PollManager manager;
        private RadGrid pollsList;
        /// <summary>
        /// Kept in a plain field, not ViewState, so it starts false on each request and is cleared
        /// again in the grid's PreRender handler.
        /// </summary>
        private bool isItemInserted;
        private CommandTemplate commandTemplate;
        #endregion


        #region Properties

        /// <summary>
        ///  Gets or sets the provider to be used by Polls manager automaticly instantiated
        /// </summary>
        [Localizable(false),
        WebSysDescription("DataProvider"),
        Bindable(true),
        Category("Data"),
        DefaultValue(""),
        Themeable(false)]
        public string ProviderName
        {
            get
            {
                // A missing ViewState entry reads as string.Empty rather than null, so PollManager
                // is never given null.
                string s = (string)this.ViewState["ProviderName"];
                return ((s == null) ? string.Empty : s);
            }
            set
            {
                this.ViewState["ProviderName"] = value; 
            }
        }

        /// <summary>
        /// Gets or sets a value of type bool which indicates whether
        /// a new item is inserted or not.
        /// </summary>
        public bool IsItemInserted
        {
            get
            {
                return this.isItemInserted;
            }
            set
            {
                this.isItemInserted = value;
            }
        }

        /// <summary>
        /// Gets or sets the filter query to be executed
        /// </summary>
		public PollsQueryFilter FilterQuery
		{
			get
			{
                // Returns null when never set, and LoadPolls passes that straight to
                // PollManager.GetPolls.
                return (PollsQueryFilter)this.ViewState["filterQuery"];
			}
			set
			{
				this.ViewState["filterQuery"] = value;
            }
        }

		/// <summary>
        /// Sort order of polls list
		/// </summary>
		private System.ComponentModel.ListSortDirection SortDirection
		{
			get
			{
				// Holds the direction the next sort click will apply, stored as "asc" or "dsc".
				// Any other value, including none, reads as Ascending, so the first click on a
				// column sorts ascending.
				if((string)ViewState["sortDirection"] == "dsc")
					return System.ComponentModel.ListSortDirection.Descending;
				else
					return System.ComponentModel.ListSortDirection.Ascending;
			}
			set
			{
				if(value == System.ComponentModel.ListSortDirection.Ascending)
					this.ViewState["sortDirection"] = "asc";
				else
					this.ViewState["sortDirection"] = "dsc";
			}
		}

        private string[] OwnersSource
		{
			get
			{
                // Parallel to dataSource.Query: entry i is the owner of the poll at position i
                // across all pages. When never filled, a one-element array is returned so callers
                // get an array instead of null.
                if (ViewState["owners"] != null)
                    return (string[])ViewState["owners"];
                else
                {
                    string[] reset = new string[] { "" };
                    return reset;
                }
			}
			set
			{
				this.ViewState["owners"] = value;
			}
        }
        #endregion

        #region Private Methods
        
        private PollsPermission GetPermission(Rights right)
		{
			// Maps Create, Edit and Delete to a permission for the same right; any other value
			// yields a permission for Rights.None.
			switch (right)
			{
				case Rights.Create:
					return new PollsPermission(Rights.Create);
				case Rights.Edit:
					return new PollsPermission(Rights.Edit);
				case Rights.Delete:
					return new PollsPermission(Rights.Delete);
				default:
					return new PollsPermission(Rights.None);
			}
		}
        #endregion

        #region Virtual overriden methods
		/// <summary>
		/// Overrides RenderBeginTag WebControl method
		/// </summary>
		/// <param name="writer"></param>
		public override void RenderBeginTag(HtmlTextWriter writer)
		{
			//No tag is rendered explicitly
		}
        
		/// <summary>
		/// Overrides RenderEndTag WebControl method
		/// </summary>
		/// <param name="writer"></param>
		public override void RenderEndTag(HtmlTextWriter writer)
		{
			//Nothing is being rendered here also
		}

		/// <summary>
		///  Overrides CreateChildControls base method
		/// </summary>
        protected override void CreateChildControls()
        {			
            // The data source must exist before LoadPolls runs, because LoadPolls fills its Query.
            // It is also added to Controls ahead of the grid that looks it up by DataSourceID.
            this.dataSource = new Polls_WB();
			this.dataSource.ID = "dataSource";   

			LoadPolls();
			Controls.Add(this.dataSource);


            //Grid 
			this.pollsList = new RadGrid();

			// GetItem reads this ID key back from DataKeyValues to find the poll behind a clicked
			// row.
			this.pollsList.MasterTableView.DataKeyNames = new string[] { "ID" };
			this.pollsList.MasterTableView.RetrieveAllDataFields = false;
			// Custom sorting lets the SortCommand handler sort the Query itself, and that handler
			// cancels the grid's own sort.
			this.pollsList.MasterTableView.AllowCustomSorting = true;

			this.pollsList.AutoGenerateColumns = false;
            this.pollsList.DataSourceID = this.dataSource.ID;

			//Sorting
			this.pollsList.AllowSorting = true;
			this.pollsList.SortCommand += new Telerik.WebControls.GridSortCommandEventHandler(this.pollsList_SortCommand);
			//Paging
			this.pollsList.MasterTableView.RetrieveAllDataFields = false;
			this.pollsList.AllowPaging = true;
			// A page holds 10 rows, and CommandTemplate combines this size with CurrentPageIndex
			// to map a row to its OwnersSource entry.
			this.pollsList.PageSize = 10;	 

			this.pollsList.GridLines = GridLines.None;
            this.pollsList.PreRender += new EventHandler(this.pollsList_PreRender);

            //CSS Classes
            this.pollsList.SkinsPath = "~/Admin/Common/Skins/Grid";
            this.pollsList.Skin = "Sitefinity";

            // The Action column comes first, and CommandTemplate builds each of its cells with
            // View, Edit and Delete links per row.
            GridTemplateColumn commandsColumn = new GridTemplateColumn();
            commandsColumn.HeaderText = "Action";
            commandsColumn.ItemStyle.CssClass = "gridActions";

            this.commandTemplate = new CommandTemplate(this);
            commandsColumn.ItemTemplate = this.commandTemplate;
            this.pollsList.Columns.Add(commandsColumn); 
            this.pollsList.ItemCommand += new GridCommandEventHandler(this.pollsList_ItemCommand);
            // This check takes no owner, so it decides the column type for the whole grid. With
            // Edit rights the title is a link that raises the Edit command; otherwise it is plain
            // text.
            if (this.GetPermission(Rights.Edit).CheckDemand())
            {
                GridButtonColumn buttonCol = new GridButtonColumn();
                buttonCol.DataTextField = "Title";
                buttonCol.UniqueName = "Title";
                buttonCol.HeaderText = "Title";
                buttonCol.CommandName = "Edit";
                buttonCol.ItemStyle.CssClass = "gridTitle";

                this.pollsList.Columns.Add(buttonCol); 
            }
            else
            {
                GridBoundColumn boundCol = new GridBoundColumn();
                boundCol.DataField = "Title";
                boundCol.UniqueName = "Title";
                boundCol.HeaderText = Messages.TitleGrid;
                boundCol.ShowSortIcon = true;
                boundCol.ItemStyle.CssClass = "gridTitle";

                this.pollsList.Columns.Add(boundCol); 
            }

            GridBoundColumn createdCol = new GridBoundColumn();
            // {0:d} shows CreationDate in the short date pattern of the current culture.
            createdCol.DataFormatString = "{0:d}";
			createdCol.DataField = "CreationDate";
            createdCol.UniqueName = "Creation Date";
            createdCol.HeaderText = "Creation Date";
			createdCol.ShowSortIcon = true;

			this.pollsList.Columns.Add(createdCol);

			GridBoundColumn voterCol = new GridBoundColumn();
			voterCol.DataField = "VoterNumber";
            voterCol.UniqueName = "Voters";
            voterCol.HeaderText = "Voters";

			this.pollsList.Columns.Add(voterCol);

            Controls.Add(this.pollsList);  
        }

        private void FillOwnersSource()
        {
            // If Query is null, the previous OwnersSource is left as it was. Otherwise the array
            // is rebuilt in the Query's current order, so it must be refilled after each load,
            // sort or delete to stay aligned with row positions.
            int i = 0;
            if (dataSource.Query != null)
            {
                this.OwnersSource = new string[dataSource.Query.Count];

                foreach (Poll poll in dataSource.Query)
                    this.OwnersSource[i++] = poll.Owner;
            }
        }

		private void pollsList_PreRender(object sender, EventArgs e)
		{
			// The row-click and grid-created client handlers are wired only on a request where
			// IsItemInserted was set; on other requests they are blanked.
			if (IsItemInserted)
			{
				this.pollsList.ClientSettings.ClientEvents.OnRowClick = "OnRowClick";
                this.pollsList.ClientSettings.ClientEvents.OnGridCreated = "OnCreated";
			}
			else
			{
				this.pollsList.ClientSettings.ClientEvents.OnRowClick = "";
                this.pollsList.ClientSettings.ClientEvents.OnGridCreated = "";
			}

			// Resetting here makes the client handlers apply to a single render only.
			IsItemInserted = false;
		}

		/// <summary>
		/// Fired when the user clicks an item in the view. 
        /// Performs the appropriate actions depending of the command executed - edit, delete, view etc.
		/// </summary>
        private void pollsList_ItemCommand(object source, GridCommandEventArgs e)
		{
			// Commands come from the links in CommandTemplate and from the Title button column.
			// e.Item.ItemIndex is the row position on the current page, which GetItem turns into a
			// poll Guid.
			switch(e.CommandName)
			{
				case "View":
					OnView(e);
					break;
				case "SelectedTitle":
					this.ShowResultsBox(e.Item.ItemIndex);
					break;
				case "Delete":
				    // Demand permissions
                    this.GetPermission(Rights.Delete).Demand(this.Manager.GetPollById(this.GetItem(e.Item.ItemIndex)).Owner);

                    // The permission demand against the poll's owner runs before the delete. The
                    // Delete event is raised after the poll has been removed from both the store
                    // and the list.
                    this.DeletePoll(e.Item.ItemIndex);
					OnDelete(EventArgs.Empty);
					break;
				case "Edit":
                    // Demand permissions
                    this.GetPermission(Rights.Edit).Demand(this.Manager.GetPollById(this.GetItem(e.Item.ItemIndex)).Owner);
					// This handler does nothing for Edit beyond the permission demand.
					break;
			}
		}

		protected void OnDelete(EventArgs e)
		{
			if(Delete != null)
				Delete(this, e);
		}

		/// <summary>
		/// Creates instances of PollBox and ResultsBox controls
		/// </summary>
		private void ShowResultsBox(int index)
		{
            // Both boxes get the Guid of the clicked row. Only the PollBox is added to Controls,
            // and the ResultsBox is reached through its ResultsBox property.
            PollBox pollBox = new PollBox();
            pollBox.PollId = this.GetItem(index);

			ResultsBox resultsBox = new ResultsBox();
            resultsBox.PollId = this.GetItem(index);

            pollBox.ResultsBox = resultsBox;

            Controls.Add(pollBox); 
        }

        /// <summary>
        /// Deletes the selected poll, passed by index
		/// </summary>
        private void DeletePoll(int index)
		{
            // The poll is fetched by ID and joined to the manager's transaction before Delete,
            // then the transaction is committed after it.
            Guid id = this.GetItem(index);
			Poll poll = this.Manager.GetPollById(id);

			this.Manager.Transaction.Join(poll);
			poll.Delete();
            this.Manager.Transaction.Commit();

			// Removing the poll from the in-memory Query and refilling the owners keeps the grid
			// list and OwnersSource aligned without reloading from the manager.
			this.dataSource.Query.Remove(poll);
            this.FillOwnersSource();
		}

		/// <summary>
		/// Sorts polls list
		/// </summary>
        private void pollsList_SortCommand(object source, GridSortCommandEventArgs e)
		{
			// Cancelling stops the grid's built-in sort; the Query is sorted here instead and then
			// rebound.
			e.Canceled = true;
            this.ViewState["sortExpression"] = e.SortExpression;
            // The direction toggles regardless of column. For example, a first click on Title
            // sorts ascending and stores "dsc", so a following click on Creation Date sorts
            // descending.
            if (this.SortDirection == System.ComponentModel.ListSortDirection.Ascending)
			{
                this.dataSource.Query.Sort(e.SortExpression, System.ComponentModel.ListSortDirection.Ascending);
				this.SortDirection = System.ComponentModel.ListSortDirection.Descending;
			}
			else
			{
                this.dataSource.Query.Sort(e.SortExpression, System.ComponentModel.ListSortDirection.Descending);
				this.SortDirection = System.ComponentModel.ListSortDirection.Ascending;
			}
            // The owners are reordered to match the new row order before Rebind builds the command
            // cells.
            FillOwnersSource();

			this.pollsList.Rebind();
		}

        protected override void OnLoad(EventArgs e)
        {
            // Polls are reloaded on every load, so each postback shows the current store contents
            // in the saved sort order.
            base.OnLoad(e);
            this.LoadPolls();
        }

        #endregion

        #region Public Methods

        public Guid GetItem(int index)
		{
            // index is a row position on the current page, not in the whole list. The ID data key
            // set in CreateChildControls holds the poll's Guid.
            return (Guid)((Hashtable)this.pollsList.MasterTableView.DataKeyValues[index])["ID"];
        }

		#region Events

		/// <summary>
		/// Event thrown on an item command
		/// </summary>		
		[Category("Action")]
		[WebSysDescription("ItemCommand")]
		public event GridCommandEventHandler ItemCommand
		{
			add
			{
				// EnsureChildControls creates the grid first, so a page can attach handlers before
				// this control has built its children. The handlers go straight onto the inner
				// grid.
				EnsureChildControls();
				this.pollsList.ItemCommand += value;
			}
			remove
			{
				EnsureChildControls();
				this.pollsList.ItemCommand -= value;
			}
		}

		/// <summary>
		/// Event being thrown on an edit command
		/// </summary>		
        [WebSysDescription("ItemCommand")]
        [Category("Action")]
        public event GridCommandEventHandler EditCommand
		{
			add
			{
				EnsureChildControls();
				this.pollsList.EditCommand += value;
			}
			remove
			{
				EnsureChildControls();
				this.pollsList.EditCommand -= value;
			}
        }

        /// <summary>
        /// Loads polls in the grid
        /// </summary>
        private void LoadPolls()
        {
            this.EnsureChildControls();

            // Each call fills a new Query list that replaces the previous one.
            this.dataSource.Query = new Polls();
            this.dataSource.Query.AddRange(this.Manager.GetPolls(FilterQuery));
            string sortExpression = (string)this.ViewState["sortExpression"];
            // With no saved expression, the default is LastModified descending. Otherwise the
            // stored direction is the one the next click will apply, so the last applied direction
            // is its opposite: a stored Descending re-sorts ascending.
            if (sortExpression == null)
                this.dataSource.Query.Sort("LastModified", System.ComponentModel.ListSortDirection.Descending);
            else if (this.SortDirection == System.ComponentModel.ListSortDirection.Ascending)
                this.dataSource.Query.Sort(sortExpression, System.ComponentModel.ListSortDirection.Descending);
            else
                this.dataSource.Query.Sort(sortExpression, System.ComponentModel.ListSortDirection.Ascending);
            this.FillOwnersSource();
        }
        #endregion

		#endregion
		#region Properties
		private PollManager Manager
		{
			get
			{
				// The manager is built on first use from ProviderName, so later changes to
				// ProviderName do not reach it.
				if(this.manager == null)
					this.manager = new PollManager(this.ProviderName);

				return this.manager;
			}
		}

		#region Events
		#region Delete
		/// <summary>
		/// "Delete" event declaration and implementation
		/// </summary>		
		public event EventHandler Delete;
		#endregion
		
		#region View
		/// <summary>
		/// "View" event declaration and implementation
		/// </summary>
		public event GridCommandEventHandler View;

		protected void OnView(GridCommandEventArgs e)
		{
			// View is raised only when a handler is attached, and the grid's command arguments are
			// passed on unchanged.
			if(View != null)
				View(this, e);
		}


		#endregion

		#endregion
		#endregion
		#region Private classes
        /// <summary>
        /// Builds the Action cell of each row from the parent's OwnersSource and grid paging state,
        /// using its own copy of the parent's permission mapping.
        /// </summary>
        private class CommandTemplate : ITemplate
        {
            private PollsList parent;

            public CommandTemplate(PollsList parent)
            {
                this.parent = parent;
            }

            private PollsPermission GetPermission(Rights right)
            {
                switch (right)
                {
                    case Rights.Create:
                        return new PollsPermission(Rights.Create);
                    case Rights.Edit:
                        return new PollsPermission(Rights.Edit);
                    case Rights.Delete:
                        return new PollsPermission(Rights.Delete);
                    default:
                        return new PollsPermission(Rights.None);
                }
            }

            #region ITemplate Members

            public void InstantiateIn(Control container)
            {
                string[] ownerSource = this.parent.OwnersSource;

                // the owners are those of all the polls: the row's place in them is its page's start and its index
                int index = this.parent.pollsList.CurrentPageIndex * this.parent.pollsList.PageSize + ((GridItem)container.NamingContainer).ItemIndex;
                // For example, on page index 1 with PageSize 10, ItemIndex 3 gives 13. An index
                // past the array, as with the one-element fallback, gets string.Empty as owner.
                string owner = index < ownerSource.Length ? ownerSource[index] : string.Empty;

                LinkButton linkView = new LinkButton();
                linkView.Text = "View";
                linkView.CommandName = "View";
				container.Controls.Add(linkView);

				// Edit and Delete are checked against this row's owner, unlike the grid-wide Edit
				// check in CreateChildControls. View is added for every row.
				if (this.GetPermission(Rights.Edit).CheckDemand(owner))
				{
					container.Controls.Add(new LiteralControl("&nbsp;&nbsp;"));
					linkView = new LinkButton();
					linkView.Text = "Edit";
					linkView.CommandName = "Edit";
					container.Controls.Add(linkView);
				}

                if (this.GetPermission(Rights.Delete).CheckDemand(owner))
				{
					container.Controls.Add(new LiteralControl("&nbsp;&nbsp;"));
					linkView = new LinkButton();
					linkView.Text = " ";
					linkView.CommandName = "Delete";
                    // Returning the confirm result from onClick cancels the postback when the user
                    // declines.
                    linkView.Attributes.Add("onClick", "return confirm('" + Messages.AreYouSureDelete + "');");
                    linkView.CssClass = "gridDelete";
                    container.Controls.Add(linkView);
                }
            }
            #endregion
        }
        #endregion
    }
}
