namespace Telerik.Web.UI
{
	using System;

	/// <summary>
	/// A control that shows a web editor (<see cref="IWebUITypeEditor"/>) and ends its editing: it is
	/// given to the editor as <see cref="IWebUITypeEditor.HostControl"/>.
	/// </summary>
	public interface IWebUITypeEditorHost
	{
		/// <summary>
		/// Occurs when the user cancels the editing: the editor drops what it has not saved.
		/// </summary>
		event EventHandler<EventArgs> Canceled;

		/// <summary>
		/// Occurs when the user accepts the edited value, before the host saves it.
		/// </summary>
		event EventHandler<EventArgs> Saving;
	}
}
