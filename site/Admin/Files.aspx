<%@ Page Language="C#" Inherits="Telerik.Cms.Web.AdminPage" MasterPageFile="~/Admin/Admin.master" %>
<%@ Register TagPrefix="fm" Namespace="Telerik.FileManager" Assembly="Telerik.Cms" %>
<%@ Import Namespace="Telerik.Cms" %>
<%-- "Files": the file manager (ManageFiles) over the site folder. ?path=<folder under the site> opens that
     folder, as the template library's link to ~/App_Master/Library does --%>
<script runat="server">
	public override string MenuItemName
	{
		get { return "files"; }
	}

	public override GlobalRights RightsRequired
	{
		get { return GlobalRights.ManageFiles; }
	}

	protected override void OnInit(EventArgs e)
	{
		ContentTitle = "Files";
		KeysToRemove = new string[] { "path" };
		base.OnInit(e);
	}

	protected override void OnLoad(EventArgs e)
	{
		base.OnLoad(e);
		string path = Request.QueryString["path"];
		if (!IsPostBack && !string.IsNullOrEmpty(path))
			files.SelectedFolderName = MapPath("~/" + path);
	}
</script>
<asp:Content ContentPlaceHolderID="Content" runat="server">
  <fm:ManageFiles ID="files" runat="server" />
</asp:Content>
