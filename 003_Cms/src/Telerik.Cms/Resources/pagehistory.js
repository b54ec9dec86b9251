// The version history of a page or template (PageHistory): preview a version in a new window, roll back
// to it by posting the version back.
var pageHistory;
var PageHistory = {
	Create: function (appUrl, modeKey, versionKey, versionHolderId, rollbackPostBack) {
		pageHistory = {
			PreviewVersion: function (url, version) {
				if (url.indexOf("~/") == 0)
					url = appUrl + url.substring(2);
				else if (url.indexOf("/") != 0)
					url = appUrl + url;
				window.open(url + (url.indexOf("?") < 0 ? "?" : "&") + modeKey + "=preview&" + versionKey + "=" + version, "_blank");
			},
			Rollback: function (version) {
				document.getElementById(versionHolderId).value = version;
				eval(rollbackPostBack);
			}
		};
	}
};
