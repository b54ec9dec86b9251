<%@ Page Language="C#" %>
<%-- A master page of the template library (?masterPageFile=<file> in ~/App_Master/Library) as it shows --%>
<script runat="server">
	protected override void OnPreInit(EventArgs e)
	{
		base.OnPreInit(e);
		MasterPageFile = "~/App_Master/Library/" + System.IO.Path.GetFileName(Request.QueryString["masterPageFile"]);
	}
</script>
