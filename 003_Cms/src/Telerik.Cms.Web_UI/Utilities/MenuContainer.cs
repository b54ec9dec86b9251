/*
 * Contract for a menu host: select an item, set container class.
 */
namespace Telerik.Cms.Web.UI
{
    public interface IMenuContainer
    {
        void SelectMenuItem(string value);   

        void SetContainerClass(string value);
    }
}
