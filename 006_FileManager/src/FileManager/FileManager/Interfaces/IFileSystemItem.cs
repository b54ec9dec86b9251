namespace Telerik.FileManager

{
    using System;

    public interface IFileSystemItem
    {
		#region Properties

        /// <summary>
        /// Name portion of the item path.
        /// </summary>
        String Name { get;}

        /// <summary>
        /// The full file system path, e.g. c:\windows\explorer.exe.
        /// </summary>
        String FullName { get; }

        /// <summary>
        /// Returns the size of the file system item in bytes.
        /// </summary>
        Int64 Size { get; }        

        /// <summary>
        /// Gets a string that represents the type of the file system entry.
        /// </summary>
        String Type { get; }

		/// <summary>
		/// Gets the file extension. This property is empty for folders.
		/// </summary>
        String Extension { get; }

        /// <summary>
        /// Gets the parent directory for the file system entry.
        /// </summary>
        FolderInformation Parent { get; }

        /// <summary>
        /// Gets the datetime of the last modification.
        /// </summary>
        DateTime DateModified { get; }
        
        /// <summary>
        /// Checks if the file system item exists.
        /// </summary>
        Boolean Exists { get; }

		#endregion

		#region Methods

        /// <summary>
        /// Copies the file system item to a specific path.
        /// </summary>
        /// <param name="sPath">The destination path.</param>
        void CopyTo(string sPath);

        /// <summary>
        /// Deletes the file system item.
        /// </summary>
        /// <param name="recursive">If true, all subitems will be deleted recursively if applicable.</param>
        void Delete(Boolean recursive);

        /// <summary>
        /// Moves the current file system item to a specific path.
        /// </summary>
        /// <param name="sPath">The destination path.</param>
        void MoveTo(string sPath);

        /// <summary>
        /// Changes the name of the file system item and returns its new full name.
        /// </summary>
        /// <param name="newName">The new name.</param>
        /// <returns>The new name of the file system item.</returns>
        String Rename(String newName);

		#endregion
	}
}
