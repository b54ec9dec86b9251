namespace Telerik.Cms.Engine.WebControls
{
    #region Using Directives

    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.IO;
    using System.Resources;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using Telerik.Cms.Engine.Resources;
    using Telerik.Cms.Engine.Security;
    using Telerik.Security;
    using Telerik.Security.Permissions;
    using Telerik.Versioning;
    using Telerik.WebControls;
    using Telerik.Web.UI;

	#endregion

    /// <summary>
    /// A a component for editing a content staged by the <see cref="ContentManager"/>. This editor lets user to edit both shared and individual content. Using the control users can browser the 
    /// list metainfo that describer the shared content. Also by pressing the "Branch..." a pop up dialog will be loaded and users will be able to enter specific content to be shared.
    /// </summary>
    public class HtmlContentEditor : WebUITypeEditor<string>
    {
   		#region Private fields

        /// <summary>
        /// Guid.Empty means the editor holds plain HTML rather than a reference to shared content.
        /// </summary>
        private Guid contId = Guid.Empty;
        private string providerName;
        private ShareContentDialog shareDialog;
        private SelectContentDialog selectDialog;
        private ContentManager manager;
        private Container container;
        private ITemplate editorTemplate;

        // Used for save 
        private IContent content;
        /// <summary>
        /// Set only when TextChanged writes into staged content. Cleared by the share and select
        /// buttons.
        /// </summary>
        private bool commit;
        private bool canModify;
        private bool performCnacel;

        #endregion

        #region Control management

        #region Properties

        /// <summary>
        /// Gets or sets the html of the <see cref="HtmlContentEditor"/> control.
        /// </summary>
        public override string Value
        {
            get
            {
                // The editor exists only after the child controls are built.
                this.EnsureChildControls();

                // returns the current content as a text. Even if it is not valid HTML the user has the right to do that
                return this.container.Editor.Html; 
            }
            set
            {
                this.EditValue(value);
            }
        }

        /// <summary>
        /// Specifies the path for an editor template that renders the larger interface for the editor. This template must support the interface exposed by the <see cref="HtmlContentEditor"/> class and all the IMotherControl implementors
        /// </summary>
        public ITemplate EditorTemplate
        {
            get { return this.editorTemplate; }
            set { this.editorTemplate = value; }
        }

        public override Control HostControl
        {
            get
            {
                return base.HostControl;
            }
            set
            {
                // Only a change of host adds the handler, so assigning the same host again does
                // not subscribe twice.
                if (value is IWebUITypeEditorHost)
                {
                    if (this.HostControl != value)
                        ((IWebUITypeEditorHost)value).Canceled += new EventHandler<EventArgs>(Host_Canceled);
                }
                base.HostControl = value;
            }
        }

        #endregion

        #region Methods

        public override UITypeEditorEditStyle GetEditStyle()
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override void EditValue(string value)
        {
            // Once a content id is held, incoming values are ignored. The editor keeps showing the
            // referenced content until BranchContent or one of the dialogs resets contId and
            // forces a rebuild.
            if (this.contId == Guid.Empty)
            {
                this.EnsureChildControls();

                // here value is the html value of the webuieditor or the content id. 
                if (value != null && value.Length == 36)
                {
                    // A value exactly 36 characters long is tried as a hyphenated Guid (32 hex
                    // digits plus 4 hyphens). Any other length, or a 36-character string that does
                    // not parse, is shown as HTML.
                    try
                    {
                        this.contId = new Guid(value);
                    }
                    catch
                    {
                        // not an content
                    }

                    if (this.contId != Guid.Empty)
                    {
                        if (this.TypeContainer == null)
                            throw new InvalidOperationException(Messages.TypeContainerNotSpecified);

                        // Modify rights are checked on the current state first, so a user without
                        // them never causes a staged copy to be created.
                        IContent cont = this.manager.GetCurrentState(this.contId); 
                        
                        if (cont != null)
                        {
                            this.canModify = this.manager.GetPermission(cont, CrudRights.Modify).CheckDemand();

                            if (this.canModify)
                            {
                                StagedContent st = (StagedContent)cont;
                                // need to call GetStagedContent() to create staged content if it is shared
                                cont = this.manager.GetStagedContent(contId);
                                // Host_Canceled only discards changes when this flag is set, that
                                // is, when this request created or reused a staged version.
                                this.performCnacel = true; //we need Cancel as there is a new staged  version created  
                            }
                            // StartsWith lets parameters pass; for example "text/html;
                            // charset=utf-8" is accepted.
                            if (!cont.MimeType.StartsWith("text/html"))
                                throw new InvalidOperationException(string.Format(Messages.NotSupportedMimeType, cont.MimeType));

                            value = (string)cont.Content;
                        }
                        else
                        {
                            // For an unknown id the message becomes the editor text, while contId
                            // stays set.
                            value = Messages.InvalidContentId;
                        }
                    }
                    else
                    {
                        // A 36-character string that is not a Guid is plain HTML the user may
                        // edit. Other plain-HTML values leave canModify as restored from control
                        // state.
                        canModify = true;
                    }
                }

                this.container.Editor.Html = value;
            }
        }

        #endregion

        #region Stub Methods

        /// <summary>
        /// Overridden to prevent the control from rendering a wrapper HTML element.
        /// </summary>
        /// <param name="writer"></param>
        public override void RenderBeginTag(HtmlTextWriter writer) { }

        /// <summary>
        /// Overridden to prevent the control from rendering a wrapper HTML element.
        /// </summary>
        /// <param name="writer"></param>
        public override void RenderEndTag(HtmlTextWriter writer) { }

        #endregion

        #region Event Handling

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Control state carries the content id and flags across postbacks even with view state
            // off.
            if (this.Page != null) // can be null at design time
                this.Page.RegisterRequiresControlState(this);

            // TypeContainer must be a GenericContent. The manager is created here so that
            // EditValue and CreateChildControls can use it.
            GenericContent container = ((GenericContent)this.TypeContainer);
            this.providerName = container.ProviderName;
            this.manager = new ContentManager(this.providerName);
        }

        /// <summary>
        /// The indexes must match SaveControlState: 0 id, 1 provider name, 2 canModify, 3
        /// performCnacel.
        /// </summary>
        protected override void LoadControlState(object savedState)
        {
            if (savedState != null)
            {
                object[] state = (object[])savedState;
                this.contId = (Guid)state[0];
                this.providerName = (string)state[1];
                this.canModify = (bool)state[2];
                this.performCnacel = (bool)state[3];
            }
        }

        protected override object SaveControlState()
        {
            return new object[]
            {
                this.contId,
                this.providerName,
                this.canModify,
                this.performCnacel
            };
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // enable/and load various controls depending on security and permission policy
            GlobalPermission perm = this.manager.GetPermission();

            // Without the View right the select button is hidden in both modes.
            if (this.container.SelectContentButton != null && !perm.CheckDemand(CrudRights.View))
                ((Control)this.container.SelectContentButton).Visible = false;

            // Plain HTML: there is no shared-content warning, and the share button is offered only
            // with the Create right.
            if (this.contId == Guid.Empty)
            {
                if (this.container.Warning != null)
                    this.container.Warning.Visible = false;

                if (this.container.ShareBranchButton != null)
                {
                    if (perm.CheckDemand(CrudRights.Create))
                        this.container.ShareBranchButton.Text = Messages.ShareContent;
                    else ((Control)this.container.ShareBranchButton).Visible = false;
                }

                if (this.container.LockedWarning != null)
                    ((Control)this.container.LockedWarning).Visible = false;
            }
            else
            {
                if (this.container.Warning != null)
                    this.container.Warning.Visible = true;

                // When content is referenced, the same button branches instead of sharing.
                if (this.container.ShareBranchButton != null)
                    this.container.ShareBranchButton.Text = Messages.BranchContent;


                /* 	If the given content is locked for modification by other user the control gives you a chance to edit the content if it is 
                    not shared. In this case the behaviour is similar to the one for shared content i.e. user will not be able to save the content
                    but to create a branch. This way the user can consolidate the changes after the other user has finished editing the content 
                */

                if (this.container.LockedWarning != null)
                {
                    StagedContent cont = this.manager.GetCurrentState(this.contId);
                    Control LockedWarning = (Control)this.container.LockedWarning;
                    // The warning only appears when the content is locked by someone else. The
                    // modifier name is compared to the current user case-insensitively.
                    LockedWarning.Visible = cont != null && cont.Locked && !SecurityManager.GetCurrentUserName().Equals(cont.Modifier, StringComparison.OrdinalIgnoreCase);

                    if (LockedWarning.Visible)
                    {
                        // if locked and the current user is not the last mmodifier
                        // populate the locked warning with the user name 
                        string lw = this.container.LockedWarning.Text;
                        // The template text is used as a format string with {0} for the modifier;
                        // for example "Locked by {0}" gets the modifier's name.
                        this.container.LockedWarning.Text = string.Format(lw, cont.Modifier);

                        // if user does not have permissions to modify add additional info
                        if (!canModify)
                            this.container.LockedWarning.Text = this.container.LockedWarning.Text + " " + Messages.ChangesWillNotBeSaved;
                    }
                    else if (!canModify)
                    {
                        // if not locked and user does not have permissions to modify :
                        // tell him so - maybe he has saved it by accident!
                        LockedWarning.Visible = true;
                        // Shown even without a lock, so a user without Modify rights learns that
                        // the edits are discarded.
                        this.container.LockedWarning.Text = Messages.InsufficientPermissions + " " + Messages.ChangesWillNotBeSaved;
                    }

                }

            }
        }

        protected override void OnUnload(EventArgs e)
        {
            base.OnUnload(e);
            //unload is the last event called that does not show the form! 
            //so put it in a plce that only unload can call
            this.CommitChanges();
        }
		
        #endregion

        protected override void CreateChildControls()
        {
            // Runs again whenever ChildControlsCreated is reset after a select, share or branch.
            this.Controls.Clear();

            this.container = new Container(this);

            // instantiate the default template if there is no specified one
            if (editorTemplate == null)
            {
                if (Page != null)
                {
                    // Template lookup order: the TypeContainer's path, then the provider's
                    // default, then the built-in template when the file does not exist.
                    string path = ((GenericContent)this.TypeContainer).EditorTemplatePath;
                    if (string.IsNullOrEmpty(path))
                        path = this.manager.Provider.EditorTemplate;

                    if (File.Exists(Page.MapPath(path)))
                        editorTemplate = Page.LoadTemplate(path);
                    else
                        editorTemplate = new DefaultEditorTemplate();
                }
            }

            // Controls that are mother controls are directly stored in container instance.
            editorTemplate.InstantiateIn(container);
            // under Mono a loaded template builds its controls when it joins the page: add the container first
            Controls.Add(container);

            // subscribe to motherControl events
            container.Editor.TextChanged += new EventHandler(this.radEditor_TextChanged);

            if (container.Warning != null)
            {
                if (container.Warning is ITextControl)
                {
                    ITextControl tc = (ITextControl)container.Warning;
                    if (string.IsNullOrEmpty(tc.Text))
                        tc.Text = Messages.SharedContentWarning;
                }
            }

            if (this.container.SelectContentButton != null)
            {
                // Command names are set here so Button_Command matches whatever names the template
                // gave.
                this.container.SelectContentButton.CommandName = "SelectContent";
                this.container.SelectContentButton.Command += new CommandEventHandler(this.Button_Command);
            }

            if (this.container.ShareBranchButton != null)
            {

                this.container.ShareBranchButton.CommandName = "ShareContent";
                this.container.ShareBranchButton.Command += new CommandEventHandler(this.Button_Command);
            }

            // The dialogs are added on every build. The select dialog builds no children until its
            // Show is called.
            this.shareDialog = new ShareContentDialog();
            this.shareDialog.Changed += new EventHandler<EventArgs>(this.shareDialog_Changed);
            Controls.Add(this.shareDialog);

            this.selectDialog = new SelectContentDialog();
            this.selectDialog.Changed += new EventHandler<EventArgs>(this.selectDialog_Changed);
            Controls.Add(this.selectDialog);

        }
        #region Event Handlers

        /// <summary>
        /// We should be able to select shared content with branch button.
        /// Button is enabled only if the current content id is invalid.
        /// However when one may want to branch an already branched content.
        /// In that case createdontet is invoked and a new content is created even though it exists
        /// </summary>
        private void BranchContent()
        {
            // The content's HTML is handed to the host as a plain value and the id is dropped, so
            // the next EditValue treats it as unshared HTML. Missing content yields an empty
            // string.
            IContent cont = this.manager.GetContent(this.contId);
            object htmlContent = cont == null ? string.Empty : cont.Content;
            this.OnValueChanged(new ValueChangedEventArgs(htmlContent));
            this.contId = Guid.Empty;
            // Forces CreateChildControls to run again for the new value.
            this.ChildControlsCreated = false;
        }

        /// <summary>
        /// This method will ensure that any unsaved changes will be cancelled!
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Host_Canceled(object sender, EventArgs e)
        {
            if (this.performCnacel)
                this.manager.CancelChanges(contId);
        }
        private void shareDialog_Changed(object sender, EventArgs e)
        {
            // Demand throws when the Create right is missing, before anything is created.
            this.manager.GetPermission(CrudRights.Create).Demand();

            // The order is: create the content, let the dialog's meta fields attach to it and
            // save, then save the content. Only then is its id known.
            IContent staged = this.manager.CreateContent("text/html");
            staged.Content = this.container.Editor.Html;

            ContentMetaFields cmf = (ContentMetaFields)sender;
            cmf.Content = staged;
            cmf.SaveContent();
            this.manager.SaveContent(staged);

            this.contId = staged.ID;

            // The value becomes the 36-character id string, so EditValue reloads it as shared
            // content.
            this.OnValueChanged(new ValueChangedEventArgs((object)contId.ToString()));

            this.ChildControlsCreated = false;
        }

        private void selectDialog_Changed(object sender, EventArgs e)
        {
            this.contId = this.selectDialog.SelectedItemID;
            this.OnValueChanged(new ValueChangedEventArgs((object)contId.ToString()));

            this.ChildControlsCreated = false; // re-read the file
        }
        private void Button_Command(object sender, CommandEventArgs e)
        {

            switch (e.CommandName)
            {
                case "ShareContent":
                    // Switching or branching content must not save pending edits to the old
                    // content on unload.
                    this.commit = false;

                    if (this.contId != Guid.Empty)
                    {
                        // this is the branch content button
                        this.BranchContent();
                    }
                    else
                    {
                        this.manager.GetPermission(CrudRights.Create).Demand();
                        shareDialog.Show(this.providerName);
                    }
                    break;

                case "SelectContent":
                    this.commit = false;
                    this.selectDialog.Show(this.providerName);
                    break;

                default:
                    break;
            }

        }

        // You are not expected to call content save in Editor_OnTextChanged. This will be to costly method and it could provide Fake
        // commits because user can save the content apply changes again and exit without saving again (we do provide Cancel button).
        private void radEditor_TextChanged(object sender, EventArgs e)
        {
            string id;

            // For shared content the text goes into the staged copy and the reported value is its
            // id. Otherwise the reported value is the HTML itself.
            if (contId != Guid.Empty)
            {
                // be sure that we change the staged content. 
                this.content = this.manager.GetStagedContent(this.contId);
                if (content == null)
                    throw new ArgumentException(Messages.InvalidContentId);

                content.Content = this.container.Editor.Html;
                id = content.ID.ToString();

                // Saved in CommitChanges on unload, not here.
                this.commit = true; // because we modify attached content!
            }
            else
            {
                id = this.container.Editor.Html;
            }

            this.OnValueChanged(new ValueChangedEventArgs((object)id));
        }


        #endregion

        #region Private Methods

        private void CommitChanges()
        {
            // Saving needs all three conditions. A user without Modify rights can still type, but
            // nothing is stored, which matches the ChangesWillNotBeSaved warning.
            if (this.commit && content != null)
                if (canModify)
                    this.manager.SaveContent(this.content);
        }

        #endregion

        #region Template of the Control

        private class DefaultEditorTemplate : ITemplate
        {
            #region ITemplate Members

            public void InstantiateIn(Control container)
            {
                Telerik.WebControls.RadEditor e = new Telerik.WebControls.RadEditor();
                // The container finds these controls by ID: "SharedContentInfo", "SelectContent"
                // and "ShareContent". The editor is found by type. The default template has no
                // "lockedWarning", so LockedWarning is null with it.
                e.ID = "ContentEditor";
                e.Width = Unit.Percentage(100);
                container.Controls.Add(e);

                HtmlGenericControl footLinks = new HtmlGenericControl("div");
                footLinks.Attributes.Add("class", "footLinks");
                container.Controls.Add(footLinks);

                HtmlGenericControl warning = new HtmlGenericControl("p");
                warning.ID = "SharedContentInfo";
                warning.EnableViewState = false;
                warning.InnerText = Messages.SharedContentWarning;
                footLinks.Controls.Add(warning);

                LinkButton sell = new LinkButton();
                sell.ID = "SelectContent";
                sell.Text = Messages.SelectSharedContent;
                sell.CommandName = "Select";
                sell.CssClass = "select";
                footLinks.Controls.Add(sell);

                LinkButton share = new LinkButton();
                share.ID = "ShareContent";
                share.Text = Messages.ShareContent;
                share.CommandName = "Share";
                share.CssClass = "share";
                footLinks.Controls.Add(share);
            }

            #endregion
        }

        #endregion

        /// <summary>
        /// Represents a container that it is passed inside the template and also used internally to store all the mother controls of the control.         
        /// </summary>
        private class Container : GenericContainer<HtmlContentEditor>
        {
            private bool loaded;
            private Telerik.WebControls.RadEditor editor;
            private Control warning;
            private IButtonControl shareBranchButton;
            private IButtonControl selectContentButton;
            private ITextControl lockedWarning;

            public Container(HtmlContentEditor owner)
                : base(owner)
            {
            }

            public Telerik.WebControls.RadEditor Editor
            {
                get
                {
                    // The required editor is looked up once and cached.
                    if (this.editor == null)
                        this.editor = this.FindRequiredControl<Telerik.WebControls.RadEditor>();

                    return this.editor;
                }
            }

            public Control Warning
            {
                get
                {
                    this.LoadOptionalControls();
                    return warning;
                }
            }

            public IButtonControl SelectContentButton
            {
                get
                {
                    this.LoadOptionalControls();
                    return selectContentButton;
                }
            }

            public IButtonControl ShareBranchButton
            {
                get
                {
                    this.LoadOptionalControls();
                    return shareBranchButton;
                }
            }

            public ITextControl LockedWarning
            {
                get
                {
                    this.LoadOptionalControls();
                    return lockedWarning;
                }
            }

            private void LoadOptionalControls()
            {
                // Optional controls are looked up once per container. A new container is made on
                // every CreateChildControls, so each build gets fresh lookups.
                if (!this.loaded)
                {
                    this.loaded = true;
                    this.warning = this.FindOptionalControl<Control>("SharedContentInfo");
                    this.shareBranchButton = (IButtonControl)FindOptionalControl<Control>("ShareContent");
                    this.selectContentButton = (IButtonControl)FindOptionalControl<Control>("SelectContent");
                    // This ID is lower camel case, unlike the other IDs the container looks up.
                    this.lockedWarning = (ITextControl)FindOptionalControl<Control>("lockedWarning");
                }
            }

        }

        #endregion
    }

}
