// The controls of a page in the page editor (ControlDesigner): Edit opens the control editor in the properties
// window; a click on a control's title picks it up to move, a click on the place above or below another control
// puts it there (toolbox.MoveControl); Refresh posts back.
var controlManager;
var ControlManager = {
	Create: function (appPath, refreshPostBack) {
		if (controlManager)
			return;
		controlManager = {
			moving: null,
			AddControl: function (id, titleId, ordinal, controlId, zone) {
				var designer = document.getElementById(id);
				document.getElementById(titleId).onclick = function () {
					controlManager.moving = controlId;
				};
				var targets = designer.getElementsByTagName("div");
				for (var i = 0; i < targets.length; i++) {
					if (targets[i].className == "cmsCtrlTarget") {
						var index = targets[i].id.indexOf("trgb") > -1 ? ordinal + 1 : ordinal;
						targets[i].onclick = (function (index) {
							return function () {
								if (controlManager.moving)
									toolbox.MoveControl(controlManager.moving, zone, index);
							};
						})(index);
					}
				}
			},
			EditControl: function (controlId, clientId) {
				Windows.Open("_CtrlProps", appPath + "Admin/ControlEditor.aspx?ControlID=" + controlId + "&ClientID=" + encodeURIComponent(clientId));
			},
			Refresh: function () {
				ctrlPropsWin.Close();
				eval(refreshPostBack);
			}
		};
	}
};
