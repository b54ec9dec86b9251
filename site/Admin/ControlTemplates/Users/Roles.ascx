<%@ Control Language="C#" %>
<%-- The roles of ManageUsers: a new role, the roles with their numbers of users (a role's name lists its
     users), delete --%>
<p>
  <asp:TextBox ID="RoleName" runat="server" />
  <asp:Button runat="server" CommandName="CreateRole" Text="Create a role" />
  <asp:Button runat="server" CommandName="Cancel" Text="Back to the users" CausesValidation="false" />
</p>
<asp:GridView ID="rolesGrid" runat="server" AutoGenerateColumns="false" CssClass="Roles" EmptyDataText="No roles.">
  <Columns>
    <asp:TemplateField HeaderText="Role name">
      <ItemTemplate><asp:LinkButton runat="server" CommandName="Select" CausesValidation="false" Text='<%# Server.HtmlEncode((string)Eval("Name")) %>' /></ItemTemplate>
    </asp:TemplateField>
    <asp:BoundField DataField="UsersCount" HeaderText="Users" />
    <asp:TemplateField>
      <ItemTemplate><asp:LinkButton runat="server" CommandName="Delete" CausesValidation="false" Text="Delete" OnClientClick="return confirm('Are you sure?');" /></ItemTemplate>
    </asp:TemplateField>
  </Columns>
</asp:GridView>
