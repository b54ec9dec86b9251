using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The administration page (~/Admin/CmsAdmin/Default.aspx): the page approval setting and the permissions.
	/// </summary>
	public partial class SiteTests
	{
		/// <summary>
		/// Prefix of the form names inside the permissions control; the tree, the permission set
		/// and its role list are posted under it.
		/// </summary>
		private const string Permissions = "ctl00$Content$permissions$";

		/// <summary>
		/// Waits until the site runs with the page approval setting of its web.config, as the administration page shows
		/// it: the application restarts on the changed file, and the file is touched again when no restart comes.
		/// </summary>
		internal void WaitForPageApproval(bool on)
		{
			string config = System.IO.Path.Combine(site.Folder, "web.config");
			// 30 tries with a 2 s pause each: the setting gets at least a minute, plus up to 20 s
			// per request that times out.
			for (int i = 1; i <= 30; i++)
			{
				Thread.Sleep(2000);
				// Each try starts with a new browser and a new login.
				Browser browser = new Browser { Timeout = 20000 };
				Match box = Match.Empty;
				try
				{
					browser.LogIn(site.Administrator, site.Password);
					box = Regex.Match(browser.Get("/Admin/CmsAdmin/Default.aspx").Body, "<input id=\"ctl00_Content_allowPageWorkflow\"[^>]*>");
				}
				catch (WebException e) when (e.Status == WebExceptionStatus.Timeout)
				{
					// a request sent while the application unloads may get no answer: it costs one try
				}
				// The checkbox mirrors the setting the running site has: " checked=" is there only
				// when page approval is on. A page without the box counts as a failed try.
				if (box.Success && box.Value.Contains(" checked=") == on)
					return;
				// On tries 5, 10, …, 30 web.config is touched so that a restart that never came is
				// asked for again.
				if (i % 5 == 0)
					System.IO.File.SetLastWriteTimeUtc(config, System.DateTime.UtcNow);
			}
			Assert.Fail("The site does not run with allowPageWorkflow=" + on + ".");
		}

		[Fact]
		public void WorkflowSettingMakesTheEditorsDoneStartThePageApproval()
		{
			PagesAdmin admin = new PagesAdmin(site);
			admin.Create(PagesAdmin.Root, "approved-" + site.Suffix, Template);
			admin.Page = admin.Browser.Get("/Admin/CmsAdmin/Default.aspx");
			Assert.Contains("<li id='mnu_admin_general' class='sel'>", admin.Page.Body);
			// Posting "on" for the checkbox turns page approval on.
			admin.Page = admin.Browser.PostBack(admin.Page, "", "", "ctl00$Content$save", "Save", "ctl00$Content$allowPageWorkflow", "on");
			Assert.Contains("Saved. The site restarts with the new setting.", admin.Page.Body);
			WaitForPageApproval(true);
			// Whatever the outcome, the finally block turns page approval off again, so the other
			// tests run without it.
			try
			{
				admin = new PagesAdmin(site);
				PageEditorSession editor = new PageEditorSession(admin.Browser, "/approved-" + site.Suffix + ".aspx");
				editor.Finish("Save changes");
				admin.Select(PagesAdmin.Root);
				admin.Click("Draft");
				Assert.Contains("<td>Draft</td>", admin.GridRow("approved-" + site.Suffix));
			}
			finally
			{
				Answer settings = admin.Browser.Get("/Admin/CmsAdmin/Default.aspx");
				// A null value leaves the checkbox out of the post, which is how an unchecked box
				// is sent.
				admin.Browser.PostBack(settings, "", "", "ctl00$Content$save", "Save", "ctl00$Content$allowPageWorkflow", null);
				WaitForPageApproval(false);
			}
		}

		[Fact]
		public void PagePermissionOfARoleLetsItsUsersEditThePage()
		{
			MakeUser("writer" + site.Suffix, "Writers" + site.Suffix);
			PagesAdmin admin = new PagesAdmin(site);
			admin.Create(PagesAdmin.Root, "guarded-" + site.Suffix, Template);
			Browser writer = new Browser();
			writer.LogIn("writer" + site.Suffix, "secret1");
			// Before the role gets the permission, the writer cannot open the page's edit mode.
			Assert.NotEqual(HttpStatusCode.OK, writer.Get("/guarded-" + site.Suffix + ".aspx?cmspagemode=edit").Status);

			// the tree of the permissions: the site map's pages, then the page; its permission set breaks the inheritance
			admin.Page = admin.Browser.Get("/Admin/CmsAdmin/Default.aspx");
			admin.Page = admin.Browser.PostBack(admin.Page, Permissions + "pagesTree", "Expand:2");
			// The page's node is a child of node 2, and it is found by its text.
			string node = Regex.Match(admin.Page.Body, "Click:(2_\\d+)&#39;\\)\"[^>]*>guarded-" + site.Suffix + "<").Groups[1].Value;
			admin.Page = admin.Browser.PostBack(admin.Page, Permissions + "pagesTree", "Click:" + node);
			// Breaking the inheritance gives the page its own permission set; only then can its
			// role list and checkboxes change.
			admin.Page = admin.Browser.PostBack(admin.Page, Permissions + "permissions", "Break");
			string roles = Regex.Match(admin.Page.Body, "<select name=\"(" + Regex.Escape(Permissions) + "permissions\\$[^\"]*)\"").Groups[1].Value;
			admin.Page = admin.Browser.PostBack(admin.Page, roles, "", roles, "Writers" + site.Suffix);
			// Group 2 is the name of the first checkbox in the Modify row. The checkbox may sit
			// inside a span.
			string modify = Regex.Match(admin.Page.Body, "<th>Modify</th><td>(<span[^>]*>)?<input id=\"[^\"]*\" type=\"checkbox\" name=\"([^\"]*)\"").Groups[2].Value;
			admin.Click("Save Changes", modify, "on");

			Answer editor = writer.Get("/guarded-" + site.Suffix + ".aspx?cmspagemode=edit");
			Assert.Equal(HttpStatusCode.OK, editor.Status);
			Assert.Contains("Toolbox", editor.Body);
		}
	}
}
