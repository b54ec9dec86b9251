<%@ Control Language="C#" %>
<%-- The list of the generic content items (ControlPanel, listTemplate of the provider): search on a meta field,
     create a new item; in the grid, column 0 selects an item for editing and column 1 deletes it --%>
<div class="contentSearch">
	<asp:DropDownList ID="searchField" runat="server" />
	<asp:TextBox ID="searchWords" runat="server" />
	<asp:Button ID="searchButton" runat="server" Text="Search" />
	<asp:Literal ID="searchResult" runat="server" Text="Nothing found for {0}" />
</div>
<asp:Button ID="createNewButton" runat="server" Text="Create new item" />
<asp:GridView ID="contentGrid" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20" EmptyDataText="No items">
	<Columns>
		<asp:CommandField ShowSelectButton="true" SelectText="Edit" />
		<asp:CommandField ShowDeleteButton="true" DeleteText="Delete" />
		<asp:TemplateField HeaderText="Title">
			<ItemTemplate><%# ((Telerik.Cms.Engine.IContent)Container.DataItem).GetMetaData("Title") %></ItemTemplate>
		</asp:TemplateField>
		<asp:TemplateField HeaderText="Author">
			<ItemTemplate><%# ((Telerik.Cms.Engine.IContent)Container.DataItem).GetMetaData("Author") %></ItemTemplate>
		</asp:TemplateField>
		<asp:TemplateField HeaderText="Status">
			<ItemTemplate><asp:Label ID="statusMessage" runat="server" /></ItemTemplate>
		</asp:TemplateField>
	</Columns>
</asp:GridView>
