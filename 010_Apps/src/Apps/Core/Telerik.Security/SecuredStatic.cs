using System.Collections.Generic;
using Norrinex.ORMapper.Base;
using Telerik.Security.Configuration;
using System.Security.Permissions;

namespace Telerik.Security {
    /// <summary>
    /// Helpful for implementation of security management for singletone items 
    /// because these objects cannot have the inheritance mechanism.
    /// </summary>
    public abstract class SecuredStatic : ISecured {
        /// <summary>
        /// Contains a set of permissions for the particular user or role
        /// </summary>
        public abstract IDictionary<string, AccessPermission> Permissions { get; }

        /// <summary>
        /// <value>false</value>
        /// </summary>
        bool ISecured.InheritsPermissions {
            get { return false; }
            set { /*do nothing*/ }
        }

        /// <summary>
        /// Returns an access permission for the current user.
        /// </summary>
        public virtual AccessPermission GetPermission() {
            return GetPermission(UserManager.GetCurrentUserRoles());
        }

        /// <summary>
        /// Gets an access permission whith consedering 
        /// permissions of all defined roles.
        /// </summary>
        /// <param name="roles">Roles</param>
        public virtual AccessPermission GetPermission(params string[] roles) {
            AccessPermission accessPermisson = null;
            foreach (string role in roles) {
                if (ConfigHelper.IsRoleUnrestricted(role)) {
                    accessPermisson = new AccessPermission(PermissionState.Unrestricted).Union(accessPermisson);
                }
                AccessPermission perm;
                if (Permissions.TryGetValue(role, out perm)) {
                    accessPermisson = perm.Union(accessPermisson);
                } 
            }
            if (accessPermisson == null) {
                accessPermisson = new AccessPermission();
            }
            return accessPermisson;
        }

        /// <summary>
        /// Sets a new access permission for the defined roles
        /// </summary>
        /// <param name="grant">Integer value that includes grant bits.</param>
        /// <param name="deny">Integer value that includes deny bits.</param>
        /// <param name="roles">Roles where the permissions will be set.</param>
        public virtual void SetPermissions(int grant, int deny, params string[] roles) {
            Transaction tran = new Transaction();
            foreach (string role in roles) {
                AccessPermission perm = null;
                if (Permissions.TryGetValue(role, out perm)) {
                    tran.Join((IOdbClass)perm.StoredPermisson);
                } else {
                    perm = new AccessPermission(CreatePermission(tran, role));
                    Permissions[role] = perm;
                }
                perm.Grant = grant;
                perm.Deny = deny;
            }
            tran.Commit();
        }

        /// <summary>
        /// Creates a new access permissons for the specificd role.
        /// </summary>
        /// <param name="tran">Transaction</param>
        /// <param name="role">Name of the role</param>
        protected abstract IAccessPermission CreatePermission(Transaction tran, string role);
    }
}
