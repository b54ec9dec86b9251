<%@ Page Language="C#" Inherits="Telerik.Cms.Web.ModulesAdminPage" MasterPageFile="~/Admin/Admin.master" %>
<%@ Import Namespace="Telerik" %>
<%-- "Modules": the module of ?module=<name> (else the first one the user may see), its commands
     (CreateToolBoxControls, each told the ID of the control panel) beside its control panel (CreateControlPanel)
     and the panel's status and messages (IControlPanel) --%>
<script runat="server">
	private IControlPanel controlPanel;

	protected override void OnInit(EventArgs e)
	{
		base.OnInit(e);
		if (Module == null)
			return;
		ContentTitle = Module.Title;
		Control panel = Module.CreateControlPanel(this);
		panel.ID = "controlPanel";
		foreach (IControlPanelCommand command in Module.CreateToolBoxControls(this))
		{
			command.ControlPanelID = panel.ID;
			commands.Controls.Add((Control)command);
		}
		panelHolder.Controls.Add(panel);
		controlPanel = panel as IControlPanel;
	}

	// what the panel says once its commands have run
	protected override void OnPreRender(EventArgs e)
	{
		base.OnPreRender(e);
		if (controlPanel == null)
			return;
		Show(status, controlPanel.Status);
		Show(success, controlPanel.SuccessMessage);
		Show(failure, controlPanel.FailureMessage);
	}

	private static void Show(HtmlGenericControl message, string text)
	{
		message.InnerText = text;
		message.Visible = !string.IsNullOrEmpty(text);
	}
</script>
<asp:Content ContentPlaceHolderID="Content" runat="server">
	<p id="status" runat="server" class="Status" visible="false" enableviewstate="false"></p>
	<p id="success" runat="server" class="Message" visible="false" enableviewstate="false"></p>
	<p id="failure" runat="server" class="Error" visible="false" enableviewstate="false"></p>
	<div class="moduleCommands"><asp:PlaceHolder ID="commands" runat="server" /></div>
	<div class="moduleControlPanel"><asp:PlaceHolder ID="panelHolder" runat="server" /></div>
</asp:Content>
