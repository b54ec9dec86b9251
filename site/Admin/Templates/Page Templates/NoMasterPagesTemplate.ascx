<%@ Control Language="C#" %>
<%-- The template library when ~/App_Master/Library holds no master page (TemplateLibrary) --%>
<p>The template library has no master pages. <asp:LinkButton ID="gotoadmin" runat="server" Text="Upload master pages into App_Master/Library" /></p>
