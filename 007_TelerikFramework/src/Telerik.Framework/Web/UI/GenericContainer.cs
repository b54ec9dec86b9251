namespace Telerik.Web.UI
{
	using System;
	using System.Collections.Generic;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	/// <summary>
	/// The container a control instantiates one of its templates in. It holds the controls of the
	/// template, finds the ones the owner works with by ID or by type, and raises the commands of the
	/// buttons inside it as its <see cref="Command"/> event.
	/// </summary>
	/// <typeparam name="TOwner">The type of the control whose template the container holds.</typeparam>
	public class GenericContainer<TOwner> : Control, INamingContainer
	{
		private static readonly object EventCommandKey = new object();

		private TOwner owner;
		private bool bubbleCommands;

		/// <summary>
		/// Creates a container for a template of <paramref name="owner"/>. The commands of its
		/// buttons end at the container's <see cref="Command"/> event.
		/// </summary>
		public GenericContainer(TOwner owner)
			: this(owner, false)
		{
		}

		/// <summary>
		/// Creates a container for a template of <paramref name="owner"/>.
		/// </summary>
		/// <param name="owner">The control whose template the container holds.</param>
		/// <param name="bubbleCommands">True to pass the commands of the buttons inside on to the
		/// parents of the container after raising <see cref="Command"/>; false to end them there.</param>
		public GenericContainer(TOwner owner, bool bubbleCommands)
		{
			this.owner = owner;
			this.bubbleCommands = bubbleCommands;
		}

		/// <summary>
		/// Gets the control whose template the container holds.
		/// </summary>
		public TOwner Owner
		{
			get { return this.owner; }
		}

		/// <summary>
		/// Gets the control whose Controls are the top controls of the template: the container itself.
		/// </summary>
		public Control Container
		{
			get { return this; }
		}

		/// <summary>
		/// Occurs when a button inside the container is clicked (its Command event bubbles up).
		/// </summary>
		public event CommandEventHandler Command
		{
			add { Events.AddHandler(EventCommandKey, value); }
			remove { Events.RemoveHandler(EventCommandKey, value); }
		}

		/// <summary>
		/// Gets the first control of type T in the template.
		/// </summary>
		/// <exception cref="InvalidOperationException">The template has no control of type T.</exception>
		public T FindRequiredControl<T>() where T : class
		{
			T control = this.FindOptionalControl<T>();
			if (control == null)
				throw new InvalidOperationException(String.Format("The template of {0} must contain a control of type {1}.", typeof(TOwner).Name, typeof(T).FullName));
			return control;
		}

		/// <summary>
		/// Gets the control of the template that has the given ID and is of type T.
		/// </summary>
		/// <exception cref="InvalidOperationException">The template has no such control.</exception>
		public T FindRequiredControl<T>(string id) where T : class
		{
			return (T)(object)this.FindControl(typeof(T), id, true);
		}

		/// <summary>
		/// Gets the first control of type T in the template, or null when there is none.
		/// </summary>
		public T FindOptionalControl<T>() where T : class
		{
			return (T)(object)ControlHelper.GetControl(this, typeof(T));
		}

		/// <summary>
		/// Gets the control of the template that has the given ID and is of type T, or null when there is none.
		/// </summary>
		public T FindOptionalControl<T>(string id) where T : class
		{
			return (T)(object)this.FindControl(typeof(T), id, false);
		}

		/// <summary>
		/// Gets the control of the template that has the given ID and is of the given type
		/// (a class or an interface such as IButtonControl).
		/// </summary>
		/// <param name="type">The type the control must have.</param>
		/// <param name="id">The ID of the control.</param>
		/// <param name="required">True to throw when the template has no such control; false to return null.</param>
		/// <exception cref="InvalidOperationException">The control is required and the template has none of that ID and type.</exception>
		public Control FindControl(Type type, string id, bool required)
		{
			if (type == null)
				throw new ArgumentNullException("type");
			if (String.IsNullOrEmpty(id))
				throw new ArgumentNullException("id");

			Control found = null;
			foreach (Control control in ControlHelper.Descendants(this))
			{
				if (control.ID == id)
				{
					found = control;
					if (type.IsInstanceOfType(control))
						return control;
				}
			}

			if (required)
			{
				if (found == null)
					throw new InvalidOperationException(String.Format("The template of {0} must contain a control with ID \"{1}\" of type {2}.", typeof(TOwner).Name, id, type.FullName));
				throw new InvalidOperationException(String.Format("The control with ID \"{1}\" in the template of {0} must be of type {2}, not {3}.", typeof(TOwner).Name, id, type.FullName, found.GetType().FullName));
			}
			return null;
		}

		/// <summary>
		/// Gets the controls of type T in the template (T may be an interface such as ICheckBoxControl),
		/// keyed by their IDs. Controls without an ID are left out.
		/// </summary>
		public Dictionary<string, Control> FindControls<T>()
		{
			Dictionary<string, Control> controls = new Dictionary<string, Control>();
			foreach (Control control in ControlHelper.Descendants(this))
			{
				if (control is T && !String.IsNullOrEmpty(control.ID) && !controls.ContainsKey(control.ID))
					controls.Add(control.ID, control);
			}
			return controls;
		}

		/// <summary>
		/// Raises the <see cref="Command"/> event.
		/// </summary>
		protected virtual void OnCommand(CommandEventArgs e)
		{
			CommandEventHandler handler = (CommandEventHandler)Events[EventCommandKey];
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Raises the commands of the buttons inside the container as its <see cref="Command"/> event.
		/// </summary>
		protected override bool OnBubbleEvent(object source, EventArgs args)
		{
			CommandEventArgs e = args as CommandEventArgs;
			if (e == null)
				return false;
			this.OnCommand(e);
			return !this.bubbleCommands;
		}
	}
}
