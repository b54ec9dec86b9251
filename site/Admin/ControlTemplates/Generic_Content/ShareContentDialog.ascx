<%@ Control Language="C#" %>
<%@ Register TagPrefix="sf" Namespace="Telerik.Cms.Engine.WebControls" Assembly="Telerik.Cms" %>
<%-- Sharing the HTML of a GenericContent as a new item (ShareContentDialog, shareContentDialogTemplate of the
     provider): the new item's meta fields --%>
<h3>Share content</h3>
<sf:ContentMetaFields ID="contentMetaFields" runat="server" />
<asp:Button ID="saveButton" runat="server" Text="Share" />
<asp:Button ID="cancelButton" runat="server" Text="Cancel" />
