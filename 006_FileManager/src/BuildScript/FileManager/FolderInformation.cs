namespace Telerik.FileManager

{
	using System;
	using System.Globalization;
	using System.IO;

	/// <summary>
	/// A folder of the file system, seen as a file system item (<see cref="IFileSystemItem"/>): the parent of
	/// a file or folder.
	/// </summary>
	public class FolderInformation : IFileSystemItem
	{
		#region Members

		private DirectoryInfo folder;

		#endregion

		#region C-tors

		/// <summary>
		/// Initializes a new instance of the <see cref="FolderInformation"/> class.
		/// </summary>
		/// <param name="fullName">The physical path of the folder.</param>
		public FolderInformation(string fullName)
		{
			if (string.IsNullOrEmpty(fullName))
				throw new ArgumentNullException("fullName");
			this.folder = new DirectoryInfo(fullName);
		}

		#endregion

		#region IFileSystemItem Members

		/// <summary>
		/// Gets the name of the folder.
		/// </summary>
		public string Name
		{
			get { return this.folder.Name; }
		}

		/// <summary>
		/// Gets the physical path of the folder.
		/// </summary>
		public string FullName
		{
			get { return this.folder.FullName; }
		}

		/// <summary>
		/// Gets the size in bytes of the files in the folder and in its subfolders.
		/// </summary>
		public long Size
		{
			get
			{
				long size = 0;
				foreach (FileInfo file in this.folder.GetFiles("*", SearchOption.AllDirectories))
					size += file.Length;
				return size;
			}
		}

		/// <summary>
		/// Gets the type of the item: "File Folder".
		/// </summary>
		public string Type
		{
			get { return "File Folder"; }
		}

		/// <summary>
		/// Gets the extension: empty, as for every folder.
		/// </summary>
		public string Extension
		{
			get { return string.Empty; }
		}

		/// <summary>
		/// Gets the folder that holds this one, or null for the root of the file system.
		/// </summary>
		public FolderInformation Parent
		{
			get
			{
				DirectoryInfo parent = this.folder.Parent;
				return parent != null ? new FolderInformation(parent.FullName) : null;
			}
		}

		/// <summary>
		/// Gets the date and time the folder was last modified.
		/// </summary>
		public DateTime DateModified
		{
			get { return this.folder.LastWriteTime; }
		}

		/// <summary>
		/// Gets a value indicating whether the folder exists.
		/// </summary>
		public bool Exists
		{
			get
			{
				this.folder.Refresh();
				return this.folder.Exists;
			}
		}

		/// <summary>
		/// Copies the folder with everything in it.
		/// </summary>
		/// <param name="sPath">The physical path of the copy, which must not exist.</param>
		/// <exception cref="IOException">The copy exists, or it would lie inside the folder.</exception>
		public void CopyTo(string sPath)
		{
			if (string.IsNullOrEmpty(sPath))
				throw new ArgumentNullException("sPath");
			string target = Path.GetFullPath(sPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			string source = this.folder.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			if (Directory.Exists(target) || File.Exists(target))
				throw new IOException(string.Format(CultureInfo.CurrentCulture, "There is already a file or folder named '{0}'.", sPath));
			if (target.StartsWith(source + Path.DirectorySeparatorChar, StringComparison.Ordinal))
				throw new IOException(string.Format(CultureInfo.CurrentCulture, "The folder '{0}' cannot be copied into itself.", this.Name));
			CopyDirectory(this.folder, target);
		}

		/// <summary>
		/// Deletes the folder.
		/// </summary>
		/// <param name="recursive">True to delete everything in it too; otherwise the folder must be empty.</param>
		public void Delete(bool recursive)
		{
			this.folder.Delete(recursive);
		}

		/// <summary>
		/// Moves the folder.
		/// </summary>
		/// <param name="sPath">The new physical path of the folder.</param>
		public void MoveTo(string sPath)
		{
			if (string.IsNullOrEmpty(sPath))
				throw new ArgumentNullException("sPath");
			this.folder.MoveTo(sPath);
			this.folder = new DirectoryInfo(sPath);
		}

		/// <summary>
		/// Renames the folder in its parent folder.
		/// </summary>
		/// <param name="newName">The new name.</param>
		/// <returns>The new physical path of the folder.</returns>
		/// <exception cref="ArgumentException">The name is not a valid folder name.</exception>
		public string Rename(string newName)
		{
			if (string.IsNullOrEmpty(newName) || newName == "." || newName == ".."
				|| newName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || newName.IndexOf('\\') >= 0 || newName.IndexOf('/') >= 0)
				throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "'{0}' is not a valid file or folder name.", newName), "newName");
			if (this.folder.Parent == null)
				throw new IOException("The root of the file system cannot be renamed.");
			this.MoveTo(Path.Combine(this.folder.Parent.FullName, newName));
			return this.folder.FullName;
		}

		#endregion

		#region Helpers

		private static void CopyDirectory(DirectoryInfo source, string target)
		{
			Directory.CreateDirectory(target);
			foreach (FileInfo file in source.GetFiles())
				file.CopyTo(Path.Combine(target, file.Name), false);
			foreach (DirectoryInfo child in source.GetDirectories())
				CopyDirectory(child, Path.Combine(target, child.Name));
		}

		#endregion
	}
}
