/*
 * Drives the pages admin screen over HTTP as a signed-in user and checks page management end to
 * end. PagesAdmin keeps the latest response in Page, and each PostBack or Publish replaces it.
 * Click, Target, Tree, GridRow and Id all parse that latest body, so each must follow the step
 * that rendered what it looks for. Select and Drop copy the site tree's script: they put a value
 * into the hidden field named by SiteMapPanel.Create and post back its hidden link. The SiteTests
 * facts combine these helpers with users made through the membership and role providers, with
 * pages built inside the hosted application by MakeVersions, and with one web.config change that
 * is restored in finally.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Security;
using System.Web.UI.WebControls;
using Telerik.Cms;
using Telerik.DataAccess.AspnetProviders;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The pages admin (~/Admin/Pages.aspx) as a browser drives it for the administrator: the links post back
	/// (__doPostBack) and the site tree's script puts the chosen page into the panel's hidden field.
	/// </summary>
	public class PagesAdmin
	{
		/// <summary>
		/// The parent id that the tests pass to Create, Select and Drop for pages at the top level
		/// of the tree.
		/// </summary>
		public const string Root = "00000000-0000-0000-0000-000000000000";
		/// <summary>
		/// The prefix of the new-page form's field names. Create puts it in front of every field
		/// name it posts.
		/// </summary>
		private const string NewPage = "ctl00$Content$pageEditor$newPage$";
		public readonly Browser Browser = new Browser();
		/// <summary>
		/// The last response. Every helper that reads the screen parses its Body.
		/// </summary>
		public Answer Page;

		public PagesAdmin(ServedSite site)
		{
			Browser.LogIn(site.Administrator, site.Password);
			Page = Browser.Get("/Admin/Pages.aspx");
		}

		/// <summary>
		/// fields alternate between a field name and its value, as Create builds them. On a status
		/// other than OK, the assertion message shows up to 3000 characters after the server's
		/// "Exception stack trace", so the server error appears in the test output.
		/// </summary>
		public Answer PostBack(string target, params string[] fields)
		{
			Page = Browser.PostBack(Page, target, "", fields);
			Assert.True(Page.Status == HttpStatusCode.OK, Regex.Match(Page.Body, "Exception stack trace.{0,3000}", RegexOptions.Singleline).Value);
			return Page;
		}

		/// <summary>
		/// Clicks the link (or the button drawn as a link) with the text.
		/// </summary>
		public Answer Click(string text, params string[] fields)
		{
			return PostBack(Target(Page.Body, text), fields);
		}

		/// <summary>
		/// Quotes in the href are HTML-encoded as &amp;#39;. The link text may be wrapped in a
		/// &lt;strong&gt;, and it must be followed directly by "&lt;". Only postbacks with an empty
		/// argument match, and the first match wins. Example:
		/// href="javascript:__doPostBack(&amp;#39;ctl00$a$save&amp;#39;,&amp;#39;&amp;#39;)"&gt;Save&lt;
		/// gives ctl00$a$save.
		/// </summary>
		public static string Target(string body, string text)
		{
			Match link = Regex.Match(body, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;&#39;\\)\"[^>]*>(<strong[^>]*>)?" + Regex.Escape(text) + "<");
			Assert.True(link.Success, "no link " + text);
			return link.Groups[1].Value;
		}

		/// <summary>
		/// What TreeViewBeforeClickHandler and TreeViewBeforeDropHandler do: the value into the hidden field that
		/// SiteMapPanel.Create names, then a click on its hidden link.
		/// </summary>
		private Answer TreeScript(string value)
		{
			// The second and third arguments of the Create call are the ids of the hidden field
			// and of the submit link. The field's name is taken from a name attribute placed
			// directly before that id, and the link's postback target is taken from its href.
			Match create = Regex.Match(Page.Body, "SiteMapPanel.Create\\('[^']*','([^']*)','([^']*)'\\)");
			string hidden = Regex.Match(Page.Body, "name=\"([^\"]*)\" id=\"" + create.Groups[1].Value + "\"").Groups[1].Value;
			string submit = Regex.Match(Page.Body, "id=\"" + create.Groups[2].Value + "\" href=\"javascript:__doPostBack\\(&#39;([^&]*)&#39;").Groups[1].Value;
			return PostBack(submit, hidden, value);
		}

		public Answer Select(string id)
		{
			return TreeScript(id);
		}

		/// <summary>
		/// A page dragged onto another in the tree: the tree hands both nodes to its hook, TreeViewBeforeDropHandler.
		/// </summary>
		public Answer Drop(string id, string parentId)
		{
			// Checks that the tree really hands drops to TreeViewBeforeDropHandler before the test
			// acts out that handler.
			Assert.Matches("<div id=\"[^\"]*RadTreeView1\"[^>]*ondrop=\"RadTreeView.Drop\\(event, this, &#39;[^&]*&#39;, &#39;TreeViewBeforeDropHandler&#39;\\)\"", Page.Body);
			// the page is seen in the tree when it is selected
			Select(id);
			// Both nodes must be rendered as draggable, with data-value equal to their ids.
			foreach (string node in new string[] { id, parentId })
				Assert.Matches("draggable=\"true\" data-path=\"[0-9_]+\" data-value=\"" + node + "\"", Page.Body);
			// The hook's value is the dragged id and the new parent id, joined by a comma.
			return TreeScript(id + "," + parentId);
		}

		/// <summary>
		/// The tree: menu names, a child list in brackets.
		/// </summary>
		public string Tree
		{
			get
			{
				// The lazy match stops at the first closing div pair after the tree's div. Each ul
				// becomes "[" and each /ul becomes "]". An rtIn link becomes its text, and other
				// tags, &minus;, plus signs and whitespace become spaces, which are then
				// collapsed. A page with one child therefore reads "about-x [ team-x ]".
				string tree = Regex.Match(Page.Body, "<div id=\"[^\"]*RadTreeView1\".*?</div>\\s*</div>", RegexOptions.Singleline).Value;
				return Regex.Replace(Regex.Replace(tree.Replace("<ul class=\"rtUL\">", "[").Replace("</ul>", "]"),
					"<a class=\"rtIn[^>]*>([^<]*)</a>|<[^>]*>|&minus;|\\+|\\s", "$1 ").Trim(), "\\s+", " ");
			}
		}

		/// <summary>
		/// The row of a page in the grid of all pages, or null.
		/// </summary>
		public string GridRow(string menuName)
		{
			// Rows are matched one at a time, lazily. A row counts only when a link's text is
			// exactly the menu name.
			foreach (Match row in Regex.Matches(Page.Body, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline))
				if (row.Value.Contains(">" + menuName + "</a>"))
					return row.Value;
			return null;
		}

		public string Id(string menuName)
		{
			// The tree lists its nodes in script as {Value:'id',Text:'name'} with encoded quotes.
			// The assertion fails when the name is missing.
			Match node = Regex.Match(Page.Body, "\\{Value:&#39;([0-9a-f-]+)&#39;,Text:&#39;" + Regex.Escape(menuName) + "&#39;\\}");
			Assert.True(node.Success, menuName + " is not in the tree");
			return node.Groups[1].Value;
		}

		/// <summary>
		/// "Create a new page" under a parent and Save with the name, the template and the given fields of the form.
		/// </summary>
		public string Create(string parentId, string name, string template, params string[] fields)
		{
			// The parent is selected first, so the new page is made under it.
			Select(parentId);
			Click("Create a new page");
			// The template's option value is found by its exact text. An unknown template gives an
			// empty value.
			string templateId = Regex.Match(Page.Body, "<option value=\"([^\"]*)\">" + Regex.Escape(template) + "</option>").Groups[1].Value;
			// The first six entries post name and menu name (both set to the name) and the
			// template. The caller's pairs follow, with the NewPage prefix added to every even
			// index. Example: ("title", "About x") becomes NewPage + "title", "About x" at indexes
			// 6 and 7.
			string[] all = new string[fields.Length + 6];
			new string[] { NewPage + "name", name, NewPage + "menuName", name, NewPage + "template", templateId }.CopyTo(all, 0);
			for (int i = 0; i < fields.Length; i++)
				all[i + 6] = i % 2 == 0 ? NewPage + fields[i] : fields[i];
			PostBack(NewPage + "save", all);
			// Reads the id from the tree in the save's response.
			return Id(name);
		}

		/// <summary>
		/// The page editor's Publish (ToolBar), which goes back to the pages admin.
		/// </summary>
		public void Publish(string url)
		{
			// Publish in edit mode must answer with a redirect (Found) to the pages admin.
			// Following that redirect makes it the new Page.
			Answer editor = Browser.Get(url + "?cmspagemode=edit");
			Answer done = Browser.PostBack(editor, Target(editor.Body, "Publish"), "");
			Assert.Equal(HttpStatusCode.Found, done.Status);
			Assert.Contains("/Admin/Pages.aspx?select=", done.Location);
			Page = Browser.Get(done.Location);
			Assert.Contains("The page has been saved and published.", Page.Body);
		}
	}

	public partial class SiteTests
	{
		/// <summary>
		/// The prefix of the page properties form's field names.
		/// </summary>
		private const string Properties = "ctl00$Content$pageEditor$pageProperties$";

		/// <summary>
		/// The template that every page made here uses. The dashboard must list it as well.
		/// </summary>
		private string Template
		{
			get { return "Plain " + site.Suffix; }
		}

		[Fact]
		public void AdminMenuShowsTheScreensWithTheCurrentOneSelected()
		{
			// An anonymous request to the admin is sent to the login page with a ReturnUrl.
			Assert.Contains("/Login.aspx?ReturnUrl=", new Browser().Get("/Admin/Default.aspx").Location);

			PagesAdmin admin = new PagesAdmin(site);
			Assert.Contains("<li id='mnu_pages' class='sel'>", admin.Page.Body);
			Assert.Contains("<li id='mnu_pages_sitemap' class='sel'>", admin.Page.Body);
			Assert.Matches("<title>\\s*Pages - ", admin.Page.Body);
			foreach (string screen in new string[] { "Default.aspx\">Dashboard", "Pages.aspx\">Site Map", "Templates.aspx\">Templates",
				"Files.aspx\">Files", "CmsAdmin/Users.aspx\">Administration", "Live.aspx\">Preview Site" })
				Assert.Contains(screen, admin.Page.Body);

			Answer dashboard = admin.Browser.Get("/Admin/Default.aspx");
			Assert.Contains("<li id='mnu_dashboard' class='sel'>", dashboard.Body);
			Assert.Contains(">Menu plain-" + site.Suffix + "</a>", dashboard.Body);
			Assert.Contains("<li>" + Template + "</li>", dashboard.Body);
			Assert.Contains("<iframe src='/default.aspx'", admin.Browser.Get("/Admin/Live.aspx").Body);
		}

		/// <summary>
		/// A user of the served site (application "/", password "secret1") made through its membership provider, and
		/// put into a role (made when missing) when one is given.
		/// </summary>
		internal static void MakeUser(string name, string role)
		{
			NameValueCollection config = new NameValueCollection();
			config.Add("connectionStringName", "Sitefinity");
			config.Add("applicationName", "/");
			config.Add("requiresQuestionAndAnswer", "false");
			config.Add("minRequiredNonalphanumericCharacters", "0");
			TelerikMembershipProvider membership = new TelerikMembershipProvider();
			membership.Initialize("Sitefinity", config);
			MembershipCreateStatus status;
			membership.CreateUser(name, "secret1", name + "@example.com", null, null, true, null, out status);
			Assert.Equal(MembershipCreateStatus.Success, status);
			if (role == null)
				return;
			// the providers take their settings out of the collection
			config = new NameValueCollection();
			config.Add("connectionStringName", "Sitefinity");
			config.Add("applicationName", "/");
			TelerikRoleProvider roles = new TelerikRoleProvider();
			roles.Initialize("Sitefinity", config);
			if (!roles.RoleExists(role))
				roles.CreateRole(role);
			roles.AddUsersToRoles(new string[] { name }, new string[] { role });
		}

		[Fact]
		public void UserWithoutRightsSeesNeitherFilesNorAdministrationAndGetsTheErrorPage()
		{
			// The user gets no role, so only the Site Map is expected among the restricted
			// screens.
			MakeUser("editor" + site.Suffix, null);
			Browser browser = new Browser();
			browser.LogIn("editor" + site.Suffix, "secret1");
			Answer dashboard = browser.Get("/Admin/Default.aspx");
			Assert.Contains("Pages.aspx\">Site Map", dashboard.Body);
			Assert.DoesNotContain("Files.aspx", dashboard.Body);
			Assert.DoesNotContain("CmsAdmin/Users.aspx", dashboard.Body);
			// AdminPage.RightsRequired: the administration page needs the right to manage permissions
			Answer administration = browser.Get("/Admin/CmsAdmin/Default.aspx");
			Assert.Contains("An error occurred while the page was processed.", administration.Body);
			Assert.DoesNotContain("Page approval", administration.Body);
		}

		[Fact]
		public void PagesMadeInTheSiteTreeAreServedAtTheirUrls()
		{
			PagesAdmin admin = new PagesAdmin(site);
			// The extra pair sets the new page's title field, which later shows in the served
			// page's <title>.
			string about = admin.Create(PagesAdmin.Root, "about-" + site.Suffix, Template, "title", "About " + site.Suffix);
			Assert.Contains("/about-" + site.Suffix + ".aspx?cmspagemode=edit", admin.Page.Body);
			string team = admin.Create(about, "team-" + site.Suffix, Template);
			Assert.Contains("about-" + site.Suffix + " [ team-" + site.Suffix + " ]", admin.Tree);

			// Each page is published through its own editor before anonymous requests can get it.
			admin.Publish("/about-" + site.Suffix + ".aspx");
			admin.Publish("/about-" + site.Suffix + "/team-" + site.Suffix + ".aspx");
			Assert.Matches("<title>\\s*About " + site.Suffix + "\\s*</title>", new Browser().Get("/about-" + site.Suffix + ".aspx").Body);
			Assert.Equal(HttpStatusCode.OK, new Browser().Get("/about-" + site.Suffix + "/team-" + site.Suffix + ".aspx").Status);
			Assert.Contains("Status</dt><dd>Published", admin.Select(team).Body);
			// The expected date is formatted by the test process, so it must match the server's
			// short date for today.
			Assert.Contains("Modified</dt><dd>" + DateTime.Now.ToString("d"), admin.Page.Body);
		}

		[Fact]
		public void PropertiesRenameAPageAndGiveItADefaultUrlAndAMetaTagAndTheTreeMakesItTheHomePage()
		{
			PagesAdmin admin = new PagesAdmin(site);
			string id = admin.Create(PagesAdmin.Root, "old-name-" + site.Suffix, Template);
			admin.Publish("/old-name-" + site.Suffix + ".aspx");
			admin.Click("Properties");
			admin.Click("Add URL");
			// The new URL row's text is the start URL, and its default radio is chosen, so the
			// page's old address redirects there.
			admin.Click("meta", Properties + "urls$fld1Text", "start-" + site.Suffix + ".aspx", Properties + "urls$defaultUrl", "fld1Default");
			// Fields of the first header tag's attributes: ctl00 is the name attribute's value and
			// ctl01 the content attribute's value.
			string attributes = Properties + "headerTags$ctl01$ctl10$";
			admin.Click("Save changes", Properties + "name", "new-name-" + site.Suffix,
				attributes + "ctl00$attrValue", "description", attributes + "ctl01$attrValue", "Words " + site.Suffix);
			Assert.Contains(">/start-" + site.Suffix + ".aspx</a>", admin.Page.Body);

			Answer page = new Browser().Get("/start-" + site.Suffix + ".aspx");
			Assert.Equal(HttpStatusCode.OK, page.Status);
			Assert.Matches("<meta name=\"description\" content=\"Words " + site.Suffix + "\" ?/>", page.Body);
			// A request to the renamed page's own address is answered with a redirect to the
			// default URL.
			Assert.EndsWith("/start-" + site.Suffix + ".aspx", new Browser().Get("/new-name-" + site.Suffix + ".aspx").Location);

			admin.Select(id);
			admin.Click("Set as home page");
			Assert.Contains("cmsHomePageNode", admin.Page.Body);
			Assert.EndsWith("/start-" + site.Suffix + ".aspx", new Browser().Get("/default.aspx").Location);
			// the other tests find plain-{suffix} as the home page
			admin.Select(admin.Id("Menu plain-" + site.Suffix));
			admin.Click("Set as home page");
			Assert.EndsWith("/plain-" + site.Suffix + ".aspx", new Browser().Get("/default.aspx").Location);
		}

		[Fact]
		public void SiteTreeMovesPagesUpAndDownAndUnderAnotherParent()
		{
			PagesAdmin admin = new PagesAdmin(site);
			string first = admin.Create(PagesAdmin.Root, "first-" + site.Suffix, Template);
			string child = admin.Create(first, "child-" + site.Suffix, Template);
			string last = admin.Create(PagesAdmin.Root, "last-" + site.Suffix, Template);

			// No Select comes first, so this acts on the page that Create just saved, which is
			// therefore expected to be selected.
			admin.Click("Move up");
			Assert.Contains("last-" + site.Suffix + " first-" + site.Suffix, admin.Tree);
			admin.Select(last);
			admin.Click("Move down");
			Assert.Contains("first-" + site.Suffix + " last-" + site.Suffix, admin.Tree);

			admin.Drop(child, last);
			Assert.Contains("last-" + site.Suffix + " [ child-" + site.Suffix + " ]", admin.Tree);
			// Dropped on the root, the child becomes the last page at the top level.
			admin.Drop(child, PagesAdmin.Root);
			Assert.Contains("first-" + site.Suffix + " last-" + site.Suffix + " child-" + site.Suffix, admin.Tree);
		}

		[Fact]
		public void DeletedPageLeavesTheTreeAndTheSite()
		{
			// Builds the versioned page inside the hosted application and gets its id back as
			// text.
			string id = HostedSite.Call(MakeVersions, "gone-" + site.Suffix + "/" + site.Suffix);
			PagesAdmin admin = new PagesAdmin(site);
			Assert.Contains("First " + site.Suffix, new Browser().Get("/gone-" + site.Suffix + ".aspx").Body);
			admin.Select(id);
			admin.Click("Delete");
			Assert.DoesNotContain("gone-" + site.Suffix, admin.Tree);
			Assert.Equal(HttpStatusCode.NotFound, new Browser().Get("/gone-" + site.Suffix + ".aspx").Status);
		}

		[Fact]
		public void NewPageNeedsANameThatNoPageBesideItHas()
		{
			PagesAdmin admin = new PagesAdmin(site);
			admin.Create(PagesAdmin.Root, "twin-" + site.Suffix, Template);
			admin.Select(PagesAdmin.Root);
			admin.Click("Create a new page");
			// The second Create posts only a name that its sibling already has. It must be
			// refused, and the empty name after it must fail validation.
			admin.Click("Save changes", "ctl00$Content$pageEditor$newPage$name", "twin-" + site.Suffix);
			Assert.Contains("<p class=\"Error\">A page with this name already exists at this level.</p>", admin.Page.Body);
			admin.Click("Save changes", "ctl00$Content$pageEditor$newPage$name", "");
			Assert.Contains("title=\"The page must have a name.\" class=\"validator\" style=\"color:Red;\"", admin.Page.Body);
			// Exactly one node with that name may remain in the tree.
			Assert.Single(Regex.Matches(admin.Page.Body, "Text:&#39;twin-" + site.Suffix + "&#39;"));
		}

		/// <summary>
		/// In the hosted application: a page ("{name}/{suffix}") whose version 2 (published) shows "First {suffix}" and
		/// whose version 3 adds "Second {suffix}", published as version 4.
		/// </summary>
		public static string MakeVersions(string argument)
		{
			// The argument must contain a "/": the part before it is the page name and the part
			// after it is the suffix.
			string name = argument.Split('/')[0], suffix = argument.Split('/')[1];
			// The CMS calls below run with a current HttpContext and a signed-in principal named
			// editor. The context is cleared again before returning.
			HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(TextWriter.Null));
			HttpContext.Current.User = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity("editor"), new string[0]);
			CmsManager manager = new CmsManager();
			CmsPage page = MakePage(manager, manager.GetTemplate("Plain " + suffix), name, "First " + suffix, false, true);
			// The new page is committed before it is published.
			manager.Transaction.Commit();
			Publish(page.ID);
			// The check-out also returns the manager whose transaction the checked-in change is
			// committed through.
			StagedPage staged = CheckOut(page.ID, out manager);
			staged.AddControl("Content", new Literal { Text = "Second " + suffix });
			staged.CheckIn();
			manager.Transaction.Commit();
			Publish(page.ID);
			HttpContext.Current = null;
			return page.ID.ToString();
		}

		[Fact]
		public void HistoryPreviewsAVersionAndRollsBackToIt()
		{
			string id = HostedSite.Call(MakeVersions, "versions-" + site.Suffix + "/" + site.Suffix);
			PagesAdmin admin = new PagesAdmin(site);
			admin.Select(id);
			// Group 1 is the page's URL, as the history's preview link for version 2 passes it.
			Match preview = Regex.Match(admin.Page.Body, "javascript:pageHistory.PreviewVersion\\(&#39;([^&]*)&#39;,&#39;2&#39;\\)");
			Assert.True(preview.Success);
			// pagehistory.js opens the page's URL with cmspagemode=preview&pageversion=<version>
			string first = admin.Browser.Get("/" + preview.Groups[1].Value + "?cmspagemode=preview&pageversion=2").Body;
			Assert.Contains("First " + site.Suffix, first);
			Assert.DoesNotContain("Second " + site.Suffix, first);

			// Lazily takes the first RollbackButton postback after the cell holding 2, which is
			// the rollback in version 2's row.
			admin.PostBack(Regex.Match(admin.Page.Body, "<td>2</td>.*?__doPostBack\\(&#39;([^&]*RollbackButton)&#39;", RegexOptions.Singleline).Groups[1].Value);
			// Collects the version of every preview link on the screen and sorts the numbers as
			// text.
			Func<string> versions = () => string.Join(" ", Regex.Matches(admin.Page.Body, "PreviewVersion\\(&#39;[^&]*&#39;,&#39;(\\d+)&#39;\\)").Cast<Match>().Select(m => m.Groups[1].Value).OrderBy(v => v));
			// the history lists the versions that are left, and again when the page is selected in the tree
			Assert.Equal("1 2", versions());
			admin.Select(id);
			Assert.Equal("1 2", versions());
			// Selecting another page must show that page's history instead.
			admin.Select(admin.Id("Menu plain-" + site.Suffix));
			Assert.Contains("PreviewVersion(&#39;plain-" + site.Suffix + ".aspx&#39;", admin.Page.Body);
			// After the rollback, an admin preview no longer shows the second text, while the live
			// page still does.
			Assert.DoesNotContain("Second " + site.Suffix, admin.Browser.Get("/versions-" + site.Suffix + ".aspx?cmspagemode=preview").Body);
			Assert.Contains("Second " + site.Suffix, new Browser().Get("/versions-" + site.Suffix + ".aspx").Body);
		}

		[Fact]
		public void PagesGridFiltersByWorkflowStatusAndRunsTheApprovalOnCheckedPages()
		{
			// allowPageWorkflow is switched on in the site's web.config. The original text is
			// written back in finally, and WaitForPageApproval is called with the matching state
			// after each change.
			string config = Path.Combine(site.Folder, "web.config");
			string settings = File.ReadAllText(config);
			System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
			xml.LoadXml(settings);
			((System.Xml.XmlElement)xml.SelectSingleNode("/configuration/telerik/cms")).SetAttribute("allowPageWorkflow", "true");
			xml.Save(config);
			WaitForPageApproval(true);
			try
			{
				PagesAdmin admin = new PagesAdmin(site);
				admin.Create(PagesAdmin.Root, "flow-" + site.Suffix, Template);
				Answer editor = admin.Browser.Get("/flow-" + site.Suffix + ".aspx?cmspagemode=edit");
				// with workflow the editor's Done saves and starts the page's workflow instead of publishing
				admin.Page = admin.Browser.Get(admin.Browser.PostBack(editor, PagesAdmin.Target(editor.Body, "Save changes"), "").Location);
				admin.Select(PagesAdmin.Root);

				// Each step holds the filter link's text, the status named in the grid title, and
				// the action button to click.
				foreach (string[] step in new string[][] { new string[] { "Draft", "Draft", "Send for approval" },
					new string[] { "Waiting for approval", "WaitingForApproval", "Approve" }, new string[] { "Approved", "Approved", "Publish" } })
				{
					admin.Click(step[0]);
					Assert.Matches("gridTitle\">" + step[1] + " pages<", admin.Page.Body);
					// The action is posted with the page's row checkbox set to "on", which moves
					// the page into the next filter.
					admin.Click(step[2], Regex.Match(admin.GridRow("flow-" + site.Suffix), "name=\"([^\"]*rowCheck)\"").Groups[1].Value, "on");
				}
				admin.Click("Published");
				Assert.Contains("<td>Published</td><td>Published</td>", admin.GridRow("flow-" + site.Suffix));
				admin.Click("Draft");
				// Once published, the page no longer appears among the drafts.
				Assert.Null(admin.GridRow("flow-" + site.Suffix));
			}
			finally
			{
				File.WriteAllText(config, settings);
				WaitForPageApproval(false);
			}
		}
	}
}
