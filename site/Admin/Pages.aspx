<%@ Page Language="C#" Inherits="Telerik.Cms.Web.AdminPage" MasterPageFile="~/Admin/Admin.master" %>
<%@ Register TagPrefix="sf" Namespace="Telerik.Cms.Web.UI" Assembly="Telerik.Cms" %>
<%-- "Pages": the site tree (SiteMapPanel) beside the page editor (PageEditor). ?select=<id> shows a page, as
     the page editor's Done and Cancel (ToolBar) send the user back; &action=saved after Done published it --%>
<script runat="server">
	public override string MenuItemName
	{
		get { return "pages"; }
	}

	protected override void OnInit(EventArgs e)
	{
		ContentTitle = "Pages";
		KeysToRemove = new string[] { "select", "action" };
		base.OnInit(e);
	}

	protected override void OnLoad(EventArgs e)
	{
		base.OnLoad(e);
		string select = Request.QueryString["select"];
		if (!IsPostBack && !string.IsNullOrEmpty(select))
		{
			Guid id = new Guid(select);
			siteMap.SelectedPageID = id;
			pageEditor.Select(id);
			saved.Visible = Request.QueryString["action"] == "saved";
		}
	}
</script>
<asp:Content ContentPlaceHolderID="Content" runat="server">
  <p id="saved" runat="server" class="Message" visible="false" enableviewstate="false">The page has been saved and published.</p>
  <div class="SiteMap"><sf:SiteMapPanel ID="siteMap" runat="server" PageEditorID="pageEditor" /></div>
  <div class="Editor"><sf:PageEditor ID="pageEditor" runat="server" SiteMapPanelId="siteMap" /></div>
</asp:Content>
