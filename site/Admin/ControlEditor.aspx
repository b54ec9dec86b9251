<%@ Page Language="C#" %>
<%@ Register TagPrefix="sf" Namespace="Telerik.Cms.Web.UI" Assembly="Telerik.Cms" %>
<%-- The control editor in the page editor's properties window, as controldesigner.js opens it:
     ?ControlID=<id of the control>&ClientID=<id of the control on the page> --%>
<script runat="server">
	protected override void OnLoad(EventArgs e)
	{
		base.OnLoad(e);
		if (!IsPostBack)
			editor.Select(new Guid(Request.QueryString["ControlID"]), Request.QueryString["ClientID"]);
	}
</script>
<html>
<head runat="server"><title>Properties</title></head>
<body>
  <form id="form1" runat="server">
    <sf:ControlEditor ID="editor" runat="server" />
  </form>
</body>
</html>
