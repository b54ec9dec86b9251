// Stand-in for Telerik RadControls (Telerik.WebControls.RadTreeViewContextMenu): the context menus a
// RadTreeView declares; a node names its menu through ContextMenuName. Showing them is client-side
// in the real suite, so here a menu is only its name.
using System.Collections.ObjectModel;

namespace Telerik.WebControls.RadTreeViewContextMenu
{
	public class ContextMenu
	{
		public string Name { get; set; }
	}

	public class ContextMenuCollection : Collection<ContextMenu>
	{
		/// <summary>The menu at the index, or null when there is none.</summary>
		public new ContextMenu this[int index] { get { return index >= 0 && index < Count ? base[index] : null; } }
	}
}
