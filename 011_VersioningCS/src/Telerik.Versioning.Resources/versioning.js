// The version list (VersionList): a version's View link shows it, through the preview page, in the list's
// preview window (or in a new window when the list has none).
var sfVersion;
var SfVersion = {
	Create: function (url, id) {
		sfVersion = {
			View: function (version) {
				var src = url + (url.indexOf("?") < 0 ? "?" : "&") + "sfvrsid=" + id + "&sfvrsver=" + version;
				var win = document.querySelector("div[id$='versViewWin']");
				if (win == null) {
					window.open(src, "_blank");
					return;
				}
				win.getElementsByTagName("iframe")[0].src = src;
				win.style.display = "block";
			}
		};
	}
};
