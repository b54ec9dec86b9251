/*
 * Drives the users admin page through one logged-in browser, keeping the latest response in Page.
 * Each postback starts from Page and replaces it, so Field, Row and Check read whatever screen the
 * last action left. Calls must therefore follow the order in which the admin shows its screens.
 * The tests create, find, edit, assign, unassign and delete users and roles, and check the
 * refusals for duplicates, bad passwords, unrestricted users and roles, and a user without roles.
 * One test moves two list templates aside and puts them back in a finally block.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The users admin (~/Admin/CmsAdmin/Users.aspx) as a browser drives it: its buttons post the form, its links
	/// post back (__doPostBack), the actions list posts back when a role is chosen.
	/// </summary>
	public class UsersAdmin
	{
		/// <summary>
		/// One browser, and so one login session, serves every request of this admin.
		/// </summary>
		public readonly Browser Browser = new Browser();
		/// <summary>
		/// The latest response; every PostBack overwrites it.
		/// </summary>
		public Answer Page;

		public UsersAdmin(string user, string password)
		{
			Browser.LogIn(user, password);
			Page = Browser.Get("/Admin/CmsAdmin/Users.aspx");
		}

		/// <summary>
		/// The full name of the form's field whose ID is given.
		/// </summary>
		public string Field(string id)
		{
			// Takes the first element whose name ends with "$" and the ID.
			Match field = Regex.Match(Page.Body, "name=\"([^\"]*\\$" + id + ")\"");
			Assert.True(field.Success, "no field " + id);
			return field.Groups[1].Value;
		}

		public Answer PostBack(string target, params string[] fields)
		{
			// The event argument is always empty here.
			Page = Browser.PostBack(Page, target, "", fields);
			Assert.True(Page.Status == HttpStatusCode.OK, Regex.Match(Page.Body, "Exception stack trace.{0,3000}", RegexOptions.Singleline).Value);
			return Page;
		}

		/// <summary>
		/// Clicks the submit button with the text, the form's fields with the given ones.
		/// </summary>
		public Answer Press(string text, params string[] fields)
		{
			// The button's value is HTML-encoded in the page, so a text with an apostrophe, like
			// "Unassign from 'X'", is matched in its &#39; form.
			Match button = Regex.Match(Page.Body, "<input type=\"submit\" name=\"([^\"]*)\" value=\"" + Regex.Escape(WebUtility.HtmlEncode(text)) + "\"");
			Assert.True(button.Success, "no button " + text);
			// The button's name and text come first and the given fields follow. With an empty
			// target the post is a plain submit by that button. For example, two fields give a
			// four-entry array.
			string[] all = new string[fields.Length + 2];
			all[0] = button.Groups[1].Value;
			all[1] = text;
			fields.CopyTo(all, 2);
			return PostBack("", all);
		}

		public Answer Click(string text)
		{
			return PostBack(PagesAdmin.Target(Page.Body, text));
		}

		/// <summary>
		/// A role's link in the command panel (its name and its number of users).
		/// </summary>
		public Answer ClickRole(string role)
		{
			// A role link reads as its name plus its user count, as in "Finders (1)".
			Match link = Regex.Match(Page.Body, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;&#39;\\)\"[^>]*>" + Regex.Escape(role) + " \\(\\d+\\)<");
			Assert.True(link.Success, "no role " + role);
			return PostBack(link.Groups[1].Value);
		}

		/// <summary>
		/// The row of the grid whose link (user or role name) has the text, null when there is none.
		/// </summary>
		public string Row(string name)
		{
			// Any table row counts, and the first holding a link with the exact text is returned.
			foreach (Match row in Regex.Matches(Page.Body, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline))
				if (row.Value.Contains(">" + name + "</a>"))
					return row.Value;
			return null;
		}

		/// <summary>
		/// The check box of a user's row, checked.
		/// </summary>
		public string[] Check(string user)
		{
			// "on" is the value a checked box posts. Callers take [0] when they post several boxes
			// together.
			return new string[] { Regex.Match(Row(user), "name=\"([^\"]*rowCheck)\"").Groups[1].Value, "on" };
		}

		/// <summary>
		/// Clicks the Delete link of a user's or a role's row.
		/// </summary>
		public Answer Delete(string name)
		{
			return PostBack(Regex.Match(Row(name), "__doPostBack\\(&#39;([^&]*)&#39;,&#39;&#39;\\)\"[^>]*>Delete<").Groups[1].Value);
		}

		public Answer CreateRole(string role)
		{
			// Goes to the roles screen and back, leaving Page on the users list.
			Click("Manage roles");
			Press("Create a role", Field("RoleName"), role);
			return Press("Back to the users");
		}

		/// <summary>
		/// Creates a user with the password, the e-mail address and the roles (checked in the roles list).
		/// </summary>
		public Answer CreateUser(string user, string password, string email, params string[] roles)
		{
			Press("Create a new user");
			// Four name/value pairs, then one pair per role. Role i fills entries 8 + 2i and 9 +
			// 2i, so two roles make 12 entries; each box is found by its value in the RolesList.
			string[] fields = new string[8 + 2 * roles.Length];
			new string[] { Field("UserName"), user, Field("Password"), password, Field("ConfirmPassword"), password, Field("Email"), email }.CopyTo(fields, 0);
			for (int i = 0; i < roles.Length; i++)
			{
				fields[8 + 2 * i] = Regex.Match(Page.Body, "name=\"([^\"]*RolesList\\$\\d+)\" value=\"" + Regex.Escape(roles[i]) + "\"").Groups[1].Value;
				fields[9 + 2 * i] = roles[i];
			}
			return Press("Save", fields);
		}
	}

	public partial class SiteTests
	{
		private UsersAdmin Users()
		{
			UsersAdmin admin = new UsersAdmin(site.Administrator, site.Password);
			// The users item must be the selected one in the admin menu.
			Assert.Contains("<li id='mnu_admin_users' class='sel'>", admin.Page.Body);
			return admin;
		}

		[Fact]
		public void UsersAdminCreatesUsersByThePasswordRulesAndRefusesADuplicateNameOrEmail()
		{
			UsersAdmin admin = Users();
			string first = "first" + site.Suffix, second = "second" + site.Suffix;
			admin.CreateUser(first, "secret1", first + "@example.com");
			admin.CreateUser(second, "secret2", second + "@example.com");
			Assert.Contains(">" + first + "@example.com<", admin.Row(first));
			Assert.NotNull(admin.Row(second));

			// A taken name is refused even with a new address, and a taken address even with a new
			// name.
			admin.CreateUser(first, "secret3", "other" + site.Suffix + "@example.com");
			Assert.Contains("The user name is already in use. Please enter another user name.", admin.Page.Body);
			admin.CreateUser("mail" + site.Suffix, "secret4", second + "@example.com");
			Assert.Contains("The e-mail address is already in use. Please enter another e-mail address.", admin.Page.Body);
			// "abc12" is refused while "secret1" and the others above pass.
			admin.CreateUser("short" + site.Suffix, "abc12", "short" + site.Suffix + "@example.com");
			Assert.Contains("The password is not valid. Please enter another password.", admin.Page.Body);
			// None of the refused users was made, and the refused address shows nowhere.
			Assert.Null(admin.Row("short" + site.Suffix));
			Assert.Null(admin.Row("mail" + site.Suffix));
			Assert.DoesNotContain("other" + site.Suffix, admin.Page.Body);
		}

		[Fact]
		public void UsersAdminFindsUsersByLetterByEmailAndByRole()
		{
			UsersAdmin admin = Users();
			string role = "Finders" + site.Suffix, q = "q" + site.Suffix, k = "k" + site.Suffix;
			admin.CreateRole(role);
			admin.CreateUser(q, "secret1", q + "@find" + site.Suffix + ".example", role);
			admin.CreateUser(k, "secret1", k + "@find" + site.Suffix + ".example");

			// The letter link lists only names that start with it, so k is left out.
			admin.Click("Q");
			Assert.NotNull(admin.Row(q));
			Assert.Null(admin.Row(k));
			// The search by e-mail matches part of the address, here the shared domain, and leaves
			// the administrator out.
			admin.Press("Search", admin.Field("searchField"), "ByEmail", admin.Field("searchWords"), "find" + site.Suffix);
			Assert.NotNull(admin.Row(q));
			Assert.NotNull(admin.Row(k));
			Assert.Null(admin.Row(site.Administrator));
			admin.ClickRole(role);
			Assert.NotNull(admin.Row(q));
			Assert.Null(admin.Row(k));
			// All users clears the role filter.
			admin.Click("All users");
			Assert.NotNull(admin.Row(k));
			Assert.NotNull(admin.Row(site.Administrator));
		}

		[Fact]
		public void UsersAdminEditsAUsersEmailAndRoles()
		{
			UsersAdmin admin = Users();
			string before = "Before" + site.Suffix, after = "After" + site.Suffix, user = "edited" + site.Suffix;
			admin.CreateRole(before);
			admin.CreateRole(after);
			admin.CreateUser(user, "secret1", user + "@example.com", before);

			admin.Click(user);
			Assert.Contains("checked=\"checked\" value=\"" + before + "\"", admin.Page.Body);
			// The box names are read from the user's edit screen.
			string beforeBox = Regex.Match(admin.Page.Body, "name=\"([^\"]*)\" checked=\"checked\" value=\"" + before + "\"").Groups[1].Value;
			string afterBox = Regex.Match(admin.Page.Body, "name=\"([^\"]*)\" value=\"" + after + "\"").Groups[1].Value;
			// The before box is posted with null and the after box with its role's name. The test
			// then expects the user in the new role and no longer in the old one.
			admin.Press("Save", admin.Field("Email"), user + "@example.net", beforeBox, null, afterBox, after);
			Assert.Contains(">" + user + "@example.net<", admin.Row(user));
			admin.ClickRole(after);
			Assert.NotNull(admin.Row(user));
			admin.ClickRole(before);
			Assert.Null(admin.Row(user));
		}

		[Fact]
		public void UsersAdminDeletesAUserAndTheCheckedUsersButNotTheAdministrator()
		{
			UsersAdmin admin = Users();
			string one = "one" + site.Suffix, two = "two" + site.Suffix, three = "three" + site.Suffix;
			foreach (string user in new string[] { one, two, three })
				admin.CreateUser(user, "secret1", user + "@example.com");

			admin.Delete(one);
			Assert.Null(admin.Row(one));
			// Both boxes are posted at once, so both users go in one action.
			admin.Press("Delete the checked users", admin.Check(two)[0], "on", admin.Check(three)[0], "on");
			Assert.Null(admin.Row(two));
			Assert.Null(admin.Row(three));
			// The administrator is refused from the batch delete and from the row's own Delete
			// link alike.
			admin.Press("Delete the checked users", admin.Check(site.Administrator));
			Assert.Contains("Cannot delete '" + site.Administrator + "': The user " + site.Administrator
				+ " belongs to an unrestricted role and can&#39;t be deleted.", admin.Page.Body);
			admin.Delete(site.Administrator);
			Assert.Contains("The user " + site.Administrator + " belongs to an unrestricted role and can&#39;t be deleted.", admin.Page.Body);
			Assert.NotNull(admin.Row(site.Administrator));
		}

		[Fact]
		public void UsersAdminAssignsAndUnassignsARoleToTheCheckedUsers()
		{
			UsersAdmin admin = Users();
			string role = "Checked" + site.Suffix, a = "assigned" + site.Suffix, b = "unassigned" + site.Suffix;
			admin.CreateRole(role);
			admin.CreateUser(a, "secret1", a + "@example.com");
			// the last of the checked users has the role already: the count changes all the same
			admin.CreateUser(b, "secret1", b + "@example.com", role);

			// Choosing a role in the actions list posts back with the list itself as the target.
			// The role goes to every checked user.
			admin.PostBack(admin.Field("actionsList"), admin.Field("actionsList"), role, admin.Check(a)[0], "on", admin.Check(b)[0], "on");
			Assert.Contains(">" + role + " (2)<", admin.Page.Body);
			admin.ClickRole(role);
			// The Unassign button appears on a role's list and acts on the checked users; the user
			// then leaves that list.
			admin.Press("Unassign from '" + role + "'", admin.Check(b));
			Assert.Contains(">" + role + " (1)<", admin.Page.Body);
			Assert.NotNull(admin.Row(a));
			Assert.Null(admin.Row(b));
		}

		[Fact]
		public void UsersAdminCreatesAndDeletesRolesButNotAnUnrestrictedOne()
		{
			UsersAdmin admin = Users();
			string role = "Made" + site.Suffix;
			admin.Click("Manage roles");
			admin.Press("Create a role", admin.Field("RoleName"), role);
			// Creating a role stays on the roles screen, with the new role listed at 0 users.
			Assert.NotNull(admin.Row(role));
			Assert.Contains(">" + role + " (0)<", admin.Page.Body);
			admin.Delete(role);
			Assert.Null(admin.Row(role));
			Assert.DoesNotContain(">" + role + " (0)<", admin.Page.Body);
			// Administrators is refused as unrestricted and stays listed.
			admin.Delete("Administrators");
			Assert.Contains("The role Administrators is unrestricted and can&#39;t be deleted.", admin.Page.Body);
			Assert.NotNull(admin.Row("Administrators"));
		}

		[Fact]
		public void UsersAdminWithoutItsListTemplatesListsUsersAndRolesThatOpen()
		{
			UsersAdmin admin = Users();
			string role = "Builtin" + site.Suffix, user = "builtin" + site.Suffix;
			admin.CreateRole(role);
			admin.CreateUser(user, "secret1", user + "@example.com", role);
			// Renaming the list templates to .off makes the admin list users and roles without
			// them, and the finally block renames them back.
			string templates = System.IO.Path.Combine(site.Folder, "Admin", "ControlTemplates", "Users");
			string[] names = { "UsersList.ascx", "Roles.ascx" };
			foreach (string name in names)
				System.IO.File.Move(System.IO.Path.Combine(templates, name), System.IO.Path.Combine(templates, name + ".off"));
			try
			{
				// A fresh GET is needed for the page to be built without the templates.
				admin.Page = admin.Browser.Get("/Admin/CmsAdmin/Users.aspx");
				admin.ClickRole(role);
				// Without the template a user shows as a plain cell, and its Edit link opens the
				// user's form.
				Assert.Contains("<td>" + user + "</td>", admin.Page.Body);
				admin.PostBack(Regex.Match(admin.Page.Body, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;&#39;\\)\"[^>]*>Edit<").Groups[1].Value);
				Assert.Contains("value=\"" + user + "@example.com\"", admin.Page.Body);

				admin.Page = admin.Browser.Get("/Admin/CmsAdmin/Users.aspx");
				admin.Click("Manage roles");
				// Finds the Edit link after the Administrators cell.
				Match row = Regex.Match(admin.Page.Body, "<td>Administrators</td>.*?__doPostBack\\(&#39;([^&]*)&#39;,&#39;&#39;\\)\"[^>]*>Edit<", RegexOptions.Singleline);
				Assert.True(row.Success, "no role Administrators");
				admin.PostBack(row.Groups[1].Value);
				// the role's users: administrators of this and earlier runs, ten to a page
				Assert.Matches("<td>admin[0-9a-f]+@example.com</td>", admin.Page.Body);
				Assert.DoesNotContain("<td>" + user + "</td>", admin.Page.Body);
			}
			finally
			{
				foreach (string name in names)
					System.IO.File.Move(System.IO.Path.Combine(templates, name + ".off"), System.IO.Path.Combine(templates, name));
			}
		}

		[Fact]
		public void UsersAdminIsRefusedToAUserWithoutRoles()
		{
			string user = "plain" + site.Suffix;
			Users().CreateUser(user, "secret1", user + "@example.com");

			// A user without roles logs in, gets the admin's error page and no users controls,
			// while the dashboard still opens for that user.
			UsersAdmin refused = new UsersAdmin(user, "secret1");
			Assert.Contains("An error occurred while the page was processed.", refused.Page.Body);
			Assert.DoesNotContain("Create a new user", refused.Page.Body);
			Answer dashboard = refused.Browser.Get("/Admin/Default.aspx");
			Assert.Equal(HttpStatusCode.OK, dashboard.Status);
			Assert.Contains("<h1 id=\"ctl00_contentTitle\">Dashboard</h1>", dashboard.Body);
		}
	}
}
