<%@ Control Language="C#" %>
<%-- The pages that use a template (TemplatePages); pageTemplates.js opens and closes the list --%>
<asp:PlaceHolder ID="noPages" runat="server" Visible="false">No pages</asp:PlaceHolder>
<asp:PlaceHolder ID="pages" runat="server" Visible="false">
  <a href="#" onclick="return TogglePages(this);"><strong id="strongPagesHead" runat="server"></strong></a>
  <div class="TemplatePages" style="display:none">
    <strong id="strongPages" runat="server"></strong>
    <asp:Repeater ID="pagesRepeater" runat="server">
      <HeaderTemplate><ul></HeaderTemplate>
      <ItemTemplate><li><%# Server.HtmlEncode((string)Eval("MenuName")) %></li></ItemTemplate>
      <FooterTemplate></ul></FooterTemplate>
    </asp:Repeater>
  </div>
</asp:PlaceHolder>
