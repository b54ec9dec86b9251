namespace Telerik.Web.UI
{
	using System;
	using System.ComponentModel;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	/// <summary>
	/// The label of a form field: renders &lt;label for="..."&gt; around its text, or around its child
	/// controls when it has some. Unlike Label.AssociatedControlID, the target may be anywhere near the
	/// label and may be added after it; a target that can't be found is named as given.
	/// </summary>
	[ToolboxData("<{0}:FieldLabel runat=\"server\" />")]
	public class FieldLabel : Label
	{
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
		/// Always a label element.
		/// </summary>
		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Label; }
		}

		/// <summary>
		/// Adds the for attribute, naming the client ID of the target.
		/// </summary>
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			base.AddAttributesToRender(writer);
			string target = this.TargetID;
			if (target.Length > 0)
				writer.AddAttribute(HtmlTextWriterAttribute.For, GetTargetClientID(this, target));
		}

		/// <summary>
		/// The client ID of the control that <paramref name="targetId"/> names, searched from
		/// <paramref name="label"/>; the ID itself when there is no such control.
		/// </summary>
		internal static string GetTargetClientID(Control label, string targetId)
		{
			Control target = null;
			if (label.NamingContainer != null)
				target = label.NamingContainer.FindControl(targetId);
			if (target == null)
				target = ControlHelper.FindControl(label, targetId);
			return target == null ? targetId : target.ClientID;
		}
	}
}
