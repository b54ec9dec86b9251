using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Telerik.Cms;
using Telerik.Web.UI;

namespace Telerik.Cms.Web.UI
{
    /// <summary>
    /// An interface for the CmsWebTypeEditor.
    /// </summary>
    public interface ICmsWebTypeEditor : IWebUITypeEditor
    {
        Guid EditedControlId { get; set; }
    }
}
