<%@ Page Language="C#" Inherits="Telerik.Cms.Web.StartupPage" %>
<%-- The start-up wizard: the database connection, the first administrator, then the site starts --%>
<html>
<head runat="server"><title></title></head>
<body>
  <h1>Sitefinity start-up</h1>
  <form id="form1" runat="server"></form>
</body>
</html>
