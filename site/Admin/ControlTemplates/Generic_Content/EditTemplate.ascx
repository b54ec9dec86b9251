<%@ Control Language="C#" %>
<%@ Register TagPrefix="rad" Namespace="Telerik.WebControls" Assembly="RadControls" %>
<%@ Register TagPrefix="sf" Namespace="Telerik.Cms.Engine.WebControls" Assembly="Telerik.Cms" %>
<%@ Register TagPrefix="sfv" Namespace="Telerik.Versioning.WebControls" Assembly="Telerik.Cms" %>
<%-- The edit screen of a generic content item (ControlPanel, editTemplate of the provider): the HTML, the meta
     fields, save and cancel; lockedWarning shows who else edits the item; the item's earlier versions (view, roll back) --%>
<asp:Label ID="lockedWarning" runat="server" Text="The item is being edited by {0}." />
<rad:RadEditor ID="editor" runat="server" ShowSubmitCancelButtons="false" />
<sf:ContentMetaFields ID="metaFields" runat="server" />
<asp:Button ID="saveButton" runat="server" Text="Save" />
<asp:Button ID="cancelButton" runat="server" Text="Cancel" />
<sfv:VersionList ID="versionList" runat="server" />
