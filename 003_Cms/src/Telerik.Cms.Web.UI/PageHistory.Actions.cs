/*
 * Binds each version row of the page history grid, reading the row's StagedPage from the naming
 * container's DataItem: the preview link calls pageHistory.PreviewVersion with the owner's URL and
 * the version number, and the rollback button carries the version number.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Cms.Web.UI
{
	public partial class PageHistory
	{
		internal partial class GridActionColumnTemplate
		{
			/// <summary>
			/// The preview link of a version: the page's preview of that version.
			/// </summary>
			private void link_DataBinding(object sender, EventArgs e)
			{
				HyperLink link = (HyperLink)sender;
				StagedPage version = (StagedPage)((IDataItemContainer)link.NamingContainer).DataItem;
				string url = string.Empty;
				// When the parent is neither a CmsPage nor a PageTemplate, url stays empty and the
				// preview gets ''.
				if (version.Parent is CmsPage)
					url = ((CmsPage)version.Parent).DefaultUrl.Url;
				else if (version.Parent is PageTemplate)
					url = HttpUtility.HtmlEncode(((PageTemplate)version.Parent).Name) + ".template";
				link.NavigateUrl = String.Format("javascript:pageHistory.PreviewVersion('{0}','{1}')", EncodeScriptString(url), version.Version);
			}

			private static string EncodeScriptString(string value)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				foreach (char c in value)
				{
					if (char.IsLetterOrDigit(c))
						sb.Append(c);
					else
						sb.AppendFormat("\\u{0:x4}", (int)c);
				}
				return sb.ToString();
			}

			/// <summary>
			/// The rollback button of a version: its command argument is the version.
			/// </summary>
			private void linkBtn_DataBinding(object sender, EventArgs e)
			{
				LinkButton button = (LinkButton)sender;
				StagedPage version = (StagedPage)((IDataItemContainer)button.NamingContainer).DataItem;
				button.CommandArgument = version.Version.ToString();
			}
		}
	}
}
