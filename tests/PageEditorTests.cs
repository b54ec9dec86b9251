/*
 * Drives the page editor over HTTP the way a browser would and checks the pages that result.
 * PageEditorSession keeps the current editor page in Page; each action reads control ids, postback
 * targets or field names out of that HTML with regular expressions and replaces Page with the
 * server's answer, so each call depends on the page the previous one left. SetProperty and
 * OpenEditor go through the separate control editor window, after which the editor page is fetched
 * again. The SiteTests facts create pages through PagesAdmin, edit them in a session, publish or
 * cancel, and then read the live page with a fresh Browser that is not logged in.
 */
using System.IO;
using System.Net;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Telerik.Cms;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The page editor (&lt;url&gt;?cmspagemode=edit) as a browser drives it: toolbox.js puts the chosen control ("sel"),
	/// the zone and the place ("tIdx") into the toolbox's fields and clicks Add or the hidden "moveCtrl";
	/// controldesigner.js opens the control editor (~/Admin/ControlEditor.aspx) in the properties window.
	/// </summary>
	public class PageEditorSession
	{
		public readonly Browser Browser;
		public readonly string Url;
		/// <summary>
		/// The latest editor answer: Add, Move, Delete and SetProperty overwrite it, and Controls,
		/// Toolbox and every postback parse it, so it must hold an editor page and not the control
		/// editor's window.
		/// </summary>
		public Answer Page;

		public PageEditorSession(Browser browser, string url)
		{
			Browser = browser;
			Url = url;
			// Edit mode is asked for by the query string alone; the assert makes a page that
			// redirects, as a locked page does, fail right here.
			Page = browser.Get(url + "?cmspagemode=edit");
			Assert.Equal(HttpStatusCode.OK, Page.Status);
		}

		private string Toolbox
		{
			// Turns the client id given to ToolBox.Create into the toolbox's form-name prefix:
			// underscores become dollars and a trailing dollar is added, so a_b_tb gives a$b$tb$,
			// to which sel, tIdx or addCtrl is appended. Without the script the match is empty and
			// the prefix is just "$".
			get { return Regex.Match(Page.Body, "ToolBox.Create\\(\"([^\"]*)\"").Groups[1].Value.Replace('_', '$') + "$"; }
		}

		public string[] Controls
		{
			get
			{
				// Display names in document order, which is the order the zone shows them; the
				// indexes taken by Move, Delete, SetProperty and OpenEditor count in this same
				// order.
				MatchCollection names = Regex.Matches(Page.Body, "class=\"controlName\"[^>]*>([^<]*)<");
				string[] list = new string[names.Count];
				for (int i = 0; i < list.Length; i++)
					list[i] = names[i].Groups[1].Value;
				return list;
			}
		}

		public void Add(string toolboxName, string zone)
		{
			// Takes the controlId of the toolbox entry whose visible text equals the name exactly;
			// the assert stops the test when the toolbox does not offer that name.
			string id = Regex.Match(Page.Body, "controlId=\"([^\"]*)\"[^>]*>" + Regex.Escape(toolboxName) + "<").Groups[1].Value;
			Assert.NotEqual("", id);
			// Posts with no event target and fills the fields toolbox.js would set: the chosen
			// control, the zone, and the Add button's name with its value, so the server sees the
			// Add click.
			Page = Browser.PostBack(Page, "", "", Toolbox + "sel", id, Toolbox + "addCtrl_zns", zone, Toolbox + "addCtrl", "Add");
			// On failure the message is up to 3000 characters of the stack trace shown on the
			// error page.
			Assert.True(Page.Status == HttpStatusCode.OK, Regex.Match(Page.Body, "Exception stack trace.{0,3000}", RegexOptions.Singleline).Value);
		}

		public void Move(int control, string zone, int index)
		{
			// tIdx is the place in the zone: moving the first of three controls to 3 puts it after
			// the last, and the list then reads HyperLink, Image, Label. The answer is not
			// checked.
			Page = Browser.PostBack(Page, "", "", Toolbox + "sel", ControlId(control), Toolbox + "tIdx", index.ToString(),
				Toolbox + "addCtrl_zns", zone, Toolbox + "moveCtrl", "");
		}

		public void Delete(int control)
		{
			// Only links whose text is a bold Delete count; the n-th of them belongs to the n-th
			// control, and its captured event target is posted. An index past the matches throws
			// from the collection.
			MatchCollection deletes = Regex.Matches(Page.Body, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;&#39;\\)\"><strong>Delete<");
			Page = Browser.PostBack(Page, deletes[control].Groups[1].Value, "");
		}

		private string ControlId(int control)
		{
			// The first argument of the n-th EditControl call, used as the selected control for
			// the hidden moveCtrl postback.
			return Regex.Matches(Page.Body, "controlManager.EditControl\\(&#39;([^&]*)&#39;")[control].Groups[1].Value;
		}

		/// <summary>
		/// Edit on a control, a property set in the control editor and Done; the editor's script then refreshes the page.
		/// </summary>
		public void SetProperty(int control, string property, string value)
		{
			Answer editor = OpenEditor(control);
			// The control editor names property inputs with a $p_ prefix before the property name;
			// the name goes into the pattern unescaped, so it must be a plain identifier.
			string field = Regex.Match(editor.Body, "name=\"([^\"]*\\$p_" + property + ")\"").Groups[1].Value;
			// Posts Done with the new value under the field's name, using the event target
			// PagesAdmin.Target finds for the Done button.
			Answer done = Browser.PostBack(editor, PagesAdmin.Target(editor.Body, "Done"), "", field, value);
			// The Refresh call in the answer shows the value was accepted; a value that does not
			// convert leaves it out, as PropertyValueThatDoesNotConvertIsShownAndTheWindowStays
			// checks.
			Assert.Contains("parent.controlManager.Refresh();", done.Body);
			// Page still holds the editor from before the edit, so it is fetched again to show the
			// changed control.
			Page = Browser.Get(Url + "?cmspagemode=edit");
		}

		/// <summary>
		/// Edit on a control: the control editor as controldesigner.js opens it in the properties window.
		/// </summary>
		public Answer OpenEditor(int control)
		{
			// Each EditControl call carries the control's id and its client id, and the editor's
			// query string needs both.
			Match edit = Regex.Matches(Page.Body, "controlManager.EditControl\\(&#39;([^&]*)&#39;,&#39;([^&]*)&#39;\\)")[control];
			Answer editor = Browser.Get("/Admin/ControlEditor.aspx?ControlID=" + edit.Groups[1].Value + "&ClientID=" + edit.Groups[2].Value);
			Assert.True(editor.Status == HttpStatusCode.OK, Regex.Match(editor.Body, "Exception stack trace.{0,3000}", RegexOptions.Singleline).Value);
			return editor;
		}

		/// <summary>
		/// Publish or Cancel editing: back to the pages admin.
		/// </summary>
		public Answer Finish(string command)
		{
			// Finishing answers with a 302 redirect to the pages admin with the page selected; the
			// answer is returned as is and Page is left unchanged.
			Answer back = Browser.PostBack(Page, PagesAdmin.Target(Page.Body, command), "");
			Assert.Equal(HttpStatusCode.Found, back.Status);
			Assert.Contains("/Admin/Pages.aspx?select=", back.Location);
			return back;
		}
	}

	public partial class SiteTests
	{
		private static string Content(Answer page)
		{
			// Inner HTML of the content div; the match is non-greedy, so it ends at the first
			// closing div after it.
			return Regex.Match(page.Body, "<div class=\"content\">(.*?)</div>", RegexOptions.Singleline).Groups[1].Value;
		}

		[Fact]
		public void EditorAddsSetsMovesAndDeletesControlsAndPublishesThem()
		{
			PagesAdmin admin = new PagesAdmin(site);
			admin.Create(PagesAdmin.Root, "edited-" + site.Suffix, Template);
			PageEditorSession editor = new PageEditorSession(admin.Browser, "/edited-" + site.Suffix + ".aspx");
			// the editor's script (RemoveNavigation) finds the form by this id before it creates controlManager
			Assert.Contains("document.getElementById(\"aspnetForm\")", editor.Page.Body);
			Assert.Matches("<form [^>]*id=\"aspnetForm\"", editor.Page.Body);
			editor.Add("Text", "Content");
			editor.Add("Link", "Content");
			editor.Add("Image", "Content");
			// The toolbox names Text, Link and Image add Label, HyperLink and Image controls,
			// listed in the order they were added.
			Assert.Equal(new string[] { "Label", "HyperLink", "Image" }, editor.Controls);
			editor.SetProperty(0, "Text", "Hello " + site.Suffix);
			editor.Move(0, "Content", 3);
			Assert.Equal(new string[] { "HyperLink", "Image", "Label" }, editor.Controls);
			// After the move, index 1 is the Image, so deleting it leaves HyperLink then Label.
			editor.Delete(1);
			Assert.Equal(new string[] { "HyperLink", "Label" }, editor.Controls);
			editor.Finish("Publish");

			// A new Browser that never logged in sees only the published version.
			string content = Content(new Browser().Get("/edited-" + site.Suffix + ".aspx"));
			// The empty link comes first, then the label carrying the text set through the control
			// editor; the deleted image is gone.
			Assert.Matches("^\\s*<a[^>]*></a>\\s*<span[^>]*>Hello " + site.Suffix + "</span>", content);
			Assert.DoesNotContain("<img", content);
		}

		/// <summary>
		/// In the hosted application: a template ("{name}/{master page}").
		/// </summary>
		public static string MakeTemplate(string argument)
		{
			// Gives the CMS manager a request context with a user named editor; it is cleared
			// again after the commit.
			HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(TextWriter.Null));
			HttpContext.Current.User = new GenericPrincipal(new GenericIdentity("editor"), new string[0]);
			CmsManager manager = new CmsManager();
			PageTemplate template = manager.CreateTemplate();
			// The argument splits at slashes: "Menu x/Menux.master" gives the name "Menu x" and
			// the master page file, so the name itself must hold no slash.
			template.Name = argument.Split('/')[0];
			template.MasterPage = argument.Split('/')[1];
			manager.Transaction.Commit();
			HttpContext.Current = null;
			return null;
		}

		[Fact]
		public void PageOnAMasterPageWithANavigationMenuGetsAControlAndIsPublished()
		{
			// A master page with its own form id and a menu bound to the site map, around the same
			// content div that Content reads.
			File.WriteAllText(Path.Combine(site.Folder, "App_Master", "Menu" + site.Suffix + ".master"), "<%@ Master Language=\"C#\" %>"
				+ "<html><head runat=\"server\"><title></title></head><body><form id=\"form1\" runat=\"server\">"
				+ "<asp:SiteMapDataSource ID=\"map\" runat=\"server\" /><asp:Menu ID=\"menu\" runat=\"server\" DataSourceID=\"map\" />"
				+ "<div class=\"content\"><asp:ContentPlaceHolder ID=\"Content\" runat=\"server\" /></div></form></body></html>");
			// The template is created inside the hosted application, with its name and master page
			// file joined by a slash.
			HostedSite.Call(MakeTemplate, "Menu " + site.Suffix + "/Menu" + site.Suffix + ".master");
			PagesAdmin admin = new PagesAdmin(site);
			admin.Create(PagesAdmin.Root, "menu-" + site.Suffix, "Menu " + site.Suffix);
			PageEditorSession editor = new PageEditorSession(admin.Browser, "/menu-" + site.Suffix + ".aspx");
			editor.Add("Text", "Content");
			editor.SetProperty(0, "Text", "Beside a menu " + site.Suffix);
			editor.Finish("Publish");
			Assert.Contains("Beside a menu " + site.Suffix, Content(new Browser().Get("/menu-" + site.Suffix + ".aspx")));
		}

		/// <summary>
		/// A new page on the plain template in the page editor, with a control of the toolbox added.
		/// </summary>
		private PageEditorSession NewPageWith(string name, string control)
		{
			PagesAdmin admin = new PagesAdmin(site);
			admin.Create(PagesAdmin.Root, name, Template);
			PageEditorSession editor = new PageEditorSession(admin.Browser, "/" + name + ".aspx");
			editor.Add(control, "Content");
			return editor;
		}

		[Fact]
		public void SiteMapPathShowsInTheEditorAsOnThePage()
		{
			PageEditorSession editor = NewPageWith("path-" + site.Suffix, "Site map path");
			Assert.Contains("<span id=\"SiteMapPath1\">", editor.Page.Body);
			Assert.DoesNotContain("Object reference not set", editor.Page.Body);
		}

		[Fact]
		public void PropertyValueThatDoesNotConvertIsShownAndTheWindowStays()
		{
			PageEditorSession editor = NewPageWith("tab-" + site.Suffix, "Text");
			Answer properties = editor.OpenEditor(0);
			string field = Regex.Match(properties.Body, "name=\"([^\"]*\\$p_TabIndex)\"").Groups[1].Value;
			// Posts a word where TabIndex expects a number.
			Answer done = editor.Browser.PostBack(properties, PagesAdmin.Target(properties.Body, "Done"), "", field, "seven");
			// the converter's message, in the control editor's window instead of its properties
			Assert.Matches("<span>TabIndex: [^<]+</span>", done.Body);
			Assert.DoesNotContain("parent.controlManager.Refresh();", done.Body);
		}

		[Fact]
		public void CanceledEditingLeavesThePublishedPage()
		{
			PagesAdmin admin = new PagesAdmin(site);
			admin.Create(PagesAdmin.Root, "canceled-" + site.Suffix, Template);
			// Published first, so a live version exists that canceled editing must leave as it is.
			admin.Publish("/canceled-" + site.Suffix + ".aspx");
			PageEditorSession editor = new PageEditorSession(admin.Browser, "/canceled-" + site.Suffix + ".aspx");
			editor.Add("Text", "Content");
			editor.SetProperty(0, "Text", "Draft " + site.Suffix);
			editor.Finish("Cancel editing");
			Assert.DoesNotContain("Draft " + site.Suffix, new Browser().Get("/canceled-" + site.Suffix + ".aspx").Body);
			// A new session on the same page lists no controls, so the draft with the added
			// control was dropped.
			Assert.Empty(new PageEditorSession(admin.Browser, "/canceled-" + site.Suffix + ".aspx").Controls);
		}

		[Fact]
		public void PageLockedByAnotherUserOpensInPreview()
		{
			// plain-{suffix} has a version checked out by "editor" (MakePages)
			Browser browser = new Browser();
			browser.LogIn(site.Administrator, site.Password);
			// The page is checked out by another user, so edit mode redirects to preview instead
			// of opening the editor.
			Answer answer = browser.Get("/plain-" + site.Suffix + ".aspx?cmspagemode=edit");
			Assert.Equal(HttpStatusCode.Found, answer.Status);
			Assert.EndsWith("/plain-" + site.Suffix + ".aspx?cmspagemode=preview", answer.Location);
		}

		[Fact]
		public void UploadedUserControlIsOfferedByTheToolboxAndShownOnAPage()
		{
			PagesAdmin admin = new PagesAdmin(site);
			Answer uploader = admin.Browser.Get("/Admin/ControlUploader.aspx");
			// The Upload button's generated name, read from the page, paired with its value so the
			// click is posted.
			string[] upload = new string[] { Regex.Match(uploader.Body, "<input type=\"submit\" name=\"([^\"]*)\" value=\"Upload\"").Groups[1].Value, "Upload" };
			// The file field: its form name, the file name and the file's content.
			string[] file = new string[] { "uploader$UploadASCX$file0", "Greeting" + site.Suffix + ".ascx",
				"<%@ Control Language=\"C#\" %><p>Hello from a user control " + site.Suffix + "</p>" };

			// Without a control name the upload is refused; the next call gives a name but a file
			// that is not .ascx.
			Assert.Contains("Control name is required.", admin.Browser.Upload(uploader, upload, file).Body);
			Assert.Contains("An .ASCX file is required.", admin.Browser.Upload(uploader, upload,
				new string[] { file[0], "notes.txt", "text" }, "uploader$ControlName", "Greeting").Body);
			// With both fields the control is saved under the name in the category, and the
			// answer's script tells the toolbox to reload.
			Answer done = admin.Browser.Upload(uploader, upload, file, "uploader$ControlName", "Greeting " + site.Suffix, "uploader$CategoryName", "Custom " + site.Suffix);
			Assert.Contains("parent.toolbox.RefreshNeeded = true;", done.Body);
			// the application restarts on its changed web.config
			Thread.Sleep(6000);

			admin = new PagesAdmin(site);
			admin.Create(PagesAdmin.Root, "greeting-" + site.Suffix, Template);
			PageEditorSession editor = new PageEditorSession(admin.Browser, "/greeting-" + site.Suffix + ".aspx");
			// The new category appears in the toolbox as a link.
			Assert.Contains(">Custom " + site.Suffix + "</a>", editor.Page.Body);
			// The toolbox entry's text is the control name given at upload.
			editor.Add("Greeting " + site.Suffix, "Content");
			editor.Finish("Publish");
			Assert.Contains("<p>Hello from a user control " + site.Suffix + "</p>", new Browser().Get("/greeting-" + site.Suffix + ".aspx").Body);
		}
	}
}
