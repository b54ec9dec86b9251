// Stand-in for Telerik RadControls (Telerik.WebControls): RadEditor, an HTML editor reduced to its source
// view. The HTML is edited in a text area, posted back into Html (raising TextChanged) and kept in
// ViewState. The enabled toolbars and tools are listed above it (no script runs them); the enabled
// modules render below it: word and character counts, and a preview of the HTML.
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.WebControls.RadEditorUtils;

namespace Telerik.WebControls
{
	public class RadEditor : WebControl, IPostBackDataHandler
	{
		private const string StatisticsModule = "RadEditorStatistics", PreviewModule = "RadEditorPreview";
		private ToolbarCollection toolbars;
		private ModuleCollection modules;

		public event EventHandler TextChanged;

		[Browsable(false)]
		public string Html { get { return ViewState.Get("Html", string.Empty); } set { ViewState["Html"] = value; } }

		public bool ShowSubmitCancelButtons { get { return ViewState.Get("ShowSubmitCancelButtons", true); } set { ViewState["ShowSubmitCancelButtons"] = value; } }

		[Browsable(false)]
		public ToolbarCollection Toolbars
		{
			get
			{
				if (toolbars == null)
				{
					// The default toolbars are fixed here in code, whereas the library's editor
					// reads its toolbars from its tools file.
					toolbars = new ToolbarCollection();
					toolbars.Add(new Toolbar("MainToolbar", "Bold", "Italic", "Underline", "StrikeThrough", "JustifyLeft", "JustifyCenter", "JustifyRight",
						"InsertOrderedList", "InsertUnorderedList", "Indent", "Outdent"));
					toolbars.Add(new Toolbar("InsertToolbar", "LinkManager", "Unlink", "ImageManager", "InsertTable", "InsertHorizontalRule"));
					toolbars.Add(new Toolbar("EditToolbar", "Cut", "Copy", "Paste", "Undo", "Redo", "FormatStripper"));
				}
				return toolbars;
			}
		}

		[Browsable(false)]
		public ModuleCollection Modules
		{
			get
			{
				if (modules == null)
				{
					modules = new ModuleCollection();
					modules.Add(new Module(StatisticsModule));
					modules.Add(new Module(PreviewModule));
				}
				return modules;
			}
		}

		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

		bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			string html = postCollection[postDataKey];
			if (html == null || html == Html)
				return false;
			Html = html;
			return true;
		}

		void IPostBackDataHandler.RaisePostDataChangedEvent()
		{
			if (TextChanged != null)
				TextChanged(this, EventArgs.Empty);
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			string css = CssClass;
			CssClass = ("RadEditor " + css).Trim();
			base.AddAttributesToRender(writer);
			CssClass = css;
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			foreach (Toolbar toolbar in Toolbars)
			{
				if (!toolbar.IsEnabled)
					continue;
				writer.AddAttribute(HtmlTextWriterAttribute.Class, "reToolbar");
				writer.AddAttribute(HtmlTextWriterAttribute.Title, toolbar.Name);
				writer.RenderBeginTag(HtmlTextWriterTag.Ul);
				foreach (Tool tool in toolbar.Tools)
				{
					if (!tool.IsEnabled)
						continue;
					writer.AddAttribute(HtmlTextWriterAttribute.Class, "reTool reTool_" + tool.CommandName);
					writer.RenderBeginTag(HtmlTextWriterTag.Li);
					writer.WriteEncodedText(tool.CommandName);
					writer.RenderEndTag();
				}
				writer.RenderEndTag();
			}

			writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
			writer.AddAttribute(HtmlTextWriterAttribute.Rows, "15");
			writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "100%");
			writer.RenderBeginTag(HtmlTextWriterTag.Textarea);
			writer.WriteEncodedText(Html);
			writer.RenderEndTag();

			Module statistics = Modules[StatisticsModule], preview = Modules[PreviewModule];
			if (statistics != null && statistics.IsEnabled)
			{
				string text = HttpUtility.HtmlDecode(Regex.Replace(Html, "<[^>]*>", " "));
				int words = Regex.Matches(text, @"\S+").Count;
				writer.AddAttribute(HtmlTextWriterAttribute.Class, "reModule reStatistics");
				writer.RenderBeginTag(HtmlTextWriterTag.Div);
				writer.WriteEncodedText(string.Format("Words: {0} Characters: {1}", words, Regex.Replace(text, @"\s+", " ").Trim().Length));
				writer.RenderEndTag();
			}
			if (preview != null && preview.IsEnabled && Html.Length > 0)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Class, "reModule rePreview");
				writer.RenderBeginTag(HtmlTextWriterTag.Div);
				writer.Write(Html);
				writer.RenderEndTag();
			}
			if (ShowSubmitCancelButtons)
				writer.Write("<p class=\"reButtons\"><input type=\"submit\" value=\"Submit\" /> <input type=\"reset\" value=\"Cancel\" /></p>");
		}
	}
}
