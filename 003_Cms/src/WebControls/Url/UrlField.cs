using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Telerik.Cms.Web.UI
{
	/// <summary>
	/// One URL of a page in <see cref="UrlFields"/>: a text box for the URL (with its query string) and a
	/// radio button that makes it the default URL of the page. The first URL of a page (index 0) is made
	/// from the page's name and parents when the page is saved (<see cref="CmsPage.VerifyObject"/>), so its
	/// text box is read-only.
	/// </summary>
	public class UrlField
	{
		/// <summary>
		/// The group of the default radio buttons: one default URL per page.
		/// </summary>
		private const string DefaultGroup = "defaultUrl";

		private int dataItemIndex;
		private CmsUrl url;
		private string id;
		private TextBox textBox;
		private RadioButton defaultButton;

		/// <summary>
		/// Initializes a new instance of the <see cref="UrlField"/> class.
		/// </summary>
		/// <param name="dataItemIndex">The index of the URL among the URLs of the page.</param>
		/// <param name="url">The URL; null when the fields are made again on a postback, where the
		/// controls get their values from the posted data.</param>
		public UrlField(int dataItemIndex, CmsUrl url)
		{
			this.dataItemIndex = dataItemIndex;
			this.url = url;
		}

		/// <summary>
		/// Gets or sets the ID of the field; the IDs of its controls start with it.
		/// </summary>
		public string ID
		{
			get { return id; }
			set { id = value; }
		}

		/// <summary>
		/// Gets the index of the URL among the URLs of the page.
		/// </summary>
		public int DataItemIndex
		{
			get { return dataItemIndex; }
		}

		/// <summary>
		/// Gets the URL as typed: the path, then "?" and the query string when there is one.
		/// </summary>
		public string Text
		{
			get
			{
				if (textBox == null)
					return url == null ? string.Empty : GetText(url);
				return textBox.Text.Trim();
			}
		}

		/// <summary>
		/// Gets a value indicating whether the URL is chosen as the default URL of the page.
		/// </summary>
		public bool IsDefault
		{
			get { return defaultButton != null && defaultButton.Checked; }
		}

		/// <summary>
		/// Makes the controls of the field: a list item with the text box and the default radio button.
		/// </summary>
		/// <returns>The list item to add to the list of URLs.</returns>
		public Control CreateChildControls()
		{
			string prefix = string.IsNullOrEmpty(id) ? "url" + dataItemIndex.ToString() : id;

			HtmlGenericControl item = new HtmlGenericControl("li");

			textBox = new TextBox();
			textBox.ID = prefix + "Text";
			textBox.CssClass = "url";
			if (dataItemIndex == 0)
			{
				textBox.ReadOnly = true;
				textBox.CssClass = "url readOnly";
			}
			item.Controls.Add(textBox);

			defaultButton = new RadioButton();
			defaultButton.ID = prefix + "Default";
			defaultButton.GroupName = DefaultGroup;
			defaultButton.Text = "Default";
			defaultButton.CssClass = "default";
			item.Controls.Add(defaultButton);

			if (url != null)
			{
				textBox.Text = GetText(url);
				CmsPage page = url.Page;
				if (page != null)
				{
					// CmsPage.DefaultUrl falls back to the first URL when the index is out of range
					int defaultIndex = page.DefaultUrlIndex;
					if (defaultIndex > page.Urls.Count - 1)
						defaultIndex = 0;
					defaultButton.Checked = defaultIndex == dataItemIndex;
				}
			}

			return item;
		}

		private static string GetText(CmsUrl url)
		{
			string text = url.Url == null ? string.Empty : url.Url;
			if (!string.IsNullOrEmpty(url.QueryString))
				text += "?" + url.QueryString;
			return text;
		}
	}
}
