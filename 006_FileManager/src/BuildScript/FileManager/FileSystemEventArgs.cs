namespace Telerik.FileManager

{
	using System;

	/// <summary>
	/// Provides data for the events of the file manager (<see cref="ManageFiles"/>): the path of the file
	/// or folder concerned. Not <see cref="System.IO.FileSystemEventArgs"/>, which belongs to the file
	/// system watcher.
	/// </summary>
	public class FileSystemEventArgs : EventArgs
	{
		#region Members

		private string path;

		#endregion

		#region C-tors

		/// <summary>
		/// Initializes a new instance of the <see cref="FileSystemEventArgs"/> class.
		/// </summary>
		/// <param name="path">The physical path of the file or folder.</param>
		public FileSystemEventArgs(string path)
		{
			this.path = path;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the physical path of the file or folder.
		/// </summary>
		public string Path
		{
			get { return this.path; }
		}

		#endregion
	}
}
