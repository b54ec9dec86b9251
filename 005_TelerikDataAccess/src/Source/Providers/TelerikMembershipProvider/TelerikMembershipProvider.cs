/*
 * Keeps the ASP.NET membership users of one application in mapper rows, and checks and stores
 * their passwords in the configured format. Initialize must run first: it connects through
 * Connect, reads the settings and sets ApplicationName, which resolves the app object that every
 * other method queries. Creation, password and answer checks, changes and resets all go through
 * Encode with the user's salt. Each change to a stored user happens in a transaction opened by
 * Edit and then committed. Failed password and answer attempts share CountFailure, which can lock
 * a user out, and FindUser and Page leave out the anonymous rows kept by the profile provider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Configuration.Provider;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Security;
using Norrinex.ORMapper.Base;

namespace Telerik.DataAccess.AspnetProviders
{
	/// <summary>
	/// Membership provider on the mapper: the users of one application (applicationName) in telerik_Users.
	/// Passwords are stored in the configured passwordFormat: Hashed (PBKDF2 with a random salt per user,
	/// the default), Encrypted (machine key) or Clear; the password answer is stored the same way.
	/// </summary>
	public class TelerikMembershipProvider : MembershipProvider
	{
		/// <summary>
		/// PBKDF2 iteration count for Hashed passwords. Encode always recomputes with this
		/// constant, so changing it makes existing hashes stop matching.
		/// </summary>
		private const int HashIterations = 10000;
		/// <summary>
		/// Accepts one word, optionally followed by ASC or DESC in any case, such as "Email DESC"
		/// or "UserName". CheckSort rejects anything else before a sort expression reaches a query.
		/// </summary>
		private static readonly Regex SortPattern = new Regex(@"^\s*\w+(\s+(asc|desc))?\s*$", RegexOptions.IgnoreCase);
		/// <summary>
		/// Connection strings whose schema has been upgraded in this process. It is static, so
		/// instances of both providers share it through Connect, which guards it with a lock.
		/// </summary>
		private static readonly HashSet<string> upgraded = new HashSet<string>();
		private string applicationName;
		/// <summary>
		/// The application row resolved by the ApplicationName setter. All user queries and
		/// creations go through it, so it is null until Initialize has run.
		/// </summary>
		private Application app;
		private bool enablePasswordRetrieval, enablePasswordReset, requiresQuestionAndAnswer, requiresUniqueEmail;
		private int maxInvalidPasswordAttempts, passwordAttemptWindow, minRequiredPasswordLength, minRequiredNonAlphanumericCharacters;
		private string passwordStrengthRegularExpression;
		private MembershipPasswordFormat passwordFormat;

		#region Configuration

		/// <summary>
		/// Connects the provider to the mapper: registers the persistent classes, opens the connection string
		/// connectionStringName as the default mapper provider and brings the schema up to date (once per
		/// connection string). Returns the application name of the configuration.
		/// </summary>
		internal static string Connect(string name, NameValueCollection config)
		{
			if (config == null)
				throw new ArgumentNullException("config");
			string connection = config["connectionStringName"];
			if (String.IsNullOrEmpty(connection))
				throw new ProviderException(String.Format("The provider {0} has no connectionStringName.", name));
			// Registers the persistent classes from the assembly of Application before the
			// connection is set.
			DataConnection.Initialize(false, typeof(Application).Assembly);
			OdbDataProvider provider = NorrinexHelper.SetConnection(connection, name);
			// HashSet.Add returns false for a connection string already seen, so a second provider
			// on the same connection skips Upgrade.
			lock (upgraded)
			{
				if (upgraded.Add(connection))
					provider.Upgrade();
			}
			config.Remove("connectionStringName");
			return Telerik.ApplicationHelper.GetApplication(config);
		}

		public override void Initialize(string name, NameValueCollection config)
		{
			// ProviderBase.Initialize rejects an empty name, so a default is supplied.
			if (String.IsNullOrEmpty(name))
				name = "TelerikMembershipProvider";
			// Connect throws for a null config, so config is known to be non-null from here on.
			// The setter also resolves app.
			ApplicationName = Connect(name, config);
			if (String.IsNullOrEmpty(config["description"]))
			{
				config.Remove("description");
				config.Add("description", "Membership provider on the Norrinex mapper");
			}
			// An absent or empty setting keeps the default shown. A present but malformed value,
			// such as "yes" or "five", makes Boolean.Parse or Int32.Parse throw, and Initialize
			// fails.
			enablePasswordRetrieval = GetBool(config, "enablePasswordRetrieval", false);
			enablePasswordReset = GetBool(config, "enablePasswordReset", true);
			requiresQuestionAndAnswer = GetBool(config, "requiresQuestionAndAnswer", true);
			requiresUniqueEmail = GetBool(config, "requiresUniqueEmail", true);
			maxInvalidPasswordAttempts = GetInt(config, "maxInvalidPasswordAttempts", 5);
			passwordAttemptWindow = GetInt(config, "passwordAttemptWindow", 10);
			minRequiredPasswordLength = GetInt(config, "minRequiredPasswordLength", 7);
			minRequiredNonAlphanumericCharacters = GetInt(config, "minRequiredNonalphanumericCharacters", 1);
			passwordStrengthRegularExpression = config["passwordStrengthRegularExpression"];
			// The Regex is built only to check the pattern. An invalid expression throws
			// ArgumentException at start-up instead of at the first password check.
			if (!String.IsNullOrEmpty(passwordStrengthRegularExpression))
				new Regex(passwordStrengthRegularExpression);
			string format = config["passwordFormat"];
			// Parsed case-insensitively, so "hashed" works. An unknown name makes Enum.Parse throw
			// ArgumentException.
			passwordFormat = String.IsNullOrEmpty(format) ? MembershipPasswordFormat.Hashed
				: (MembershipPasswordFormat)Enum.Parse(typeof(MembershipPasswordFormat), format, true);
			// A hash cannot be turned back into the password, so retrieval together with Hashed is
			// refused at start-up.
			if (passwordFormat == MembershipPasswordFormat.Hashed && enablePasswordRetrieval)
				throw new ProviderException("Hashed passwords cannot be retrieved: set enablePasswordRetrieval to false.");
			// The keys read above are removed, so base.Initialize receives only what this method
			// has not consumed.
			foreach (string key in new string[] { "enablePasswordRetrieval", "enablePasswordReset", "requiresQuestionAndAnswer",
				"requiresUniqueEmail", "maxInvalidPasswordAttempts", "passwordAttemptWindow", "minRequiredPasswordLength",
				"minRequiredNonalphanumericCharacters", "passwordStrengthRegularExpression", "passwordFormat" })
				config.Remove(key);
			base.Initialize(name, config);
		}

		/// <summary>
		/// Returns value when the key is absent or empty. Otherwise Boolean.Parse accepts "true" or
		/// "false" in any case and throws on anything else.
		/// </summary>
		internal static bool GetBool(NameValueCollection config, string key, bool value)
		{
			string s = config[key];
			return String.IsNullOrEmpty(s) ? value : Boolean.Parse(s);
		}

		/// <summary>
		/// Returns value when the key is absent or empty. Otherwise "5" gives 5, and text that is
		/// not a number makes Int32.Parse throw.
		/// </summary>
		internal static int GetInt(NameValueCollection config, string key, int value)
		{
			string s = config[key];
			return String.IsNullOrEmpty(s) ? value : Int32.Parse(s);
		}

		/// <summary>
		/// The application whose users the provider keeps; set, it is found or created in telerik_Applications.
		/// </summary>
		public override string ApplicationName
		{
			get { return applicationName; }
			set
			{
				// app is resolved before the name is stored, so if GetApplication throws, both
				// fields keep their old values.
				app = Application.GetApplication(value);
				applicationName = value;
			}
		}

		public override bool EnablePasswordRetrieval { get { return enablePasswordRetrieval; } }
		public override bool EnablePasswordReset { get { return enablePasswordReset; } }
		public override bool RequiresQuestionAndAnswer { get { return requiresQuestionAndAnswer; } }
		public override bool RequiresUniqueEmail { get { return requiresUniqueEmail; } }
		public override int MaxInvalidPasswordAttempts { get { return maxInvalidPasswordAttempts; } }
		public override int PasswordAttemptWindow { get { return passwordAttemptWindow; } }
		public override int MinRequiredPasswordLength { get { return minRequiredPasswordLength; } }
		public override int MinRequiredNonAlphanumericCharacters { get { return minRequiredNonAlphanumericCharacters; } }
		public override string PasswordStrengthRegularExpression { get { return passwordStrengthRegularExpression; } }
		public override MembershipPasswordFormat PasswordFormat { get { return passwordFormat; } }

		#endregion

		#region Users

		public override MembershipUser CreateUser(string username, string password, string email, string passwordQuestion,
			string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status)
		{
			// The checks run in order and the first failing one sets the status. Because && binds
			// tighter than ||, a question or e-mail over 256 characters is refused even when none
			// is required. The null check on password comes first because IsValidPassword iterates
			// over it.
			status = MembershipCreateStatus.Success;
			// Names that are empty, padded with spaces, longer than 256 characters or containing a
			// comma are refused, such as " bob" or "a,b".
			if (String.IsNullOrEmpty(username) || username.Trim() != username || username.Length > 256 || username.Contains(","))
				status = MembershipCreateStatus.InvalidUserName;
			else if (password == null || !IsValidPassword(username, password, true))
				status = MembershipCreateStatus.InvalidPassword;
			else if (requiresQuestionAndAnswer && String.IsNullOrEmpty(passwordQuestion) || passwordQuestion != null && passwordQuestion.Length > 256)
				status = MembershipCreateStatus.InvalidQuestion;
			else if (requiresQuestionAndAnswer && String.IsNullOrEmpty(passwordAnswer))
				status = MembershipCreateStatus.InvalidAnswer;
			else if (requiresUniqueEmail && String.IsNullOrEmpty(email) || email != null && email.Length > 256)
				status = MembershipCreateStatus.InvalidEmail;
			else if (providerUserKey != null && !(providerUserKey is Guid))
				status = MembershipCreateStatus.InvalidProviderUserKey;
			else if (providerUserKey != null && app.GetUserByPrimaryKey((Guid)providerUserKey) != null)
				status = MembershipCreateStatus.DuplicateProviderUserKey;
			else if (FindUser(username) != null)
				status = MembershipCreateStatus.DuplicateUserName;
			else if (requiresUniqueEmail && GetUserNameByEmail(email) != null)
				status = MembershipCreateStatus.DuplicateEmail;
			// No row has been touched when a check fails, so returning null leaves the store as it
			// was.
			if (status != MembershipCreateStatus.Success)
				return null;

			// Each created user gets a fresh salt. It is stored with the password, and the answer
			// and later password changes in SavePassword reuse it.
			string salt = NewSalt();
			string encoded = Encode(password, salt, passwordFormat);
			// The answer is trimmed and lower-cased before encoding, so " Blue " later matches
			// "blue" in CheckAnswer. A null or empty answer is stored as given.
			string answer = String.IsNullOrEmpty(passwordAnswer) ? passwordAnswer : Encode(passwordAnswer.Trim().ToLower(), salt, passwordFormat);
			// Under Hashed the 32 derived bytes give 44 Base64 characters, so only an Encrypted or
			// Clear value can exceed 128.
			if (encoded.Length > 128)
				status = MembershipCreateStatus.InvalidPassword;
			else if (answer != null && answer.Length > 128)
				status = MembershipCreateStatus.InvalidAnswer;
			if (status != MembershipCreateStatus.Success)
				return null;

			// An anonymous user of the profile provider becomes a member
			User user = app.GetUserByName(username);
			// The transaction either creates the new row or joins the existing one, then commits
			// all the fields together. On any failure it rolls back and rethrows.
			Transaction tran = new Transaction();
			try
			{
				// A row found here can only be an anonymous one, because FindUser above returned
				// null for every member of this name.
				if (user == null)
				{
					user = app.CreateUser(username);
					// A Guid supplied by the caller becomes the key. Otherwise UserId stays as
					// app.CreateUser left it.
					if (providerUserKey != null)
						user.UserId = (Guid)providerUserKey;
					OdbClass.Create(user, tran);
				}
				else
					tran.Join(user);
				DateTime now = DateTime.Now;
				// Clearing IsAnonymous is what makes FindUser, Page and GetNumberOfUsersOnline
				// treat the row as a member.
				user.IsAnonymous = false;
				user.SetPassword(encoded, salt, passwordFormat);
				user.SetPasswordQuestion(passwordQuestion, answer);
				user.Email = email;
				user.IsApproved = isApproved;
				user.IsLockedOut = false;
				user.LastActivityDate = user.LastLoginDate = user.LastPasswordChangedDate = now;
				tran.Commit();
			}
			catch (Exception)
			{
				tran.Rollback();
				throw;
			}
			return user.GetMembershipUser(Name);
		}

		public override bool DeleteUser(string username, bool deleteAllRelatedData)
		{
			// Roles, profile and membership are parts of the user row: they go with it
			User user = app.GetUserByName(username);
			// Unlike FindUser, this lookup also finds anonymous users, so their rows can be
			// deleted here too.
			if (user == null)
				return false;
			Transaction tran = new Transaction();
			tran.Delete(user);
			tran.Commit();
			return true;
		}

		public override MembershipUser GetUser(string username, bool userIsOnline)
		{
			return GetUser(FindUser(username), userIsOnline);
		}

		public override MembershipUser GetUser(object providerUserKey, bool userIsOnline)
		{
			if (providerUserKey == null)
				throw new ArgumentNullException("providerUserKey");
			if (!(providerUserKey is Guid))
				throw new ArgumentException("The provider user key must be a Guid.", "providerUserKey");
			User user = app.GetUserByPrimaryKey((Guid)providerUserKey);
			// An anonymous user, or a user of another application, is treated as not found, so the
			// key of a foreign user gives null.
			return GetUser(user == null || user.IsAnonymous || user.ApplicationId != app.ApplicationId ? null : user, userIsOnline);
		}

		private MembershipUser GetUser(User user, bool userIsOnline)
		{
			if (user == null)
				return null;
			// Being online writes LastActivityDate in its own committed transaction, and that
			// value is what GetNumberOfUsersOnline counts.
			if (userIsOnline)
			{
				Transaction tran = Edit(user);
				user.LastActivityDate = DateTime.Now;
				tran.Commit();
			}
			return user.GetMembershipUser(Name);
		}

		public override string GetUserNameByEmail(string email)
		{
			if (email == null)
				return null;
			// Each candidate is checked again for an exact lower-cased match and for membership.
			// The first member whose e-mail equals the given one, ignoring case, wins, and a LIKE
			// wildcard in email matches only itself.
			foreach (User user in app.FindUsersByEmail(email.ToLower(), null))
				if (!user.IsAnonymous && user.LoweredEmail == email.ToLower())
					return user.UserName;
			return null;
		}

		public override void UpdateUser(MembershipUser user)
		{
			if (user == null)
				throw new ArgumentNullException("user");
			User stored = FindUser(user.UserName);
			if (stored == null)
				throw new ProviderException(String.Format("The user {0} was not found.", user.UserName));
			// When unique e-mails are required, the update fails only if another member, compared
			// by name ignoring case, already holds the address. The user's own address passes.
			string other = requiresUniqueEmail ? GetUserNameByEmail(user.Email) : null;
			if (other != null && String.Compare(other, user.UserName, true) != 0)
				throw new ProviderException(String.Format("The e-mail {0} is already in use.", user.Email));
			Transaction tran = Edit(stored);
			// Only these fields are copied. The name, password, question, lockout state and
			// failure counters stay as stored.
			stored.Email = user.Email;
			stored.Comment = user.Comment;
			stored.IsApproved = user.IsApproved;
			stored.LastLoginDate = user.LastLoginDate;
			stored.LastActivityDate = user.LastActivityDate;
			tran.Commit();
		}

		public override bool UnlockUser(string userName)
		{
			User user = FindUser(userName);
			if (user == null)
				return false;
			Transaction tran = Edit(user);
			user.IsLockedOut = false;
			// Both failure counters and windows are cleared, so the next failure starts a fresh
			// window in CountFailure.
			user.FailedPasswordAttemptCount = user.FailedPasswordAnswerAttemptCount = 0;
			user.FailedPasswordAttemptWindowStart = user.FailedPasswordAnswerAttemptWindowStart = user.LastLockoutDate = DateTime.MinValue;
			tran.Commit();
			return true;
		}

		public override int GetNumberOfUsersOnline()
		{
			int count = 0;
			// Counts users active within Membership.UserIsOnlineTimeWindow minutes of now. With
			// 15, that is everyone active in the last quarter-hour, and anonymous profile users
			// are not counted.
			foreach (User user in app.GetUsersByActivity(DateTime.Now.AddMinutes(-Membership.UserIsOnlineTimeWindow)))
				if (!user.IsAnonymous)
					count++;
			return count;
		}

		#endregion

		#region Lists

		/// <summary>
		/// One page of all users, by name; pageSize 0 gives only the total.
		/// </summary>
		public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords)
		{
			// The first row is pageIndex * pageSize, so page 2 with a page size of 10 starts at
			// row 20.
			return GetAllUsers(PageStart(pageIndex, pageSize), pageSize, null, out totalRecords);
		}

		/// <summary>
		/// One page of the users whose name is like the pattern (SQL LIKE, case-insensitive), by name.
		/// </summary>
		public override MembershipUserCollection FindUsersByName(string usernameToMatch, int pageIndex, int pageSize, out int totalRecords)
		{
			return FindUsersByName(usernameToMatch, PageStart(pageIndex, pageSize), pageSize, null, out totalRecords);
		}

		/// <summary>
		/// One page of the users whose e-mail is like the pattern (SQL LIKE, case-insensitive), by name.
		/// </summary>
		public override MembershipUserCollection FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize, out int totalRecords)
		{
			return FindUsersByEmail(emailToMatch, PageStart(pageIndex, pageSize), pageSize, null, out totalRecords);
		}

		/// <summary>
		/// maxRows users from the row from on, in the order of sortExpr ("Email DESC"; by name when empty).
		/// </summary>
		public MembershipUserCollection GetAllUsers(int from, int maxRows, string sortExpr, out int totalRows)
		{
			return Page(app.GetAllUsers(CheckSort(sortExpr)), from, maxRows, out totalRows);
		}

		public MembershipUserCollection FindUsersByName(string usernameToMatch, int from, int maxRows, string sortExpr, out int totalRows)
		{
			// The pattern is lower-cased before the query, so a null usernameToMatch throws on
			// ToLower.
			return Page(app.FindUsersByName(usernameToMatch.ToLower(), CheckSort(sortExpr)), from, maxRows, out totalRows);
		}

		public MembershipUserCollection FindUsersByEmail(string emailToMatch, int from, int maxRows, string sortExpr, out int totalRows)
		{
			return Page(app.FindUsersByEmail(emailToMatch.ToLower(), CheckSort(sortExpr)), from, maxRows, out totalRows);
		}

		/// <summary>
		/// maxRows users of the role from the row from on, in the order of sortExpr.
		/// </summary>
		public MembershipUserCollection GetUsersInRole(string roleName, int from, int maxRows, string sortExpr, out int totalRows)
		{
			GetUsersByRoleQry query = new GetUsersByRoleQry();
			query.Application = app.ApplicationId;
			query.RoleName = roleName.ToLower();
			// All links of the role are loaded first, then sorted and paged in memory.
			query.LoadAll();
			List<User> users = new List<User>();
			foreach (UsersInRole link in query)
				users.Add(link.User_lnk);
			// An empty sort means "UserName". "Email DESC" splits into Email and DESC. With extra
			// inner spaces, "Email  DESC" gives an empty middle part, but the first and last parts
			// are still the ones read.
			string[] sort = (String.IsNullOrEmpty(CheckSort(sortExpr)) ? "UserName" : sortExpr).Trim().Split(' ');
			// The property is looked up by exact name through TypeDescriptor, so "email" is not
			// found and throws.
			PropertyDescriptor property = TypeDescriptor.GetProperties(typeof(User))[sort[0]];
			if (property == null)
				throw new ArgumentException(String.Format("Users have no property {0}.", sort[0]), "sortExpr");
			// A direction of -1 reverses every comparison. ASC, or no direction, sorts ascending.
			int direction = sort[sort.Length - 1].ToUpper() == "DESC" ? -1 : 1;
			// Comparer.Default compares through IComparable and puts null values first in
			// ascending order.
			users.Sort(delegate(User a, User b) { return direction * Comparer.Default.Compare(property.GetValue(a), property.GetValue(b)); });
			return Page(users, from, maxRows, out totalRows);
		}

		private static int PageStart(int pageIndex, int pageSize)
		{
			if (pageIndex < 0)
				throw new ArgumentException("The page index cannot be negative.", "pageIndex");
			if (pageSize < 0)
				throw new ArgumentException("The page size cannot be negative.", "pageSize");
			// The product is taken in long and capped, so page 300000 with a page size of 10000
			// starts at int.MaxValue instead of overflowing to a negative row.
			return (int)Math.Min(int.MaxValue, (long)pageIndex * pageSize);
		}

		private static string CheckSort(string sortExpr)
		{
			if (!String.IsNullOrEmpty(sortExpr) && !SortPattern.IsMatch(sortExpr))
				throw new ArgumentException(String.Format("{0} is not a sort expression.", sortExpr), "sortExpr");
			return sortExpr;
		}

		/// <summary>
		/// The members (not the anonymous users) of the list from the row from on, at most maxRows of them
		/// (none for 0), and their total.
		/// </summary>
		private MembershipUserCollection Page(IEnumerable<User> users, int from, int maxRows, out int totalRows)
		{
			if (from < 0 || maxRows < 0)
				throw new ArgumentException("The rows to skip and to take cannot be negative.");
			MembershipUserCollection result = new MembershipUserCollection();
			totalRows = 0;
			foreach (User user in users)
			{
				if (user.IsAnonymous)
					continue;
				// totalRows counts the members seen so far and also serves as their row index.
				// With from 20 and maxRows 10, members 20 to 29 are added, and counting goes on to
				// the end so the total covers every member.
				if (totalRows >= from && totalRows - from < maxRows)
					result.Add(user.GetMembershipUser(Name));
				totalRows++;
			}
			return result;
		}

		#endregion

		#region Passwords

		public override bool ValidateUser(string username, string password)
		{
			User user = FindUser(username);
			// An unapproved user fails before the password is checked, so the attempt is neither
			// counted as a failure nor recorded as a login.
			return user != null && user.IsApproved && CheckPassword(user, password, true);
		}

		public override bool ChangePassword(string username, string oldPassword, string newPassword)
		{
			User user = FindUser(username);
			// CheckPassword is called with login false, so a wrong old password still counts
			// towards lockout.
			if (user == null || !CheckPassword(user, oldPassword, false))
				return false;
			// The rules are checked only after the old password is confirmed. A ValidatingPassword
			// handler can make this throw its own exception instead.
			if (!IsValidPassword(username, newPassword, false))
				throw new ArgumentException("The new password does not meet the password rules.", "newPassword");
			SavePassword(user, newPassword);
			return true;
		}

		public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer)
		{
			User user = FindUser(username);
			if (user == null || !CheckPassword(user, password, false))
				return false;
			if (requiresQuestionAndAnswer && (String.IsNullOrEmpty(newPasswordQuestion) || String.IsNullOrEmpty(newPasswordAnswer)))
				throw new ArgumentException("A password question and answer are required.");
			Transaction tran = Edit(user);
			// The answer is encoded with the user's stored salt and format rather than the
			// configured format, matching what CheckAnswer recomputes.
			user.SetPasswordQuestion(newPasswordQuestion, String.IsNullOrEmpty(newPasswordAnswer) ? newPasswordAnswer
				: Encode(newPasswordAnswer.Trim().ToLower(), user.PasswordSalt, user.PasswordFormat));
			tran.Commit();
			return true;
		}

		public override string GetPassword(string username, string answer)
		{
			if (!enablePasswordRetrieval)
				throw new NotSupportedException("Password retrieval is not enabled.");
			User user = CheckAnswer(username, answer);
			// This is checked per user because a user's stored format can differ from the
			// configured one. SavePassword keeps each user's own format.
			if (user.PasswordFormat == MembershipPasswordFormat.Hashed)
				throw new ProviderException("A hashed password cannot be retrieved.");
			return Decode(user.Password, user.PasswordSalt, user.PasswordFormat);
		}

		public override string ResetPassword(string username, string answer)
		{
			if (!enablePasswordReset)
				throw new NotSupportedException("Password reset is not enabled.");
			User user = CheckAnswer(username, answer);
			string password = NewPassword();
			// The generated password still goes through the rules and the ValidatingPassword
			// handlers. A strength expression it does not meet makes the reset throw before
			// anything is saved.
			if (!IsValidPassword(username, password, false))
				throw new ProviderException("The generated password does not meet the password rules.");
			// The password is saved with the user's salt and format, and the caller receives it in
			// clear.
			SavePassword(user, password);
			return password;
		}

		/// <summary>
		/// The user, when the password answer is right (or none is required); throws otherwise.
		/// </summary>
		private User CheckAnswer(string username, string answer)
		{
			User user = FindUser(username);
			if (user == null)
				throw new ProviderException(String.Format("The user {0} was not found.", username));
			if (user.IsLockedOut)
				throw new MembershipPasswordException("The user is locked out.");
			// Without a required answer, nothing is compared and no attempt is counted.
			if (!requiresQuestionAndAnswer)
				return user;
			// Uses the same normalization as at creation: the answer is trimmed, lower-cased and
			// encoded with the user's salt and format. A null answer is simply wrong.
			bool right = answer != null && user.PasswordAnswer == Encode(answer.Trim().ToLower(), user.PasswordSalt, user.PasswordFormat);
			// Every checked answer is recorded and committed before the result is acted on, so a
			// wrong answer is counted before the exception is thrown.
			Transaction tran = Edit(user);
			DateTime windowStart = user.FailedPasswordAnswerAttemptWindowStart;
			int count = user.FailedPasswordAnswerAttemptCount;
			user.FailedPasswordAnswerAttemptCount = CountFailure(user, right, ref windowStart, count);
			user.FailedPasswordAnswerAttemptWindowStart = windowStart;
			tran.Commit();
			if (!right)
				throw new MembershipPasswordException("The password answer is wrong.");
			return user;
		}

		/// <summary>
		/// Whether the password is the user's. A failure counts towards the lockout; a success on login
		/// records the login.
		/// </summary>
		private bool CheckPassword(User user, string password, bool login)
		{
			// A locked-out user fails without the attempt being counted.
			if (user.IsLockedOut)
				return false;
			bool right = password != null && user.Password == Encode(password, user.PasswordSalt, user.PasswordFormat);
			// A right password outside login, with no failures to reset, needs no write.
			if (right && !login && user.FailedPasswordAttemptCount == 0)
				return true;
			Transaction tran = Edit(user);
			DateTime windowStart = user.FailedPasswordAttemptWindowStart;
			// A right password resets the count and the window. A wrong one may lock the user in
			// CountFailure, and either result is committed here.
			user.FailedPasswordAttemptCount = CountFailure(user, right, ref windowStart, user.FailedPasswordAttemptCount);
			user.FailedPasswordAttemptWindowStart = windowStart;
			if (right && login)
				user.LastLoginDate = user.LastActivityDate = DateTime.Now;
			tran.Commit();
			return right;
		}

		/// <summary>
		/// The failure count after an attempt: reset by a success, restarted when the attempt window is over;
		/// at maxInvalidPasswordAttempts the user is locked out.
		/// </summary>
		private int CountFailure(User user, bool right, ref DateTime windowStart, int count)
		{
			if (right)
			{
				windowStart = DateTime.MinValue;
				return 0;
			}
			DateTime now = DateTime.Now;
			// With a window of 10 and a limit of 5, failures at minutes 0, 2, 4 and 6 count 1 to 4
			// from the first, and a fifth at minute 8 locks the user. After a first failure at
			// minute 0, another at minute 12 restarts the count at 1 with a new window.
			if (count == 0 || now > windowStart.AddMinutes(passwordAttemptWindow))
			{
				windowStart = now;
				count = 0;
			}
			// The lock comes on the attempt that reaches the limit. With a limit of 0 or less, the
			// first failure locks.
			if (++count >= maxInvalidPasswordAttempts)
			{
				user.IsLockedOut = true;
				user.LastLockoutDate = now;
			}
			return count;
		}

		/// <summary>
		/// Stores a new password in the user's format, with the user's salt (which the stored answer uses too).
		/// </summary>
		private void SavePassword(User user, string password)
		{
			Transaction tran = Edit(user);
			user.SetPassword(Encode(password, user.PasswordSalt, user.PasswordFormat), user.PasswordSalt, user.PasswordFormat);
			tran.Commit();
		}

		/// <summary>
		/// Whether a new password meets the length, non-alphanumeric and expression rules and the
		/// ValidatingPassword handlers accept it.
		/// </summary>
		private bool IsValidPassword(string username, string password, bool isNewUser)
		{
			int nonAlphanumeric = 0;
			// Every character that is not a letter or digit counts, so "abc!12#" has 2.
			foreach (char c in password)
				if (!Char.IsLetterOrDigit(c))
					nonAlphanumeric++;
			if (password.Length < minRequiredPasswordLength || nonAlphanumeric < minRequiredNonAlphanumericCharacters
				|| !String.IsNullOrEmpty(passwordStrengthRegularExpression) && !Regex.IsMatch(password, passwordStrengthRegularExpression))
				return false;
			ValidatePasswordEventArgs e = new ValidatePasswordEventArgs(username, password, isNewUser);
			OnValidatingPassword(e);
			// A handler that cancels with FailureInformation makes this throw that exception.
			// Cancelling without it just returns false.
			if (e.Cancel && e.FailureInformation != null)
				throw e.FailureInformation;
			return !e.Cancel;
		}

		private static string NewSalt()
		{
			// Sixteen random bytes give 24 Base64 characters, which Encode and Decode turn back
			// into bytes.
			byte[] salt = new byte[16];
			new RNGCryptoServiceProvider().GetBytes(salt);
			return Convert.ToBase64String(salt);
		}

		private string NewPassword()
		{
			const string letters = "abcdefghijkmnopqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ23456789", signs = "!@#$%*-_+=?";
			// The password has at least 14 characters. The first
			// minRequiredNonAlphanumericCharacters positions take signs and the rest take letters
			// and digits, each chosen by a random byte modulo the alphabet size; byte 200 with 11
			// signs picks signs[2].
			byte[] random = new byte[Math.Max(14, minRequiredPasswordLength)];
			new RNGCryptoServiceProvider().GetBytes(random);
			StringBuilder password = new StringBuilder();
			for (int i = 0; i < random.Length; i++)
				password.Append(i < minRequiredNonAlphanumericCharacters ? signs[random[i] % signs.Length] : letters[random[i] % letters.Length]);
			return password.ToString();
		}

		/// <summary>
		/// The stored form of a password (or answer) in the format, with the user's salt.
		/// </summary>
		private string Encode(string password, string salt, MembershipPasswordFormat format)
		{
			switch (format)
			{
				case MembershipPasswordFormat.Hashed:
					// PBKDF2 through Rfc2898DeriveBytes with the salt bytes and HashIterations
					// yields 32 bytes in Base64. The same inputs always give the same text, which
					// the equality checks rely on.
					return Convert.ToBase64String(new Rfc2898DeriveBytes(password, Convert.FromBase64String(salt), HashIterations).GetBytes(32));
				case MembershipPasswordFormat.Encrypted:
					// The salt bytes are put before the UTF-16 password, and the whole is
					// encrypted by MembershipProvider.EncryptPassword. Decode later skips the same
					// number of leading bytes.
					byte[] saltBytes = Convert.FromBase64String(salt), passwordBytes = Encoding.Unicode.GetBytes(password);
					byte[] all = new byte[saltBytes.Length + passwordBytes.Length];
					saltBytes.CopyTo(all, 0);
					passwordBytes.CopyTo(all, saltBytes.Length);
					return Convert.ToBase64String(EncryptPassword(all));
				// Clear, and any other value, is stored as given.
				default:
					return password;
			}
		}

		private string Decode(string stored, string salt, MembershipPasswordFormat format)
		{
			if (format != MembershipPasswordFormat.Encrypted)
				return stored;
			byte[] all = DecryptPassword(Convert.FromBase64String(stored));
			// The salt length is recomputed from the Base64 salt, for example 16 bytes, and that
			// many bytes are skipped before the UTF-16 text is read.
			int saltLength = Convert.FromBase64String(salt).Length;
			return Encoding.Unicode.GetString(all, saltLength, all.Length - saltLength);
		}

		#endregion

		/// <summary>
		/// The member of the name; null for an unknown name or an anonymous user.
		/// </summary>
		private User FindUser(string username)
		{
			if (String.IsNullOrEmpty(username))
				return null;
			User user = app.GetUserByName(username);
			return user == null || user.IsAnonymous ? null : user;
		}

		/// <summary>
		/// A transaction in which the object can be changed.
		/// </summary>
		internal static Transaction Edit(IOdbClass obj)
		{
			// Callers change the object's fields after this returns and then commit.
			Transaction tran = new Transaction();
			tran.Join(obj);
			return tran;
		}
	}
}
