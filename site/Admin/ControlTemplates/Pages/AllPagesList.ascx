<%@ Control Language="C#" %>
<%@ Register TagPrefix="wf" Namespace="Telerik.Workflow.WebControls" Assembly="Telerik.Cms" %>
<%-- The list of all pages of ManagePagesGrid (telerik/sitefinity allPagesListTemplate). The first column holds
     the check boxes of the workflow commands; the status filter, "View all", the commands and the title of a
     filtered list show when telerik/cms allowPageWorkflow is on --%>
<div id="toolsPanel" runat="server" class="PagesFilter">
  <asp:LinkButton ID="viewAll" runat="server" Text="All pages" CausesValidation="false" />
  <asp:Repeater ID="workflowFilter" runat="server"><ItemTemplate><asp:LinkButton runat="server" CausesValidation="false" CommandArgument='<%# Eval("Value") %>' Text='<%# Eval("Text") %>' /></ItemTemplate></asp:Repeater>
</div>
<h3 id="gridTitle" runat="server" visible="false"></h3>
<asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" CssClass="AllPages" EmptyDataText="There are no pages yet: Create a new page.">
  <Columns>
    <asp:TemplateField>
      <HeaderTemplate><asp:CheckBox ID="checkAll" runat="server" /></HeaderTemplate>
      <ItemTemplate><asp:CheckBox ID="rowCheck" runat="server" /></ItemTemplate>
    </asp:TemplateField>
    <asp:TemplateField HeaderText="Page">
      <ItemTemplate><asp:LinkButton runat="server" CommandName="Select" CausesValidation="false" Text='<%# Server.HtmlEncode((string)Eval("MenuName")) %>' /></ItemTemplate>
    </asp:TemplateField>
    <asp:BoundField DataField="Url" HeaderText="URL" />
    <asp:BoundField DataField="Status" HeaderText="Status" />
    <asp:BoundField DataField="WorkflowStatus" HeaderText="Workflow" />
    <asp:BoundField DataField="LockedBy" HeaderText="Being edited by" />
    <asp:BoundField DataField="DateModified" HeaderText="Modified" />
    <asp:TemplateField>
      <ItemTemplate><asp:LinkButton runat="server" CommandName="Delete" CausesValidation="false" Text="Delete" OnClientClick="return confirm('Are you sure?');" /></ItemTemplate>
    </asp:TemplateField>
  </Columns>
</asp:GridView>
<div id="gridActionsPanel" runat="server" class="PagesActions">
  <wf:WorkflowActionCommnads ID="workflowActions" runat="server" />
</div>
