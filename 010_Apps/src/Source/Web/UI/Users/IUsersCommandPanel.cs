/*
 * Declares event delegates and a contract for a users command panel. The panel reports provider
 * changes, data source creation and commands through events, and it can be refreshed.
 */
using System.Web.UI.WebControls;

namespace Telerik.Security.WebControls
{
    public delegate void ActionCancelEventHandler(object source, ActionCancelEventArgs e);
    public delegate void ProviderChangedEventHandler(object source, ProviderChangedEventArgs e);
    public delegate void UsersDataSourceObjectEventHandler(object sender, UsersDataSourceEventArgs e);

    public interface IUsersCommandPanel
    {
        event ProviderChangedEventHandler ProviderChanged;
        event UsersDataSourceObjectEventHandler DataSourceCreating;
        event CommandEventHandler Command;
        /// <summary>
        /// SpecialCommand uses the same CommandEventHandler signature as Command, so handlers of
        /// both receive CommandEventArgs.
        /// </summary>
        event CommandEventHandler SpecialCommand;
        void Refresh();
    }
}
