namespace Telerik.Web.UI
{
	using System;

	/// <summary>
	/// Names the web editor of a property: a control implementing <see cref="IWebUITypeEditor"/> that
	/// the page designer (ControlEditor, <see cref="PropertyView"/>) shows to edit the property's value.
	/// </summary>
	/// <example>
	/// [WebEditor("Telerik.Polls.WebControls.PollBoxEditor, Telerik.Polls")]
	/// public Guid PollId { get; set; }
	/// </example>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public sealed class WebEditorAttribute : Attribute
	{
		private string editorTypeName;

		/// <summary>
		/// Names the web editor of the property.
		/// </summary>
		/// <param name="editorTypeName">The type of the editor, "Namespace.Type, Assembly"; it is resolved
		/// by Telerik.Utilities.TypeResolutionService, so the assembly part may be an old one.</param>
		public WebEditorAttribute(string editorTypeName)
		{
			if (String.IsNullOrEmpty(editorTypeName))
				throw new ArgumentNullException("editorTypeName");
			this.editorTypeName = editorTypeName;
		}

		/// <summary>
		/// Gets the type name of the web editor.
		/// </summary>
		public string EditorTypeName
		{
			get { return this.editorTypeName; }
		}
	}
}
