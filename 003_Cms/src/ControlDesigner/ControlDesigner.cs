using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI.Design;
using Telerik;
using System.ComponentModel.Design;
using Telerik.Web.UI;
using Telerik.Cms.Hosting;
using System.IO;
using System.Reflection;
using Telerik.Cms.UI;
using Norrinex.ORMapper.Enums;
using Telerik.Cms;
using System.Drawing.Design;
using System.ComponentModel.Design.Serialization;

namespace Telerik.Cms.Web.UI
{
    /// <summary>
    /// A class that provides a design surface for the cms control.
    /// </summary>
    [ToolboxData("<{0}:ControlDesigner runat=server></{0}:ControlDesigner>")]
    [DefaultProperty("Text")]
    public class ControlDesigner :
        CompositeControl, IContainer, IDisposable, IPostBackEventHandler
    {
        /// <summary>
        /// Occurs when the delete button is clicked
        /// </summary>
        public event EventHandler<ControlDeletingEventArgs> ControlDeleting;

        bool errorLoading;
        string title;
        string description;
        HtmlGenericControl container;
        StagedControlLink controlLink;
        Control controlToRender;
        HtmlGenericControl titleCtrl;
        Dictionary<Guid, string> ctrlErrors;
        HtmlAnchor editCtrlCmd;

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlDesigner"/> class.
        /// </summary>
        public ControlDesigner()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlDesigner"/> class.
        /// </summary>
        /// <param name="controlLink">The control link.</param>
        public ControlDesigner(StagedControlLink controlLink)
        {
            this.controlLink = controlLink;
        }

        /// <summary>
        /// This is null when the parameterless constructor was used.
        /// </summary>
        internal StagedControlLink ControlLink
        {
            get { return controlLink; }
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
        /// Adds HTML attributes and styles that need to be rendered to the specified
        /// <see cref="T:System.Web.UI.HtmlTextWriterTag"/>.
        /// </summary>
        /// <param name="writer">A <see cref="T:System.Web.UI.HtmlTextWriter"/>
        /// that represents the output stream to render HTML content on the client.</param>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // The element id equals ClientID, the same value passed first to
            // controlManager.AddControl.
            writer.AddAttribute(HtmlTextWriterAttribute.Id, this.ClientID); 
        }

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.Init"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Without this registration, LoadControlState and SaveControlState are never called
            // and ctrlErrors is lost between requests.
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
            // Load errors are kept in control state so that, on a postback, a control that failed
            // to load shows its stored message instead of being loaded again. This only works
            // because OnInit registers the control for control state.
            ctrlErrors = (Dictionary<Guid, string>)savedState;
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
            return ctrlErrors;
        }

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.PreRender"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            string appPath = Page.Request.ApplicationPath;
            // The client script gets a root ending in a slash, e.g. "/app" becomes "/app/" while
            // "/" stays unchanged.
            if (!appPath.EndsWith("/")) appPath += "/";
            Page.ClientScript.RegisterClientScriptResource(typeof(HelpBox), "Telerik.Web.UI.Resources.common.js");
            Page.ClientScript.RegisterClientScriptResource(typeof(ControlDesigner), "Telerik.Cms.Resources.controldesigner.js");
            // This registers a postback reference to this control with the argument "Refresh",
            // which RaisePostBackEvent receives.
            Page.ClientScript.RegisterStartupScript(typeof(ControlDesigner), "create", string.Format("ControlManager.Create(\"{0}\", \"{1}\");", appPath, Page.ClientScript.GetPostBackEventReference(this, "Refresh")), true);
            // titleCtrl is set by CreateChildControls, which ASP.NET runs before OnPreRender. The
            // script key is ClientID, so each designer on the page registers its own AddControl
            // call. The "create" script above is keyed per type, so it is emitted once however
            // many designers exist.
            if (controlLink != null) Page.ClientScript.RegisterStartupScript(typeof(ControlDesigner), ClientID, "controlManager.AddControl('" + ClientID + "','" + titleCtrl.ClientID + "'," + controlLink.Ordinal + ",'" + controlLink.ControlID + "','" + controlLink.ContainerID + "');",true);
        }

        /// <summary>
        /// Creates the child controls used in rendering.
        /// </summary>
        protected override void CreateChildControls()
        {
            // Drop targets surround the wrapper: "trga" comes before it and "trgb", added at the
            // end, comes after it.
            AddDropTarget(true);
            container = new HtmlGenericControl("div");
            container.Attributes.Add("class", "controlWrapper");
            container.ID = "cnt";
            Controls.Add(container);
            // SetTitle must run before the title text is set, the errorLoading check and the
            // edit-link state, because it sets title, description and errorLoading.
            SetTitle();
            titleCtrl = new HtmlGenericControl("div");
            titleCtrl.ID = "title";
            titleCtrl.Attributes.Add("class", "ControlTitle");
            container.Controls.Add(titleCtrl);        
            
            HtmlGenericControl controlName = new HtmlGenericControl("span");
            controlName.ID = "ltext";
            controlName.Attributes.Add("class", "controlName");
            // A red title bar marks a control whose type could not be resolved.
            if (errorLoading) titleCtrl.Style.Add(HtmlTextWriterStyle.BackgroundColor, "red");
            controlName.InnerText = title;
            if (!string.IsNullOrEmpty(description))
                controlName.Attributes.Add("title", description);
            titleCtrl.Controls.Add(controlName);

            

            HtmlGenericControl actions = new HtmlGenericControl("span");
            actions.Attributes.Add("class", "controlActions");
            titleCtrl.Controls.Add(actions);
            editCtrlCmd = new HtmlAnchor();
            editCtrlCmd.Title = Resources.Messages.Edit;
            editCtrlCmd.InnerText = Resources.Messages.Edit;
            editCtrlCmd.Attributes.Add("class", "edit");
            // Editing is offered only for a linked control whose type loaded.
            if (controlLink == null || errorLoading) editCtrlCmd.Disabled = true;
            actions.Controls.Add(editCtrlCmd);



            LinkButton btnDelete = new LinkButton();
            btnDelete.CommandName = "Delete";
            btnDelete.CssClass = "delete";
            btnDelete.ToolTip = Resources.Messages.Delete;
            btnDelete.Command += new CommandEventHandler(Button_Command);
            actions.Controls.Add(btnDelete);

            HtmlGenericControl imgDelete = new HtmlGenericControl("strong");
            
            imgDelete.InnerText = Resources.Messages.Delete;
            btnDelete.Controls.Add(imgDelete);


            
            

            // RenderControl must follow the creation of editCtrlCmd because it sets that link's
            // HRef.
            RenderControl();
            AddDropTarget(false);
        }

        private void Button_Command(object sender, CommandEventArgs e)
        {
            switch (e.CommandName)
            {
                case "Delete":
                    // Without a link, a delete click raises nothing.
                    if (controlLink != null) OnControlDeleting(new ControlDeletingEventArgs(controlLink.Control));
                    break;
                
            }
        }


        #region IPostBackEventHandler Members

        /// <summary>
        /// When implemented by a class, enables a server control to process an event raised
        /// when a form is posted to the server.
        /// </summary>
        /// <param name="eventArgument">A <see cref="T:System.String"/> that represents
        /// an optional event argument to be passed to the event handler.</param>
        public void RaisePostBackEvent(string eventArgument)
        {
            if (eventArgument.Equals("Refresh"))
            {
                
            }
        }

        #endregion

        private void AddDropTarget(bool above)
        {
            HtmlGenericControl mhc = new HtmlGenericControl("div");
            mhc.Attributes.Add("class", "cmsCtrlTarget");
            mhc.ID = above ? "trga" : "trgb";
            Controls.Add(mhc);
        }

        private void RenderControl()
        {
            if (controlLink != null)
            {
                try
                {
                    // A control that failed on an earlier request is not loaded again. Only its
                    // encoded message is shown.
                    if (ctrlErrors != null && ctrlErrors.ContainsKey(controlLink.ControlID))
                    {
                        container.Controls.Add(new LiteralControl(HttpUtility.HtmlEncode(ctrlErrors[controlLink.ControlID])));
                    }
                    else
                    {
                        // A user control is loaded and added live. Other controls are shown
                        // through their design-time HTML instead.
                        if (controlLink.Control.IsAscx)
                        {
                            controlToRender = controlLink.Control.LoadControl(Page);
                            container.Controls.Add(controlToRender);
                        }
                        else
                        {
                            // A missing or wrongly typed "host" item makes this line throw. The
                            // outer catch then records the failure in ctrlErrors.
                            DesignerHost host = (DesignerHost)HttpContext.Current.Items["host"];

                            try
                            {

                                

                                controlToRender = host.CreateComponent(controlLink.Control, Page);
                                System.Web.UI.Design.ControlDesigner designer = (System.Web.UI.Design.ControlDesigner)host.GetDesigner((IComponent)controlToRender);
                                LiteralControl cds = new LiteralControl(designer.GetDesignTimeHtml());


                                container.Controls.Add(cds);
                            }
                            catch (ArgumentException ae)
                            {
                                // The control is loaded so the edit link below still gets an href,
                                // but it is not added to the container. This failure is not stored
                                // in ctrlErrors, so it is retried on the next request.
                                controlToRender = controlLink.Control.LoadControl(Page);
                                container.Controls.Add(new LiteralControl(HttpUtility.HtmlEncode(ae.Message)));
                            }
                        }
                    }
                }
                catch (Exception e)
                {

                    // Only the .ascx branch adds controlToRender to the container. Removing it
                    // drops a half-added control before its error text is shown.
                    if (container.Controls.Contains(controlToRender)) container.Controls.Remove(controlToRender);
                    container.Controls.Add(new LiteralControl(HttpUtility.HtmlEncode(e.Message)));
                    if (ctrlErrors == null) ctrlErrors = new Dictionary<Guid, string>();
                    // The message is stored under the control's ID so later postbacks take the
                    // first branch above.
                    ctrlErrors.Add(controlLink.ControlID, e.Message);
                }
                // This runs after failures too, whenever controlToRender was assigned before the
                // error. The client edit call needs both the link ID and the server ID of the
                // loaded control.
                if (controlToRender != null) editCtrlCmd.HRef = "javascript:controlManager.EditControl('" + controlLink.ControlID + "','" + controlToRender.ID + "')";
            }
        }

        /// <summary>
        /// Renders the children.
        /// </summary>
        /// <param name="writer">The <see cref="T:System.Web.UI.HtmlTextWriter"/> object that receives the server control content.</param>
        protected override void RenderChildren(HtmlTextWriter writer)
        {
            try
            {
                base.RenderChildren(writer);
            }
            catch (Exception ex)
            {
                // A failing child writes its exception message instead of failing the page. Output
                // written before the failure stays in place.
                writer.Write(ex.Message);
            }
        }




        
        void SetTitle()
        {
            if (controlLink != null)
            {
                CmsWebControl control = controlLink.Control;
                if (control.IsAscx)
                {
                    // A user control's title is its file name without the extension, e.g.
                    // "~/Controls/News.ascx" gives "News".
                    title = Path.GetFileNameWithoutExtension(control.TypeName);
                }
                else
                {
                    try
                    {
                        if (control.ControlType != null)
                        {
                            System.ComponentModel.AttributeCollection attrs = TypeDescriptor.GetAttributes(control.ControlType);
                            ToolboxItemAttribute ta = (ToolboxItemAttribute)attrs[typeof(ToolboxItemAttribute)];
                            if (ta != null && ta.ToolboxItemType != null)
                            {
                                ToolboxItem ti;
                                // A toolbox item constructor taking the control Type is preferred.
                                // Otherwise the parameterless constructor is used.
                                ConstructorInfo ci = ta.ToolboxItemType.GetConstructor(new Type[] { typeof(Type) });
                                if (ci == null)
                                    ti = (ToolboxItem)Activator.CreateInstance(ta.ToolboxItemType);
                                else
                                    ti = (ToolboxItem)Activator.CreateInstance(ta.ToolboxItemType, control.ControlType);
                                title = ti.DisplayName;
                                description = ti.Description;
                                // Mono's WebControlToolboxItem (of every WebControl) leaves the item empty
                                if (string.IsNullOrEmpty(title))
                                    title = control.ControlType.Name;
                            }
                            else
                            {
                                title = control.ControlType.Name;
                            }
                        }
                        else
                        {
                            // A type that cannot be resolved disables editing and turns the title
                            // red.
                            title = Resources.Messages.ErrorLodingControl;
                            errorLoading = true;
                        }
                    }
                    catch
                    {
                        title = Resources.Messages.ErrorLodingControl;
                        errorLoading = true;
                    }
                }
                // A named instance is prefixed, e.g. Name "Header" and title "News" give "Header -
                // News". This also applies to the error title.
                if (!string.IsNullOrEmpty(control.Name)) title = control.Name + " - " + title;
            }
           
        }


        /// <summary>
        /// Raises the <see cref="E:ControlDeleting"/> event.
        /// </summary>
        /// <param name="e">The <see cref="Telerik.Cms.Web.UI.ControlDeletingEventArgs"/> instance containing the event data.</param>
        protected void OnControlDeleting(ControlDeletingEventArgs e)
        {
            // The delegate is null when nothing has subscribed.
            if (ControlDeleting != null) ControlDeleting(this, e);
        }

        #region IContainer Members

        /// <summary>
        /// Adds the specified <see cref="T:System.ComponentModel.IComponent"/> to the
        /// <see cref="T:System.ComponentModel.IContainer"/> at the end of the list and assigns
        /// a name to the component.
        /// </summary>
        /// <param name="component">The <see cref="T:System.ComponentModel.IComponent"/>
        /// to add to the <see cref="T:System.ComponentModel.IContainer"/>.</param>
        /// <param name="name">The unique, case-insensitive name to assign to the component,
        /// or null.</param>
        public void Add(IComponent component, string name)
        {
            // This container holds at most one component. Adding replaces the held control and
            // overwrites the title with name, even when name is null.
            controlToRender = (Control)component;
            title = name;
        }

        /// <summary>
        /// Adds the specified <see cref="T:System.ComponentModel.IComponent"/> to the
        /// <see cref="T:System.ComponentModel.IContainer"/> at the end of the list.
        /// </summary>
        /// <param name="component">The <see cref="T:System.ComponentModel.IComponent"/>
        /// to add to the <see cref="T:System.ComponentModel.IContainer"/>.</param>
        public void Add(IComponent component)
        {
            controlToRender = (Control)component;
        }

        /// <summary>
        /// Gets all the components in the <see cref="T:System.ComponentModel.IContainer"/>.
        /// </summary>
        public ComponentCollection Components
        {
            get 
            {
                // With no held control, an empty collection is returned, never null.
                if (controlToRender == null) return new ComponentCollection(new IComponent[0]);
                return new ComponentCollection(new IComponent[] { controlToRender }); 
            }
        }

        /// <summary>
        /// Removes a component from the <see cref="T:System.ComponentModel.IContainer"/>.
        /// </summary>
        /// <param name="component">The component to remove.</param>
        public void Remove(IComponent component)
        {
            // Only the held component is released. Any other argument is ignored.
            if(component==controlToRender) controlToRender=null;
        }

        #endregion

    }

    /// <summary>
    /// Event argument for the <see cref="Telerik.Cms.Web.UI.ControlDesigner.ControlDeleting"/> event.
    /// </summary>
    public class ControlDeletingEventArgs : EventArgs
    {
        private CmsWebControl control;

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlDeletingEventArgs"/> class.
        /// </summary>
        /// <param name="control">The control.</param>
        public ControlDeletingEventArgs(CmsWebControl control)
        {
            this.control = control; 
        }

        /// <summary>
        /// Gets the instance of <see cref="CmsWebControl"/> link that will be deleted.
        /// </summary>
        /// <value>The control.</value>
        public CmsWebControl Control
        {
            get { return control; }
        }


    }
}
