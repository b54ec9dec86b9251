<%@ Page Language="C#" Inherits="Telerik.Cms.Web.ModulesAdminPage" MasterPageFile="~/Admin/Admin.master" %>
<%@ Import Namespace="Telerik" %>
<%-- "Modules": the module of ?module=<name> (else the first one the user may see), its commands
     (CreateToolBoxControls, each told the ID of the control panel) beside its control panel (CreateControlPanel) --%>
<script runat="server">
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
	}
</script>
<asp:Content ContentPlaceHolderID="Content" runat="server">
	<div class="moduleCommands"><asp:PlaceHolder ID="commands" runat="server" /></div>
	<div class="moduleControlPanel"><asp:PlaceHolder ID="panelHolder" runat="server" /></div>
</asp:Content>
