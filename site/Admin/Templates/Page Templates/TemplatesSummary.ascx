<%@ Control Language="C#" %>
<%-- The templates of TemplatesSummary: name (select), master page, theme, the pages that use it (TemplatePages),
     edit and preview, delete. The grid binds on each request, so that its rows have their templates --%>
<asp:GridView ID="gridViewControl" runat="server" EnableViewState="false" CssClass="Templates">
  <Columns>
    <asp:TemplateField HeaderText="Template">
      <ItemTemplate><asp:LinkButton runat="server" CommandName="select" CommandArgument='<%# Container.DataItemIndex %>' Text='<%# Server.HtmlEncode((string)Eval("Name")) %>' /></ItemTemplate>
    </asp:TemplateField>
    <asp:BoundField DataField="MasterPage" HeaderText="Master page" />
    <asp:BoundField DataField="Theme" HeaderText="Theme" />
    <asp:TemplateField HeaderText="Pages" />
    <asp:TemplateField>
      <ItemTemplate>
        <a href='<%# ResolveUrl("~/" + HttpUtility.UrlPathEncode((string)Eval("Name")) + ".template?cmspagemode=edit") %>'>Edit</a>
        <a href='<%# ResolveUrl("~/" + HttpUtility.UrlPathEncode((string)Eval("Name")) + ".template?cmspagemode=preview") %>' target="_blank">Preview</a>
      </ItemTemplate>
    </asp:TemplateField>
    <asp:TemplateField>
      <ItemTemplate><asp:LinkButton runat="server" CommandName="deleteitem" CommandArgument='<%# Container.DataItemIndex %>' Text="Delete" /></ItemTemplate>
    </asp:TemplateField>
  </Columns>
</asp:GridView>
