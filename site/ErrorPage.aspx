<%@ Page Language="C#" %>
<html>
<head runat="server"><title>Error</title></head>
<body>
  <p>An error occurred while the page was processed.</p>
  <% Exception error = Server.GetLastError(); if (error != null) { %><pre><%= Server.HtmlEncode(error.Message) %></pre><% } %>
</body>
</html>
