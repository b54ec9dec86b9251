/*
 * Lists the ways a pages listing can be filtered, as a single choice of three values.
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
    #region PagesFilterTypeEnum
    /// <summary>
    /// Specifies how pages are filtered.
    /// </summary>
    public enum PagesFilterType
    {
        All,
        /// <summary>
        /// Selects pages by their workflow status rather than listing all of them.
        /// </summary>
        ByWorkflowStatus,
        History
    } 
    #endregion
}
