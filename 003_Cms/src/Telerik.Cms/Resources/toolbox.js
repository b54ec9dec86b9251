// The toolbox of the page editor (Toolbox): a click on a control selects it ("sel"), Add puts it into the zone
// chosen in the list ("tIdx" empty: at the end). A control of the page is moved by clicking its title, then the
// place above or below another control (ZoneDesigner/ControlDesigner drop targets): "sel", the zone, "tIdx" and
// the hidden "moveCtrl" button.
var toolbox;
var ToolBox = {
	Create: function (id, refreshPostBack, enableDrag, appPath) {
		var box = document.getElementById(id);
		var field = function (name) { return document.getElementById(id + "_" + name); };
		toolbox = {
			RefreshNeeded: false,
			Toggle: function () {
				var panel = field("controlsContainer"), status = field("status");
				var open = panel.style.display == "none";
				panel.style.display = open ? "" : "none";
				status.value = open ? "ex" : "";
				document.forms[0].className = open ? "coll" : "ex";
			},
			UploadControl: function () {
				Windows.Open("_UplCtrls", appPath + "Admin/ControlUploader.aspx");
			},
			SetTheme: function () {
				var url = location.href.replace(/[&?]cms(theme|template)=[^&]*/g, "");
				var themes = Windows.Find("select", "_themes"), templates = Windows.Find("select", "_templates");
				url += (url.indexOf("?") < 0 ? "?" : "&") + "cmstheme=" + encodeURIComponent(themes.value);
				if (templates)
					url += "&cmstemplate=" + encodeURIComponent(templates.value);
				location.href = url;
			},
			ZoneHover: function (zone, over) {
				zone.className = over ? zone.className + " cmsZoneOver" : zone.className.replace(/ cmsZoneOver/g, "");
			},
			Refresh: function () {
				eval(refreshPostBack);
			},
			MoveControl: function (controlId, zone, index) {
				field("sel").value = controlId;
				field("tIdx").value = index;
				var zones = field("addCtrl_zns");
				zones.value = zone;
				// the page editor's SubmitHandler lets a submit through only then (as the Add button does)
				cmscancelsubmit = false;
				field("moveCtrl").click();
			}
		};
		var items = box.getElementsByTagName("div");
		for (var i = 0; i < items.length; i++) {
			if (items[i].className == "ControlItem") {
				items[i].onclick = function () {
					for (var j = 0; j < items.length; j++)
						if (items[j].className == "ControlItem")
							items[j].style.fontWeight = "";
					this.style.fontWeight = "bold";
					field("sel").value = this.getAttribute("controlId");
					field("tIdx").value = "";
				};
			}
		}
	}
};

// The windows of the page editor (RadWindow stand-in): a panel with an iframe named after it, found by the end
// of its id.
var Windows = {
	Find: function (tag, idEnd) {
		var all = document.getElementsByTagName(tag);
		for (var i = 0; i < all.length; i++)
			if (all[i].id && all[i].id.indexOf(idEnd, all[i].id.length - idEnd.length) > -1)
				return all[i];
		return null;
	},
	Open: function (idEnd, url) {
		var win = Windows.Find("div", idEnd);
		win.style.display = "";
		win.getElementsByTagName("iframe")[0].src = url;
		return win;
	}
};

var uplCtrlsWin = {
	Close: function () {
		Windows.Find("div", "_UplCtrls").style.display = "none";
		if (toolbox.RefreshNeeded)
			OnCtrlUploaderClose(uplCtrlsWin);
	}
};

var ctrlPropsWin = {
	Close: function () {
		Windows.Find("div", "_CtrlProps").style.display = "none";
	}
};
