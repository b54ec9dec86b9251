/*
 * Composite control whose CreateChildControls adds nothing, so only its empty outer element
 * renders.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telerik.Cms.Web.UI;

namespace Telerik.Cms.Web.UI
{
	public class HeaderEditor : CompositeControl
	{
		protected override void CreateChildControls()
		{
		}
	}
}
