using System;
using Telerik.Security;
using Telerik.Utilities;

namespace Telerik.Cms
{
    /// <summary>
    /// Contains all permission types unrelated to pages.
    /// </summary>
    [Flags]
    public enum GlobalRights
    {
        None = 0,
        ManageUsers = 1,
        ManageRoles = 2,
        ManagePermissions = 4,
        ManageFiles = 8,
    }
}
