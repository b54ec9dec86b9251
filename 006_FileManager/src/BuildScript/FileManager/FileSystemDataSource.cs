namespace Telerik.FileManager

{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Data;
	using System.Globalization;
	using System.IO;
	using System.Web.UI;

	/// <summary>
	/// A data source control that lists the folders and files of a folder (<see cref="FullName"/>), folders first,
	/// each by name, as rows for the grid of the file manager (<see cref="ManageFiles"/>). A row has the fields
	/// Name, Size (in KB, rounded up; 0 for folders), Extension ("folder" for folders; for files the extension in
	/// lower case without the dot, which also names the file's icon) and DateModified (local time).
	/// </summary>
	[ParseChildren(true)]
	[PersistChildren(false)]
	public class FileSystemDataSource : DataSourceControl
	{
		#region Members

		private static readonly string[] viewNames = new string[] { "DefaultView" };

		private FileSystemDataSourceView view;

		#endregion

		#region C-tors

		/// <summary>
		/// Initializes a new instance of the <see cref="FileSystemDataSource"/> class.
		/// </summary>
		public FileSystemDataSource()
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the physical path of the folder whose content is listed.
		/// </summary>
		[Category("Data")]
		[DefaultValue("")]
		public string FullName
		{
			get
			{
				object value = this.ViewState["FullName"];
				return value != null ? (string)value : string.Empty;
			}
			set
			{
				if (value == null)
					value = string.Empty;
				if (value != this.FullName)
				{
					this.ViewState["FullName"] = value;
					this.View.RaiseChanged();
				}
			}
		}

		private FileSystemDataSourceView View
		{
			get
			{
				if (this.view == null)
					this.view = new FileSystemDataSourceView(this, viewNames[0]);
				return this.view;
			}
		}

		#endregion

		#region DataSourceControl overrides

		/// <summary>
		/// Gets the view of the data source.
		/// </summary>
		/// <param name="viewName">The name of the view: empty or "DefaultView".</param>
		/// <returns>The view.</returns>
		protected override DataSourceView GetView(string viewName)
		{
			if (viewName == null || (viewName.Length != 0 && string.Compare(viewName, viewNames[0], StringComparison.OrdinalIgnoreCase) != 0))
				throw new ArgumentException("An invalid view was requested.", "viewName");
			return this.View;
		}

		/// <summary>
		/// Gets the names of the views of the data source.
		/// </summary>
		/// <returns>The names.</returns>
		protected override ICollection GetViewNames()
		{
			return viewNames;
		}

		#endregion

		#region Listing

		private DataView GetItems(string sortExpression)
		{
			DataTable table = new DataTable("FileSystemItems");
			table.Locale = CultureInfo.InvariantCulture;
			table.Columns.Add("Name", typeof(string));
			table.Columns.Add("Size", typeof(long));
			table.Columns.Add("Extension", typeof(string));
			table.Columns.Add("DateModified", typeof(DateTime));

			string path = this.FullName;
			if (path.Length != 0 && Path.DirectorySeparatorChar != '\\')
				path = path.Replace('\\', Path.DirectorySeparatorChar);
			DirectoryInfo folder = new DirectoryInfo(path.Length != 0 ? path : ".");
			if (path.Length != 0 && folder.Exists)
			{
				DirectoryInfo[] folders = folder.GetDirectories();
				Array.Sort(folders, delegate(DirectoryInfo x, DirectoryInfo y) { return string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase); });
				foreach (DirectoryInfo child in folders)
					table.Rows.Add(child.Name, 0L, "folder", child.LastWriteTime);

				FileInfo[] files = folder.GetFiles();
				Array.Sort(files, delegate(FileInfo x, FileInfo y) { return string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase); });
				foreach (FileInfo file in files)
				{
					long size;
					try
					{
						size = (file.Length + 1023) / 1024;
					}
					catch (IOException)
					{
						// a link whose target is gone
						size = 0;
					}
					table.Rows.Add(file.Name, size, file.Extension.TrimStart('.').ToLowerInvariant(), file.LastWriteTime);
				}
			}

			DataView items = new DataView(table);
			if (!string.IsNullOrEmpty(sortExpression))
				items.Sort = sortExpression;
			return items;
		}

		#endregion

		#region FileSystemDataSourceView

		/// <summary>
		/// The one view of the data source: the content of the folder, sortable by any field.
		/// </summary>
		private class FileSystemDataSourceView : DataSourceView
		{
			private FileSystemDataSource owner;

			public FileSystemDataSourceView(FileSystemDataSource owner, string name)
				: base(owner, name)
			{
				this.owner = owner;
			}

			public override bool CanSort
			{
				get { return true; }
			}

			public void RaiseChanged()
			{
				this.OnDataSourceViewChanged(EventArgs.Empty);
			}

			protected override IEnumerable ExecuteSelect(DataSourceSelectArguments arguments)
			{
				arguments.RaiseUnsupportedCapabilitiesError(this);
				return this.owner.GetItems(arguments.SortExpression);
			}
		}

		#endregion
	}
}
