/*
 * Declares the two event delegate types a pages data source raises: one carries
 * PagesDataSourceEventArgs, the other PagesDataSourceStatusEventArgs.
 */
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;
using Telerik.Cms.Web.UI;

namespace Telerik.Cms.Web.UI
{
    #region PagesDataSourceDelegates
    /// <summary>
    /// Handler signature for events that carry PagesDataSourceEventArgs.
    /// </summary>
    public delegate void PagesDataSourceObjectEventHandler(object sender, PagesDataSourceEventArgs e);
    public delegate void PagesDataSourceStatusEventHandler(object sender, PagesDataSourceStatusEventArgs e);
    #endregion
}
