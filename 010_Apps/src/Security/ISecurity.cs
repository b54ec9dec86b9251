/*
 * Declares contracts for objects that carry per-role access permissions. A secured object holds
 * grant and deny values keyed by role name and can inherit them. A module exposes one secured
 * object together with the names of its rights.
 */
using System;
using System.Collections.Generic;

namespace Telerik.Security
{
    public interface ISecured
    {
        bool InheritsPermissions { get; set; }
        AccessPermission GetPermission(params string[] roles);
        void SetPermissions(int grant, int deny, params string[] roles);
        IDictionary<string, AccessPermission> Permissions { get; }
    }

    /// <summary>
    /// The generic form requires T to be a permission type with a parameterless constructor, and
    /// adds a parent link typed to the same generic interface.
    /// </summary>
    public interface ISecured<T> : ISecured where T : IAccessPermission, new()
    {
        ISecured<T> Parent { get; set; }
    }

    public interface ISecuredModule
    {
        string[] GetRights();
        ISecured SecuredObject { get; }
    }

    [Obsolete("Use Telerik.Permissions.IAccessPermission instead.")]
    public interface IAccessPermission
    {
        ISecured Parent { get; set; }
        string Role { get; set; }
        int Grant { get; set; }
        int Deny { get; set; }    
    }
}
