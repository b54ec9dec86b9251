/*
 * A data-bound composite control that adds no child controls, whatever data it is bound to.
 */
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Resources = Telerik.Cms.Resources;

using Telerik.Security;
using Telerik.Cms;
using Telerik.Web;
using Telerik.Web.UI;



namespace Telerik.Cms.Web.UI
{
	internal class TemplateHistory : CompositeDataBoundControl
	{
        protected override int CreateChildControls(IEnumerable dataSource, bool dataBinding)
		{


			// Zero is the item count the base class stores, so postbacks also rebuild no items.
			return 0;
		}
	}
}
