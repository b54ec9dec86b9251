<%@ Control Language="C#" %>
<%-- The version history of a page or template (PageHistory; telerik/sitefinity pageHistoryTemplate): each
     version with its preview link (PreviewLink) and, but for the latest, its rollback button (RollbackButton) --%>
<h3>History</h3>
<asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10" CssClass="PageHistory">
  <Columns>
    <asp:BoundField DataField="Version" HeaderText="Version" />
    <asp:BoundField DataField="Modifier" HeaderText="Changed by" />
    <asp:BoundField DataField="Stamp" HeaderText="Date" />
    <asp:TemplateField>
      <ItemTemplate>
        <asp:HyperLink ID="PreviewLink" runat="server" Text="Preview" CssClass="Preview" />
        <asp:LinkButton ID="RollbackButton" runat="server" Text="Roll back" CssClass="Rollback" CausesValidation="false" />
      </ItemTemplate>
    </asp:TemplateField>
  </Columns>
</asp:GridView>
