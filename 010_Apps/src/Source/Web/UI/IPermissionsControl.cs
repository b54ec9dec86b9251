/*
 * Contract for a control that loads and updates permissions, role by role, for an object given as
 * a string.
 */
namespace Telerik.Security.Web.UI
{
    public interface IPermissionsControl
    {
        void Initialize(string obj);
        void LoadPermission(string role);
        void UpdatePermission(string role);
    }
}
