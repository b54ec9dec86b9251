using System.Collections.Generic;
using Telerik.Security.Permissions;
using Telerik.Security.Configuration;
using System.Configuration;
using System.Web;
using System.Threading;
using System.Security.Principal;
using System.Security.Permissions;
using System.Web.Hosting;
using System.Web.Security;
using Telerik.DataAccess.AspnetProviders;
using Norrinex.ORMapper.Base;
using Telerik.Utilities.Reflection;
using Telerik.Utilities;
using System.Collections;

namespace Telerik.Security {
    /// <summary>
    /// Controls reading/writing access permission on secured items
    /// </summary>
    public class SecurityManager : ManagerBase<SecurityProvider> {

        public SecurityManager() { }

        public SecurityManager(string providerName) : base(providerName) { }

        /// <summary>
        /// A membership provider
        /// </summary>
        public MembershipProvider Membership {
            get { return Provider.MembershipProvider; }
        }

        /// <summary>
        /// A role provider
        /// </summary>
        public RoleProvider Roles {
            get { return Provider.RoleProvider; }
        }

        /// <summary>
        /// Returns an access permission for the specified role.
        /// </summary>
        /// <param name="securedObject">Peresistent object</param>
        /// <param name="role">Role</param>
        public IAccessPermisson GetPermission(Telerik.Security.Permissions.ISecured securedObject, string role) {
            return Provider.GetPermission(securedObject, role);
        }

        /// <summary>
        /// Returns a list of all persmissions of the specified peresistent item
        /// </summary>
        public IList GetPermissions(Telerik.Security.Permissions.ISecured securedObject) {
            return Provider.GetPermissions(securedObject);
        }

        /// <summary>
        /// Sets a new access permission for the defined roles
        /// </summary>
        /// <param name="grant">Integer value that includes grant bits.</param>
        /// <param name="deny">Integer value that includes deny bits.</param>
        /// <param name="roles">Roles where the permissions will be set.</param>
        public void SetPermissions(Telerik.Security.Permissions.ISecured securedObject, int grant, int deny, params string[] roles) {
            Provider.SetPermissions(securedObject, grant, deny, roles);
        }

        /// <summary>
        /// Gets whether the specified role is unrestricted.
        /// </summary>
        public bool IsRoleUnrestricted(string role) {
            return ConfigHelper.IsRoleUnrestricted(role);
        }

        private static IDictionary<string, SecurityProvider> providers;

        public override string DefaultProvider {
            get { return ConfigHelper.Handler.DefaultProvider; }
        }

        protected override ProviderSettingsCollection ProvidersSettings {
            get { return ConfigHelper.Handler.Providers; }
        }

        public override string ModuleName {
            get { return "Security"; }
        }

        public static IDictionary<string, SecurityProvider> Providers {
            get {
                if (providers == null) {
                    providers = new SecurityManager().GetProviders();
                }
                return providers;
            }
        }

        public static string GetCurrentUserName() {
            if (HostingEnvironment.IsHosted) {
                HttpContext context = HttpContext.Current;
                if (context != null) {
                    return context.User.Identity.Name;
                }
            }
            IPrincipal pricipal = Thread.CurrentPrincipal;
            if (pricipal != null && pricipal.Identity != null) {
                return pricipal.Identity.Name;
            } else 
                return string.Empty;
            }

        /// <summary>
        /// Gets a boolean value whether the current user is belongs to at least a single unrestricted role.
        /// </summary>
        public static bool IsCurrentUserUnrestricted(){            
            foreach (string role in UserManager.GetCurrentUserRoles()){
                if (ConfigHelper.IsRoleUnrestricted(role))
                    return true;
            }
            return false;
        }
    }
}
