<%@ Control Language="C#" %>
<%-- A user of ManageUsers: the e-mail address and the roles --%>
<table class="UserForm">
  <tr><td>User name</td><td><asp:Label ID="UserName" runat="server" /></td></tr>
  <tr><td><asp:Label runat="server" AssociatedControlID="Email" Text="E-mail" /></td>
    <td><asp:TextBox ID="Email" runat="server" /><asp:RequiredFieldValidator runat="server" ControlToValidate="Email" Text="Enter an e-mail address." Display="Dynamic" /></td></tr>
  <tr><td>Roles</td><td><asp:CheckBoxList ID="RolesList" runat="server" /></td></tr>
</table>
<p>
  <asp:Button runat="server" CommandName="Save" Text="Save" />
  <asp:Button runat="server" CommandName="Cancel" Text="Cancel" CausesValidation="false" />
</p>
