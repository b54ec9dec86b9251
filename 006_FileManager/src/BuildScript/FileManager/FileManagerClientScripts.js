// The file manager (ManageFiles). A right-click on a row of the files list checks the row, puts its index into
// the hidden field contextMenuRow (Rename and Paste act on that row, Delete and Copy on the checked rows) and
// shows the list's menu there. The folder tree's menu acts on the selected folder: it empties the field.
var TelerikFileManager = {
	Create: function (id, treeMenuId) {
		var row = document.getElementById(id + "_contextMenuRow");
		var menu = document.getElementById(id + "_gridContextMenu");
		var treeMenu = document.getElementById(treeMenuId);
		if (menu) {
			menu.style.display = "none";
			menu.style.position = "absolute";
			document.onclick = function () { menu.style.display = "none"; };
			var rows = document.getElementById(id + "_FilesList").getElementsByTagName("tr");
			for (var i = 0; i < rows.length; i++) {
				var box = rows[i].getElementsByTagName("input")[0];
				if (!box || box.type != "checkbox")
					continue;
				rows[i].oncontextmenu = (function (tr, box) {
					return function (e) {
						box.checked = true;
						row.value = tr.rowIndex;
						menu.style.left = e.pageX + "px";
						menu.style.top = e.pageY + "px";
						menu.style.display = "";
						return false;
					};
				})(rows[i], box);
			}
		}
		if (treeMenu)
			treeMenu.onmousedown = function () { row.value = ""; };
	}
};
