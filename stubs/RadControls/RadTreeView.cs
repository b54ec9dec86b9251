// Stand-in for Telerik RadControls (Telerik.WebControls): RadTreeView, a tree of nested HTML lists. Its
// nodes live in ViewState (so code that builds them on the first request only keeps them); + and -
// links post back to expand (raising NodeExpand for server-side nodes) and collapse, node texts post
// back as NodeClick when AutoPostBack is on, the selected node is an editable text box when
// AllowNodeEditing is on (a changed text raises NodeEdit). A node's text calls the BeforeClientClick hook,
// when there is one, with the node's Value and Text. With DragAndDrop a node can be dragged onto another
// (HTML drag and drop): the BeforeClientDrop hook, when the page has it, gets the two nodes ({Value, Text}),
// and unless it returns false the drop posts "Drop:<source path>:<target path>" back to raise NodeDrop.
// BeforeClientContextMenu is kept, not called.
using System;
using System.Collections.Specialized;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.WebControls.RadTreeViewContextMenu;

namespace Telerik.WebControls
{
	public class RadTreeView : WebControl, IPostBackEventHandler, IPostBackDataHandler
	{
		public delegate void RadTreeViewEventHandler(object o, RadTreeNodeEventArgs e);

		private readonly RadTreeNodeCollection nodes = new RadTreeNodeCollection(null);
		private readonly ContextMenuCollection contextMenus = new ContextMenuCollection();
		private RadTreeNodeEventArgs editArgs;

		public event RadTreeViewEventHandler NodeClick;
		public event RadTreeViewEventHandler NodeExpand;
		public event RadTreeViewEventHandler NodeEdit;
		public event RadTreeViewEventHandler NodeDrop;

		#region Properties

		public bool AutoPostBack { get { return ViewState.Get("AutoPostBack", false); } set { ViewState["AutoPostBack"] = value; } }
		public string Skin { get { return ViewState.Get("Skin", "Default"); } set { ViewState["Skin"] = value; } }
		public string SkinsPath { get { return ViewState.Get("SkinsPath", string.Empty); } set { ViewState["SkinsPath"] = value; } }
		public string ImagesBaseDir { get { return ViewState.Get("ImagesBaseDir", string.Empty); } set { ViewState["ImagesBaseDir"] = value; } }
		public bool DragAndDrop { get { return ViewState.Get("DragAndDrop", false); } set { ViewState["DragAndDrop"] = value; } }
		/// <summary>
		/// Only stored: nothing here reads it, and a drop always lands on another node's row,
		/// unlike RadTreeView, where this setting also lets a node be dropped between two nodes.
		/// </summary>
		public bool DragAndDropBetweenNodes { get { return ViewState.Get("DragAndDropBetweenNodes", false); } set { ViewState["DragAndDropBetweenNodes"] = value; } }
		public bool AllowNodeEditing { get { return ViewState.Get("AllowNodeEditing", false); } set { ViewState["AllowNodeEditing"] = value; } }
		public bool SingleExpandPath { get { return ViewState.Get("SingleExpandPath", false); } set { ViewState["SingleExpandPath"] = value; } }
		public string BeforeClientClick { get { return ViewState.Get("BeforeClientClick", string.Empty); } set { ViewState["BeforeClientClick"] = value; } }
		public string BeforeClientDrop { get { return ViewState.Get("BeforeClientDrop", string.Empty); } set { ViewState["BeforeClientDrop"] = value; } }
		public string BeforeClientContextMenu { get { return ViewState.Get("BeforeClientContextMenu", string.Empty); } set { ViewState["BeforeClientContextMenu"] = value; } }

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public RadTreeNodeCollection Nodes { get { return nodes; } }

		/// <summary>
		/// The menus are only held: nothing here renders them or opens one on a right-click, unlike
		/// RadTreeView, which shows a node's context menu when the node is right-clicked.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public ContextMenuCollection ContextMenus { get { return contextMenus; } }

		public RadTreeNode SelectedNode { get { return Find(nodes, n => n.Selected); } }

		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

		#endregion

		public RadTreeNode FindNodeByValue(string value)
		{
			return Find(nodes, n => n.Value == value);
		}

		private static RadTreeNode Find(RadTreeNodeCollection list, Predicate<RadTreeNode> match)
		{
			foreach (RadTreeNode node in list)
			{
				RadTreeNode found = match(node) ? node : Find(node.Nodes, match);
				if (found != null)
					return found;
			}
			return null;
		}

		private RadTreeNode FindByPath(string path)
		{
			RadTreeNode node = null;
			RadTreeNodeCollection list = nodes;
			foreach (string part in (path ?? string.Empty).Split('_'))
			{
				int index;
				if (!int.TryParse(part, out index) || index < 0 || index >= list.Count)
					return null;
				node = list[index];
				list = node.Nodes;
			}
			return node;
		}

		#region State and events

		protected override object SaveViewState()
		{
			object[] state = new object[nodes.Count];
			for (int i = 0; i < state.Length; i++)
				state[i] = nodes[i].SaveState();
			return new Pair(base.SaveViewState(), state);
		}

		protected override void LoadViewState(object savedState)
		{
			Pair pair = savedState as Pair;
			if (pair == null)
			{
				base.LoadViewState(savedState);
				return;
			}
			base.LoadViewState(pair.First);
			nodes.Clear();
			foreach (object node in (object[])pair.Second)
				nodes.Add(RadTreeNode.LoadState((object[])node));
		}

		void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
		{
			string[] parts = (eventArgument ?? string.Empty).Split(':');
			RadTreeNode node = FindByPath(parts.Length > 1 ? parts[1] : null);
			if (node == null)
				return;
			RadTreeNodeEventArgs e = new RadTreeNodeEventArgs();
			switch (parts[0])
			{
				case "Click":
					Deselect(nodes);
					node.Selected = true;
					e.NodeClicked = node;
					if (NodeClick != null)
						NodeClick(this, e);
					break;
				case "Expand":
					if (SingleExpandPath)
						foreach (RadTreeNode sibling in node.Parent == null ? nodes : node.Parent.Nodes)
							sibling.Expanded = false;
					node.Expanded = true;
					e.NodeClicked = node;
					if (node.ExpandMode != ExpandMode.ClientSide && NodeExpand != null)
						NodeExpand(this, e);
					break;
				case "Collapse":
					node.Expanded = false;
					break;
				case "Drop":
					e.SourceDragNode = node;
					e.DestDragNode = FindByPath(parts.Length > 2 ? parts[2] : null);
					if (e.DestDragNode != null && NodeDrop != null)
						NodeDrop(this, e);
					break;
			}
		}

		private static void Deselect(RadTreeNodeCollection list)
		{
			foreach (RadTreeNode node in list)
			{
				node.Selected = false;
				Deselect(node.Nodes);
			}
		}

		bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			string prefix = UniqueID + "$edit$";
			foreach (string key in postCollection.AllKeys)
			{
				if (key == null || !key.StartsWith(prefix, StringComparison.Ordinal))
					continue;
				RadTreeNode node = FindByPath(key.Substring(prefix.Length));
				string text = postCollection[key];
				if (node != null && text != null && text != node.Text)
				{
					editArgs = new RadTreeNodeEventArgs();
					editArgs.NodeEdited = node;
					editArgs.NewText = text;
					return true;
				}
			}
			return false;
		}

		void IPostBackDataHandler.RaisePostDataChangedEvent()
		{
			if (editArgs != null && NodeEdit != null)
				NodeEdit(this, editArgs);
			editArgs = null;
		}

		#endregion

		#region Rendering

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			RadHelper.RegisterSkin(this, SkinsPath, Skin);
			if (AllowNodeEditing && Page != null)
				Page.RegisterRequiresPostBack(this);
			if (DragAndDrop && Page != null)
			{
				Page.ClientScript.GetPostBackEventReference(this, string.Empty);
				Page.ClientScript.RegisterClientScriptBlock(typeof(RadTreeView), "DragAndDrop", DragAndDropScript, true);
			}
		}

		/// <summary>The dragged node's row is kept; a drop on another row of its tree calls the hook and posts the Drop.</summary>
		private const string DragAndDropScript = @"var RadTreeView = {
	Row: function (element) {
		while (element && !(element.getAttribute && element.getAttribute('data-path')))
			element = element.parentNode;
		return element;
	},
	Drag: function (e) {
		RadTreeView.dragged = RadTreeView.Row(e.target);
		if (RadTreeView.dragged)
			e.dataTransfer.setData('text', RadTreeView.dragged.getAttribute('data-path'));
	},
	Drop: function (e, tree, uniqueId, hook) {
		e.preventDefault();
		var source = RadTreeView.dragged, target = RadTreeView.Row(e.target);
		RadTreeView.dragged = null;
		if (!source || !target || source == target || !tree.contains(source) || !tree.contains(target))
			return;
		var node = function (row) { return { Value: row.getAttribute('data-value'), Text: row.getAttribute('data-text') }; };
		if (typeof window[hook] == 'function' && window[hook](node(source), node(target)) === false)
			return;
		__doPostBack(uniqueId, 'Drop:' + source.getAttribute('data-path') + ':' + target.getAttribute('data-path'));
	}
};
";

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			string css = CssClass;
			CssClass = ("RadTreeView RadTreeView_" + Skin + " " + css).Trim();
			base.AddAttributesToRender(writer);
			if (DragAndDrop)
			{
				writer.AddAttribute("ondragstart", "RadTreeView.Drag(event)");
				writer.AddAttribute("ondragover", "event.preventDefault()");
				writer.AddAttribute("ondrop", "RadTreeView.Drop(event, this, '" + UniqueID + "', '" + BeforeClientDrop + "')");
			}
			CssClass = css;
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			StringBuilder html = new StringBuilder();
			RenderNodes(html, nodes, string.Empty);
			writer.Write(html.ToString());
		}

		private void RenderNodes(StringBuilder html, RadTreeNodeCollection list, string path)
		{
			if (list.Count == 0)
				return;
			html.Append("<ul class=\"rtUL\">");
			for (int i = 0; i < list.Count; i++)
			{
				RadTreeNode node = list[i];
				string nodePath = path + i;
				string css = ("rtIn " + node.CssClass + (node.Selected ? " rtSelected " + node.CssClassSelect : string.Empty)).Trim();
				html.Append("<li class=\"rtLI\"><div class=\"rtTop\"");
				if (DragAndDrop)
					html.AppendFormat(" draggable=\"true\" data-path=\"{0}\" data-value=\"{1}\" data-text=\"{2}\"", nodePath, RadHelper.Encode(node.Value), RadHelper.Encode(node.Text));
				html.Append(">");
				if (node.Nodes.Count > 0 || node.ExpandMode != ExpandMode.ClientSide)
				{
					bool open = node.Expanded && node.Nodes.Count > 0;
					html.AppendFormat("<a class=\"{0}\" href=\"{1}\">{2}</a> ", open ? "rtMinus" : "rtPlus",
						RadHelper.Encode(RadHelper.PostBackHref(this, (open ? "Collapse:" : "Expand:") + nodePath)), open ? "&minus;" : "+");
				}
				if (!string.IsNullOrEmpty(node.ImageUrl))
					html.AppendFormat("<img class=\"rtImg\" src=\"{0}\" alt=\"\" /> ", RadHelper.Encode(ImageUrl(node.ImageUrl)));
				string tip = string.IsNullOrEmpty(node.ToolTip) ? string.Empty : " title=\"" + RadHelper.Encode(node.ToolTip) + "\"";
				if (node.Selected && AllowNodeEditing)
					html.AppendFormat("<input type=\"text\" class=\"{0}\" name=\"{1}$edit${2}\" value=\"{3}\"{4} />", RadHelper.Encode(css), UniqueID, nodePath, RadHelper.Encode(node.Text), tip);
				else if (BeforeClientClick.Length > 0)
					html.AppendFormat("<a class=\"{0}\" href=\"#\" onclick=\"{1}\"{2}>{3}</a>", RadHelper.Encode(css), RadHelper.Encode("return " + BeforeClientClick + "({Value:'"
						+ HttpUtility.JavaScriptStringEncode(node.Value) + "',Text:'" + HttpUtility.JavaScriptStringEncode(node.Text) + "'});"), tip, RadHelper.Encode(node.Text));
				else if (AutoPostBack)
					html.AppendFormat("<a class=\"{0}\" href=\"{1}\"{2}>{3}</a>", RadHelper.Encode(css), RadHelper.Encode(RadHelper.PostBackHref(this, "Click:" + nodePath)), tip, RadHelper.Encode(node.Text));
				else
					html.AppendFormat("<span class=\"{0}\"{1}>{2}</span>", RadHelper.Encode(css), tip, RadHelper.Encode(node.Text));
				html.Append("</div>");
				if (node.Expanded)
					RenderNodes(html, node.Nodes, nodePath + "_");
				html.Append("</li>");
			}
			html.Append("</ul>");
		}

		private string ImageUrl(string url)
		{
			if (!url.StartsWith("~") && !url.StartsWith("/") && url.IndexOf(':') < 0 && ImagesBaseDir.Length > 0)
				url = ImagesBaseDir.TrimEnd('/') + "/" + url;
			return ResolveUrl(url);
		}

		#endregion
	}

	public class RadTreeNodeEventArgs : EventArgs
	{
		internal RadTreeNodeEventArgs()
		{
		}

		public RadTreeNode NodeClicked { get; internal set; }
		public RadTreeNode NodeEdited { get; internal set; }
		public string NewText { get; internal set; }
		public RadTreeNode SourceDragNode { get; internal set; }
		public RadTreeNode DestDragNode { get; internal set; }
	}
}
