/*
 * Builds a tabbed web editor for one CMS control, found by its Guid, and saves the edits back. The
 * control is loaded once per build and shared: a Content tab appears only when the control type's
 * Content property carries a WebEditorAttribute, and a Properties tab always follows, with Done
 * and Cancel commands below. The selected id, client id, edited content and two flags survive
 * postbacks through control state. Select picks the target and rebuilds the children. A content
 * change stores the new value and forces a rebuild. Done raises Saving, checks permissions, saves
 * the control in the manager's transaction and refreshes the parent window, or shows the error
 * message instead.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using System.Web.UI.HtmlControls;
using Telerik.WebControls;
using System.ComponentModel;
using Telerik.Cms.Collections;
using System.IO;
using Telerik.Cms.Resources;

namespace Telerik.Cms.Web.UI
{
    /// <summary>
    /// Providess Web UI for editing control properties.
    /// </summary>
    public class ControlEditor : CompositeControl, IWebUITypeEditorHost
    {
        /// <summary>
        /// Id of the edited control; Guid.Empty means nothing is selected. It is kept in control
        /// state so CmsControl can reload the control lazily on each postback.
        /// </summary>
        Guid ctrlId;
        CmsManager manager;
        CmsWebControl cmsControl;
        RadTabStrip tabStrip;
        RadMultiPage multiPage;
        PlaceHolder commands;
        IWebUITypeEditor contentEditor;
        PropertyView propertyView;
        string defClientId;
        /// <summary>
        /// Latest content value, either read from the loaded control or taken from the content
        /// editor; Submit writes it onto the edited control.
        /// </summary>
        object content;
        /// <summary>
        /// True once the content editor has been given its starting value, so that rebuilds do not
        /// overwrite what the user typed.
        /// </summary>
        bool isValueSet;
        /// <summary>
        /// Chooses between a server-side Cancel button and a client-only link; it tracks whether
        /// any Canceled handler is attached.
        /// </summary>
        bool postbackOnCancel;

        /// <summary>
        /// Gets or sets the control that will be edited.
        /// </summary>
        /// <value>The CMS control.</value>
        [Browsable(false)]
        public CmsWebControl CmsControl
        {
            get
            {
                // Loads the control from the manager when only the id is known. An unknown id
                // throws, so the getter returns null only when no id is set.
                if (cmsControl == null && ctrlId != Guid.Empty)
                {
                    cmsControl = this.Manager.GetControl(ctrlId);
                    if (cmsControl == null)
                        throw new ApplicationException(Resources.Messages.InvalidControlId);
                }

                return cmsControl;
            }
            set
            {
                cmsControl = value;
                ctrlId = cmsControl == null ? Guid.Empty : cmsControl.ID;
                // Clearing ChildControlsCreated makes the next EnsureChildControls build the UI
                // for the new control.
                ChildControlsCreated = false;

            }
        }

        /// <summary>
        /// Gets a user-freindly title for the current instance of the control.
        /// </summary>
        /// <value>The title.</value>
        public string Title
        {
            get
            {
                if (CmsControl != null)
                {
                    string title;
                    CmsWebControl control = CmsControl;
                    // For ascx controls the type name is a file path, so "~/Controls/News.ascx"
                    // gives the title "News"; otherwise the CLR type name is used.
                    if (control.IsAscx)
                        title = Path.GetFileNameWithoutExtension(control.TypeName);
                    else
                        title = control.ControlType.Name;

                    // A named control gets its name as a prefix, for example "Header - Label".
                    if (!string.IsNullOrEmpty(control.Name)) return control.Name + " - " + title;

                    return title;
                }
                return Messages.Properties;
            }
        }

        private CmsManager Manager
        {
            get
            {
                // Created on first use and then reused, so both Transaction calls in Submit go to
                // the same manager.
                if (manager == null) manager = new CmsManager();
                return manager;
            }
        }





        /// <summary>
        /// The event key for the <see cref="Canceled"/> event.
        /// </summary>
        private static object EventCanceledKey = new object();
        /// <summary>
        /// Occurs when Clicked on Cancel link.
        /// </summary>
        [Category("Action")]
        public event EventHandler<EventArgs> Canceled
        {
            add
            {
                Events.AddHandler(EventCanceledKey, value);
                // Attaching a handler switches Cancel to a postback button, so the event can be
                // raised; this takes effect when the children are next created.
                postbackOnCancel = true;
            }
            remove
            {
                Events.RemoveHandler(EventCanceledKey, value);
                // Stays true while any handler remains in the list.
                postbackOnCancel = Events[EventCanceledKey] != null;
            }
        }

        /// <summary>
        /// The event key for the <see cref="Saving"/> event.
        /// </summary>
        private static object EventSavingKey = new object();
        /// <summary>
        /// Occurs when Clicked on Submit control.
        /// </summary>
        [Category("Action")]
        public event EventHandler<EventArgs> Saving
        {
            add { Events.AddHandler(EventSavingKey, value); }
            remove { Events.RemoveHandler(EventSavingKey, value); }
        }

        /// <summary>
        /// Selects the specified control from the specified asp.net contents design surface.
        /// </summary>
        /// <param name="controlId">The control id.</param>
        /// <param name="defClientId">The def client id.</param>
        public void Select(Guid controlId,string defClientId)
        {
            ctrlId = controlId;
            this.defClientId = defClientId;
            cmsControl = null;
            // Reset so the next build reads the content of the newly selected control.
            isValueSet = false;
            // Mono's RecreateChildControls builds the children twice, and the dropped ones keep their places
            // in the control state: build them once
            ChildControlsCreated = false;
            EnsureChildControls();
        }

        /// <summary>
        /// Gets the System.Web.UI.HtmlTextWriterTag value that corresponds to the Web server
        /// control. This property is used primarily by control developers.
        /// </summary>
        /// <returns>One of the <see cref="T:System.Web.UI.HtmlTextWriterTag"/> enumeration values.</returns>
        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.Init"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Without this registration, LoadControlState and SaveControlState would not be
            // called.
            if (Page != null) Page.RegisterRequiresControlState(this);
        }

        /// <summary>
        /// Restores control-state information from a previous page request that was saved
        /// by the <see cref="M:System.Web.UI.Control.SaveControlState"/> method.
        /// </summary>
        /// <param name="savedState">An <see cref="T:System.Object"/>
        /// that represents the control state to be restored.</param>
        protected override void LoadControlState(object savedState)
        {
            if (savedState != null)
            {
                object[] state = (object[])savedState;
                // The index order must match the array built in SaveControlState.
                ctrlId = (Guid)state[0];
                defClientId = (string)state[1];
                content = state[2];
                isValueSet = (bool)state[3];
                postbackOnCancel = (bool)state[4];
            }
        }

        /// <summary>
        /// Saves any state that has been added to the control.
        /// </summary>
        /// <returns>
        /// The server control's current state. If there is no state associated with the
        /// control, this method returns null.
        /// </returns>
        protected override object SaveControlState()
        {
            // Five slots: id, client id, content, isValueSet and postbackOnCancel.
            return new object[] { ctrlId, defClientId, content, isValueSet ,postbackOnCancel};
        }

        /// <summary>
        /// Creates the child controls used in rendering.
        /// </summary>
        protected override void CreateChildControls()
        {
            Controls.Clear();

            CmsWebControl cmsControl = CmsControl;
            // With no selected control, the editor renders only an empty div.
            if (cmsControl == null) return;
            contentEditor = GetContentEditor();
            // This single loaded instance is shared by the content editor and the property view,
            // and Submit saves it.
            Control ctrl = cmsControl.LoadControl(this.Page);
            // Falls back to the client id passed to Select when the loaded control has no ID.
            if (string.IsNullOrEmpty(ctrl.ID)) ctrl.ID = defClientId;
            tabStrip = new RadTabStrip();
            tabStrip.ID = "tabStrip1";
            tabStrip.SkinsPath = "~/Admin/Common/Skins/Tabstrip";
            tabStrip.Skin = "SitefinityNews";
            
            // The tab strip drives the multipage by ID, so the tab order must match the page view
            // order: Content first when present, then Properties.
            tabStrip.MultiPageID = "multiPage1";
            if (contentEditor != null)
                tabStrip.Tabs.Add(new Tab(Messages.Content));
            tabStrip.Tabs.Add(new Tab(Messages.Properties));
            tabStrip.SelectedIndex = 0;
            Controls.Add(tabStrip);

            multiPage = new RadMultiPage();
            multiPage.ID = "multiPage1";
            multiPage.SelectedIndex = 0;
            Controls.Add(multiPage);

            PageView pv;
            if (contentEditor != null)
            {
                pv = new PageView();
                multiPage.PageViews.Add(pv);
                contentEditor.TypeContainer = ctrl;
                contentEditor.HostControl = this;
                // Edits made in the content editor reach ContentEditor_ValueChanged.
                contentEditor.ValueChanged += new EventHandler<ValueChangedEventArgs>(ContentEditor_ValueChanged);
                pv.Controls.Add((Control)contentEditor);
                // Only the first build after Select, or after a value change, reads Content and
                // passes it to the editor; later rebuilds keep the stored value.
                if (!isValueSet)
                {
                    // The cast holds because an editor exists only for types that implement
                    // IContentContainer.
                    content = ((IContentContainer)ctrl).Content;
                    contentEditor.EditValue(content);
                    isValueSet = true;
                }
            }



            pv = new PageView();
            multiPage.PageViews.Add(pv);

            propertyView = new PropertyView();
            propertyView.EditedControl = ctrl;
            pv.Controls.Add(propertyView);



            commands = new PlaceHolder();
            Controls.Add(commands);

            LinkButton btnSubmit = new LinkButton();
            btnSubmit.CssClass = "CmsButLeft ok";
            btnSubmit.CommandName = "Submit";
            btnSubmit.Command += new CommandEventHandler(Button_Command);
            commands.Controls.Add(btnSubmit);

            HtmlGenericControl imgOk = new HtmlGenericControl("strong");
            imgOk.Attributes.Add("class", "CmsButRight light");
            imgOk.InnerText = Messages.DoneMessage;
            btnSubmit.Controls.Add(imgOk);

            commands.Controls.Add(new LiteralControl("<span class=\"cmsorlbl\"> " + Messages.Or + " </span>"));

            // Cancel posts back only when a Canceled handler exists; otherwise a client link
            // closes the parent's properties window without a round trip.
            if (postbackOnCancel)
            {
                LinkButton btnCancel = new LinkButton();
                btnCancel.CssClass = "cmscclcmd";
                btnCancel.Text = Messages.Cancel;
                btnCancel.CommandName = "Cancel";
                btnCancel.Command += new CommandEventHandler(Button_Command);
                commands.Controls.Add(btnCancel);
            }
            else
            {
                HtmlAnchor btnCancel = new HtmlAnchor();
                btnCancel.Attributes.Add("class", "cmscclcmd");
                btnCancel.InnerText = Messages.Cancel;
                btnCancel.HRef = "javascript:parent.ctrlPropsWin.Close()";
                commands.Controls.Add(btnCancel);
            }
        }



        private IWebUITypeEditor GetContentEditor()
        {
            if (CmsControl != null)
            {
                Type type = CmsControl.ControlType;
                if (typeof(IContentContainer).IsAssignableFrom(type))
                {
                    // The first WebEditorAttribute on the Content property names the editor type,
                    // which is resolved and instantiated. Types without one get only the
                    // Properties tab.
                    PropertyDescriptor prop = TypeDescriptor.GetProperties(type).Find("Content", false);
                    if (prop != null)
                    {
                        foreach (Attribute atr in prop.Attributes)
                        {
                            if (atr is WebEditorAttribute)
                                return (IWebUITypeEditor)Activator.CreateInstance(Telerik.Utilities.TypeResolutionService.ResolveType(((WebEditorAttribute)atr).EditorTypeName));
                        }
                    }
                }

            }
            return null;
        }

        /// <summary>
        /// Removes the editor UI. On success it registers a script that refreshes the parent
        /// controlManager; on failure it shows only the exception message.
        /// </summary>
        private void CloseWindow(Exception ex)
        {
            Controls.Clear();
            if (ex == null)
            {
                string closeScript = "parent.controlManager.Refresh();";

                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "refresh", closeScript, true);
            }
            else
            {
                Label l = new Label();
                l.Text = ex.Message;
                Controls.Add(l);
            }
        }

        /// <summary>
        /// With throwException true, the first page without Modify rights makes Demand throw. With
        /// it false, the method returns false at that page. A control with no page links passes.
        /// </summary>
        private bool CheckPermissions(bool throwException)
        {
            PagePermission permission;
            foreach (CmsWebControlLink link in CmsControl.PageLinks)
            {
                permission = new PagePermission(link.Page, PageRights.Modify);
                if (throwException)
                    permission.Demand();
                else if (!permission.CheckDemand()) return false;
            }
            return true;
        }

        private void ContentEditor_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            if (CmsControl != null)
            {
                // The new value is applied to a freshly loaded instance and stored for Submit.
                // Clearing isValueSet makes the rebuild feed the editor again.
                IContentContainer ctrl = (IContentContainer)CmsControl.LoadControl(Page);
                ctrl.Content = e.Value;
                content = e.Value;
                isValueSet = false;
                // the controls made so far give up their control state to the ones made anew (Mono)
                ControlHelper.ReleaseControlState(this);
                ChildControlsCreated = false;
            }
        }

        private void Button_Command(object sender, CommandEventArgs e)
        {
            Control ctrl;
            switch (e.CommandName)
            {
                case "Submit":
                    try
                    {
                        // Saving is raised before the permission demand, so handlers run even when
                        // the demand then fails. Any exception from handlers, permissions or
                        // commit is caught below and shown in place of the editor.
                        OnSaving(EventArgs.Empty);
                        CheckPermissions(true);
                        Manager.Transaction.Join(CmsControl);
                        ctrl = propertyView.EditedControl;
                        // The content held from the editor is written onto the edited control
                        // before it is stored.
                        if (ctrl is IContentContainer) ((IContentContainer)ctrl).Content = content;
                        CmsControl.SetControl(ctrl);
                        Manager.Transaction.Commit();
                        CloseWindow(null);
                    }
                    catch (Exception ex)
                    {
                        CloseWindow(ex);
                    }
                    break;
                case "Cancel":
                    OnCanceled(EventArgs.Empty);
                    // Clears both the control and its id, so later builds create no editor.
                    CmsControl = null;
                    CloseWindow(null);
                    break;
                default:
                    break;
            }
        }

        private void OnCanceled(EventArgs e)
        {
            // Handlers are kept in the Events list under the static key; the entry is null when
            // none are attached.
            EventHandler<EventArgs> cnc = (EventHandler<EventArgs>)Events[EventCanceledKey];
            if (cnc != null) cnc(this, e);
        }

        private void OnSaving(EventArgs e)
        {
            EventHandler<EventArgs> svg = (EventHandler<EventArgs>)Events[EventSavingKey];
            if (svg != null) svg(this, e);
        }
    }
}
