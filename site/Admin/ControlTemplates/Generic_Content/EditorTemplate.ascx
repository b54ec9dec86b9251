<%@ Control Language="C#" %>
<%@ Register TagPrefix="rad" Namespace="Telerik.WebControls" Assembly="RadControls" %>
<%-- The content of a GenericContent in the control editor (HtmlContentEditor, editorTemplate of the provider): its
     HTML; SharedContentInfo shows when the HTML is a shared item's; share the HTML as a new item, or select one --%>
<asp:Label ID="lockedWarning" runat="server" Text="The item is being edited by {0}." />
<rad:RadEditor ID="ContentEditor" runat="server" ShowSubmitCancelButtons="false" />
<p id="SharedContentInfo" runat="server">This content is shared: the changes show wherever it is used.</p>
<asp:LinkButton ID="SelectContent" runat="server" Text="Select shared content" />
<asp:LinkButton ID="ShareContent" runat="server" />
