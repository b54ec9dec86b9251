namespace Telerik.Web.UI
{
	using System;
	using System.ComponentModel;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	/// <summary>
	/// A help link with a box of help text that opens and closes under it when the link is clicked.
	/// The help text is the content of the control (its child controls).
	/// </summary>
	[ParseChildren(false), PersistChildren(true)]
	[ToolboxData("<{0}:HelpBox runat=\"server\"></{0}:HelpBox>")]
	public class HelpBox : WebControl
	{
		/// <summary>
		/// Creates a help box, rendered as a span.
		/// </summary>
		public HelpBox()
			: base(HtmlTextWriterTag.Span)
		{
		}

		/// <summary>
		/// Gets or sets the text of the link that opens the box; "?" by default.
		/// </summary>
		[Category("Appearance"), DefaultValue("?"), Localizable(true)]
		public virtual string HelpText
		{
			get
			{
				object o = ViewState["HelpText"];
				return o == null ? "?" : (string)o;
			}
			set { ViewState["HelpText"] = value; }
		}

		/// <summary>
		/// Gets or sets the tooltip of the link.
		/// </summary>
		[Category("Appearance"), DefaultValue(""), Localizable(true)]
		public virtual string AlternateText
		{
			get
			{
				object o = ViewState["AlternateText"];
				return o == null ? String.Empty : (string)o;
			}
			set { ViewState["AlternateText"] = value; }
		}

		/// <summary>
		/// Gets or sets the CSS class of the box holding the help text.
		/// </summary>
		[Category("Appearance"), DefaultValue(""), CssClassProperty]
		public virtual string HelpBoxCssClass
		{
			get
			{
				object o = ViewState["HelpBoxCssClass"];
				return o == null ? String.Empty : (string)o;
			}
			set { ViewState["HelpBoxCssClass"] = value; }
		}

		/// <summary>
		/// Renders the link and the closed box with the help text.
		/// </summary>
		protected override void RenderContents(HtmlTextWriter writer)
		{
			this.RenderHelp(writer);
		}

		/// <summary>
		/// Renders the link and the box: the box is closed, and the link opens or closes it.
		/// </summary>
		protected void RenderHelp(HtmlTextWriter writer)
		{
			string boxId = this.ClientID + "_box";

			writer.AddAttribute(HtmlTextWriterAttribute.Href, "#");
			if (this.AlternateText.Length > 0)
				writer.AddAttribute(HtmlTextWriterAttribute.Title, this.AlternateText);
			writer.AddAttribute(HtmlTextWriterAttribute.Onclick, "var b=document.getElementById('" + boxId + "');if(b)b.style.display=b.style.display=='none'?'block':'none';return false;");
			writer.RenderBeginTag(HtmlTextWriterTag.A);
			writer.WriteEncodedText(this.HelpText);
			writer.RenderEndTag();

			writer.AddAttribute(HtmlTextWriterAttribute.Id, boxId);
			if (this.HelpBoxCssClass.Length > 0)
				writer.AddAttribute(HtmlTextWriterAttribute.Class, this.HelpBoxCssClass);
			writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
			writer.RenderBeginTag(HtmlTextWriterTag.Span);
			this.RenderChildren(writer);
			writer.RenderEndTag();
		}
	}
}
