using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.WebBinding;
using Telerik.Cms.Resources;
using Telerik.Web.UI;

namespace Telerik.Cms.Web.UI
{
	/// <summary>
	/// The properties form of a page template in the templates admin: name, title, description and keywords
	/// (the defaults of the pages on the template), theme, and the header tags of the template
	/// (<see cref="HeaderTags"/>). Templates are made by uploading a master page (<see cref="TemplateUpload"/>),
	/// so the form edits the template of <see cref="TemplateID"/> only.
	/// </summary>
	/// <remarks>
	/// The template and every change made to it and its header tags are kept in one web transaction
	/// (<see cref="WebTransactionID"/>) across postbacks, and written when Save is clicked.
	/// </remarks>
	[ToolboxData("<{0}:TemplatesProperties runat=server></{0}:TemplatesProperties>")]
	public class TemplatesProperties : CompositeControl
	{
		private const string ValidationGroupName = "templateProperties";

		private WebTransaction webTran;
		private PageTemplate_WB templateBinder;
		private HeaderControls_WB headersBinder;
		private HtmlGenericControl messageControl;
		private HtmlGenericControl masterPageControl;
		private TextBox nameBox;
		private TextBox titleBox;
		private TextBox descriptionBox;
		private TextBox keywordsBox;
		private DropDownList themeList;
		private HeaderTags headerTags;
		private string errorMessage;

		/// <summary>
		/// Occurs when the template has been saved.
		/// </summary>
		public event EventHandler Saved;

		/// <summary>
		/// Occurs when the changes have been thrown away.
		/// </summary>
		public event EventHandler Canceled;

		#region Properties

		/// <summary>
		/// Gets or sets the ID of the template.
		/// </summary>
		[Browsable(false)]
		public Guid TemplateID
		{
			get
			{
				object o = ViewState["TemplateID"];
				return o == null ? Guid.Empty : (Guid)o;
			}
			set { ViewState["TemplateID"] = value; }
		}

		/// <summary>
		/// Gets the ID of the web transaction that holds the template and its changes; the header tag editor
		/// creates and changes its objects in it.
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
		/// Gets the template being edited, joined to the web transaction.
		/// </summary>
		/// <returns>The template, or null when there is none of <see cref="TemplateID"/>.</returns>
		public PageTemplate GetSourceTemplate()
		{
			EnsureChildControls();
			return SourceTemplate;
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
				CssClass = "TemplateProperties";
			base.AddAttributesToRender(writer);
		}

		protected override void CreateChildControls()
		{
			Controls.Clear();

			string prefix = string.IsNullOrEmpty(ID) ? "templateProperties" : ID;

			// the transaction comes first: the binders restore their objects into it
			webTran = new WebTransaction();
			webTran.ID = prefix + "Tran";
			webTran.AutoCommit = false;
			Controls.Add(webTran);

			templateBinder = new PageTemplate_WB();
			templateBinder.ID = "templateBinder";
			templateBinder.WebTransactionID = webTran.ID;
			Controls.Add(templateBinder);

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

			nameBox = PageProperties.AddTextBox(list, "name", Messages.TemplateName, false);
			RequiredFieldValidator nameRequired = Util.CreateRequiredFieldValidator("nameRequired", ValidationGroupName, nameBox, "The template must have a name.");
			nameBox.Parent.Controls.Add(nameRequired);

			HtmlGenericControl masterItem = new HtmlGenericControl("li");
			list.Controls.Add(masterItem);
			HtmlGenericControl masterLabel = new HtmlGenericControl("span");
			masterLabel.Attributes.Add("class", "label");
			masterLabel.InnerText = "Master page";
			masterItem.Controls.Add(masterLabel);
			masterPageControl = new HtmlGenericControl("span");
			masterPageControl.ID = "masterPage";
			masterPageControl.Attributes.Add("class", "masterPage");
			masterItem.Controls.Add(masterPageControl);

			titleBox = PageProperties.AddTextBox(list, "title", "Title", false);
			descriptionBox = PageProperties.AddTextBox(list, "description", "Description", true);
			keywordsBox = PageProperties.AddTextBox(list, "keywords", "Keywords", true);

			themeList = new DropDownList();
			themeList.ID = "theme";
			PageProperties.AddField(list, Messages.Theme, themeList);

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
				LoadTemplate();
				Loaded = true;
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
						// a template name that is empty or taken (PageTemplate.VerifyObject)
						if (!(ex is ArgumentException || ex is InvalidOperationException))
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
		/// The template of the binder; the first time, the template of <see cref="TemplateID"/> joined to the
		/// web transaction.
		/// </summary>
		private PageTemplate SourceTemplate
		{
			get
			{
				PageTemplate template = templateBinder.Root;
				if (template == null && TemplateID != Guid.Empty)
				{
					Transaction tran = webTran.Transaction;
					template = new CmsManager(tran).GetTemplate(TemplateID);
					if (template != null)
					{
						if (((IOdbClass)template).CurrentTransaction == null)
							tran.Join(template);
						templateBinder.Root = template;
					}
				}
				return template;
			}
		}

		/// <summary>
		/// Fills the form from the template the first time it is shown.
		/// </summary>
		private void LoadTemplate()
		{
			themeList.DataSource = UrlHelper.GetThemes();
			themeList.DataBind();
			themeList.Items.Insert(0, new ListItem(Messages.NoTheme, string.Empty));

			HeaderControls headers = new HeaderControls();
			headersBinder.Query = headers;

			PageTemplate template = SourceTemplate;
			if (template == null)
			{
				errorMessage = "The template does not exist; it may have been deleted.";
				return;
			}

			nameBox.Text = template.Name;
			masterPageControl.InnerText = template.MasterPage;
			titleBox.Text = template.Title;
			descriptionBox.Text = template.Description;
			keywordsBox.Text = template.Keywords;

			ListItem theme = themeList.Items.FindByValue(template.Theme == null ? string.Empty : template.Theme);
			if (theme != null)
				theme.Selected = true;

			if (template.HeaderControls.Count > 0)
			{
				template.HeaderControls_static.Sort("Ordinal", ListSortDirection.Ascending);
				headers.AddRange(template.HeaderControls_static);
			}
		}

		/// <summary>
		/// Writes the form into the template and commits the web transaction.
		/// </summary>
		private void Save()
		{
			PageTemplate template = SourceTemplate;
			if (template == null)
				throw new InvalidOperationException("The template does not exist; it may have been deleted.");
			Transaction tran = webTran.Transaction;

			template.Name = nameBox.Text.Trim();
			template.Title = titleBox.Text.Trim();
			template.Description = descriptionBox.Text.Trim();
			template.Keywords = keywordsBox.Text.Trim();
			template.Theme = themeList.SelectedValue;

			headerTags.Update();

			// Publishing copies the theme of the latest version onto the template, and editing starts from
			// that version: keep it in step with the properties.
			if (template.History.Count > 0)
			{
				StagedPage staged = template.GetVersion(template.History.Count);
				if (staged != null)
				{
					if (((IOdbClass)staged).CurrentTransaction == null)
						tran.Join(staged);
					staged.Name = template.Name;
					staged.Title = template.Title;
					staged.Description = template.Description;
					staged.Keywords = template.Keywords;
					staged.Theme = template.Theme;
				}
			}

			tran.Commit();
		}

		#endregion
	}
}
