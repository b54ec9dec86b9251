/*
 * Tests the membership, role and profile providers against the PostgreSQL test database by calling
 * them directly, as ASP.NET would. The constructor builds one set of providers per process under a
 * lock. Before each test it deletes the test application's rows from the shared tables and
 * installs a new ObDataCache. Tests add users through Create and check the results through
 * provider calls and through direct SQL on telerik_users, telerik_usersinroles and
 * telerik_usermetainfo. Profile tests get their property definitions from Properties and their
 * caller from Context.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Configuration.Provider;
using System.Web.Profile;
using System.Web.Security;
using Norrinex.ORMapper.Base;
using Telerik.DataAccess.AspnetProviders;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The ASP.NET providers of 005 as ASP.NET calls them: initialized from the attributes web.config gives,
	/// on the connection string "Sitefinity" (the PostgreSQL test database).
	/// </summary>
	[Collection("PostgreSQL")]
	public class AspnetProvidersTests
	{
		// Mixed case: the application is found again by its lowered name
		private const string ApplicationName = "/AspnetProvidersTests";
		/// <summary>
		/// xUnit makes a new instance for each test, so the providers live in static fields. The
		/// lock keeps two tests running at once from initializing them twice.
		/// </summary>
		private static readonly object gate = new object();
		private static TelerikMembershipProvider membership;
		private static TelerikRoleProvider roles;
		private static TelerikProfileProvider profiles;

		public AspnetProvidersTests(PostgreSqlDatabase db)
		{
			lock (gate)
			{
				if (profiles == null)
				{
					membership = new TelerikMembershipProvider();
					// The tests depend on these settings. A minimum length of 6 refuses "short" (5
					// characters), unique e-mails refuse a second Carol, and 3 attempts lock erin
					// out at her third failure.
					membership.Initialize("TelerikMembership", Config("passwordFormat", "Hashed", "requiresQuestionAndAnswer", "false",
						"requiresUniqueEmail", "true", "minRequiredPasswordLength", "6", "minRequiredNonalphanumericCharacters", "0",
						"maxInvalidPasswordAttempts", "3", "passwordAttemptWindow", "10"));
					roles = new TelerikRoleProvider();
					// Only the common pair from Config is passed: the connection string name and
					// the application name.
					roles.Initialize("TelerikMembership", Config());
					// The field is assigned only after Initialize returns, so a throwing
					// Initialize leaves profiles null and the next test tries again.
					TelerikProfileProvider profile = new TelerikProfileProvider();
					profile.Initialize("TelerikProfile", Config());
					profiles = profile;
				}
			}
			// The rows of the test application only; the tables are shared
			const string users = "SELECT u.userid FROM telerik_users u JOIN telerik_applications a ON a.applicationid = u.applicationid " +
				"WHERE a.loweredapplicationname = '/aspnetproviderstests'";
			// Rows that name a user are deleted before the user rows, then the roles. The
			// subqueries match the lowered form of ApplicationName, and the applications row
			// itself is kept.
			PostgreSqlDatabase.Execute("DELETE FROM telerik_usermetainfo WHERE userid IN (" + users + "); " +
				"DELETE FROM telerik_profile WHERE userid IN (" + users + "); DELETE FROM telerik_usersinroles WHERE userid IN (" + users + "); " +
				"DELETE FROM telerik_users WHERE userid IN (" + users + "); DELETE FROM telerik_roles WHERE applicationid IN " +
				"(SELECT applicationid FROM telerik_applications WHERE loweredapplicationname = '/aspnetproviderstests')");
			// Later reads go through a new ObDataCache instead of the one a previous test used.
			ObDataCache.Current = new ObDataCache();
		}

		/// <summary>
		/// Reads the arguments as name, value pairs. Config("a", "1") gives connectionStringName,
		/// applicationName and a=1. An odd count would index past the end and throw
		/// IndexOutOfRangeException.
		/// </summary>
		private static NameValueCollection Config(params string[] pairs)
		{
			NameValueCollection config = new NameValueCollection();
			config.Add("connectionStringName", "Sitefinity");
			config.Add("applicationName", ApplicationName);
			for (int i = 0; i < pairs.Length; i += 2)
				config.Add(pairs[i], pairs[i + 1]);
			return config;
		}

		private static MembershipUser Create(string name, string password, string email)
		{
			MembershipCreateStatus status;
			// The user is approved, has no question or answer, and gets its key from the provider.
			// Any status other than Success fails the test.
			MembershipUser user = membership.CreateUser(name, password, email, null, null, true, null, out status);
			Assert.Equal(MembershipCreateStatus.Success, status);
			return user;
		}

		/// <summary>
		/// Keeps the order in which the provider returned the users.
		/// </summary>
		private static string[] Names(MembershipUserCollection users)
		{
			string[] names = new string[users.Count];
			int i = 0;
			foreach (MembershipUser user in users)
				names[i++] = user.UserName;
			return names;
		}

		[Fact]
		public void AUserIsCreatedWithAHashedPasswordValidatedChangedFoundAndDeleted()
		{
			// "Alice" and "anna" start with an a, but "bob" does not, which the name searches
			// below count.
			MembershipUser alice = Create("Alice", "secret1", "Alice@Example.com");
			Create("anna", "secret1", "anna@example.org");
			Create("bob", "secret1", "bob@example.org");
			Assert.IsType<Guid>(alice.ProviderUserKey);

			// The stored password must differ from the plain text, and the format column holds the
			// numeric value of Hashed.
			string stored = (string)PostgreSqlDatabase.Scalar("SELECT password FROM telerik_users WHERE userid = '" + alice.ProviderUserKey + "'");
			Assert.NotEqual("secret1", stored);
			Assert.Equal((int)MembershipPasswordFormat.Hashed,
				PostgreSqlDatabase.Scalar("SELECT passwordformat FROM telerik_users WHERE userid = '" + alice.ProviderUserKey + "'"));

			// Names are looked up without regard to case: the user made as "Alice" validates as
			// "alice".
			Assert.True(membership.ValidateUser("alice", "secret1"));
			Assert.True(membership.ChangePassword("Alice", "secret1", "secret2"));
			Assert.False(membership.ValidateUser("Alice", "secret1"));
			Assert.True(membership.ValidateUser("Alice", "secret2"));

			int total;
			// The total counts both a-names (Alice and anna) while page 0 of size 1 holds only the
			// first. Page 1 gives anna, and the pattern "A%" matches the same users.
			MembershipUserCollection page = membership.FindUsersByName("a%", 0, 1, out total);
			Assert.Equal(2, total);
			Assert.Equal(new[] { "Alice" }, Names(page));
			Assert.Equal(new[] { "anna" }, Names(membership.FindUsersByName("A%", 1, 1, out total)));
			Assert.Equal(new[] { "anna", "bob" }, Names(membership.FindUsersByEmail("%@example.org", 0, 10, out total)));
			Assert.Equal(2, total);
			Assert.Equal("Alice", membership.GetUserNameByEmail("alice@example.com"));

			// count(*) comes back as a long, so 0L is compared.
			Assert.True(membership.DeleteUser("alice", true));
			Assert.Null(membership.GetUser("Alice", false));
			Assert.False(membership.ValidateUser("Alice", "secret2"));
			Assert.Equal(0L, PostgreSqlDatabase.Scalar("SELECT count(*) FROM telerik_users WHERE userid = '" + alice.ProviderUserKey + "'"));
		}

		[Fact]
		public void ADuplicateNameOrEMailOrAShortPasswordIsRefused()
		{
			Create("carol", "secret1", "carol@example.org");
			MembershipCreateStatus status;
			Assert.Null(membership.CreateUser("CAROL", "secret1", "other@example.org", null, null, true, null, out status));
			Assert.Equal(MembershipCreateStatus.DuplicateUserName, status);
			membership.CreateUser("dave", "secret1", "Carol@example.org", null, null, true, null, out status);
			Assert.Equal(MembershipCreateStatus.DuplicateEmail, status);
			membership.CreateUser("dave", "short", "dave@example.org", null, null, true, null, out status);
			Assert.Equal(MembershipCreateStatus.InvalidPassword, status);
			int total;
			// A page size of 0 returns no users, only the total. Here a total of 1 shows that none
			// of the refused calls left a row.
			membership.GetAllUsers(0, 0, out total);
			Assert.Equal(1, total);
		}

		[Fact]
		public void AWrongPasswordFailsAndLocksTheUserOutAfterTheMaximumOfAttempts()
		{
			Create("erin", "secret1", "erin@example.org");
			// Passwords are case-sensitive, so "Secret1" fails. That is failure 1, the wrong
			// ChangePassword is 2, and the lock comes with the wrong ValidateUser at 3. Once
			// locked, even the right password fails until UnlockUser.
			Assert.False(membership.ValidateUser("erin", "Secret1"));
			Assert.False(membership.ChangePassword("erin", "wrong", "secret2"));
			Assert.False(membership.GetUser("erin", false).IsLockedOut);
			Assert.False(membership.ValidateUser("erin", "wrong"));
			Assert.True(membership.GetUser("erin", false).IsLockedOut);
			Assert.False(membership.ValidateUser("erin", "secret1"));
			Assert.True(membership.UnlockUser("erin"));
			Assert.True(membership.ValidateUser("erin", "secret1"));
		}

		[Fact]
		public void PagesOfAllUsersCountEveryUserAndPageSizeZeroGivesTheTotalOnly()
		{
			foreach (string name in new[] { "zoe", "yan", "xia" })
				Create(name, "secret1", name + "@example.org");
			int total;
			Assert.Empty(membership.GetAllUsers(0, 0, out total));
			Assert.Equal(3, total);
			// In name order (xia, yan, zoe), page 1 of size 2 holds only the third user, zoe.
			Assert.Equal(new[] { "zoe" }, Names(membership.GetAllUsers(1, 2, out total)));
			Assert.Equal(3, total);
			// In descending order (zoe, yan, xia), the call is expected to return the two names
			// after zoe.
			Assert.Equal(new[] { "yan", "xia" }, Names(membership.GetAllUsers(1, 5, "UserName DESC", out total)));
			// The sort text with a semicolon is refused with ArgumentException.
			Assert.Throws<ArgumentException>(() => membership.GetAllUsers(0, 5, "UserName; DROP TABLE x", out total));
		}

		[Fact]
		public void RolesAreCreatedGivenMembersAndDeleted()
		{
			Create("alice", "secret1", "alice@example.org");
			Create("bob", "secret1", "bob@example.org");
			roles.CreateRole("Editors");
			roles.CreateRole("Admins");
			// Role names are unique without regard to case, so "editors" clashes with "Editors".
			// GetAllRoles returns them in name order, not in creation order.
			Assert.Throws<ProviderException>(() => roles.CreateRole("editors"));
			Assert.True(roles.RoleExists("EDITORS"));
			Assert.Equal(new[] { "Admins", "Editors" }, roles.GetAllRoles());

			roles.AddUsersToRoles(new[] { "alice", "Bob" }, new[] { "Editors" });
			roles.AddUsersToRoles(new[] { "alice" }, new[] { "Admins" });
			// Adding a user to a role it already has throws ProviderException. "Bob" above was
			// matched to the user "bob".
			Assert.Throws<ProviderException>(() => roles.AddUsersToRoles(new[] { "bob" }, new[] { "Editors" }));
			Assert.True(roles.IsUserInRole("ALICE", "editors"));
			Assert.False(roles.IsUserInRole("bob", "Admins"));
			// The names come back as stored ("bob"), whatever case was used to add them.
			Assert.Equal(new[] { "alice", "bob" }, roles.GetUsersInRole("editors"));
			Assert.Equal(new[] { "alice" }, roles.FindUsersInRole("Editors", "A%"));
			// Sorted makes the check independent of the order GetRolesForUser returns.
			Assert.Equal(new[] { "Admins", "Editors" }, Sorted(roles.GetRolesForUser("alice")));
			int total;
			// The membership provider pages role members too. Descending, page 0 of size 1 is bob,
			// out of a total of 2.
			Assert.Equal(new[] { "bob" }, Names(membership.GetUsersInRole("Editors", 0, 1, "UserName DESC", out total)));
			Assert.Equal(2, total);

			// bob is no admin: alice stays one, and her link can be removed later
			Assert.Throws<ProviderException>(() => roles.RemoveUsersFromRoles(new[] { "alice", "bob" }, new[] { "Admins" }));
			roles.RemoveUsersFromRoles(new[] { "bob" }, new[] { "Editors" });
			Assert.False(roles.IsUserInRole("bob", "Editors"));
			Assert.Equal(new[] { "alice" }, roles.GetUsersInRole("Editors"));
			// With throwOnPopulatedRole true the role is refused while alice is in it. With false
			// it is deleted along with her link.
			Assert.Throws<ProviderException>(() => roles.DeleteRole("Editors", true));
			Assert.True(roles.DeleteRole("Editors", false));
			Assert.False(roles.RoleExists("Editors"));
			Assert.Equal(new[] { "Admins" }, roles.GetRolesForUser("alice"));
			// A deleted user leaves its roles
			membership.DeleteUser("alice", true);
			Assert.Empty(roles.GetUsersInRole("Admins"));
			// No link row may point at a user that no longer exists.
			Assert.Equal(0L, PostgreSqlDatabase.Scalar("SELECT count(*) FROM telerik_usersinroles WHERE userid NOT IN (SELECT userid FROM telerik_users)"));
		}

		/// <summary>
		/// Sorts the given array in place by ordinal comparison and returns that same array.
		/// </summary>
		private static string[] Sorted(string[] names)
		{
			Array.Sort(names, StringComparer.Ordinal);
			return names;
		}

		/// <summary>
		/// City allows anonymous users and defaults to null. Age is an int that defaults to 0. Tags
		/// is a string array kept as Xml, while the other two use ProviderSpecific.
		/// </summary>
		private static SettingsPropertyCollection Properties()
		{
			SettingsPropertyCollection properties = new SettingsPropertyCollection();
			SettingsAttributeDictionary anonymous = new SettingsAttributeDictionary();
			anonymous.Add("AllowAnonymous", true);
			properties.Add(new SettingsProperty("City", typeof(string), profiles, false, null, SettingsSerializeAs.ProviderSpecific, anonymous, false, false));
			properties.Add(new SettingsProperty("Age", typeof(int), profiles, false, 0, SettingsSerializeAs.ProviderSpecific, new SettingsAttributeDictionary(), false, false));
			properties.Add(new SettingsProperty("Tags", typeof(string[]), profiles, false, null, SettingsSerializeAs.Xml, new SettingsAttributeDictionary(), false, false));
			return properties;
		}

		/// <summary>
		/// The profile provider finds the caller under these two keys.
		/// </summary>
		private static SettingsContext Context(string name, bool authenticated)
		{
			SettingsContext context = new SettingsContext();
			context["UserName"] = name;
			context["IsAuthenticated"] = authenticated;
			return context;
		}

		[Fact]
		public void AProfilePropertyIsSavedAndReadBack()
		{
			Create("alice", "secret1", "alice@example.org");
			SettingsPropertyValueCollection values = profiles.GetPropertyValues(Context("alice", true), Properties());
			// A new user has no stored City, so the default null comes back.
			Assert.Null(values["City"].PropertyValue);
			values["City"].PropertyValue = "Sofia";
			values["Age"].PropertyValue = 42;
			values["Tags"].PropertyValue = new[] { "a", "b" };
			profiles.SetPropertyValues(Context("alice", true), values);

			ObDataCache.Current = new ObDataCache();
			// After a new ObDataCache, the lookup as "Alice" must find the values alice saved. The
			// SQL then shows City as text in telerik_usermetainfo.
			values = profiles.GetPropertyValues(Context("Alice", true), Properties());
			Assert.Equal("Sofia", values["City"].PropertyValue);
			Assert.Equal(42, values["Age"].PropertyValue);
			Assert.Equal(new[] { "a", "b" }, (string[])values["Tags"].PropertyValue);
			Assert.Equal("Sofia", PostgreSqlDatabase.Scalar("SELECT m.text FROM telerik_usermetainfo m JOIN telerik_users u ON u.userid = m.userid " +
				"WHERE u.loweredusername = 'alice' AND m.propertyname = 'City'"));

			values["City"].PropertyValue = "Varna";
			// A second save overwrites the stored City.
			profiles.SetPropertyValues(Context("alice", true), values);
			Assert.Equal("Varna", profiles.GetPropertyValues(Context("alice", true), Properties())["City"].PropertyValue);

			int total;
			// The infos are keyed by user name. After DeleteProfiles reports one profile, City
			// reads as its default null again.
			ProfileInfoCollection infos = profiles.GetAllProfiles(ProfileAuthenticationOption.All, 0, 10, out total);
			Assert.Equal(1, total);
			Assert.Equal("alice", infos["alice"].UserName);
			Assert.Equal(1, profiles.DeleteProfiles(new[] { "alice" }));
			Assert.Null(profiles.GetPropertyValues(Context("alice", true), Properties())["City"].PropertyValue);
		}

		[Fact]
		public void AProfileIsSavedAfterARefusedValue()
		{
			Create("alice", "secret1", "alice@example.org");
			SettingsPropertyValueCollection values = profiles.GetPropertyValues(Context("alice", true), Properties());
			values["Age"].PropertyValue = "many";
			// A string for the int Age makes the save throw InvalidCastException. The next save of
			// 43 must still reach the store.
			Assert.Throws<InvalidCastException>(() => profiles.SetPropertyValues(Context("alice", true), values));
			values = profiles.GetPropertyValues(Context("alice", true), Properties());
			values["Age"].PropertyValue = 43;
			profiles.SetPropertyValues(Context("alice", true), values);
			ObDataCache.Current = new ObDataCache();
			Assert.Equal(43, profiles.GetPropertyValues(Context("alice", true), Properties())["Age"].PropertyValue);
		}

		[Fact]
		public void AnAnonymousProfileIsListedApartAndItsUserIsNoMember()
		{
			Create("alice", "secret1", "alice@example.org");
			foreach (string name in new[] { "alice", "visitor" })
			{
				// alice saves as an authenticated user, visitor as an anonymous one.
				SettingsPropertyValueCollection values = profiles.GetPropertyValues(Context(name, name == "alice"), Properties());
				values["City"].PropertyValue = "Ruse";
				values["Age"].PropertyValue = 30;
				profiles.SetPropertyValues(Context(name, name == "alice"), values);
			}
			SettingsPropertyValueCollection visitor = profiles.GetPropertyValues(Context("visitor", false), Properties());
			Assert.Equal("Ruse", visitor["City"].PropertyValue);
			// Age does not allow anonymous users
			Assert.Equal(0, visitor["Age"].PropertyValue);

			int total;
			// All counts both profiles, Anonymous only visitor, and Authenticated with "A%" only
			// alice. visitor has a profile but no membership user, so the user total stays 1.
			profiles.GetAllProfiles(ProfileAuthenticationOption.All, 0, 10, out total);
			Assert.Equal(2, total);
			Assert.Equal("visitor", profiles.GetAllProfiles(ProfileAuthenticationOption.Anonymous, 0, 10, out total)["visitor"].UserName);
			Assert.Equal(1, total);
			Assert.Equal("alice", profiles.FindProfilesByUserName(ProfileAuthenticationOption.Authenticated, "A%", 0, 10, out total)["alice"].UserName);
			Assert.Equal(1, total);
			Assert.Null(membership.GetUser("visitor", false));
			membership.GetAllUsers(0, 0, out total);
			Assert.Equal(1, total);
		}
	}
}
