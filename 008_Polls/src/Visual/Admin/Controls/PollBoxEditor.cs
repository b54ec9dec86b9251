/*
 * Lets a user pick one poll in a modal dialog and returns that poll's Guid. When the child
 * controls are built, all polls from the manager are loaded into a data source control. If there
 * are none, only a message is shown; otherwise a paged, sortable, row-selectable grid is bound to
 * that source. Setting Value stores a Guid, and rows that match it are marked selected as they
 * bind. Reading Value returns the ID of the first selected row, or Guid.Empty.
 */
using System;
using System.Collections.Generic;
using Telerik.Polls.Resources;
using System.Drawing.Design;
using Telerik.WebControls;
using System.Web.UI.HtmlControls;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Polls.WebControls
{
    public class PollBoxEditor : Telerik.Web.UI.WebUITypeEditor<Guid>
    {
        #region Private Fields

        /// <summary>
        /// Created on first use by the Manager property.
        /// </summary>
        private PollManager manager;
        private Polls_WB dataSource;
        private RadGrid radGrid;
        /// <summary>
        /// The Guid given through Value; each bound row's ID is compared against it so the current
        /// poll appears preselected.
        /// </summary>
        private Guid selectValue;
        /// <summary>
        /// Set in CreateChildControls; it guards GetSelectedItem because radGrid is never created
        /// when there are no polls.
        /// </summary>
        private bool hasPolls;

        #endregion

        #region Private properties

        private PollManager Manager
        {
            get
            {
                if (manager == null)
                    manager = new PollManager();
                return manager;
            }
        }

        /// <summary>
        /// Kept in view state as "asc" or "dsc" so it survives postbacks; a missing or other value,
        /// as on the first request, reads as Ascending.
        /// </summary>
        private ListSortDirection SortDirection
        {
            get
            {
                if ((string)ViewState["sortDirection"] == "dsc")
                    return ListSortDirection.Descending;
                else
                    return ListSortDirection.Ascending;
            }
            set
            {
                if (value == ListSortDirection.Ascending)
                    ViewState["sortDirection"] = "asc";
                else
                    ViewState["sortDirection"] = "dsc";
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the editing style of the editor.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle()
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override string Title
        {
            get { return Messages.SelectPoll; }
        }

        public Guid GetSelectedItem()
        {
            // Only the first selected row counts; its ItemIndex is the index into the master table
            // view's DataKeyValues.
            if (hasPolls && radGrid.SelectedItems.Count > 0)
            {
                int index = radGrid.SelectedItems[0].ItemIndex;
                return (Guid)((System.Collections.Hashtable)(radGrid.MasterTableView.DataKeyValues[index]))["ID"];
            }
            else
                return Guid.Empty;
        }

        #endregion

        #region Protected Methods

        protected override void CreateChildControls()
        {
            // Removes existing children so a rebuild does not add a second data source or grid
            // with the same IDs.
            Controls.Clear();
            dataSource = new Polls_WB();
            dataSource.ID = "pollsDataSource1";
            dataSource.Query = new Telerik.Polls.Polls();
            // The poll list is fetched with a default filter each time the children are built.
            dataSource.Query.AddRange(Manager.GetPolls(new PollsQueryFilter()));
            this.Controls.Add(dataSource);

            if (dataSource.Query.Count == 0)
            {
                HtmlGenericControl noPolls = new HtmlGenericControl();
                noPolls.InnerHtml = Messages.NoPollsCreated;
                Controls.Add(noPolls);
                hasPolls = false;
            }
            else
            {
                HtmlGenericControl selPoll = new HtmlGenericControl();
                selPoll.InnerHtml = Messages.ClickPollToSelect;
                Controls.Add(selPoll);
                radGrid = new RadGrid();
                radGrid.ID = "pollsRadGrid1";
                // The grid finds its rows through the data source control's ID, which is why
                // dataSource is added to Controls before the grid.
                radGrid.DataSourceID = dataSource.ID;
                // Declaring ID as the data key makes each DataKeyValues entry carry the poll ID
                // read in GetSelectedItem and radGrid_ItemDataBound.
                radGrid.MasterTableView.DataKeyNames = new string[1] { "ID" };
                radGrid.MasterTableView.RetrieveAllDataFields = false;
                // With custom sorting the grid does not reorder rows itself; radGrid_SortCommand
                // sorts the query list instead.
                radGrid.MasterTableView.AllowCustomSorting = true;
                radGrid.AutoGenerateColumns = false;
                radGrid.AllowSorting = true;
                radGrid.SortCommand += new GridSortCommandEventHandler(radGrid_SortCommand);
                radGrid.ItemDataBound += new GridItemEventHandler(radGrid_ItemDataBound);
                radGrid.MasterTableView.RetrieveAllDataFields = false;
                radGrid.AllowPaging = true;
                radGrid.PageSize = 10;
                radGrid.GridLines = GridLines.None;
                radGrid.SkinsPath = "~/Admin/Common/Skins/Grid";
                radGrid.Skin = "Sitefinity";    
                radGrid.ClientSettings.Selecting.AllowRowSelect = true;

                GridBoundColumn boundColumn = new GridBoundColumn();
                boundColumn.DataField = "Title";
                boundColumn.UniqueName = "Title";
                boundColumn.HeaderText = "Title";
                boundColumn.ItemStyle.CssClass = "gridTitle";
                radGrid.Columns.Add(boundColumn);

                boundColumn = new GridBoundColumn();
                // "{0:d}" shows the creation date as a short date in the current culture.
                boundColumn.DataFormatString = "{0:d}";
                boundColumn.DataField = "CreationDate";
                boundColumn.UniqueName = "Creation Date";
                boundColumn.HeaderText = "Creation Date";
                boundColumn.ShowSortIcon = true;
                radGrid.Columns.Add(boundColumn);

                boundColumn = new GridBoundColumn();
                boundColumn.DataField = "VoterNumber";
                boundColumn.UniqueName = "Voters";
                boundColumn.HeaderText = "Voters";
                radGrid.Columns.Add(boundColumn);

                Controls.Add(radGrid);
                hasPolls = true;
            }
        }

        private void radGrid_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                GridDataItem item = e.Item as GridDataItem;
                // A data row is selected when its key equals the Guid given through Value, so
                // reopening the editor highlights the previously chosen poll.
                if ((Guid)((System.Collections.Hashtable)(item.OwnerTableView.DataKeyValues[item.ItemIndex]))["ID"] == selectValue)
                {
                    item.Selected = true;
                }
            }
        }

        private void radGrid_SortCommand(object source, GridSortCommandEventArgs e)
        {
            // Sorts in the stored direction, then stores the opposite for the next click; for
            // example, the first click on Title sorts ascending and stores "dsc", so the second
            // click sorts descending. A single direction is shared by all columns.
            if (this.SortDirection == ListSortDirection.Ascending)
            {
                dataSource.Query.Sort(e.SortExpression, ListSortDirection.Ascending);
                SortDirection = ListSortDirection.Descending;
            }
            else
            {
                dataSource.Query.Sort(e.SortExpression, ListSortDirection.Descending);
                SortDirection = ListSortDirection.Ascending;
            }
        }

        #endregion

        #region Properties

        public override Guid Value
        {
            get
            {
                // Builds the grid before reading it; without this, GetSelectedItem would find no
                // grid on a fresh instance.
                EnsureChildControls();
                return GetSelectedItem();
            }
            set
            {
                EnsureChildControls();
                selectValue = value;
            }
        }

        #endregion
    }
}
