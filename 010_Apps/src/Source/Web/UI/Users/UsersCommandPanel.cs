/*
 * Renders as a div that holds an optional provider drop-down, two command links and a repeater of
 * roles, and turns their postback events into its own events. Handlers are kept in the control's
 * Events list under the static keys, and each child handler looks up its key and forwards the
 * event. The roles repeater draws on a RolesDataSource child whose ObjectCreating is relayed to
 * DataSourceCreating, so the page's handler decides which UserManager lists the roles each time
 * they bind.
 */
using System;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Security.WebControls
{
    /// <summary>
    /// The command panel of ManageUsers (ManageUsers.AttachCommandPanel): the membership providers when there
    /// are several (ProviderChanged), "All users" and "Manage roles" (Command AllUsers, ManageRoles) and the
    /// roles with their numbers of users (SpecialCommand Select, the role's name as the argument). The roles
    /// come from a RolesDataSource whose UserManager the handlers of DataSourceCreating give; Refresh shows
    /// them anew.
    /// </summary>
    public class UsersCommandPanel : CompositeControl, IUsersCommandPanel
    {
        /// <summary>
        /// Identity-only keys: one object per event, shared by every instance, used to store and
        /// fetch handlers in Events.
        /// </summary>
        private static readonly object ProviderChangedKey = new object();
        private static readonly object DataSourceCreatingKey = new object();
        private static readonly object CommandKey = new object();
        private static readonly object SpecialCommandKey = new object();

        /// <summary>
        /// Set only by CreateChildControls; Refresh calls EnsureChildControls first, so the field
        /// is filled before it binds.
        /// </summary>
        private Repeater roles;

        public event ProviderChangedEventHandler ProviderChanged
        {
            add { Events.AddHandler(ProviderChangedKey, value); }
            remove { Events.RemoveHandler(ProviderChangedKey, value); }
        }

        public event UsersDataSourceObjectEventHandler DataSourceCreating
        {
            add { Events.AddHandler(DataSourceCreatingKey, value); }
            remove { Events.RemoveHandler(DataSourceCreatingKey, value); }
        }

        public event CommandEventHandler Command
        {
            add { Events.AddHandler(CommandKey, value); }
            remove { Events.RemoveHandler(CommandKey, value); }
        }

        public event CommandEventHandler SpecialCommand
        {
            add { Events.AddHandler(SpecialCommandKey, value); }
            remove { Events.RemoveHandler(SpecialCommandKey, value); }
        }

        public void Refresh()
        {
            EnsureChildControls();
            roles.DataBind();
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        protected override void CreateChildControls()
        {
            // Clearing first keeps a rebuild from adding a second set of children.
            Controls.Clear();
            // The drop-down appears only with two or more membership providers. Each item's text
            // is also its value, so SelectedValue is a provider name, and AutoPostBack posts a
            // change back at once.
            if (Membership.Providers.Count > 1)
            {
                DropDownList providers = new DropDownList();
                providers.ID = "providers";
                providers.AutoPostBack = true;
                foreach (MembershipProvider provider in Membership.Providers)
                    providers.Items.Add(provider.Name);
                providers.SelectedIndexChanged += this.providers_SelectedIndexChanged;
                Controls.Add(providers);
            }

            AddLink("allUsers", "All users", "AllUsers");
            AddLink("manageRoles", "Manage roles", "ManageRoles");

            RolesDataSource dataSource = new RolesDataSource();
            dataSource.ID = "rolesDataSource";
            // Each bind of the roles asks the DataSourceCreating handlers for the UserManager
            // through this relay.
            dataSource.ObjectCreating += this.dataSource_ObjectCreating;
            Controls.Add(dataSource);

            roles = new Repeater();
            roles.ID = "roles";
            // The repeater binds through DataSourceID, and its header and footer wrap the items in
            // a ul with class Roles.
            roles.DataSourceID = dataSource.ID;
            roles.HeaderTemplate = new Markup("<ul class=\"Roles\">");
            roles.ItemTemplate = new RoleTemplate();
            roles.FooterTemplate = new Markup("</ul>");
            roles.ItemCommand += this.roles_ItemCommand;
            Controls.Add(roles);
        }

        /// <summary>
        /// Each link sits in its own paragraph, skips validation and reports through link_Command.
        /// </summary>
        private void AddLink(string id, string text, string commandName)
        {
            LinkButton link = new LinkButton();
            link.ID = id;
            link.Text = text;
            link.CommandName = commandName;
            link.CausesValidation = false;
            link.Command += this.link_Command;
            Controls.Add(new LiteralControl("<p>"));
            Controls.Add(link);
            Controls.Add(new LiteralControl("</p>"));
        }

        /// <summary>
        /// The original CommandEventArgs passes on unchanged with this panel as sender, so handlers
        /// see AllUsers or ManageRoles.
        /// </summary>
        private void link_Command(object sender, CommandEventArgs e)
        {
            CommandEventHandler handler = (CommandEventHandler)Events[CommandKey];
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Rebuilt as plain CommandEventArgs, so SpecialCommand handlers get Select and the role
        /// name without the repeater item.
        /// </summary>
        private void roles_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            CommandEventHandler handler = (CommandEventHandler)Events[SpecialCommandKey];
            if (handler != null)
                handler(this, new CommandEventArgs(e.CommandName, e.CommandArgument));
        }

        /// <summary>
        /// ProviderChanged fires before Refresh, so handlers can switch to the chosen provider
        /// before the roles bind again through DataSourceCreating.
        /// </summary>
        private void providers_SelectedIndexChanged(object sender, EventArgs e)
        {
            ProviderChangedEventHandler handler = (ProviderChangedEventHandler)Events[ProviderChangedKey];
            if (handler != null)
                handler(this, new ProviderChangedEventArgs(((DropDownList)sender).SelectedValue));
            Refresh();
        }

        private void dataSource_ObjectCreating(object sender, UsersDataSourceEventArgs e)
        {
            UsersDataSourceObjectEventHandler handler = (UsersDataSourceObjectEventHandler)Events[DataSourceCreatingKey];
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// A template that writes a fixed HTML fragment.
        /// </summary>
        private class Markup : ITemplate
        {
            private string html;

            public Markup(string html)
            {
                this.html = html;
            }

            public void InstantiateIn(Control container)
            {
                container.Controls.Add(new LiteralControl(html));
            }
        }

        /// <summary>
        /// A role: a link that selects it, with its number of users.
        /// </summary>
        private class RoleTemplate : ITemplate
        {
            public void InstantiateIn(Control container)
            {
                container.Controls.Add(new LiteralControl("<li>"));
                // The link gets its text and argument only at data binding, from the item's data.
                LinkButton link = new LinkButton();
                link.CommandName = "Select";
                link.CausesValidation = false;
                link.DataBinding += this.link_DataBinding;
                container.Controls.Add(link);
                container.Controls.Add(new LiteralControl("</li>"));
            }

            private void link_DataBinding(object sender, EventArgs e)
            {
                LinkButton link = (LinkButton)sender;
                // The link's naming container is the RepeaterItem, whose DataItem is taken to be a
                // RoleInfo.
                RoleInfo role = (RoleInfo)((RepeaterItem)link.NamingContainer).DataItem;
                // A role Editors with 3 users shows as "Editors (3)". The name is HTML-encoded for
                // display, while CommandArgument keeps it raw for the select handler.
                link.Text = System.Web.HttpUtility.HtmlEncode(role.Name) + " (" + role.UsersCount + ")";
                link.CommandArgument = role.Name;
            }
        }
    }
}
