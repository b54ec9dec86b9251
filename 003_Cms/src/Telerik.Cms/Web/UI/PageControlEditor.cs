/*
 * Renders an iframe named "editor" that, when data-bound to a CmsPage, loads that page's default
 * URL in edit mode; only the first item of the data source is used.
 */
using System.Collections;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Telerik.Cms.Web.UI
{
    [ToolboxData("<{0}:PageControlEditor runat=server></{0}:PageControlEditor>")]
    public class PageControlEditor : CompositeDataBoundControl 
	{
		private CmsPage cmsPage;

		protected override int CreateChildControls(IEnumerable dataSource, bool dataBinding)
		{
			int result = 0;
			cmsPage = null;
			if (dataSource != null)
			{
				IEnumerator ie = dataSource.GetEnumerator();
				if (ie.MoveNext())
				{
					// Reports one item so the base class recreates one item on postback.
					result = 1;
					cmsPage = (CmsPage)ie.Current;
				}
			}
			
			HtmlGenericControl iframe = new HtmlGenericControl("iframe");
			iframe.Attributes.Add("name", "editor");
			iframe.Attributes.Add("frameBorder", "0");
			iframe.ID = "editor";
			
			// The src is set only during data binding, so a rebuild from view state produces an
			// iframe without a src.
			if (dataBinding && cmsPage != null)
				iframe.Attributes.Add("src", this.ResolveUrl("~/"+cmsPage.DefaultUrl.Url+"?"+"cmspagemode"+"=edit"));
			Controls.Add(iframe);
			return result;
		}
	}
}
