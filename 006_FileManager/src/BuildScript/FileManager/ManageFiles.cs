/*
 * A web server control that browses and edits the folders and files under a root directory on the
 * server, in one of three layouts picked by its mode: a folder tree alone, a files grid with a
 * toolbar and a context menu, or an upload form with an optional upload history.
 * CreateChildControls builds the layout for the current mode and then calls Refresh, which binds
 * the grid, tree and breadcrumb to SelectedFolderName. The selected folder and the mode travel
 * between postbacks in control state. The root path, skin, clipboard, row being edited and upload
 * history travel in view state. Tree, grid, menu and toolbar handlers call into FileManager, then
 * either move the selection, which refreshes the control and raises SelectedFolderChanged, or
 * rebind the changed folder through RaiseFolderStructureChanged. Exceptions from file operations
 * are caught and collected, and OnPreRender shows them in one error paragraph.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Telerik.FileManager.Resources;
using Telerik.WebControls;

namespace Telerik.FileManager
{
    /// <summary>
    /// Implements IPostBackEventHandler so the rename text box's onblur script, built in
    /// OnPreRender with the argument "Rename", posts back straight to RaisePostBackEvent.
    /// </summary>
    public class ManageFiles : CompositeControl, IPostBackEventHandler
    {
        /// <summary>
        /// Keys into the control's shared Events list. Each event has its own object identity, so
        /// add, remove and the On methods all look up the same handler chain by reference.
        /// </summary>
        private static readonly object EventItemDeleted = new object();
        private static readonly object EventItemCreated = new object();
        private static readonly object EventItemRenamed = new object();
        private static readonly object EventSelectedFolderChanged = new object();
        private static readonly object EventClipboardChanged = new object();
        private static readonly object EventNewFolderCreated = new object();
        private static readonly object EventFolderChanged = new object();

        /// <summary>
        /// Created only by CreateFoldersTreeInternal, so it stays null when no folder tree is
        /// shown; Refresh and RaiseFolderStructureChanged check for that before touching it.
        /// </summary>
        private RadTreeView tree;
        /// <summary>
        /// Exists only in Grid mode, together with filesSource, tbUpdatedItemName and contextMenu.
        /// </summary>
        private RadGrid grid;
        private RadMenu contextMenu;
        private RadMenu treeContextMenu;
        /// <summary>
        /// In-place rename editor. It is never added to the control tree here; grid_ItemDataBound
        /// moves it into the Name cell of the row being edited.
        /// </summary>
        private TextBox tbUpdatedItemName;
        private FileSystemDataSource filesSource;
        /// <summary>
        /// Hidden input holding what the page posts back about where a context menu was opened:
        /// contextMenu_ItemClick reads it as a grid row index and treeContextMenu_ItemClick as a
        /// tree node value.
        /// </summary>
        private HtmlInputHidden contextMenuRow;
        private RadUpload uploader;
        private FileManagerVisualization visualization;
        private HtmlGenericControl toolbar;
        private HtmlGenericControl uploadPanel;
        private HtmlGenericControl title;
        private Repeater breadcrumb;
        private Repeater uploadedHistory;
        private HtmlGenericControl messageControl;
        private HtmlGenericControl historyPanel;
        private FileManagerMode mode = FileManagerMode.Grid;
        private PlaceHolder foldersTreeHolder;

        /// <summary>
        /// Stays null until the first AddError call; OnPreRender uses null against non-null to
        /// decide whether the error paragraph is shown.
        /// </summary>
        private List<string> errors;

        /// <summary>
        /// Saved in control state. A null or empty value means the root folder, as the
        /// SelectedFolderName getter falls back to RootFolderPath.
        /// </summary>
        private string selectedFolderName;
        /// <summary>
        /// Filled on the first read of SelectedFolderUrl and then reused.
        /// </summary>
        private string selectedFolderUrl;
        /// <summary>
        /// Entry 0 is the source folder and the rest are item names inside it. An empty array means
        /// it has not yet been loaded from view state in this request.
        /// </summary>
        private string[] clipBoard = new string[0];

        /// <summary>
        /// Upload history keyed by the slash-joined folder path from SelectedFolderUrl; each value
        /// holds the file names uploaded into that folder.
        /// </summary>
        private Dictionary<string, string[]> uploadedFiles;
        private FileManager fileManager;


        #region C-tors
        public ManageFiles()
        {
            this.mode = FileManagerMode.Grid;
        }
        /// <summary>
        /// Stores the folder as given, without the Directory.Exists check of the SelectedFolderName
        /// setter, and raises no event.
        /// </summary>
        public ManageFiles(string selectedFolderName)
        {
            this.selectedFolderName = selectedFolderName;
            this.mode = FileManagerMode.Grid;
        }
        /// <summary>
        /// The only way to start in Upload or None mode; the other constructors always start in
        /// Grid mode.
        /// </summary>
        public ManageFiles(FileManagerMode mode)
        {
            this.mode = mode;
        }
        #endregion


        #region Events
        [Category("Action")]
        public event FileSystemEventHandler ItemDeleted
        {
            add { this.Events.AddHandler(EventItemDeleted, value); }
            remove { this.Events.RemoveHandler(EventItemDeleted, value); }
        }
        [Category("Action")]
        public event FileSystemEventHandler ItemCreated
        {
            add { this.Events.AddHandler(EventItemCreated, value); }
            remove { this.Events.RemoveHandler(EventItemCreated, value); }
        }
        [Category("Action")]
        public event FileSystemEventHandler ItemRenamed
        {
            add { this.Events.AddHandler(EventItemRenamed, value); }
            remove { this.Events.RemoveHandler(EventItemRenamed, value); }
        }
        [Category("Action")]
        public event FileSystemEventHandler SelectedFolderChanged
        {
            add { this.Events.AddHandler(EventSelectedFolderChanged, value); }
            remove { this.Events.RemoveHandler(EventSelectedFolderChanged, value); }
        }
        [Category("Action")]
        public event FileSystemEventHandler FolderChanged
        {
            add { this.Events.AddHandler(EventFolderChanged, value); }
            remove { this.Events.RemoveHandler(EventFolderChanged, value); }
        }
        [Category("Action")]
        public event EventHandler ClipboardChanged
        {
            add { this.Events.AddHandler(EventClipboardChanged, value); }
            remove { this.Events.RemoveHandler(EventClipboardChanged, value); }
        }
        [Category("Action")]
        public event FileSystemEventHandler NewFolderCreated
        {
            add { this.Events.AddHandler(EventNewFolderCreated, value); }
            remove { this.Events.RemoveHandler(EventNewFolderCreated, value); }
        }

        /// <summary>
        /// Each On method fetches the delegate stored under its key and calls it only when a
        /// handler is subscribed, so raising an event with no listeners does nothing.
        /// </summary>
        protected virtual void OnItemDeleted(FileSystemEventArgs e)
        {
            FileSystemEventHandler handler = (FileSystemEventHandler)this.Events[EventItemDeleted];
            if (handler != null)
            {
                handler(this, e);
            }
        }
        protected virtual void OnItemCreated(FileSystemEventArgs e)
        {
            FileSystemEventHandler handler = (FileSystemEventHandler)this.Events[EventItemCreated];
            if (handler != null)
            {
                handler(this, e);
            }
        }
        protected virtual void OnItemRenamed(FileSystemEventArgs e)
        {
            FileSystemEventHandler handler = (FileSystemEventHandler)this.Events[EventItemRenamed];
            if (handler != null)
            {
                handler(this, e);
            }
        }
        protected virtual void OnSelectedFolderChanged(FileSystemEventArgs e)
        {
            FileSystemEventHandler handler = (FileSystemEventHandler)this.Events[EventSelectedFolderChanged];
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>
        /// Differs from the other On methods only in using a plain EventHandler, as
        /// ClipboardChanged carries no path.
        /// </summary>
        protected virtual void OnClipboardChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)this.Events[EventClipboardChanged];
            if (handler != null)
            {
                handler(this, e);
            }
        }
        protected virtual void OnNewFolderCreated(FileSystemEventArgs e)
        {
            FileSystemEventHandler handler = (FileSystemEventHandler)this.Events[EventNewFolderCreated];
            if (handler != null)
            {
                handler(this, e);
            }
        }
        protected virtual void OnFolderChanged(FileSystemEventArgs e)
        {
            FileSystemEventHandler handler = (FileSystemEventHandler)this.Events[EventFolderChanged];
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Created on first use and kept for the life of this control instance.
        /// </summary>
        public FileManager FileManager
        {
            get
            {
                if(this.fileManager == null)
                {
                    this.fileManager = new FileManager();
                }

                return this.fileManager;
            }
        }

        /// <summary>
        /// Builds a new DirectoryInfo from RootFolderPath on each read; the setter stores only the
        /// full path.
        /// </summary>
        public DirectoryInfo RootFolder
        {
            get { return new DirectoryInfo(this.RootFolderPath); }
            set { this.RootFolderPath = value.FullName; }
        }

        [Category("Behavior")]
        public string RootFolderPath
        {
            // Falls back to the physical path of the web application root. The trailing separator
            // is trimmed so the string comparisons against DirectoryInfo.FullName in FillList,
            // BindBreadcrumb and btnFolderUp_Click can match.
            get
            {
                object value = ViewState["RootFolderPath"];
                if (value != null)
                {
                    return (string)value;
                }
                else
                {
                    return System.Web.Hosting.HostingEnvironment.MapPath(HttpContext.Current.Request.ApplicationPath).TrimEnd(new char[] { '\\', '/' });
                }
            }
            set
            {
                // Trailing slashes are trimmed here too: "C:\site\" is stored as "C:\site".
                ViewState["RootFolderPath"] = value.TrimEnd(new char[] { '\\', '/' });
            }
        }

        public DirectoryInfo SelectedFolder
        {
            get { return new DirectoryInfo(this.SelectedFolderName); }
            set { this.SelectedFolderName = value.FullName; }
        }

        /// <summary>
        /// The getter falls back to the root when nothing is selected. The setter ignores paths
        /// that do not exist and values equal to the current one; a real change refreshes the child
        /// controls and raises SelectedFolderChanged.
        /// </summary>
        public string SelectedFolderName
        {
            get
            {
                if (!String.IsNullOrEmpty(this.selectedFolderName))
                    return this.selectedFolderName;
                return this.RootFolderPath;
            }
            set
            {
                if (Directory.Exists(value))
                {
                    if (this.selectedFolderName != value)
                    {
                        this.selectedFolderName = value;
                        this.RaiseSelectedFolderChanged();
                    }
                }
            }
        }
        /// <summary>
        /// Joins the folder names from the root down to the selection: with root "C:\site" and
        /// selection "C:\site\images\icons", FillList yields site, images, icons, giving
        /// "site/images/icons". The result keys the upload history.
        /// </summary>
        private string SelectedFolderUrl
        {
            get
            {
                if (string.IsNullOrEmpty(this.selectedFolderUrl))
                {
                    List<string> values = new List<string>();
                    DirectoryInfo folder = this.SelectedFolder;
                    this.FillList(folder, values);
                    this.selectedFolderUrl = String.Join("/", values.ToArray());
                }

                return this.selectedFolderUrl;
            }
        }

        /// <summary>
        /// Reads the rows selected in the grid and skips those whose Icon cell holds "folder" in
        /// any letter case, so it returns file names only, without paths. It needs Grid mode, since
        /// grid is null otherwise.
        /// </summary>
        public string[] SelectedFiles
        {
            get
            {
                ArrayList selectedFiles = new ArrayList();
                foreach (GridDataItem item in grid.SelectedItems)
                {
                    if (!item["Icon"].Text.Equals("folder", StringComparison.OrdinalIgnoreCase))
                        selectedFiles.Add(item["Name"].Text);
                }
                return (string[])selectedFiles.ToArray(typeof(string));
            }
        }

        [Category("Appearance")]
        public string Skin
        {
            // Falls back to a built-in skin name when none is set; the value picks the folder of
            // stylesheets and icons used by every child control.
            get
            {
                object value = ViewState["Skin"];
                if (value != null)
                {
                    return (string)value;
                }

                return "Sitefinity";
            }
            set
            {
                ViewState["Skin"] = value;
            }
        }

        [NotifyParentProperty(true)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Category("Appearance")]
        public virtual FileManagerVisualization Visualization
        {
            // Created on first read. If the control already tracks view state, the new object
            // starts tracking too, so settings changed after creation are saved with the page.
            get
            {
                if (this.visualization == null)
                {
                    this.visualization = new FileManagerVisualization();

                    if (this.IsTrackingViewState)
                    {
                        ((IStateManager)this.visualization).TrackViewState();
                    }
                }
                return this.visualization;
            }
        }

        /// <summary>
        /// Read-only; a mode change goes through ChangeMode, which rebuilds the child controls.
        /// </summary>
        public FileManagerMode Mode
        {
            get { return this.mode; }
        }
        #endregion

        #region Control overrides

        /// <summary>
        /// Registering for control state makes SaveControlState and LoadControlState run even when
        /// view state is turned off.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            if (this.Page != null)
                this.Page.RegisterRequiresControlState(this);
        }

        /// <summary>
        /// The array order is a contract with LoadControlState: index 0 is the selected folder and
        /// index 1 is the mode.
        /// </summary>
        protected override object SaveControlState()
        {
            return new object[] { selectedFolderName, mode};
        }
        protected override void LoadControlState(object savedState)
        {
            object[] values = (object[])savedState;
            this.selectedFolderName = (string)values[0];
            this.mode = (FileManagerMode)values[1];
        }

        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Div;
            }
        }

        /// <summary>
        /// When no CssClass is set, one is built from the skin and stored: Skin "Blue" gives
        /// "FileManager_Blue". This override writes that class attribute.
        /// </summary>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (String.IsNullOrEmpty(this.CssClass))
                this.CssClass = "FileManager" + "_" + Skin;

            writer.AddAttribute(HtmlTextWriterAttribute.Class, this.CssClass);
        }

        /// <summary>
        /// Controls are cleared first because ChangeMode and btnUpload_Click rebuild the layout
        /// through RecreateChildControls. The hidden input and the error paragraph exist in every
        /// mode.
        /// </summary>
        protected override void CreateChildControls()
        {
            this.Controls.Clear();

            contextMenuRow = new HtmlInputHidden();
            contextMenuRow.ID = "contextMenuRow";
            this.Controls.Add(contextMenuRow);

            messageControl = new HtmlGenericControl("p");
            messageControl.Attributes.Add("class", "Error");
            messageControl.Visible = false;
            this.Controls.Add(messageControl);

            if (mode == FileManagerMode.None)
            {
                this.Controls.Add(this.CreateFoldersTreeInternal());
            }
            else
            {
                // The grid or upload UI goes into a separate grid pane beside the tree pane when
                // the tree is shown, and directly into this control otherwise.
                Control container = null;
                if (Visualization.DisplayFolderTree)
                {
                    HtmlGenericControl treePane = new HtmlGenericControl("div");
                    treePane.Attributes.Add("class", "treePane");
                    treePane.Controls.Add(this.CreateFoldersTreeInternal());
                    this.Controls.Add(treePane);

                    HtmlGenericControl gridPane = new HtmlGenericControl("div");
                    gridPane.Attributes.Add("class", "gridPane");
                    this.Controls.Add(gridPane);
                    container = gridPane;
                }
                else
                {
                    container = this;
                }

                title = new HtmlGenericControl("div");
                title.Attributes.Add("class", "ContorlPanelTitle");
                container.Controls.Add(title);

                // The breadcrumb lists the ancestor folders as links; its footer prints the
                // current folder's name, as BindBreadcrumb leaves the current folder out of the
                // list.
                breadcrumb = new Repeater();
                breadcrumb.ItemTemplate = new BreadcrumbItemTemplate();
                breadcrumb.SeparatorTemplate = new BreadcrumbSeparatorTemplate();
                breadcrumb.FooterTemplate = new BreadcrumbFooterTemplate(this);
                breadcrumb.ItemCommand += new RepeaterCommandEventHandler(this.breadcrumb_ItemCommand);
                title.Controls.Add(breadcrumb);


                if (mode == FileManagerMode.Grid)
                {
                    // The data source is added directly to this control so the grid can find it
                    // through DataSourceID. Refresh later sets its FullName to the selected
                    // folder.
                    filesSource = new FileSystemDataSource();
                    filesSource.ID = "filesSource";
                    this.Controls.Add(filesSource);
                    tbUpdatedItemName = new TextBox();
                    tbUpdatedItemName.ID = "text_box";

                    toolbar = new HtmlGenericControl("div");
                    toolbar.Attributes.Add("class", "ToolsAll");
                    container.Controls.Add(toolbar);

                    LinkButton goUp = new LinkButton();
                    goUp.CssClass = "folderUp";
                    goUp.Click += new EventHandler(this.btnFolderUp_Click);
                    toolbar.Controls.Add(goUp);
                    HtmlGenericControl strongGoUp = new HtmlGenericControl("strong");
                    strongGoUp.InnerText = Messages.FolderUp;
                    goUp.Controls.Add(strongGoUp);

                    LinkButton upload = new LinkButton();
                    upload.CssClass = "upload";
                    upload.Click += new EventHandler(this.btnUploadFile_Click);
                    toolbar.Controls.Add(upload);
                    HtmlGenericControl strongUpload = new HtmlGenericControl("strong");
                    strongUpload.InnerText = Messages.UploadFiles;
                    upload.Controls.Add(strongUpload);

                    LinkButton newFolder = new LinkButton();
                    newFolder.CssClass = "newFolder";
                    HtmlGenericControl strongNewFolder = new HtmlGenericControl("strong");
                    strongNewFolder.InnerText = Messages.CreateNewFolder;
                    newFolder.Controls.Add(strongNewFolder);
                    newFolder.Click += new EventHandler(this.btnNewFolder_Click);
                    toolbar.Controls.Add(newFolder);

                    HtmlGenericControl instruct = new HtmlGenericControl("p");
                    instruct.Attributes.Add("class", "instruct");
                    instruct.InnerHtml = Messages.Instructions;
                    container.Controls.Add(instruct);

                    // The client event names refer to functions in the script resource registered
                    // in OnPreRender; that script drives the context menu.
                    grid = new RadGrid();
                    grid.ID = "FilesList";
                    grid.SkinsPath = "~/Admin/Common/Skins/Grid";
                    grid.Skin = this.Skin;
                    grid.BorderWidth = 0;
                    grid.EnableAJAX = false;
                    grid.MasterTableView.GridLines = GridLines.None;
                    grid.AutoGenerateColumns = false;
                    grid.AllowSorting = true;
                    grid.AllowPaging = true;
                    grid.PagerStyle.Mode = GridPagerMode.NextPrevAndNumeric;
                    grid.AllowMultiRowSelection = true;
                    grid.CellPadding = 3;
                    grid.ItemCommand += new GridCommandEventHandler(this.grid_ItemCommand);
                    grid.ItemDataBound += new GridItemEventHandler(grid_ItemDataBound);
                    grid.ClientSettings.Resizing.AllowColumnResize = true;
                    grid.ClientSettings.Resizing.AllowRowResize = false;
                    grid.ClientSettings.AllowColumnsReorder = false;
                    grid.ClientSettings.Selecting.AllowRowSelect = true;
                    grid.ClientSettings.ClientEvents.OnRowContextMenu = "OnFilesListContextClick";
                    grid.ClientSettings.ClientEvents.OnRowCreated = "OnFilesListRowCreated";
                    grid.ClientSettings.Selecting.EnableDragToSelectRows = false;
                    grid.ClientSettings.ApplyStylesOnClient = true;
                    grid.UseEmbeddedScripts = true;

                    grid.DataSourceID = filesSource.ID;

                    // The Icon column is bound to Extension. The code treats a value of "folder"
                    // as a directory and otherwise uses the text as the icon file name.
                    GridBoundColumn bcType = new GridBoundColumn();
                    bcType.DataField = "Extension";
                    bcType.UniqueName = "Icon";
                    bcType.HeaderStyle.Width = Unit.Pixel(30);
                    bcType.HeaderStyle.HorizontalAlign = HorizontalAlign.Center;
                    grid.Columns.Add(bcType);

                    GridBoundColumn bcName = new GridBoundColumn();
                    bcName.DataField = "Name";
                    bcName.UniqueName = "Name";
                    bcName.HeaderText = Messages.Column_Name;
                    grid.Columns.Add(bcName);

                    GridBoundColumn bcSize = new GridBoundColumn();
                    bcSize.DataField = "Size";
                    bcSize.UniqueName = "Size";
                    bcSize.HeaderText = Messages.Column_Size;
                    bcSize.HeaderStyle.Width = Unit.Pixel(60);
                    bcSize.ItemStyle.HorizontalAlign = HorizontalAlign.Right;
                    grid.Columns.Add(bcSize);

                    // Column order matters: CheckVisualization shows or hides this column as index
                    // 3 and the date column as index 4.
                    GridBoundColumn bcExtension = new GridBoundColumn();
                    bcExtension.DataField = "Extension";
                    bcExtension.UniqueName = "Extension";
                    bcExtension.HeaderText = Messages.Column_Type;
                    bcExtension.HeaderStyle.Width = Unit.Pixel(60);
                    bcExtension.HeaderStyle.HorizontalAlign = HorizontalAlign.Right;
                    bcExtension.ItemStyle.HorizontalAlign = HorizontalAlign.Right;
                    grid.Columns.Add(bcExtension);

                    GridBoundColumn bcDateModified = new GridBoundColumn();
                    bcDateModified.DataField = "DateModified";
                    bcDateModified.UniqueName = "DateModified";
                    bcDateModified.HeaderText = Messages.DateModified;
                    bcDateModified.DataFormatString = "{0:ddd, dd MMM yyyy HH:mm}";
                    bcDateModified.HeaderStyle.Width = Unit.Pixel(130);
                    bcDateModified.HeaderStyle.HorizontalAlign = HorizontalAlign.Left;
                    grid.Columns.Add(bcDateModified);

                    container.Controls.Add(grid);

                    // Created empty; FillContextMenus fills its items on every PreRender so Paste
                    // can appear or vanish with the clipboard.
                    contextMenu = new RadMenu();
                    contextMenu.ID = "gridContextMenu";
                    contextMenu.SkinsPath = "~/Admin/Common/Skins/Menu";
                    contextMenu.Skin = this.Skin;
                    contextMenu.ContextMenuElementID = "none";
                    contextMenu.IsContext = true;
                    contextMenu.ItemClick += new RadMenuEventHandler(this.contextMenu_ItemClick);
                    this.Controls.Add(contextMenu);
                }
                else if (mode == FileManagerMode.Upload)
                {
                    toolbar = new HtmlGenericControl("div");
                    toolbar.Attributes.Add("class", "ToolsAll");
                    container.Controls.Add(toolbar);

                    // A Go Back button in the toolbar; a second one with the same handler is
                    // created below the upload button.
                    LinkButton cancelUpload = new LinkButton();
                    cancelUpload.CssClass = "cmscclcmd";
                    cancelUpload.Text = Messages.GoBack;
                    cancelUpload.Click += new EventHandler(this.btnCancelUpload_Click);
                    toolbar.Controls.Add(cancelUpload);

                    uploadPanel = new HtmlGenericControl("div");
                    uploadPanel.Attributes.Add("class", "upload");
                    container.Controls.Add(uploadPanel);

                    HtmlGenericControl uploadForm = new HtmlGenericControl("div");
                    uploadForm.Attributes.Add("class", "uploadMain");
                    uploadPanel.Controls.Add(uploadForm);

                    // Only the add button is shown; OnPreRender sets the number of empty file
                    // inputs from Visualization.
                    uploader = new RadUpload();
                    uploader.ControlObjectsVisibility = ControlObjectsVisibility.AddButton;
                    uploader.SkinsPath = "~/Admin/Common/Skins/Upload";
                    uploader.Skin = this.Skin;
                    uploader.Language = "en-US";
                    uploadForm.Controls.Add(uploader);

                    HtmlGenericControl buttonArea = new HtmlGenericControl("p");
                    buttonArea.Attributes.Add("class", "button_area");
                    uploadForm.Controls.Add(buttonArea);

                    LinkButton uploadBtn = new LinkButton();
                    uploadBtn.CssClass = "CmsButLeft ok";
                    uploadBtn.Click += new EventHandler(this.btnUpload_Click);
                    buttonArea.Controls.Add(uploadBtn);
                    HtmlGenericControl strongUploadBtn = new HtmlGenericControl("strong");
                    strongUploadBtn.Attributes.Add("class", "CmsButRight light");
                    strongUploadBtn.InnerText = Messages.Upload;
                    uploadBtn.Controls.Add(strongUploadBtn);

                    HtmlGenericControl orSpan = new HtmlGenericControl("span");
                    orSpan.Attributes.Add("class", "cmsorlbl");
                    orSpan.InnerHtml = Messages.Or;
                    buttonArea.Controls.Add(orSpan);

                    cancelUpload = new LinkButton();
                    cancelUpload.CssClass = "cmscclcmd";
                    cancelUpload.Text = Messages.GoBack;
                    cancelUpload.Click += new EventHandler(this.btnCancelUpload_Click);
                    buttonArea.Controls.Add(cancelUpload);

                    historyPanel = new HtmlGenericControl("div");
                    historyPanel.Attributes.Add("class", "history");
                    uploadPanel.Controls.Add(historyPanel);

                    HtmlGenericControl historyTitle = new HtmlGenericControl("h4");
                    historyTitle.InnerText = Messages.HistoryTitle;
                    historyPanel.Controls.Add(historyTitle);

                    // Its data source is the folder keys of UploadedFilesHistory; each item nests
                    // a repeater of the file names for that key.
                    uploadedHistory = new Repeater();
                    uploadedHistory.ItemTemplate = new UplFilesHistoryItemTemplate(this);
                    historyPanel.Controls.Add(uploadedHistory);
                }

                // Binds the new controls to the current folder before any postback handlers run.
                this.Refresh();
            }
        }

        private class MyTextBox : TextBox
        {
            protected override bool LoadPostData(string postDataKey, NameValueCollection postCollection)
            {
                base.LoadPostData(postDataKey, postCollection);
                return true;
            }
        }

        /// <summary>
        /// Renders one upload history group per folder key: a heading with the folder path, then a
        /// nested repeater listing the files uploaded into it.
        /// </summary>
        internal class UplFilesHistoryItemTemplate : ITemplate
        {
            private ManageFiles owner;
            public UplFilesHistoryItemTemplate(ManageFiles owner)
            {
                this.owner = owner;
            }

            void ITemplate.InstantiateIn(Control container)
            {
                HtmlGenericControl li = new HtmlGenericControl("h5");
                li.Attributes.Add("class", "folders");
                li.DataBinding += new EventHandler(this.strong_DataBinding);
                container.Controls.Add(li);

                HtmlGenericControl ul = new HtmlGenericControl("ul");
                container.Controls.Add(ul);

                Repeater filesList = new Repeater();
                filesList.DataBinding += new EventHandler(this.filesList_DataBinding);
                filesList.ItemTemplate = new UplFilesHistorySubItemTemplate();
                container.Controls.Add(filesList);
            }

            /// <summary>
            /// The outer repeater's data item is a folder key, which is looked up in the owner's
            /// history to get that folder's file names.
            /// </summary>
            private void filesList_DataBinding(object sender, EventArgs e)
            {
                Repeater lb = (Repeater)sender;
                RepeaterItem ri = (RepeaterItem)lb.NamingContainer;

                lb.DataSource = owner.UploadedFilesHistory[(string)ri.DataItem];
            }
            private void strong_DataBinding(object sender, EventArgs e)
            {
                HtmlGenericControl lb = (HtmlGenericControl)sender;
                RepeaterItem ri = (RepeaterItem)lb.NamingContainer;
                lb.InnerText = (string)ri.DataItem;
            }
        }
        internal class UplFilesHistorySubItemTemplate : ITemplate
        {
            void ITemplate.InstantiateIn(Control container)
            {
                HtmlGenericControl li = new HtmlGenericControl("li");
                li.DataBinding += new EventHandler(this.li_DataBinding);
                container.Controls.Add(li);
            }

            private void li_DataBinding(object sender, EventArgs e)
            {
                HtmlGenericControl li = (HtmlGenericControl)sender;
                RepeaterItem ri = (RepeaterItem)li.NamingContainer;
                li.InnerText = (string)ri.DataItem;
            }
        }

        /// <summary>
        /// Renders the current folder's name after the ancestor links. The "/" prefix is added only
        /// below the root, because the separator template goes only between items and not before
        /// the footer.
        /// </summary>
        internal class BreadcrumbFooterTemplate : ITemplate
        {
            private ManageFiles owner;
            public BreadcrumbFooterTemplate(ManageFiles owner)
            {
                this.owner = owner;
            }

            void ITemplate.InstantiateIn(Control container)
            {
                Literal lb = new Literal();
                lb.DataBinding += new EventHandler(this.literal_DataBinding);
                container.Controls.Add(lb);
            }

            private void literal_DataBinding(object sender, EventArgs e)
            {
                Literal lb = (Literal)sender;
                DirectoryInfo folder = owner.SelectedFolder;

                if (folder.FullName.Equals(owner.RootFolderPath))
                {
                    lb.Text = folder.Name;
                }
                else
                {
                    lb.Text = "/" + folder.Name;
                }
            }
        }
        internal class BreadcrumbSeparatorTemplate : ITemplate
        {
            void ITemplate.InstantiateIn(Control container)
            {
                container.Controls.Add(new LiteralControl("/"));
            }
        }
        /// <summary>
        /// Each ancestor link shows the folder name and carries the full path as its
        /// CommandArgument, which breadcrumb_ItemCommand applies as the new selection.
        /// </summary>
        internal class BreadcrumbItemTemplate : ITemplate
        {
            void ITemplate.InstantiateIn(Control container)
            {
                LinkButton lb = new LinkButton();
                lb.DataBinding += new EventHandler(this.btn_DataBinding);
                container.Controls.Add(lb);
            }
            private void btn_DataBinding(object sender, EventArgs e)
            {
                LinkButton lb = (LinkButton)sender;
                RepeaterItem ri = (RepeaterItem)lb.NamingContainer;
                DirectoryInfo di = (DirectoryInfo)ri.DataItem;
                lb.Text = di.Name;
                lb.CommandArgument = di.FullName;
            }
        }

        private void breadcrumb_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            // The setter ignores paths that no longer exist, so a stale link leaves the selection
            // unchanged.
            this.SelectedFolderName = (string)e.CommandArgument;
        }

        private void btnUploadFile_Click(object sender, EventArgs e)
        {
            // Switches to the upload layout; ChangeMode rebuilds the child controls.
            this.ChangeMode(FileManagerMode.Upload);
        }

        /// <summary>
        /// Does nothing at the root. Below the root the parent always exists, so Parent is not null
        /// here.
        /// </summary>
        private void btnFolderUp_Click(object sender, EventArgs e)
        {
            if (this.SelectedFolderName != RootFolderPath)
            {
                SelectedFolderName = this.SelectedFolder.Parent.FullName;
            }
        }

        private void btnNewFolder_Click(object sender, System.EventArgs e)
        {
            this.CreateNewFolder(this.SelectedFolderName);
        }

        private void btnCancelUpload_Click(object sender, EventArgs e)
        {
            this.ChangeMode(FileManagerMode.Grid);
        }

        /// <summary>
        /// With the upload history shown, the control stays in Upload mode and records the uploaded
        /// names. Otherwise, without a folder tree, it returns to the grid. With a tree and no
        /// history it stays on the upload form.
        /// </summary>
        private void btnUpload_Click(object sender, System.EventArgs e)
        {
            List<string> files = this.FileManager.UploadFiles(this.SelectedFolder, uploader);
            if (this.visualization.DisplayUploadedFilesHistory)
            {
                this.TrackUploadedFilesHistory(files.ToArray());
            }
            else if (!visualization.DisplayFolderTree)
            {
                this.mode = FileManagerMode.Grid;
                this.RecreateChildControls();
            }
        }

        /// <summary>
        /// "Open" comes from the folder LinkButtons built in grid_ItemDataBound. "Delete" acts on
        /// the single row that raised the command. "Rename" is ignored here because renaming goes
        /// through the context menu and RaisePostBackEvent.
        /// </summary>
        private void grid_ItemCommand(object source, Telerik.WebControls.GridCommandEventArgs e)
        {
            switch (e.CommandName)
            {
                case "Rename":
                    return;
                case "Delete":
                    List<FileSystemInfo> fsItems = new List<FileSystemInfo>();

                    FileSystemInfo item = null;
                    if ((e.Item as GridDataItem)["Icon"].Text.Equals("folder"))
                        item = this.FileManager.GetFolder(Path.Combine(this.SelectedFolder.FullName, (e.Item as GridDataItem)["Name"].Text));
                    else item = this.FileManager.GetFile(Path.Combine(this.SelectedFolder.FullName, (e.Item as GridDataItem)["Name"].Text));
                    if (item != null)
                    {
                        fsItems.Add(item);
                        this.DeleteItems(fsItems);
                    }
                    return;
                case "Open":
                    this.SelectedFolderName = Path.Combine(this.SelectedFolder.FullName, (e.Item as GridDataItem)["Name"].Text);
                    return;
            }
        }

        /// <summary>
        /// Rebuilds each data row for display. The Icon cell becomes an image, Size gets a KB
        /// suffix or is blanked for folders, and the type column reads "File Folder" or the
        /// extension plus " File" ("pdf" gives "pdf File"). The Name cell becomes the rename box, a
        /// folder link, or plain text.
        /// </summary>
        private void grid_ItemDataBound(object sender, GridItemEventArgs e)
        {
            GridItem item = e.Item;
            if (item.ItemType == GridItemType.Item || item.ItemType == GridItemType.AlternatingItem)
            {
                GridDataItem dataItem = (GridDataItem)item;
                dataItem["Name"].Controls.Clear();

                bool isFolder = dataItem["Icon"].Text.Equals("folder");
                Image img = new Image();
                string iconUrl = GetIcon((dataItem["Icon"].Text));


                // The skin's icon URL is mapped to disk to see whether a gif exists for this
                // extension; if not, the skin's "unknown" icon is used.
                if (File.Exists(this.Page.Server.MapPath(iconUrl)))
                    img.ImageUrl = iconUrl;
                else
                {
                    img.ImageUrl = GetIcon("unknown");
                }

                dataItem["Icon"].Controls.Add(img);
                dataItem["Size"].Text = (isFolder) ? "&nbsp;" : dataItem["Size"].Text + " KB";
                dataItem["Extension"].Text = (isFolder) ? "File Folder" : dataItem["Icon"].Text + " File";

                // The row whose index matches EditedFilesListItemId gets the rename text box. Its
                // current name is kept in the "oldText" attribute for RaisePostBackEvent to
                // compare against, and the row is marked selected.
                if (this.EditedFilesListItemId == item.RowIndex)
                {
                    tbUpdatedItemName.Text = dataItem["Name"].Text;
                    tbUpdatedItemName.Attributes.Add("oldText", dataItem["Name"].Text);
                    dataItem["Name"].Controls.Add(tbUpdatedItemName);
                    dataItem.Selected = true;
                }
                else
                {
                    if (isFolder)
                    {
                        // The button's CommandName "Open" bubbles up to grid_ItemCommand, which
                        // opens the folder named in the row.
                        LinkButton btn = new LinkButton();
                        btn.ID = "btnOpenFolder";
                        btn.Text = dataItem["Name"].Text;
                        btn.CommandName = "Open";
                        btn.CommandArgument = dataItem["Name"].Text;
                        dataItem["Name"].Controls.Add(btn);
                    }
                    else
                    {
                        Literal lit = new Literal();
                        lit.Text = dataItem["Name"].Text;
                        dataItem["Name"].Controls.Add(lit);
                    }
                }
            }
        }

        /// <summary>
        /// Handles the "Rename" postback from the text box's onblur. It ends edit mode first, which
        /// rebinds the grid, then renames only when the typed name differs from the stored old
        /// name.
        /// </summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            if (eventArgument.Equals("Rename"))
            {
                this.EditedFilesListItemId = 0;
                if (tbUpdatedItemName.Attributes["oldText"] != tbUpdatedItemName.Text)
                {
                    string oldName = tbUpdatedItemName.Attributes["oldText"];
                    string newName = tbUpdatedItemName.Text;
                    this.RenameFolder(this.SelectedFolder, oldName, newName);
                }
            }
        }

        /// <summary>
        /// Zero means no row is being edited and is stored as a removed view state entry. Each set
        /// rebinds the grid so the text box appears or disappears within the same request.
        /// </summary>
        private int EditedFilesListItemId
        {
            get
            {
                if (ViewState["EditedFilesListItemId"] != null)
                {
                    return (int)ViewState["EditedFilesListItemId"];
                }
                return 0;
            }
            set
            {
                if (value == 0)
                    ViewState["EditedFilesListItemId"] = null;
                else
                    ViewState["EditedFilesListItemId"] = value;
                if (grid != null)
                {
                    grid.DataBind();
                }
            }
        }

        /// <summary>
        /// Menu item values are the command keys set in FillContextMenus. Rename takes its row
        /// index from the hidden input, while Delete and Copy act on all selected rows.
        /// </summary>
        private void contextMenu_ItemClick(object sender, RadMenuEventArgs e)
        {
            switch (e.Item.Value)
            {
                case "Rename":
                    this.EditedFilesListItemId = Convert.ToInt32(contextMenuRow.Value);
                    break;
                case "Delete":
                    List<FileSystemInfo> fsItems = new List<FileSystemInfo>();
                    foreach (GridItem item in grid.SelectedItems)
                    {
                        FileSystemInfo fsInfo = null;
                        string itemPath = Path.Combine(SelectedFolder.FullName, (item as GridDataItem)["Name"].Text);
                        if ((item as GridDataItem)["Icon"].Text.Equals("folder"))
                            fsInfo = this.FileManager.GetFolder(itemPath);
                        else fsInfo = this.FileManager.GetFile(itemPath);
                        if (fsInfo != null)
                            fsItems.Add(fsInfo);
                    }
                    // After the selected items are deleted, the current folder is refreshed so the
                    // grid drops them.
                    this.DeleteItems(fsItems);
                    this.RaiseFolderStructureChanged(SelectedFolderName);
                    break;
                case "Copy":
                    // The clipboard starts with the current folder, then the selected names: in
                    // "C:\site\docs" with rows a.txt and img it holds "C:\site\docs", "a.txt",
                    // "img".
                    ArrayList valuesToCopy = new ArrayList();
                    valuesToCopy.Add(SelectedFolder.FullName);
                    foreach (GridDataItem item in this.grid.SelectedItems)
                    {
                        valuesToCopy.Add(item["Name"].Text);
                    }

                    this.CopyToClipboard((string[])valuesToCopy.ToArray(typeof(string)));
                    break;
                case "Paste":
                    // Pastes into the right-clicked row when it is a selected folder, and into the
                    // current folder otherwise.
                    string targetFolder = this.GetTargetFolderByGridRowId(Convert.ToInt32(this.contextMenuRow.Value));
                    this.PasteClipboardItems(targetFolder);
                    break;
            }
        }

        /// <summary>
        /// Rebuilds both menus from scratch on every PreRender. Labels come from the resources by
        /// command key. Paste is added only when the clipboard holds a source folder plus at least
        /// one item, so Length must be above 1.
        /// </summary>
        private void FillContextMenus()
        {
            if (this.contextMenu != null)
            {
                contextMenu.Items.Clear();
                string[] commands = new string[] { "Rename", "Delete", "Copy" };
                foreach (string command in commands)
                {
                    RadMenuItem item = new RadMenuItem(Messages.ResourceManager.GetString(command));
                    item.Value = command;
                    item.PostBack = true;
                    this.contextMenu.Items.Add(item);
                }
                if (ClipBoard.Length > 1)
                {

                    string command = "Paste";
                    RadMenuItem item = new RadMenuItem(Messages.ResourceManager.GetString(command));
                    item.Value = command;
                    item.PostBack = true;
                    contextMenu.Items.Add(item);
                }
            }

            if (this.treeContextMenu != null)
            {
                treeContextMenu.Items.Clear();
                string[] commands;
                // The tree-only layout has no upload form, so UploadFile is offered only in the
                // other modes.
                if (mode == FileManagerMode.None)
                {
                    commands = new string[] { "NewFolder", "Rename", "Delete", "Copy" };
                }
                else
                {
                    commands = new string[] { "NewFolder", "Rename", "Delete", "Copy", "UploadFile" };
                }
                foreach (string command in commands)
                {
                    RadMenuItem item = new RadMenuItem(Messages.ResourceManager.GetString(command));
                    item.Value = command;
                    item.PostBack = true;
                    this.treeContextMenu.Items.Add(item);
                }
                if (ClipBoard.Length > 1)
                {

                    string command = "Paste";
                    RadMenuItem item = new RadMenuItem(Messages.ResourceManager.GetString(command));
                    item.Value = command;
                    item.PostBack = true;
                    this.treeContextMenu.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Acts on the node the menu was opened on when the hidden input names one, and on the
        /// selected node otherwise. It does nothing if neither resolves to a node.
        /// </summary>
        private void treeContextMenu_ItemClick(object sender, RadMenuEventArgs e)
        {
            RadTreeNode targetFoldTreeNode;
            if (!String.IsNullOrEmpty(contextMenuRow.Value))
                targetFoldTreeNode = tree.FindNodeByValue(contextMenuRow.Value);
            else targetFoldTreeNode = tree.SelectedNode;

            if (targetFoldTreeNode == null)
                return;
            switch (e.Item.Value)
            {
                case "Delete":
                    // not the root: the site's own folder
                    if (targetFoldTreeNode.Parent != null)
                        this.DeleteFolder(targetFoldTreeNode.Value);
                    break;
                case "Copy":
                    // A tree copy puts the folder's parent path first and the folder's own name
                    // second, the same shape the grid's Copy builds.
                    this.CopyToClipboard(new string[] { Directory.GetParent(targetFoldTreeNode.Value).FullName, targetFoldTreeNode.Text });
                    break;
                case "NewFolder":
                    this.CreateNewFolder(targetFoldTreeNode.Value);
                    break;
                case "UploadFile":
                    this.ChangeMode(FileManagerMode.Upload);
                    break;
                case "Paste":
                    string targetFolder;
                    targetFolder = this.GetTargetFolderByTreeNode(targetFoldTreeNode);
                    this.PasteClipboardItems(targetFolder);
                    break;
            }
        }

        /// <summary>
        /// Runs after the postback handlers, so the visibility settings, menus and error list
        /// reflect everything changed during this request.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            this.CheckVisualization();

            // The skin stylesheet is added to the page header, which needs a server-side head
            // element, since Page.Header is otherwise null.
            HtmlLink link = new HtmlLink();
            link.Href = this.ResolveUrl(string.Format("~/Admin/Common/Skins/FileManager/{0}/styles.css", this.Skin));
            link.Attributes.Add("rel", "stylesheet");
            link.Attributes.Add("type", "text/css");
            this.Page.Header.Controls.Add(link);

            if (this.mode == FileManagerMode.Upload)
            {
                // The history is bound only when CheckVisualization has left its panel visible.
                uploader.InitialFileInputsCount = this.Visualization.InitialUploadFileInputsCount;
                if (historyPanel.Visible)
                {
                    uploadedHistory.DataSource = UploadedFilesHistory.Keys;
                    uploadedHistory.DataBind();
                }
            }
            else if (mode == FileManagerMode.Grid)
            {
                // Leaving the rename box posts back to this control with the argument "Rename",
                // which RaisePostBackEvent handles.
                tbUpdatedItemName.Attributes.Add("onblur", this.Page.ClientScript.GetPostBackEventReference(this, "Rename"));
                grid.PageSize = this.Visualization.GridPageSize;
            }

            this.Page.ClientScript.RegisterClientScriptResource(this.GetType(), "Telerik.FileManager.Resources.FileManagerClientScripts.js");
            // Starts the client script with this control's ClientID and the tree menu's ClientID,
            // passing an empty string when there is no tree.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "create",
                string.Format("TelerikFileManager.Create('{0}', '{1}');", this.ClientID, (this.treeContextMenu != null ? this.treeContextMenu.ClientID : String.Empty)), true);


            // Filled after the handlers so a Copy made in this postback already offers Paste in
            // the rendered menus.
            FillContextMenus();
            // Errors collected by AddError during this request are shown in the paragraph; with
            // none, the paragraph is hidden.
            if (errors != null)
            {
                messageControl.InnerText = String.Join("<br />", errors.ToArray());
                messageControl.Visible = true;
            }
            else
            {
                messageControl.Visible = false;
            }
        }

        #endregion

        #region private methods for clipboard, deletenig, copying, pasting

        /// <summary>
        /// Loaded lazily from a view state string split on '|': "C:\site\docs|a.txt|img" becomes
        /// three entries. The setter updates both the field and view state, so the clipboard
        /// survives postbacks.
        /// </summary>
        private string[] ClipBoard
        {
            get
            {
                if (this.clipBoard.Length == 0)
                {
                    if (this.ViewState["FileManagerClipBoard"] != null)
                        this.clipBoard = ((string)this.ViewState["FileManagerClipBoard"]).Split('|');
                }

                return this.clipBoard;
            }
            set
            {
                clipBoard = value;
                this.ViewState["FileManagerClipBoard"] = String.Join("|", value);
            }
        }

        private void CopyToClipboard(string[] items)
        {
            this.ClipBoard = items;
        }

        /// <summary>
        /// Any exception from the delete is recorded with AddError rather than thrown, so the page
        /// still renders and shows the message.
        /// </summary>
        private void DeleteItems(List<FileSystemInfo> items)
        {
            try
            {
                this.FileManager.DeleteFileSystemObjects(items);
            }
            catch (Exception ex)
            {
                AddError(ex.Message);
            }
        }

        /// <summary>
        /// The parent path is captured before deleting, since it is needed afterwards. If the
        /// deleted folder was the selection, the selection moves to the parent, which refreshes
        /// everything. Otherwise only the parent's tree node is rebound.
        /// </summary>
        private bool DeleteFolder(string folder)
        {
            try
            {

                DirectoryInfo folderInfo = new DirectoryInfo(folder);
                if (folderInfo != null)
                {
                    string nodeBelowParentName = folderInfo.Parent.FullName;
                    this.FileManager.DeleteDirectory(folderInfo);
                    if (folder == this.SelectedFolderName)
                    {
                        this.SelectedFolderName = nodeBelowParentName;
                    }
                    else
                    {
                        // raise the events
                        this.RaiseFolderStructureChanged(nodeBelowParentName);
                    }
                }
            }
            catch (Exception ex)
            {
                AddError(ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// If the renamed folder was the selection, the selection follows the new name: parent
        /// "C:\site\docs", "old" to "new", selection "C:\site\docs\old" becomes "C:\site\docs\new".
        /// Otherwise the parent is rebound. It returns false when FileManager reports no rename or
        /// throws.
        /// </summary>
        private bool RenameFolder(DirectoryInfo parentDir, string oldName, string newName)
        {
            try
            {
                if (this.FileManager.RenameFolder(parentDir, oldName, newName))
                {
                    if (SelectedFolderName == Path.Combine(parentDir.FullName, oldName))
                        this.SelectedFolderName = Path.Combine(parentDir.FullName, newName);
                    else this.RaiseFolderStructureChanged(parentDir.FullName);
                    return true;
                }
            }
            catch (Exception ex)
            {
                AddError(ex.Message);
            }

            return false;
        }


        /// <summary>
        /// Asks FileManager to create a folder named by the NewFolder resource text inside the
        /// given parent, then rebinds that parent. Exceptions are recorded with AddError.
        /// </summary>
        private bool CreateNewFolder(string parentFolder)
        {
            try
            {
                if (this.FileManager.CreateNewFolder(parentFolder, Messages.NewFolder))
                {
                    this.RaiseFolderStructureChanged(parentFolder);
                    return true;
                }
            }
            catch (Exception ex)
            {
                AddError(ex.Message);
            }

            return true;
        }

        /// <summary>
        /// Copies each named item from the clipboard's source folder into the target under the same
        /// name. The first exception stops the loop and is recorded, and the finally block rebinds
        /// the target whether the copy succeeded or not.
        /// </summary>
        private bool PasteClipboardItems(string targetFolder)
        {
            if (ClipBoard == null || ClipBoard.Length < 2)
                return false;

            string sourceFolder = ClipBoard[0];
            try
            {
                for (int i = 1; i < ClipBoard.Length; i++)
                {
                    string fileName = ClipBoard[i];

                    string fullSourceFileName = Path.Combine(sourceFolder, fileName);
                    this.FileManager.CopyFileSystemObject(fullSourceFileName, targetFolder, fileName);
                }

                return true;
            }
            catch (Exception ex)
            {
                AddError(ex.Message);
            }
            finally
            {
                this.RaiseFolderStructureChanged(targetFolder);
            }

            return false;
        }

        private string GetTargetFolderByTreeNode(RadTreeNode target)
        {
            return target.Value;
        }

        /// <summary>
        /// Only rows that are selected and hold a folder can become the paste target; in every
        /// other case items paste into the current folder.
        /// </summary>
        private string GetTargetFolderByGridRowId(int rowId)
        {
            foreach (GridDataItem gItem in grid.SelectedItems)
            {
                if (gItem.RowIndex == rowId)
                {
                    if (gItem["Icon"].Text.Equals("folder"))
                    {
                        return Path.Combine(SelectedFolderName, gItem["Name"].Text);
                    }
                }
            }
            return SelectedFolderName;
        }

        #endregion


        #region Uploaded files history
        /// <summary>
        /// Appends to the file list already kept for the current folder, or starts one, then writes
        /// the whole dictionary back to view state so the history survives the next postback.
        /// </summary>
        private void TrackUploadedFilesHistory(string[] files)
        {
            if (this.UploadedFilesHistory.ContainsKey(this.SelectedFolderUrl))
            {
                string[] existingFiles = this.UploadedFilesHistory[this.SelectedFolderUrl];
                List<string> temp = new List<string>(existingFiles);
                temp.AddRange(files);
                this.UploadedFilesHistory[this.SelectedFolderUrl] = temp.ToArray();
            }
            else
            {
                this.UploadedFilesHistory.Add(this.SelectedFolderUrl, files);
            }

            ViewState["uploadedFiles"] = this.UploadedFilesHistory;
        }

        /// <summary>
        /// Loaded from view state once per request and then cached in the field; starts empty when
        /// nothing is stored.
        /// </summary>
        private Dictionary<string, string[]> UploadedFilesHistory
        {
            get
            {
                if (this.uploadedFiles == null)
                {
                    if (this.ViewState["uploadedFiles"] != null)
                    {
                        this.uploadedFiles = (Dictionary<string, string[]>)ViewState["uploadedFiles"];
                    }
                    else
                    {
                        this.uploadedFiles = new Dictionary<string, string[]>();
                    }
                }

                return this.uploadedFiles;
            }
        }

        /// <summary>
        /// Called when returning to Grid mode, so a later upload session starts with an empty
        /// history.
        /// </summary>
        private void ClearUploadedHistory()
        {
            if (ViewState["uploadedFiles"] != null)
            {
                ViewState.Remove("uploadedFiles");
                this.uploadedFiles = null;
            }
        }
        #endregion

        private string GetIcon(string extension)
        {
            // Builds an icon URL from the skin and a name: skin "Blue" and "pdf" give
            // "~/Admin/Common/Skins/FileManager/Blue/Img/pdf.gif".
            return String.Format("~/Admin/Common/Skins/FileManager/{0}/Img/{1}.gif",Skin,extension);
        }

        /// <summary>
        /// Refresh runs before the event, so handlers see the grid, tree and breadcrumb already
        /// bound to the new folder.
        /// </summary>
        internal void RaiseSelectedFolderChanged()
        {
            Refresh();
            OnSelectedFolderChanged(new FileSystemEventArgs(SelectedFolderName));
        }

        /// <summary>
        /// A change inside the selected folder needs a full refresh. Any other folder only needs
        /// its tree node reloaded, after which the selection highlight is reapplied.
        /// </summary>
        internal void RaiseFolderStructureChanged(string folderName)
        {
            if (this.SelectedFolderName == folderName)
                Refresh();
            else if (this.tree != null)
            {
                this.BindNode(new DirectoryInfo(folderName));
                this.SelectNodeByValue(this.SelectedFolderName);
            }
        }


        #region Grid manipulation
        public void Refresh()
        {
            // Ensures the child controls exist, so Refresh can be called from outside the control
            // before they are created.
            EnsureChildControls();
            if (this.grid != null)
            {
                // The data source reads the selected folder before the grid rebinds.
                filesSource.FullName = SelectedFolderName;
                this.grid.DataBind();
            }
            if (this.tree != null)
            {
                this.BindNode(this.SelectedFolder);
                this.SelectNodeByValue(this.SelectedFolderName);
            }
            if (breadcrumb != null)
                BindBreadcrumb();
        }

        /// <summary>
        /// Walks up the parents until it reaches the root and adds names while unwinding, so the
        /// list runs from the root down. The folder must lie at or under RootFolderPath for the
        /// walk to stop at the root.
        /// </summary>
        private void FillList(DirectoryInfo folder, List<string> list)
        {
            if (folder.FullName != this.RootFolderPath)
            {
                this.FillList(folder.Parent, list);
            }
            list.Add(folder.Name);
        }

        /// <summary>
        /// Same walk as the overload above, but it collects DirectoryInfo objects for the
        /// breadcrumb links.
        /// </summary>
        private void FillList(DirectoryInfo folder, List<DirectoryInfo> list)
        {
            if (folder.FullName != this.RootFolderPath)
            {
                this.FillList(folder.Parent, list);
            }
            list.Add(folder);
        }


        /// <summary>
        /// Lists the ancestors only, leaving the current folder to the footer: with root "C:\site"
        /// and selection "C:\site\docs\img" the links are site and docs, and the footer adds
        /// "/img". At the root the list is empty.
        /// </summary>
        private void BindBreadcrumb()
        {
            List<DirectoryInfo> list = new List<DirectoryInfo>();
            DirectoryInfo folder = SelectedFolder;
            if (folder.FullName != this.RootFolderPath)
            {
                this.FillList(folder.Parent, list);
            }

            this.breadcrumb.DataSource = list;
            this.breadcrumb.DataBind();
        }

        /// <summary>
        /// Does nothing when the mode is unchanged. Returning to Grid clears the upload history,
        /// and the layout is rebuilt for the new mode.
        /// </summary>
        private void ChangeMode(FileManagerMode mode)
        {
            if (this.mode != mode)
            {
                if (mode == FileManagerMode.Grid)
                    this.ClearUploadedHistory();
                this.mode = mode;
                this.RecreateChildControls();
            }
        }


        #endregion

        private void AddError(string errorMessage, string innerMessage)
        {
            // Formats a message with detail in parentheses: "Copy failed" and "access denied" give
            // "Copy failed (access denied)".
            this.AddError(String.Format("{0} ({1})", errorMessage, innerMessage));
        }
        private void AddError(string errorMessage)
        {
            if (errors == null)
            {
                errors = new List<string>();
            }
            errors.Add(errorMessage);
        }

        /// <summary>
        /// Applies the display settings just before rendering. Columns 3 and 4 are the type and
        /// date columns in the order CreateChildControls adds them.
        /// </summary>
        private void CheckVisualization()
        {
            if (mode == FileManagerMode.Upload)
            {
                historyPanel.Visible = this.visualization.DisplayUploadedFilesHistory;
            }
            else if (mode == FileManagerMode.Grid)
            {
                grid.Columns[3].Visible = this.visualization.DisplayFileTypeInGrid;
                grid.Columns[4].Visible = this.visualization.DisplayDateInGrid;
            }
        }

        #region Folders tree manipulations
        /// <summary>
        /// Goes through the SelectedFolderName setter, so a click refreshes the grid and breadcrumb
        /// and raises SelectedFolderChanged.
        /// </summary>
        private void OnNodeClick(object sender, RadTreeNodeEventArgs e)
        {
            SelectedFolderName = e.NodeClicked.Value;
        }

        /// <summary>
        /// Only nodes given ExpandMode.ServerSide post back here; their children are loaded on
        /// demand from disk.
        /// </summary>
        private void OnNodeExpand(object o, RadTreeNodeEventArgs e)
        {
            RadTreeNode node = e.NodeClicked;
            FillChildren(node);
        }

        /// <summary>
        /// The node value is the folder's full path, so its parent directory plus the old node text
        /// and the new text give RenameFolder its arguments.
        /// </summary>
        private void OnNodeRename(object o, RadTreeNodeEventArgs e)
        {
            RadTreeNode node = e.NodeEdited;

            this.RenameFolder(Directory.GetParent(node.Value), node.Text, e.NewText);
        }

        /// <summary>
        /// Moves a dragged folder into the drop target. It ignores missing nodes, a drop onto
        /// itself and a drop into its current parent.
        /// </summary>
        private void OnNodeDrop(object o, RadTreeNodeEventArgs e)
        {
            RadTreeNode itemnode = e.SourceDragNode;
            RadTreeNode foldernode = e.DestDragNode;
            if (itemnode == null || foldernode == null || itemnode == foldernode)
                return;
            if (itemnode.Parent != null && itemnode.Parent == foldernode)
                return;
            // A target path starting with the dragged folder's path lies inside it: dropping
            // "C:\site\a" onto "C:\site\a\b" is refused.
            if (foldernode.Value.StartsWith(itemnode.Value))
            {
                // folder drop induces folder loop
                return;
            }

            try
            {
                if (this.FileManager.MoveDirectory(itemnode.Value, foldernode.Value, itemnode.Text))
                {
                    // The old parent is rebound first, then the selection follows the move: moving
                    // "C:\site\a" into "C:\site\b" turns selection "C:\site\a\x" into
                    // "C:\site\b\a" plus "\x", giving "C:\site\b\a\x". If the selection is
                    // unaffected, only the target is rebound.
                    this.RaiseFolderStructureChanged(itemnode.Parent.Value);
                    if (this.selectedFolderName == itemnode.Value)
                    {
                        this.SelectedFolderName = Path.Combine(foldernode.Value, itemnode.Text);
                    }
                    else if (this.SelectedFolderName.StartsWith(itemnode.Value))
                    {
                        this.SelectedFolderName = Path.Combine(foldernode.Value, itemnode.Text) + selectedFolderName.Substring(itemnode.Value.Length);
                    }
                    else
                    {
                        this.RaiseFolderStructureChanged(foldernode.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                AddError(ex.Message);
            }
        }


        /// <summary>
        /// Adds one expanded root node named after the last path segment, so "C:\site\" becomes
        /// "site", with the full path as its value, then loads its direct subfolders.
        /// </summary>
        private void FillTreeView(DirectoryInfo folder)
        {
            RadTreeNode root = new RadTreeNode();
            root.Text = Path.GetFileName(folder.FullName.TrimEnd(new char[]{'\\', '/'}));
            root.Expanded = true;
            root.ImageUrl = "FolderClosed.gif";
            root.Category = "Folder";
            root.Value = folder.FullName;
            tree.Nodes.Add(root);            

            FillChildren(root);
        }

        /// <summary>
        /// Reloads a node's children from disk, replacing any it had. Each child's value is its
        /// full path. Children that have subfolders get server-side expansion so OnNodeExpand loads
        /// them on demand; the rest expand on the client with nothing to load.
        /// </summary>
        private void FillChildren(RadTreeNode rootNode)
        {
            DirectoryInfo root = new DirectoryInfo(rootNode.Value);
            rootNode.Nodes.Clear();
            string[] children = Directory.GetDirectories(root.FullName);
            foreach (string childFolder0 in children)
            {
                string childFolder1 = childFolder0.TrimEnd(new char[]{'\\', '/'});
                RadTreeNode child = new RadTreeNode(Path.GetFileName(childFolder1));
                child.Value = Path.GetFullPath(childFolder1);
                child.Category = "Folder";
                if (Directory.GetDirectories(childFolder1).Length > 0)
                {
                    child.ExpandMode = ExpandMode.ServerSide;
                }
                else
                {
                    child.ExpandMode = ExpandMode.ClientSide;
                }

                child.ImageUrl = "FolderClosed.gif";
                rootNode.Nodes.Add(child);
            }
        }

        /// <summary>
        /// If the folder's node is not in the tree yet, its ancestors are bound first, top-down,
        /// until the node appears or the file system root is passed. If it still is not found,
        /// nothing happens. Otherwise its children are reloaded and it is expanded only when it has
        /// any.
        /// </summary>
        public void BindNode(DirectoryInfo folder)
        {
            if (tree.FindNodeByValue(Path.GetFullPath(folder.FullName)) == null && folder.Parent != null)
            {
                BindNode(folder.Parent);                
            }
            RadTreeNode current = tree.FindNodeByValue(folder.FullName);
            if (current == null)
                return;
            FillChildren(current);
            if (current.Nodes.Count > 0)
            {
                current.ExpandMode = ExpandMode.ServerSide;
                current.Expanded = true;
            }
            else
            {
                current.ExpandMode = ExpandMode.ClientSide;
                current.Expanded = false;
            }
        }

        /// <summary>
        /// Resets the previously selected node to the closed-folder icon, then marks the node with
        /// this path as selected and gives it the open-folder icon when it is present in the tree.
        /// </summary>
        public void SelectNodeByValue(string nodeValue)
        {
            if (tree.SelectedNode != null && nodeValue != tree.SelectedNode.Value)
            {
                tree.SelectedNode.ImageUrl = "FolderClosed.gif";
                tree.SelectedNode.Selected = false;
            }

            DirectoryInfo node = new DirectoryInfo(nodeValue);
            RadTreeNode newSelectedNode = tree.FindNodeByValue(nodeValue);
            if (newSelectedNode != null)
            {
                newSelectedNode.Selected = true;
                newSelectedNode.ImageUrl = "FolderOpen.gif";
            }
        }

        /// <summary>
        /// Returns the placeholder already built by CreateChildControls when one exists, and builds
        /// a new tree only otherwise.
        /// </summary>
        public Control CreateFoldersTree()
        {
            this.EnsureChildControls();
            if(this.foldersTreeHolder != null)
                return foldersTreeHolder;
            else return this.CreateFoldersTreeInternal();            
        }

        /// <summary>
        /// Builds the tree and its context menu inside one placeholder and wires the node events.
        /// The root is filled only when the root folder exists on disk.
        /// </summary>
        private Control CreateFoldersTreeInternal()
        {
            foldersTreeHolder = new PlaceHolder();
            tree = new RadTreeView();
            tree.ID = "FolderTree";
            tree.AutoPostBack = true;
            tree.SkinsPath = "~/Admin/Common/Skins/TreeView";
            tree.Skin = this.Skin;
            tree.ImagesBaseDir = String.Format("~/Admin/Common/Skins/Filemanager/{0}/Img", this.Skin);
            tree.DragAndDrop = true;
            tree.AllowNodeEditing = true;
            tree.SingleExpandPath = true;
            tree.DragAndDropBetweenNodes = true;
            tree.NodeDrop += new RadTreeView.RadTreeViewEventHandler(this.OnNodeDrop);
            tree.NodeExpand += new RadTreeView.RadTreeViewEventHandler(this.OnNodeExpand);
            tree.NodeClick += new RadTreeView.RadTreeViewEventHandler(this.OnNodeClick);
            tree.NodeEdit += new RadTreeView.RadTreeViewEventHandler(this.OnNodeRename);
            tree.BeforeClientContextMenu = "OnFoldersTreeOpenContextMenu";
            tree.BeforeClientDrop = "OnBeforeFolderDrop";


            treeContextMenu = new RadMenu();
            treeContextMenu.ID = "treeContextMenu";
            treeContextMenu.SkinsPath = "~/Admin/Common/Skins/Menu";
            treeContextMenu.Skin = this.Skin;
            treeContextMenu.ContextMenuElementID = "none";
            treeContextMenu.IsContext = true;
            treeContextMenu.ItemClick += new RadMenuEventHandler(this.treeContextMenu_ItemClick);
            treeContextMenu.OnClientItemClicking = "OnFoldersTreeContextClick";
            treeContextMenu.OnClientContextHidden = "OnFoldersTreeContextBlur";
            foldersTreeHolder.Controls.Add(treeContextMenu);

            if(RootFolder.Exists)
            {
                this.FillTreeView(this.RootFolder);            
                // On first load, with nothing selected, the root node just added at index 0 is
                // selected.
                if (tree.SelectedNode == null && !this.Page.IsPostBack)
                    tree.Nodes[0].Selected = true;
            }
            foldersTreeHolder.Controls.Add(tree);            

            return foldersTreeHolder;
        }

        #endregion
    }
}
