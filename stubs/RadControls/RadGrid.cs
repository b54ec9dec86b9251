// Stand-in for Telerik RadControls (Telerik.WebControls): RadGrid, a data grid in plain HTML. It binds
// DataSource or DataSourceID, sorts and pages by postback, selects rows with posted check boxes or radio
// buttons, keeps its rows, data keys, page and sort in ViewState and raises ItemCommand, EditCommand,
// SortCommand and ItemDataBound. Client-side settings are kept but no script runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	public delegate void GridCommandEventHandler(object source, GridCommandEventArgs e);

	public delegate void GridSortCommandEventHandler(object source, GridSortCommandEventArgs e);

	public delegate void GridItemEventHandler(object sender, GridItemEventArgs e);

	public enum GridPagerMode
	{
		NextPrev,
		NextPrevAndNumeric
	}

	[ParseChildren(true), PersistChildren(false)]
	public class RadGrid : CompositeDataBoundControl, IPostBackEventHandler, IPostBackDataHandler
	{
		private readonly GridColumnCollection columns = new GridColumnCollection();
		private readonly List<GridDataItem> items = new List<GridDataItem>();
		private readonly GridClientSettings clientSettings = new GridClientSettings();
		private readonly GridPagerStyle pagerStyle = new GridPagerStyle();
		private GridTableView masterTableView;
		private List<GridColumn> shownColumns = new List<GridColumn>();
		private Table table;
		private TableRow headerRow, pagerRow;

		public event GridCommandEventHandler ItemCommand;
		public event GridCommandEventHandler EditCommand;
		public event GridSortCommandEventHandler SortCommand;
		public event GridItemEventHandler ItemDataBound;

		#region Properties

		public bool AutoGenerateColumns { get { return ViewState.Get("AutoGenerateColumns", true); } set { ViewState["AutoGenerateColumns"] = value; } }
		public bool AllowSorting { get { return ViewState.Get("AllowSorting", false); } set { ViewState["AllowSorting"] = value; } }
		public bool AllowPaging { get { return ViewState.Get("AllowPaging", false); } set { ViewState["AllowPaging"] = value; } }
		public bool AllowMultiRowSelection { get { return ViewState.Get("AllowMultiRowSelection", false); } set { ViewState["AllowMultiRowSelection"] = value; } }
		public int PageSize { get { return ViewState.Get("PageSize", 10); } set { ViewState["PageSize"] = Math.Max(1, value); } }
		public GridLines GridLines { get { return ViewState.Get("GridLines", GridLines.Both); } set { ViewState["GridLines"] = value; } }
		public int CellPadding { get { return ViewState.Get("CellPadding", -1); } set { ViewState["CellPadding"] = value; } }
		public string Skin { get { return ViewState.Get("Skin", "Default"); } set { ViewState["Skin"] = value; } }
		public string SkinsPath { get { return ViewState.Get("SkinsPath", string.Empty); } set { ViewState["SkinsPath"] = value; } }
		/// <summary>
		/// EnableAJAX is only stored and nothing here reads it, so sort and page links stay
		/// full-page postbacks, unlike RadGrid, where it makes the grid update through AJAX
		/// callbacks.
		/// </summary>
		public bool EnableAJAX { get { return ViewState.Get("EnableAJAX", false); } set { ViewState["EnableAJAX"] = value; } }
		/// <summary>
		/// UseEmbeddedScripts is stored but never read, since this stub registers no script, unlike
		/// RadGrid, where it chooses between the scripts embedded in its assembly and external
		/// script files.
		/// </summary>
		public bool UseEmbeddedScripts { get { return ViewState.Get("UseEmbeddedScripts", true); } set { ViewState["UseEmbeddedScripts"] = value; } }

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public GridColumnCollection Columns { get { return columns; } }

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public GridTableView MasterTableView { get { return masterTableView ?? (masterTableView = new GridTableView(this)); } }

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public GridClientSettings ClientSettings { get { return clientSettings; } }

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public GridPagerStyle PagerStyle { get { return pagerStyle; } }

		[Browsable(false)]
		public GridItemCollection SelectedItems
		{
			get
			{
				EnsureChildControls();
				return new GridItemCollection(items.Where(i => i.Selected).Cast<GridItem>().ToList());
			}
		}

		public int CurrentPageIndex { get { return ViewState.Get("PageIndex", 0); } private set { ViewState["PageIndex"] = value; } }
		private int PageCount { get { return ViewState.Get("PageCount", 1); } set { ViewState["PageCount"] = value; } }
		private string SortExpression { get { return ViewState.Get("SortExpression", string.Empty); } set { ViewState["SortExpression"] = value; } }
		private bool SortDescending { get { return ViewState.Get("SortDescending", false); } set { ViewState["SortDescending"] = value; } }
		private bool SelectColumn { get { return ViewState.Get("SelectColumn", false); } set { ViewState["SelectColumn"] = value; } }
		internal ArrayList DataKeys { get { return ViewState.Get<ArrayList>("DataKeys", null); } }
		internal StateBag ViewStateBag { get { return ViewState; } }

		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

		#endregion

		/// <summary>Binds the grid again to its data source.</summary>
		public void Rebind()
		{
			if (IsBoundUsingDataSourceID || DataSource != null)
				DataBind();
			else
				RequiresDataBinding = true;
		}

		#region Building the rows

		protected override int CreateChildControls(IEnumerable dataSource, bool dataBinding)
		{
			items.Clear();
			table = new Table();
			table.CellSpacing = 0;
			Controls.Add(table);

			List<object> rows = new List<object>();
			if (dataSource != null)
				foreach (object row in dataSource)
					rows.Add(row);
			shownColumns = GetColumns(dataBinding, rows);

			ArrayList keys = null;
			if (dataBinding)
			{
				SelectColumn = ClientSettings.Selecting.AllowRowSelect;
				if (SortExpression.Length > 0 && !MasterTableView.AllowCustomSorting)
					rows = SortRows(rows);
				int pageCount = AllowPaging ? Math.Max(1, (rows.Count + PageSize - 1) / PageSize) : 1;
				PageCount = pageCount;
				CurrentPageIndex = Math.Min(CurrentPageIndex, pageCount - 1);
				if (AllowPaging)
				{
					int start = CurrentPageIndex * PageSize;
					rows = rows.GetRange(start, Math.Min(PageSize, rows.Count - start));
				}
				keys = new ArrayList();
				ViewState["DataKeys"] = keys;
			}

			headerRow = new TableRow();
			headerRow.TableSection = TableRowSection.TableHeader;
			headerRow.EnableViewState = false;
			int cellCount = shownColumns.Count + (SelectColumn ? 1 : 0);
			for (int i = 0; i < cellCount; i++)
				headerRow.Cells.Add(new TableHeaderCell());
			table.Rows.Add(headerRow);

			for (int i = 0; i < rows.Count; i++)
			{
				GridDataItem item = new GridDataItem(this, i, i % 2 == 0 ? GridItemType.Item : GridItemType.AlternatingItem);
				if (SelectColumn)
					item.Cells.Add(new TableCell());
				foreach (GridColumn column in shownColumns)
				{
					TableCell cell = new TableCell();
					item.Cells.Add(cell);
					item.AddCell(column.UniqueName, cell);
					column.InitializeCell(cell);
				}
				table.Rows.Add(item);
				items.Add(item);
				if (dataBinding)
				{
					object data = rows[i];
					item.DataItem = data;
					keys.Add(GetKeys(data));
					for (int c = 0; c < shownColumns.Count; c++)
						shownColumns[c].BindCell(item.Cells[c + (SelectColumn ? 1 : 0)], data);
					item.DataBind();
					OnItemDataBound(new GridItemEventArgs(item));
				}
			}

			if (AllowPaging)
			{
				pagerRow = new TableRow();
				pagerRow.TableSection = TableRowSection.TableFooter;
				pagerRow.EnableViewState = false;
				TableCell cell = new TableCell();
				cell.ColumnSpan = Math.Max(1, cellCount);
				pagerRow.Cells.Add(cell);
				table.Rows.Add(pagerRow);
			}
			else
				pagerRow = null;
			return rows.Count;
		}

		private List<GridColumn> GetColumns(bool dataBinding, List<object> rows)
		{
			List<GridColumn> list = new List<GridColumn>(Columns);
			if (!AutoGenerateColumns)
				return list;
			string[] fields = ViewState.Get<string[]>("AutoFields", null);
			if (dataBinding)
			{
				fields = rows.Count == 0 ? new string[0] : TypeDescriptor.GetProperties(rows[0]).Cast<PropertyDescriptor>()
					.Where(p => p.IsBrowsable).Select(p => p.Name).ToArray();
				ViewState["AutoFields"] = fields;
			}
			foreach (string field in fields ?? new string[0])
			{
				GridBoundColumn column = new GridBoundColumn();
				column.DataField = column.UniqueName = column.HeaderText = field;
				list.Add(column);
			}
			return list;
		}

		private Hashtable GetKeys(object data)
		{
			Hashtable keys = new Hashtable();
			foreach (string name in MasterTableView.DataKeyNames ?? new string[0])
				keys[name] = DataBinder.GetPropertyValue(data, name);
			return keys;
		}

		private List<object> SortRows(List<object> rows)
		{
			string field = SortExpression;
			Func<object, object> key = row => row == null ? null : DataBinder.GetPropertyValue(row, field);
			IComparer<object> comparer = Comparer<object>.Create((a, b) =>
			{
				try
				{
					return Comparer.Default.Compare(a, b);
				}
				catch (ArgumentException)
				{
					return string.CompareOrdinal(Convert.ToString(a), Convert.ToString(b));
				}
			});
			return (SortDescending ? rows.OrderByDescending(key, comparer) : rows.OrderBy(key, comparer)).ToList();
		}

		#endregion

		#region Events

		protected virtual void OnItemDataBound(GridItemEventArgs e)
		{
			if (ItemDataBound != null)
				ItemDataBound(this, e);
		}

		protected override bool OnBubbleEvent(object source, EventArgs args)
		{
			GridCommandEventArgs e = args as GridCommandEventArgs;
			if (e == null)
				return false;
			HandleCommand(e);
			return true;
		}

		void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
		{
			int split = (eventArgument ?? string.Empty).IndexOf('$');
			if (split < 0)
				return;
			string name = eventArgument.Substring(0, split), argument = eventArgument.Substring(split + 1);
			if (name == "Sort")
				HandleCommand(new GridSortCommandEventArgs(null, argument));
			else
				HandleCommand(new GridCommandEventArgs(null, new CommandEventArgs(name, argument)));
		}

		private void HandleCommand(GridCommandEventArgs e)
		{
			if (ItemCommand != null)
				ItemCommand(this, e);
			if (e.Canceled)
				return;
			switch (e.CommandName)
			{
				case "Edit":
					if (EditCommand != null)
						EditCommand(this, e);
					break;
				case "Select":
					if (e.Item != null)
						e.Item.Selected = true;
					break;
				case "Sort":
					GridSortCommandEventArgs sort = e as GridSortCommandEventArgs ?? new GridSortCommandEventArgs(e.Item, Convert.ToString(e.CommandArgument));
					if (SortCommand != null)
						SortCommand(this, sort);
					if (sort.Canceled || !AllowSorting)
						break;
					SortDescending = SortExpression == sort.SortExpression && !SortDescending;
					SortExpression = sort.SortExpression;
					Rebind();
					break;
				case "Page":
					string page = Convert.ToString(e.CommandArgument);
					int index;
					if (!int.TryParse(page, out index))
						index = CurrentPageIndex + (page == "Next" ? 1 : page == "Prev" ? -1 : 0);
					CurrentPageIndex = Math.Max(0, Math.Min(index, PageCount - 1));
					Rebind();
					break;
			}
		}

		bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			EnsureChildControls();
			if (!SelectColumn)
				return false;
			string[] selected = postCollection.GetValues(UniqueID + "$sel") ?? new string[0];
			foreach (GridDataItem item in items)
				item.Selected = Array.IndexOf(selected, item.ItemIndex.ToString()) >= 0;
			return false;
		}

		void IPostBackDataHandler.RaisePostDataChangedEvent()
		{
		}

		#endregion

		#region Rendering

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			RadHelper.RegisterSkin(this, SkinsPath, Skin);
			EnsureChildControls();
			if (table == null)
				return;
			table.GridLines = MasterTableView.GridLinesSet ? MasterTableView.GridLines : GridLines;
			table.CellPadding = CellPadding;
			table.CssClass = "MasterTable_" + Skin;
			int offset = SelectColumn ? 1 : 0;
			if (SelectColumn && Page != null)
				Page.RegisterRequiresPostBack(this);

			headerRow.CssClass = "GridHeader_" + Skin;
			for (int c = 0; c < shownColumns.Count; c++)
			{
				GridColumn column = shownColumns[c];
				TableCell cell = headerRow.Cells[c + offset];
				cell.Controls.Clear();
				cell.Controls.Add(new LiteralControl(HeaderHtml(column)));
				cell.MergeStyle(column.HeaderStyle);
				cell.Visible = column.Visible;
			}
			foreach (GridDataItem item in items)
			{
				item.CssClass = (item.ItemType == GridItemType.Item ? "GridRow_" : "GridAltRow_") + Skin + (item.Selected ? " SelectedRow_" + Skin : string.Empty);
				if (SelectColumn)
				{
					TableCell cell = item.Cells[0];
					cell.Controls.Clear();
					cell.Controls.Add(new LiteralControl(string.Format("<input type=\"{0}\" name=\"{1}$sel\" value=\"{2}\"{3} />",
						AllowMultiRowSelection ? "checkbox" : "radio", UniqueID, item.ItemIndex, item.Selected ? " checked=\"checked\"" : string.Empty)));
				}
				for (int c = 0; c < shownColumns.Count; c++)
				{
					TableCell cell = item.Cells[c + offset];
					cell.MergeStyle(shownColumns[c].ItemStyle);
					cell.Visible = shownColumns[c].Visible;
				}
			}
			if (pagerRow != null)
			{
				pagerRow.CssClass = "GridPager_" + Skin;
				pagerRow.MergeStyle(PagerStyle);
				pagerRow.Visible = PageCount > 1;
				pagerRow.Cells[0].Controls.Clear();
				pagerRow.Cells[0].Controls.Add(new LiteralControl(PagerHtml()));
			}
		}

		private string HeaderHtml(GridColumn column)
		{
			string text = RadHelper.Encode(column.HeaderText);
			string expression = column.SortExpression;
			if (!AllowSorting || string.IsNullOrEmpty(expression))
				return text;
			string icon = column.ShowSortIcon && expression == SortExpression ? (SortDescending ? " &#9660;" : " &#9650;") : string.Empty;
			return string.Format("<a href=\"{0}\">{1}</a>{2}", RadHelper.Encode(RadHelper.PostBackHref(this, "Sort$" + expression)), text, icon);
		}

		private string PagerHtml()
		{
			StringBuilder html = new StringBuilder();
			int current = CurrentPageIndex, count = PageCount;
			Action<string, string, bool> link = (argument, text, enabled) => html.Append(enabled
				? string.Format("<a href=\"{0}\">{1}</a> ", RadHelper.Encode(RadHelper.PostBackHref(this, "Page$" + argument)), text)
				: string.Format("<span>{0}</span> ", text));
			link("Prev", "&lt;", current > 0);
			if (PagerStyle.Mode == GridPagerMode.NextPrevAndNumeric)
				for (int i = 0; i < count; i++)
					link(i.ToString(), (i + 1).ToString(), i != current);
			link("Next", "&gt;", current < count - 1);
			return html.ToString();
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			string css = CssClass;
			CssClass = ("RadGrid RadGrid_" + Skin + " " + css).Trim();
			base.AddAttributesToRender(writer);
			CssClass = css;
		}

		#endregion
	}

	/// <summary>The grid's table of rows: data keys and table settings.</summary>
	public class GridTableView
	{
		private readonly RadGrid owner;

		internal GridTableView(RadGrid owner)
		{
			this.owner = owner;
		}

		private StateBag State { get { return owner.ViewStateBag; } }

		public string[] DataKeyNames { get { return State.Get<string[]>("mtv.DataKeyNames", null); } set { State["mtv.DataKeyNames"] = value; } }
		public GridDataKeyArray DataKeyValues { get { return new GridDataKeyArray(owner.DataKeys); } }
		public bool RetrieveAllDataFields { get { return State.Get("mtv.RetrieveAllDataFields", true); } set { State["mtv.RetrieveAllDataFields"] = value; } }
		public bool AllowCustomSorting { get { return State.Get("mtv.AllowCustomSorting", false); } set { State["mtv.AllowCustomSorting"] = value; } }
		public GridLines GridLines { get { return State.Get("mtv.GridLines", owner.GridLines); } set { State["mtv.GridLines"] = value; } }
		internal bool GridLinesSet { get { return State["mtv.GridLines"] != null; } }
	}

	/// <summary>The data key values of the rows on the page, one Hashtable (key name to value) per row.</summary>
	public class GridDataKeyArray
	{
		private readonly ArrayList keys;

		internal GridDataKeyArray(ArrayList keys)
		{
			this.keys = keys ?? new ArrayList();
		}

		public Hashtable this[int index] { get { return (Hashtable)keys[index]; } }
	}

	public class GridPagerStyle : TableItemStyle
	{
		public GridPagerMode Mode { get; set; }
	}

	public class GridClientSettings
	{
		private readonly GridResizing resizing = new GridResizing();
		private readonly GridSelecting selecting = new GridSelecting();
		private readonly GridClientEvents clientEvents = new GridClientEvents();

		public bool AllowColumnsReorder { get; set; }
		public bool ApplyStylesOnClient { get; set; }
		public GridResizing Resizing { get { return resizing; } }
		public GridSelecting Selecting { get { return selecting; } }
		public GridClientEvents ClientEvents { get { return clientEvents; } }
	}

	public class GridResizing
	{
		public bool AllowColumnResize { get; set; }
		public bool AllowRowResize { get; set; }
	}

	public class GridSelecting
	{
		/// <summary>Renders a check box (or radio button) per row; the posted ones become the selected items.</summary>
		public bool AllowRowSelect { get; set; }
		public bool EnableDragToSelectRows { get; set; }
	}

	/// <summary>Names of client functions; kept for the page, not called by the stand-in.</summary>
	public class GridClientEvents
	{
		public string OnRowContextMenu { get; set; }
		public string OnRowCreated { get; set; }
		public string OnRowClick { get; set; }
		public string OnGridCreated { get; set; }
	}
}
