namespace Telerik.Web.UI
{
	using System;
	using System.Drawing.Design;
	using System.Web.UI;

	/// <summary>
	/// A web editor: a control that edits one value for a host (the page designer's ControlEditor or
	/// a <see cref="PropertyView"/>). The host gives it the control whose value is edited and the value,
	/// shows it, and takes the new value from it. Implement it through <see cref="WebUITypeEditor{T}"/>.
	/// </summary>
	public interface IWebUITypeEditor
	{
		/// <summary>
		/// Gets or sets the control whose value is edited.
		/// </summary>
		Control TypeContainer { get; set; }

		/// <summary>
		/// Gets or sets the control that shows the editor; when it is an <see cref="IWebUITypeEditorHost"/>,
		/// the editor may follow its Canceled and Saving events.
		/// </summary>
		Control HostControl { get; set; }

		/// <summary>
		/// Gets the value as the user has edited it.
		/// </summary>
		object Value { get; }

		/// <summary>
		/// Gets the title the host shows above the editor.
		/// </summary>
		string Title { get; }

		/// <summary>
		/// Occurs when the editor changes the value.
		/// </summary>
		event EventHandler<ValueChangedEventArgs> ValueChanged;

		/// <summary>
		/// Gets how the host shows the editor: Modal in a view of its own, DropDown or None in place.
		/// </summary>
		UITypeEditorEditStyle GetEditStyle();

		/// <summary>
		/// Starts editing a value.
		/// </summary>
		void EditValue(object value);
	}
}
