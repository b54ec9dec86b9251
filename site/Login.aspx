<%@ Page Language="C#" %>
<%-- Logs in through the membership provider (TelerikMembershipProvider) and returns to ReturnUrl --%>
<html>
<head runat="server"><title>Log in</title></head>
<body>
  <form id="form1" runat="server">
    <asp:Login ID="login" runat="server" DestinationPageUrl="~/default.aspx" />
  </form>
</body>
</html>
