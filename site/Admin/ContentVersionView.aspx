<%@ Page Language="C#" %>
<%@ Register TagPrefix="sfv" Namespace="Telerik.Versioning.WebControls" Assembly="Telerik.Cms" %>
<%-- A version of a generic content item (?sfvrsid=<item>&sfvrsver=<version>): the preview that the edit
     screen's version list opens (contentVersionViewUrl of the content provider) --%>
<html>
<head runat="server"><title>Version</title></head>
<body>
	<form id="form1" runat="server">
		<sfv:VersionView ID="versionView" runat="server" />
	</form>
</body>
</html>
