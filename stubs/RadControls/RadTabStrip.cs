// Stand-in for Telerik RadControls (Telerik.WebControls): RadTabStrip and RadMultiPage. The tab strip
// renders its tabs as postback links; a click selects the tab and the page view of the same index in
// the RadMultiPage named by MultiPageID. The multi-page is a MultiView that shows its selected PageView.
using System;
using System.Collections.ObjectModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	public class RadTabStrip : WebControl, IPostBackEventHandler
	{
		private readonly TabCollection tabs = new TabCollection();

		public string Skin { get { return ViewState.Get("Skin", "Default"); } set { ViewState["Skin"] = value; } }
		public string SkinsPath { get { return ViewState.Get("SkinsPath", string.Empty); } set { ViewState["SkinsPath"] = value; } }
		public string MultiPageID { get { return ViewState.Get("MultiPageID", string.Empty); } set { ViewState["MultiPageID"] = value; } }
		public int SelectedIndex { get { return ViewState.Get("SelectedIndex", -1); } set { ViewState["SelectedIndex"] = value; } }

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public TabCollection Tabs { get { return tabs; } }

		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

		private RadMultiPage MultiPage
		{
			get
			{
				if (MultiPageID.Length == 0)
					return null;
				Control container = NamingContainer ?? Page;
				return (container == null ? null : container.FindControl(MultiPageID)) as RadMultiPage;
			}
		}

		void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
		{
			int index;
			if (!int.TryParse(eventArgument, out index) || index < 0 || index >= tabs.Count)
				return;
			SelectedIndex = index;
			RadMultiPage multiPage = MultiPage;
			if (multiPage != null)
				multiPage.SelectedIndex = index;
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			RadHelper.RegisterSkin(this, SkinsPath, Skin);
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			string css = CssClass;
			CssClass = ("RadTabStrip RadTabStrip_" + Skin + " " + css).Trim();
			base.AddAttributesToRender(writer);
			CssClass = css;
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			writer.RenderBeginTag(HtmlTextWriterTag.Ul);
			for (int i = 0; i < tabs.Count; i++)
			{
				if (i == SelectedIndex)
					writer.AddAttribute(HtmlTextWriterAttribute.Class, "selected");
				writer.RenderBeginTag(HtmlTextWriterTag.Li);
				writer.AddAttribute(HtmlTextWriterAttribute.Href, RadHelper.PostBackHref(this, i.ToString()));
				writer.RenderBeginTag(HtmlTextWriterTag.A);
				writer.WriteEncodedText(tabs[i].Text ?? string.Empty);
				writer.RenderEndTag();
				writer.RenderEndTag();
			}
			writer.RenderEndTag();
		}
	}

	public class Tab
	{
		public Tab(string text)
		{
			Text = text;
		}

		/// <summary>
		/// Here Text is internal and set only through the constructor, and a tab has no other
		/// members. In Telerik's RadTabStrip, a Tab's Text is a public property that can be set.
		/// </summary>
		internal string Text { get; private set; }
	}

	public class TabCollection : Collection<Tab>
	{
	}

	/// <summary>A MultiView whose SelectedIndex (kept in ViewState) picks the page view shown.</summary>
	public class RadMultiPage : MultiView
	{
		public int SelectedIndex { get { return ViewState.Get("SelectedIndex", -1); } set { ViewState["SelectedIndex"] = value; } }

		public ViewCollection PageViews { get { return Views; } }

		protected override void OnPreRender(EventArgs e)
		{
			int index = SelectedIndex < Views.Count ? SelectedIndex : -1;
			if (ActiveViewIndex != index)
				ActiveViewIndex = index;
			base.OnPreRender(e);
		}
	}

	public class PageView : View
	{
	}
}
