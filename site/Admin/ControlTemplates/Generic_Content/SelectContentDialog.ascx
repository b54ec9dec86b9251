<%@ Control Language="C#" %>
<%-- Choosing a shared item for a GenericContent (SelectContentDialog, selectContentDialogTemplate of the provider):
     search on a meta field, the items; Select takes one --%>
<h3>Select shared content</h3>
<asp:DropDownList ID="searchField" runat="server" />
<asp:TextBox ID="searchWords" runat="server" />
<asp:Button ID="searchButton" runat="server" Text="Search" />
<asp:Literal ID="searchResult" runat="server" Text="Nothing found for {0}" />
<asp:GridView ID="contentList" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10">
	<Columns>
		<asp:CommandField ShowSelectButton="true" />
		<asp:TemplateField HeaderText="Title">
			<ItemTemplate><%# ((Telerik.Cms.Engine.IContent)Container.DataItem).GetMetaData("Title") %></ItemTemplate>
		</asp:TemplateField>
		<asp:TemplateField HeaderText="Author">
			<ItemTemplate><%# ((Telerik.Cms.Engine.IContent)Container.DataItem).GetMetaData("Author") %></ItemTemplate>
		</asp:TemplateField>
	</Columns>
</asp:GridView>
<asp:Button ID="cancelButton" runat="server" Text="Cancel" />
