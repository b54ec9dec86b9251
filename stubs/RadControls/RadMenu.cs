// Stand-in for Telerik RadControls (Telerik.WebControls): RadMenu, a list of items that post back and
// raise ItemClick. The items live in ViewState, so a click finds the item the page rendered. A context
// menu (IsContext) renders the same list with a "context" class; opening it on right-click is the
// page's script, and the client hooks are kept, not called.
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	public delegate void RadMenuEventHandler(object sender, RadMenuEventArgs e);

	public class RadMenu : WebControl, IPostBackEventHandler
	{
		private readonly RadMenuItemCollection items = new RadMenuItemCollection();

		public event RadMenuEventHandler ItemClick;

		public string Skin { get { return ViewState.Get("Skin", "Default"); } set { ViewState["Skin"] = value; } }
		public string SkinsPath { get { return ViewState.Get("SkinsPath", string.Empty); } set { ViewState["SkinsPath"] = value; } }
		public bool IsContext { get { return ViewState.Get("IsContext", false); } set { ViewState["IsContext"] = value; } }
		public string ContextMenuElementID { get { return ViewState.Get("ContextMenuElementID", string.Empty); } set { ViewState["ContextMenuElementID"] = value; } }
		public string OnClientItemClicking { get { return ViewState.Get("OnClientItemClicking", string.Empty); } set { ViewState["OnClientItemClicking"] = value; } }
		public string OnClientContextHidden { get { return ViewState.Get("OnClientContextHidden", string.Empty); } set { ViewState["OnClientContextHidden"] = value; } }

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public RadMenuItemCollection Items { get { return items; } }

		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Ul; } }

		protected override object SaveViewState()
		{
			object[] state = new object[items.Count];
			for (int i = 0; i < state.Length; i++)
				state[i] = new object[] { items[i].Text, items[i].Value, items[i].PostBack };
			return new Pair(base.SaveViewState(), state);
		}

		protected override void LoadViewState(object savedState)
		{
			Pair pair = (Pair)savedState;
			base.LoadViewState(pair.First);
			items.Clear();
			foreach (object[] state in (object[])pair.Second)
			{
				RadMenuItem item = new RadMenuItem((string)state[0]);
				item.Value = (string)state[1];
				item.PostBack = (bool)state[2];
				items.Add(item);
			}
		}

		void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
		{
			int index;
			if (int.TryParse(eventArgument, out index) && index >= 0 && index < items.Count && ItemClick != null)
				ItemClick(this, new RadMenuEventArgs(items[index]));
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			RadHelper.RegisterSkin(this, SkinsPath, Skin);
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			string css = CssClass;
			CssClass = ("RadMenu RadMenu_" + Skin + (IsContext ? " context " : " ") + css).Trim();
			base.AddAttributesToRender(writer);
			CssClass = css;
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			StringBuilder html = new StringBuilder();
			for (int i = 0; i < items.Count; i++)
			{
				string text = RadHelper.Encode(items[i].Text);
				if (items[i].PostBack)
					html.AppendFormat("<li class=\"item\"><a href=\"{0}\">{1}</a></li>", RadHelper.Encode(RadHelper.PostBackHref(this, i.ToString())), text);
				else
					html.AppendFormat("<li class=\"item\"><span>{0}</span></li>", text);
			}
			writer.Write(html.ToString());
		}
	}

	/// <summary>
	/// The item has only text, a value and a postback flag, with no child items, NavigateUrl or
	/// image as the library's item has. Its Text cannot be set after construction, unlike the
	/// library's, where Text is a public settable property.
	/// </summary>
	public class RadMenuItem
	{
		private bool postBack = true;

		public RadMenuItem(string text)
		{
			Text = text;
		}

		internal string Text { get; private set; }
		public string Value { get; set; }

		/// <summary>Whether a click posts back and raises the menu's ItemClick.</summary>
		public bool PostBack { get { return postBack; } set { postBack = value; } }
	}

	public class RadMenuItemCollection : Collection<RadMenuItem>
	{
	}

	public class RadMenuEventArgs : EventArgs
	{
		private readonly RadMenuItem item;

		internal RadMenuEventArgs(RadMenuItem item)
		{
			this.item = item;
		}

		public RadMenuItem Item { get { return item; } }
	}
}
