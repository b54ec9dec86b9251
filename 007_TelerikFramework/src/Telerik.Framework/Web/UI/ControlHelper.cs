namespace Telerik.Web.UI
{
	using System;
	using System.Collections.Generic;
	using System.Web.UI;

	/// <summary>
	/// Searches the control tree: the controls of a template, a control placed elsewhere on the page.
	/// </summary>
	/// <remarks>
	/// The children of a control are searched in document order, depth first. Only the controls that
	/// exist are searched: a composite control whose children are not created yet is not made to
	/// create them.
	/// </remarks>
	public static class ControlHelper
	{
		/// <summary>
		/// Gets the first control under <paramref name="control"/> that is of type T,
		/// or null when there is none.
		/// </summary>
		public static T GetChildControl<T>(Control control) where T : class
		{
			return (T)(object)GetControl(control, typeof(T));
		}

		/// <summary>
		/// Gets the control under <paramref name="control"/> that has the given ID and is of type T,
		/// or null when there is none.
		/// </summary>
		public static T GetChildControl<T>(Control control, string id) where T : class
		{
			if (control == null)
				throw new ArgumentNullException("control");
			if (String.IsNullOrEmpty(id))
				throw new ArgumentNullException("id");

			foreach (Control child in Descendants(control))
			{
				if (child.ID == id && child is T)
					return (T)(object)child;
			}
			return null;
		}

		/// <summary>
		/// Gets all the controls under <paramref name="control"/> that are of the given type
		/// (a class or an interface), in document order.
		/// </summary>
		public static IList<Control> GetChildControls(Control control, Type type)
		{
			if (control == null)
				throw new ArgumentNullException("control");
			if (type == null)
				throw new ArgumentNullException("type");

			List<Control> list = new List<Control>();
			foreach (Control child in Descendants(control))
			{
				if (type.IsInstanceOfType(child))
					list.Add(child);
			}
			return list;
		}

		/// <summary>
		/// Gets the first control under <paramref name="control"/> that is of the given type
		/// (a class or an interface), or null when there is none.
		/// </summary>
		public static Control GetControl(Control control, Type type)
		{
			if (control == null)
				throw new ArgumentNullException("control");
			if (type == null)
				throw new ArgumentNullException("type");

			foreach (Control child in Descendants(control))
			{
				if (type.IsInstanceOfType(child))
					return child;
			}
			return null;
		}

		/// <summary>
		/// Finds a control by its ID from the place of <paramref name="control"/>: in the naming
		/// container of the control and in each naming container above it, as a control's ID
		/// property (ToolBarID, ControlPanelID) names a control beside it; then anywhere on the page.
		/// Returns null when no control has the ID.
		/// </summary>
		public static Control FindControl(Control control, string id)
		{
			if (control == null)
				throw new ArgumentNullException("control");
			if (String.IsNullOrEmpty(id))
				throw new ArgumentNullException("id");

			Control root = control;
			for (Control container = control; container != null; container = container.Parent)
			{
				if (container is INamingContainer || container.Parent == null)
				{
					Control found = container.FindControl(id);
					if (found != null)
						return found;
				}
				root = container;
			}

			if (root.ID == id)
				return root;
			foreach (Control child in Descendants(root))
			{
				if (child.ID == id)
					return child;
			}
			return null;
		}

		/// <summary>
		/// Makes the controls under <paramref name="container"/> that registered for control state give up
		/// their places once the page's controls of this request have registered (at PreRenderComplete), before
		/// the container makes its children again. Mono keeps the control state of a page by the order in which
		/// controls register for it, not by their IDs: the controls thrown away would keep their places, and the
		/// controls made in their stead would get their state on the next postback.
		/// </summary>
		public static void ReleaseControlState(Control container)
		{
			Page page = container.Page;
			if (page == null || !container.HasControls())
				return;
			List<Control> registered = new List<Control>();
			foreach (Control control in Descendants(container))
			{
				if (page.RequiresControlState(control))
					registered.Add(control);
			}
			if (registered.Count > 0)
				page.PreRenderComplete += delegate
				{
					foreach (Control control in registered)
						page.UnregisterRequiresControlState(control);
				};
		}

		/// <summary>
		/// The controls under a control, in document order (depth first).
		/// </summary>
		internal static IEnumerable<Control> Descendants(Control control)
		{
			Stack<IEnumerator<Control>> stack = new Stack<IEnumerator<Control>>();
			stack.Push(Children(control.Controls));
			while (stack.Count > 0)
			{
				IEnumerator<Control> children = stack.Peek();
				if (!children.MoveNext())
				{
					stack.Pop();
					continue;
				}
				Control child = children.Current;
				yield return child;
				if (child.HasControls())
					stack.Push(Children(child.Controls));
			}
		}

		private static IEnumerator<Control> Children(ControlCollection controls)
		{
			// a copy, so that a caller may add to the tree while it walks it
			Control[] list = new Control[controls.Count];
			controls.CopyTo(list, 0);
			return ((IEnumerable<Control>)list).GetEnumerator();
		}
	}
}
