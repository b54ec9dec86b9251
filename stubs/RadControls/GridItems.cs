// Stand-in for Telerik RadControls (Telerik.WebControls): RadGrid rows and event arguments. A data item is
// a table row that names its cells by column UniqueName, keeps its selection in ViewState and turns the
// commands of the controls inside it into the grid's ItemCommand.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	public enum GridItemType
	{
		Item,
		AlternatingItem
	}

	public class GridItem : TableRow, INamingContainer
	{
		private readonly RadGrid owner;
		private readonly int itemIndex;
		private readonly GridItemType itemType;

		internal GridItem(RadGrid owner, int itemIndex, GridItemType itemType)
		{
			this.owner = owner;
			this.itemIndex = itemIndex;
			this.itemType = itemType;
		}

		public GridItemType ItemType { get { return itemType; } }

		/// <summary>Index of the item on the current page (and in DataKeyValues).</summary>
		public int ItemIndex { get { return itemIndex; } }

		/// <summary>Index of the row in the rendered table, the header row being 0.</summary>
		public int RowIndex
		{
			get
			{
				Table table = Parent as Table;
				return table == null ? -1 : table.Rows.GetRowIndex(this);
			}
		}

		public bool Selected { get { return ViewState.Get("Selected", false); } set { ViewState["Selected"] = value; } }

		public GridTableView OwnerTableView { get { return owner.MasterTableView; } }
	}

	public class GridDataItem : GridItem, IDataItemContainer
	{
		private readonly Dictionary<string, TableCell> cells = new Dictionary<string, TableCell>();

		internal GridDataItem(RadGrid owner, int itemIndex, GridItemType itemType)
			: base(owner, itemIndex, itemType)
		{
		}

		/// <summary>The cell of the column with this UniqueName.</summary>
		public TableCell this[string uniqueName]
		{
			get
			{
				TableCell cell;
				return cells.TryGetValue(uniqueName, out cell) ? cell : null;
			}
		}

		internal object DataItem { get; set; }

		object IDataItemContainer.DataItem { get { return DataItem; } }
		int IDataItemContainer.DataItemIndex { get { return ItemIndex; } }
		int IDataItemContainer.DisplayIndex { get { return ItemIndex; } }

		internal void AddCell(string uniqueName, TableCell cell)
		{
			if (!cells.ContainsKey(uniqueName))
				cells[uniqueName] = cell;
		}

		protected override bool OnBubbleEvent(object source, EventArgs args)
		{
			CommandEventArgs command = args as CommandEventArgs;
			if (command == null || args is GridCommandEventArgs)
				return false;
			RaiseBubbleEvent(this, new GridCommandEventArgs(this, command));
			return true;
		}
	}

	public class GridItemCollection : ReadOnlyCollection<GridItem>
	{
		internal GridItemCollection(IList<GridItem> items)
			: base(items)
		{
		}
	}

	public class GridCommandEventArgs : CommandEventArgs
	{
		private readonly GridItem item;

		internal GridCommandEventArgs(GridItem item, CommandEventArgs command)
			: base(command)
		{
			this.item = item;
		}

		/// <summary>The row the command came from (null for sort and page commands).</summary>
		public GridItem Item { get { return item; } }

		/// <summary>Set by a handler to stop the grid's own handling of the command.</summary>
		public bool Canceled { get; set; }
	}

	public class GridSortCommandEventArgs : GridCommandEventArgs
	{
		internal GridSortCommandEventArgs(GridItem item, string sortExpression)
			: base(item, new CommandEventArgs("Sort", sortExpression))
		{
			SortExpression = sortExpression;
		}

		public string SortExpression { get; private set; }
	}

	public class GridItemEventArgs : EventArgs
	{
		private readonly GridItem item;

		internal GridItemEventArgs(GridItem item)
		{
			this.item = item;
		}

		public GridItem Item { get { return item; } }
	}
}
