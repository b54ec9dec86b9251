// The pages that use a template (TemplatePages): a click on the count opens or closes the list.
function TogglePages(link) {
	var list = link.nextSibling;
	while (list && list.nodeType != 1)
		list = list.nextSibling;
	list.style.display = list.style.display == "none" ? "" : "none";
	return false;
}
