namespace Telerik.Web.UI
{
	using System;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	/// <summary>
	/// A panel with a title that shows or hides its content when the title is clicked. The panel is
	/// opened and closed in the browser; whether it is collapsed is posted back with the form, so it
	/// stays as the user left it.
	/// </summary>
	[ParseChildren(false), PersistChildren(true)]
	[ToolboxData("<{0}:DropDownPanel runat=\"server\" Text=\"\"></{0}:DropDownPanel>")]
	public class DropDownPanel : WebControl, IPostBackDataHandler
	{
		/// <summary>
		/// Creates a panel, rendered as a div.
		/// </summary>
		public DropDownPanel()
			: base(HtmlTextWriterTag.Div)
		{
		}

		/// <summary>
		/// Gets or sets the title of the panel.
		/// </summary>
		[Category("Appearance"), DefaultValue(""), Localizable(true)]
		public virtual string Text
		{
			get
			{
				object o = ViewState["Text"];
				return o == null ? String.Empty : (string)o;
			}
			set { ViewState["Text"] = value; }
		}

		/// <summary>
		/// Gets or sets whether the content of the panel is hidden.
		/// </summary>
		[Category("Appearance"), DefaultValue(false)]
		public virtual bool Collapsed
		{
			get
			{
				object o = ViewState["Collapsed"];
				return o != null && (bool)o;
			}
			set { ViewState["Collapsed"] = value; }
		}

		/// <summary>
		/// Renders the field holding the state, the title and the content.
		/// </summary>
		protected override void RenderContents(HtmlTextWriter writer)
		{
			string stateId = this.ClientID + "_state";
			string contentId = this.ClientID + "_content";
			bool collapsed = this.Collapsed;

			writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
			writer.AddAttribute(HtmlTextWriterAttribute.Id, stateId);
			writer.AddAttribute(HtmlTextWriterAttribute.Name, this.UniqueID);
			writer.AddAttribute(HtmlTextWriterAttribute.Value, collapsed ? "1" : "0");
			writer.RenderBeginTag(HtmlTextWriterTag.Input);
			writer.RenderEndTag();

			writer.AddAttribute(HtmlTextWriterAttribute.Href, "#");
			writer.AddAttribute(HtmlTextWriterAttribute.Class, collapsed ? "DropDownPanelTitle Collapsed" : "DropDownPanelTitle Expanded");
			writer.AddAttribute(HtmlTextWriterAttribute.Onclick,
				"var c=document.getElementById('" + contentId + "'),s=document.getElementById('" + stateId + "'),h=c.style.display!='none';" +
				"c.style.display=h?'none':'';s.value=h?'1':'0';this.className=h?'DropDownPanelTitle Collapsed':'DropDownPanelTitle Expanded';return false;");
			writer.RenderBeginTag(HtmlTextWriterTag.A);
			writer.Write(this.Text);
			writer.RenderEndTag();

			writer.AddAttribute(HtmlTextWriterAttribute.Id, contentId);
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "DropDownPanelContent");
			if (collapsed)
				writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);
			this.RenderChildren(writer);
			writer.RenderEndTag();
		}

		/// <summary>
		/// Takes whether the panel is collapsed from the posted form.
		/// </summary>
		protected virtual bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			string state = postCollection[postDataKey];
			if (state == "1")
				this.Collapsed = true;
			else if (state == "0")
				this.Collapsed = false;
			return false;
		}

		/// <summary>
		/// The panel raises no event of its own.
		/// </summary>
		protected virtual void RaisePostDataChangedEvent()
		{
		}

		bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			return this.LoadPostData(postDataKey, postCollection);
		}

		void IPostBackDataHandler.RaisePostDataChangedEvent()
		{
			this.RaisePostDataChangedEvent();
		}
	}
}
