/*
 * Renders a provider selector and content/permissions buttons for a control panel that it finds by
 * ID in the same naming container. CreateChildControls picks a provider the current user may view,
 * builds the UI from a template and wires up the list and buttons. The chosen provider name is
 * kept in control state across postbacks. Button commands switch the panel's mode, and a list
 * selection changes the provider and rebuilds the children. OnPreRender hands the current provider
 * name to the panel before rendering. If the user may view no provider, no child controls are
 * built.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Cms.Engine.Configuration;
using Telerik.Cms.Engine.Resources;
using Telerik.Cms.Engine.Security;
using Telerik.Security.Permissions;
using Telerik.Web.UI;


namespace Telerik.Cms.Engine.WebControls.Admin
{
    public class CommandPanel : CompositeControl, IControlPanelCommand
    {
        /// <summary>
		/// Gets or sets the ID of the Control Panel.
		/// </summary>
        public string ControlPanelID
        {
            get
            {
                return panelId;
            }
            set
            {
                panelId = value;
            }
        }
        /// <summary>
        /// Template that builds the panel's UI. When it is left null, CreateChildControls loads one
        /// from ItemTemplatePath or from the provider's template, or uses the built-in layout. Any
        /// template must create controls with the IDs providersList, contentViewButton and
        /// permissionViewBotton, because Container looks them up by those IDs.
        /// </summary>
        public ITemplate ItemTemplate
        {
            get
            {
                return itemTemplate;
            }
            set
            {
                itemTemplate = value;
            }
        }
        public string ItemTemplatePath
        {
            get
            {
                string value = (string)this.ViewState["ItemTemplatePath"];
                // A missing or null ViewState entry reads as empty, which CreateChildControls
                // takes to mean the selected provider's CommandPanelTemplate should be used.
                return String.IsNullOrEmpty(value) ? String.Empty : value;
            }
            set
            {
                this.ViewState["ItemTemplatePath"] = value;
            }
        }

        /// <summary>
        /// Left empty, together with RenderEndTag, so the control emits no wrapping element of its
        /// own and only the template's markup is rendered.
        /// </summary>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {            
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {            
		}

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Registering makes the page call SaveControlState and LoadControlState, so the
            // selected provider survives postbacks even when view state is turned off.
            if (this.Page != null)
                this.Page.RegisterRequiresControlState(this);
        }    
        
        /// <summary>
        /// The saved state is only the provider name string, matching what SaveControlState
        /// returns.
        /// </summary>
        protected override void LoadControlState(Object savedState)
        {
            providerName = (string)savedState;
        }
        
        protected override Object SaveControlState()
        {
            return providerName;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The panel is looked up by ControlPanelID in this control's naming container, so both
            // controls must sit in the same container. The provider chosen in CreateChildControls
            // or from the list is passed to the panel here, before rendering.
            ControlPanel cp = (ControlPanel)this.NamingContainer.FindControl(this.ControlPanelID);
            cp.ProviderName = providerName;            
        }
        
        protected override void CreateChildControls()
        {
            // Clearing first lets RecreateChildControls rebuild the UI after a provider change
            // without leaving the old controls behind.
            Controls.Clear();

            //if provider is not specified use the security settings
            if (String.IsNullOrEmpty(providerName))
            {
                // get the global permissions
                Telerik.Cms.Engine.Security.GlobalPermissions globalPermissions = (Telerik.Cms.Engine.Security.GlobalPermissions)ContentManager.SecurityRoots[Telerik.Cms.Engine.Configuration.ConfigHelper.Handler.DefaultProvider];
                // create a GlobalPermission that demands access to view the control panel
                GlobalPermission globalPermission = new GlobalPermission(globalPermissions, CrudRights.View);
                // if current user has permissions to view the control panel select default provider
                if (globalPermission.CheckDemand())
                    providerName = Telerik.Cms.Engine.Configuration.ConfigHelper.Handler.DefaultProvider;
            }

            string[] authorizedProviders = null;
            int counter;
            // With a single provider, no per-provider check is made and no list is filled, so the
            // selector stays hidden. With several providers, each visible provider the user may
            // view is collected, and the first of them becomes the selection if none was chosen
            // yet.
            if (ContentManager.Providers.Count > 1)
            {
                // check if the user has permissions to view a specific provider
                counter = 0;
                // Sized for all providers. Slots for hidden or unauthorized providers stay null
                // and are skipped when the list is filled. Example: with providers A, B and C
                // where only B is authorized, the array becomes { "B", null, null }.
                authorizedProviders = new string[ContentManager.Providers.Count];
                foreach(ContentProviderBase provider in ContentManager.Providers.Values)
                {
                    if (provider.Visible)
                    {
                        GlobalPermission globalPermission = new GlobalPermission((Telerik.Cms.Engine.Security.GlobalPermissions)ContentManager.SecurityRoots[provider.Name], CrudRights.View);
                        // if current user has permissions to view a provider select the provider
                        if (globalPermission.CheckDemand())
                        {
                            if (String.IsNullOrEmpty(providerName))
                                providerName = provider.Name;
                            authorizedProviders[counter++] = provider.Name;
                        }
                    }
                }                
            }            

            // If no provider is selected means that user has no permissions - don't display the Control Panel
            if (String.IsNullOrEmpty(providerName))
                return;

            // The container gives the template a parent and typed access to the list and buttons
            // it creates.
            container = new Container(this);
            //Tell the template to instantiate inside this container
            if (itemTemplate == null)
            {
                if (this.Page != null)
                {
                    // An explicit ItemTemplatePath takes precedence; otherwise the selected
                    // provider's CommandPanelTemplate path is used.
                    string templatePath = String.IsNullOrEmpty(this.ItemTemplatePath) ? ContentManager.Providers[providerName].CommandPanelTemplate : this.ItemTemplatePath;
                    // The virtual path is mapped to disk and checked first, so a missing file
                    // falls back to DefaultItemTemplate.
                    if (System.IO.File.Exists(this.Page.MapPath(templatePath)))
                        itemTemplate = this.Page.LoadTemplate(templatePath);
                    else
                        itemTemplate = new DefaultItemTemplate();
                }
            }
            itemTemplate.InstantiateIn(container);

            ListControl providersList = container.ProvidersList;
            ListItem item;
            if (authorizedProviders != null)
            {
                foreach (string provider in authorizedProviders)
                    if (!String.IsNullOrEmpty(provider))
                    {
                        // Underscores in the provider name are shown as spaces, while the raw name
                        // stays as the item value that Providers_SelectedIndexChanged reads back.
                        // Example: "News_Items" is displayed as "News Items".
                        item = new ListItem(provider.Replace('_', ' '), provider);
                        if (provider == providerName)
                            item.Selected = true;
                        providersList.Items.Add(item);
                    }
                // The handler is attached only when the list was filled, that is, when more than
                // one provider is configured.
                providersList.SelectedIndexChanged += new EventHandler(Providers_SelectedIndexChanged);
            }
            // The selector appears only when the user can choose between at least two providers.
            providersList.Visible = providersList.Items.Count > 1;            

            // The command names set here are the keys that button_Command switches on.
            container.ContentViewButton.CommandName = "ContentView";
            container.ContentViewButton.Command += new CommandEventHandler(button_Command);

            container.PermissionViewBotton.CommandName = "PermissionsView";
            container.PermissionViewBotton.Command += new CommandEventHandler(button_Command);
            
            Controls.Add(container);
        }

        /// <summary>
        /// Switches the panel between the content list and the permissions view. An unknown command
        /// name leaves the mode unchanged.
        /// </summary>
        private void button_Command(object sender, CommandEventArgs e)
        {
            ControlPanel cp = (ControlPanel)this.NamingContainer.FindControl(this.ControlPanelID);
            switch (e.CommandName)
            {
                case "ContentView":
                    cp.Mode = ControlPanel.Modes.List;
                    break;
                
                case "PermissionsView":
                    cp.Mode = ControlPanel.Modes.Permissions;
                    break;
            }            
        }

        private void Providers_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedValue is the raw provider name, not the displayed text with spaces.
            providerName = (((ListControl)sender).SelectedValue);            
            ControlPanel cp = (ControlPanel)this.NamingContainer.FindControl(this.ControlPanelID);
            cp.ProviderName = providerName;
            // Rebuilding recomputes the template path and refills the list with the new provider
            // selected.
            RecreateChildControls();            
        }

        private string panelId;
        /// <summary>
        /// Persisted through control state. It stays empty until CreateChildControls finds a
        /// provider the user may view.
        /// </summary>
        private string providerName;
        private ITemplate itemTemplate;
        private Container container;

        /// <summary>
        /// Looks up each template control by its ID on first access and caches it for later calls.
        /// </summary>
        private class Container : Telerik.Web.UI.GenericContainer<CommandPanel>
        {
            public Container(CommandPanel owner) : base (owner) {}

            public ListControl ProvidersList
            {
                get
                {
                    if (this.providersList == null)
                        this.providersList = this.FindRequiredControl<ListControl>("providersList");
                    return this.providersList;
                }
            }

            public IButtonControl ContentViewButton
            {
                get
                {
                    if (this.contentViewButton == null)
                        this.contentViewButton = (IButtonControl)this.FindControl(typeof(IButtonControl), "contentViewButton", true);                        
                    return this.contentViewButton;
                }
            }

            public IButtonControl PermissionViewBotton
            {
                get
                {
                    if (this.permissionViewBotton == null)
                        this.permissionViewBotton = (IButtonControl)this.FindControl(typeof(IButtonControl), "permissionViewBotton", true);
                    return this.permissionViewBotton;
                }
            }
            
            private ListControl providersList;            
            private IButtonControl contentViewButton;
            private IButtonControl permissionViewBotton;
        }

        private class DefaultItemTemplate : ITemplate
        {
            /// <summary>
            /// Builds the fallback layout: a drop-down of providers, followed by a fieldset holding
            /// two link buttons. The IDs assigned here match the ones Container looks up.
            /// </summary>
            public void InstantiateIn( Control container)
            {                
                HtmlGenericControl div = new HtmlGenericControl("div");
                container.Controls.Add(div);

                DropDownList providersList = new DropDownList();
                providersList.ID = "providersList";
                // AutoPostBack submits the form as soon as the selection changes, which raises
                // Providers_SelectedIndexChanged on the server.
                providersList.AutoPostBack = true;
                div.Controls.Add(providersList);               
                
                HtmlGenericControl fieldset = new HtmlGenericControl("fieldset");
                div.Controls.Add(fieldset);

                HtmlGenericControl legend = new HtmlGenericControl("legend");
                legend.InnerText = Messages.Manage;
                fieldset.Controls.Add(legend);

                HtmlGenericControl list = new HtmlGenericControl("ul");
                fieldset.Controls.Add(list);
                                
                HtmlGenericControl li = new HtmlGenericControl("li");
                list.Controls.Add(li);

                LinkButton viewContentButton = new LinkButton();
                viewContentButton.Text = Messages.Content;
                viewContentButton.ID = "contentViewButton";
                li.Controls.Add(viewContentButton);

                li = new HtmlGenericControl("li");
                list.Controls.Add(li);
                
                viewContentButton = new LinkButton();
                viewContentButton.Text = Messages.Permissions;
                // This second button's ID is permissionViewBotton, the name that
                // Container.PermissionViewBotton searches for.
                viewContentButton.ID = "permissionViewBotton";
                li.Controls.Add(viewContentButton);
            }
        }
    }
}
