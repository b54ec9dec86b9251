/*
 * Integration tests drive the polls admin and a PollBox on a published page through a browser,
 * over HTTP. Each step parses the last response's HTML with regular expressions to find field
 * names and __doPostBack targets, then posts that page's form so the next request carries the
 * editor's state. Ok checks every response for status 200. Some tests seed or read the PostgreSQL
 * tables directly, and the test that seeds rows removes them in a finally block. Votes come from
 * separate browsers, each given its own forwarded address, so one address can be blocked while
 * another still votes.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The polls (008): their admin in ~/Admin/Modules.aspx?module=Polls and PollBox on a page, as a browser drives them.
	/// </summary>
	public partial class SiteTests
	{
		/// <summary>
		/// Prefixes of the ASP.NET control names; a field's full name is a prefix plus its ID, as
		/// in PollEditor + "pollTitle".
		/// </summary>
		private const string PollsAdmin = "/Admin/Modules.aspx?module=Polls";
		private const string PollEditor = "ctl00$Content$controlPanel$pollEditor$";
		private const string PollsFilter = "ctl00$Content$ctl00$panelBar$ctl00$ctl00$ctl01$";

		private static Answer Ok(Answer page)
		{
			// On failure the message is up to 3000 characters of the server's stack trace. The
			// message is empty when the page has none.
			Assert.True(page.Status == HttpStatusCode.OK, Regex.Match(page.Body, "Exception stack trace.{0,3000}", RegexOptions.Singleline).Value);
			return page;
		}

		/// <summary>
		/// The names of the form's fields (inputs, text areas, lists) whose names end with the suffix, in the page's order.
		/// </summary>
		private static string[] Names(Answer page, string suffix)
		{
			List<string> names = new List<string>();
			// Only attributes written as ` name="..."` match, and the name must end with the
			// suffix. For example, Names(page, "ansTxt")[1] is the second answer box on the page,
			// whatever question it belongs to.
			foreach (Match field in Regex.Matches(page.Body, "<(?:input|textarea|select)[^>]* name=\"([^\"]*" + Regex.Escape(suffix) + ")\""))
				names.Add(field.Groups[1].Value);
			return names.ToArray();
		}

		/// <summary>
		/// Clicks the n-th link (or button drawn as a link) with the text, posting the given fields with the form.
		/// </summary>
		private static Answer Click(Browser browser, Answer page, string text, int n, params string[] fields)
		{
			// The quotes inside __doPostBack are HTML-encoded as &#39;, and only links with an
			// empty event argument match. The text may sit inside a <strong>, and n counts the
			// matches from 0 in page order.
			MatchCollection links = Regex.Matches(page.Body, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;&#39;\\)\"[^>]*>(<strong[^>]*>)?" + Regex.Escape(text) + "<");
			Assert.True(links.Count > n, "no link " + text);
			return Ok(browser.PostBack(page, links[n].Groups[1].Value, "", fields));
		}

		/// <summary>
		/// The postback target of a link (its text) in the row of a poll in the polls list: the title edits, " " deletes.
		/// </summary>
		private static string PollRowTarget(Answer list, string title, string link)
		{
			// A row is a GridRow or GridAltRow, and the first one holding a link with the title
			// wins. The delete link's text is a single space.
			foreach (Match row in Regex.Matches(list.Body, "<tr class=\"Grid(?:Alt)?Row[^>]*>(.*?)</tr>", RegexOptions.Singleline))
				if (row.Value.Contains(">" + title + "</a>"))
					return Regex.Match(row.Value, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;&#39;\\)\">" + Regex.Escape(link) + "</a>").Groups[1].Value;
			// Assert.Fail throws, so the return below is never reached.
			Assert.Fail("no poll " + title);
			return null;
		}

		/// <summary>
		/// Creates a poll in the admin: "Which colour?" (radio buttons: Red in red, Blue) and "Which fruits?"
		/// (check boxes: Apple, Pear). Returns the polls list that follows.
		/// </summary>
		private Answer CreatePoll(Browser browser, string title)
		{
			// The addPolls postback opens an empty poll editor from the list.
			Answer page = Ok(browser.PostBack(browser.Get(PollsAdmin), "ctl00$Content$controlPanel$addPolls", ""));
			// Each click posts the values typed since the last postback, so each question's or
			// answer's text goes with the next click, the one that adds the following box. Line by
			// line: title, then question 0, then Red with its colour in ansTxt[0], then Blue in
			// ansTxt[1] while question 1 is added.
			page = Click(browser, page, "Add a new question", 0, PollEditor + "pollTitle", title);
			page = Click(browser, page, "Add an answer", 0, Names(page, "_quest")[0], "Which colour?");
			page = Click(browser, page, "Add an answer", 0, Names(page, "ansTxt")[0], "Red", Names(page, "hiddenSelectedColor")[0], "#ff0000");
			page = Click(browser, page, "Add a new question", 0, Names(page, "ansTxt")[1], "Blue");
			// n = 1 picks question 1's "Add an answer"; the list set to Checkbox makes its answers
			// check boxes.
			page = Click(browser, page, "Add an answer", 1, Names(page, "_quest")[1], "Which fruits?", Names(page, "_ddList")[1], "Checkbox");
			page = Click(browser, page, "Add an answer", 1);
			// Answers 0 and 1 belong to the colour question, so 2 and 3 are the two fruit boxes.
			string[] answers = Names(page, "ansTxt");
			return Click(browser, page, "Create this poll", 0, answers[2], "Apple", answers[3], "Pear");
		}

		private Browser AdministratorBrowser()
		{
			Browser browser = new Browser();
			browser.LogIn(site.Administrator, site.Password);
			return browser;
		}

		private Answer EditPoll(Browser browser, string title)
		{
			Answer list = browser.Get(PollsAdmin);
			// The poll's title link in its row opens the editor.
			return Ok(browser.PostBack(list, PollRowTarget(list, title, title), ""));
		}

		[Fact]
		public void PollWithTwoQuestionsIsCreatedAndEdited()
		{
			Browser browser = AdministratorBrowser();
			string title = "Colours " + site.Suffix;
			Assert.Contains(">" + title + "</a>", CreatePoll(browser, title).Body);

			Answer edit = EditPoll(browser, title);
			Assert.Contains("value=\"" + title + "\"", edit.Body);
			// the colour picker's button
			Assert.Equal(HttpStatusCode.OK, browser.Get(Regex.Match(edit.Body, "src=\"([^\"]*/BackColor.gif)\"").Groups[1].Value).Status);
			// The editor must show each question, its chosen type, then its answers and the colour
			// in that order.
			Assert.Matches("(?s)Which colour\\?</textarea>.*selected=\"selected\" value=\"RadioButton\".*value=\"Red\".*value=\"#ff0000\".*value=\"Blue\""
				+ ".*Which fruits\\?</textarea>.*selected=\"selected\" value=\"Checkbox\".*value=\"Apple\".*value=\"Pear\"", edit.Body);
			// Saving renames the poll and replaces Blue (ansTxt[1]) with Green, then returns to
			// the list.
			Answer list = Click(browser, edit, "Save changes", 0, PollEditor + "pollTitle", title + " edited", Names(edit, "ansTxt")[1], "Green");
			Assert.Contains(">" + title + " edited</a>", list.Body);
			Assert.Matches("(?s)value=\"Red\".*value=\"Green\".*value=\"Apple\"", EditPoll(browser, title + " edited").Body);
			// the questions as typed, after the editor's postbacks
			Assert.Equal("Which colour?|Which fruits?", PostgreSqlDatabase.Scalar("SELECT string_agg(q.text, '|' ORDER BY q.sortorder) FROM sf_polls_questiondata q "
				+ "JOIN sf_polls_polldata p ON p.id = q.pollid WHERE p.title = '" + title + " edited'"));
		}

		[Fact]
		public void PollsAreFilteredByOwnerAndCreationDate()
		{
			Browser browser = AdministratorBrowser();
			string title = "Dated " + site.Suffix;
			Answer list = CreatePoll(browser, title);
			// Each call submits the filter from the same list, with dates as offsets from today.
			// For example, (-1, 1) spans yesterday to tomorrow and so takes in today's poll, while
			// (1, 3) starts tomorrow and excludes it.
			Func<int, int, Answer> period = (from, to) => Ok(browser.Submit(list, "Show",
				PollsFilter + "fromDate", DateTime.Today.AddDays(from).ToString("yyyy-MM-dd"), PollsFilter + "toDate", DateTime.Today.AddDays(to).ToString("yyyy-MM-dd")));
			Assert.Contains(">" + title + "</a>", period(-1, 1).Body);
			Assert.DoesNotContain(">" + title + "</a>", period(1, 3).Body);
			// An end before the start is refused with a message instead of a list.
			Assert.Contains("The end of the period must not be before its start", period(1, 0).Body);
			Assert.Contains(">" + title + "</a>", Click(browser, list, "My polls", 0).Body);
			Assert.Contains(">" + title + "</a>", Click(browser, list, "All polls", 0).Body);
		}

		[Fact]
		public void PollsListOffersEditOnlyOnTheRowsOfTheUsersOwnPolls()
		{
			string owner = "pollster" + site.Suffix, title = "Owned " + site.Suffix;
			MakeUser(owner, "Pollsters" + site.Suffix);
			// the user's poll is the newest, above eleven polls of another owner: more than a page of the list
			string insert = "INSERT INTO sf_polls_polldata (id, title, voternumber, resultsboxdisplaycounter, creationdate, lastmodified, archive, activated, chartlayout, owner) "
				+ "SELECT md5(random()::text)::uuid, '{0}', 0, 0, now(), now() + interval '1 hour' - interval '1 minute' * {1}, false, true, 0, '{2}' FROM generate_series(1, {3})";
			// Eleven administrator polls with lastmodified now + 59 minutes; the owner's single
			// poll below gets now + 1 hour.
			PostgreSqlDatabase.Execute(string.Format(insert, "Others " + site.Suffix, 1, site.Administrator, 11));
			PostgreSqlDatabase.Execute(string.Format(insert, title, 0, owner, 1));
			try
			{
				Browser browser = new Browser();
				browser.LogIn(owner, "secret1");
				// Finds the pager link whose argument is Page$Next or Page$Prev and posts back
				// with that argument.
				Func<Answer, string, Answer> page = (answer, argument) => Ok(browser.PostBack(answer,
					Regex.Match(answer.Body, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;Page\\$" + argument + "&#39;\\)").Groups[1].Value, "Page$" + argument));
				// the list's pages, each postback building the shown rows again before it binds the next ones
				Answer list = page(page(Ok(browser.Get(PollsAdmin)), "Next"), "Prev");
				MatchCollection rows = Regex.Matches(list.Body, "<tr class=\"Grid(?:Alt)?Row[^>]*>(.*?)</tr>", RegexOptions.Singleline);
				// The owner's poll comes first on the first page, and only its row offers Edit.
				Assert.Contains(">" + title + "<", rows[0].Value);
				Assert.Contains(">Edit</a>", rows[0].Value);
				for (int i = 1; i < rows.Count; i++)
					Assert.DoesNotContain(">Edit</a>", rows[i].Value);
				// the user deletes the poll: the rows that move up keep their own owners
				list = Ok(browser.PostBack(list, Regex.Match(rows[0].Value, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;&#39;\\)\"> </a>").Groups[1].Value, ""));
				Assert.Contains("The poll has been deleted.", list.Body);
				// After the delete no row offers Edit, because the remaining polls belong to the
				// administrator.
				Assert.DoesNotContain(">Edit</a>", list.Body);
			}
			finally
			{
				// Runs even when an assertion fails. It removes the eleven seeded polls and the
				// owner's poll, if it was not already deleted.
				PostgreSqlDatabase.Execute("DELETE FROM sf_polls_polldata WHERE title IN ('" + title + "', 'Others " + site.Suffix + "')");
			}
		}

		[Fact]
		public void PollIsDeleted()
		{
			Browser browser = AdministratorBrowser();
			string title = "Deleted " + site.Suffix;
			Answer list = CreatePoll(browser, title);
			Assert.Contains("The poll has been added.", list.Body);
			// The single-space link is the row's delete link.
			Answer deleted = Ok(browser.PostBack(list, PollRowTarget(list, title, " "), ""));
			Assert.Contains("The poll has been deleted.", deleted.Body);
			Assert.DoesNotContain(">" + title + "</a>", deleted.Body);
			// A fresh GET shows the poll is gone from the list itself, not just from the
			// postback's response.
			Assert.DoesNotContain(">" + title + "</a>", browser.Get(PollsAdmin).Body);
		}

		/// <summary>
		/// Makes a poll and a published page that shows it: PollBox from the page editor's toolbox, its poll picked
		/// in the control editor through PollBoxEditor. Returns the page's URL.
		/// </summary>
		private string PollPage(string name, string title)
		{
			PagesAdmin admin = new PagesAdmin(site);
			// The poll is made in the same session that edits the page, so PollBoxEditor can list
			// it.
			CreatePoll(admin.Browser, title);
			admin.Create(PagesAdmin.Root, name, Template);
			string url = "/" + name + ".aspx";
			PageEditorSession editor = new PageEditorSession(admin.Browser, url);
			editor.Add("Poll", "Content");
			Assert.Equal(new string[] { "Poll" }, editor.Controls);
			// The control's edit link passes its control ID and client ID, which open its property
			// editor.
			Match edit = Regex.Match(editor.Page.Body, "controlManager.EditControl\\(&#39;([^&]*)&#39;,&#39;([^&]*)&#39;\\)");
			Answer properties = admin.Browser.Get("/Admin/ControlEditor.aspx?ControlID=" + edit.Groups[1].Value + "&ClientID=" + edit.Groups[2].Value);
			// The postback ending in $e_PollId opens the list of polls to choose from.
			Answer polls = Ok(admin.Browser.PostBack(properties, Regex.Match(properties.Body, "__doPostBack\\(&#39;([^&]*\\$e_PollId)&#39;").Groups[1].Value, ""));
			Match row;
			// Pages through the list with Page$Next until a radio row has the title; the row gives
			// the radio's name and numeric value. The test fails when no next page remains.
			while (!(row = Regex.Match(polls.Body, "<input type=\"radio\" name=\"([^\"]*)\" value=\"(\\d+)\" /></td><td[^>]*>" + Regex.Escape(title) + "<")).Success)
			{
				Match next = Regex.Match(polls.Body, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;Page\\$Next&#39;\\)");
				Assert.True(next.Success, "PollBoxEditor does not list " + title);
				polls = Ok(admin.Browser.PostBack(polls, next.Groups[1].Value, "Page$Next"));
			}
			// OK posts the chosen radio button.
			Answer picked = Click(admin.Browser, polls, "OK", 0, row.Groups[1].Value, row.Groups[2].Value);
			Answer done = admin.Browser.PostBack(picked, PagesAdmin.Target(picked.Body, "Done"), "");
			// Done answers with a script that refreshes the page editor's controls.
			Assert.Contains("parent.controlManager.Refresh();", done.Body);
			editor.Page = admin.Browser.Get(url + "?cmspagemode=edit");
			// the editor shows the poll as the page does
			Assert.Contains(">" + title + "<", editor.Page.Body);
			editor.Finish("Publish");
			return url;
		}

		/// <summary>
		/// A visitor from the address votes for the answers (their texts) with the poll's Vote! button.
		/// </summary>
		private static Answer Vote(string url, string address, params string[] answers)
		{
			// Each visitor gets a fresh browser, so only the address ties votes together.
			Browser visitor = new Browser { ForwardedFor = address };
			Answer page = Ok(visitor.Get(url));
			Assert.Contains("value=\"Vote!\"", page.Body);
			List<string> fields = new List<string>();
			foreach (string text in answers)
			{
				// The text is not escaped, so it must contain no regex metacharacters. Each answer
				// posts its own input's name and value; a question's radio buttons share one name.
				Match answer = Regex.Match(page.Body, "<input id=\"[^\"]*\" type=\"(?:radio|checkbox)\" name=\"([^\"]*)\" value=\"([^\"]*)\" /><label[^>]*>" + text + "<");
				Assert.True(answer.Success, "no answer " + text);
				fields.Add(answer.Groups[1].Value);
				fields.Add(answer.Groups[2].Value);
			}
			return Ok(visitor.Submit(page, "Vote!", fields.ToArray()));
		}

		private static void AssertPercent(Answer results, string answer, string percent)
		{
			// The answer's list item must have a RadChart whose first chart label reads "N.
			// percent".
			Assert.Matches("(?s)<li>" + answer + "<div[^>]*class=\"RadChart\".*?<span class=\"chartLabel\"[^>]*>\\d+\\. " + Regex.Escape(percent) + "</span>", results.Body);
		}

		[Fact]
		public void PollOnAPageCountsVotesOncePerAddressAndShowsThePercentages()
		{
			string url = PollPage("poll-" + site.Suffix, "Votes " + site.Suffix);
			Answer refused = Vote(url, "10.0.1.1", "Red");
			// Only one question is answered, so the vote is refused and the form stays.
			Assert.Contains("Please choose an answer", refused.Body);
			Assert.Contains("value=\"Vote!\"", refused.Body);

			Vote(url, "10.0.1.1", "Red", "Apple", "Pear");
			Answer results = Vote(url, "10.0.1.2", "Blue", "Apple");
			AssertPercent(results, "Red", "50%");
			Assert.Matches("(?s)<li>Red<div.*?class=\"chartBar\"[^>]*background:#FF0000", results.Body);
			AssertPercent(results, "Blue", "50%");
			// Percentages are shares of the checked answers, not of voters. Apple is checked twice
			// and Pear once, so 2 of 3 is 66.67% and 1 of 3 is 33.33%, while Red and Blue have one
			// vote each.
			AssertPercent(results, "Apple", "66.67%");
			AssertPercent(results, "Pear", "33.33%");

			Answer again = Ok(new Browser { ForwardedFor = "10.0.1.1" }.Get(url));
			// The address that voted now gets the results instead of the form; another address
			// still gets the form.
			Assert.DoesNotContain("value=\"Vote!\"", again.Body);
			AssertPercent(again, "Apple", "66.67%");
			Assert.Contains("value=\"Vote!\"", new Browser { ForwardedFor = "10.0.1.3" }.Get(url).Body);
		}

		[Fact]
		public void PollBlockedAddressesAreReleasedAndVoteCountersReset()
		{
			string title = "Reset " + site.Suffix;
			string url = PollPage("reset-" + site.Suffix, title);
			Vote(url, "10.0.2.1", "Red", "Apple");
			Browser browser = AdministratorBrowser();
			Answer edit = EditPoll(browser, title);
			// Counts the one vote made above.
			Assert.Matches("(?s)Total of voters</dt><dd>1</dd>", edit.Body);

			Click(browser, edit, "Release blocked addresses", 0);
			Assert.Contains("value=\"Vote!\"", new Browser { ForwardedFor = "10.0.2.1" }.Get(url).Body);
			Vote(url, "10.0.2.1", "Blue", "Pear");

			// The reset only shows in the editor after Save changes.
			edit = Click(browser, EditPoll(browser, title), "Reset the vote counters", 0);
			Click(browser, edit, "Save changes", 0);
			edit = EditPoll(browser, title);
			Assert.Contains("Total of voters</dt><dd>0</dd>", edit.Body);
			// No answer may still show a nonzero vote count.
			Assert.DoesNotMatch("Votes:</strong> [1-9]", edit.Body);
			// After the reset the address that voted gets the form again.
			Assert.Contains("value=\"Vote!\"", new Browser { ForwardedFor = "10.0.2.1" }.Get(url).Body);
		}
	}
}
