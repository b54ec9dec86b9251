<%@ Control Language="C#" %>
<%-- A new user of ManageUsers: the membership provider's rules apply to the password --%>
<table class="UserForm">
  <tr><td><asp:Label runat="server" AssociatedControlID="UserName" Text="User name" /></td>
    <td><asp:TextBox ID="UserName" runat="server" /><asp:RequiredFieldValidator runat="server" ControlToValidate="UserName" Text="Enter a user name." Display="Dynamic" /></td></tr>
  <tr><td><asp:Label runat="server" AssociatedControlID="Password" Text="Password" /></td>
    <td><asp:TextBox ID="Password" runat="server" TextMode="Password" /><asp:RequiredFieldValidator runat="server" ControlToValidate="Password" Text="Enter a password." Display="Dynamic" /></td></tr>
  <tr><td><asp:Label runat="server" AssociatedControlID="ConfirmPassword" Text="Confirm the password" /></td>
    <td><asp:TextBox ID="ConfirmPassword" runat="server" TextMode="Password" /><asp:CompareValidator runat="server" ControlToValidate="ConfirmPassword" ControlToCompare="Password" Text="The passwords differ." Display="Dynamic" /></td></tr>
  <tr><td><asp:Label runat="server" AssociatedControlID="Email" Text="E-mail" /></td>
    <td><asp:TextBox ID="Email" runat="server" /><asp:RequiredFieldValidator runat="server" ControlToValidate="Email" Text="Enter an e-mail address." Display="Dynamic" /></td></tr>
  <tr><td>Roles</td><td><asp:CheckBoxList ID="RolesList" runat="server" /></td></tr>
</table>
<p>
  <asp:Button runat="server" CommandName="Save" Text="Save" />
  <asp:Button runat="server" CommandName="Cancel" Text="Cancel" CausesValidation="false" />
</p>
