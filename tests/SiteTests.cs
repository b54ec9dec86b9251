using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Security.Principal;
using System.Web;
using System.Web.UI.WebControls;
using Norrinex.ORMapper.Base;
using Telerik.Cms;
using Telerik.Workflow;
using Xunit;

namespace Tests
{
	/// <summary>
	/// A copy of site/ served by ./start.sh (nginx and fastcgi-mono-server4) on the test database.
	/// Like a new site it starts disabled; the start-up wizard saves the connection and makes the
	/// first administrator. The pages of the tests are then made through CmsManager (HostedSite),
	/// before any page is shown, so that the site map the site builds holds them.
	/// </summary>
	public class ServedSite : IDisposable
	{
		public const int Port = 8790;
		/// <summary>
		/// The suffix makes every name of a run (pages, users, roles, templates) new, so runs on
		/// the same database never collide.
		/// </summary>
		public readonly string Folder, Suffix = DateTime.UtcNow.Ticks.ToString("x");
		public readonly string Administrator, Password = "secret1";
		public readonly Answer FirstAnswer;
		private readonly string root, run;

		public ServedSite()
		{
			Administrator = "admin" + Suffix;
			// The assembly runs somewhere below the folder of start.sh; go up until it is found.
			root = Path.GetDirectoryName(new Uri(typeof(ServedSite).Assembly.CodeBase).LocalPath);
			// Past the file-system root GetDirectoryName gives null and Path.Combine throws, so a
			// missing start.sh ends the fixture there.
			while (!File.Exists(Path.Combine(root, "start.sh")))
				root = Path.GetDirectoryName(root);
			string temp = Path.Combine(Path.GetTempPath(), "sitefinity-served");
			Folder = Path.Combine(temp, "site");
			run = Path.Combine(temp, "run");
			// A server left running by an earlier run is stopped before its folder is deleted;
			// "stop" must also exit 0 when nothing runs, or the assertion in StartSh fails the
			// fixture.
			StartSh("stop");
			if (Directory.Exists(Folder))
				Directory.Delete(Folder, true);
			// Copy leaves out every folder named bin, at any depth.
			Copy(Path.Combine(root, "site"), Folder);
			StartSh(Port.ToString());

			// Only a 502 from nginx is retried; a request that gets no answer at all throws, and
			// after 60 tries the 502 is kept and fails StartUpWizardMakesTheSiteUsable.
			Browser browser = new Browser();
			// the fastcgi server listens a moment after start.sh has started it
			for (int i = 0; i < 60 && (FirstAnswer == null || FirstAnswer.Status == HttpStatusCode.BadGateway); i++)
			{
				Thread.Sleep(1000);
				FirstAnswer = browser.Get("/");
			}
			Answer wizard = browser.Get("/cmsstartup.aspx");
			wizard = browser.Submit(wizard, "Save the connection", "connection", PostgreSqlDatabase.ConnectionString);
			// the application restarts on the changed web.config: a request that comes while it unloads is lost
			Thread.Sleep(5000);
			wizard = browser.Get("/cmsstartup.aspx");
			browser.Submit(wizard, "Create the administrator and start the site",
				"userName", Administrator, "password", Password, "email", Administrator + "@example.com");
			// Starting the site writes disabled="false" into web.config, so the application
			// restarts once more.
			Thread.Sleep(5000);
			// MakePages runs inside the hosted application, so the pages exist before the site
			// builds its site map.
			HostedSite.Call(SiteTests.MakePages, Suffix);
		}

		/// <summary>
		/// The copied folder stays until the next run deletes it.
		/// </summary>
		public void Dispose()
		{
			StartSh("stop");
		}

		private void StartSh(string argument)
		{
			// Runs from the folder of start.sh, which gets the site and run folders through SITE
			// and RUN.
			ProcessStartInfo info = new ProcessStartInfo("sh", "start.sh " + argument);
			info.WorkingDirectory = root;
			// EnvironmentVariables are honoured only without the shell.
			info.UseShellExecute = false;
			info.EnvironmentVariables["SITE"] = Folder;
			info.EnvironmentVariables["RUN"] = run;
			using (Process process = Process.Start(info))
			{
				// Each call waits for start.sh to end, so the port is not served before it
				// returns.
				process.WaitForExit();
				Assert.Equal(0, process.ExitCode);
			}
		}

		/// <summary>
		/// Copies the tree, overwriting any file already there; folders named bin are skipped at
		/// every level.
		/// </summary>
		private static void Copy(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (string file in Directory.GetFiles(from))
				File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
			foreach (string folder in Directory.GetDirectories(from))
				if (Path.GetFileName(folder) != "bin")
					Copy(folder, Path.Combine(to, Path.GetFileName(folder)));
		}
	}

	/// <summary>
	/// An answer of the site: status, Location and body.
	/// </summary>
	public class Answer
	{
		public HttpStatusCode Status;
		/// <summary>
		/// The requested URL; redirects are not followed, so it is never a redirect target. Forms
		/// resolve their relative action against it.
		/// </summary>
		public Uri Url;
		/// <summary>
		/// Location is null when the answer has no such header.
		/// </summary>
		public string Location, Body;
	}

	/// <summary>
	/// A browser without automatic redirects, that keeps its cookies and posts forms back.
	/// </summary>
	public class Browser
	{
		/// <summary>
		/// One container for all requests, so a log-in holds for the later requests of the same
		/// browser.
		/// </summary>
		private readonly CookieContainer cookies = new CookieContainer();
		/// <summary>The X-Forwarded-For header sent with each request, if any (the visitor's address behind a proxy).</summary>
		public string ForwardedFor;
		/// <summary>How long a request waits for its answer, and for each read of its body, in milliseconds.</summary>
		public int Timeout = 300000;

		public Answer Get(string path)
		{
			return Send(path, null);
		}

		/// <summary>
		/// Posts the form of an answer back to its action with the hidden fields, the given fields (name, value, ...) and the button.
		/// </summary>
		public Answer Submit(Answer page, string button, params string[] fields)
		{
			StringBuilder data = new StringBuilder();
			// Every input of the body counts, in or out of the form: hidden fields, plus the
			// submit input whose value equals the button text. A null button sends no button at
			// all.
			foreach (Match input in Regex.Matches(page.Body, "<input[^>]*>"))
			{
				string type = Attribute(input.Value, "type"), name = Attribute(input.Value, "name");
				if (name != null && (type == "hidden" || (type == "submit" && Attribute(input.Value, "value") == button)))
					Append(data, name, WebUtility.HtmlDecode(Attribute(input.Value, "value") ?? ""));
			}
			// Fields come in name/value pairs; an odd count throws.
			for (int i = 0; i < fields.Length; i += 2)
				Append(data, fields[i], fields[i + 1]);
			// The first form tag's action, HTML-decoded because &amp; may stand in its query.
			string action = WebUtility.HtmlDecode(Attribute(Regex.Match(page.Body, "<form[^>]*>").Value, "action"));
			return Send(new Uri(page.Url, action).PathAndQuery, data.ToString());
		}

		/// <summary>
		/// Posts the form back as its script's __doPostBack does: every field as the browser sends it (text and hidden
		/// inputs, checked boxes, selected options, text areas), __EVENTTARGET and __EVENTARGUMENT, then the given
		/// fields (name, value, ...; a null value leaves the field out).
		/// </summary>
		public Answer PostBack(Answer page, string target, string argument, params string[] fields)
		{
			StringBuilder data = new StringBuilder();
			foreach (KeyValuePair<string, string> field in Form(page, "__EVENTTARGET", target, "__EVENTARGUMENT", argument, fields))
				Append(data, field.Key, field.Value);
			// The event target and argument are set before the given fields, so the given fields
			// can still override them.
			return Send(Action(page), data.ToString(), "application/x-www-form-urlencoded");
		}

		/// <summary>
		/// Posts the form as a multipart form with a file: the fields as PostBack sends them, the submit button
		/// (name, value; a link button: "__EVENTTARGET" and its name) and the file (input name, file name, content).
		/// </summary>
		public Answer Upload(Answer page, string[] button, string[] file, params string[] fields)
		{
			// A new GUID per upload keeps the boundary out of the field values and file content.
			string boundary = "----" + Guid.NewGuid().ToString("N");
			StringBuilder data = new StringBuilder();
			Dictionary<string, string> form = Form(page, button[0], button[1], "__EVENTARGUMENT", "", fields);
			foreach (KeyValuePair<string, string> field in form)
				data.Append("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + field.Key + "\"\r\n\r\n" + field.Value + "\r\n");
			// The content is sent as UTF-8 text; an empty file name and content still send the
			// part.
			data.Append("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + file[0] + "\"; filename=\"" + file[1]
				+ "\"\r\nContent-Type: application/octet-stream\r\n\r\n" + file[2] + "\r\n--" + boundary + "--\r\n");
			return Send(Action(page), data.ToString(), "multipart/form-data; boundary=" + boundary);
		}

		private static Dictionary<string, string> Form(Answer page, string name1, string value1, string name2, string value2, string[] fields)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			// Greedy and single-line: from the first form tag to the last closing tag.
			string body = Regex.Match(page.Body, "<form.*</form>", RegexOptions.Singleline).Value;
			foreach (Match input in Regex.Matches(body, "<input[^>]*>"))
			{
				// An input without a type is a text field, as a browser treats it.
				string type = Attribute(input.Value, "type") ?? "text", name = Attribute(input.Value, "name");
				// Checked is recognised only as a " checked=" attribute.
				bool on = input.Value.Contains(" checked=");
				// a browser sends no disabled field
				if (name != null && !input.Value.Contains(" disabled=") && (type == "text" || type == "hidden" || type == "password" || ((type == "checkbox" || type == "radio") && on)))
					form[name] = WebUtility.HtmlDecode(Attribute(input.Value, "value") ?? (type == "checkbox" ? "on" : ""));
			}
			// A select needs a name attribute in its own tag; a select with no option with a value
			// is left out.
			foreach (Match select in Regex.Matches(body, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
			{
				// The selected option must write selected before value, as the pages render it;
				// otherwise the first option counts, as in a browser.
				Match option = Regex.Match(select.Groups[2].Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
				if (!option.Success)
					option = Regex.Match(select.Groups[2].Value, "<option[^>]* value=\"([^\"]*)\"");
				if (option.Success)
					form[WebUtility.HtmlDecode(select.Groups[1].Value)] = WebUtility.HtmlDecode(option.Groups[1].Value);
			}
			foreach (Match area in Regex.Matches(body, "<textarea[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
				form[WebUtility.HtmlDecode(area.Groups[1].Value)] = WebUtility.HtmlDecode(area.Groups[2].Value.TrimStart('\r', '\n'));
			form[name1] = value1;
			form[name2] = value2;
			// The given fields come last: they override the page's values, and a null value
			// removes the field.
			for (int i = 0; i < fields.Length; i += 2)
			{
				if (fields[i + 1] == null)
					form.Remove(fields[i]);
				else
					form[fields[i]] = fields[i + 1];
			}
			return form;
		}

		private static string Action(Answer page)
		{
			string action = WebUtility.HtmlDecode(Attribute(Regex.Match(page.Body, "<form[^>]*>").Value, "action"));
			return new Uri(page.Url, action).PathAndQuery;
		}

		public Answer LogIn(string user, string password)
		{
			Answer login = Get("/Login.aspx");
			return Submit(login, "Log In", "login$UserName", user, "login$Password", password);
		}

		private Answer Send(string path, string form)
		{
			return Send(path, form, "application/x-www-form-urlencoded");
		}

		private Answer Send(string path, string form, string contentType)
		{
			// Every request goes to the local server; the path must start with "/".
			Uri url = new Uri("http://127.0.0.1:" + ServedSite.Port + path);
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
			// Off so that tests see the 301 or 302 and its Location.
			request.AllowAutoRedirect = false;
			request.CookieContainer = cookies;
			request.Timeout = Timeout;
			// Mono bounds a body that stops coming only by this
			request.ReadWriteTimeout = Timeout;
			if (ForwardedFor != null)
				request.Headers["X-Forwarded-For"] = ForwardedFor;
			if (form != null)
			{
				request.Method = "POST";
				request.ContentType = contentType;
				byte[] bytes = Encoding.UTF8.GetBytes(form);
				using (Stream stream = request.GetRequestStream())
					stream.Write(bytes, 0, bytes.Length);
			}
			HttpWebResponse response;
			try
			{
				response = (HttpWebResponse)request.GetResponse();
			}
			catch (WebException e) when (e.Response != null)
			{
				response = (HttpWebResponse)e.Response;
			}
			using (response)
			using (StreamReader reader = new StreamReader(response.GetResponseStream()))
				return new Answer { Url = url, Status = response.StatusCode, Location = response.Headers["Location"], Body = reader.ReadToEnd() };
		}

		private static void Append(StringBuilder data, string name, string value)
		{
			// Pairs are joined by '&'; the first gets none.
			if (data.Length > 0)
				data.Append('&');
			// UrlEncode writes a space as "+", which form-urlencoded bodies accept.
			data.Append(WebUtility.UrlEncode(name)).Append('=').Append(WebUtility.UrlEncode(value));
		}

		private static string Attribute(string tag, string name)
		{
			// Only double-quoted attributes after white space; the first match wins and the value
			// stays HTML-encoded. The name goes into the pattern unescaped.
			Match match = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
			return match.Success ? match.Groups[1].Value : null;
		}
	}

	/// <summary>
	/// The site's jobs, through the site as ./start.sh serves it.
	/// </summary>
	[Collection("PostgreSQL")]
	public partial class SiteTests : IClassFixture<ServedSite>
	{
		private readonly ServedSite site;

		public SiteTests(ServedSite site)
		{
			this.site = site;
		}

		/// <summary>
		/// In the hosted application: a template on the plain master page and the pages of the tests, each with a
		/// Literal in the template's placeholder: plain-{suffix} (the home page, also at old-{suffix}.aspx, with a
		/// staged version not yet published), private-{suffix} (denies anonymous users) and hidden-{suffix} (not navigable).
		/// </summary>
		public static string MakePages(string suffix)
		{
			// the editor's request: staging notes the user
			HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(TextWriter.Null));
			// Staging records this user as the editor.
			HttpContext.Current.User = new GenericPrincipal(new GenericIdentity("editor"), new string[0]);
			CmsManager manager = new CmsManager();
			PageTemplate template = manager.CreateTemplate();
			template.Name = "Plain " + suffix;
			template.MasterPage = "Default.master";
			CmsPage plain = MakePage(manager, template, "plain-" + suffix, "Published " + suffix, false, true);
			plain.AddUrl("old-" + suffix + ".aspx");
			CmsPage denying = MakePage(manager, template, "private-" + suffix, "Private " + suffix, true, true);
			CmsPage hidden = MakePage(manager, template, "hidden-" + suffix, "Hidden " + suffix, false, false);
			// Committed before Publish, which loads each page by ID through its own CmsManager.
			manager.Transaction.Commit();
			foreach (CmsPage page in new CmsPage[] { plain, denying, hidden })
				Publish(page.ID);
			// Checked out again but never checked in or published: visitors keep "Published", and
			// only preview shows "Staged".
			StagedPage staged = CheckOut(plain.ID, out manager);
			staged.AddControl("Content", new Literal { Text = "Staged " + suffix });
			manager.Transaction.Commit();

			// The home page is set last, once the page is published; "/" and default.aspx redirect
			// to it.
			manager.Provider.SetVariable(Telerik.Cms.Variables.HomePageID.ToString(), plain.ID.ToString());
			// Later calls in the hosted application must not see this request.
			HttpContext.Current = null;
			// Null because HostedSite.Call takes a method that returns a string.
			return null;
		}

		private static CmsPage MakePage(CmsManager manager, PageTemplate template, string name, string text, bool denyAnonymous, bool navigable)
		{
			// Nothing is committed here; the caller commits the transaction.
			CmsPage page = manager.Provider.CreatePage(manager.Transaction);
			page.Name = name;
			page.MenuName = "Menu " + name;
			page.Template = template;
			page.Navigable = navigable;
			page.DenyAnonymous = denyAnonymous;
			// The first version is checked out with its Literal in the "Content" placeholder.
			page.Staged.CheckOut().AddControl("Content", new Literal { Text = text });
			return page;
		}

		/// <summary>
		/// The editor's "Done" (ToolBar): checks the staged version in and publishes it.
		/// </summary>
		private static void Publish(Guid id)
		{
			CmsManager manager;
			StagedPage staged = CheckOut(id, out manager);
			// The version is checked in before it is published.
			staged.CheckIn();
			staged.Publish();
			manager.Transaction.Commit();
		}

		private static StagedPage CheckOut(Guid id, out CmsManager manager)
		{
			manager = new CmsManager();
			StagedPage staged = manager.GetPage(id).Staged;
			// Joined before CheckOut, so the caller's commit through the returned manager saves
			// the checked-out version.
			manager.Transaction.Join(staged);
			return staged.CheckOut();
		}

		/// <summary>
		/// In the hosted application: a new page goes through PageWorkflow as the editor's "Done" (ToolBar) and the
		/// pages grid (ManagePagesGrid) run it: sent for approval, approved, published by CmsWorkflowService.
		/// </summary>
		public static string ApprovePage(string suffix)
		{
			HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(TextWriter.Null));
			HttpContext.Current.User = new GenericPrincipal(new GenericIdentity("editor"), new string[0]);
			// Initialized before the workflow is created.
			CmsWorkflowService.Initialize();
			CmsManager manager = new CmsManager();
			CmsPage page = MakePage(manager, manager.GetTemplate("Plain " + suffix), "approval-" + suffix, "Approved " + suffix, false, true);
			manager.Transaction.Commit();

			StagedPage staged = CheckOut(page.ID, out manager);
			// The page is checked in before its workflow starts, as the editor's "Done" leaves it.
			staged.CheckIn();
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("ItemId", page.ID);
			WorkflowRuntime.Instance.CreateWorkflow(typeof(PageWorkflow), parameters, page.ID).Start();
			manager.Transaction.Commit();

			PageWorkflow workflow = null;
			foreach (string command in new string[] { "SendForApproval", "Approve", "Publish" })
			{
				// The workflow is fetched again for each command; a command with no waiting event
				// gives null and throws.
				workflow = (PageWorkflow)WorkflowRuntime.Instance.GetWorkflow(page.ID).Activity;
				FindEvent(workflow, command).Execute(WorkflowRuntime.Instance);
			}
			HttpContext.Current = null;
			// The status after "Publish", which the test expects to be "Published".
			return workflow.ApprovalStatus.ToString();
		}

		/// <summary>
		/// Depth first: the first event that waits for the command, or null.
		/// </summary>
		private static EventActivity FindEvent(Activity activity, string command)
		{
			if (activity is EventActivity && ((EventActivity)activity).CommandName == command && ((EventActivity)activity).IsWaiting)
				return (EventActivity)activity;
			foreach (Activity child in activity.Activities)
			{
				EventActivity found = FindEvent(child, command);
				if (found != null)
					return found;
			}
			return null;
		}

		[Fact]
		public void StartUpWizardMakesTheSiteUsable()
		{
			// A new site is disabled, so the first request is sent to the wizard.
			Assert.Equal(HttpStatusCode.Found, site.FirstAnswer.Status);
			Assert.EndsWith("/cmsstartup.aspx", site.FirstAnswer.Location);
			Assert.Contains("disabled=\"false\"", File.ReadAllText(Path.Combine(site.Folder, "web.config")));
			Assert.Equal(HttpStatusCode.Found, new Browser().LogIn(site.Administrator, site.Password).Status);
		}

		[Fact]
		public void FirstRequestCreatesTheSchemaAndTheRootPage()
		{
			// count(*) is a bigint in PostgreSQL, hence a long.
			Assert.Equal(1L, PostgreSqlDatabase.Scalar("SELECT count(*) FROM sf_cmsrootpage WHERE application = '/'"));
		}

		[Fact]
		public void PageIsServedAtItsFriendlyUrlWithItsControl()
		{
			Answer page = new Browser().Get("/plain-" + site.Suffix + ".aspx");
			Assert.Equal(HttpStatusCode.OK, page.Status);
			Assert.Contains("Published " + site.Suffix, page.Body);
			// Anonymous visitors see only the published version.
			Assert.DoesNotContain("Staged " + site.Suffix, page.Body);
		}

		[Fact]
		public void DefaultGoesToTheHomePage()
		{
			Assert.EndsWith("/plain-" + site.Suffix + ".aspx", new Browser().Get("/default.aspx").Location);
			Assert.EndsWith("/plain-" + site.Suffix + ".aspx", new Browser().Get("/").Location);
		}

		[Fact]
		public void OtherUrlOfAPageRedirectsPermanentlyToItsDefaultUrl()
		{
			Answer answer = new Browser().Get("/old-" + site.Suffix + ".aspx");
			Assert.Equal(HttpStatusCode.MovedPermanently, answer.Status);
			Assert.EndsWith("/plain-" + site.Suffix + ".aspx", answer.Location);
		}

		[Fact]
		public void PageThatDeniesAnonymousUsersAsksForTheLoginFirst()
		{
			Browser browser = new Browser();
			Answer answer = browser.Get("/private-" + site.Suffix + ".aspx");
			Assert.Equal(HttpStatusCode.Found, answer.Status);
			Assert.Contains("/Login.aspx?ReturnUrl=", answer.Location);
			browser.LogIn(site.Administrator, site.Password);
			Assert.Contains("Private " + site.Suffix, browser.Get("/private-" + site.Suffix + ".aspx").Body);
		}

		[Fact]
		public void SiteMapHoldsTheNavigablePages()
		{
			Assert.Contains("Menu plain-" + site.Suffix, new Browser().Get("/plain-" + site.Suffix + ".aspx").Body);
			Answer hidden = new Browser().Get("/hidden-" + site.Suffix + ".aspx");
			Assert.Contains("Hidden " + site.Suffix, hidden.Body);
			Assert.DoesNotContain("Menu hidden-" + site.Suffix, hidden.Body);
		}

		[Fact]
		public void UrlRewriteRuleServesTheRewrittenUrl()
		{
			Assert.Contains("Published " + site.Suffix, new Browser().Get("/news/plain-" + site.Suffix + ".aspx").Body);
		}

		[Fact]
		public void PostbackOnACmsPageKeepsItsFriendlyUrl()
		{
			Browser browser = new Browser();
			Answer page = browser.Get("/plain-" + site.Suffix + ".aspx");
			// No button: only the hidden fields are posted back.
			Answer postback = browser.Submit(page, null);
			Assert.Equal(HttpStatusCode.OK, postback.Status);
			// The form's action brings the postback to the friendly URL, not to the page behind
			// it.
			Assert.Equal("/plain-" + site.Suffix + ".aspx", postback.Url.AbsolutePath);
			Assert.Contains("Published " + site.Suffix, postback.Body);
		}

		[Fact]
		public void PreviewShowsTheStagedVersionToALoggedInUser()
		{
			Browser browser = new Browser();
			browser.LogIn(site.Administrator, site.Password);
			// Preview shows the version staged by MakePages to a logged-in user.
			Assert.Contains("Staged " + site.Suffix, browser.Get("/plain-" + site.Suffix + ".aspx?cmspagemode=preview").Body);
		}

		[Fact]
		public void PageApprovedThroughItsWorkflowIsPublishedAndServed()
		{
			Assert.Equal("Published", HostedSite.Call(ApprovePage, site.Suffix));
			Assert.Contains("Approved " + site.Suffix, new Browser().Get("/approval-" + site.Suffix + ".aspx").Body);
		}
	}
}
