<%@ Page Language="C#" Inherits="Telerik.Cms.Web.AdminPage" MasterPageFile="~/Admin/Admin.master" %>
<%@ Register TagPrefix="sf" Namespace="Telerik.Cms.Web.UI" Assembly="Telerik.Cms" %>
<%@ Import Namespace="System.Xml" %>
<%@ Import Namespace="Telerik.Cms" %>
<%-- "Workflow settings": telerik/cms allowPageWorkflow, written to web.config as the start-up wizard writes it
     (the application restarts), and the permissions of the CMS, its modules and its pages (ManagePermissions) --%>
<script runat="server">
	public override string MenuItemName
	{
		get { return "admin_general"; }
	}

	public override GlobalRights RightsRequired
	{
		get { return GlobalRights.ManagePermissions; }
	}

	protected override void OnInit(EventArgs e)
	{
		ContentTitle = "Workflow settings";
		base.OnInit(e);
	}

	protected override void OnLoad(EventArgs e)
	{
		base.OnLoad(e);
		if (!IsPostBack)
			allowPageWorkflow.Checked = Telerik.Cms.ConfigHelper.CmsHandler.AllowPageWorkflow;
	}

	protected void Save_Click(object sender, EventArgs e)
	{
		XmlDocument config = new XmlDocument();
		config.PreserveWhitespace = true;
		config.Load(MapPath("~/web.config"));
		((XmlElement)config.SelectSingleNode("/configuration/telerik/cms")).SetAttribute("allowPageWorkflow", allowPageWorkflow.Checked ? "true" : "false");
		string path = MapPath("~/web.config");
		// Mono unloads the application as soon as web.config changes, with this answer still being written:
		// the file is written once the answer is on its way
		System.Threading.ThreadPool.QueueUserWorkItem(delegate
		{
			System.Threading.Thread.Sleep(2000);
			config.Save(path);
		});
		saved.Visible = true;
	}
</script>
<asp:Content ContentPlaceHolderID="Content" runat="server">
  <fieldset class="Workflow">
    <legend>Page approval</legend>
    <asp:CheckBox ID="allowPageWorkflow" runat="server" Text="Pages go through the approval workflow before they are published" />
    <asp:Button ID="save" runat="server" Text="Save" OnClick="Save_Click" />
    <p id="saved" runat="server" class="Message" visible="false" enableviewstate="false">Saved. The site restarts with the new setting.</p>
  </fieldset>
  <sf:ManagePermissions ID="permissions" runat="server" />
</asp:Content>
