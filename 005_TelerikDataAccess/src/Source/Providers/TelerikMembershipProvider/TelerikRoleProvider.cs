/*
 * Keeps ASP.NET roles and their members for one application through the mapper. Initialize gets
 * the application name from TelerikMembershipProvider.Connect and sets ApplicationName, which
 * loads the app object that every other member queries, so Initialize (or setting ApplicationName)
 * must come first. The bulk add and remove methods resolve and check every role and user name
 * before they commit a transaction. A user is in a role when a UsersInRole row is found by the
 * user's and role's ids. Member lists are returned sorted by name, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration.Provider;
using System.Web.Security;
using Norrinex.ORMapper.Base;

namespace Telerik.DataAccess.AspnetProviders
{
	/// <summary>
	/// Role provider on the mapper: the roles of one application (applicationName) in telerik_Roles, their
	/// members in telerik_UsersInRoles. Users are those of the membership provider of the same application.
	/// </summary>
	public class TelerikRoleProvider : RoleProvider
	{
		private string applicationName;
		private Application app;

		public override void Initialize(string name, NameValueCollection config)
		{
			if (String.IsNullOrEmpty(name))
				name = "TelerikRoleProvider";
			// Setting ApplicationName here also fills app, which every later call needs.
			ApplicationName = TelerikMembershipProvider.Connect(name, config);
			// An empty description is replaced. Remove comes first because NameValueCollection.Add
			// would otherwise keep the empty value alongside the new one under the same key.
			if (String.IsNullOrEmpty(config["description"]))
			{
				config.Remove("description");
				config.Add("description", "Role provider on the Norrinex mapper");
			}
			base.Initialize(name, config);
		}

		/// <summary>
		/// The application whose roles the provider keeps; set, it is found or created in telerik_Applications.
		/// </summary>
		public override string ApplicationName
		{
			get { return applicationName; }
			set
			{
				app = Application.GetApplication(value);
				applicationName = value;
			}
		}

		public override void CreateRole(string roleName)
		{
			CheckName(roleName, "roleName");
			// A duplicate name throws instead of creating a second role.
			if (app.GetRole(roleName) != null)
				throw new ProviderException(String.Format("The role {0} already exists.", roleName));
			app.CommitChanges(app.CreateRole(roleName));
		}

		public override bool DeleteRole(string roleName, bool throwOnPopulatedRole)
		{
			Role role = app.GetRole(roleName);
			if (role == null)
				return false;
			// With throwOnPopulatedRole false, a role is deleted even when it has members.
			if (throwOnPopulatedRole && role.Users.Count > 0)
				throw new ProviderException(String.Format("The role {0} has members.", roleName));
			Transaction tran = new Transaction();
			tran.Delete(role);
			tran.Commit();
			return true;
		}

		public override bool RoleExists(string roleName)
		{
			return app.GetRole(roleName) != null;
		}

		public override string[] GetAllRoles()
		{
			List<string> names = new List<string>();
			foreach (Role role in app.GetAllRoles())
				names.Add(role.RoleName);
			return names.ToArray();
		}

		public override string[] GetRolesForUser(string username)
		{
			User user = app.GetUserByName(username);
			// An unknown user gets an empty array rather than an error.
			return user == null ? new string[0] : user.GetRoles();
		}

		public override bool IsUserInRole(string username, string roleName)
		{
			User user = app.GetUserByName(username);
			Role role = app.GetRole(roleName);
			return user != null && role != null && GetLink(user, role) != null;
		}

		public override string[] GetUsersInRole(string roleName)
		{
			if (app.GetRole(roleName) == null)
				throw new ProviderException(String.Format("The role {0} was not found.", roleName));
			GetUsersByRoleQry query = new GetUsersByRoleQry();
			query.Application = app.ApplicationId;
			// The query is given the role name lower-cased: "Editors" is passed as "editors".
			query.RoleName = roleName.ToLower();
			query.LoadAll();
			return UserNames(query);
		}

		/// <summary>
		/// The members of the role whose name is like the pattern (SQL LIKE, case-insensitive).
		/// </summary>
		public override string[] FindUsersInRole(string roleName, string usernameToMatch)
		{
			if (app.GetRole(roleName) == null)
				throw new ProviderException(String.Format("The role {0} was not found.", roleName));
			return UserNames(app.FindUsersInRole(usernameToMatch, roleName));
		}

		public override void AddUsersToRoles(string[] usernames, string[] roleNames)
		{
			Transaction tran = new Transaction();
			// GetRoles and GetUsers throw on the first invalid or unknown name, and GetUsers runs
			// again for each role. Any throw, including an existing link, comes before Commit, so
			// nothing from this call is committed.
			foreach (Role role in GetRoles(roleNames))
				foreach (User user in GetUsers(usernames))
				{
					if (GetLink(user, role) != null)
						throw new ProviderException(String.Format("The user {0} is already in the role {1}.", user.UserName, role.RoleName));
					role.AddUser(user, tran);
				}
			tran.Commit();
		}

		public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames)
		{
			// Links are gathered first, so the deletes run only when every user is in every role.
			List<UsersInRole> links = new List<UsersInRole>();
			foreach (Role role in GetRoles(roleNames))
				foreach (User user in GetUsers(usernames))
				{
					UsersInRole link = GetLink(user, role);
					if (link == null)
						throw new ProviderException(String.Format("The user {0} is not in the role {1}.", user.UserName, role.RoleName));
					links.Add(link);
				}
			Transaction tran = new Transaction();
			foreach (UsersInRole link in links)
				tran.Delete(link);
			tran.Commit();
		}

		private static UsersInRole GetLink(User user, Role role)
		{
			UsersInRole key = new UsersInRole();
			key.UserId = user.UserId;
			key.RoleId = role.RoleId;
			// Loads the link by its key of user id and role id; null means the user is not in the
			// role.
			return (UsersInRole)OdbClass.LoadByPrimaryKey(key);
		}

		private List<Role> GetRoles(string[] roleNames)
		{
			List<Role> roles = new List<Role>();
			foreach (string roleName in roleNames)
			{
				CheckName(roleName, "roleNames");
				Role role = app.GetRole(roleName);
				if (role == null)
					throw new ProviderException(String.Format("The role {0} was not found.", roleName));
				roles.Add(role);
			}
			return roles;
		}

		private List<User> GetUsers(string[] usernames)
		{
			List<User> users = new List<User>();
			foreach (string username in usernames)
			{
				CheckName(username, "usernames");
				User user = app.GetUserByName(username);
				if (user == null)
					throw new ProviderException(String.Format("The user {0} was not found.", username));
				users.Add(user);
			}
			return users;
		}

		private static string[] UserNames(IList<UsersInRole> links)
		{
			List<string> names = new List<string>();
			foreach (UsersInRole link in links)
				names.Add(link.User_lnk.UserName);
			// Sorting ignores case: "bob", "Alice" come back as "Alice", "bob".
			names.Sort(StringComparer.OrdinalIgnoreCase);
			return names.ToArray();
		}

		private static void CheckName(string name, string parameter)
		{
			// Rejects null or empty names, names with leading or trailing spaces (" ann"), names
			// containing a comma ("a,b"), and names longer than 256 characters.
			if (String.IsNullOrEmpty(name) || name.Trim() != name || name.Contains(",") || name.Length > 256)
				throw new ArgumentException(String.Format("'{0}' is not a valid name.", name), parameter);
		}
	}
}
