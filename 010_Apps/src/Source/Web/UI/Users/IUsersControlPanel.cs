/*
 * Declares delegates for data-source status and role selection, the filter kinds for user
 * listings, and a panel contract that exposes its UserManager.
 */
namespace Telerik.Security.WebControls
{
    public delegate void UsersDataSourceStatusEventHandler(object sender, UsersDataSourceStatusEventArgs e);
    public delegate void RoleSelectedEventHandler(object source, RoleSelectedEventArgs e);

    /// <summary>
    /// Each value is set explicitly, and All is zero, so All is the enum's default.
    /// </summary>
    public enum UsersFilterType
    {
        All = 0,
        ByUserName = 1,
        ByEmail = 2,
        ByRole = 3,
        ByProfile = 4
    }

    public interface IUsersControlPanel
    {
        UserManager Manager { get; } 
    }
}
