// The site tree of the pages admin (SiteMapPanel): a click on a page, or a page dropped on another,
// puts the page (or "page,new parent") into the panel's hidden field and posts back through the
// panel's hidden link.
var SiteMapPanel = {
	Create: function (id, selectedNodeId, submitButtonId) {
		SiteMapPanel.selectedNodeId = selectedNodeId;
		SiteMapPanel.submitButtonId = submitButtonId;
	},
	Submit: function (value) {
		document.getElementById(SiteMapPanel.selectedNodeId).value = value;
		document.getElementById(SiteMapPanel.submitButtonId).click();
	}
};

function TreeViewBeforeClickHandler(node) {
	SiteMapPanel.Submit(node.Value);
	return false;
}

function TreeViewBeforeDropHandler(sourceNode, destNode) {
	SiteMapPanel.Submit(sourceNode.Value + "," + destNode.Value);
	return false;
}
