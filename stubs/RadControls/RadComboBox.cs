// Stand-in for Telerik RadControls (Telerik.WebControls): RadComboBox, a data-bound list of texts. With
// AllowCustomText it is a text box whose choices come from an HTML datalist (the browser completes the
// typed text); otherwise a select. The items live in ViewState and the posted text becomes Text.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	public class RadComboBox : DataBoundControl, ITextControl, IPostBackDataHandler
	{
		private readonly RadComboBoxItemCollection items = new RadComboBoxItemCollection();

		public string Skin { get { return ViewState.Get("Skin", "Default"); } set { ViewState["Skin"] = value; } }
		public bool AllowCustomText { get { return ViewState.Get("AllowCustomText", false); } set { ViewState["AllowCustomText"] = value; } }
		/// <summary>
		/// These are kept in ViewState only and Render never reads them, while the real control
		/// uses them on the client to split several typed entries and to highlight the first match.
		/// </summary>
		public string AutoCompleteSeparator { get { return ViewState.Get("AutoCompleteSeparator", string.Empty); } set { ViewState["AutoCompleteSeparator"] = value; } }
		public bool MarkFirstMatch { get { return ViewState.Get("MarkFirstMatch", false); } set { ViewState["MarkFirstMatch"] = value; } }

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public RadComboBoxItemCollection Items { get { return items; } }

		/// <summary>The typed or chosen text; the first item's text until one is posted or set.</summary>
		public string Text
		{
			get
			{
				string text = (string)ViewState["Text"];
				return text ?? (items.Count > 0 ? items[0].Text : string.Empty);
			}
			set { ViewState["Text"] = value; }
		}

		protected override void PerformDataBinding(IEnumerable data)
		{
			base.PerformDataBinding(data);
			items.Clear();
			if (data != null)
				foreach (object item in data)
					items.Add(new RadComboBoxItem(Convert.ToString(item)));
		}

		protected override object SaveViewState()
		{
			string[] texts = new string[items.Count];
			for (int i = 0; i < texts.Length; i++)
				texts[i] = items[i].Text;
			return new Pair(base.SaveViewState(), texts);
		}

		protected override void LoadViewState(object savedState)
		{
			Pair pair = (Pair)savedState;
			base.LoadViewState(pair.First);
			items.Clear();
			foreach (string text in (string[])pair.Second)
				items.Add(new RadComboBoxItem(text));
		}

		bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			string text = postCollection[postDataKey];
			if (text == null || text == Text)
				return false;
			Text = text;
			return true;
		}

		/// <summary>
		/// Empty here, so changed text raises no event, unlike the real control's TextChanged.
		/// </summary>
		void IPostBackDataHandler.RaisePostDataChangedEvent()
		{
		}

		protected override void Render(HtmlTextWriter writer)
		{
			string listId = ClientID + "_list";
			writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
			if (AllowCustomText)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
				writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
				writer.AddAttribute("list", listId);
			}
			string css = CssClass;
			CssClass = ("RadComboBox RadComboBox_" + Skin + " " + css).Trim();
			AddAttributesToRender(writer);
			CssClass = css;
			writer.RenderBeginTag(AllowCustomText ? HtmlTextWriterTag.Input : HtmlTextWriterTag.Select);
			if (AllowCustomText)
			{
				writer.RenderEndTag();
				writer.AddAttribute(HtmlTextWriterAttribute.Id, listId);
				writer.RenderBeginTag("datalist");
			}
			bool selected = false;
			foreach (RadComboBoxItem item in items)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Value, item.Text);
				if (!AllowCustomText && !selected && item.Text == Text)
				{
					writer.AddAttribute(HtmlTextWriterAttribute.Selected, "selected");
					selected = true;
				}
				writer.RenderBeginTag(HtmlTextWriterTag.Option);
				writer.WriteEncodedText(item.Text);
				writer.RenderEndTag();
			}
			writer.RenderEndTag();
		}
	}

	public class RadComboBoxItem
	{
		public RadComboBoxItem(string text)
		{
			Text = text ?? string.Empty;
		}

		/// <summary>
		/// Internal here and with no Value, unlike the real item's public Text and Value.
		/// </summary>
		internal string Text { get; private set; }
	}

	public class RadComboBoxItemCollection : Collection<RadComboBoxItem>
	{
	}
}
