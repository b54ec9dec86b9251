/*
 * Presents a content provider's security root through the ISecured interface used by permission
 * checks. The constructor reads the root's ID from the provider's stored variables, creating and
 * saving a new GUID the first time, and opens the provider's security manager. Permissions are
 * loaded per role from that manager on first read and cached until SetPermissions writes new ones.
 * The root has no parent and does not inherit permissions.
 */
using System;
using System.Collections.Generic;
using Telerik.Cms.Engine.Configuration;
using Telerik.Security;
using Telerik.Security.Permissions;

namespace Telerik.Cms.Engine.Security
{
    public class GlobalPermissions : Telerik.Security.Permissions.ISecured
    {
        /// <summary>
        /// Saving the new GUID lets later instances for the same provider reuse it, so permissions
        /// stored against the root stay attached to the same ID.
        /// </summary>
        public GlobalPermissions(string providerName)
        {
            ContentManager manager = new ContentManager(providerName);
            string id = manager.GetVariable(Variables.SecurityRootID);
            if (String.IsNullOrEmpty(id))
            {
                rootId = Guid.NewGuid();
                manager.SetVariable(Variables.SecurityRootID, rootId.ToString());
            }
            else
            {
                rootId = new Guid(id);
            }
            this.securityManager = new SecurityManager(manager.Provider.SecurityProviderName);
        }

        #region ISecured implementation
        public Guid ID
        {
            get
            {
                return rootId;               
            }
        }
        public string SecurityProviderName
        {
            get
            {
                return securityManager.Provider.Name;
            }
        }
        public bool InheritsPermissions
        {
            get
            {
                return false;
            }
            set
            {                
            }
        }
        /// <summary>
        /// Combines the permissions of all given roles by union. A role the security manager marks
        /// as unrestricted adds full permission, and any stored entry for the role is merged in.
        /// With null roles or no matches, an empty ApplicationPermission is returned instead of
        /// null.
        /// </summary>
        public ApplicationPermission GetPermission(params string[] roles)
        {
            ApplicationPermission permission = null;
            if (roles != null)
            {
                foreach (string role in roles)
                {   
                    if (this.securityManager.IsRoleUnrestricted(role))
                        permission = new ApplicationPermission(System.Security.Permissions.PermissionState.Unrestricted).Union(permission);

                    ApplicationPermission rolePermission;
                    if (Permissions.TryGetValue(role, out rolePermission))
                        permission = rolePermission.Union(permission);
                }
            }
            if (permission == null)
                permission = new ApplicationPermission();
            return permission;
        }
        public void SetPermissions(int grant, int deny, params string[] roles)
        {            
            securityManager.SetPermissions(this, grant, deny, roles);
            // Clearing the cache makes the next Permissions read reload from the security manager.
            permissions = null;
        }
        public System.Collections.Generic.IDictionary<string, ApplicationPermission> Permissions
        {
            get
            {    
                if (permissions == null)
                {
                    permissions = new Dictionary<string, ApplicationPermission>();
                    // Holds one entry per role. Dictionary.Add throws if the manager returns the
                    // same role twice.
                    foreach (IAccessPermisson permission in securityManager.GetPermissions(this))
                        permissions.Add(permission.Role, new ApplicationPermission(permission.Grant, permission.Deny));
                }
                return permissions;
            }
        }
        public Telerik.Security.Permissions.ISecured Parent
        {
            get
            {
                return null;
            }
            set
            {
            }
        }
        public Rights GetRights()
        {
            return CrudRights.Instance;            
        }
        #endregion

        #region Private Members
        private Guid rootId;        
        private SecurityManager securityManager;        
        private Dictionary<string, ApplicationPermission> permissions;
        #endregion
    }
}
