<%@ Page Language="C#" Inherits="Telerik.Cms.Web.AdminPage" MasterPageFile="~/Admin/Admin.master" %>
<%@ Register TagPrefix="sf" Namespace="Telerik.Cms.Web.UI" Assembly="Telerik.Cms" %>
<%@ Import Namespace="System.IO" %>
<%@ Import Namespace="Telerik.Cms" %>
<%-- "Templates": the templates with the pages that use them (TemplatesSummary), a template's properties
     (TemplatesProperties; ?select=<id>, where the editor's Done and Cancel send the user back), the library of
     master pages (TemplateLibrary, ~/App_Master/Library) and the upload of a master page (TemplateUpload) --%>
<script runat="server">
	public override string MenuItemName
	{
		get { return "pages_templates"; }
	}

	protected override void OnInit(EventArgs e)
	{
		ContentTitle = "Templates";
		KeysToRemove = new string[] { "select" };
		base.OnInit(e);
		// Mono gives control state back by the order in which controls register: the list makes its grid (which
		// registers) first on every request, also when the properties' binders look for their transaction in it
		ControlCollection listControls = summary.Controls;
	}

	protected override void OnLoad(EventArgs e)
	{
		base.OnLoad(e);
		if (!IsPostBack && !string.IsNullOrEmpty(Request.QueryString["select"]))
			Show(new Guid(Request.QueryString["select"]));
		// the library keeps no view state: it shows the master pages again on each request
		if (views.GetActiveView() == libraryView)
			BindLibrary();
	}

	private void BindLibrary()
	{
		string folder = MapPath("~/App_Master/Library");
		library.DataSource = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.master") : new string[0];
		library.DataBind();
	}

	// a template's properties, with the links that edit and preview it
	private void Show(Guid id)
	{
		PageTemplate template = new CmsManager().GetTemplate(id);
		if (template == null)
			return;
		properties.TemplateID = id;
		string url = ResolveUrl("~/" + HttpUtility.UrlPathEncode(template.Name) + ".template");
		edit.NavigateUrl = url + "?cmspagemode=edit";
		preview.NavigateUrl = url + "?cmspagemode=preview";
		views.SetActiveView(propertiesView);
	}

	protected void Summary_Select(object sender, TemplatesSummaryEventArgs e)
	{
		Show(e.SelectedTemplate.ID);
	}

	protected void Summary_Delete(object sender, TemplatesSummaryEventArgs e)
	{
		new Telerik.Sitefinity.SitefinityManager().DeletePage(e.SelectedTemplate);
		Response.Redirect("~/Admin/Templates.aspx");
	}

	protected void List_Click(object sender, EventArgs e)
	{
		Response.Redirect("~/Admin/Templates.aspx");
	}

	protected void Library_Click(object sender, EventArgs e)
	{
		views.SetActiveView(libraryView);
		BindLibrary();
	}

	// a master page of the library becomes a new template's
	protected void Library_Select(object sender, CommandEventArgs e)
	{
		string name = Path.GetFileName((string)e.CommandArgument);
		File.Copy(MapPath("~/App_Master/Library/" + name), MapPath("~/App_Master/" + name), true);
		CmsManager manager = new CmsManager();
		PageTemplate template = manager.CreateTemplate();
		template.Name = Path.GetFileNameWithoutExtension(name);
		template.MasterPage = name;
		try
		{
			manager.Transaction.Commit();
		}
		catch (ArgumentException ex)
		{
			// the template's name is taken (PageTemplate.VerifyObject)
			message.InnerText = ex.Message;
			message.Visible = true;
			return;
		}
		Show(template.ID);
	}

	protected void Upload_Click(object sender, EventArgs e)
	{
		views.SetActiveView(uploadView);
	}
</script>
<asp:Content ContentPlaceHolderID="Content" runat="server">
  <p id="message" runat="server" class="Error" visible="false" enableviewstate="false"></p>
  <asp:MultiView ID="views" runat="server" ActiveViewIndex="0">
    <asp:View ID="listView" runat="server">
      <ul class="TemplateCommands">
        <li><asp:LinkButton ID="uploadLink" runat="server" Text="Upload a master page" OnClick="Upload_Click" /></li>
        <li><asp:LinkButton ID="libraryLink" runat="server" Text="Choose from the template library" OnClick="Library_Click" /></li>
      </ul>
      <sf:TemplatesSummary ID="summary" runat="server" TemplateUrl="~/Admin/Templates/Page Templates/TemplatesSummary.ascx"
        OnSelect="Summary_Select" OnDelete="Summary_Delete" />
    </asp:View>
    <asp:View ID="propertiesView" runat="server">
      <ul class="TemplateCommands">
        <li><asp:HyperLink ID="edit" runat="server" Text="Edit" /></li>
        <li><asp:HyperLink ID="preview" runat="server" Text="Preview" Target="_blank" /></li>
      </ul>
      <sf:TemplatesProperties ID="properties" runat="server" OnSaved="List_Click" OnCanceled="List_Click" />
    </asp:View>
    <asp:View ID="libraryView" runat="server">
      <p><asp:LinkButton runat="server" Text="Back to the templates" OnClick="List_Click" /></p>
      <sf:TemplateLibrary ID="library" runat="server" EnableViewState="false" OnSelect="Library_Select" />
    </asp:View>
    <asp:View ID="uploadView" runat="server">
      <sf:TemplateUpload ID="upload" runat="server" OnUpload="List_Click" OnCancel="List_Click" />
    </asp:View>
  </asp:MultiView>
</asp:Content>
