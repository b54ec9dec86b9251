/*
 * Builds an admin upload form that offers two choices: an .ascx user control, with an optional
 * code-behind file, or a compiled .dll. Whatever it uploads is registered as toolbox entries in
 * the "telerik/cms" section of the root web.config. CreateChildControls builds both fieldsets, and
 * both Upload buttons call btnUpload_Command, which picks the path from the ASCX radio button's
 * posted state. The upload methods report problems by setting the message field, and OnPreRender
 * copies it into the error paragraph, so a message must be set before prerender. Saving goes
 * through the nested Toolbox wrapper, which opens the configuration lazily, writes it and then
 * unloads the app domain.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using Telerik.WebControls;
using Telerik.FileManager;
using System.IO;
using Telerik.Cms.Resources;
using Telerik.Web.UI;
using System.Reflection;
using System.Drawing.Design;
using System.ComponentModel;
using System.Configuration;
using System.Web.Configuration;

namespace Telerik.Cms.Web.UI
{
	/// <summary>
	/// The control uploader
	/// </summary>
	[ToolboxData("<{0}:ControlUploader runat=server></{0}:ControlUploader>")]
	public class ControlUploader : CompositeControl
	{
		RadioButton rbUploadAscx;
		RadioButton rbUploadDLL;
		TextBox controlName;
		TextBox categoryName;
		TextBox description;
		Telerik.WebControls.RadUpload uploadASCX;
		Telerik.WebControls.RadUpload uploadDLL;

		PlaceHolder commands;
		ITemplate helpInfoTemplate;
		/// <summary>
		/// Default used when view state holds no value; assigning AscxControlsTargetFolder
		/// overrides it.
		/// </summary>
		string ascxControlsTargetFolder = "~/UserControls/";

		HtmlGenericControl messageControl;
		/// <summary>
		/// Set by the upload methods or the exception handler and read in OnPreRender; it is not
		/// kept in view state, so it lasts one request only.
		/// </summary>
		string message;

		/// <summary>
		/// Gets or sets the help info template.
		/// </summary>
		/// <value>The help info template.</value>
		[
		TemplateContainer(typeof(RepeaterItem)),
		PersistenceMode(PersistenceMode.InnerProperty),
		DefaultValue(null),
		Browsable(false)
		]
		public virtual ITemplate HelpInfoTemplate
		{
			get
			{
				return helpInfoTemplate;
			}
			set
			{
				helpInfoTemplate = value;
			}
		}

		/// <summary>
		/// Gets or sets the control ASCX controls target folder.
		/// </summary>
		/// <value>The target folder for uploaded ASCX controls.</value>
		[
		DefaultValue("~/CustomControls/"),
		Category("Behavior"),
		Bindable(true),
		Localizable(true)
		]
		public string AscxControlsTargetFolder
		{
			get
			{
				// A value in view state wins, so a folder set in markup or code survives
				// postbacks; otherwise the field default applies.
				if (ViewState["AscxControlsTargetFolder"] != null)
				{
					return (string)ViewState["AscxControlsTargetFolder"];
				}

				return ascxControlsTargetFolder;
			}

			set
			{
				ViewState["AscxControlsTargetFolder"] = value;
			}
		}

		/// <summary>
		/// Gets the tag key.
		/// </summary>
		/// <value>The tag key.</value>
		protected override HtmlTextWriterTag TagKey
		{
			get
			{
				return HtmlTextWriterTag.Div;
			}
		}

		/// <summary>
		/// Adds the attributes to render.
		/// </summary>
		/// <param name="writer">The writer.</param>
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			// Falls back to the "cmsUplCtrls" class when CssClass is empty.
			writer.AddAttribute(HtmlTextWriterAttribute.Class, string.IsNullOrEmpty(CssClass) ? "cmsUplCtrls" : CssClass);
		}

		/// <summary>
		/// Creates the child controls.
		/// </summary>
		protected override void CreateChildControls()
		{
			// Clearing first keeps a repeated call from adding a second copy of every child.
			Controls.Clear();

			// The paragraph stays hidden until OnPreRender finds a non-empty message.
			messageControl = new HtmlGenericControl("p");
			messageControl.Attributes.Add("class", "Error");
			messageControl.Visible = false;

			this.Controls.Add(messageControl);

			HtmlGenericControl outerDiv = new HtmlGenericControl("div");
			this.Controls.Add(outerDiv);

			// The shared GroupName makes the two radio buttons mutually exclusive; the ASCX one
			// starts checked, so that path runs unless the user picks DLL.
			string controlUploadTypeRadioButtonGroupName = "controlType";

			rbUploadAscx = new RadioButton();
			rbUploadAscx.ID = "rbUploadAscx";
			rbUploadAscx.Checked = true;
			rbUploadAscx.GroupName = controlUploadTypeRadioButtonGroupName;
			rbUploadAscx.Text = "Upload a control as .ASCX file";

			outerDiv.Controls.Add(rbUploadAscx);

			HtmlGenericControl ascxFs = new HtmlGenericControl("fieldset");
			ascxFs.ID = "fs1";

			outerDiv.Controls.Add(ascxFs);

			HtmlGenericControl ascxOl = new HtmlGenericControl("ol");

			ascxFs.Controls.Add(ascxOl);

			HtmlGenericControl ascxLi1 = new HtmlGenericControl("li");

			ascxOl.Controls.Add(ascxLi1);

			LabelHelpBox labelHelpBox = new LabelHelpBox();
			labelHelpBox.LabelText = Messages.UplCtrl_Name;
			// TargetID matches the ID given to the text box below.
			labelHelpBox.TargetID = "ControlName";
			labelHelpBox.HelpBoxCssClass = "HelpBox";
			labelHelpBox.AlternateText = "";
			labelHelpBox.Controls.Add(new LiteralControl(Messages.UplCtrl_NameHelpBox));

			ascxLi1.Controls.Add(labelHelpBox);

			controlName = new TextBox();

			string validationGroup = "ascxControl";

			controlName.ValidationGroup = validationGroup;
			controlName.ID = "ControlName";
			ascxLi1.Controls.Add(controlName);

			HtmlGenericControl ascxLi2 = new HtmlGenericControl("li");

			ascxOl.Controls.Add(ascxLi2);

			labelHelpBox = new LabelHelpBox();
			labelHelpBox.LabelText = Messages.UplCtrl_Category;
			labelHelpBox.TargetID = "CategoryName";
			labelHelpBox.HelpBoxCssClass = "HelpBox";
			labelHelpBox.AlternateText = "";
			labelHelpBox.Controls.Add(new LiteralControl(Messages.UplCtrl_CategoryHelpBox));

			ascxLi2.Controls.Add(labelHelpBox);

			categoryName = new TextBox();
			categoryName.ID = "CategoryName";
			ascxLi2.Controls.Add(categoryName);

			HtmlGenericControl ascxLi3 = new HtmlGenericControl("li");

			ascxOl.Controls.Add(ascxLi3);

			FieldLabel fieldLabel = new FieldLabel();
			fieldLabel.TargetID = "UploadASCX";
			fieldLabel.Text = "ASCX file to upload:";

			ascxLi3.Controls.Add(fieldLabel);

			uploadASCX = new Telerik.WebControls.RadUpload();
			// The .cs and .vb extensions let a code-behind file accompany the .ascx, and two
			// inputs allow one of each; the upload method checks only that the first file is
			// .ascx.
			uploadASCX.AllowedFileExtensions = new string[] { ".ascx", ".cs", ".vb" };
			uploadASCX.ControlObjectsVisibility = Telerik.WebControls.ControlObjectsVisibility.None;
			uploadASCX.InitialFileInputsCount = 1;
			uploadASCX.MaxFileInputsCount = 2;

			uploadASCX.ID = "UploadASCX";
			uploadASCX.SkinsPath = "~/Admin/Common/Skins/Upload";
			uploadASCX.Skin = "Sitefinity";
			// These are names of client-side functions, resolved in the browser when a file is
			// picked or an input is added.
			uploadASCX.OnClientFileSelected = "OnAscxFileSelected";
			uploadASCX.OnClientAdding = "OnCodeBehindFileInputAdding";
			ascxLi3.Controls.Add(uploadASCX);

			HtmlGenericControl ascxLi4 = new HtmlGenericControl("li");

			ascxOl.Controls.Add(ascxLi4);

			fieldLabel = new FieldLabel();
			fieldLabel.TargetID = "Description";
			fieldLabel.Text = "Description:";

			ascxLi4.Controls.Add(fieldLabel);

			description = new TextBox();
			description.TextMode = TextBoxMode.MultiLine;
			description.Rows = 3;
			description.ID = "Description";

			ascxLi4.Controls.Add(description);

			Button button = new Button();
			button.CssClass = "CmdUpload";
			button.Text = "Upload";
			button.CommandName = "ascx";
			button.ValidationGroup = validationGroup;
			// Both buttons use the same handler; the path is chosen from the radio buttons, not
			// from CommandName.
			button.Command += new CommandEventHandler(btnUpload_Command);

			ascxFs.Controls.Add(button);

			rbUploadDLL = new RadioButton();
			rbUploadDLL.ID = "rbUploadDLL";
			rbUploadDLL.GroupName = controlUploadTypeRadioButtonGroupName;
			rbUploadDLL.Text = "or, Upload a control as .DLL file";

			outerDiv.Controls.Add(rbUploadDLL);

			HtmlGenericControl dllFs = new HtmlGenericControl("fieldset");
			dllFs.ID = "fs2";

			outerDiv.Controls.Add(dllFs);

			HtmlGenericControl dllOl = new HtmlGenericControl("ol");

			dllFs.Controls.Add(dllOl);

			HtmlGenericControl dllLi1 = new HtmlGenericControl("li");

			dllOl.Controls.Add(dllLi1);

			fieldLabel = new FieldLabel();
			fieldLabel.TargetID = "UploadDLL";
			fieldLabel.Text = "DLL file to upload:";

			dllLi1.Controls.Add(fieldLabel);

			uploadDLL = new Telerik.WebControls.RadUpload();
			uploadDLL.AllowedFileExtensions = new string[] { ".dll" };
			uploadDLL.ControlObjectsVisibility = Telerik.WebControls.ControlObjectsVisibility.None;
			uploadDLL.InitialFileInputsCount = 1;
			// One input, so only one .dll per upload.
			uploadDLL.MaxFileInputsCount = 1;
			uploadDLL.ID = "UploadDLL";
			uploadDLL.SkinsPath = "~/Admin/Common/Skins/Upload";
			uploadDLL.Skin = "Sitefinity";

			dllLi1.Controls.Add(uploadDLL);

			button = new Button();
			button.CssClass = "CmdUpload";
			button.Text = "Upload";
			button.CommandName = "ascx";
			button.Command += new CommandEventHandler(btnUpload_Command);

			dllFs.Controls.Add(button);

			// The template appears only if it was assigned before child controls were created.
			if (helpInfoTemplate != null)
			{
				var hiTemplate = new HtmlGenericControl("div");
				hiTemplate.Attributes.Add("class", "info");
				this.Controls.Add(hiTemplate);

				helpInfoTemplate.InstantiateIn(hiTemplate);
			}

			commands = new PlaceHolder();
			Controls.Add(commands);

			var okBtn = new HtmlAnchor();
			okBtn.Attributes.Add("class", "CmsButLeft ok");
			// Closes the window through the parent page's uplCtrlsWin object, so the control
			// expects to run inside a window opened by a parent page.
			okBtn.HRef = "javascript:parent.uplCtrlsWin.Close()";
			commands.Controls.Add(okBtn);

			var okBtnStrong = new HtmlGenericControl("strong");
			okBtnStrong.Attributes.Add("class", "CmsButRight light");
			okBtnStrong.InnerText = Messages.DoneMessage;
			okBtn.Controls.Add(okBtnStrong);
		}

		private RequiredFieldValidator CreateRequiredFieldValidator(string controlToValidate, string validationGroup,
			string message)
		{
			return new RequiredFieldValidator
			{
				CssClass = "validator",
				ControlToValidate = controlToValidate,
				ValidationGroup = validationGroup,
				Display = ValidatorDisplay.Static,
				Text = message
			};
		}

		void btnUpload_Command(object sender, CommandEventArgs e)
		{
			try
			{
				// The radio state comes from the postback, so the user's last choice decides the
				// path.
				if (rbUploadAscx.Checked)
				{
					UploadControlFromASCX();
				}
				else
				{
					UploadControlFromDLL();
				}

				// This also runs when an upload method returned early with a validation message,
				// because those paths return instead of throwing.
				this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "hasChanged", "parent.toolbox.RefreshNeeded = true;", true);
			}
			catch (Exception ex)
			{
				// The exception text becomes the displayed error; nothing is rethrown.
				this.message = ex.Message;
			}
		}

		/// <summary>
		/// Raises the <see cref="E:System.Web.UI.Control.PreRender"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// A null or empty message hides the paragraph, so a successful upload shows nothing.
			if (!String.IsNullOrEmpty(this.message))
			{
				this.messageControl.Visible = true;
				this.messageControl.InnerText = this.message;
			}
			else
			{
				this.messageControl.Visible = false;
			}

			// The embedded script resource is registered first; the startup script then calls
			// CmsControlUploader.Create with this control's ClientID.
			this.Page.ClientScript.RegisterClientScriptResource(this.GetType(), "Telerik.Cms.Resources.ctrlUpl.js");
			this.Page.ClientScript.RegisterStartupScript(this.GetType(), "create",
				String.Format("CmsControlUploader.Create('{0}');", this.ClientID), true);
		}

		#region Hepler methods and classes

		private void UploadControlFromDLL()
		{
			// Only the first uploaded file is checked, and the case-insensitive compare lets
			// ".DLL" pass.
			if(uploadDLL.UploadedFiles.Count == 0 || !uploadDLL.UploadedFiles[0].GetExtension().Equals(".dll", StringComparison.OrdinalIgnoreCase))
			{
				this.message = "An .DLL file is required.";
				return;
			}

			DirectoryInfo sourceDlls = new DirectoryInfo(this.Page.Server.MapPath("~/bin/"));

			if (sourceDlls == null)
			{
				this.message = "The bin folder is missing.";
				return;
			}

			// The path is built from the uploaded name so the assembly can be loaded after
			// FileManager writes it into bin.
			string uploadedFileFullPath = Path.Combine(sourceDlls.FullName, uploadDLL.UploadedFiles[0].GetName());

			// Overwriting lets a re-upload of the same DLL replace the copy in bin.
			uploadDLL.OverwriteExistingFiles = true;

			var fileManager = new Telerik.FileManager.FileManager();
			var list = fileManager.UploadFiles(sourceDlls, this.uploadDLL);

			// An empty result list is treated as a failed write.
			if (list.Count == 0)
			{
				this.message = "The .DLL has not been uploaded. Possible reason: access denied.";
				return;
			}
			// LoadFrom loads the assembly into the running app domain; if GetTypes cannot resolve
			// a dependency it throws, and btnUpload_Command shows that message.
			Assembly a = Assembly.LoadFrom(uploadedFileFullPath);
			Toolbox t = Toolbox.GetInstance();
			foreach (Type type in a.GetTypes())
			{
				// Every concrete Control subclass in the assembly becomes a toolbox entry.
				if (type.IsSubclassOf(typeof(Control)) && !type.IsAbstract)
				{
					ToolboxItem tbi = null;
					ToolboxItemAttribute tbia = (ToolboxItemAttribute)TypeDescriptor.GetAttributes(type)[typeof(ToolboxItemAttribute)];
					// Mono's WebControlToolboxItem (of every WebControl) cannot initialize itself
					if (tbia != null && tbia.ToolboxItemType != null && tbia.ToolboxItemType.FullName != "System.Web.UI.Design.WebControlToolboxItem")
					{
						tbi = (ToolboxItem)Activator.CreateInstance(tbia.ToolboxItemType);
						tbi.Initialize(type);
					}
					else
					{
						// A plain ToolboxItem built from the type is used when there is no custom
						// item type or the excluded one is found.
						tbi = new ToolboxItem(type);
					}

					string name = tbi.DisplayName;
					// The stored type string joins type and assembly names with a comma.
					string ctype = tbi.TypeName + ","
						+ tbi.AssemblyName;
					ToolboxControlElement tce = null;
					// Only the first entry with a matching display name is examined. The same type
					// reuses that entry; a different type gets "1" appended, e.g. "Button" becomes
					// "Button1", and the new name is not checked again.
					foreach (ToolboxControlElement exTce in t.Controls)
					{
						if (exTce.Name == name)
						{
							if (exTce.Type == ctype) tce = exTce;
							else name = name + "1";
							break;
						}
					}

					if (tce == null)
					{
						tce = new ToolboxControlElement(name);
						tce.Type = ctype;
					}

					// The company and description reported by the toolbox item fill the entry's
					// section and description.
					tce.Section = tbi.Company;
					tce.Description = tbi.Description;
					// Insert is called for both new and reused entries.
					t.Controls.Insert(tce);
				}
			}
			// One save after all types, since Save also restarts the application.
			t.Save();
		}

		private void UploadControlFromASCX()
		{
			// Trimmed, so a name of only spaces is rejected.
			string controlName = this.controlName.Text.Trim();

			if (String.IsNullOrEmpty(controlName))
			{
				this.message = "Control name is required.";
				return;
			}

			if (uploadASCX.UploadedFiles.Count == 0 || !uploadASCX.UploadedFiles[0].GetExtension().Equals(".ascx", StringComparison.OrdinalIgnoreCase))
			{
				this.message = "An .ASCX file is required.";
				return;
			}

			string targetFolder = this.AscxControlsTargetFolder;

			// Adds the trailing slash so the Url below concatenates correctly, e.g.
			// "~/UserControls" plus "x.ascx" gives "~/UserControls/x.ascx".
			if (!targetFolder.EndsWith("/"))
			{
				targetFolder += "/";
			}

			string absolutePath = this.Page.Server.MapPath(targetFolder);

			#region Check if the target folder exists, and if not - create it
			DirectoryInfo folder = new DirectoryInfo(absolutePath);

			// Creates the folder when it does not exist yet.
			if (folder == null || !folder.Exists)
			{
				folder = Directory.CreateDirectory(absolutePath);
			}
			#endregion

			#region Upload controls and register them in the toolbox
			this.uploadASCX.OverwriteExistingFiles = true;

			var fileManager = new Telerik.FileManager.FileManager();
			// Every uploaded file, .ascx and code-behind, lands in the same folder.
			var list = fileManager.UploadFiles(folder, this.uploadASCX);

			if (list.Count == 0)
			{
				this.message = "The .ascx file has not been uploaded. Possible reason: access denied.";
				return;
			}

			Toolbox t = Toolbox.GetInstance();
			// The entry is named from user input, with no duplicate-name check as the DLL path
			// has.
			ToolboxControlElement tce = new ToolboxControlElement(controlName);
			// An empty category falls back to "Misc".
			tce.Section = String.IsNullOrEmpty(this.categoryName.Text) ? "Misc" : this.categoryName.Text;
			// The Url points at the first uploaded file, which was checked to be the .ascx.
			tce.Url = targetFolder + uploadASCX.UploadedFiles[0].GetName();

			if (!String.IsNullOrEmpty(this.description.Text))
			{
				tce.Description = this.description.Text;
			}

			t.Controls.Insert(tce);
			t.Save();
			#endregion
		}
		#endregion

		#region Toolbox wrapper class
		/// <summary>
		/// Each GetInstance call returns a new wrapper. Configuration is opened on first access to
		/// Controls, and Save writes only if Controls was read on the same instance.
		/// </summary>
		class Toolbox
		{
			public static Toolbox GetInstance()
			{
				return new Toolbox();
			}

			System.Configuration.Configuration config;
			CmsSectionHandler cmsHandler;

			public ToolBoxControlCollection Controls
			{
				get
				{
					if (config == null)
					{
						// Opens the application's root web.config and casts the "telerik/cms"
						// section.
						config = WebConfigurationManager.OpenWebConfiguration("~/");
						cmsHandler = (CmsSectionHandler)config.GetSection("telerik/cms");
					}
					return cmsHandler.ToolboxControls;
				}
			}

			public void Save()
			{
				// Skipped when Controls was never read, because nothing was loaded to write.
				if (config != null)
				{
					config.Save();
					// Mono keeps the application (and the configuration it read) when it saves web.config itself:
					// it restarts once this response is on its way
					System.Threading.ThreadPool.QueueUserWorkItem(delegate
					{
						// The one-second delay lets the current response go out before the app
						// domain unloads, so the next request reads the saved configuration.
						System.Threading.Thread.Sleep(1000);
						System.Web.HttpRuntime.UnloadAppDomain();
					});
				}
			}
		}
		#endregion
	}
}
