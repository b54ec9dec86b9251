<%@ Page Language="C#" %>
<%-- The CMS module sends default.aspx to the home page; this shows while the site has none --%>
<html>
<head runat="server"><title>Sitefinity</title></head>
<body>
  <p>The site has no home page yet.</p>
  <p><a href="Login.aspx">Log in</a></p>
</body>
</html>
