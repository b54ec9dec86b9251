<%@ Page Language="C#" Inherits="Telerik.Cms.Web.AdminPage" MasterPageFile="~/Admin/Admin.master" %>
<%-- "Preview Site": the public site, from its default page --%>
<script runat="server">
	public override string MenuItemName
	{
		get { return "live"; }
	}

	protected override void OnInit(EventArgs e)
	{
		ContentTitle = "Preview Site";
		base.OnInit(e);
	}
</script>
<asp:Content ContentPlaceHolderID="Content" runat="server">
  <p><a href='<%= ResolveUrl("~/default.aspx") %>' target="_blank">Open the site in a new window</a></p>
  <iframe src='<%= ResolveUrl("~/default.aspx") %>' width="100%" height="600"></iframe>
</asp:Content>
