/*
 * Declares a public class with only an empty parameterless constructor.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Telerik.Security.WebControls
{
    public class RestrictedZone
    {
        public RestrictedZone()
        {
        }
    }
}
