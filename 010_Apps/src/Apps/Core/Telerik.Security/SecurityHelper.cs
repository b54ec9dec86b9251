/*
 * Resolves and writes per-role access permissions for secured objects and pushes changes down to
 * their secured children. Reads merge the stored entries of the given roles, but any role
 * configured as unrestricted short-circuits to an unrestricted permission. Writes open a
 * transaction when the caller passes none and update the object's own entry through SetPermission.
 * SetChildPermissions then walks marked list properties by reflection and repeats the update on
 * every child that inherits. Each method locks the one shared syncRoot, and because the lock is
 * reentrant, the nested calls made by the same thread do not block.
 */
using System.Collections.Generic;
using Telerik.Security.Permissions;
using System.Security.Principal;
using System.Security.Permissions;
using System.Threading;
using Norrinex.ORMapper.Base;
using System.Collections;
using System.Reflection;
using Telerik.Security.Configuration;
using System.Web.SessionState;
using System.Web.Security;
using System.Web;
using System.Web.Compilation;
using System.Web.Hosting;

namespace Telerik.Security {
    public static class SecurityHelper {
        
        /// <summary>
        /// Shared by every method here, so permission reads and writes from different threads are
        /// serialized. A thread already holding it can enter again, which the recursive child
        /// updates depend on.
        /// </summary>
        private static object syncRoot = new object();

        /// <summary>
        /// Prefers the user of the current HTTP request when running under ASP.NET with a request
        /// in progress. Otherwise it falls back to the thread principal, and returns an empty
        /// string when neither has an identity.
        /// </summary>
        public static string GetCurrentUserName() {
            lock (syncRoot) {
                if (HostingEnvironment.IsHosted) {
                    HttpContext context = HttpContext.Current;
                    if (context != null) {
                        return context.User.Identity.Name;
                    }
                }
                IPrincipal pricipal = Thread.CurrentPrincipal;
                if (pricipal != null && pricipal.Identity != null) {
                    return pricipal.Identity.Name;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets an access permission whith consedering 
        /// permissions of all defined roles.
        /// </summary>
        /// <param name="roles">Roles</param>
        public static AccessPermission GetPermission(ISecured obj, params string[] roles) {
            lock (syncRoot) {
                AccessPermission accessPermisson = null;
                foreach (string role in roles) {
                    // Checked before the object's own entries, so one unrestricted role wins
                    // whatever the other roles grant or deny.
                    if (ConfigHelper.IsRoleUnrestricted(role)) {
                        return new AccessPermission(PermissionState.Unrestricted);
                    }
                    AccessPermission perm;
                    // Roles with no entry on the object add nothing. Each entry that is found is
                    // merged into the running result, one role at a time.
                    if (obj.Permissions.TryGetValue(role, out perm)) {
                        accessPermisson = perm.Union(accessPermisson);
                    }
                }
                // Reached when roles is empty or none of them has an entry on the object, giving a
                // default permission instead of null.
                if (accessPermisson == null) {
                    accessPermisson = new AccessPermission();
                }
                return accessPermisson;
            }
        }

        /// <summary>
        /// Sets a new access permission for the defined roles
        /// </summary>
        /// <param name="grant">Integer value that includes grant bits.</param>
        /// <param name="deny">Integer value that includes deny bits.</param>
        /// <param name="roles">Roles where the permissions will be set.</param>
        public static void SetPermissions<T>(ISecured<T> obj, int grant, int deny, params string[] roles) where T : IAccessPermission, new() {
            // When the object is an ORM class, its open transaction is reused so the permission
            // rows join its pending changes. Otherwise tran stays null and the overload creates
            // and commits its own transaction.
            Transaction tran = null;
            IOdbClass odbObj = obj as IOdbClass;
            if (odbObj != null) {
                tran = odbObj.CurrentTransaction;
            }
            SetPermissions<T>(obj, tran, grant, deny, roles);
        }

        /// <summary>
        /// Resets the changes that was done on the particular item
        /// </summary>
        public static void ResetPermissions<T>(ISecured<T> obj, Transaction tran, bool copyParentPerm) where T : IAccessPermission, new() {
            lock (syncRoot) {
                // Only a transaction created here is committed here; a transaction handed in by
                // the caller is left for the caller to commit.
                bool isRootTran = tran == null;
                if (isRootTran) {
                    tran = new Transaction();
                }

                ISecured<T> parent = obj.Parent;
                // Only roles the parent holds are revisited, so an entry the object has for a role
                // the parent lacks is left unchanged.
                if (parent != null && parent.Permissions.Count > 0) {
                    foreach (string role in parent.Permissions.Keys) {

                        AccessPermission objPerms = null;
                        AccessPermission oldObjPerms = null;

                        if (obj.Permissions.TryGetValue(role, out objPerms)) {
                            // The copy keeps the values from before the update. SetPermission
                            // changes the stored entry in place, and the children need the old
                            // bits to tell inherited bits from their own.
                            oldObjPerms = objPerms.Copy();
                        }

                        // copyParentPerm forces the parent's entry in even when the object itself
                        // does not inherit.
                        if ((obj.InheritsPermissions || copyParentPerm) && obj.Parent != null) {
                            AccessPermission parentPerms = null;
                            if (obj.Parent.Permissions.TryGetValue(role, out parentPerms)) {
                                objPerms = parentPerms.Union(objPerms);
                            }
                        }

                        // Neither the object nor its parent has an entry for this role, so nothing
                        // is written for it.
                        if (objPerms == null) {
                            continue;
                        }

                        // A null old permission makes SetPermission overwrite the object's entry
                        // outright with the merged bits.
                        SetPermission(obj, tran, objPerms, null, role);
                        SetChildPermissions(obj, tran, objPerms, oldObjPerms, role);
                    }
                }

                if (isRootTran) {
                    tran.Commit();
                }
            }
        }

        /// <summary>
        /// Builds each role's new permission from the raw grant and deny bits, and merges in the
        /// parent's entry for that role when the object inherits. It writes the result to the
        /// object, then passes both the new and the prior bits down to inheriting children.
        /// </summary>
        public static void SetPermissions<T>(ISecured<T> obj, Transaction tran, int grant, int deny, params string[] roles) where T : IAccessPermission, new() {
            lock (syncRoot) {
                bool isRootTran = tran == null;
                if (isRootTran) {
                    tran = new Transaction();
                }
                foreach (string role in roles) {
                    AccessPermission newObjPerms = new AccessPermission(grant, deny);
                    AccessPermission oldObjPerms = null;

                    // The prior entry is copied before SetPermission changes it in place. It stays
                    // null for a role the object had no entry for, and then the children's entries
                    // are overwritten rather than adjusted.
                    if (obj.Permissions.TryGetValue(role, out oldObjPerms)) {
                        oldObjPerms = oldObjPerms.Copy();
                    }

                    if (obj.InheritsPermissions && obj.Parent != null) {
                        AccessPermission parentPerms = null;
                        if (obj.Parent.Permissions.TryGetValue(role, out parentPerms)) {
                            newObjPerms = parentPerms.Union(newObjPerms);
                        }
                    }

                    SetPermission(obj, tran, newObjPerms, null, role);
                    SetChildPermissions(obj, tran, newObjPerms, oldObjPerms, role);
                }

                if (isRootTran) {
                    tran.Commit();
                }
            }
        }

        /// <summary>
        /// Scans the public properties of the item's runtime type and follows only those marked
        /// with SecuredAttrebute, inherited attributes included, whose value is a list. A null or
        /// empty list, or one whose first element is not ISecured&lt;T&gt;, is skipped. Each child
        /// that inherits gets the same new and old bits and is descended into in turn, so a child
        /// that does not inherit cuts off its whole subtree.
        /// </summary>
        public static void SetChildPermissions<T>(ISecured<T> item, Transaction tran, AccessPermission newPerm, AccessPermission oldPerm, string role) where T : IAccessPermission, new() {
            lock (syncRoot) {
                PropertyInfo[] properties = item.GetType().GetProperties();
                foreach (PropertyInfo propInfo in properties) {
                    if (propInfo.GetCustomAttributes(typeof(SecuredAttrebute), true).Length > 0) {
                        object childProp = propInfo.GetValue(item, null);
                        if (childProp is IList) {
                            IList list = (IList)childProp;

                            if (list != null && list.Count > 0 && list[0] is ISecured<T>) {
                                foreach (ISecured<T> child in list) {
                                    if (child.InheritsPermissions) {
                                        SetPermission(child, tran, newPerm, oldPerm, role);
                                        SetChildPermissions(child, tran, newPerm, oldPerm, role);
                                    }
                                }                            
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Without a transaction nothing is written. A missing entry is created as a new T tied to
        /// the item, stored through the ORM inside the transaction, and added to the item's
        /// dictionary wrapped in an AccessPermission.
        /// </summary>
        private static void SetPermission<T>(ISecured<T> item, Transaction tran, AccessPermission newPerm, AccessPermission oldPerm, string role) where T : IAccessPermission, new() {

            lock (syncRoot) {
                if (tran == null) {
                    return;
                }

                AccessPermission perms = null;
                if (!item.Permissions.TryGetValue(role, out perms)) {
                    T accessPermission = new T();
                    accessPermission.Parent = item;
                    accessPermission.Role = role;
                    accessPermission.Grant = newPerm.Grant;
                    accessPermission.Deny = newPerm.Deny;
                    OdbClass.Create((IOdbClass)accessPermission, tran);
                    item.Permissions.Add(role, new AccessPermission(accessPermission));
                } else {
                    // The stored record is joined to the transaction before its bits change, so
                    // the update is saved on commit.
                    tran.Join((IOdbClass)perms.StoredPermisson);

                    if (oldPerm != null) {
                        // XOR binds tighter than OR, so this is (old ^ current) | new: bits where
                        // the item differs from the prior value are kept and the new bits are
                        // added. Example: old grant 0011, current 0111, new 1001; 0011 ^ 0111 =
                        // 0100, then 0100 | 1001 = 1101.
                        perms.Grant = oldPerm.Grant ^ perms.Grant | newPerm.Grant;
                        perms.Deny = oldPerm.Deny ^ perms.Deny | newPerm.Deny;
                    } else {
                        perms.Grant = newPerm.Grant;
                        perms.Deny = newPerm.Deny;
                    }
                }
            }
        }
    }
}
