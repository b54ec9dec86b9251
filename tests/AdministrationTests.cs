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
		private const string Permissions = "ctl00$Content$permissions$";

		[Fact]
		public void WorkflowSettingMakesTheEditorsDoneStartThePageApproval()
		{
			PagesAdmin admin = new PagesAdmin(site);
			admin.Create(PagesAdmin.Root, "approved-" + site.Suffix, Template);
			admin.Page = admin.Browser.Get("/Admin/CmsAdmin/Default.aspx");
			Assert.Contains("<li id='mnu_admin_general' class='sel'>", admin.Page.Body);
			admin.Page = admin.Browser.PostBack(admin.Page, "", "", "ctl00$Content$save", "Save", "ctl00$Content$allowPageWorkflow", "on");
			Assert.Contains("Saved. The site restarts with the new setting.", admin.Page.Body);
			Thread.Sleep(6000);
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
				admin.Browser.PostBack(settings, "", "", "ctl00$Content$save", "Save", "ctl00$Content$allowPageWorkflow", null);
				Thread.Sleep(6000);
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
			Assert.NotEqual(HttpStatusCode.OK, writer.Get("/guarded-" + site.Suffix + ".aspx?cmspagemode=edit").Status);

			// the tree of the permissions: the site map's pages, then the page; its permission set breaks the inheritance
			admin.Page = admin.Browser.Get("/Admin/CmsAdmin/Default.aspx");
			admin.Page = admin.Browser.PostBack(admin.Page, Permissions + "pagesTree", "Expand:2");
			string node = Regex.Match(admin.Page.Body, "Click:(2_\\d+)&#39;\\)\"[^>]*>guarded-" + site.Suffix + "<").Groups[1].Value;
			admin.Page = admin.Browser.PostBack(admin.Page, Permissions + "pagesTree", "Click:" + node);
			admin.Page = admin.Browser.PostBack(admin.Page, Permissions + "permissions", "Break");
			string roles = Regex.Match(admin.Page.Body, "<select name=\"(" + Regex.Escape(Permissions) + "permissions\\$[^\"]*)\"").Groups[1].Value;
			admin.Page = admin.Browser.PostBack(admin.Page, roles, "", roles, "Writers" + site.Suffix);
			string modify = Regex.Match(admin.Page.Body, "<th>Modify</th><td>(<span[^>]*>)?<input id=\"[^\"]*\" type=\"checkbox\" name=\"([^\"]*)\"").Groups[2].Value;
			admin.Click("Save Changes", modify, "on");

			Answer editor = writer.Get("/guarded-" + site.Suffix + ".aspx?cmspagemode=edit");
			Assert.Equal(HttpStatusCode.OK, editor.Status);
			Assert.Contains("Toolbox", editor.Body);
		}
	}
}
