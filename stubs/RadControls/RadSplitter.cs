// Stand-in for Telerik RadControls (Telerik.WebControls): RadSplitter, panes side by side in a flex box.
// A pane with a width keeps it and the last one takes the rest; a pane followed by a split bar can be
// resized by the user through the CSS resize handle (no script).
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	public enum RadSplitterResizeMode
	{
		SimpleSplitter
	}

	public class RadSplitter : WebControl
	{
		public string Skin { get { return ViewState.Get("Skin", "Default"); } set { ViewState["Skin"] = value; } }
		public string SkinsPath { get { return ViewState.Get("SkinsPath", string.Empty); } set { ViewState["SkinsPath"] = value; } }
		public RadSplitterResizeMode ResizeMode { get { return ViewState.Get("ResizeMode", RadSplitterResizeMode.SimpleSplitter); } set { ViewState["ResizeMode"] = value; } }
		public bool LiveResize { get { return ViewState.Get("LiveResize", false); } set { ViewState["LiveResize"] = value; } }

		/// <summary>The panes and split bars, in order.</summary>
		public ControlCollection Items { get { return Controls; } }

		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			RadHelper.RegisterSkin(this, SkinsPath, Skin);
			for (int i = 0; i < Controls.Count; i++)
			{
				RadPane pane = Controls[i] as RadPane;
				if (pane != null)
				{
					pane.Resizable = i + 1 < Controls.Count && Controls[i + 1] is RadSplitBar;
					pane.Last = i == Controls.Count - 1;
				}
			}
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			string css = CssClass;
			CssClass = ("RadSplitter RadSplitter_" + Skin + " " + css).Trim();
			writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "flex");
			base.AddAttributesToRender(writer);
			CssClass = css;
		}
	}

	public class RadPane : Panel
	{
		internal bool Resizable { get; set; }
		internal bool Last { get; set; }

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			string css = CssClass;
			CssClass = ("rspPane " + css).Trim();
			writer.AddStyleAttribute("flex", Width.IsEmpty || Last ? "1 1 auto" : "0 0 auto");
			writer.AddStyleAttribute(HtmlTextWriterStyle.Overflow, "auto");
			if (Resizable)
				writer.AddStyleAttribute("resize", "horizontal");
			base.AddAttributesToRender(writer);
			CssClass = css;
		}
	}

	public class RadSplitBar : WebControl
	{
		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			string css = CssClass;
			CssClass = ("rspResizeBar " + css).Trim();
			writer.AddStyleAttribute("flex", "0 0 4px");
			base.AddAttributesToRender(writer);
			CssClass = css;
		}
	}
}
