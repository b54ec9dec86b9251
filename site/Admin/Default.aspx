<%@ Page Language="C#" Inherits="Telerik.Cms.Web.AdminPage" MasterPageFile="~/Admin/Admin.master" %>
<%@ Import Namespace="Telerik.Cms" %>
<%-- "Dashboard": the site's pages and templates as DashboardManager's CmsManager gives them --%>
<script runat="server">
	public override string MenuItemName
	{
		get { return "dashboard"; }
	}

	protected override void OnLoad(EventArgs e)
	{
		ContentTitle = "Dashboard";
		base.OnLoad(e);
		DashboardManager dashboard = new DashboardManager();
		pages.DataSource = dashboard.CmsManager.GetPages(Guid.Empty);
		templates.DataSource = dashboard.CmsManager.GetTemplates();
		pages.DataBind();
		templates.DataBind();
	}
</script>
<asp:Content ContentPlaceHolderID="Content" runat="server">
  <h2>Pages</h2>
  <asp:Repeater ID="pages" runat="server">
    <HeaderTemplate><ul class="pages"></HeaderTemplate>
    <ItemTemplate><li><a href='<%# ResolveUrl("~/Admin/Pages.aspx?select=" + Eval("ID")) %>'><%# Server.HtmlEncode((string)Eval("MenuName")) %></a> (<%# Eval("Status") %>)</li></ItemTemplate>
    <FooterTemplate></ul></FooterTemplate>
  </asp:Repeater>
  <p><a href='<%= ResolveUrl("~/Admin/Pages.aspx") %>'>Manage the pages</a></p>
  <h2>Templates</h2>
  <asp:Repeater ID="templates" runat="server">
    <HeaderTemplate><ul class="templates"></HeaderTemplate>
    <ItemTemplate><li><%# Server.HtmlEncode((string)Eval("Name")) %></li></ItemTemplate>
    <FooterTemplate></ul></FooterTemplate>
  </asp:Repeater>
</asp:Content>
