/*
 * Lets a user upload a master page as a new CMS page template and upload related files into
 * folders under ~/App_Master. CreateChildControls builds the UI either from the user-supplied
 * templates, whose parts it finds by fixed IDs, or from a built-in default layout, and wires the
 * same handlers in both cases. The folder tree reports the chosen folder, which is kept in
 * ViewState and used by the add-folder, delete-folder and additional-upload handlers. The
 * master-page handler saves the upload, commits a new PageTemplate twice, then parses the master
 * file. Handlers record error text in fields that OnPreRender turns into visible messages, and the
 * Cancel and Upload events notify the hosting page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Telerik.WebControls;
using System.IO;
using Telerik.FileManager;
using Telerik.Cms.Resources;
using Telerik.Web.UI;
using Telerik.Framework.Templates.Extensions;
using Telerik.Framework.Templates;
using Norrinex.ORMapper.Base;
using RadUpload = Telerik.WebControls.RadUpload;
using UploadedFile = Telerik.WebControls.UploadedFile;
using UploadedFileEventHandler = Telerik.WebControls.UploadedFileEventHandler;
using UploadedFileEventArgs = Telerik.WebControls.UploadedFileEventArgs;
using RadAjaxPanel = Telerik.WebControls.RadAjaxPanel;
using ControlObjectsVisibility = Telerik.WebControls.ControlObjectsVisibility;
using FileSystemEventHandler = Telerik.FileManager.FileSystemEventHandler;
using FileSystemEventArgs = Telerik.FileManager.FileSystemEventArgs;

namespace Telerik.Cms.Web.UI
{
    public class TemplateUpload : CompositeControl
    {
        #region Fields
        /// <summary>
        /// Virtual root of the folder tree and the fallback for SelectedNode; SaveMasterPage and
        /// the parser paths repeat the same folder as a literal, so changing this alone would split
        /// them.
        /// </summary>
        private const string FOLDERTREEPATH = "~/App_Master";

        public event CommandEventHandler Cancel;
        public event CommandEventHandler Upload;
        private RadUpload uploader;
        private RadUpload addUpload;
        private TextBox tempNameTxt;
        private LinkButton backButton;
        private Telerik.FileManager.FileManager fileManager;
        private ManageFiles manageFiles;
        HtmlGenericControl questionDiv;
        /// <summary>
        /// Uploaded files reported by uploader_FileExists in the current request; the array is
        /// sized on the first report and filled in order through filesCount.
        /// </summary>
        UploadedFile[] _filesToOverwrite;
        /// <summary>
        /// Starts true for each new control instance; uploader_FileExists sets it to false, and
        /// uploadBut1_Command then skips creating the template.
        /// </summary>
        bool saveTemplate = true;
        int filesCount = 0;
        private string uploadMasterPageTemplate;
        private string uploadAdditionalFilesTemplate;
        private HtmlGenericControl errorMessage;
        /// <summary>
        /// Set by the upload handler on failure and shown by OnPreRender; as a plain field it holds
        /// text for the current request only.
        /// </summary>
        private string error;
        /// <summary>
        /// Text shown in the tools div when non-empty; the host sets it through SucceedMessage
        /// before rendering.
        /// </summary>
        private string succeed;
        private HtmlGenericControl succeedMessage;
        private HtmlGenericControl toolsDiv;
        #endregion

        #region Members
        /// <summary>
        /// Makes the control render its outer element as a div.
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        /// <summary>
        /// Physical path of the folder picked in the tree, stored in ViewState so it survives
        /// postbacks.
        /// </summary>
        private string SelectedNode
        {
            get
            {
                // With nothing selected yet, the tree root's physical path is used, so folder and
                // file actions target ~/App_Master itself.
                if (ViewState["selectedNode"] == null) return Page.Server.MapPath(FOLDERTREEPATH);
                else return (string)ViewState["selectedNode"];
            }
            set { ViewState["selectedNode"] = value; }
        }

        /// <summary>
        /// Path of a user control template passed to Page.LoadTemplate; when set, it replaces the
        /// built-in master-page form and must contain a TextBox "templateName" and a RadUpload
        /// "masterPageUploader".
        /// </summary>
        public string UploadMasterPageTemplate
        {
            get { return uploadMasterPageTemplate; }
            set { uploadMasterPageTemplate = value; }
        }

        /// <summary>
        /// Optional second template, used only when UploadMasterPageTemplate is also set; it must
        /// contain "addFolder", "deleteFolder", "uploadFilesLink", "additionalFilesUpload" and
        /// "foldersPlaceHolder".
        /// </summary>
        public string UploadAdditionalFilesTemplate
        {
            get { return uploadAdditionalFilesTemplate; }
            set { uploadAdditionalFilesTemplate = value; }
        }

        public string SucceedMessage
        {
            get { return this.succeed; }
            set { this.succeed = value; }
        }

        /// <summary>
        /// Created on first use and reused for the rest of the request.
        /// </summary>
        private FileManager.FileManager FileManager
        {
            get
            {
                if (fileManager == null) fileManager = new FileManager.FileManager();
                return fileManager;
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Builds the fixed header (success area, error paragraph, back button, FAQ) and then
        /// either the custom or the default form inside mainDiv. Both branches set tempNameTxt,
        /// uploader and normally addUpload and manageFiles, which the handlers below read without
        /// null checks.
        /// </summary>
        protected override void  CreateChildControls()
	    {
            this.CssClass = "wrapper sm";

            toolsDiv = new HtmlGenericControl("div");
            toolsDiv.Attributes.Add("class", "ToolsAll");
            this.Controls.Add(toolsDiv);

            succeedMessage = new HtmlGenericControl("p");

            toolsDiv.Controls.Add(succeedMessage);

            //error message
            errorMessage = new HtmlGenericControl("p");
            errorMessage.Attributes.Add("class", "messageP");
            this.Controls.Add(errorMessage);

            //tooltip actions
            HtmlGenericControl toolActions = new HtmlGenericControl("div");
            toolActions.Attributes.Add("class", "ItemTools");
            this.Controls.Add(toolActions);

            backButton = new LinkButton();
            backButton.Text = Messages.CancelGoBack;
            backButton.CssClass = "actions back";
            backButton.Command += new CommandEventHandler(backButton_Command);
            toolActions.Controls.Add(backButton);

            //faq
            HtmlGenericControl faq = new HtmlGenericControl("div");
            faq.Attributes.Add("class", "info");
            this.Controls.Add(faq);
            faq.InnerHtml = Messages.TemplateUploadFAQs;

            //Main div
            HtmlGenericControl mainDiv = new HtmlGenericControl("div");
            mainDiv.ID = "mainDiv";
            mainDiv.Attributes.Add("class", "mainForm");
            this.Controls.Add(mainDiv);

            #region custom templates
            // The custom branch wins whenever a master-page template path is given; the default
            // layout is built only when it is null or empty.
            if (!string.IsNullOrEmpty(UploadMasterPageTemplate))
            {
                ITemplate itemTemplate = this.Page.LoadTemplate(this.UploadMasterPageTemplate);
                itemTemplate.InstantiateIn(mainDiv);

                // Every button in the first template is wired to the master-page upload. The list
                // is taken before the second template is instantiated, so buttons from that
                // template get only their own explicit handlers.
                IList<Control> controls = ControlHelper.GetChildControls(mainDiv, typeof(IButtonControl));
                foreach (Control btn in controls)
                    ((IButtonControl)btn).Command += new CommandEventHandler(uploadBut1_Command);

                //Get templateName textbox
                tempNameTxt = ControlHelper.GetChildControl<TextBox>(mainDiv, "templateName");

                //Get uploader control
                uploader = ControlHelper.GetChildControl<RadUpload>(mainDiv, "masterPageUploader");
                // In this branch questionDiv and the Yes/No buttons are never created, so
                // uploader_FileExists checks questionDiv for null.
                uploader.FileExists += new UploadedFileEventHandler(uploader_FileExists);

                // Without this second template, manageFiles and addUpload stay null in the custom
                // branch.
                if (!string.IsNullOrEmpty(UploadAdditionalFilesTemplate))
                {
                    ITemplate itemTemplate2 = this.Page.LoadTemplate(this.UploadAdditionalFilesTemplate);
                    itemTemplate2.InstantiateIn(mainDiv);

                    LinkButton but1 = ControlHelper.GetChildControl<LinkButton>(mainDiv, "addFolder");
                    but1.Command += new CommandEventHandler(addNewFolder_Command);

                    LinkButton but2 = ControlHelper.GetChildControl<LinkButton>(mainDiv, "deleteFolder");
                    but2.Command += new CommandEventHandler(deleteButton_Command);

                    addUpload = ControlHelper.GetChildControl<RadUpload>(mainDiv, "additionalFilesUpload");

                    LinkButton but3 = ControlHelper.GetChildControl<LinkButton>(mainDiv, "uploadFilesLink");
                    but3.Command += new CommandEventHandler(uploadBut2_Command);

                    //Get folders place holder
                    PlaceHolder foldersPlaceHolder = ControlHelper.GetChildControl<PlaceHolder>(mainDiv, "foldersPlaceHolder");
                    
                    // Shows folders only; the picked folder reaches SelectedNode through
                    // manageFiles_SelectedFolderChanged.
                    manageFiles = new ManageFiles(FileManagerMode.Folders);
                    manageFiles.ID = "manageFilesControl";

                    //Setting the root folder to showing directory
                    manageFiles.RootFolder = new DirectoryInfo(this.Page.Server.MapPath(FOLDERTREEPATH));
                    manageFiles.SelectedFolderChanged +=new FileSystemEventHandler(manageFiles_SelectedFolderChanged);

                    foldersPlaceHolder.Controls.Add(manageFiles);
                }
            }
            #endregion
            else
            {
                #region default templates
                // The default layout has two fieldsets: the master page with its name and save
                // button, then the folder tree with the related-files uploader.
                HtmlGenericControl fieldset1 = new HtmlGenericControl("fieldset");
                mainDiv.Controls.Add(fieldset1);

                HtmlGenericControl legend1 = new HtmlGenericControl("legend");
                legend1.InnerText = Messages.UploadMasterPage;
                fieldset1.Controls.Add(legend1);

                HtmlGenericControl ol1 = new HtmlGenericControl("ol");
                fieldset1.Controls.Add(ol1);

                HtmlGenericControl li1 = new HtmlGenericControl("li");
                li1.Attributes.Add("class", "selMaster");
                ol1.Controls.Add(li1);

                HtmlGenericControl p = new HtmlGenericControl("p");
                p.InnerText = Messages.UploadPath;
                li1.Controls.Add(p);

                FieldLabel fieldTemplateName = new FieldLabel();
                fieldTemplateName.Text = Messages.TemplateName;
                li1.Controls.Add(fieldTemplateName);

                tempNameTxt = new TextBox();
                tempNameTxt.ID = "templateName";
                li1.Controls.Add(tempNameTxt);

                // Links the label to the textbox by ID, so the ID must be set first.
                fieldTemplateName.TargetID = tempNameTxt.ID;

                HtmlGenericControl li2 = new HtmlGenericControl("li");
                    
                ol1.Controls.Add(li2);

                uploader = new RadUpload();
                uploader.ID = "masterPageUploader";
                // Hides the uploader's extra controls; only OverwriteExistingFiles = false below
                // makes an existing file raise FileExists.
                uploader.ControlObjectsVisibility = ControlObjectsVisibility.None;
                uploader.SkinsPath = "~/Admin/Common/Skins/Upload";
                uploader.Skin = "Sitefinity";

                uploader.FileExists += new UploadedFileEventHandler(uploader_FileExists);
                uploader.OverwriteExistingFiles = false;
                li2.Controls.Add(uploader);

                // Save master page button
                HtmlGenericControl li3 = new HtmlGenericControl("li");
                
                li3.Attributes.Add("class", "but");
                ol1.Controls.Add(li3);

                LinkButton but1 = new LinkButton();
                but1.CssClass = "CmsButLeft ok";
                but1.Command += new CommandEventHandler(uploadBut1_Command);
                li3.Controls.Add(but1);

                HtmlGenericControl strong1 = new HtmlGenericControl("strong");
                strong1.Attributes.Add("class", "CmsButRight light");
                strong1.InnerText = Messages.UploadMasterPage;
                but1.Controls.Add(strong1);

                HtmlGenericControl divSave = new HtmlGenericControl("div");
                divSave.Attributes.Add("class", "bottom");
                mainDiv.Controls.Add(divSave);

                HtmlGenericControl divSave2 = new HtmlGenericControl("div");
                divSave.Controls.Add(divSave2);

                questionDiv = new HtmlGenericControl("div");
                questionDiv.Style.Add(HtmlTextWriterStyle.Position, "relative");
                // Shown only after uploader_FileExists reports an existing file; the Yes and No
                // buttons both just hide it again.
                questionDiv.Visible = false;
                mainDiv.Controls.Add(questionDiv);

                LinkButton yesButton = new LinkButton();
                yesButton.Text = Messages.Yes;
                yesButton.Command += new CommandEventHandler(yesButton_Command);
                questionDiv.Controls.Add(yesButton);

                LinkButton noButton = new LinkButton();
                noButton.Text = Messages.No;
                noButton.Command += new CommandEventHandler(noButton_Command);
                questionDiv.Controls.Add(noButton);
                #region Additional files

                HtmlGenericControl fieldset2 = new HtmlGenericControl("fieldset");
                fieldset2.Attributes.Add("class", "rel");
                mainDiv.Controls.Add(fieldset2);

                HtmlGenericControl legend2 = new HtmlGenericControl("legend");
                fieldset2.Controls.Add(legend2);

                legend2.Controls.Add(new LiteralControl(Messages.UploadRelatedFiles));

                HtmlGenericControl span = new HtmlGenericControl("span");
                span.InnerText = Messages.ImagesCss;
                legend2.Controls.Add(span);

                HtmlGenericControl ol2 = new HtmlGenericControl("ol");
                fieldset2.Controls.Add(ol2);

                HtmlGenericControl li4 = new HtmlGenericControl("li");
                li4.Attributes.Add("class", "uplTree");
                ol2.Controls.Add(li4);

                HtmlGenericControl head1 = new HtmlGenericControl("h3");
                head1.InnerText = Messages.SelectFolder;
                li4.Controls.Add(head1);

                // Ajax panel holding the folder buttons and the tree, so the folder actions sit
                // together with the tree they change.
                RadAjaxPanel foldersDiv = new RadAjaxPanel();
                li4.Controls.Add(foldersDiv);

                HtmlGenericControl templatesToolsDiv = new HtmlGenericControl("div");
                templatesToolsDiv.Attributes.Add("class", "templatesTools");
                foldersDiv.Controls.Add(templatesToolsDiv);

                HtmlGenericControl templateUl = new HtmlGenericControl("ul");
                templatesToolsDiv.Controls.Add(templateUl);

                HtmlGenericControl liDuplicate = new HtmlGenericControl("li");
                liDuplicate.Attributes.Add("class", "duplicate");
                templateUl.Controls.Add(liDuplicate);

                LinkButton but4 = new LinkButton();
                but4.Text = Messages.AddNewFolder;
                but4.Command += new CommandEventHandler(addNewFolder_Command);
                liDuplicate.Controls.Add(but4);

                HtmlGenericControl liDelete = new HtmlGenericControl("li");
                liDelete.Attributes.Add("class", "tempDelete");
                templateUl.Controls.Add(liDelete);

                LinkButton but2 = new LinkButton();
                but2.ToolTip = Messages.DeleteFolderTooltip;
                but2.Text = Messages.DeleteFolder;
                but2.Command += new CommandEventHandler(deleteButton_Command);
                liDelete.Controls.Add(but2);

                HtmlGenericControl foldersDiv2 = new HtmlGenericControl("div");
                foldersDiv2.Attributes.Add("class", "folders");
                foldersDiv.Controls.Add(foldersDiv2);
                
                manageFiles = new ManageFiles(FileManagerMode.Folders);
                manageFiles.ID = "manageFilesControl";

                //Setting the root folder to showing directory
                manageFiles.RootFolder = new DirectoryInfo(this.Page.Server.MapPath(FOLDERTREEPATH));
                manageFiles.SelectedFolderChanged += new FileSystemEventHandler(manageFiles_SelectedFolderChanged);

                foldersDiv2.Controls.Add(manageFiles);

                //right panel
                HtmlGenericControl li5 = new HtmlGenericControl("li");
                li5.Attributes.Add("class", "uplFiles");
                ol2.Controls.Add(li5);

                HtmlGenericControl head2 = new HtmlGenericControl("h3");
                head2.InnerText = Messages.SelectAdditionalFiles;
                li5.Controls.Add(head2);

                HtmlGenericControl div1 = new HtmlGenericControl("div");
                div1.Attributes.Add("class", "uplFilesSel");
                li5.Controls.Add(div1);

                // Related-files uploader read by uploadBut2_Command; it saves with overwrite on,
                // so existing files are replaced without asking.
                addUpload = new RadUpload();
                div1.Controls.Add(addUpload);

                //UPLOAD button
                LinkButton but5 = new LinkButton();
                but5.CssClass = "CmsButLeft ok";
                but5.Command += new CommandEventHandler(uploadBut2_Command);
                li5.Controls.Add(but5);

                HtmlGenericControl strong2 = new HtmlGenericControl("strong");
                strong2.Attributes.Add("class", "CmsButRight light");
                strong2.InnerText = Messages.UploadFiles;
                but5.Controls.Add(strong2);


                HtmlGenericControl li6 = new HtmlGenericControl("li");
                li6.Attributes.Add("class", "clear");
                ol2.Controls.Add(li6);
                #endregion

                HtmlGenericControl div2 = new HtmlGenericControl("div");
                div2.Attributes.Add("class", "bottom");
                mainDiv.Controls.Add(div2);

                HtmlGenericControl div3 = new HtmlGenericControl("div");
                div2.Controls.Add(div3);
            }
            #endregion
	    }

        /// <summary>
        /// Runs after the postback event handlers, so text set in error or succeed during this
        /// request is shown. Each message is hidden when its text is null or empty.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (string.IsNullOrEmpty(error)) errorMessage.Visible = false;
            else
            {
                errorMessage.Visible = true;
                errorMessage.InnerText = error;
            }

            if (!string.IsNullOrEmpty(succeed))
            {
                this.toolsDiv.Visible = true;
                this.succeedMessage.InnerText = this.SucceedMessage;
            }
            else
            {
                toolsDiv.Visible = false;
            }
        }

        /// <summary>
        /// Back button only passes its arguments on to the Cancel event.
        /// </summary>
        void backButton_Command(object sender, CommandEventArgs e)
        {
            OnCancel(e);
        }

        void noButton_Command(object sender, CommandEventArgs e)
        {
            questionDiv.Visible = false;
        }

        void yesButton_Command(object sender, CommandEventArgs e)
        {
            questionDiv.Visible = false;
        }

        private void addUpload_FileExists(object sender, UploadedFileEventArgs e)
        {
        }

        /// <summary>
        /// Event handler used to get the selected folder.
        /// </summary>
        private void manageFiles_SelectedFolderChanged(object source, FileSystemEventArgs e)
        {
            SelectedNode = e.Path;
        }


        /// <summary>
        /// Event handler for Delete directory button
        /// </summary>
        private void deleteButton_Command(object sender, CommandEventArgs e)
        {
            // Guards against deleting the tree root; only an exact string match with the mapped
            // root path counts as the root.
            if (SelectedNode != Page.Server.MapPath(FOLDERTREEPATH))
            {
                this.FileManager.DeleteDirectory(new DirectoryInfo(SelectedNode));

                //refresh manageFiles control
                manageFiles.SelectedFolder = manageFiles.SelectedFolder.Parent;
                manageFiles.Refresh();
            }
        }

        /// <summary>
        /// Event handler for Add new folder button
        /// </summary>
        private void addNewFolder_Command(object sender, CommandEventArgs e)
        {
            // Creates a folder named "NewFolder" inside the selected folder, or inside the root
            // when nothing is selected.
            this.FileManager.CreateNewFolder(SelectedNode, "NewFolder");

            //refresh manageFiles control
            manageFiles.Refresh();
        }

        /// <summary>
        /// Saves each file from the related-files uploader into the selected folder under its own
        /// name, overwriting existing files, then raises Upload. With no files, only the event is
        /// raised.
        /// </summary>
        void uploadBut2_Command(object sender, CommandEventArgs e)
        {
            foreach (UploadedFile file in addUpload.UploadedFiles)
            {
                file.SaveAs(Path.Combine(SelectedNode, file.GetName()), true);
            }

            OnUpload(e);
        }

        /// <summary>
        /// Creates the page template. The master file is saved first, and an empty list of saved
        /// names sets an error and returns without raising Upload. Otherwise the template is
        /// committed, joined again with its MasterPage set to the first saved name, committed again
        /// and parsed. Upload is raised whenever no error return happens, including when
        /// saveTemplate is false and nothing is created.
        /// </summary>
        void uploadBut1_Command(object sender, CommandEventArgs e)
        {
            if (saveTemplate)
            {
                //Creating the new template
                CmsManager manager = new CmsManager();
                PageTemplate template = manager.CreateTemplate();
                template.Name = tempNameTxt.Text;

                // Only fileNames[0] is used below; with two saved files, say "a.master" and
                // "b.master", the template points to "a.master".
                IList<string> fileNames = SaveMasterPage();
                if (fileNames.Count == 0)
                {
                    error = Messages.NotSelectedMasterPage;
                    return;
                }

                //first save the template, to get its Id:
                try
                {
                    // Commit errors of type ArgumentException, such as from the template name,
                    // become the shown error and stop the upload.
                    manager.Transaction.Commit();
                }
                catch (ArgumentException ex)
                {
                    error = ex.Message;
                    return;
                }

                //now save the masterpage, after we have actualy saved template:
                try
                {
                    manager.Transaction.Join(template);
                    // Catching ArgumentOutOfRangeException covers the index into fileNames.
                    template.MasterPage = fileNames[0];
                    manager.Transaction.Commit();
                }
                catch (ArgumentOutOfRangeException)
                {
                    error = Messages.NotSelectedMasterPage;
                    return;
                }

                //parser the masterpage:
                AspxParser parser = new AspxParser(new FileInfo(Page.MapPath("~/App_Master/" + fileNames[0])));
                parser.ParseMaster(template, this.Page, "~/App_Master/" + fileNames[0]);

                parser.ClearContentHolders(Page.MapPath("~/App_Master/" + fileNames[0]));
            }
            OnUpload(e);
		}

        /// <summary>
        /// Handles an upload that would replace an existing master file. Example: three files
        /// posted and two already exist gives an array of length 3 with slots 0 and 1 filled and
        /// filesCount ending at 2. Any call also sets saveTemplate to false and shows the Yes/No
        /// question in the default layout.
        /// </summary>
        void uploader_FileExists(object sender, UploadedFileEventArgs e)
        {
            if (_filesToOverwrite == null)
            {
                filesCount = 0;
                _filesToOverwrite = new UploadedFile[((RadUpload)sender).UploadedFiles.Count];
            }

            saveTemplate = false;
            if (questionDiv != null) questionDiv.Visible = true;
            _filesToOverwrite[filesCount++] = e.UploadedFile;
        }

        /// <summary>
        /// Saves the master uploader's files into the physical ~/App_Master folder and returns the
        /// saved names. The caller adds the "~/App_Master/" prefix itself, so these names are taken
        /// to be relative to that folder.
        /// </summary>
        private IList<string> SaveMasterPage()
        {
            string masterPath = Page.Server.MapPath("~/App_Master/");

            DirectoryInfo destinationDirectory = new DirectoryInfo(masterPath);
            return this.FileManager.UploadFiles(destinationDirectory,uploader);            
        }

        protected void OnCancel(CommandEventArgs e)
        {
            // Raises Cancel only when something has subscribed, with this control as the sender.
            if (Cancel != null) Cancel(this, e);
        }

        protected void OnUpload(CommandEventArgs e)
        {
            // Raises Upload the same way; both upload handlers end here when they succeed.
            if (Upload != null) Upload(this, e);
        }
        #endregion
    }
}
