/*
 * Sets up a site through a form built in code. OnInit adds a connection field and button, and adds
 * fields and a button for the first administrator only when the stored connection opens.
 * SaveConnection rewrites the Sitefinity connection string. CreateAdministrator adds the user to
 * Administrators and clears the cms section's disabled flag. Both end in Restarting, which sends a
 * refresh page and writes web.config in the background; once the site is enabled, OnPreInit sends
 * visits on to default.aspx.
 */
using System;
using System.Configuration;
using System.Data.Common;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;

namespace Telerik.Cms.Web
{
    /// <summary>
    /// The start-up wizard (cmsstartup.aspx), where every .aspx request goes while telerik/cms is
    /// disabled: it checks and saves the database connection, makes the first administrator (a user
    /// in the unrestricted role Administrators) and then enables the site (disabled="false").
    /// </summary>
    public class StartupPage : System.Web.UI.Page
    {
        /// <summary>
        /// Name of the connection string entry read on every request and rewritten by
        /// SaveConnection.
        /// </summary>
        private const string ConnectionName = "Sitefinity";
        private const string AdministratorsRole = "Administrators";

        /// <summary>
        /// userName, password and email stay null when the stored connection fails; in that case
        /// the administrator button is never added, so CreateAdministrator can't be raised.
        /// </summary>
        private TextBox connection, userName, password, email;
        private Label message;

        #region Methods

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // Passing true ends the response, so none of the page runs once the site is enabled.
            if (!ConfigHelper.CmsHandler.Disabled)
                Response.Redirect("~/default.aspx", true);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The message label is added first, so errors from CanConnect and the buttons show
            // above the fields.
            message = new Label();
            message.CssClass = "Error";
            Form.Controls.Add(message);

            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[ConnectionName];
            connection = AddField("Database connection (" + settings.ProviderName + ")", "connection", false);
            // On postback the text the user typed is kept instead of being reset to the saved
            // string.
            if (!IsPostBack)
                connection.Text = settings.ConnectionString;
            AddButton("Save the connection", SaveConnection);

            // The stored string, not the typed one, decides whether the administrator fields
            // appear, so a new string only counts after SaveConnection and the restart.
            if (CanConnect(settings.ConnectionString))
            {
                Form.Controls.Add(new LiteralControl("<h2>The first administrator</h2>"));
                userName = AddField("User name", "userName", false);
                password = AddField("Password", "password", true);
                email = AddField("E-mail", "email", false);
                AddButton("Create the administrator and start the site", CreateAdministrator);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Title = "Sitefinity start-up";
        }

        /// <summary>
        /// Adds a paragraph holding a label tied to the box by its ID, a line break and an
        /// 80-column box; secret makes it a password input.
        /// </summary>
        private TextBox AddField(string label, string id, bool secret)
        {
            TextBox box = new TextBox();
            box.ID = id;
            box.Columns = 80;
            if (secret)
                box.TextMode = TextBoxMode.Password;
            Label text = new Label();
            text.Text = label;
            text.AssociatedControlID = id;
            HtmlGenericControl row = new HtmlGenericControl("p");
            row.Controls.Add(text);
            row.Controls.Add(new LiteralControl("<br />"));
            row.Controls.Add(box);
            Form.Controls.Add(row);
            return box;
        }

        private void AddButton(string text, EventHandler click)
        {
            Button button = new Button();
            // IDs come from the form's control count at the time of adding, so they repeat across
            // requests as long as OnInit adds controls in the same order; postback routing to the
            // right click handler relies on that.
            button.ID = "button" + Form.Controls.Count;
            button.Text = text;
            button.Click += click;
            Form.Controls.Add(button);
        }

        /// <summary>
        /// Opens and then closes a connection with the configured provider and the given string;
        /// any exception is shown HTML-encoded in the message label and yields false.
        /// </summary>
        private bool CanConnect(string connectionString)
        {
            try
            {
                ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[ConnectionName];
                using (DbConnection con = DbProviderFactories.GetFactory(settings.ProviderName).CreateConnection())
                {
                    con.ConnectionString = connectionString;
                    con.Open();
                }
                return true;
            }
            catch (Exception ex)
            {
                message.Text = "The database can't be reached: " + Server.HtmlEncode(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Saves a connection string that works into web.config (the application restarts).
        /// </summary>
        private void SaveConnection(object sender, EventArgs e)
        {
            // Nothing is written unless the typed string opens a connection.
            if (!CanConnect(connection.Text))
                return;
            XmlDocument config = LoadConfig();
            XmlElement add = (XmlElement)config.SelectSingleNode("/configuration/connectionStrings/add[@name='" + ConnectionName + "']");
            // Only this attribute changes; everything else in the file is kept as loaded.
            add.SetAttribute("connectionString", connection.Text);
            Restarting(config, Request.RawUrl);
        }

        /// <summary>
        /// Makes the first administrator and enables the site.
        /// </summary>
        private void CreateAdministrator(object sender, EventArgs e)
        {
            MembershipCreateStatus status;
            // The new user is approved and has no question or answer; failures such as a duplicate
            // name come back through status, and the message shows the enum name.
            Membership.CreateUser(userName.Text, password.Text, email.Text, null, null, true, out status);
            if (status != MembershipCreateStatus.Success)
            {
                message.Text = "The administrator can't be created: " + status;
                return;
            }
            // The role is created only when missing, so an existing Administrators role is reused.
            if (!Roles.RoleExists(AdministratorsRole))
                Roles.CreateRole(AdministratorsRole);
            Roles.AddUserToRole(userName.Text, AdministratorsRole);

            XmlDocument config = LoadConfig();
            ((XmlElement)config.SelectSingleNode("/configuration/telerik/cms")).SetAttribute("disabled", "false");
            // The refresh then leads to Login.aspx, where the new administrator can sign in.
            Restarting(config, ResolveUrl("~/Login.aspx"));
        }

        /// <summary>
        /// Writes the changed web.config and goes on to a URL once the application has restarted on it
        /// (a request that comes while the application unloads is lost). Mono unloads the application as soon as
        /// the file changes, with the answer still being written: the file is written once the answer is on its way.
        /// </summary>
        private void Restarting(XmlDocument config, string url)
        {
            string path = Server.MapPath("~/web.config");
            // The delegate runs on a pool thread and waits one second before saving, so the
            // response below is already written.
            System.Threading.ThreadPool.QueueUserWorkItem(delegate
            {
                System.Threading.Thread.Sleep(1000);
                try
                {
                    config.Save(path);
                }
                catch (Exception ex)
                {
                    // A failed save is only traced; the visitor still gets the restart page.
                    System.Diagnostics.Trace.TraceError("web.config can't be saved: " + ex);
                }
            });
            Response.Clear();
            // The refresh page loads url after five seconds.
            Response.Write("<html><head><meta http-equiv=\"refresh\" content=\"5;url=" + Server.HtmlEncode(url) +
                "\" /><title>Sitefinity start-up</title></head><body><p>The site restarts with the new settings.</p></body></html>");
            // Response.End stops the page, so only this short page is sent.
            Response.End();
        }

        private XmlDocument LoadConfig()
        {
            XmlDocument config = new XmlDocument();
            // Keeping whitespace preserves the file's layout when it is saved back.
            config.PreserveWhitespace = true;
            config.Load(Server.MapPath("~/web.config"));
            return config;
        }

        #endregion
    }
}
