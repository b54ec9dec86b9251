using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The files admin (~/Admin/Files.aspx) as a browser drives it: the links post back, a right-click on a row of the
	/// files list checks the row and puts its index into the hidden field contextMenuRow (FileManagerClientScripts.js),
	/// the tree's menu empties that field and acts on the selected folder. What it does is seen on disk in the served
	/// site's folder; each test works in folders of its own at the site's root.
	/// </summary>
	public partial class SiteTests
	{
		/// <summary>
		/// Prefix of the form names inside the file manager control.
		/// </summary>
		private const string FileManager = "ctl00$Content$files$";

		/// <summary>
		/// Makes folders with files at the site's root ("name" or "name/file"), logs in and opens the files admin.
		/// </summary>
		private PagesAdmin Files(string query, params string[] paths)
		{
			foreach (string path in paths)
			{
				string full = Path.Combine(site.Folder, path);
				// A path with an extension becomes a file holding "content of " + path, which
				// later asserts compare. A folder path must precede the files in it.
				if (Path.HasExtension(path))
					File.WriteAllText(full, "content of " + path);
				else
					Directory.CreateDirectory(full);
			}
			PagesAdmin admin = new PagesAdmin(site);
			admin.Page = admin.Browser.Get("/Admin/Files.aspx" + query);
			Assert.Contains("<li id='mnu_files' class='sel'>", admin.Page.Body);
			return admin;
		}

		/// <summary>
		/// The folder shown: the breadcrumb's text.
		/// </summary>
		private static string ShownFolder(PagesAdmin admin)
		{
			Assert.DoesNotContain("<p class=\"Error\">", admin.Page.Body);
			// The breadcrumb's tags are stripped, which leaves a text such as "site/App_Master".
			return Regex.Replace(Regex.Match(admin.Page.Body, "<div class=\"ContorlPanelTitle\">(.*?)</div>", RegexOptions.Singleline).Groups[1].Value, "<[^>]*>", "");
		}

		/// <summary>
		/// The path of a folder in the tree ("0_2"), as its link posts it back.
		/// </summary>
		private static string TreeNode(PagesAdmin admin, string folder)
		{
			Match node = Regex.Match(admin.Page.Body, "Click:([0-9_]+)&#39;\\)\">" + Regex.Escape(folder) + "<");
			Assert.True(node.Success, "no folder " + folder + " in the tree");
			return node.Groups[1].Value;
		}

		/// <summary>
		/// The path of a folder in the tree, as its node's drag and drop posts it.
		/// </summary>
		private static string DraggedNode(PagesAdmin admin, string folder)
		{
			Match node = Regex.Match(admin.Page.Body, "draggable=\"true\" data-path=\"([0-9_]+)\" data-value=\"[^\"]*\" data-text=\"" + Regex.Escape(folder) + "\"");
			Assert.True(node.Success, "no folder " + folder + " to drag in the tree");
			return node.Groups[1].Value;
		}

		/// <summary>
		/// A click on a folder of the tree.
		/// </summary>
		private Answer OpenInTree(PagesAdmin admin, string folder)
		{
			admin.Page = admin.Browser.PostBack(admin.Page, FileManager + "FolderTree", "Click:" + TreeNode(admin, folder));
			Assert.EndsWith("/" + folder, ShownFolder(admin));
			return admin.Page;
		}

		/// <summary>
		/// A command of a menu ("gridContextMenu" on the row of the item, "treeContextMenu" on the selected folder).
		/// </summary>
		private Answer Menu(PagesAdmin admin, string menu, string command, string item)
		{
			// For a tree command (item null) contextMenuRow is posted empty and no row is checked.
			string row = "", check = null;
			if (item != null)
			{
				// contextMenuRow takes the 1-based index among these rows, and sel the value of
				// the row's checkbox. If several rows match, the last one wins. If none matches,
				// check stays null and the assert fails.
				MatchCollection rows = Regex.Matches(admin.Page.Body, "<tr class=\"Grid(?:Alt)?Row[^\"]*\">(.*?)</tr>", RegexOptions.Singleline);
				for (int i = 0; i < rows.Count; i++)
					if (rows[i].Value.Contains(">" + item + "<"))
					{
						row = (i + 1).ToString();
						check = Regex.Match(rows[i].Value, "name=\"[^\"]*\\$sel\" value=\"([0-9]+)\"").Groups[1].Value;
					}
				Assert.True(check != null, "no row " + item);
			}
			// The command's link posts back the menu with the command's number as argument, so the
			// number is read from the page rather than assumed.
			Match link = Regex.Match(admin.Page.Body, "__doPostBack\\(&#39;" + Regex.Escape(FileManager + menu) + "&#39;,&#39;([0-9]+)&#39;\\)\">" + command + "<");
			Assert.True(link.Success, "no " + command + " in " + menu);
			admin.Page = admin.Browser.PostBack(admin.Page, FileManager + menu, link.Groups[1].Value,
				FileManager + "contextMenuRow", row, FileManager + "FilesList$sel", check);
			Assert.Equal(HttpStatusCode.OK, admin.Page.Status);
			return admin.Page;
		}

		[Fact]
		public void FilesAdminOpensTheFolderOfItsPathAndGoesUp()
		{
			// the template library's link
			PagesAdmin admin = Files("?path=App_Master%2fLibrary");
			Assert.Equal("site/App_Master/Library", ShownFolder(admin));
			Assert.Contains(">TwoColumns.master<", admin.Page.Body);
			admin.Click("Up one level");
			Assert.Equal("site/App_Master", ShownFolder(admin));
			Assert.Contains(">Library</a>", admin.Page.Body);
			admin.Click("site");
			Assert.Equal("site", ShownFolder(admin));
			Assert.Contains(">App_Master</a>", admin.Page.Body);
			admin.Click("App_Master");
			Assert.Equal("site/App_Master", ShownFolder(admin));
		}

		[Fact]
		public void NewFolderIsMadeInTheOpenFolder()
		{
			string folder = "made-" + site.Suffix;
			PagesAdmin admin = Files("", folder);
			OpenInTree(admin, folder);
			admin.Click("Create new folder");
			Assert.True(Directory.Exists(Path.Combine(site.Folder, folder, "New Folder")));
			Assert.Contains(">New Folder</a>", admin.Page.Body);
		}

		[Fact]
		public void FileIsUploadedIntoTheOpenFolder()
		{
			string folder = "upload-" + site.Suffix;
			PagesAdmin admin = Files("", folder);
			OpenInTree(admin, folder);
			Answer form = admin.Click("Upload files");
			string input = Regex.Match(form.Body, "type=\"file\" name=\"([^\"]*)\"").Groups[1].Value;
			// The post carries the Upload button as event target and the file field with its name
			// and content.
			admin.Page = admin.Browser.Upload(form, new string[] { "__EVENTTARGET", PagesAdmin.Target(form.Body, "Upload") },
				new string[] { input, "notes.txt", "uploaded " + site.Suffix });
			Assert.Equal("uploaded " + site.Suffix, File.ReadAllText(Path.Combine(site.Folder, folder, "notes.txt")));
			// the upload history
			Assert.Contains("<li>notes.txt</li>", admin.Page.Body);
			admin.Click("Go back");
			Assert.Contains(">notes.txt<", admin.Page.Body);
		}

		[Fact]
		public void FileIsRenamedInTheList()
		{
			string folder = "rename-" + site.Suffix;
			PagesAdmin admin = Files("", folder, folder + "/old.txt");
			OpenInTree(admin, folder);
			Menu(admin, "gridContextMenu", "Rename", "old.txt");
			// the row's text box posts back when it loses the focus
			string box = Regex.Match(admin.Page.Body, "name=\"([^\"]*text_box)\"[^>]*oldText=\"old.txt\"").Groups[1].Value;
			// The text box's postback targets the file manager itself with the argument "Rename".
			Assert.Contains("__doPostBack(&#39;ctl00$Content$files&#39;,&#39;Rename&#39;)", admin.Page.Body);
			admin.Page = admin.Browser.PostBack(admin.Page, "ctl00$Content$files", "Rename", box, "new.txt");
			Assert.EndsWith("/" + folder, ShownFolder(admin));
			Assert.False(File.Exists(Path.Combine(site.Folder, folder, "old.txt")));
			Assert.Equal("content of " + folder + "/old.txt", File.ReadAllText(Path.Combine(site.Folder, folder, "new.txt")));
		}

		[Fact]
		public void FileIsCopiedIntoAnotherFolder()
		{
			string from = "copy-" + site.Suffix, to = "paste-" + site.Suffix;
			PagesAdmin admin = Files("", from, to, from + "/copied.txt", from + "/copied, too.txt");
			OpenInTree(admin, from);
			Menu(admin, "gridContextMenu", "Copy", "copied.txt");
			OpenInTree(admin, to);
			Menu(admin, "treeContextMenu", "Paste", null);
			Assert.Contains(">copied.txt<", admin.Page.Body);
			Assert.Equal("content of " + from + "/copied.txt", File.ReadAllText(Path.Combine(site.Folder, to, "copied.txt")));
			Assert.True(File.Exists(Path.Combine(site.Folder, from, "copied.txt")));
			// a name with a comma stays one name on the clipboard
			OpenInTree(admin, from);
			Menu(admin, "gridContextMenu", "Copy", "copied, too.txt");
			OpenInTree(admin, to);
			Menu(admin, "treeContextMenu", "Paste", null);
			Assert.True(File.Exists(Path.Combine(site.Folder, to, "copied, too.txt")));
		}

		[Fact]
		public void FileIsDeletedFromTheList()
		{
			string folder = "delete-" + site.Suffix;
			PagesAdmin admin = Files("", folder, folder + "/gone.txt", folder + "/kept.txt");
			OpenInTree(admin, folder);
			Menu(admin, "gridContextMenu", "Delete", "gone.txt");
			Assert.False(File.Exists(Path.Combine(site.Folder, folder, "gone.txt")));
			Assert.True(File.Exists(Path.Combine(site.Folder, folder, "kept.txt")));
			Assert.DoesNotContain(">gone.txt<", admin.Page.Body);
		}

		[Fact]
		public void TreeMenuDeletesTheSelectedFolderButNotTheSite()
		{
			string folder = "tree-" + site.Suffix;
			PagesAdmin admin = Files("", folder, folder + "/inside.txt");
			// the root, selected at first, stays
			Menu(admin, "treeContextMenu", "Delete", null);
			// web.config is proof that the site's root folder was kept.
			Assert.True(File.Exists(Path.Combine(site.Folder, "web.config")));
			OpenInTree(admin, folder);
			Menu(admin, "treeContextMenu", "Delete", null);
			Assert.False(Directory.Exists(Path.Combine(site.Folder, folder)));
			// After its open folder is deleted, the file manager shows the root.
			Assert.Equal("site", ShownFolder(admin));
		}

		[Fact]
		public void FolderDroppedOnAnotherInTheTreeMovesIntoIt()
		{
			string moved = "moved-" + site.Suffix, target = "target-" + site.Suffix;
			PagesAdmin admin = Files("", moved, target, moved + "/inside.txt");
			// what the tree posts when a folder is dragged onto another (no OnBeforeFolderDrop on the page), before any
			// folder was opened
			string tree = Regex.Match(admin.Page.Body, "ondrop=\"RadTreeView.Drop\\(event, this, &#39;([^&]*)&#39;, &#39;OnBeforeFolderDrop&#39;\\)\"").Groups[1].Value;
			Assert.Equal(FileManager + "FolderTree", tree);
			// The argument is "Drop:" plus the path of the dragged node, then a colon and the path
			// of the target node.
			admin.Page = admin.Browser.PostBack(admin.Page, tree, "Drop:" + DraggedNode(admin, moved) + ":" + DraggedNode(admin, target));
			// Dropping does not change the open folder.
			Assert.Equal("site", ShownFolder(admin));
			Assert.False(Directory.Exists(Path.Combine(site.Folder, moved)));
			Assert.True(File.Exists(Path.Combine(site.Folder, target, moved, "inside.txt")));
		}
	}
}
