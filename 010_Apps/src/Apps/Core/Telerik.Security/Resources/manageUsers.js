// The check boxes of the users grid (ManageUsers): CheckBoxIDs holds the header's check box first,
// then the rows'.
function ChangeAllCheckBoxStates(checked) {
	for (var i = 1; i < CheckBoxIDs.length; i++) {
		var box = document.getElementById(CheckBoxIDs[i]);
		if (box && !box.disabled)
			box.checked = checked;
	}
}

function ChangeHeaderAsNeeded() {
	var all = true;
	for (var i = 1; i < CheckBoxIDs.length; i++) {
		var box = document.getElementById(CheckBoxIDs[i]);
		if (box && !box.checked)
			all = false;
	}
	document.getElementById(CheckBoxIDs[0]).checked = all;
}
