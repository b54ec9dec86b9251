using System;
using System.Collections;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Cms.Web.UI
{
	/// <summary>
	/// Shows the menu name of the page bound through <see cref="DataBoundControl.DataSourceID"/> (in the page
	/// editor's <see cref="ToolBar"/>, the staged page of a StagedPage_WB), with its title as tooltip.
	/// </summary>
	[ToolboxData("<{0}:PageTitle runat=server></{0}:PageTitle>")]
	public class PageTitle : DataBoundControl
	{
		/// <summary>
		/// Specifies the side the title text is aligned to.
		/// </summary>
		public enum TextRender
		{
			/// <summary>
			/// The text is aligned to the left.
			/// </summary>
			Left,

			/// <summary>
			/// The text is aligned to the right.
			/// </summary>
			Right
		}

		/// <summary>
		/// Gets or sets the side the title text is aligned to.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(TextRender.Left)]
		public TextRender TextAlign
		{
			get
			{
				object o = ViewState["TextAlign"];
				return o == null ? TextRender.Left : (TextRender)o;
			}
			set { ViewState["TextAlign"] = value; }
		}

		private string Text
		{
			get
			{
				string s = (string)ViewState["Text"];
				return s == null ? string.Empty : s;
			}
			set { ViewState["Text"] = value; }
		}

		private string PageToolTip
		{
			get
			{
				string s = (string)ViewState["PageToolTip"];
				return s == null ? string.Empty : s;
			}
			set { ViewState["PageToolTip"] = value; }
		}

		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}

		/// <summary>
		/// Reads the menu name and the title of the first data item (a page or a staged page).
		/// </summary>
		/// <param name="data">The data.</param>
		protected override void PerformDataBinding(IEnumerable data)
		{
			base.PerformDataBinding(data);

			string text = string.Empty;
			string toolTip = string.Empty;
			if (data != null)
			{
				IEnumerator items = data.GetEnumerator();
				if (items.MoveNext() && items.Current != null)
				{
					object item = items.Current;
					text = Convert.ToString(DataBinder.GetPropertyValue(item, "MenuName"));
					toolTip = Convert.ToString(DataBinder.GetPropertyValue(item, "Title"));
					if (string.IsNullOrEmpty(text))
						text = Convert.ToString(DataBinder.GetPropertyValue(item, "Name"));
				}
			}
			Text = text;
			PageToolTip = toolTip;
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			if (string.IsNullOrEmpty(CssClass))
				CssClass = "PagesTitle";
			base.AddAttributesToRender(writer);
			writer.AddStyleAttribute(HtmlTextWriterStyle.TextAlign, TextAlign == TextRender.Right ? "right" : "left");
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			writer.AddAttribute(HtmlTextWriterAttribute.Href, "#");
			if (PageToolTip.Length > 0)
				writer.AddAttribute(HtmlTextWriterAttribute.Title, PageToolTip);
			writer.RenderBeginTag(HtmlTextWriterTag.A);
			writer.WriteEncodedText(Text);
			writer.RenderEndTag();
		}
	}
}
