using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.WebBinding;
using Telerik.Cms.Resources;
using Telerik.Sitefinity;
using Telerik.Utilities;
using Telerik.Web.UI;

namespace Telerik.Cms.Web.UI
{
	/// <summary>
	/// The properties form of a page in the pages admin (<see cref="PageEditor"/>): name, menu name, title,
	/// description, keywords, template, theme, navigation and access flags, the URLs of the page
	/// (<see cref="UrlFields"/>) and its header tags (<see cref="HeaderTags"/>). With no
	/// <see cref="PageID"/> it makes a new page under <see cref="ParentPageID"/>.
	/// </summary>
	/// <remarks>
	/// The page and every change made to it, its URLs and its header tags are kept in one web transaction
	/// (<see cref="WebTransactionID"/>) across postbacks, and written when Save is clicked.
	/// </remarks>
	[ToolboxData("<{0}:PageProperties runat=server></{0}:PageProperties>")]
	public class PageProperties : CompositeControl
	{
		private const string ValidationGroupName = "pageProperties";
		private const string NoTemplateValue = "none";

		private WebTransaction webTran;
		private CmsPage_WB pageBinder;
		private CmsUrls_WB urlsBinder;
		private HeaderControls_WB headersBinder;
		private HtmlGenericControl messageControl;
		private TextBox nameBox;
		private TextBox menuNameBox;
		private TextBox titleBox;
		private TextBox descriptionBox;
		private TextBox keywordsBox;
		private DropDownList templateList;
		private DropDownList themeList;
		private CheckBox navigableBox;
		private CheckBox denyAnonymousBox;
		private CheckBox requireSslBox;
		private CheckBox groupBox;
		private CheckBox externalBox;
		private UrlFields urlFields;
		private HeaderTags headerTags;
		private string errorMessage;

		/// <summary>
		/// Occurs when the page has been saved; <see cref="PageID"/> then holds its ID.
		/// </summary>
		public event EventHandler Saved;

		/// <summary>
		/// Occurs when the changes have been thrown away.
		/// </summary>
		public event EventHandler Canceled;

		#region Properties

		/// <summary>
		/// Gets or sets the ID of the page; <see cref="Guid.Empty"/> to make a new page.
		/// </summary>
		[Browsable(false)]
		public Guid PageID
		{
			get
			{
				object o = ViewState["PageID"];
				return o == null ? Guid.Empty : (Guid)o;
			}
			set { ViewState["PageID"] = value; }
		}

		/// <summary>
		/// Gets or sets the ID of the parent of a new page; <see cref="Guid.Empty"/> for a page at the top
		/// of the site.
		/// </summary>
		[Browsable(false)]
		public Guid ParentPageID
		{
			get
			{
				object o = ViewState["ParentPageID"];
				return o == null ? Guid.Empty : (Guid)o;
			}
			set { ViewState["ParentPageID"] = value; }
		}

		/// <summary>
		/// Gets the ID of the web transaction that holds the page and its changes; the URL and header tag
		/// editors create and change their objects in it.
		/// </summary>
		[Browsable(false)]
		public string WebTransactionID
		{
			get
			{
				EnsureChildControls();
				return webTran.ID;
			}
		}

		private bool Loaded
		{
			get
			{
				object o = ViewState["Loaded"];
				return o != null && (bool)o;
			}
			set { ViewState["Loaded"] = value; }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Gets the page being edited, joined to the web transaction: the page of <see cref="PageID"/>, or the
		/// new page when <see cref="PageID"/> is empty.
		/// </summary>
		/// <returns>The page.</returns>
		public CmsPage GetSourcePage()
		{
			EnsureChildControls();
			return SourcePage;
		}

		#endregion

		#region Control methods

		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			if (string.IsNullOrEmpty(CssClass))
				CssClass = "PageProperties";
			base.AddAttributesToRender(writer);
		}

		protected override void CreateChildControls()
		{
			Controls.Clear();

			string prefix = string.IsNullOrEmpty(ID) ? "pageProperties" : ID;

			// the transaction comes first: the binders restore their objects into it
			webTran = new WebTransaction();
			webTran.ID = prefix + "Tran";
			webTran.AutoCommit = false;
			Controls.Add(webTran);

			pageBinder = new CmsPage_WB();
			pageBinder.ID = "pageBinder";
			pageBinder.WebTransactionID = webTran.ID;
			Controls.Add(pageBinder);

			urlsBinder = new CmsUrls_WB();
			urlsBinder.ID = "urlsBinder";
			urlsBinder.WebTransactionID = webTran.ID;
			Controls.Add(urlsBinder);

			headersBinder = new HeaderControls_WB();
			headersBinder.ID = "headersBinder";
			headersBinder.WebTransactionID = webTran.ID;
			Controls.Add(headersBinder);

			messageControl = new HtmlGenericControl("p");
			messageControl.Attributes.Add("class", "Error");
			messageControl.EnableViewState = false;
			Controls.Add(messageControl);

			HtmlGenericControl fieldset = new HtmlGenericControl("fieldset");
			Controls.Add(fieldset);
			HtmlGenericControl legend = new HtmlGenericControl("legend");
			legend.InnerText = Messages.Properties;
			fieldset.Controls.Add(legend);
			HtmlGenericControl list = new HtmlGenericControl("ol");
			fieldset.Controls.Add(list);

			nameBox = AddTextBox(list, "name", "Name", false);
			RequiredFieldValidator nameRequired = Util.CreateRequiredFieldValidator("nameRequired", ValidationGroupName, nameBox, "The page must have a name.");
			nameBox.Parent.Controls.Add(nameRequired);
			menuNameBox = AddTextBox(list, "menuName", "Menu name", false);
			titleBox = AddTextBox(list, "title", "Title", false);
			descriptionBox = AddTextBox(list, "description", "Description", true);
			keywordsBox = AddTextBox(list, "keywords", "Keywords", true);

			templateList = new DropDownList();
			templateList.ID = "template";
			templateList.DataTextField = "Name";
			templateList.DataValueField = "ID";
			AddField(list, Messages.PageTemplate, templateList);

			themeList = new DropDownList();
			themeList.ID = "theme";
			AddField(list, Messages.Theme, themeList);

			navigableBox = AddCheckBox(list, "navigable", "Show in navigation");
			denyAnonymousBox = AddCheckBox(list, "denyAnonymous", "Only for logged-in users");
			requireSslBox = AddCheckBox(list, "requireSsl", "Require SSL (https)");
			groupBox = AddCheckBox(list, "group", "Group page (shows its first child page)");
			externalBox = AddCheckBox(list, "external", "External page (goes to its URL)");

			HtmlGenericControl urlsSet = new HtmlGenericControl("fieldset");
			urlsSet.Attributes.Add("class", "urls");
			Controls.Add(urlsSet);
			HtmlGenericControl urlsLegend = new HtmlGenericControl("legend");
			urlsLegend.InnerText = "URLs";
			urlsSet.Controls.Add(urlsLegend);
			urlFields = new UrlFields(this);
			urlFields.ID = "urls";
			urlFields.DataSourceID = urlsBinder.ID;
			urlsSet.Controls.Add(urlFields);

			HtmlGenericControl tagsSet = new HtmlGenericControl("fieldset");
			tagsSet.Attributes.Add("class", "headerTags");
			Controls.Add(tagsSet);
			HtmlGenericControl tagsLegend = new HtmlGenericControl("legend");
			tagsLegend.InnerText = "Header tags";
			tagsSet.Controls.Add(tagsLegend);
			headerTags = new HeaderTags(this);
			headerTags.ID = "headerTags";
			headerTags.DataSourceID = headersBinder.ID;
			tagsSet.Controls.Add(headerTags);

			HtmlGenericControl commands = new HtmlGenericControl("div");
			commands.Attributes.Add("class", "bottom");
			Controls.Add(commands);

			LinkButton saveButton = new LinkButton();
			saveButton.ID = "save";
			saveButton.CommandName = "Save";
			saveButton.CssClass = "CmsButLeft ok";
			saveButton.ValidationGroup = ValidationGroupName;
			saveButton.Command += new CommandEventHandler(Button_Command);
			commands.Controls.Add(saveButton);
			HtmlGenericControl saveText = new HtmlGenericControl("strong");
			saveText.Attributes.Add("class", "CmsButRight light");
			saveText.InnerText = Messages.SaveChanges;
			saveButton.Controls.Add(saveText);

			LinkButton cancelButton = new LinkButton();
			cancelButton.ID = "cancel";
			cancelButton.CommandName = "Cancel";
			cancelButton.CssClass = "cmscclcmd";
			cancelButton.CausesValidation = false;
			cancelButton.Text = Messages.Cancel;
			cancelButton.Command += new CommandEventHandler(Button_Command);
			commands.Controls.Add(cancelButton);

			if (!Loaded)
			{
				try
				{
					LoadPage();
					Loaded = true;
				}
				catch (Exception ex)
				{
					if (!(ex is SecurityException || ex is InvalidOperationException || ex is ArgumentException))
						throw;
					errorMessage = ex.Message;
				}
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (string.IsNullOrEmpty(errorMessage))
			{
				messageControl.Visible = false;
			}
			else
			{
				messageControl.Visible = true;
				messageControl.InnerText = errorMessage;
			}
		}

		#endregion

		#region Events

		protected virtual void OnSaved(EventArgs e)
		{
			if (Saved != null)
				Saved(this, e);
		}

		protected virtual void OnCanceled(EventArgs e)
		{
			if (Canceled != null)
				Canceled(this, e);
		}

		private void Button_Command(object sender, CommandEventArgs e)
		{
			switch (e.CommandName)
			{
				case "Save":
					if (Page != null && !Page.IsValid)
						return;
					try
					{
						Save();
					}
					catch (Exception ex)
					{
						if (!(ex is SecurityException || ex is InvalidOperationException || ex is ArgumentException))
							throw;
						errorMessage = ex.Message;
						return;
					}
					OnSaved(EventArgs.Empty);
					break;
				case "Cancel":
					if (webTran.Transaction.IsActive)
						webTran.Transaction.Rollback();
					OnCanceled(EventArgs.Empty);
					break;
			}
		}

		#endregion

		#region Loading and saving

		/// <summary>
		/// The page of the binder; the first time, the page of <see cref="PageID"/> (or a new page) joined to
		/// the web transaction.
		/// </summary>
		private CmsPage SourcePage
		{
			get
			{
				CmsPage page = pageBinder.Root;
				if (page == null)
				{
					Transaction tran = webTran.Transaction;
					CmsManager manager = new CmsManager(tran);
					if (PageID != Guid.Empty)
					{
						page = manager.GetPage(PageID);
						if (page == null)
							throw new InvalidOperationException("The page does not exist; it may have been deleted.");
						if (((IOdbClass)page).CurrentTransaction == null)
							tran.Join(page);
					}
					else
					{
						page = manager.Provider.CreatePage(tran);
						if (ParentPageID != Guid.Empty)
						{
							CmsPage parent = manager.GetPage(ParentPageID);
							if (parent == null)
								throw new InvalidOperationException("The parent page does not exist; it may have been deleted.");
							page.Parent = parent;
						}
						page.Ordinal = manager.GetPages(ParentPageID).Count;
						page.Navigable = true;
					}
					pageBinder.Root = page;
				}
				return page;
			}
		}

		/// <summary>
		/// Fills the form from the page the first time it is shown.
		/// </summary>
		private void LoadPage()
		{
			CmsPage page = SourcePage;

			nameBox.Text = page.Name;
			menuNameBox.Text = page.MenuName;
			titleBox.Text = page.Title;
			descriptionBox.Text = page.Description;
			keywordsBox.Text = page.Keywords;
			navigableBox.Checked = page.Navigable;
			denyAnonymousBox.Checked = page.DenyAnonymous;
			requireSslBox.Checked = page.RequireSSL;
			groupBox.Checked = page.IsGroup;
			externalBox.Checked = page.External;

			CmsManager manager = new CmsManager(webTran.Transaction);
			templateList.DataSource = manager.GetTemplates(true);
			templateList.DataBind();
			templateList.Items.Insert(0, new ListItem("None", NoTemplateValue));
			ListItem template = null;
			if (page.Template != null)
				template = templateList.Items.FindByValue(page.Template.ID.ToString());
			if (template == null)
				template = templateList.Items[0];
			template.Selected = true;

			themeList.DataSource = UrlHelper.GetThemes();
			themeList.DataBind();
			themeList.Items.Insert(0, new ListItem(Messages.NoTheme, string.Empty));
			ListItem theme = themeList.Items.FindByValue(page.Theme == null ? string.Empty : page.Theme);
			if (theme != null)
				theme.Selected = true;

			CmsUrls urls = new CmsUrls();
			page.SortStaticUrls();
			urls.AddRange(page.Urls_static);
			urlsBinder.Query = urls;

			HeaderControls headers = new HeaderControls();
			if (page.HeaderControls.Count > 0)
			{
				page.HeaderControls_static.Sort("Ordinal", ListSortDirection.Ascending);
				headers.AddRange(page.HeaderControls_static);
			}
			headersBinder.Query = headers;
		}

		/// <summary>
		/// Writes the form into the page, checks the rights and the name, and commits the web transaction.
		/// </summary>
		private void Save()
		{
			CmsPage page = SourcePage;
			Transaction tran = webTran.Transaction;
			bool isNew = PageID == Guid.Empty;

			if (isNew)
			{
				if (page.Parent != null)
					new PagePermission(page.Parent, PageRights.Create).Demand();
				else
					new PagePermission(new SitefinityManager().GetRootPage(), PageRights.Create).Demand();
			}
			else
			{
				new PagePermission(page, PageRights.ChangeProperties).Demand();
			}

			string name = nameBox.Text.Trim();
			if (name.Length == 0)
				throw new ArgumentException("The page must have a name.");
			if (isNew || !string.Equals(name, page.Name, StringComparison.Ordinal))
				Constraints.Enforce(new PageNameConstraint(page.ParentID, name, new SitefinityManager(), page.ID));

			page.Name = name;
			page.MenuName = menuNameBox.Text.Trim();
			page.Title = titleBox.Text.Trim();
			page.Description = descriptionBox.Text.Trim();
			page.Keywords = keywordsBox.Text.Trim();
			page.Navigable = navigableBox.Checked;
			page.DenyAnonymous = denyAnonymousBox.Checked;
			page.RequireSSL = requireSslBox.Checked;
			page.IsGroup = groupBox.Checked;
			page.External = externalBox.Checked;

			CmsManager manager = new CmsManager(tran);
			string templateValue = templateList.SelectedValue;
			if (string.IsNullOrEmpty(templateValue) || templateValue == NoTemplateValue)
				page.Template = null;
			else if (page.Template == null || page.Template.ID.ToString() != templateValue)
				page.Template = manager.GetTemplate(new Guid(templateValue));
			page.Theme = themeList.SelectedValue;

			urlFields.Update(page);
			headerTags.Update();

			// Publishing copies the template and the theme of the latest version onto the page, and
			// editing starts from that version: keep it in step with the properties.
			if (!isNew && page.History.Count > 0)
			{
				StagedPage staged = page.GetVersion(page.History.Count);
				if (staged != null)
				{
					if (((IOdbClass)staged).CurrentTransaction == null)
						tran.Join(staged);
					staged.Name = page.Name;
					staged.MenuName = page.MenuName;
					staged.Title = page.Title;
					staged.Description = page.Description;
					staged.Keywords = page.Keywords;
					staged.Navigable = page.Navigable;
					staged.Template = page.Template;
					staged.Theme = page.Theme;
				}
			}

			// the manager of the transaction tells the site map that the pages have changed
			tran.Commit();
			PageID = page.ID;
		}

		#endregion

		#region Form helpers

		internal static TextBox AddTextBox(Control list, string id, string label, bool multiLine)
		{
			TextBox box = new TextBox();
			box.ID = id;
			if (multiLine)
			{
				box.TextMode = TextBoxMode.MultiLine;
				box.Rows = 3;
			}
			AddField(list, label, box);
			return box;
		}

		private CheckBox AddCheckBox(Control list, string id, string text)
		{
			CheckBox box = new CheckBox();
			box.ID = id;
			box.Text = text;
			HtmlGenericControl item = new HtmlGenericControl("li");
			item.Attributes.Add("class", "check");
			list.Controls.Add(item);
			item.Controls.Add(box);
			return box;
		}

		internal static void AddField(Control list, string label, Control field)
		{
			HtmlGenericControl item = new HtmlGenericControl("li");
			list.Controls.Add(item);
			FieldLabel fieldLabel = new FieldLabel();
			fieldLabel.Text = label;
			fieldLabel.TargetID = field.ID;
			item.Controls.Add(fieldLabel);
			item.Controls.Add(field);
		}

		#endregion
	}
}
