// Stand-in for Telerik RadControls (Telerik.WebControls): the nodes of a RadTreeView. A node holds its
// text, value, look and state; the tree saves all nodes in its ViewState and renders them.
using System.Collections.ObjectModel;

namespace Telerik.WebControls
{
	/// <summary>How a node's children are loaded: present already, or by the tree's NodeExpand event.</summary>
	public enum ExpandMode
	{
		ClientSide,
		ServerSide,
		ServerSideCallBack
	}

	public class RadTreeNode
	{
		private readonly RadTreeNodeCollection nodes;

		public RadTreeNode()
		{
			nodes = new RadTreeNodeCollection(this);
		}

		public RadTreeNode(string text)
			: this()
		{
			Text = text;
		}

		public RadTreeNode(string text, string value)
			: this(text)
		{
			Value = value;
		}

		public string Text { get; set; }
		public string Value { get; set; }
		public string ToolTip { get; set; }
		public string CssClass { get; set; }
		public string CssClassOver { get; set; }
		public string CssClassSelect { get; set; }
		public string ImageUrl { get; set; }
		public string Category { get; set; }
		public string ContextMenuName { get; set; }
		public bool Expanded { get; set; }
		public bool Selected { get; set; }
		public ExpandMode ExpandMode { get; set; }
		public RadTreeNodeCollection Nodes { get { return nodes; } }
		public RadTreeNode Parent { get; internal set; }

		internal object[] SaveState()
		{
			object[] children = new object[nodes.Count];
			for (int i = 0; i < children.Length; i++)
				children[i] = nodes[i].SaveState();
			return new object[] { Text, Value, ToolTip, CssClass, CssClassOver, CssClassSelect, ImageUrl, Category, ContextMenuName,
				Expanded, Selected, (int)ExpandMode, children };
		}

		internal static RadTreeNode LoadState(object[] state)
		{
			RadTreeNode node = new RadTreeNode((string)state[0], (string)state[1]);
			node.ToolTip = (string)state[2];
			node.CssClass = (string)state[3];
			node.CssClassOver = (string)state[4];
			node.CssClassSelect = (string)state[5];
			node.ImageUrl = (string)state[6];
			node.Category = (string)state[7];
			node.ContextMenuName = (string)state[8];
			node.Expanded = (bool)state[9];
			node.Selected = (bool)state[10];
			node.ExpandMode = (ExpandMode)(int)state[11];
			foreach (object child in (object[])state[12])
				node.Nodes.Add(LoadState((object[])child));
			return node;
		}
	}

	public class RadTreeNodeCollection : Collection<RadTreeNode>
	{
		private readonly RadTreeNode owner;

		internal RadTreeNodeCollection(RadTreeNode owner)
		{
			this.owner = owner;
		}

		protected override void InsertItem(int index, RadTreeNode item)
		{
			item.Parent = owner;
			base.InsertItem(index, item);
		}

		protected override void SetItem(int index, RadTreeNode item)
		{
			item.Parent = owner;
			base.SetItem(index, item);
		}
	}
}
