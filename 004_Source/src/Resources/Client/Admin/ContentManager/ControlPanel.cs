/*
 * Shows an admin panel for the content of one provider, which switches between a list, an insert
 * editor, an edit editor and a permissions view. The mode, provider name, selected item id and
 * search filter live in control state. Setting Mode or ProviderName marks the children for
 * rebuilding, so CreateChildControls builds the view for the current mode after demanding the View
 * right. Each view instantiates a template into a container that looks up its named child controls
 * lazily. The template comes from a property, a path, the provider's default path or a built-in
 * default. Grid selection and button commands change itemId and Mode, while the list grid pages
 * through an ObjectDataSource that reuses the panel's ContentManager and is bound late in
 * OnPreRender.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.IO;
using System.ComponentModel;
using Telerik.Cms.Engine.Configuration;
using Telerik.Cms.Engine.Security;
using Telerik.Cms.Engine.Resources;
using Telerik.Security;
using Telerik.Security.Permissions;
using Telerik.Security.WebControls;
using Telerik.Versioning.WebControls;
using Telerik.WebControls;
using Telerik.Web.UI;
using RadEditor = Telerik.WebControls.RadEditor;
using RadTabStrip = Telerik.WebControls.RadTabStrip;
using GridCommandEventArgs = Telerik.WebControls.GridCommandEventArgs;

namespace Telerik.Cms.Engine.WebControls.Admin
{
	/// <summary>
	/// Implements the admin interface of the Content Manager
	/// </summary>
	public class ControlPanel : CompositeControl, IControlPanel
	{
		#region Properties and DataMembers
	
		/// <summary>
		/// Only a real change has an effect: edit and insert fall back to List, and the list,
		/// insert and edit templates and the filter are dropped. The next CreateChildControls then
		/// resolves them again against the new provider's defaults.
		/// </summary>
		public string ProviderName
		{
			get
			{
				return this.providerName;
			}
			set
			{
				if (this.providerName != value)
				{
					this.providerName = value;

					if (this.Mode == Modes.Edit || this.Mode == Modes.Insert)
						this.Mode = Modes.List;

					this.listTemplate = null;
					this.insertTemplate = null;
					this.editTemplate = null;
					this.filterExp = null;

					this.ChildControlsCreated = false;
				}
			}
		}
		/// <summary>
		/// A null or empty path reads as string.Empty, and CreateEditView then uses the provider's
		/// InsertTemplate path instead; the same holds for the other three template paths.
		/// </summary>
		public string InsertTemplatePath
		{
			get
			{
				string value = (string)this.ViewState["InsertTemplatePath"];
				return (string.IsNullOrEmpty(value) ? string.Empty : value);
			}
			set
			{
				this.ViewState["InsertTemplatePath"] = value;
			}
		}
		public string EditTemplatePath
		{
			get
			{
				string value = (string)this.ViewState["EditTemplatePath"];
				return (string.IsNullOrEmpty(value) ? string.Empty : value);
			}
			set
			{
				this.ViewState["EditTemplatePath"] = value;
			}
		}
		public string ListTemplatePath
		{
			get
			{
				string value = (string)this.ViewState["ListTemplatePath"];
				return (string.IsNullOrEmpty(value) ? string.Empty : value);
			}
			set
			{
				this.ViewState["ListTemplatePath"] = value;
			}
		}
		public string PermissionsTemplatePath
		{
			get
			{
				string value = (string)this.ViewState["PermissionsTemplatePath"];
				return (string.IsNullOrEmpty(value) ? string.Empty : value);
			}
			set
			{
				this.ViewState["PermissionsTemplatePath"] = value;
			}
		}
		/// <summary>
		/// Every assignment, even of the same value, releases control state and marks the children
		/// for rebuilding. Handlers rely on this to switch views within the same postback, and
		/// switching to List also forgets the selected item.
		/// </summary>
		public Modes Mode
		{
			get
			{
				return this.mode;
			}
			set
			{
				this.mode = value;
				if (this.mode == Modes.List)
					this.itemId = Guid.Empty;
				// the controls of the view shown before give up their control state (Mono)
				ControlHelper.ReleaseControlState(this);
				this.ChildControlsCreated = false;
			}
		}
		/// <summary>
		/// The panel renders as a div around the current view's container.
		/// </summary>
		protected override HtmlTextWriterTag TagKey
		{
			get
			{
				return HtmlTextWriterTag.Div;
			}
		}
		/// <summary>
		/// When this is null, CreateEditView resolves and caches a template on first use; once set,
		/// it is reused for every rebuild of the edit view.
		/// </summary>
		public ITemplate EditTemplate
		{
			get
			{
				return this.editTemplate;
			}
			set
			{
				this.editTemplate = value;
			}
		}
		public ITemplate InsertTemplate
		{
			get
			{
				return this.insertTemplate;
			}
			set
			{
				this.insertTemplate = value;
			}
		}
		public ITemplate ListTemplate
		{
			get
			{
				return this.listTemplate;
			}
			set
			{
				this.listTemplate = value;
			}
		}
		public ITemplate PermissionsTemplate
		{
			get
			{
				return this.permissionsTemplate;
			}
			set
			{
				this.permissionsTemplate = value;
			}
		}
		/// <summary>
		/// Registering for control state keeps mode, provider, item and filter across postbacks
		/// even when view state is disabled.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			if (this.Page != null)
				this.Page.RegisterRequiresControlState(this);
		}
		/// <summary>
		/// Entries are read by position and must match the order written by SaveControlState: 0
		/// mode, 1 provider, 2 item id, 3 filter. The fields are set directly so that no property
		/// setter resets templates or rebuilds children.
		/// </summary>
		protected override void LoadControlState(object savedState)
		{
			object[] state = (object[])savedState;
			this.mode = (Modes)state[0];
			this.providerName = (string)state[1];
			this.itemId = (Guid)state[2];
			this.filterExp = (string)state[3];
		}
		protected override object SaveControlState()
		{
			return new object[] { this.mode, this.providerName, this.itemId, this.filterExp };
		}
		#endregion

		#region Utilities
		/// <summary>
		/// Binding happens here, after the postback events, so a filter set by the Search command
		/// in the same request is already on the manager. A binding failure is not rethrown; its
		/// innermost message is kept for the search result text.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			if (this.mode == Modes.List)
			{
                try
                {
                    this.listCnt.Grid.DataBind();
                }
                catch (Exception ex)
                {
                    while (ex.InnerException != null)
                        ex = ex.InnerException;

                    this.searchErrorMessage = ex.Message;
                }
				if (this.manager != null)
				{
					// A zero count with no filter means the provider has no content, so the empty
					// window replaces the full one. For example, count 0 with filterExp null shows
					// EmptyWindow and hides SearchResult. Count 0 with filterExp "Title:news"
					// shows FullWindow and SearchResult.
					int count = this.manager.SelectCount();
					bool isEmptyForm = (count == 0 && string.IsNullOrEmpty(this.filterExp));

					if (this.listCnt.EmptyWindow != null)
						this.listCnt.EmptyWindow.Visible = isEmptyForm;
					if (this.listCnt.FullWindow != null)
						this.listCnt.FullWindow.Visible = !isEmptyForm;
					if (this.listCnt.SearchResult != null)
					{
						ITextControl tc = this.listCnt.SearchResult;
						Control c = (Control)tc;
						if (count == 0 && !isEmptyForm)
						{
                            // The template's text is used as a format with the filter as {0},
                            // unless binding failed, in which case the error message replaces it.
                            if (string.IsNullOrEmpty(this.searchErrorMessage))
                                tc.Text = string.Format(tc.Text, this.filterExp);
                            else
                                tc.Text = this.searchErrorMessage;
                            
                            // The formatted text is not kept in view state, so on the next
                            // postback the control starts again from the template's text with its
                            // placeholder.
                            c.EnableViewState = false;
							c.Visible = true;
						}
						else
						{
							c.Visible = false;
						}
					}
				}
			}
		}
		/// <summary>
		/// Nothing is built until a provider name is set. The manager is reused unless it belongs
		/// to another provider, and the View permission is demanded before any view is created.
		/// </summary>
		protected override void CreateChildControls()
		{
			this.Controls.Clear();
			if (!string.IsNullOrEmpty(this.providerName))
			{
				if (this.manager == null || this.manager.Provider.Name != this.providerName)
					this.manager = new ContentManager(this.providerName);
				GlobalPermission grant = this.manager.GetPermission(CrudRights.View);
				grant.Demand();
				
				switch (this.mode)
				{
					case Modes.List:
						this.CreateListView();
						break;
					case Modes.Insert:
						this.CreateEditView();
						break;
					case Modes.Edit:
						this.CreateEditView();
						break;
					case Modes.Permissions:
						// The permissions view is always built, but the change-permissions right
						// decides whether the set can be edited.
						this.CreatePermissionsView(grant.CheckDemand(CrudRights.ChangePermissions));
						break;
				}
			}
		}
		/// <summary>
		/// The template is taken from ListTemplate, or else loaded from ListTemplatePath or the
		/// provider's list template path when that file exists, or else is the built-in default.
		/// </summary>
		protected void CreateListView()
		{
			this.listCnt = new ListContainer(this);

			if (this.listTemplate == null)
			{
				if (this.Page != null)
				{
					string path = string.IsNullOrEmpty(this.ListTemplatePath) ? this.manager.Provider.ListTemplate : this.ListTemplatePath;
					if (File.Exists(this.Page.MapPath(path)))
						this.listTemplate = this.Page.LoadTemplate(path);
					else
						this.listTemplate = new DefaultListTemplate(this);
				}
			}
			this.listTemplate.InstantiateIn(this.listCnt);
			// under Mono a loaded template builds its controls when it joins the page: add the container first
			this.Controls.Add(this.listCnt);

			// The search field list is filled only when the template gives it no items. Each
			// searchable meta key adds its caption as text and its key as value, and the key
			// becomes the field part of the filter built by the Search command.
			if (this.listCnt.CanSearch)
			{
				ListControl lb = this.listCnt.SerachField;
				if (lb.Items.Count == 0)
				{
					foreach (IMetaInfo mi in this.manager.MetaKeys.Values)
						if (mi.Searchable)
							lb.Items.Add(new ListItem(mi.Caption, mi.Key));
				}

				this.listCnt.SearchButton.CommandName = "Search";
				this.listCnt.SearchButton.Command += new CommandEventHandler(this.button_Command);
			}
			
			// Without the Create right the create button is hidden, and the empty-state button is
			// disabled and shows the insufficient-rights message instead of its own text.
			if (this.manager.GetPermission(CrudRights.Create).CheckDemand())
			{
				this.listCnt.CreateNewButton.CommandName = "CreateNew";
				this.listCnt.CreateNewButton.Command += new CommandEventHandler(this.button_Command);
				((Control)this.listCnt.CreateNewButton).Visible = true;
				
				if (this.listCnt.CreateNewEmptyButton != null)
				{
					this.listCnt.CreateNewEmptyButton.CommandName = "CreateNew";
					this.listCnt.CreateNewEmptyButton.Command += new CommandEventHandler(this.button_Command);
					((WebControl)this.listCnt.CreateNewEmptyButton).Enabled = true;
				}
			}
			else
			{
				((Control)this.listCnt.CreateNewButton).Visible = false;
				
				if (this.listCnt.CreateNewEmptyButton != null)
				{
					((WebControl)this.listCnt.CreateNewEmptyButton).Enabled = false;
					this.listCnt.CreateNewEmptyButton.Text = Messages.InsufficientRightsForNewContent;
				}
			}
			
			bool hasDeleteContent = this.manager.GetPermission().CheckDemand(CrudRights.Delete);

			// The data source calls GetContent(from, max, sortExp) for a page and SelectCount for
			// the pager. Its ObjectCreating handler gives it this.manager, so the same provider
			// and filter are used.
			ObjectDataSource dataSource = new ObjectDataSource();
			dataSource.ID = "ContentDataSource";
			dataSource.TypeName = typeof(ContentManager).FullName;
			dataSource.SelectMethod = "GetContent";
			dataSource.MaximumRowsParameterName = "max";
			dataSource.StartRowIndexParameterName = "from";
			dataSource.SortParameterName = "sortExp";
			dataSource.SelectCountMethod = "SelectCount";
			dataSource.EnablePaging = true;

			// Deletion through the grid is configured only with the Delete right. Without it the
			// grid's second column is hidden as well, if the grid has more than one column.
			if (hasDeleteContent)
			{
				dataSource.DeleteMethod = "DeleteContent";
				// under Mono Add(name, value) makes a TypeCode.Object parameter, which cannot take the Guid key
				dataSource.DeleteParameters.Add("id", System.Data.DbType.Guid, Guid.Empty.ToString());
			}
			
			dataSource.ObjectCreating += new ObjectDataSourceObjectEventHandler(this.dataSource_ObjectCreating);
			this.listCnt.Controls.Add(dataSource);
			
			// The filter is restored onto the manager before the grid binds in OnPreRender.
			this.manager.FilterExpression = this.filterExp;
			
			// -2 tells Grid_RowDataBound that the status column has not yet been looked for in
			// this list build.
			this.statusRowIndex = -2;
			// With ID as the data key, SelectedValue in grid_SelectedIndexChanged is the item's
			// Guid, and the delete method's "id" parameter receives it.
			this.listCnt.Grid.DataKeyNames = new string[] { "ID" };
			this.listCnt.Grid.DataSourceID = dataSource.ID;
			this.listCnt.Grid.RowDataBound += new GridViewRowEventHandler(this.Grid_RowDataBound);
			this.listCnt.Grid.SelectedIndexChanged += new EventHandler(this.grid_SelectedIndexChanged);

			if (!hasDeleteContent && this.listCnt.Grid.Columns.Count > 1)
				this.listCnt.Grid.Columns[1].Visible = false;
		}
		/// <summary>
		/// Insert and Edit share this builder. The mode picks the template, and itemId picks
		/// between loading an item and creating a new one.
		/// </summary>
		protected void CreateEditView()
		{
			this.edtrCnt = new EditorContainer(this);

			if (this.mode == Modes.Edit)
			{
				if (this.editTemplate == null)
				{
					if (this.Page != null)
					{
						string path = string.IsNullOrEmpty(this.EditTemplatePath) ? this.manager.Provider.EditTemplate : this.EditTemplatePath;
						if (File.Exists(this.Page.MapPath(path)))
							this.editTemplate = this.Page.LoadTemplate(path);
						else
							this.editTemplate = new DefaultEditTemplate(this);
					}
				}
				this.editTemplate.InstantiateIn(this.edtrCnt);
			}
			else
			{
				if (this.insertTemplate == null)
				{
					if (this.Page != null)
					{
						string path = string.IsNullOrEmpty(this.InsertTemplatePath) ? this.manager.Provider.InsertTemplate : this.InsertTemplatePath;
						if (File.Exists(this.Page.MapPath(path)))
							this.insertTemplate = this.Page.LoadTemplate(path);
						else
							this.insertTemplate = new DefaultInsertTemplate(this);
					}
				}
				this.insertTemplate.InstantiateIn(this.edtrCnt);
			}
			// under Mono a loaded template builds its controls when it joins the page: add the container first
			this.Controls.Add(this.edtrCnt);
		
			bool allowSave = false;
			IContent content = null;
				
			// With the Modify right the editable staged copy is loaded; without it the current
			// state is shown and saving is not offered.
			if (this.itemId != Guid.Empty)
			{
				StagedContent staged = this.manager.GetCurrentState(this.itemId);
				allowSave = this.manager.GetPermission(staged, CrudRights.Modify).CheckDemand();
				if (allowSave)
					content = this.manager.GetStagedContent(this.itemId);
				else
					content = staged;

				Control warning = (Control)this.edtrCnt.LockedWarning;
				if (warning != null)
				{
					// The warning shows only when another user holds the lock, comparing user
					// names without regard to case. Its text is formatted with the modifier's
					// name.
					warning.Visible = staged.Locked && !SecurityManager.GetCurrentUserName().Equals(staged.Modifier, StringComparison.OrdinalIgnoreCase);
					if (warning.Visible)
					{
						string wrn = this.edtrCnt.LockedWarning.Text;
						this.edtrCnt.LockedWarning.Text = string.Format(wrn, staged.Modifier);
						// Back buttons become "Leave", so returning to the list does not call
						// CancelChanges on an item another user has locked.
						if (this.edtrCnt.BackButton != null)
							this.edtrCnt.BackButton.CommandName = "Leave";
						if (this.edtrCnt.BackButton2 != null)
							this.edtrCnt.BackButton2.CommandName = "Leave";
					}
				}
			}
			else
			{
				allowSave = this.manager.GetPermission(CrudRights.Create).CheckDemand();
				if (this.edtrCnt.LockedWarning != null)
					((Control)this.edtrCnt.LockedWarning).Visible = false;
			}

			this.edtrCnt.MetaFields.ContentManager = this.manager;
			// For an insert, content stays null, so the meta fields start without a content item.
			this.edtrCnt.MetaFields.Content = content;
			
			bool allowVersioning = this.manager.Provider.AllowVersioning;
			if (allowVersioning)
			{
				if (this.edtrCnt.VersionList != null)
				{
					VersionList list = this.edtrCnt.VersionList;
					// Rollback is offered only with the Delete right, and
					// VersionList_BeforeRollback demands that right again at the moment of
					// rollback.
					list.AllowRollback = this.manager.GetPermission(CrudRights.Delete).CheckDemand();
					
					list.ItemId = this.itemId;
					list.ProviderName = this.manager.Provider.VersioningProviderName;
					list.PreviewUrl = this.manager.Provider.ContentVersionViewUrl;
					list.BeforeRollback += new EventHandler<Telerik.Versioning.WebControls.BeforeRollbackEventArgs>(this.VersionList_BeforeRollback);
					list.AfterRollback += new EventHandler(this.VersionList_AfterRollback);
				}
			}
			// The tab strip holding the version list is hidden when the provider does not version
			// content.
			if (this.edtrCnt.TabStrip != null)
				this.edtrCnt.TabStrip.Visible = allowVersioning;


			if (content != null)
				this.edtrCnt.Editor.Html = (string)content.Content;
			
			if (this.edtrCnt.BackButton != null)
			{
				// A back button keeps "Leave" if the lock check set it; otherwise it acts as
				// "Cancel". Both commands go to button_Command.
				if (this.edtrCnt.BackButton.CommandName != "Leave")
					this.edtrCnt.BackButton.CommandName = "Cancel";
					
				this.edtrCnt.BackButton.Command += new CommandEventHandler(this.button_Command);
			}
			if (this.edtrCnt.BackButton2 != null)
			{
				if (this.edtrCnt.BackButton2.CommandName != "Leave")
					this.edtrCnt.BackButton2.CommandName = "Cancel";
					
				this.edtrCnt.BackButton2.Command += new CommandEventHandler(this.button_Command);
			}
		
			
			this.edtrCnt.CancelButton.CommandName = "Cancel";
			this.edtrCnt.CancelButton.Command += new CommandEventHandler(this.button_Command);
			// The save command is wired only when saving is allowed, and the button and its
			// separator are shown only then.
			if (allowSave)
			{
				this.edtrCnt.SaveButton.CommandName = "SaveContent";
				this.edtrCnt.SaveButton.Command += new CommandEventHandler(this.button_Command);
			}
			
			((Control)this.edtrCnt.SaveButton).Visible = allowSave;
			if (this.edtrCnt.Separator1 != null)
				this.edtrCnt.Separator1.Visible = allowSave;
		}
		protected void CreatePermissionsView(bool allowUpdate)
		{
			// Resolution order matches the list view: property, then the loaded file from the path
			// when it exists, then the built-in default.
			if (this.permissionsTemplate == null)
			{
				if (this.Page != null)
				{
					string path = string.IsNullOrEmpty(this.PermissionsTemplatePath) ? this.manager.Provider.PermissionsTemplate : this.PermissionsTemplatePath;
					if (File.Exists(this.Page.MapPath(path)))
						this.permissionsTemplate = this.Page.LoadTemplate(path);
					else
						this.permissionsTemplate = new DefaultPermissionsTemplate();
				}
			}
			this.permCnt = new PermissionsContainer(this);
			this.permissionsTemplate.InstantiateIn(this.permCnt);
			// The Updating handler demands ChangePermissions again before the set applies any
			// change, so a disabled set is not the only guard.
			this.permCnt.PermSet.Updating += new CancelEventHandler(this.PermSet_Updating);
			this.Controls.Add(this.permCnt);

			this.permCnt.PermSet.Item = (Telerik.Security.Permissions.ISecured)this.manager.Permissions;
			this.permCnt.PermSet.Enabled = allowUpdate;
		}
		#endregion

		#region Event Handlers
		
		/// <summary>
		/// On the first data row the cells are searched once for a "statusMessage" control and the
		/// cell index is cached; -1 means none was found, so later rows skip the search. For
		/// example, if it is found in cell 3, later rows look only in cell 3.
		/// </summary>
		private void Grid_RowDataBound(object sender, GridViewRowEventArgs e)
		{
			if (e.Row.RowType == DataControlRowType.DataRow)
			{
				IContent content = (IContent)e.Row.DataItem;
				StagedContent staged = this.manager.GetCurrentState(content.ID);
				// Rows whose item has no staged state keep their template's status text and style.
				if (staged == null)
					return;

				ITextControl statusMessage = null;
				if (this.statusRowIndex == -2)
				{
					this.statusRowIndex = -1;
					for (int i = 0; i < e.Row.Cells.Count; i++)
					{
						Control c = e.Row.Cells[i].FindControl("statusMessage");
						if (c != null)
						{
							this.statusRowIndex = i;
							statusMessage = (ITextControl)c;
							break;
						}
					}
				}

				if (this.statusRowIndex > -1 && statusMessage == null)
					statusMessage = (ITextControl)e.Row.Cells[this.statusRowIndex].FindControl("statusMessage");

				if (statusMessage != null)
				{
					if (staged.Locked)
						statusMessage.Text = string.Format(Messages.LockedBy, staged.Modifier);
					else
						statusMessage.Text = Messages.Published;
				}

				// Locked rows get the "cms_locked" CSS class as well as the "locked by" text.
				if (staged.Locked)
					e.Row.CssClass = "cms_locked";
			}
		}

		/// <summary>
		/// After a rollback the view is rebuilt, so the editor and meta fields reload the restored
		/// content.
		/// </summary>
		private void VersionList_AfterRollback(object sender, EventArgs e)
		{
			ControlHelper.ReleaseControlState(this);
			this.ChildControlsCreated = false;
		}

		private void VersionList_BeforeRollback(object sender, Telerik.Versioning.WebControls.BeforeRollbackEventArgs e)
		{
			this.manager.GetPermission(CrudRights.Delete).Demand();
		}
		/// <summary>
		/// itemId is set before Mode, because the Mode setter rebuilds the view and clears the id
		/// only for List.
		/// </summary>
		private void grid_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.itemId = (Guid)((GridView)sender).SelectedValue;
			this.Mode = Modes.Edit;
		}
		/// <summary>
		/// The item's ID is read from the owning table view's data keys at the item's index, and
		/// then the panel switches to editing it.
		/// </summary>
		private void grid_ItemCommand(object source, GridCommandEventArgs e)
		{
			switch (e.CommandName)
			{
				case "EditContent":
					this.itemId = (Guid)e.Item.OwnerTableView.DataKeyValues[e.Item.ItemIndex]["ID"];
					this.Mode = Modes.Edit;
					break;
			}
		}
		/// <summary>
		/// This hands the panel's own manager to the data source instead of letting it construct a
		/// new ContentManager.
		/// </summary>
		private void dataSource_ObjectCreating(object sender, ObjectDataSourceEventArgs e)
		{
			e.ObjectInstance = this.manager;
		}
		private void button_Command(object sender, CommandEventArgs e)
		{
			switch (e.CommandName)
			{
				// Pending changes are discarded only when the user may modify the item; either way
				// the panel returns to the list.
				case "Cancel":
					{
						if (this.manager.GetPermission(this.itemId, CrudRights.Modify).CheckDemand())
							this.manager.CancelChanges(this.itemId);
						this.itemId = Guid.Empty;
						this.Mode = Modes.List;
						break;
					}
				case "Leave":
					{
						this.itemId = Guid.Empty;
						this.Mode = Modes.List;
						break;
					}
				// An empty item id makes CreateEditView take the Create-right path with no content
				// loaded.
				case "CreateNew":
					{
						this.itemId = Guid.Empty;
						this.Mode = Modes.Insert;
						break;
					}
				case "Search":
					{
						// The filter has the form "field:words", with ':', ';' and ',' in the
						// words turned into spaces. For example, field "Title" and words "a:b, c"
						// give "Title:a b  c". Empty words leave the empty string, which
						// OnPreRender treats as no filter.
						this.filterExp = string.Empty;

						ITextControl searchKeyWords = this.listCnt.SearchWords;
						ListControl searchField = this.listCnt.SerachField;

						bool choicesMade = (searchField != null && searchKeyWords != null && searchKeyWords.Text.Length > 0);
						if (choicesMade)
							this.filterExp = searchField.SelectedValue + ':' + searchKeyWords.Text.Replace(':', ' ').Replace(';', ' ').Replace(',', ' ');

						this.manager.FilterExpression = this.filterExp;
						// Search does not change Mode, so the view is not rebuilt; the new filter
						// takes effect when the grid binds in OnPreRender.
						break;
					}
				case "SaveContent":
					{
						// the meta fields' validators refuse an empty mandatory field
						if (!this.Page.IsValid)
							break;
						RadEditor ed = this.edtrCnt.Editor;
						IContent cnt;

						// A new item demands Create before creating "text/html" content. An
						// existing item loads its staged copy and demands Modify on that copy.
						if (this.itemId == Guid.Empty)
						{
							this.manager.GetPermission(CrudRights.Create).Demand();
							cnt = this.manager.CreateContent("text/html");
						}
						else
						{
							cnt = this.manager.GetStagedContent(this.itemId);
							this.manager.GetPermission(cnt, CrudRights.Modify).Demand();
						}

						cnt.Content = ed.Html;

						// The meta fields write their values into the content before the manager
						// saves it, so the editor HTML and the metadata are stored together.
						this.edtrCnt.MetaFields.Content = cnt;
						this.edtrCnt.MetaFields.SaveContent();
						this.manager.SaveContent(cnt);

						this.itemId = Guid.Empty;
						this.Mode = Modes.List;
						break;
					}
			}
		}
		/// <summary>
		/// The permission is built from the item shown in the set and must grant ChangePermissions
		/// before the update goes ahead.
		/// </summary>
		private void PermSet_Updating(object sender, CancelEventArgs e)
		{
			GlobalPermission grant = new GlobalPermission((Telerik.Cms.Engine.Security.GlobalPermissions)this.permCnt.PermSet.Item, CrudRights.ChangePermissions);
			grant.Demand();
		}
		#endregion

		#region IControlPanel Members
		/// <summary>
		/// The name comes from the panel's provider, or from the configured default provider when
		/// none is set, with underscores shown as spaces. For example, "Generic_Content" gives
		/// "Generic Content".
		/// </summary>
		public string Title
		{
			get
			{
				string name = string.IsNullOrEmpty(this.providerName) ?
						Telerik.Cms.Engine.Configuration.ConfigHelper.Handler.DefaultProvider :
						this.providerName;
				return name.Replace('_', ' ');
			}
		}
		/// <summary>
		/// Status, SuccessMessage and FailureMessage always return an empty string.
		/// </summary>
		public string Status
		{
			get { return string.Empty; }
		}
		public string SuccessMessage
		{
			get { return string.Empty; }
		}
		public string FailureMessage
		{
			get { return string.Empty; }
		}
		#endregion

		#region Inner Classes
		/// <summary>
		/// The mode is saved in control state and selects the builder in CreateChildControls.
		/// </summary>
		public enum Modes
		{
			List,
			Insert,
			Edit,
			Permissions
		}
		/// <summary>
		/// The default list gives only a create button and a grid. Lacking the search and window
		/// controls, it makes CanSearch false and leaves those optional controls null.
		/// </summary>
		class DefaultListTemplate : ITemplate
		{
			private ControlPanel parent;
			public DefaultListTemplate(ControlPanel parent)
			{
				this.parent = parent;
			}
			public void InstantiateIn(Control container)
			{

				Button createNewBtn = new Button();
				createNewBtn.CommandName = "CreateNew";
				createNewBtn.Text = Messages.CreateNewItem;
				container.Controls.Add(createNewBtn);

				GridView grid = new GridView();

				container.Controls.Add(grid);
			}
		}
		/// <summary>
		/// The default insert and edit layouts are the same: editor, meta fields, and buttons with
		/// the IDs "saveButton" and "cancelButton" that EditorContainer looks up.
		/// </summary>
		class DefaultInsertTemplate : ITemplate
		{
			private ControlPanel parent;
			public DefaultInsertTemplate(ControlPanel parent)
			{
				this.parent = parent;
			}
			public void InstantiateIn(Control container)
			{
				RadEditor ed = new RadEditor();
				ed.ShowSubmitCancelButtons = false;
				container.Controls.Add(ed);

				container.Controls.Add(new LiteralControl("<br />"));

				ContentMetaFields mflds = new ContentMetaFields();
				container.Controls.Add(mflds);

				Button saveBtn = new Button();
				saveBtn.ID = "saveButton";
				saveBtn.Text = Messages.Save;
				container.Controls.Add(saveBtn);
				container.Controls.Add(new LiteralControl("&nbsp;"));

				Button cancelBtn = new Button();
				cancelBtn.ID = "cancelButton";
				cancelBtn.Text = Messages.Cancel;
				container.Controls.Add(cancelBtn);
			}
		}
		class DefaultEditTemplate : ITemplate
		{
			private ControlPanel parent;
			public DefaultEditTemplate(ControlPanel parent)
			{
				this.parent = parent;
			}
			public void InstantiateIn(Control container)
			{
				RadEditor ed = new RadEditor();
				ed.ShowSubmitCancelButtons = false;
				container.Controls.Add(ed);

				container.Controls.Add(new LiteralControl("<br />"));

				ContentMetaFields mflds = new ContentMetaFields();
				container.Controls.Add(mflds);

				Button saveBtn = new Button();
				saveBtn.Text = Messages.Save;
				saveBtn.ID = "saveButton";
				container.Controls.Add(saveBtn);
				container.Controls.Add(new LiteralControl("&nbsp;"));

				Button cancelBtn = new Button();
				cancelBtn.Text = Messages.Cancel;
				cancelBtn.ID = "cancelButton";
				container.Controls.Add(cancelBtn);
			}
		}
		/// <summary>
		/// The default permissions view holds only the PermissionSet that PermissionsContainer
		/// requires.
		/// </summary>
		class DefaultPermissionsTemplate : ITemplate
		{
			public void InstantiateIn(Control container)
			{
				PermissionSet permSet = new PermissionSet();
				container.Controls.Add(permSet);
			}
		}
		/// <summary>
		/// The container caches the controls found in the instantiated list template. Required ones
		/// are looked up on first access; optional ones are looked up together once and stay null
		/// when the template lacks them.
		/// </summary>
		class ListContainer : GenericContainer<ControlPanel>
		{
			public ListContainer(ControlPanel owner)
				: base(owner)
			{
			}

			private bool optionalLoaded = false;
			private IButtonControl createNewButton;
			private GridView grid;
			private ListControl searchField;
			private IEditableTextControl searchWords;
			private IButtonControl createNewEmpty;
			private IButtonControl searchButton;
			private PlaceHolder emptyWindow;
			private PlaceHolder fullWindow;
			private ITextControl searchResult;

			public IButtonControl CreateNewButton
			{
				get
				{
					if (this.createNewButton == null)
						this.createNewButton = (IButtonControl)FindControl(typeof(IButtonControl), "createNewButton", true);
					return this.createNewButton;
				}
			}
			public GridView Grid
			{
				get
				{
					if (this.grid == null)
						this.grid = FindRequiredControl<GridView>();
					return this.grid;
				}
			}
			public ListControl SerachField
			{
				get
				{
					this.LoadOptionalControls();
					return this.searchField;
				}
			}
			public IEditableTextControl SearchWords
			{
				get
				{
					this.LoadOptionalControls();
					return this.searchWords;
				}
			}
			public IButtonControl SearchButton
			{
				get
				{
					this.LoadOptionalControls();
					return this.searchButton;
				}
			}
			public IButtonControl CreateNewEmptyButton
			{
				get
				{
					this.LoadOptionalControls();
					return this.createNewEmpty;
				}
			}
			public PlaceHolder EmptyWindow
			{
				get
				{
					this.LoadOptionalControls();
					return this.emptyWindow;
				}
			}
			public PlaceHolder FullWindow
			{
				get
				{
					this.LoadOptionalControls();
					return this.fullWindow;
				}
			}
			public ITextControl SearchResult
			{
				get
				{
					this.LoadOptionalControls();
					return this.searchResult;
				}
			}
			
			/// <summary>
			/// Searching needs all three controls: the field list, the words box and the button.
			/// </summary>
			public bool CanSearch
			{
				get
				{
					LoadOptionalControls();
					return ((this.searchButton != null) && (this.SearchWords != null) && (this.searchField != null));
				}
			}

			private void LoadOptionalControls()
			{
				if (!this.optionalLoaded)
				{
					this.searchField = FindOptionalControl<ListControl>("searchField");
					this.searchWords = (IEditableTextControl)FindControl(typeof(IEditableTextControl), "searchWords", false);
					this.searchButton = (IButtonControl)FindControl(typeof(IButtonControl), "searchButton", false);
					this.createNewEmpty = (IButtonControl)FindControl(typeof(IButtonControl), "createNewEmpty", false);
					this.emptyWindow = FindOptionalControl<PlaceHolder>("emptyWindow");
					this.fullWindow = FindOptionalControl<PlaceHolder>("fullWindow");
					this.searchResult = (ITextControl)FindOptionalControl<Control>("searchResult");
					this.optionalLoaded = true;
				}
			}
		}
		/// <summary>
		/// The container caches the editor view's controls. The editor, meta fields, save and
		/// cancel buttons are looked up as required controls; tab strip, separator, back buttons,
		/// lock warning and version list are optional and may be null.
		/// </summary>
		class EditorContainer : GenericContainer<ControlPanel>
		{
			public EditorContainer(ControlPanel owner)
				: base(owner, true)
			{
			}

			private bool optionalLoaded = false;
			private RadEditor editor;
			private ContentMetaFields metaFields;
			private IButtonControl saveButton;
			private IButtonControl cancelButton;
			private IButtonControl backButton;
			private IButtonControl backButton2;
			private Control separator1;
			private RadTabStrip tabStrip;
			private ITextControl lockedWarning;
			private VersionList versionList;


			public RadEditor Editor
			{
				get
				{
					if (this.editor == null)
						this.editor = FindRequiredControl<RadEditor>();
					return this.editor;
				}
			}
			public ContentMetaFields MetaFields
			{
				get
				{
					if (this.metaFields == null)
						this.metaFields = FindRequiredControl<ContentMetaFields>();
					return this.metaFields;
				}
			}
			public IButtonControl SaveButton
			{
				get
				{
					if (this.saveButton == null)
						this.saveButton = (IButtonControl)FindControl(typeof(IButtonControl), "saveButton", true);
					return this.saveButton;
				}
			}
			public VersionList VersionList
			{
				get
				{
					this.LoadOptionalControls();
					return this.versionList;
				}
			}
			public RadTabStrip TabStrip
			{
				get
				{
					this.LoadOptionalControls();
					return this.tabStrip;
				}
			}
			public Control Separator1
			{
				get
				{
					this.LoadOptionalControls();
					return this.separator1;
				}
			}
			public IButtonControl CancelButton
			{
				get
				{
					if (this.cancelButton == null)
						this.cancelButton = (IButtonControl)FindControl(typeof(IButtonControl), "cancelButton", true);
					return this.cancelButton;
				}
			}
			public IButtonControl BackButton
			{
				get
				{
					this.LoadOptionalControls();
					return this.backButton;
				}
			}
			public IButtonControl BackButton2
			{
				get
				{
					this.LoadOptionalControls();
					return this.backButton2;
				}
			}
			public ITextControl LockedWarning
			{
				get
				{
					this.LoadOptionalControls();
					return this.lockedWarning;
				}
			}

			private void LoadOptionalControls()
			{
				if (!this.optionalLoaded)
				{
					this.tabStrip = FindOptionalControl<RadTabStrip>();
					this.separator1 = FindOptionalControl<Control>("separator1");
					this.backButton = (IButtonControl)FindControl(typeof(IButtonControl), "backButton", false);
					this.backButton2 = (IButtonControl)FindControl(typeof(IButtonControl), "backButton2", false);
					this.lockedWarning = (ITextControl)FindOptionalControl<Control>("lockedWarning");
					this.versionList = FindOptionalControl<VersionList>();
					this.optionalLoaded = true;
				}
			}
		}
		/// <summary>
		/// The permissions view's only control is a required PermissionSet, cached after the first
		/// lookup.
		/// </summary>
		class PermissionsContainer : GenericContainer<ControlPanel>
		{
			public PermissionsContainer(ControlPanel owner)
				: base(owner)
			{
			}

			private PermissionSet permissionSet;
			public PermissionSet PermSet
			{
				get
				{
					if (this.permissionSet == null)
						this.permissionSet = FindRequiredControl<PermissionSet>();
					return this.permissionSet;
				}
			}
		}
		#endregion

		#region DataMembers
		/// <summary>
		/// This is set only when grid binding fails in OnPreRender, and it replaces the search
		/// result text.
		/// </summary>
		private string searchErrorMessage;
        /// <summary>
        /// The filter is persisted in control state; null or empty means no search.
        /// </summary>
        private string filterExp;
        
        private Modes mode;
		private string providerName;
		private ContentManager manager;
		/// <summary>
		/// Guid.Empty means no item is selected, which in the editor means a new item.
		/// </summary>
		private Guid itemId;
		private ITemplate listTemplate;
		private ITemplate insertTemplate;
		private ITemplate editTemplate;
		private ITemplate permissionsTemplate;

		private PermissionsContainer permCnt;
		private EditorContainer edtrCnt;
		private ListContainer listCnt;

		/// <summary>
		/// The status column index: -2 means not yet searched, -1 means not present, and any other
		/// value is the cell index.
		/// </summary>
		private int statusRowIndex;
		#endregion
	}
}
