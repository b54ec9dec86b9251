/*
 * Works on users and roles through one membership provider and one role provider, chosen by name
 * at construction. If no name is given it uses the configured CMS provider name, and falls back to
 * the platform defaults for any name that is not registered. Paged user queries use the provider's
 * own paging when it is a TelerikMembershipProvider. Otherwise they fetch every match, sort by a
 * property named in the sort expression and cut out the requested page in memory. Role changes
 * check that the role feature is enabled, then mark the current request's cached RolePrincipal
 * dirty when the change concerns that user. Static members read the current principal from the
 * HTTP request or the thread, and Default lazily keeps one shared instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.Security;
using Telerik.Utilities.Constraints;
using Telerik.Security.Configuration;
using Telerik.DataAccess.AspnetProviders;
using System.Security.Principal;
using Telerik.Utilities;
using System.Collections;
using Telerik.Utilities.Reflection;
using System.Web;
using System.Threading;
using System.Web.Hosting;
using System.Security.Permissions;

namespace Telerik.Security {
    public class UserManager {

        /// <summary>
        /// Filled on the first read of Default and reused after that.
        /// </summary>
        private static UserManager _default = null;

        /// <summary>
        /// Set once by the constructor and used by every membership call.
        /// </summary>
        private MembershipProvider membershipProvider;

        /// <summary>
        /// Set once by the constructor and read through the RoleProvider property, which first
        /// checks that roles are enabled.
        /// </summary>
        private RoleProvider roleProvider;

        // Mono's RolePrincipal is no ClaimsPrincipal (as .NET 4.5's is): its Identity and IsInRole are called
        // through IPrincipal, where the calls compiled against ClaimsPrincipal's would crash the runtime
        public UserManager()
            : this(string.Empty) {
        }

        /// <summary>
        /// Cached total number of users. A negative value means unknown, which makes
        /// GetAllUsersCount ask the provider again.
        /// </summary>
        private int usersCount = -1;

        /// <summary>
        /// An empty name is replaced with the configured CMS provider name. A name with no
        /// registered provider falls back to the default membership or role provider, each chosen
        /// on its own, so one may be the named provider while the other is the default.
        /// </summary>
        public UserManager(string providerName) {
            if (string.IsNullOrEmpty(providerName)) {
                providerName = ConfigHelper.Handler.CmsProvidersName;
            }

            if (!string.IsNullOrEmpty(providerName)) {
                membershipProvider = Membership.Providers[providerName];
                if (membershipProvider == null) {
                    membershipProvider = Membership.Provider;
                }

                roleProvider = Roles.Providers[providerName];
                if (roleProvider == null) {
                    roleProvider = Roles.Provider;
                }
            } else {
                membershipProvider = Membership.Provider;
                roleProvider = Roles.Provider;
            }
        }

        /// <summary>
        /// Requests a one-user page only to get the total count through the out parameter. The
        /// count is then kept until a later call adjusts or replaces it.
        /// </summary>
        public int GetAllUsersCount() {
            if (usersCount < 0) {
                this.MembershipProvider.GetAllUsers(0, 1, out usersCount);
            }
            return usersCount;
        }

        public MembershipUser CreateUser(string username, string password) {
            return CreateUser(username, password, null);
        }

        /// <summary>
        /// Turns the status-returning overload into an exception that carries the failure status,
        /// so callers of this overload never get null.
        /// </summary>
        public MembershipUser CreateUser(string username, string password, string email) {
            MembershipCreateStatus status;
            MembershipUser user = CreateUser(username, password, email, null, null, true, out status);
            if (user == null) {
                throw new MembershipCreateUserException(status);
            }
            return user;
        }

        public MembershipUser CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, out MembershipCreateStatus status) {
            return CreateUser(username, password, email, passwordQuestion, passwordAnswer, isApproved, null, out status);
        }

        public MembershipUser CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status) {
            MembershipUser user = this.MembershipProvider.CreateUser(username,
                password, email, passwordQuestion,
                passwordAnswer, isApproved, providerUserKey, out status);

            // as MembershipProvider.CreateUser, the overloads with a status give it instead of throwing
            if (user == null) {
                return null;
            }

            // The cached count is adjusted only once it is known; while unknown it stays negative
            // and is read fresh next time.
            if (usersCount >= 0) usersCount++;
            return user;
        }

        public bool DeleteUser(string username) {
            // The constraint runs before the provider is called, so a rejected deletion changes
            // nothing. The provider is asked to remove the user's related data as well.
            Constraints.Enforce(new NotDeletingUnrestrictedUserConstraint(username, this.RoleProvider));

            if (this.MembershipProvider.DeleteUser(username, true)) {
                // Decremented even while the count is unknown; the value then stays negative and
                // is still reloaded on the next count.
                usersCount--;
                return true;
            }
            return false;
        }

        /// <summary>
        /// from is the zero-based index of the first user and maxRows is the page size; both are
        /// checked before any provider call. Without native paging all users are loaded, and only a
        /// result of two or more is sorted and sliced, so zero or one user is returned as is.
        /// Example: with 25 users, from 20 and maxRows 10 return users 20 to 24, with totalRows 25.
        /// </summary>
        public MembershipUserCollection GetAllUsers(int from, int maxRows, string sortExpr, out int totalRows) {
            if (from < 0) {
                throw new ArgumentException("from");
            }

            if (maxRows < 1) {
                throw new ArgumentException("maxRows");
            }

            MembershipUserCollection users;
            if (this.MembershipProvider is TelerikMembershipProvider) {
                users = ((TelerikMembershipProvider)this.MembershipProvider).GetAllUsers(from, maxRows, sortExpr, out totalRows);
            } else {
                users = MembershipProvider.GetAllUsers(0, int.MaxValue, out totalRows);
                if (users.Count > 1) {
                    users = GetRange(GetSortedList(users, sortExpr), from, maxRows);
                }
            }

            // totalRows here counts every user, so it also refreshes the cached count used by
            // GetAllUsersCount.
            this.usersCount = totalRows;
            return users;
        }

        /// <summary>
        /// Same paging rules as GetAllUsers, but totalRows counts only the matches and is not
        /// cached.
        /// </summary>
        public MembershipUserCollection FindUsersByName(string usernameToMatch, int from, int maxRows, string sortExpr, out int totalRows) {
            if (from < 0) {
                throw new ArgumentException("from");
            }

            if (maxRows < 1) {
                throw new ArgumentException("maxRows");
            }

            if (this.MembershipProvider is TelerikMembershipProvider) {
                return ((TelerikMembershipProvider)this.MembershipProvider).FindUsersByName(usernameToMatch, from, maxRows, sortExpr, out totalRows);
            } else {
                MembershipUserCollection users = MembershipProvider.FindUsersByName(usernameToMatch, 0, int.MaxValue, out  totalRows);
                if (users.Count > 1) {
                    return GetRange(GetSortedList(users, sortExpr), from, maxRows);
                } else
                    return users;
            }
        }

        /// <summary>
        /// <seealso cref="MembershipProvider.FindUsersByEmail(string, int, int, out int)"/>
        /// </summary>
        public MembershipUserCollection FindUsersByEmail(string emailToMatch, int from, int maxRows, string sortExpr, out int totalRows) {
            if (from < 0) {
                throw new ArgumentException("from");
            }

            if (maxRows < 1) {
                throw new ArgumentException("maxRows");
            }

            if (this.MembershipProvider is TelerikMembershipProvider) {
                return ((TelerikMembershipProvider)this.MembershipProvider).FindUsersByEmail(emailToMatch, from, maxRows, sortExpr, out totalRows);
            } else {
                MembershipUserCollection users = MembershipProvider.FindUsersByEmail(emailToMatch, 0, int.MaxValue, out  totalRows);
                if (users.Count > 1) {
                    return GetRange(GetSortedList(users, sortExpr), from, maxRows);
                } else
                    return users;
            }
        }

        /// <summary>
        /// Without native paging, the role provider supplies the user names and each user is loaded
        /// with a separate GetUser call. totalRows is the number of names found.
        /// </summary>
        public MembershipUserCollection GetUsersInRole(string roleName, int from, int maxRows, string sortExpr, out int totalRows) {
            if (from < 0) {
                throw new ArgumentException("from");
            }

            if (maxRows < 1) {
                throw new ArgumentException("maxRows");
            }

            if (this.MembershipProvider is TelerikMembershipProvider) {
                return ((TelerikMembershipProvider)this.MembershipProvider).GetUsersInRole(roleName, from, maxRows, sortExpr, out totalRows);
            } else {
                MembershipUserCollection users = new MembershipUserCollection();
                string[] usernames = this.GetUsersInRole(roleName);
                foreach (string username in usernames) {
                    MembershipUser user = GetUser(username);
                    users.Add(user);
                }

                totalRows = users.Count;
                if (users.Count > 1) {
                    return GetRange(GetSortedList(users, sortExpr), from, maxRows);
                } else
                    return users;
            }
        }

        #region MembershipProvider
        public int GetNumberOfUsersOnline() {
            return this.MembershipProvider.GetNumberOfUsersOnline();
        }

        /// <summary>
        /// Uses the current principal's name and tells the provider the user is online.
        /// </summary>
        public MembershipUser GetUser() {
            return this.GetUser(this.GetCurrentUserName(), true);
        }

        public MembershipUser GetUser(bool userIsOnline) {
            return GetUser(this.GetCurrentUserName(), userIsOnline);
        }

        public MembershipUser GetUser(object providerUserKey) {
            return this.GetUser(providerUserKey, false);
        }

        public MembershipUser GetUser(string username) {
            return this.GetUser(username, false);
        }

        /// <summary>
        /// A null key is rejected here rather than passed on to the provider.
        /// </summary>
        public MembershipUser GetUser(object providerUserKey, bool userIsOnline) {
            if (providerUserKey == null) {
                throw new ArgumentNullException("providerUserKey");
            }
            return this.MembershipProvider.GetUser(providerUserKey, userIsOnline);
        }

        public MembershipUser GetUser(string username, bool userIsOnline) {
            return this.MembershipProvider.GetUser(username, userIsOnline);
        }

        public string GetUserNameByEmail(string emailToMatch) {
            return this.MembershipProvider.GetUserNameByEmail(emailToMatch);
        }

        public void UpdateUser(MembershipUser user) {
            // A null user is rejected before the provider is called.
            if (user == null) {
                throw new ArgumentNullException("user");
            }

            this.MembershipProvider.UpdateUser(user);
        }

        public bool ValidateUser(string username, string password) {
            return this.MembershipProvider.ValidateUser(username, password);
        }
        #endregion

        #region RoleProvider

        /// <summary>
        /// After the provider call, the current principal may be a RolePrincipal of the same
        /// provider with a cached role list. If its name matches any of the given users, ignoring
        /// case, it is marked dirty so its roles are reloaded instead of read from the stale cache.
        /// </summary>
        public void AddUsersToRole(string[] usernames, string roleName) {
            EnsureEnabled();
            RoleProvider.AddUsersToRoles(usernames, new string[] { roleName });

            try {
                RolePrincipal cachedUser = (GetCurrentUser() as RolePrincipal);
                if (cachedUser != null && cachedUser.ProviderName == RoleProvider.Name && cachedUser.IsRoleListCached) {
                    foreach (string username in usernames) {
                        if (((IPrincipal)cachedUser).Identity.Name.Equals(username, StringComparison.OrdinalIgnoreCase)) {
                            cachedUser.SetDirty();
                            break;
                        }
                    }
                }
            } catch {
                // Deliberately swallow exceptions . 
                // Currently we don't trap the "Providers within Providers" scenario 
                // where AddUsersToRoles is called on a provider which is not the current 
                // provider for the RolePrincipal. This causes the RolePrincipal to not 
                // reflect the current state of the providers.
            }
        }

        /// <summary>
        /// Same cache refresh rule as AddUsersToRole, applied for several roles at once.
        /// </summary>
        public void AddUsersToRoles(string[] usernames, string[] roleNames) {
            EnsureEnabled();
            RoleProvider.AddUsersToRoles(usernames, roleNames);
            try {
                RolePrincipal cachedUser = (GetCurrentUser() as RolePrincipal);
                if (cachedUser != null && cachedUser.ProviderName == RoleProvider.Name && cachedUser.IsRoleListCached) {
                    foreach (string username in usernames) {
                        if (((IPrincipal)cachedUser).Identity.Name.Equals(username, StringComparison.OrdinalIgnoreCase)) {
                            cachedUser.SetDirty();
                            break;
                        }
                    }
                }
            } catch {
                // Deliberately swallow exceptions . 
                // Currently we don't trap the "Providers within Providers" scenario 
                // where AddUsersToRoles is called on a provider which is not the current 
                // provider for the RolePrincipal. This causes the RolePrincipal to not 
                // reflect the current state of the providers.
            }
        }

        public void AddUserToRole(string username, string roleName) {
            EnsureEnabled();
            RoleProvider.AddUsersToRoles(new string[] { username }, new string[] { roleName });

            // As of ASP.NET 2.0 SP1, we should clear out the user's identity for 
            // the role cache set by the RolePrincipal. So, in the following edge-case:
            //      1. You select a user from the drop down to add to the roles
            //      2. You "change your mind" and then select "No member(s) will be added." 
            //      3. You click Add to Roles.
            // ... the user would remain in the target role since RolePrincipal cached the fact 
            // that they were in the target role. Fortunately, this case can be detected and fixed 
            // fairly easily by refreshing the Principal's "identity for role" cache:
            try {
                RolePrincipal cachedUser = (GetCurrentUser() as RolePrincipal);
                if (cachedUser != null && cachedUser.ProviderName == RoleProvider.Name) {
                    if (cachedUser.IsRoleListCached && ((IPrincipal)cachedUser).Identity.Name.Equals(username, StringComparison.OrdinalIgnoreCase)) {
                        cachedUser.SetDirty();
                    }
                }
            } catch {
                // Deliberately swallow exceptions . 
                // Currently we don't trap the "Providers within Providers" scenario 
                // where AddUsersToRoles is called on a provider which is not the current 
                // provider for the RolePrincipal. This causes the RolePrincipal to not 
                // reflect the current state of the providers.
            }
        }

        /// <summary>
        /// Single-user form: the cached roles are dropped only when the current user is the one
        /// added.
        /// </summary>
        public void AddUserToRoles(string username, string[] roleNames) {
            EnsureEnabled();
            RoleProvider.AddUsersToRoles(new string[] { username }, roleNames);
            try {
                RolePrincipal cachedUser = (GetCurrentUser() as RolePrincipal);
                if (cachedUser != null && cachedUser.ProviderName == RoleProvider.Name) {
                    if (cachedUser.IsRoleListCached && ((IPrincipal)cachedUser).Identity.Name.Equals(username, StringComparison.OrdinalIgnoreCase)) {
                        cachedUser.SetDirty();
                    }
                }
            } catch {
                // Deliberately swallow exceptions . 
                // Currently we don't trap the "Providers within Providers" scenario 
                // where AddUsersToRoles is called on a provider which is not the current 
                // provider for the RolePrincipal. This causes the RolePrincipal to not 
                // reflect the current state of the providers.
            }
        }

        public void CreateRole(string roleName) {
            EnsureEnabled();
            RoleProvider.CreateRole(roleName);
        }

        public bool DeleteRole(string roleName) {
            return this.DeleteRole(roleName, true);
        }

        /// <summary>
        /// The constraint is checked before deletion, so a rejected role is kept. Afterwards the
        /// current user's cached role list is dropped if it still lists the deleted role. With
        /// throwOnPopulatedRole true, the provider is asked to refuse a role that still has
        /// members.
        /// </summary>
        public bool DeleteRole(string roleName, bool throwOnPopulatedRole) {
            EnsureEnabled();

            Constraints.Enforce(new NotDeletingUnrestricetdRolesConstraint(roleName, RoleProvider));

            bool done = RoleProvider.DeleteRole(roleName, throwOnPopulatedRole);
            try {
                // As of ASP.NET 2.0 SP1, we should clear out the user's identity for 
                // the role cache set by the RolePrincipal
                RolePrincipal cachedUser = (GetCurrentUser() as RolePrincipal);
                if (cachedUser != null && cachedUser.ProviderName == RoleProvider.Name) {
                    if (cachedUser.IsRoleListCached && ((IPrincipal)cachedUser).IsInRole(roleName)) {
                        cachedUser.SetDirty();
                    }
                }
            } catch {
                // Deliberately swallow exceptions . 
                // Currently we don't trap the "Providers within Providers" scenario 
                // where AddUsersToRoles is called on a provider which is not the current 
                // provider for the RolePrincipal. This causes the RolePrincipal to not 
                // reflect the current state of the providers.
            }
            return done;
        }

        /// <summary>
        /// Reads the application-wide role manager setting, so every role method throws
        /// ApplicationException when roles are switched off.
        /// </summary>
        private void EnsureEnabled() {
            if (!Roles.Enabled) {
                throw new ApplicationException("Role feture is not enabled.");
            }
        }

        public string[] FindUsersInRole(string roleName, string usernameToMatch) {
            EnsureEnabled();
            return RoleProvider.FindUsersInRole(roleName, usernameToMatch);
        }

        /// <summary>
        /// Makes one provider call per role to count its members.
        /// </summary>
        public IList<RoleInfo> GetRoles() {
            string[] roleNames = GetAllRoles();
            List<RoleInfo> roles = new List<RoleInfo>();

            foreach (string roleName in roleNames) {
                roles.Add(new RoleInfo(roleName, GetUsersInRole(roleName).Length));
            }

            return roles;
        }

        public string[] GetAllRoles() {
            EnsureEnabled();
            return RoleProvider.GetAllRoles();
        }

        public string[] GetRolesForUser() {
            return this.GetRolesForUser(GetCurrentUserName());
        }

        /// <summary>
        /// An empty user name yields no roles. For the current user of the same provider, roles
        /// come from the RolePrincipal, which may serve them from its cache. Any other user is
        /// looked up in the provider.
        /// </summary>
        public string[] GetRolesForUser(string username) {
            EnsureEnabled();
            if (username.Length < 1) {
                return new string[0];
            } else {

                string[] roles;
                IPrincipal user = GetCurrentUser();
                if ((user != null) && ((user is RolePrincipal) &&
                    ((((RolePrincipal)user).ProviderName == RoleProvider.Name) && username.Equals(user.Identity.Name, StringComparison.OrdinalIgnoreCase)))) {
                    roles = ((RolePrincipal)user).GetRoles();
                } else {
                    roles = RoleProvider.GetRolesForUser(username);
                }
                return roles;
            }
        }

        public string[] GetUsersInRole(string roleName) {
            EnsureEnabled();
            return RoleProvider.GetUsersInRole(roleName);
        }

        public bool IsUserInRole(string roleName) {
            return this.IsUserInRole(GetCurrentUserName(), roleName);
        }

        /// <summary>
        /// Makes the same choice as GetRolesForUser: the current user's principal answers when the
        /// provider matches, otherwise the provider is asked. An empty name is never in a role.
        /// </summary>
        public bool IsUserInRole(string username, string roleName) {
            EnsureEnabled();
            bool inRole = false;

            if (username.Length < 1) {
                return false;
            } else {
                RolePrincipal user = (GetCurrentUser() as RolePrincipal);
                if (user != null && ((user.ProviderName == RoleProvider.Name) && username.Equals(((IPrincipal)user).Identity.Name, StringComparison.OrdinalIgnoreCase))) {
                    inRole = ((IPrincipal)user).IsInRole(roleName);
                } else {
                    inRole = RoleProvider.IsUserInRole(username, roleName);
                }
            }

            return inRole;
        }

        /// <summary>
        /// The constraint is checked before removal. Afterwards the current user's cached roles are
        /// dropped if that user was the one removed.
        /// </summary>
        public void RemoveUserFromRole(string username, string roleName) {
            EnsureEnabled();
            Constraints.Enforce(new NotRemovingLastUnrestrictedUserConstraint(username, roleName, this.RoleProvider));

            RoleProvider.RemoveUsersFromRoles(new string[] { username }, new string[] { roleName });

            try {
                RolePrincipal cachedUser = (GetCurrentUser() as RolePrincipal);
                if (cachedUser != null && cachedUser.ProviderName == RoleProvider.Name) {
                    if (cachedUser.IsRoleListCached && ((IPrincipal)cachedUser).Identity.Name.Equals(username, StringComparison.OrdinalIgnoreCase)) {
                        cachedUser.SetDirty();
                    }
                }
            } catch {
                // Deliberately swallow exceptions . 
                // Currently we don't trap the "Providers within Providers" scenario 
                // where AddUsersToRoles is called on a provider which is not the current 
                // provider for the RolePrincipal. This causes the RolePrincipal to not 
                // reflect the current state of the providers.
            }
        }

        public bool RoleExists(string roleName) {
            EnsureEnabled();
            return this.RoleProvider.RoleExists(roleName);
        }
        #endregion

        #region Properties

        public MembershipProvider MembershipProvider {
            get { return membershipProvider; }
        }

        /// <summary>
        /// Every read checks that roles are enabled, so code reaching the provider through this
        /// property throws when the feature is off.
        /// </summary>
        public RoleProvider RoleProvider {
            get {
                EnsureEnabled();
                return roleProvider;
            }
        }

        /// <summary>
        /// Returns an empty string when there is no principal or it has no identity.
        /// </summary>
        public string GetCurrentUserName() {
            IPrincipal user = GetCurrentUser();
            if (user != null && user.Identity != null) {
                return user.Identity.Name;
            }
            return string.Empty;
        }

        /// <summary>
        /// Lists the names of the roles whose configured permission is Unrestricted, in
        /// configuration order.
        /// </summary>
        public string[] GetUnrestrictedRoles() {
            List<string> roles = new List<string>();
            foreach (RoleSettings role in ConfigHelper.Handler.Roles) {
                if (role.Permission == PermissionState.Unrestricted) {
                    roles.Add(role.Name);
                }
            }
            return roles.ToArray();
        }

        #endregion

        #region Utils

        /// <summary>
        /// Copies users from index from up to from + maxRows, capped at the list size; a negative
        /// maxRows takes the rest of the list. Example: 25 users, from 20 and maxRows 10 give max
        /// 25 and five users. A from past the end gives an empty collection.
        /// </summary>
        private MembershipUserCollection GetRange(IList users, int from, int maxRows) {
            MembershipUserCollection returnList = new MembershipUserCollection();
            int max = maxRows < 0 ? users.Count : Math.Min(users.Count, from + maxRows);
            for (int i = from; i < max; i++) {
                returnList.Add(((MembershipUser)users[i]));
            }
            return returnList;
        }

        /// <summary>
        /// sortBy has the form "Property DESC", split on a space. Only the exact upper-case DESC
        /// sorts descending; anything else, "desc" included, sorts ascending. The property accessor
        /// is built from the first item's type, so the list must not be empty, and callers only
        /// sort lists of two or more. An empty sortBy keeps the provider's order.
        /// </summary>
        private ArrayList GetSortedList(ICollection items, string sortBy) {
            ArrayList list = new ArrayList(items);
            if (!string.IsNullOrEmpty(sortBy)) {
                string sortDirection = null;
                string[] tokens = sortBy.Split(' ');
                string sortExpression = tokens[0].Trim();
                if (tokens.Length > 1) {
                    sortDirection = tokens[1].Trim(); ;
                }

                ListSortDirection direction = sortDirection == "DESC" ? ListSortDirection.Descending : ListSortDirection.Ascending;
                Type type = list[0].GetType();
                PropertyAccessor accessor = new PropertyAccessor(type, sortExpression);
                ObjectPropertyComparer comparer = new ObjectPropertyComparer(accessor, direction);
                list.Sort(comparer);
            }

            return list;
        }

        #endregion

        /// <summary>
        /// Gets a current list of user roles.
        /// </summary>
        public static string[] GetCurrentUserRoles() {
            // Uses the role provider name of the shared Default instance, whose RoleProvider
            // property throws when roles are disabled.
            return GetCurrentUserRoles(Default.RoleProvider.Name);
        }

        /// <summary>
        /// Gets a current list of user roles.
        /// </summary>
        public static string[] GetCurrentUserRoles(string providerName) {
            // Roles come only from a RolePrincipal tied to the given provider, compared
            // case-sensitively. Any other principal, or none, yields an empty array rather than a
            // provider lookup.
            string[] roles;
            RolePrincipal user = (GetCurrentUser() as RolePrincipal);
            if ((user != null) && (user.ProviderName.Equals(providerName))) {
                roles = user.GetRoles();
            } else {
                roles = new string[0];
            }
            return roles;
        }

        public static bool IsCurrentUserInRole(string roleName) {
            return IsCurrentUserInRole(roleName, Default.RoleProvider.Name);
        }

        /// <summary>
        /// Same rule: only a RolePrincipal of the matching provider is asked, otherwise the result
        /// is false.
        /// </summary>
        public static bool IsCurrentUserInRole(string roleName, string providerName) {
            RolePrincipal user = (GetCurrentUser() as RolePrincipal);
            if ((user != null) && (user.ProviderName.Equals(providerName))) {
                return ((IPrincipal)user).IsInRole(roleName);
            } else
                return false;
        }

        /// <summary>
        /// The HTTP request's user wins when hosted under ASP.NET with a request in progress.
        /// Otherwise the thread principal is returned, which may be null.
        /// </summary>
        public static IPrincipal GetCurrentUser() {

            if (HostingEnvironment.IsHosted) {
                HttpContext context = HttpContext.Current;
                if (context != null) {
                    return context.User;
                }
            }

            return Thread.CurrentPrincipal;
        }

        /// <summary>
        /// Created with the default provider name on first access.
        /// </summary>
        public static UserManager Default {
            get {
                if (_default == null) {
                    _default = new UserManager();
                }
                return _default;
            }
        }
    }
}
