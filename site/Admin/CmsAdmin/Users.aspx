<%@ Page Language="C#" Inherits="Telerik.Cms.Web.AdminPage" MasterPageFile="~/Admin/Admin.master" %>
<%@ Register TagPrefix="sf" Namespace="Telerik.Security.WebControls" Assembly="Telerik.Cms" %>
<%-- "User Management": the users and roles of the membership and role providers (ManageUsers) beside its
     command panel (UsersCommandPanel: all users, the roles, managing the roles); for users with ManageUsers --%>
<script runat="server">
	public override string MenuItemName
	{
		get { return "admin_users"; }
	}

	public override Telerik.Cms.GlobalRights RightsRequired
	{
		get { return Telerik.Cms.GlobalRights.ManageUsers; }
	}

	protected override void OnInit(EventArgs e)
	{
		ContentTitle = "User Management";
		base.OnInit(e);
		manageUsers.AttachCommandPanel(commandPanel);
	}
</script>
<asp:Content ContentPlaceHolderID="Content" runat="server">
  <div class="CommandPanel"><sf:UsersCommandPanel ID="commandPanel" runat="server" /></div>
  <div class="Users">
    <sf:ManageUsers ID="manageUsers" runat="server"
      ListTemplatePath="~/Admin/ControlTemplates/Users/UsersList.ascx"
      InsertTemplatePath="~/Admin/ControlTemplates/Users/UserInsert.ascx"
      EditTemplatePath="~/Admin/ControlTemplates/Users/UserEdit.ascx"
      RolesTemplatePath="~/Admin/ControlTemplates/Users/Roles.ascx" />
  </div>
</asp:Content>
