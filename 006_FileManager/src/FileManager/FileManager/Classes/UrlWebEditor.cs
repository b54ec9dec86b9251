/*
 * Wraps a ManageFiles browser as a modal web editor for a URL string, converting between
 * app-relative "~/" URLs and physical folder paths. The setter maps a URL to disk and selects its
 * folder, while the getter rebuilds an app-relative URL from the selected folder and the first
 * selected file. Both call EnsureChildControls first so manageFiles exists, and folder changes in
 * the browser are raised as ValueChanged with the event's path.
 */
using System;
using System.Web.UI;
using System.Drawing.Design;
using System.Security.Permissions;
using Telerik.Web.UI;
using System.Web;
using System.IO;

namespace Telerik.FileManager
{
    /// <summary>
    /// Provides web UI for editing URL values.
    /// </summary>
	public class UrlWebEditor : WebUITypeEditor<string>
    {
		#region Members

		private ManageFiles manageFiles;

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		public override string Value
		{
			get
			{
				EnsureChildControls();

				string folderPath = manageFiles.SelectedFolder.FullName;

				if (folderPath != string.Empty)
				{
					string webPath = this.Page.Server.MapPath(this.Page.Request.ApplicationPath);

					if (!webPath.EndsWith("\\"))
					{
						webPath += "\\";
					}

					// Example: with webPath C:\site\ and folder C:\site\img this gives ~\img, then
					// ~/img; a folder outside the application root keeps its physical path with
					// slashes swapped.
					folderPath = folderPath.Replace(webPath, "~\\");

					folderPath = folderPath.Replace("\\", "/");

                    string[] selectedFiles = manageFiles.SelectedFiles;

                    if (selectedFiles.Length > 0)
                    {
                        if (!folderPath.EndsWith("/"))
                        {
                            folderPath += "/";
                        }

                        // Only the first selected file is appended; with none selected the result
                        // is the folder URL.
                        folderPath += selectedFiles[0];
                    }
				}

				return folderPath;
			}

			set
			{
				EnsureChildControls();

				string url = value;

				if (url != string.Empty)
				{
					try
					{
						url = this.Page.Server.MapPath(url);

						int slashIndex = url.LastIndexOf("\\");
                        if (slashIndex < 0) return;

                        // A dot after the last backslash is taken as a file name, so the path is
                        // trimmed to its folder; for example ...\img\a.png becomes ...\img.
                        int dotIndex = url.IndexOf('.', slashIndex);

                        if (dotIndex > 0)
                        {
                            url = url.Substring(0, slashIndex);
                        }

						manageFiles.SelectedFolder = new DirectoryInfo(url);
					}
					catch
					{
					}
				}
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Gets the edit style.
		/// </summary>
		public override UITypeEditorEditStyle GetEditStyle()
		{
			return UITypeEditorEditStyle.Modal;
		}

		/// <summary>
		/// Edits the value.
		/// </summary>
		/// <param name="value">The value.</param>
		public override void EditValue(string value)
		{
			Value = value;
		}

		/// <summary>
		/// Creates the child controls.
		/// </summary>
		protected override void CreateChildControls()
		{
			this.Controls.Clear();

			manageFiles = new ManageFiles();

			manageFiles.Visualization.DisplayFolderTree = false;
			manageFiles.Visualization.DisplayDateInGrid = false;
			manageFiles.Visualization.DisplayFileTypeInGrid = false;

			manageFiles.SelectedFolderChanged += new FileSystemEventHandler(fileManager_SelectedFolderChanged);

			this.Controls.Add(manageFiles);
		}

        void fileManager_SelectedFolderChanged(object source, FileSystemEventArgs e)
        {
			OnValueChanged(new ValueChangedEventArgs(e.Path));
        }

		#endregion
	}
}
