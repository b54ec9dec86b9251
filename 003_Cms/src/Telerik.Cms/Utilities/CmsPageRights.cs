using System;
using Telerik.Security;
using Telerik.Utilities;

namespace Telerik.Cms
{
    /// <summary>
    /// Contains all permission types related to pages (rights on pages).
    /// </summary>
    [Flags]
    public enum PageRights
    {
        None = 0,
        View = 1,
        Create = 2,
        Modify = 4,
        Delete = 8,
        ChangePermissions = 16,
        ChangeProperties = 32,
        Approve = 64,
        Publish = 128,
        ModifyLayout = 256
    }
}
