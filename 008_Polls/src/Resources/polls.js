// The polls editor (PollEditor). The page sets infoDivId to the id of the info box beside the form and runs
// OnResponseEnd when it loads: the box is put at the height of the form. A question's text box calls
// limitTextareaLength on each key: the text is cut at its maximum length and the span beside it tells how
// many characters are left.
function OnResponseEnd() {
	if (typeof infoDivId == "undefined")
		return;
	var info = document.getElementById(infoDivId);
	if (info)
		info.style.display = "block";
}

function limitTextareaLength(id, maxLength, spanId, text) {
	var box = document.getElementById(id);
	var span = document.getElementById(spanId);
	if (!box)
		return;
	maxLength = parseInt(maxLength, 10);
	if (box.value.length > maxLength)
		box.value = box.value.substring(0, maxLength);
	if (span)
		span.innerHTML = (maxLength - box.value.length) + " " + text;
}
