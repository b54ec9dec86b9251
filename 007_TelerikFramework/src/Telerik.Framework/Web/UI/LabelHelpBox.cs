namespace Telerik.Web.UI
{
	using System;
	using System.ComponentModel;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	/// <summary>
	/// The label of a form field followed by a <see cref="HelpBox"/>: a link that opens a box with
	/// help about the field. The help text is the content of the control (its child controls).
	/// </summary>
	[ToolboxData("<{0}:LabelHelpBox runat=\"server\"></{0}:LabelHelpBox>")]
	public class LabelHelpBox : HelpBox
	{
		/// <summary>
		/// Gets or sets the text of the label.
		/// </summary>
		[Category("Appearance"), DefaultValue(""), Localizable(true)]
		public virtual string LabelText
		{
			get
			{
				object o = ViewState["LabelText"];
				return o == null ? String.Empty : (string)o;
			}
			set { ViewState["LabelText"] = value; }
		}

		/// <summary>
		/// Gets or sets the ID of the field the label is for.
		/// </summary>
		[Category("Behavior"), DefaultValue(""), IDReferenceProperty, Themeable(false)]
		public virtual string TargetID
		{
			get
			{
				object o = ViewState["TargetID"];
				return o == null ? String.Empty : (string)o;
			}
			set { ViewState["TargetID"] = value; }
		}

		/// <summary>
		/// Renders the label, then the help link and its box.
		/// </summary>
		protected override void RenderContents(HtmlTextWriter writer)
		{
			string target = this.TargetID;
			if (target.Length > 0)
				writer.AddAttribute(HtmlTextWriterAttribute.For, FieldLabel.GetTargetClientID(this, target));
			writer.RenderBeginTag(HtmlTextWriterTag.Label);
			writer.Write(this.LabelText);
			writer.RenderEndTag();
			writer.Write(" ");
			this.RenderHelp(writer);
		}
	}
}
