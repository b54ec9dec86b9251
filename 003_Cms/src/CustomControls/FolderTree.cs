using System;
using Telerik.WebControls;
using System.IO;

namespace Telerik.Cms.Web.UI
{
	/// <summary>
	///Represents a directory tree where directories are loaded after node expanding
	/// </summary>
	public class FolderTree : RadTreeView
	{
		private string _rootFolder;

		/// <summary>
		/// Occurs when folder is selected
		/// </summary>
		public event RadTreeViewEventHandler FolderSelected; 

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the FolderTree class
		/// </summary>
		public FolderTree()
		{
			AutoPostBack = true;
		}

		/// <summary>
		/// Initializes a new instance of the FolderTree class with given root directory
		/// </summary>
		/// <param name="root">The root directory</param>
		public FolderTree(string root)
		{
			AutoPostBack = true;
			_rootFolder = root;
		}

		#endregion

		#region Props
		
		/// <summary>
		/// Gets or sets root folder
		/// </summary>
		public string RootFolder
		{
			get
			{
				return _rootFolder;
			}
			set
			{
				_rootFolder = value;
			}
		}
		
		#endregion

		#region Control Events

		/// <summary>
		/// Handles the tree view initialization
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			NodeExpand += new RadTreeViewEventHandler(FolderTree_NodeExpand);
			NodeClick += new RadTreeViewEventHandler(FolderTree_NodeClick);
			// RootFolder must be set before Init runs, because a null root throws at TrimEnd. The
			// root is loaded before base.OnInit.
			LoadTreeView(RootFolder);

			base.OnInit(e);
		}

		private void FolderTree_NodeClick(object o, RadTreeNodeEventArgs e)
		{
			if (FolderSelected != null)
				FolderSelected(o, e);
		}

		/// <summary>
		/// Executes the directories loading after particular node expanding
		/// </summary>
		protected void FolderTree_NodeExpand(object o, RadTreeNodeEventArgs e)
		{
			RadTreeNode node = e.NodeClicked;

			string folderPath = node.Value;

			// Cleared first so that repeated expands do not add the same child folders twice.
			node.Nodes.Clear();

			BindDirectory(folderPath, node.Nodes);
		}
		
		#endregion

		#region Private build methods

		private void LoadTreeView(string folder)
		{
			// Trailing backslashes are trimmed so the name is the last folder, e.g. "C:\Files\"
			// gives "Files".
			RadTreeNode node = new RadTreeNode(Path.GetFileName(folder.TrimEnd(new char[] { '\\' })));

			node.Expanded = true;
			node.Category = "Folder";

			node.Value = folder;

			this.Nodes.Add(node);

			BindDirectory(folder, node.Nodes);
		}

		/// <summary>
		/// Loads the folder and expands it.
		/// </summary>
		/// <param name="folder">The folder.</param>
		public void LoadFolder(DirectoryInfo folder)
		{
			//populate the parent folders
			while (FindNodeByValue(Path.GetFullPath(folder.FullName).TrimEnd(Path.DirectorySeparatorChar)) == null && folder.Parent != null)
			{
				LoadFolder(folder.Parent);
			}
			
			// Lookup uses the full path without a trailing separator, the same form BindDirectory
			// stores as node values.
			RadTreeNode node = FindNodeByValue(Path.GetFullPath(folder.FullName).TrimEnd(Path.DirectorySeparatorChar));

			node.Nodes.Clear();

			BindDirectory(folder.FullName, node.Nodes);

			node.Expanded = true;
		}


		/// <summary>
		/// Creates a new node with given name
		/// </summary>
		/// <param name="parent">The parent node.</param>
		/// <param name="nodeName">Name of the node.</param>
		public void CreateNode(RadTreeNode parent, string nodeName)
		{
			// The child value is joined with a backslash, so parent.Value must not end with one.
			RadTreeNode node = new RadTreeNode(nodeName, parent.Value + "\\" + nodeName);
			node.Category = "Folder";

			if (ContextMenus[0] != null)
				node.ContextMenuName = (ContextMenus[0] as Telerik.WebControls.RadTreeViewContextMenu.ContextMenu).Name;

			parent.Nodes.Add(node);
		}

		private void BindDirectory(string dirPath, RadTreeNodeCollection collection)
		{
			// Throws if the directory is missing or access is denied.
			string[] folders = Directory.GetDirectories(dirPath);

			foreach (string folder in folders)
			{
				string folderPath = folder.TrimEnd(new char[] { '\\' });
				RadTreeNode node = new RadTreeNode(Path.GetFileName(folderPath));
				node.Value = Path.GetFullPath(folderPath);
				node.Category = "Folder";
				
				// Only folders that contain subfolders can be expanded, and they load their
				// children from the server on demand.
				if (Directory.GetDirectories(folderPath).Length > 0)
				{
					node.ExpandMode = Telerik.WebControls.ExpandMode.ServerSide;
				}

				collection.Add(node);
			}
		}
		#endregion
	}
}
