<%@ Control Language="C#" %>
<%@ Register TagPrefix="sf" Namespace="Telerik.Security.WebControls" Assembly="Telerik.Cms" %>
<%-- The users of ManageUsers: a new user, the search by user name or e-mail, the letters, the grid (a user's
     name edits it) and the commands on the checked users --%>
<p><asp:Button runat="server" CommandName="CreateNew" Text="Create a new user" CausesValidation="false" /></p>
<p>
  <asp:DropDownList ID="searchField" runat="server" />
  <asp:TextBox ID="searchWords" runat="server" />
  <asp:Button runat="server" CommandName="Search" Text="Search" CausesValidation="false" />
</p>
<sf:AlphabetLinks ID="alphabet" runat="server" CssClass="Alphabet" />
<h3 id="gridTitle" runat="server">All users</h3>
<asp:GridView ID="usersGrid" runat="server" AutoGenerateColumns="false" CssClass="Users" EmptyDataText="No users.">
  <Columns>
    <asp:TemplateField>
      <HeaderTemplate><asp:CheckBox ID="checkAll" runat="server" /></HeaderTemplate>
      <ItemTemplate><asp:CheckBox ID="rowCheck" runat="server" /></ItemTemplate>
    </asp:TemplateField>
    <asp:TemplateField HeaderText="User name">
      <ItemTemplate><asp:LinkButton runat="server" CommandName="Select" CausesValidation="false" Text='<%# Server.HtmlEncode((string)Eval("UserName")) %>' /></ItemTemplate>
    </asp:TemplateField>
    <asp:BoundField DataField="Email" HeaderText="E-mail" />
    <asp:BoundField DataField="CreationDate" HeaderText="Creation date" />
    <asp:TemplateField>
      <ItemTemplate><asp:LinkButton runat="server" CommandName="Delete" CausesValidation="false" Text="Delete" OnClientClick="return confirm('Are you sure?');" /></ItemTemplate>
    </asp:TemplateField>
  </Columns>
</asp:GridView>
<div id="groupActions" runat="server" class="UsersActions">
  <asp:Button ID="deleteSelected" runat="server" Text="Delete the checked users" CausesValidation="false" OnClientClick="return confirm('Are you sure?');" />
  <asp:Button ID="unassignSelected" runat="server" CausesValidation="false" />
  <asp:DropDownList ID="actionsList" runat="server" />
</div>
