/*
 * Drives the generic content admin through HTTP as a signed-in browser would and checks the HTML
 * it answers. The tests create, search, edit, version, lock, share and permission content items on
 * ~/Admin/Modules.aspx and on pages built with PagesAdmin. The helpers Search, CreateContent,
 * RowCommand, Versions and EditContent find form fields and postback arguments in the answered
 * markup, so each test depends on those control names and markup shapes. Titles carry site.Suffix
 * so that a search finds only the items of the current run. GenericContentProviderTests calls
 * ContentManager directly inside the hosted application instead.
 */
using System.Net;
using System.Text.RegularExpressions;
using Telerik.Cms.Engine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The generic content module (004) in ~/Admin/Modules.aspx as a browser drives it.
	/// </summary>
	public partial class SiteTests
	{
		/// <summary>
		/// Name prefix of the form fields of the module's control panel; field names below are
		/// built by appending the child control's id to it.
		/// </summary>
		private const string ContentPanel = "ctl00$Content$controlPanel$ctl00$";

		[Fact]
		public void GenericContentItemIsCreatedWithItsMetaFieldsAndListed()
		{
			// Passing the stack trace text as the assertion message is a pattern repeated below:
			// when the status is not OK, the failure shows up to 3000 characters of the error page
			// after "Exception stack trace"; Singleline lets the dot cross line breaks.
			Browser browser = new Browser();
			browser.LogIn(site.Administrator, site.Password);
			Answer modules = browser.Get("/Admin/Modules.aspx");
			Assert.Contains(">Generic Content</a>", modules.Body);
			Answer insert = browser.Submit(modules, "Create new item");
			Assert.Contains("Title*:", insert.Body);
			// The insert screen posts the content as ctl00 and the meta fields under ctl01$ctl00$,
			// names that differ from those of the edit screen used later (editor and
			// metaFields$ctl00$).
			Answer list = browser.Submit(insert, "Save", ContentPanel + "ctl00", "<p>Shared text " + site.Suffix + "</p>",
				ContentPanel + "ctl01$ctl00$Title", "Item " + site.Suffix, ContentPanel + "ctl01$ctl00$Author", "Ann");
			Assert.True(list.Status == HttpStatusCode.OK, Regex.Match(list.Body, "Exception stack trace.{0,3000}", RegexOptions.Singleline).Value);
			// The list row must show title, author and a Published status cell in that order, so
			// the saved item appears in the list as published.
			Assert.Matches("<td>Item " + site.Suffix + "</td><td>Ann</td><td><span[^>]*>Published:</span></td>", Search(browser, list, "Title", "Item " + site.Suffix).Body);
			Assert.Contains("value=\"Create new item\"", browser.Get("/Admin/Modules.aspx?module=_GenericContent").Body);
		}

		/// <summary>
		/// Prefix of the list screen's controls, which sit one naming container below ContentPanel.
		/// </summary>
		private const string ContentList = ContentPanel + "ctl00$";

		/// <summary>
		/// The list searched on a meta field: the grid shows 20 items a page, and the test database keeps the
		/// items of earlier runs.
		/// </summary>
		private static Answer Search(Browser browser, Answer list, string field, string words)
		{
			// The list form is posted with its Search button, the meta field to search on and the
			// search words; the answer is the list filtered to matching items.
			Answer found = browser.Submit(list, "Search", ContentList + "searchField", field, ContentList + "searchWords", words);
			Assert.True(found.Status == HttpStatusCode.OK, Regex.Match(found.Body, "Exception stack trace.{0,3000}", RegexOptions.Singleline).Value);
			return found;
		}

		/// <summary>
		/// Creates an item through the insert screen of the content admin and returns the list searched for its title.
		/// </summary>
		private Answer CreateContent(Browser browser, string title, string author)
		{
			Answer insert = browser.Submit(browser.Get("/Admin/Modules.aspx"), "Create new item");
			Answer list = browser.Submit(insert, "Save", ContentPanel + "ctl00", "<p>" + title + "</p>",
				ContentPanel + "ctl01$ctl00$Title", title, ContentPanel + "ctl01$ctl00$Author", author);
			Assert.True(list.Status == HttpStatusCode.OK, Regex.Match(list.Body, "Exception stack trace.{0,3000}", RegexOptions.Singleline).Value);
			// The title is unique to the run, so the returned list normally holds this one item,
			// and RowCommand finds its row on the first page.
			return Search(browser, list, "Title", title);
		}

		/// <summary>
		/// The grid's postback argument (Select$n, Delete$n) of the row that shows the title.
		/// </summary>
		private static string RowCommand(Answer list, string command, string title)
		{
			// Only rows with both an Edit and a Delete link and then a plain-text cell count; a
			// match's position among them is the row index the grid's postback argument expects.
			MatchCollection rows = Regex.Matches(list.Body, "<td><a[^>]*>Edit</a></td><td><a[^>]*>Delete</a></td><td>([^<]*)</td>");
			for (int i = 0; i < rows.Count; i++)
				if (rows[i].Groups[1].Value == title)
					return command + "$" + i;
			// Assert.Fail throws, so the null return is never reached.
			Assert.Fail("no row " + title);
			return null;
		}

		[Fact]
		public void GenericContentIsFoundBySearchOnAMetaField()
		{
			Browser browser = new Browser();
			browser.LogIn(site.Administrator, site.Password);
			CreateContent(browser, "Found " + site.Suffix, "Finder" + site.Suffix);
			Answer list = CreateContent(browser, "Other " + site.Suffix, "Someone" + site.Suffix);
			// in another case: the search compares without case
			Answer found = Search(browser, list, "Author", ("Finder" + site.Suffix).ToUpperInvariant());
			Assert.Contains("<td>Found " + site.Suffix + "</td>", found.Body);
			Assert.DoesNotContain("<td>Other " + site.Suffix + "</td>", found.Body);
			Answer none = Search(browser, list, "Title", "Nothing" + site.Suffix);
			// A search with no match answers with this message naming the field and the words
			// searched.
			Assert.Contains("Nothing found for Title:Nothing" + site.Suffix, none.Body);
		}

		[Fact]
		public void GenericContentItemIsEditedCancelledAndDeleted()
		{
			Browser browser = new Browser();
			browser.LogIn(site.Administrator, site.Password);
			string title = "Edit " + site.Suffix;
			Answer list = CreateContent(browser, title, "Ann");
			// Posting "Select$n" to the grid opens the item's edit screen, whose Title input holds
			// the title as its value.
			Answer edit = browser.PostBack(list, ContentList + "contentGrid", RowCommand(list, "Select", title));
			Assert.True(edit.Status == HttpStatusCode.OK, Regex.Match(edit.Body, "Exception stack trace.{0,3000}", RegexOptions.Singleline).Value);
			Assert.Contains("value=\"" + title + "\"", edit.Body);
			list = browser.Submit(edit, "Save", ContentList + "editor", "<p>Edited</p>",
				ContentList + "metaFields$ctl00$Title", title, ContentList + "metaFields$ctl00$Author", "Bob");
			Assert.Matches("<td>" + title + "</td><td>Bob</td><td><span[^>]*>Published:</span></td>", list.Body);
			edit = browser.PostBack(list, ContentList + "contentGrid", RowCommand(list, "Select", title));
			// The edit screen shows the saved content HTML-encoded, so the check looks for the
			// escaped markup.
			Assert.Contains("&lt;p&gt;Edited&lt;/p&gt;", edit.Body);
			list = browser.Submit(edit, "Cancel");
			// Cancel returns to the list with the item unchanged: author still Bob, still
			// published.
			Assert.Matches("<td>" + title + "</td><td>Bob</td><td><span[^>]*>Published:</span></td>", list.Body);
			Answer deleted = browser.PostBack(list, ContentList + "contentGrid", RowCommand(list, "Delete", title));
			Assert.True(deleted.Status == HttpStatusCode.OK, Regex.Match(deleted.Body, "Exception stack trace.{0,3000}", RegexOptions.Singleline).Value);
			Assert.DoesNotContain("<td>" + title + "</td>", deleted.Body);
			// A fresh search from the modules page, not the list the delete answered, confirms the
			// item is gone from storage.
			Assert.Contains("Nothing found for Title:" + title, Search(browser, browser.Get("/Admin/Modules.aspx"), "Title", title).Body);
		}

		[Fact]
		public void GenericContentWithoutItsMandatoryTitleIsRefused()
		{
			Browser browser = new Browser();
			browser.LogIn(site.Administrator, site.Password);
			Answer insert = browser.Submit(browser.Get("/Admin/Modules.aspx"), "Create new item");
			// The title is sent empty while the author is unique, so the author search below
			// proves nothing was saved.
			Answer refused = browser.Submit(insert, "Save", ContentPanel + "ctl00", "<p>Untitled</p>",
				ContentPanel + "ctl01$ctl00$Title", "", ContentPanel + "ctl01$ctl00$Author", "Untitled" + site.Suffix);
			Assert.True(refused.Status == HttpStatusCode.OK, Regex.Match(refused.Body, "Exception stack trace.{0,3000}", RegexOptions.Singleline).Value);
			// A refused save stays on the insert screen, whose Title label is still present.
			Assert.Contains("Title*:", refused.Body);
			Assert.Contains("Nothing found for Author:Untitled" + site.Suffix, Search(browser, browser.Get("/Admin/Modules.aspx"), "Author", "Untitled" + site.Suffix).Body);
		}

		[Fact]
		public void GenericContentVersionsAreListedPreviewedAndRolledBack()
		{
			Browser browser = new Browser();
			browser.LogIn(site.Administrator, site.Password);
			string title = "Versioned " + site.Suffix;
			Answer list = CreateContent(browser, title, "Ann");
			// Two edits after the creation make three versions of the item.
			for (int i = 2; i <= 3; i++)
			{
				Answer edit = browser.PostBack(list, ContentList + "contentGrid", RowCommand(list, "Select", title));
				list = browser.Submit(edit, "Save", ContentList + "editor", "<p>Version " + i + "</p>",
					ContentList + "metaFields$ctl00$Title", title, ContentList + "metaFields$ctl00$Author", "Ann");
			}
			Answer versions = browser.PostBack(list, ContentList + "contentGrid", RowCommand(list, "Select", title));
			// The edit screen lists versions newest first, so 3, 2, 1.
			Assert.Equal(new[] { "3", "2", "1" }, Versions(versions));
			// The item's version id is read from the script call in the edit screen; version 1 of
			// it must hold the content first saved by CreateContent.
			string item = Regex.Match(versions.Body, "SfVersion.Create\\(\"/Admin/ContentVersionView.aspx\",\"([^\"]*)\"\\)").Groups[1].Value;
			Assert.Contains("<li><p>" + title + "</p></li>", browser.Get("/Admin/ContentVersionView.aspx?sfvrsid=" + item + "&sfvrsver=1").Body);
			// The postback target and argument are found inside the href; &#39; is the encoded
			// apostrophe, so [^&]* stops at it. Row 2 of the newest-first list is version 1.
			Match rollback = Regex.Match(versions.Body, "__doPostBack\\(&#39;([^&]*versionList[^&]*)&#39;,&#39;(Delete\\$2)&#39;\\)");
			Answer rolledBack = browser.PostBack(versions, rollback.Groups[1].Value, rollback.Groups[2].Value);
			// After the rollback only version 1 is listed and its original content is shown again.
			Assert.Equal(new[] { "1" }, Versions(rolledBack));
			Assert.Contains("&lt;p&gt;" + title + "&lt;/p&gt;", rolledBack.Body);
		}

		/// <summary>
		/// The versions of the edit screen's version list, newest first.
		/// </summary>
		private static string[] Versions(Answer edit)
		{
			Assert.True(edit.Status == HttpStatusCode.OK, Regex.Match(edit.Body, "Exception stack trace.{0,3000}", RegexOptions.Singleline).Value);
			MatchCollection links = Regex.Matches(edit.Body, "sfVersion.View\\((\\d+)\\)");
			string[] versions = new string[links.Count];
			for (int i = 0; i < links.Count; i++)
				versions[i] = links[i].Groups[1].Value;
			return versions;
		}

		[Fact]
		public void GenericContentEditedByOneUserIsShownLockedToAnother()
		{
			Browser browser = new Browser();
			browser.LogIn(site.Administrator, site.Password);
			string title = "Locked " + site.Suffix;
			Answer list = CreateContent(browser, title, "Ann");
			// Opening the item for editing in the first browser is what the second user must then
			// see as a lock.
			browser.PostBack(list, ContentList + "contentGrid", RowCommand(list, "Select", title));
			string other = "lockviewer" + site.Suffix;
			MakeUser(other, "Administrators");
			Browser second = new Browser();
			second.LogIn(other, "secret1");
			list = Search(second, second.Get("/Admin/Modules.aspx"), "Title", title);
			// The list shows the lock with the name of the user who holds it, and selecting the
			// item shows who is editing it.
			Assert.Contains("This item is locked by user " + site.Administrator, list.Body);
			Assert.Contains("The item is being edited by " + site.Administrator + ".",
				second.PostBack(list, ContentList + "contentGrid", RowCommand(list, "Select", title)).Body);
		}

		/// <summary>
		/// A link of the control editor clicked, the HTML of its content editor (the RadEditor's text area) given.
		/// </summary>
		private static Answer EditContent(Browser browser, Answer editor, string link, string html)
		{
			// The content editor's form field is found by the end of its name, since its full name
			// depends on where the control sits on the page.
			string field = Regex.Match(editor.Body, "name=\"([^\"]*ContentEditor)\"").Groups[1].Value;
			// The link is posted back with an empty argument, together with the editor field set
			// to the new HTML.
			Answer answer = browser.PostBack(editor, PagesAdmin.Target(editor.Body, link), "", field, html);
			Assert.True(answer.Status == HttpStatusCode.OK, Regex.Match(answer.Body, "Exception stack trace.{0,3000}", RegexOptions.Singleline).Value);
			return answer;
		}

		[Fact]
		public void GenericContentOnAPageShowsInlineHtmlAndASharedItemThatItsEditorChanges()
		{
			PagesAdmin admin = new PagesAdmin(site);
			string url = "/content-" + site.Suffix + ".aspx";
			admin.Create(PagesAdmin.Root, "content-" + site.Suffix, Template);
			PageEditorSession page = new PageEditorSession(admin.Browser, url);
			page.Add("Generic CMS content", "Content");
			// Control 0 keeps inline HTML; Done answers with a script that refreshes the parent
			// page's control manager.
			Answer done = EditContent(admin.Browser, page.OpenEditor(0), "Done", "<p>Inline " + site.Suffix + "</p>");
			Assert.Contains("parent.controlManager.Refresh();", done.Body);
			page = new PageEditorSession(admin.Browser, url);
			page.Add("Generic CMS content", "Content");
			Answer share = EditContent(admin.Browser, page.OpenEditor(1), "Share content", "<p>Shared " + site.Suffix + "</p>");
			// The meta field prefix of the share form is read from the Title input's name and
			// reused for Author.
			string meta = Regex.Match(share.Body, "name=\"([^\"]*contentMetaFields\\$ctl00\\$)Title\"").Groups[1].Value;
			Answer shared = admin.Browser.Submit(share, "Share", meta + "Title", "Shared " + site.Suffix, meta + "Author", "Sam");
			Assert.Contains("This content is shared", shared.Body);
			admin.Browser.PostBack(shared, PagesAdmin.Target(shared.Body, "Done"), "");
			admin.Publish(url);
			// The anonymous browser sees only the published page, and the inline content must come
			// before the shared content.
			Assert.Matches("<p>Inline " + site.Suffix + "</p>\\s*<p>Shared " + site.Suffix + "</p>", new Browser().Get(url).Body);

			// Only the shared item's content is changed here and the page is not published again,
			// yet the public page must show the change and no longer the old text.
			EditContent(admin.Browser, new PageEditorSession(admin.Browser, url).OpenEditor(1), "Done", "<p>Changed " + site.Suffix + "</p>");
			string body = new Browser().Get(url).Body;
			Assert.Contains("<p>Changed " + site.Suffix + "</p>", body);
			Assert.DoesNotContain("<p>Shared " + site.Suffix + "</p>", body);
		}

		[Fact]
		public void GenericContentOnAPageTakesASharedItemFoundByASearch()
		{
			PagesAdmin admin = new PagesAdmin(site);
			string title = "Picked " + site.Suffix;
			// Both items share an author, so only a search on Title can keep "Left" out of the
			// dialog's results.
			CreateContent(admin.Browser, "Left " + site.Suffix, "Pia");
			CreateContent(admin.Browser, title, "Pia");
			string url = "/picked-" + site.Suffix + ".aspx";
			admin.Create(PagesAdmin.Root, "picked-" + site.Suffix, Template);
			PageEditorSession page = new PageEditorSession(admin.Browser, url);
			page.Add("Generic CMS content", "Content");
			Answer editor = page.OpenEditor(0);
			Answer dialog = admin.Browser.PostBack(editor, PagesAdmin.Target(editor.Body, "Select shared content"), "");
			string field = Regex.Match(dialog.Body, "name=\"([^\"]*\\$)searchWords\"").Groups[1].Value;
			Answer found = admin.Browser.Submit(dialog, "Search", field + "searchField", "Title", field + "searchWords", title);
			Assert.Contains("<td>" + title + "</td>", found.Body);
			Assert.DoesNotContain("<td>Left " + site.Suffix + "</td>", found.Body);
			// With one item found, the first row, Select$0, of the dialog's contentList is the
			// picked item.
			Match select = Regex.Match(found.Body, "__doPostBack\\(&#39;([^&]*contentList)&#39;,&#39;(Select\\$0)&#39;\\)");
			Answer picked = admin.Browser.PostBack(found, select.Groups[1].Value, select.Groups[2].Value);
			Assert.Contains("This content is shared", picked.Body);
			admin.Browser.PostBack(picked, PagesAdmin.Target(picked.Body, "Done"), "");
			Assert.Contains("<p>" + title + "</p>", new PageEditorSession(admin.Browser, url).Page.Body);

			// without its template file the dialog is built in, and its grid's Select takes an item all the same
			string template = System.IO.Path.Combine(site.Folder, "Admin", "ControlTemplates", "Generic_Content", "SelectContentDialog.ascx");
			page = new PageEditorSession(admin.Browser, url);
			page.Add("Generic CMS content", "Content");
			editor = page.OpenEditor(1);
			// The dialog's template file is moved aside so the dialog must be built without it;
			// the finally block puts it back even when an assertion fails, so other tests still
			// find the file.
			System.IO.File.Move(template, template + ".off");
			try
			{
				dialog = admin.Browser.PostBack(editor, PagesAdmin.Target(editor.Body, "Select shared content"), "");
				select = Regex.Match(dialog.Body, "__doPostBack\\(&#39;([^&]*contentList)&#39;,&#39;(Select\\$0)&#39;\\)");
				Assert.True(select.Success, Regex.Match(dialog.Body, "Exception stack trace.{0,3000}", RegexOptions.Singleline).Value);
				Assert.Contains("This content is shared", admin.Browser.PostBack(dialog, select.Groups[1].Value, select.Groups[2].Value).Body);
			}
			finally
			{
				System.IO.File.Move(template + ".off", template);
			}
		}

		[Fact]
		public void GenericContentPermissionsOfARoleLimitWhatItsUsersMayDo()
		{
			string writer = "contentwriter" + site.Suffix, role = "ContentWriters" + site.Suffix;
			MakeUser(writer, role);
			Browser browser = new Browser();
			browser.LogIn(site.Administrator, site.Password);
			string title = "Permitted " + site.Suffix;
			CreateContent(browser, title, "Ann");
			Answer modules = browser.Get("/Admin/Modules.aspx");
			Answer permissions = browser.PostBack(modules, PagesAdmin.Target(modules.Body, "Permissions"), "");
			string set = ContentList + "ctl00$";
			// Choosing the role in rolesList posts back so the page shows that role's permissions
			// before they are saved.
			permissions = browser.PostBack(permissions, set + "rolesList", "", set + "rolesList", role);
			// Only View and Create are checked; the other permissions are posted unchecked.
			Answer saved = browser.Submit(permissions, "Save", set + "allowView", "on", set + "allowCreate", "on");
			Assert.Matches("name=\"[^\"]*allowCreate\" checked=\"checked\"", saved.Body);

			Browser second = new Browser();
			second.LogIn(writer, "secret1");
			Answer list = Search(second, second.Get("/Admin/Modules.aspx"), "Title", title);
			Assert.Contains("value=\"Create new item\"", list.Body);
			// Without the delete permission the list shows no Delete links, while Create new item
			// is still offered.
			Assert.DoesNotContain(">Delete</a>", list.Body);
			// The unique title leaves a single row, so Select$0 opens this item; the edit screen
			// shows it but offers no Save.
			Answer edit = second.PostBack(list, ContentList + "contentGrid", "Select$0");
			Assert.Contains("value=\"" + title + "\"", edit.Body);
			Assert.DoesNotContain("value=\"Save\"", edit.Body);
		}
	}

	/// <summary>
	/// The generic content provider (004) in the hosted application (tests/Site/web.config, section telerik/cmsEngine).
	/// </summary>
	[Collection("PostgreSQL")]
	public class GenericContentProviderTests
	{
		[Fact]
		public void ContentAndMetaDataAreFoundByFiltersJoinedByAndOrOr()
		{
			HostedSite.Run(FindByJoinedFilters);
		}

		/// <summary>
		/// Runs inside the hosted application, where ContentManager reaches the provider configured
		/// in its web.config.
		/// </summary>
		private static void FindByJoinedFilters()
		{
			ContentManager manager = new ContentManager();
			string suffix = System.Guid.NewGuid().ToString("N");
			// Two items are saved: Title First…/Author Ann and Title Second…/Author Bob…, so
			// neither item matches both filters below.
			foreach (string[] meta in new string[][] { new string[] { "First" + suffix, "Ann" }, new string[] { "Second" + suffix, "Bob" + suffix } })
			{
				IContent item = manager.Provider.CreateContent("text/html");
				item.SetMetaData("Title", meta[0]);
				item.SetMetaData("Author", meta[1]);
				manager.Provider.SaveContent(item);
			}
			MetaSearchInfo secondAuthor = new MetaSearchInfo(MetaValueTypes.ShortText, "Author", "Bob" + suffix);
			// With Or, the first item matches by title and the second by author, giving 2; without
			// a JoinType both filters must match, which no item does, so the result is empty.
			Assert.Equal(2, manager.GetContent(new MetaSearchInfo(MetaValueTypes.ShortText, "Title", "First" + suffix, JoinType.Or), secondAuthor).Count);
			Assert.Empty(manager.GetContent(new MetaSearchInfo(MetaValueTypes.ShortText, "Title", "First" + suffix), secondAuthor));

			// the meta data: the rows of either filter, all of them without one
			Assert.Equal(2, manager.GetMetaData(new MetaSearchInfo(MetaValueTypes.ShortText, "Title", "First" + suffix, JoinType.Or), secondAuthor).Count);
			// Without filters all meta data rows come back; the two items alone give 2 fields
			// each, so at least 4.
			Assert.True(manager.GetMetaData().Count >= 4);
		}
	}
}
