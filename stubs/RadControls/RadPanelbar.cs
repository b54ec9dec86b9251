// Stand-in for Telerik RadControls (Telerik.WebControls): RadPanelbar, a list of collapsible panels.
// An item's header link posts back to expand or collapse it (the state is kept in the item's ViewState);
// an item with an ItemTemplate shows the template's controls, which stay in the page for their events.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	public class RadPanelbar : WebControl, INamingContainer
	{
		private RadPanelItemCollection items;

		public bool CausesValidation { get { return ViewState.Get("CausesValidation", true); } set { ViewState["CausesValidation"] = value; } }
		public string Skin { get { return ViewState.Get("Skin", "Default"); } set { ViewState["Skin"] = value; } }
		public string SkinsPath { get { return ViewState.Get("SkinsPath", string.Empty); } set { ViewState["SkinsPath"] = value; } }

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public RadPanelItemCollection Items { get { return items ?? (items = new RadPanelItemCollection(this)); } }

		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			RadHelper.RegisterSkin(this, SkinsPath, Skin);
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			string css = CssClass;
			CssClass = ("RadPanelbar RadPanelbar_" + Skin + " " + css).Trim();
			base.AddAttributesToRender(writer);
			CssClass = css;
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			RadPanelItem.RenderItems(writer, Items);
		}
	}

	public class RadPanelItem : Control, INamingContainer, IPostBackEventHandler
	{
		private RadPanelItemCollection items;
		private PlaceHolder templateHolder;

		public string Text { get { return ViewState.Get("Text", string.Empty); } set { ViewState["Text"] = value; } }
		public bool Expanded { get { return ViewState.Get("Expanded", false); } set { ViewState["Expanded"] = value; } }

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public RadPanelItemCollection Items { get { return items ?? (items = new RadPanelItemCollection(this)); } }

		[PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(RadPanelItem)), Browsable(false)]
		public ITemplate ItemTemplate { get; set; }

		private RadPanelbar Panelbar
		{
			get
			{
				Control parent = Parent;
				while (parent != null && !(parent is RadPanelbar))
					parent = parent.Parent;
				return (RadPanelbar)parent;
			}
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			if (ItemTemplate != null && templateHolder == null)
			{
				templateHolder = new PlaceHolder();
				ItemTemplate.InstantiateIn(templateHolder);
				Controls.Add(templateHolder);
			}
		}

		void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
		{
			RadPanelbar panelbar = Panelbar;
			if (panelbar != null && panelbar.CausesValidation && Page != null)
				Page.Validate();
			Expanded = !Expanded;
		}

		protected override void Render(HtmlTextWriter writer)
		{
			writer.AddAttribute(HtmlTextWriterAttribute.Class, Expanded ? "rpItem rpExpanded" : "rpItem");
			writer.RenderBeginTag(HtmlTextWriterTag.Li);
			if (templateHolder != null)
				templateHolder.RenderControl(writer);
			else
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Class, "rpLink");
				// Expanding or collapsing here always needs a postback through this link, whereas
				// the library's panel bar expands and collapses items in the browser without one.
				writer.AddAttribute(HtmlTextWriterAttribute.Href, RadHelper.PostBackHref(this, string.Empty));
				writer.RenderBeginTag(HtmlTextWriterTag.A);
				writer.WriteEncodedText(Text);
				writer.RenderEndTag();
			}
			if (Expanded || templateHolder != null)
				RenderItems(writer, Items);
			writer.RenderEndTag();
		}

		internal static void RenderItems(HtmlTextWriter writer, RadPanelItemCollection items)
		{
			if (items.Count == 0)
				return;
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "rpGroup");
			writer.RenderBeginTag(HtmlTextWriterTag.Ul);
			foreach (RadPanelItem item in items)
				if (item.Visible)
					item.RenderControl(writer);
			writer.RenderEndTag();
		}
	}

	/// <summary>The items of a panel bar or item; adding one adds it to the owner's controls.</summary>
	public class RadPanelItemCollection : Collection<RadPanelItem>
	{
		private readonly Control owner;

		internal RadPanelItemCollection(Control owner)
		{
			this.owner = owner;
		}

		protected override void InsertItem(int index, RadPanelItem item)
		{
			base.InsertItem(index, item);
			owner.Controls.Add(item);
		}

		protected override void RemoveItem(int index)
		{
			owner.Controls.Remove(this[index]);
			base.RemoveItem(index);
		}

		protected override void ClearItems()
		{
			foreach (RadPanelItem item in this)
				owner.Controls.Remove(item);
			base.ClearItems();
		}
	}
}
