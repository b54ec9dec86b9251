namespace Telerik.FileManager

{
	/// <summary>
	/// Represents the method that will handle the FileSystemEvent event raised by a FileManage class.
	/// </summary>
	public delegate void FileSystemEventHandler(object source, FileSystemEventArgs e);
}
