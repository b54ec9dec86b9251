namespace Telerik.FileManager

{ 
	/// <summary>
	/// Specifies the operation mode.
	/// </summary>
    public enum FileManagerMode
    {
		/// <summary>
		/// No mode.
		/// </summary>
        None,

		/// <summary>
		/// Grid mode used for file operations.
		/// </summary>
        Grid,

		/// <summary>
		/// Upload mode.
		/// </summary>
        Upload,

		/// <summary>
		/// The folders tree alone (the name TemplateUpload uses for None).
		/// </summary>
        Folders = None
    }
}
