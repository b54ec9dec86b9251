// The control uploader (ControlUploader) in the upload window of the page editor. A selected .ascx chooses the
// .ascx way of uploading; its code file goes in the second file input.
var CmsControlUploader = {
	Create: function (id) {
		CmsControlUploader.id = id;
	}
};

function OnAscxFileSelected(upload, args) {
	var ascx = document.getElementById(CmsControlUploader.id + "_rbUploadAscx");
	if (ascx)
		ascx.checked = true;
}

function OnCodeBehindFileInputAdding(upload, args) {
	return true;
}
