/*
 * Drives the templates admin over HTTP with the shared site, as a logged-in browser would.
 * Templates opens the list and checks that its menu entry is selected; TemplateRow picks the table
 * row of a template by its link text. The tests take buttons, postback targets and edit links out
 * of the returned HTML with regular expressions and follow them with admin.Browser. Everything
 * they make is named with site.Suffix, so names stay apart between runs on the same site.
 */
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The templates admin (~/Admin/Templates.aspx) as a browser drives it.
	/// </summary>
	public partial class SiteTests
	{
		private PagesAdmin Templates()
		{
			PagesAdmin admin = new PagesAdmin(site);
			admin.Page = admin.Browser.Get("/Admin/Templates.aspx");
			// The selected menu entry shows that the templates list itself was returned.
			Assert.Contains("<li id='mnu_pages_templates' class='sel'>", admin.Page.Body);
			return admin;
		}

		private static string TemplateRow(Answer page, string name)
		{
			// Rows are matched lazily across lines, one tr at a time; the name must be the whole
			// link text, so "Plain" does not match a ">Plain 2</a>" link.
			foreach (Match row in Regex.Matches(page.Body, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline))
				if (row.Value.Contains(">" + name + "</a>"))
					return row.Value;
			// Null when no row has the link, which the delete tests rely on.
			return null;
		}

		[Fact]
		public void TemplatesListShowsTheirPagesAndEditsATemplate()
		{
			PagesAdmin admin = Templates();
			string row = TemplateRow(admin.Page, Template);
			Assert.Contains("<td>Default.master</td>", row);
			// The row also lists the pages using the template, here the page named Menu plain with
			// the suffix.
			Assert.Contains("Menu plain-" + site.Suffix, row);
			admin.Click(Template);
			Assert.Contains("value=\"" + Template + "\"", admin.Page.Body);
			// The edit link is the template's URL: its name with the space as %20 and .template,
			// opened with cmspagemode=edit.
			string edit = Regex.Match(admin.Page.Body, "href=\"([^\"]*\\.template\\?cmspagemode=edit)\"").Groups[1].Value;
			Assert.Equal("/Plain%20" + site.Suffix + ".template?cmspagemode=edit", edit);
			Answer editor = admin.Browser.Get(edit);
			Assert.Equal(HttpStatusCode.OK, editor.Status);
			Assert.Contains("Toolbox", editor.Body);
		}

		[Fact]
		public void UploadedMasterPageBecomesTheTemplateAPageIsServedWith()
		{
			PagesAdmin admin = Templates();
			Answer form = admin.Click("Upload a master page");
			// The upload is posted as the upload button's postback, its target in __EVENTTARGET.
			string[] upload = new string[] { "__EVENTTARGET", PagesAdmin.Target(form.Body, "Upload master page") };
			// File field name, file name and content; the content is a minimal master page whose
			// heading carries the suffix, so the served page shows it came from this master.
			string[] master = new string[] { "ctl00$Content$upload$masterPageUploader$file0", "Uploaded" + site.Suffix + ".master",
				"<%@ Master Language=\"C#\" %><html><head runat=\"server\"><title></title></head><body><form id=\"form1\" runat=\"server\">"
				+ "<h1>Uploaded master " + site.Suffix + "</h1><asp:ContentPlaceHolder ID=\"Content\" runat=\"server\" /></form></body></html>" };
			const string name = "ctl00$Content$upload$templateName";

			// The same form with an empty file name and content is refused with a message.
			Assert.Contains("No master page was selected.", admin.Browser.Upload(form, upload, new string[] { master[0], "", "" }, name, "Refused " + site.Suffix).Body);
			Answer uploaded = admin.Browser.Upload(form, upload, master, name, "Uploaded " + site.Suffix);
			// Found means the upload ended in a redirect, the sign of success here.
			Assert.Equal(HttpStatusCode.Found, uploaded.Status);
			Assert.NotNull(TemplateRow(admin.Browser.Get("/Admin/Templates.aspx"), "Uploaded " + site.Suffix));

			admin.Page = admin.Browser.Get("/Admin/Pages.aspx");
			// The page is made with the site's usual template first and switched to the uploaded
			// one in the editor.
			admin.Create(PagesAdmin.Root, "uploaded-" + site.Suffix, Template);
			// the editor's template list: toolbox.SetTheme() opens the editor again with cmstheme and cmstemplate
			PageEditorSession editor = new PageEditorSession(admin.Browser, "/uploaded-" + site.Suffix + ".aspx");
			// The editor's template list holds the uploaded template; its option value is the ID
			// sent as cmstemplate.
			string id = Regex.Match(editor.Page.Body, "<option value=\"([^\"]*)\">Uploaded " + site.Suffix + "<").Groups[1].Value;
			Answer switched = admin.Browser.Get("/uploaded-" + site.Suffix + ".aspx?cmspagemode=edit&cmstheme=&cmstemplate=" + id);
			// Switching redirects back to the plain edit URL of the page.
			Assert.EndsWith("/uploaded-" + site.Suffix + ".aspx?cmspagemode=edit", switched.Location);
			editor = new PageEditorSession(admin.Browser, "/uploaded-" + site.Suffix + ".aspx");
			Assert.Contains("<h1>Uploaded master " + site.Suffix + "</h1>", editor.Page.Body);
			editor.Finish("Publish");
			// A new Browser, never logged in, gets the published page and sees the uploaded
			// master's heading.
			Assert.Contains("<h1>Uploaded master " + site.Suffix + "</h1>", new Browser().Get("/uploaded-" + site.Suffix + ".aspx").Body);
		}

		[Fact]
		public void TemplateSelectedInTheListIsRenamedThroughItsProperties()
		{
			// The template is prepared in the hosted site, so this test needs no upload.
			HostedSite.Call(MakeTemplate, "Rename " + site.Suffix + "/Default.master");
			PagesAdmin admin = Templates();
			admin.Click("Rename " + site.Suffix);
			// Posts back the Save button with only the properties' name field changed.
			Answer saved = admin.Browser.PostBack(admin.Page, PagesAdmin.Target(admin.Page.Body, "Save changes"), "", "ctl00$Content$properties$name", "Renamed " + site.Suffix);
			Assert.Equal(HttpStatusCode.Found, saved.Status);
			Assert.NotNull(TemplateRow(admin.Browser.Get("/Admin/Templates.aspx"), "Renamed " + site.Suffix));
		}

		[Fact]
		public void FileThatIsNoMasterPageMakesABrokenTemplateThatIsDeleted()
		{
			PagesAdmin admin = Templates();
			Answer form = admin.Click("Upload a master page");
			// the template is made, then the upload fails where the file is read as a master page
			admin.Browser.Upload(form, new string[] { "__EVENTTARGET", PagesAdmin.Target(form.Body, "Upload master page") },
				new string[] { "ctl00$Content$upload$masterPageUploader$file0", "notes" + site.Suffix + ".txt", "notes" },
				"ctl00$Content$upload$templateName", "Notes " + site.Suffix);
			// The list still loads although one of its templates has no usable master page.
			admin.Page = admin.Browser.Get("/Admin/Templates.aspx");
			Assert.Equal(HttpStatusCode.OK, admin.Page.Status);
			string row = TemplateRow(admin.Page, "Notes " + site.Suffix);
			// The broken template's row carries the gridBroken class.
			Assert.Contains("gridBroken", row);
			// The Delete link's postback target, with its quotes written as &#39;, taken from that
			// row alone.
			Answer deleted = admin.Browser.PostBack(admin.Page, Regex.Match(row, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;&#39;\\)\"[^>]*>Delete<").Groups[1].Value, "");
			Assert.Equal(HttpStatusCode.Found, deleted.Status);
			Assert.Null(TemplateRow(admin.Browser.Get("/Admin/Templates.aspx"), "Notes " + site.Suffix));
		}

		[Fact]
		public void LibraryMasterPageBecomesATemplateThatIsDeletedWhileNoPageUsesIt()
		{
			// a master page put into the library (the files admin would upload it there)
			string library = Path.Combine(site.Folder, "App_Master", "Library");
			// Copies a library master under a suffixed name; overwrite is on, so a copy from an
			// earlier run does not fail the test.
			File.Copy(Path.Combine(library, "TwoColumns.master"), Path.Combine(library, "Library" + site.Suffix + ".master"), true);
			PagesAdmin admin = Templates();
			admin.Click("Choose from the template library");
			Assert.Contains("/Admin/PreviewMaster.aspx?masterPageFile=Library" + site.Suffix + ".master", admin.Page.Body);
			// The preview renders the copied master, whose layout has the side column.
			Assert.Contains("<div class=\"side\">", admin.Browser.Get("/Admin/PreviewMaster.aspx?masterPageFile=Library" + site.Suffix + ".master").Body);
			// Lazily takes the first postback after the file name, the select link of that library
			// entry.
			string select = Regex.Match(admin.Page.Body, ">Library" + site.Suffix + ".master<.*?__doPostBack\\(&#39;([^&]*)&#39;", RegexOptions.Singleline).Groups[1].Value;
			admin.PostBack(select);
			Assert.Contains("value=\"Library" + site.Suffix + "\"", admin.Page.Body);

			admin.Page = admin.Browser.Get("/Admin/Templates.aspx");
			string row = TemplateRow(admin.Page, "Library" + site.Suffix);
			// The confirm text says no page uses the template, so its deletion goes through.
			Assert.Contains("return confirm(&#39;0 page(s) use this template.", row);
			Answer deleted = admin.Browser.PostBack(admin.Page, Regex.Match(row, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;&#39;\\)\"[^>]*>Delete<").Groups[1].Value, "");
			Assert.Equal(HttpStatusCode.Found, deleted.Status);
			Assert.Null(TemplateRow(admin.Browser.Get("/Admin/Templates.aspx"), "Library" + site.Suffix));
		}
	}
}
