/*
 * Defines the permissions contracts. A secured object has a Guid and a security provider name,
 * per-role ApplicationPermission entries, an optional parent and its Rights. A module exposes one
 * root or several keyed roots. A permission record ties an object ID to a role's grant and deny
 * values.
 */
using System;
using System.Collections.Generic;

namespace Telerik.Security.Permissions
{
    public interface ISecured
    {
        Guid ID { get; }
        string SecurityProviderName { get; }
        bool InheritsPermissions { get; set; }
        ApplicationPermission GetPermission(params string[] roles);
        void SetPermissions(int grant, int deny, params string[] roles);
        IDictionary<string, ApplicationPermission> Permissions { get; }
        /// <summary>
        /// This parent is the non-generic ISecured, unlike the generic
        /// Telerik.Security.ISecured&lt;T&gt;.
        /// </summary>
        ISecured Parent { get; set; }
        Rights GetRights();
    }

    public interface ISecuredModule
    {  
        ISecured SecurityRoot { get; }
        IDictionary<string, ISecured> SecurityRoots { get; }
    }

    public interface IAccessPermisson
    {
        /// <summary>
        /// A permission refers to its object by Guid, whereas the older IAccessPermission holds an
        /// ISecured parent reference.
        /// </summary>
        Guid ObjectID { get; set; }
        string Role { get; set; }
        int Grant { get; set; }
        int Deny { get; set; }
    }

    public interface IOwnership
    {
         string Owner { get; set; }
    }
}
