// Stand-in for Telerik RadControls (Telerik.WebControls): the RadGrid columns. A bound column writes the
// formatted field value into its cell, a button column a LinkButton that raises the grid's ItemCommand,
// a template column instantiates its ItemTemplate; each has header text, styles and visibility.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	public abstract class GridColumn
	{
		private readonly TableItemStyle headerStyle = new TableItemStyle();
		private readonly TableItemStyle itemStyle = new TableItemStyle();
		private string uniqueName;
		private bool visible = true, showSortIcon = true;

		public string UniqueName { get { return uniqueName ?? DefaultName ?? string.Empty; } set { uniqueName = value; } }
		public string HeaderText { get; set; }
		public bool Visible { get { return visible; } set { visible = value; } }
		public bool ShowSortIcon { get { return showSortIcon; } set { showSortIcon = value; } }

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public TableItemStyle HeaderStyle { get { return headerStyle; } }

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public TableItemStyle ItemStyle { get { return itemStyle; } }

		internal virtual string DefaultName { get { return HeaderText; } }
		internal virtual string SortExpression { get { return null; } }

		/// <summary>Creates the cell's controls; runs on binding and when the rows are rebuilt on postback.</summary>
		internal virtual void InitializeCell(TableCell cell)
		{
		}

		internal virtual void BindCell(TableCell cell, object data)
		{
		}

		internal static object GetValue(object data, string field)
		{
			object value = data == null || string.IsNullOrEmpty(field) ? null : DataBinder.GetPropertyValue(data, field);
			return value is DBNull ? null : value;
		}
	}

	public class GridBoundColumn : GridColumn
	{
		public string DataField { get; set; }
		public string DataFormatString { get; set; }
		public bool ReadOnly { get; set; }

		internal override string DefaultName { get { return DataField; } }
		internal override string SortExpression { get { return DataField; } }

		internal override void BindCell(TableCell cell, object data)
		{
			object value = GetValue(data, DataField);
			cell.Text = value == null ? string.Empty : string.IsNullOrEmpty(DataFormatString) ? value.ToString() : string.Format(DataFormatString, value);
		}
	}

	public class GridButtonColumn : GridColumn
	{
		public string DataTextField { get; set; }
		public string CommandName { get; set; }

		internal override string DefaultName { get { return DataTextField; } }
		internal override string SortExpression { get { return DataTextField; } }

		internal override void InitializeCell(TableCell cell)
		{
			// The cell always gets a LinkButton here, while the library's button column can also
			// render a push or image button, chosen by its ButtonType.
			LinkButton button = new LinkButton();
			button.CommandName = CommandName;
			button.CausesValidation = false;
			cell.Controls.Add(button);
		}

		internal override void BindCell(TableCell cell, object data)
		{
			((LinkButton)cell.Controls[0]).Text = Convert.ToString(GetValue(data, DataTextField));
		}
	}

	public class GridTemplateColumn : GridColumn
	{
		[PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(GridDataItem)), Browsable(false)]
		public ITemplate ItemTemplate { get; set; }

		/// <summary>
		/// Only ItemTemplate is instantiated here; the library's template column also takes header,
		/// footer and edit templates.
		/// </summary>
		internal override void InitializeCell(TableCell cell)
		{
			if (ItemTemplate != null)
				ItemTemplate.InstantiateIn(cell);
		}
	}

	public class GridColumnCollection : Collection<GridColumn>
	{
	}
}
