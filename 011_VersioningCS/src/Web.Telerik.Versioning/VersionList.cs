/*
 * Server control that lists the stored versions of one item in a paged GridView and can roll the
 * item back to a chosen version. CreateChildControls builds the grid from ListTemplate or a
 * default layout. It adds an ObjectDataSource that calls GetItems, SelectCount and RollbackItem on
 * the control's own VersionManager, and routes grid events to the public Command, BeforeRollback
 * and AfterRollback events. ProviderName and ItemId survive postbacks in control state, and
 * setting either makes the children rebuild. When PreviewUrl is set, a client script and a
 * RadWindow are added, and each row's View link calls that script with its version.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using Telerik.Web.UI;
using Telerik.WebControls;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using RadWindow = Telerik.WebControls.RadWindow;
using RadWindowManager = Telerik.WebControls.RadWindowManager;

namespace Telerik.Versioning.WebControls
{
	/// <summary>
	/// <see cref="VersionList"/> represents a list of the versioned items.
	/// </summary>
	[ToolboxData("<{0}:VersionList runat=\"server\"></{0}:VersionList>")]
	public class VersionList : CompositeControl
	{
		/// <summary>
		/// Layout used when no ListTemplate is given. Column order matters: the first TemplateField
		/// becomes the preview column, and the ButtonField with CommandName "Delete" becomes the
		/// rollback button.
		/// </summary>
		private class DefaultTemplate : ITemplate
		{
			private class ViewTemplate : ITemplate
			{
				#region ITemplate Members

				/// <summary>
				/// The link ID "view" is the name Grid_RowDataBound searches for when it sets the
				/// preview URL.
				/// </summary>
				public void InstantiateIn(Control container)
				{
					var link = new HyperLink()
					{
						ID = "view",
						Text = "View"
					};
					container.Controls.Add(link);
				}

				#endregion
			}

			#region ITemplate Members

			[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
			public void InstantiateIn(Control container)
			{
				var grid = new GridView() { AutoGenerateColumns = false };

				var viewCol = new TemplateField();
				viewCol.ItemTemplate = new ViewTemplate();
				grid.Columns.Add(viewCol);

				// CommandName "Delete" makes the GridView run its delete path, which the data
				// source maps to RollbackItem.
				var rollbackCol = new ButtonField() { CommandName = "Delete", Text = "Rollback" };
				grid.Columns.Add(rollbackCol);

				var versCol = new BoundField() { DataField = "Version", HeaderText = "Version" };
				grid.Columns.Add(versCol);

				var dateCol = new BoundField() { DataField = "TimeStamp", HeaderText = "Date" };
				grid.Columns.Add(dateCol);

				var modifCol = new BoundField() { DataField = "Modifier", HeaderText = "Modifier" };
				grid.Columns.Add(modifCol);

				var descrCol = new BoundField() { DataField = "Description", HeaderText = "Description" };
				grid.Columns.Add(descrCol);

				// A custom ListTemplate must also put a GridView into the container, because
				// Container.Grid looks one up there.
				container.Controls.Add(grid);
			}

			#endregion
		}

		/// <summary>
		/// Holds the template's controls and caches the GridView, so the lookup runs once per
		/// container; each CreateChildControls builds a new container.
		/// </summary>
		private class Container : GenericContainer<VersionList>
		{
			private GridView grid;

			public Container(VersionList owner) : base(owner) { }

			public GridView Grid
			{
				get 
				{
					if (grid == null)
						grid = FindRequiredControl<GridView>();
					return grid;
				}
			}
		}

		private Guid itemId;
		private string providerName;
		private ITemplate template;
		private Container container;

		private VersionManager manager;
		private RadWindow preview;
		private RadWindowManager winManager;

		/// <summary>
		/// Gets or sets the name of version provider, which will be used.
		/// </summary>
		[Category("Data")]
		public string ProviderName
		{
			get { return providerName; }
			// Clearing ChildControlsCreated makes the next EnsureChildControls rebuild the grid
			// and, if the name differs, the manager.
			set { providerName = value; ChildControlsCreated = false; }
		}

        /// <summary>
        /// Gets or sets a value that indicates whether item rollback is allowed. Default value is <b>true</b>.
        /// </summary>
		[Category("Behavior"), Themeable(false)]
		public virtual bool AllowRollback
		{
			get 
			{
				object o = ViewState["AllowRollback"];
				// With nothing in ViewState the value is true, so rollback is on by default.
				return o != null ? (bool)o : true;
			}
			set { ViewState["AllowRollback"] = value;}
		}

        /// <summary>
        /// Gets or sets the preview URL.
        /// </summary>
        /// <value>The preview URL.</value>
		[Themeable(false), DefaultValue(""), Category("Behavior")]
		public virtual string PreviewUrl
		{
			get
			{
				object o = ViewState["PreviewUrl"];
				return o != null ? (string)o : string.Empty;
			}
			set { ViewState["PreviewUrl"] = value; }
		}

		/// <summary>
		/// Gets or sets the versioned item ID.
		/// </summary>
		[Category("Data")]
		public virtual Guid ItemId
		{
			get { return itemId; }
			set { itemId = value; ChildControlsCreated = false; }
		}

		/// <summary>
		/// Gets or sets the list template.
		/// </summary>
		[TemplateContainer(typeof(VersionList), BindingDirection.TwoWay)]
		[PersistenceMode(PersistenceMode.InnerProperty), Browsable(false), DefaultValue(null)]
		public ITemplate ListTemplate
		{
			get { return template; }
			set { template = value; }
		}

		/// <summary>
		/// Raised when user clicks a command in the list.
		/// </summary>
		[Category("Action")]
		public event CommandEventHandler Command
		{
			add { Events.AddHandler(EventCommandKey, value); }
			remove { Events.RemoveHandler(EventCommandKey, value); }
		}
		/// <summary>
		/// Each key is one static object shared by all instances; it only identifies the handler
		/// list in Events.
		/// </summary>
		static object EventCommandKey = new object();

		/// <summary>
		/// Raised before the item version is rolled back.
		/// </summary>
		[Category("Action")]
		public event EventHandler<BeforeRollbackEventArgs> BeforeRollback
		{
			add { Events.AddHandler(EventBeforeRollbackKey, value); }
			remove { Events.RemoveHandler(EventBeforeRollbackKey, value); }
		}
		static object EventBeforeRollbackKey = new object();

		/// <summary>
		/// Raised after the item version has been rolled back.
		/// </summary>
		[Category("Action")]
		public event EventHandler AfterRollback
		{
			add { Events.AddHandler(EventAfterRollbackKey, value); }
			remove { Events.RemoveHandler(EventAfterRollbackKey, value); }
		}
		static object EventAfterRollbackKey = new object();

		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			base.AddAttributesToRender(writer);

			if (!string.IsNullOrEmpty(CssClass))
				writer.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// Control state carries ProviderName and ItemId, so they come back on postback even
			// when ViewState is disabled.
			if (Page != null)
				Page.RegisterRequiresControlState(this);
		}

		protected override object SaveControlState()
		{
			// The array order here is the order LoadControlState reads: index 0 is the provider
			// name, index 1 the item id.
			return new object[] { providerName, itemId };
		}

		protected override void LoadControlState(object savedState)
		{
			// With no saved state the fields keep whatever values they already hold.
			if (savedState != null)
			{
				object[] state = (object[])savedState;
				providerName = (string)state[0];
				itemId = (Guid)state[1];
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// The script and the startup call are registered only with a PreviewUrl; without one
			// the View links are never set either.
			if (Page != null && !string.IsNullOrEmpty(PreviewUrl))
			{
				Page.ClientScript.RegisterClientScriptResource(GetType(), "Telerik.Versioning.Resources.versioning.js");				
				Page.ClientScript.RegisterStartupScript(GetType(), "create", 
					string.Format("SfVersion.Create(\"{0}\",\"{1}\");", ResolveUrl(PreviewUrl), itemId.ToString()), true);
			}
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		protected override void CreateChildControls()
		{
			Controls.Clear();
			container = new Container(this);

			// The existing manager is reused across rebuilds unless its provider name differs from
			// ProviderName.
			if (manager == null || manager.Provider.Name != providerName)
				manager = new VersionManager(providerName);

			if (template == null)
				template = new DefaultTemplate();

			// The template has to run before the grid is used below, since Container.Grid finds
			// the GridView it created.
			template.InstantiateIn(container);

			var dataSource = new ObjectDataSource();
			dataSource.ID = "VersionDataSource";
			dataSource.TypeName = "Telerik.Versioning.VersionManager";
			dataSource.SelectMethod = "GetItems";
			// The id goes in as a string here; dataSource_Selecting replaces it with the Guid
			// before each select.
			dataSource.SelectParameters.Add("id", itemId.ToString());
			dataSource.MaximumRowsParameterName = "max";
			dataSource.StartRowIndexParameterName = "from";
			dataSource.SelectCountMethod = "SelectCount";
			if (AllowRollback)
			{
				// When a rollback button is clicked, the GridView fills id and version from the
				// row's data keys, so RollbackItem receives that row's ID and Version.
				dataSource.DeleteMethod = "RollbackItem";
				// under Mono Add(name, value) makes a TypeCode.Object parameter, which the row's Guid and int keys cannot take
				dataSource.DeleteParameters.Add("id", System.Data.DbType.Guid, Guid.Empty.ToString());
				dataSource.DeleteParameters.Add("version", TypeCode.Int32, "0");
			}
			// With paging on, the select call also gets the from and max values under the names
			// set above, and SelectCount supplies the total row count.
			dataSource.EnablePaging = true;
			// ObjectCreating hands the data source this control's manager, so it does not
			// construct a VersionManager of its own and ProviderName is honoured.
			dataSource.ObjectCreating += new ObjectDataSourceObjectEventHandler(dataSource_ObjectCreating);
			dataSource.Selecting += new ObjectDataSourceSelectingEventHandler(dataSource_Selecting);
			container.Controls.Add(dataSource);

			// The order of these names fixes the key positions read in Grid_RowDeleting: 0 is ID,
			// 1 is Version.
			container.Grid.DataKeyNames = new string[] { "ID", "Version" };
			container.Grid.DataSourceID = dataSource.ID;
			container.Grid.RowDataBound += new GridViewRowEventHandler(Grid_RowDataBound);
			container.Grid.RowCommand += new GridViewCommandEventHandler(Grid_RowCommand);
			// The rollback events are wired only when rollback is allowed; otherwise every
			// ButtonField with CommandName "Delete" is hidden.
			if (AllowRollback)
			{
				container.Grid.RowDeleting += new GridViewDeleteEventHandler(Grid_RowDeleting);
				container.Grid.RowDeleted += new GridViewDeletedEventHandler(Grid_RowDeleted);
			}
			else
			{
				foreach (DataControlField col in container.Grid.Columns)
				{
					ButtonField field = col as ButtonField;
					if (field != null && field.CommandName == "Delete")
						field.Visible = false;
				}
			}

			// Finds the first TemplateField and treats it as the preview column. Example: with the
			// default template it sits at index 0, so viewColIdx becomes 0, or the column is
			// hidden when PreviewUrl is empty.
			int idx = 0;
			foreach (DataControlField col in container.Grid.Columns)
			{
				TemplateField field = col as TemplateField;

				if (field != null)
				{
					if (string.IsNullOrEmpty(PreviewUrl))
						field.Visible = false;
					else
						viewColIdx = idx;

					break;
				}

				idx++;
			}

			Controls.Add(container);

			// The window manager and an 800 by 600 preview window are created only when a
			// PreviewUrl exists.
			if (!string.IsNullOrEmpty(PreviewUrl))
			{
				winManager = new RadWindowManager();
				winManager.ID = "versViewMngr";
				winManager.VisibleOnPageLoad = false;
				Controls.Add(winManager);

				preview = new RadWindow();
				preview.ID = "versViewWin";
				preview.SkinsPath = "~/Admin/Common/Skins/Window";
				preview.Skin = "Sitefinity";
				preview.InitialBehavior |= RadWindowBehaviorFlags.Close;
				preview.Width = Unit.Pixel(800);
				preview.Height = Unit.Pixel(600);
				preview.Title = "Preview";
				winManager.Windows.Add(preview);
			}
		}

		#region Event handlers

		private void Grid_RowDeleted(object sender, GridViewDeletedEventArgs e)
		{
			OnAfterRollback(EventArgs.Empty);
		}

		private void Grid_RowDeleting(object sender, GridViewDeleteEventArgs e)
		{
			// The keys arrive in DataKeyNames order, ID then Version, and are unboxed to Guid and
			// int.
			Guid id = (Guid)e.Keys[0];
			int version = (int)e.Keys[1];

			BeforeRollbackEventArgs args = new BeforeRollbackEventArgs(id, version);
			OnBeforeRollback(args);
			// Copying Cancel back lets a BeforeRollback handler stop the RollbackItem call.
			e.Cancel = args.Cancel;
		}

		private void Grid_RowCommand(object sender, GridViewCommandEventArgs e)
		{
			// Every row command, including the rollback's "Delete", is forwarded to Command.
			OnCommand(new CommandEventArgs(e.CommandName, e.CommandArgument));
		}

		/// <summary>
		/// Stays -1 when there is no preview column, which turns off the link setup in
		/// Grid_RowDataBound.
		/// </summary>
		private int viewColIdx = -1;

		private void Grid_RowDataBound(object sender, GridViewRowEventArgs e)
		{
			// The header row has RowIndex -1, so this runs only for the first data row, whose
			// rollback button is hidden. The loop counts columns to find the cell of the "Delete"
			// ButtonField.
			if (e.Row.RowIndex == 0)
			{
				int idx = 0;
				foreach (DataControlField col in container.Grid.Columns)
				{
					ButtonField field = col as ButtonField;
					if (field != null && field.CommandName == "Delete")
					{
						Control control = ControlHelper.GetControl(e.Row.Cells[idx], typeof(IButtonControl));

						if (control != null)
							control.Visible = false;

						break;
					}

					idx++;
				}
			}

			if (viewColIdx > -1 && e.Row.RowType == DataControlRowType.DataRow)
			{
				// The data source must return IVersionItem objects, or this cast fails.
				IVersionItem item = (IVersionItem)e.Row.DataItem;
				HyperLink link = e.Row.Cells[viewColIdx].FindControl("view") as HyperLink;

				if (link != null)
					link.NavigateUrl = string.Format("javascript:sfVersion.View({0})", item.Version);
			}
		}

		private void dataSource_ObjectCreating(object sender, ObjectDataSourceEventArgs e)
		{
			e.ObjectInstance = manager;
		}

		/// <summary>
		/// Runs before the data source's select and replaces the string value added in
		/// CreateChildControls with the itemId field itself.
		/// </summary>
		private void dataSource_Selecting(object sender, ObjectDataSourceSelectingEventArgs e)
		{
			// Mono hands the string of the "id" parameter on as it is: the methods take the Guid
			e.InputParameters["id"] = itemId;
		}

		#endregion

		#region Events

		/// <summary>
		/// Raises the <see cref="Command"/> event.
		/// </summary>
		protected void OnCommand(CommandEventArgs e)
		{
			CommandEventHandler handler = (CommandEventHandler)Events[EventCommandKey];
			// With no subscriber the lookup returns null and the command is simply not raised.
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Raises the <see cref="BeforeRollback"/> event.
		/// </summary>
		protected void OnBeforeRollback(BeforeRollbackEventArgs e)
		{
			EventHandler<BeforeRollbackEventArgs> handler = (EventHandler<BeforeRollbackEventArgs>)Events[EventBeforeRollbackKey];
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Raises the <see cref="AfterRollback"/> event.
		/// </summary>
		protected void OnAfterRollback(EventArgs e)
		{
			EventHandler handler = (EventHandler)Events[EventAfterRollbackKey];
			if (handler != null)
				handler(this, e);
		}

		#endregion
	}
}
