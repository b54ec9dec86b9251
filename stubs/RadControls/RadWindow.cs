// Stand-in for Telerik RadControls (Telerik.WebControls): RadWindow and RadWindowManager. A window is a
// panel with a title bar, a close link and an iframe named after the window's client id, so a link
// with that target loads a page into it. It starts closed when InitialBehavior has Close or its manager
// is not VisibleOnPageLoad; opening it is the page's script, closing it a postback.
using System;
using System.Collections.ObjectModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	[Flags]
	public enum RadWindowBehaviorFlags
	{
		None = 0,
		Close = 1
	}

	public class RadWindowManager : WebControl
	{
		private RadWindowCollection windows;

		public string Skin { get { return ViewState.Get("Skin", "Default"); } set { ViewState["Skin"] = value; } }
		public string SkinsPath { get { return ViewState.Get("SkinsPath", string.Empty); } set { ViewState["SkinsPath"] = value; } }
		public bool VisibleOnPageLoad { get { return ViewState.Get("VisibleOnPageLoad", false); } set { ViewState["VisibleOnPageLoad"] = value; } }

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public RadWindowCollection Windows { get { return windows ?? (windows = new RadWindowCollection(this)); } }

		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			RadHelper.RegisterSkin(this, SkinsPath, Skin);
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			string css = CssClass;
			CssClass = ("RadWindowManager " + css).Trim();
			base.AddAttributesToRender(writer);
			CssClass = css;
		}
	}

	public class RadWindow : Panel, IPostBackEventHandler
	{
		public string Skin { get { return ViewState.Get("Skin", "Default"); } set { ViewState["Skin"] = value; } }
		public string SkinsPath { get { return ViewState.Get("SkinsPath", string.Empty); } set { ViewState["SkinsPath"] = value; } }
		public RadWindowBehaviorFlags InitialBehavior { get { return ViewState.Get("InitialBehavior", RadWindowBehaviorFlags.None); } set { ViewState["InitialBehavior"] = value; } }
		public bool Modal { get { return ViewState.Get("Modal", false); } set { ViewState["Modal"] = value; } }
		public bool ShowContentDuringLoad { get { return ViewState.Get("ShowContentDuringLoad", true); } set { ViewState["ShowContentDuringLoad"] = value; } }
		public string Title { get { return ViewState.Get("Title", string.Empty); } set { ViewState["Title"] = value; } }

		/// <summary>Name of a client function for the page's script; the stand-in closes by postback.</summary>
		public string OnClientClose { get { return ViewState.Get("OnClientClose", string.Empty); } set { ViewState["OnClientClose"] = value; } }

		private bool IsOpen
		{
			get
			{
				RadWindowManager manager = Parent as RadWindowManager;
				return (InitialBehavior & RadWindowBehaviorFlags.Close) == 0 && (manager == null || manager.VisibleOnPageLoad);
			}
		}

		void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
		{
			// Closing: the window renders closed again on this postback.
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			RadHelper.RegisterSkin(this, SkinsPath, Skin);
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			string css = CssClass;
			CssClass = ("RadWindow RadWindow_" + Skin + " " + css).Trim();
			writer.AddStyleAttribute(HtmlTextWriterStyle.Display, IsOpen ? "block" : "none");
			if (Modal)
				writer.AddStyleAttribute(HtmlTextWriterStyle.Position, "fixed");
			base.AddAttributesToRender(writer);
			CssClass = css;
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "rwTitlebar");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);
			writer.RenderBeginTag(HtmlTextWriterTag.Em);
			writer.WriteEncodedText(Title);
			writer.RenderEndTag();
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "rwCloseButton");
			writer.AddAttribute(HtmlTextWriterAttribute.Href, RadHelper.PostBackHref(this, "Close"));
			writer.RenderBeginTag(HtmlTextWriterTag.A);
			writer.Write("&times;");
			writer.RenderEndTag();
			writer.RenderEndTag();
			writer.AddAttribute(HtmlTextWriterAttribute.Name, ClientID);
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "rwContent");
			writer.AddAttribute(HtmlTextWriterAttribute.Src, "about:blank");
			writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "100%");
			writer.AddStyleAttribute(HtmlTextWriterStyle.Height, "100%");
			writer.RenderBeginTag(HtmlTextWriterTag.Iframe);
			writer.RenderEndTag();
			base.RenderContents(writer);
		}
	}

	/// <summary>The windows of a manager; adding one adds it to the manager's controls.</summary>
	public class RadWindowCollection : Collection<RadWindow>
	{
		private readonly RadWindowManager owner;

		internal RadWindowCollection(RadWindowManager owner)
		{
			this.owner = owner;
		}

		protected override void InsertItem(int index, RadWindow item)
		{
			base.InsertItem(index, item);
			owner.Controls.Add(item);
		}
	}
}
