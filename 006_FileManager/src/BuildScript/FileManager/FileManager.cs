namespace Telerik.FileManager

{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Globalization;
	using System.IO;

	using Telerik.WebControls;

	/// <summary>
	/// The file manager's service: the work on the site's files and folders that the file manager control
	/// (<see cref="ManageFiles"/>), the template upload and the control uploader ask for. Every path is a
	/// physical path. The service works as the account that runs the site: the impersonation settings
	/// (<see cref="SystemAccountSettings"/>) need Windows logons and are not used.
	/// </summary>
	/// <remarks>
	/// Paths built the Windows way ("folder\name") are read with the system's separator, so callers that
	/// join paths with a backslash work on Linux too.
	/// </remarks>
	public class FileManager
	{
		#region C-tors

		/// <summary>
		/// Initializes a new instance of the <see cref="FileManager"/> class.
		/// </summary>
		public FileManager()
		{
		}

		#endregion

		#region Upload

		/// <summary>
		/// Saves the files posted through an upload control into a folder, which is made when it does not
		/// exist. A file that exists already is replaced only when the upload's OverwriteExistingFiles is
		/// set; otherwise the upload raises its FileExists event and the file is left out. A file that cannot
		/// be written (access denied, disk error) is left out too.
		/// </summary>
		/// <param name="folder">The folder to save the files into.</param>
		/// <param name="upload">The upload control holding the posted files.</param>
		/// <returns>The names (without folder) of the files saved.</returns>
		public List<string> UploadFiles(DirectoryInfo folder, RadUpload upload)
		{
			if (folder == null)
				throw new ArgumentNullException("folder");
			if (upload == null)
				throw new ArgumentNullException("upload");

			List<string> saved = new List<string>();
			if (upload.UploadedFiles.Count == 0)
				return saved;

			if (!folder.Exists)
				folder.Create();

			bool overwrite = upload.OverwriteExistingFiles;
			foreach (UploadedFile file in upload.UploadedFiles)
			{
				string name = file.GetName();
				string target = Path.Combine(folder.FullName, name);
				bool exists = File.Exists(target);
				try
				{
					file.SaveAs(target, overwrite);
				}
				catch (IOException ex)
				{
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "File manager: '{0}' was not saved: {1}", target, ex.Message));
					continue;
				}
				catch (UnauthorizedAccessException ex)
				{
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "File manager: '{0}' was not saved: {1}", target, ex.Message));
					continue;
				}

				if (!exists || overwrite)
					saved.Add(name);
			}
			return saved;
		}

		#endregion

		#region Files and folders

		/// <summary>
		/// Gets a folder.
		/// </summary>
		/// <param name="path">The physical path of the folder.</param>
		/// <returns>The folder, or null when it does not exist.</returns>
		public FileSystemInfo GetFolder(string path)
		{
			if (string.IsNullOrEmpty(path))
				return null;
			DirectoryInfo folder = new DirectoryInfo(Normalize(path));
			return folder.Exists ? folder : null;
		}

		/// <summary>
		/// Gets a file.
		/// </summary>
		/// <param name="path">The physical path of the file.</param>
		/// <returns>The file, or null when it does not exist.</returns>
		public FileSystemInfo GetFile(string path)
		{
			if (string.IsNullOrEmpty(path))
				return null;
			FileInfo file = new FileInfo(Normalize(path));
			return file.Exists ? file : null;
		}

		/// <summary>
		/// Deletes files and folders; a folder is deleted with everything in it.
		/// </summary>
		/// <param name="items">The files and folders.</param>
		public void DeleteFileSystemObjects(List<FileSystemInfo> items)
		{
			if (items == null)
				throw new ArgumentNullException("items");
			foreach (FileSystemInfo item in items)
			{
				if (item is DirectoryInfo)
					DeleteDirectory((DirectoryInfo)item);
				else if (item is FileInfo)
					DeleteFile((FileInfo)item);
			}
		}

		/// <summary>
		/// Deletes a folder with everything in it. A folder that does not exist is left alone.
		/// </summary>
		/// <param name="folder">The folder.</param>
		public void DeleteDirectory(DirectoryInfo folder)
		{
			if (folder == null)
				throw new ArgumentNullException("folder");
			folder.Refresh();
			if (!folder.Exists)
				return;
			foreach (FileInfo file in folder.GetFiles("*", SearchOption.AllDirectories))
			{
				if ((file.Attributes & FileAttributes.ReadOnly) != 0)
					file.Attributes &= ~FileAttributes.ReadOnly;
			}
			folder.Delete(true);
		}

		/// <summary>
		/// Deletes a file, read-only or not. A file that does not exist is left alone.
		/// </summary>
		/// <param name="file">The file.</param>
		public void DeleteFile(FileInfo file)
		{
			if (file == null)
				throw new ArgumentNullException("file");
			file.Refresh();
			if (!file.Exists)
				return;
			if ((file.Attributes & FileAttributes.ReadOnly) != 0)
				file.Attributes &= ~FileAttributes.ReadOnly;
			file.Delete();
		}

		/// <summary>
		/// Renames a folder, or a file: the file manager's list renames both through it.
		/// </summary>
		/// <param name="parent">The folder that holds the folder or file.</param>
		/// <param name="oldName">The name of the folder or file.</param>
		/// <param name="newName">The new name.</param>
		/// <returns>True when the folder was renamed; false when the names are the same.</returns>
		/// <exception cref="ArgumentException">The new name is not a valid folder name.</exception>
		/// <exception cref="DirectoryNotFoundException">The folder or file does not exist.</exception>
		/// <exception cref="IOException">A file or folder with the new name exists.</exception>
		public bool RenameFolder(DirectoryInfo parent, string oldName, string newName)
		{
			if (parent == null)
				throw new ArgumentNullException("parent");
			CheckName(newName);
			if (string.Equals(oldName, newName, StringComparison.Ordinal))
				return false;

			string source = Path.Combine(parent.FullName, oldName);
			string target = Path.Combine(parent.FullName, newName);
			bool file = File.Exists(source);
			if (!file && !Directory.Exists(source))
				throw new DirectoryNotFoundException(string.Format(CultureInfo.CurrentCulture, "The folder '{0}' does not exist.", oldName));
			if (Directory.Exists(target) || File.Exists(target))
				throw new IOException(string.Format(CultureInfo.CurrentCulture, "There is already a file or folder named '{0}'.", newName));

			if (file)
				File.Move(source, target);
			else
				Directory.Move(source, target);
			return true;
		}

		/// <summary>
		/// Makes a folder. When the name is taken, a number is added to it ("NewFolder1", "NewFolder2", ...).
		/// </summary>
		/// <param name="parentFolder">The physical path of the folder that will hold the new folder.</param>
		/// <param name="name">The name of the new folder.</param>
		/// <returns>True when a folder was made.</returns>
		/// <exception cref="ArgumentException">The name is not a valid folder name.</exception>
		/// <exception cref="DirectoryNotFoundException">The parent folder does not exist.</exception>
		public bool CreateNewFolder(string parentFolder, string name)
		{
			if (string.IsNullOrEmpty(parentFolder))
				throw new ArgumentNullException("parentFolder");
			CheckName(name);
			parentFolder = Normalize(parentFolder);
			if (!Directory.Exists(parentFolder))
				throw new DirectoryNotFoundException(string.Format(CultureInfo.CurrentCulture, "The folder '{0}' does not exist.", parentFolder));

			string path = Path.Combine(parentFolder, name);
			for (int i = 1; Directory.Exists(path) || File.Exists(path); i++)
				path = Path.Combine(parentFolder, name + i.ToString(CultureInfo.InvariantCulture));

			return Directory.CreateDirectory(path).Exists;
		}

		/// <summary>
		/// Copies a file, or a folder with everything in it, into a folder. When the name is taken there
		/// (a copy into the same folder), the copy is named "name_copy", "name_copy2", ... before the extension.
		/// </summary>
		/// <param name="fullSourceName">The physical path of the file or folder to copy.</param>
		/// <param name="targetFolder">The physical path of the folder to copy into.</param>
		/// <param name="name">The name of the copy.</param>
		/// <exception cref="FileNotFoundException">The file or folder to copy does not exist.</exception>
		/// <exception cref="IOException">A folder would be copied into itself.</exception>
		public void CopyFileSystemObject(string fullSourceName, string targetFolder, string name)
		{
			if (string.IsNullOrEmpty(fullSourceName))
				throw new ArgumentNullException("fullSourceName");
			if (string.IsNullOrEmpty(targetFolder))
				throw new ArgumentNullException("targetFolder");
			CheckName(name);
			fullSourceName = Normalize(fullSourceName);
			targetFolder = Normalize(targetFolder);

			string target = GetFreeName(targetFolder, name);
			if (Directory.Exists(fullSourceName))
			{
				if (IsSameOrInside(target, fullSourceName))
					throw new IOException(string.Format(CultureInfo.CurrentCulture, "The folder '{0}' cannot be copied into itself.", name));
				CopyDirectory(new DirectoryInfo(fullSourceName), target);
			}
			else if (File.Exists(fullSourceName))
			{
				File.Copy(fullSourceName, target, false);
			}
			else
			{
				throw new FileNotFoundException(string.Format(CultureInfo.CurrentCulture, "'{0}' does not exist.", fullSourceName), fullSourceName);
			}
		}

		/// <summary>
		/// Moves a folder into another folder.
		/// </summary>
		/// <param name="sourcePath">The physical path of the folder to move.</param>
		/// <param name="targetParentPath">The physical path of the folder to move it into.</param>
		/// <param name="name">The name of the folder in its new place.</param>
		/// <returns>True when the folder was moved; false when it is there already or does not exist.</returns>
		/// <exception cref="IOException">The folder would be moved into itself, or the name is taken there.</exception>
		public bool MoveDirectory(string sourcePath, string targetParentPath, string name)
		{
			if (string.IsNullOrEmpty(sourcePath))
				throw new ArgumentNullException("sourcePath");
			if (string.IsNullOrEmpty(targetParentPath))
				throw new ArgumentNullException("targetParentPath");
			CheckName(name);
			sourcePath = Normalize(sourcePath);
			targetParentPath = Normalize(targetParentPath);

			if (!Directory.Exists(sourcePath))
				return false;
			string target = Path.Combine(targetParentPath, name);
			if (string.Equals(TrimSeparators(target), TrimSeparators(sourcePath), StringComparison.Ordinal))
				return false;
			if (IsSameOrInside(target, sourcePath))
				throw new IOException(string.Format(CultureInfo.CurrentCulture, "The folder '{0}' cannot be moved into itself.", name));
			if (Directory.Exists(target) || File.Exists(target))
				throw new IOException(string.Format(CultureInfo.CurrentCulture, "There is already a file or folder named '{0}'.", name));

			Directory.Move(sourcePath, target);
			return true;
		}

		#endregion

		#region Helpers

		private static string Normalize(string path)
		{
			if (Path.DirectorySeparatorChar != '\\')
				path = path.Replace('\\', Path.DirectorySeparatorChar);
			return path;
		}

		private static string TrimSeparators(string path)
		{
			return Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
		}

		/// <summary>
		/// True when path is folder or lies under it.
		/// </summary>
		private static bool IsSameOrInside(string path, string folder)
		{
			string p = TrimSeparators(path);
			string f = TrimSeparators(folder);
			return p == f || p.StartsWith(f + Path.DirectorySeparatorChar, StringComparison.Ordinal);
		}

		private static void CheckName(string name)
		{
			if (string.IsNullOrEmpty(name) || name.Trim().Length == 0 || name == "." || name == ".."
				|| name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name.IndexOf('\\') >= 0 || name.IndexOf('/') >= 0)
				throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "'{0}' is not a valid file or folder name.", name), "name");
		}

		private static string GetFreeName(string folder, string name)
		{
			string path = Path.Combine(folder, name);
			if (!Directory.Exists(path) && !File.Exists(path))
				return path;

			string extension = Path.GetExtension(name);
			string baseName = Path.GetFileNameWithoutExtension(name);
			for (int i = 1; ; i++)
			{
				string suffix = i == 1 ? "_copy" : "_copy" + i.ToString(CultureInfo.InvariantCulture);
				path = Path.Combine(folder, baseName + suffix + extension);
				if (!Directory.Exists(path) && !File.Exists(path))
					return path;
			}
		}

		private static void CopyDirectory(DirectoryInfo source, string target)
		{
			Directory.CreateDirectory(target);
			foreach (FileInfo file in source.GetFiles())
				file.CopyTo(Path.Combine(target, file.Name), false);
			foreach (DirectoryInfo folder in source.GetDirectories())
				CopyDirectory(folder, Path.Combine(target, folder.Name));
		}

		#endregion
	}
}
