<%@ Page Language="C#" %>
<%@ Register TagPrefix="sf" Namespace="Telerik.Cms.Web.UI" Assembly="Telerik.Cms" %>
<%-- The control uploader in the page editor's upload window, as the toolbox's "Upload a control" opens it --%>
<html>
<head runat="server"><title>Upload Controls</title></head>
<body>
  <form id="form1" runat="server">
    <sf:ControlUploader ID="uploader" runat="server" />
  </form>
</body>
</html>
