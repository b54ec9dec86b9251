using System.Collections.Generic;
using System.Collections;
using Norrinex.ORMapper.Base;

namespace Telerik.Security {
    /// <summary>
    /// Provides the base class for all classes that wants to control 
    /// the access permissions.
    /// </summary>
    /// <typeparam name="T">Specifies the type of access permission</typeparam>
    public abstract class SecuredBase<T> : ISecured<T> where T : IAccessPermission, new() {
        /// <summary>
        /// A parent object. If an object collects a lot of custom properties
        /// and inner objects, it has to have a link to the ISecured object
        /// to collect the addition information.
        /// </summary>
        public abstract ISecured<T> Parent { get; set; }

        /// <summary>
        /// TRUE means a child item uses all permissions of its parent.
        /// </summary>
        public abstract bool InheritsPermissions { get; set; }

        /// <summary>
        /// Contains a set of permissions for the particular user or role
        /// </summary>
        public abstract IDictionary<string, AccessPermission> Permissions { get; }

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
            return SecurityHelper.GetPermission(this, roles);
        }

        /// <summary>
        /// Sets a new access permission for the defined roles
        /// </summary>
        /// <param name="grant">Integer value that includes grant bits.</param>
        /// <param name="deny">Integer value that includes deny bits.</param>
        /// <param name="roles">Roles where the permissions will be set.</param>
        public virtual void SetPermissions(int grant, int deny, params string[] roles) {
            SecurityHelper.SetPermissions<T>(this, grant, deny, roles);
        }
    }
}
