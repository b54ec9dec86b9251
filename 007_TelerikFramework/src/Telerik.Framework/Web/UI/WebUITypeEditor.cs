namespace Telerik.Web.UI
{
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Globalization;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	/// <summary>
	/// The base of the web editors: a composite control that edits a value of type T for a host
	/// (<see cref="IWebUITypeEditor"/>). A derived editor builds its controls in CreateChildControls,
	/// gives the edited value through <see cref="Value"/> and reports changes with <see cref="OnValueChanged"/>.
	/// </summary>
	/// <typeparam name="T">The type of the edited value.</typeparam>
	public abstract class WebUITypeEditor<T> : CompositeControl, IWebUITypeEditor
	{
		private static readonly object EventValueChangedKey = new object();

		private Control typeContainer;
		private Control hostControl;

		/// <summary>
		/// Gets or sets the edited value.
		/// </summary>
		public abstract T Value { get; set; }

		/// <summary>
		/// Gets or sets the control whose value is edited.
		/// </summary>
		[Browsable(false)]
		public virtual Control TypeContainer
		{
			get { return this.typeContainer; }
			set { this.typeContainer = value; }
		}

		/// <summary>
		/// Gets or sets the control that shows the editor (an <see cref="IWebUITypeEditorHost"/> as a rule).
		/// </summary>
		[Browsable(false)]
		public virtual Control HostControl
		{
			get { return this.hostControl; }
			set { this.hostControl = value; }
		}

		/// <summary>
		/// Gets the title the host shows above the editor; empty by default, when the host shows the name
		/// of the edited property.
		/// </summary>
		public virtual string Title
		{
			get { return String.Empty; }
		}

		/// <summary>
		/// Occurs when the editor changes the value.
		/// </summary>
		public event EventHandler<ValueChangedEventArgs> ValueChanged
		{
			add { Events.AddHandler(EventValueChangedKey, value); }
			remove { Events.RemoveHandler(EventValueChangedKey, value); }
		}

		/// <summary>
		/// Gets how the host shows the editor; Modal (in a view of its own) by default.
		/// </summary>
		public virtual UITypeEditorEditStyle GetEditStyle()
		{
			return UITypeEditorEditStyle.Modal;
		}

		/// <summary>
		/// Starts editing a value: by default it becomes <see cref="Value"/>.
		/// </summary>
		public virtual void EditValue(T value)
		{
			this.Value = value;
		}

		/// <summary>
		/// Raises the ValueChanged event.
		/// </summary>
		protected virtual void OnValueChanged(ValueChangedEventArgs e)
		{
			EventHandler<ValueChangedEventArgs> handler = (EventHandler<ValueChangedEventArgs>)Events[EventValueChangedKey];
			if (handler != null)
				handler(this, e);
		}

		object IWebUITypeEditor.Value
		{
			get { return this.Value; }
		}

		/// <summary>
		/// Starts editing a value given as an object: it is converted to T (a string through the
		/// type converter of T, invariant culture) and passed to <see cref="EditValue(T)"/>.
		/// </summary>
		void IWebUITypeEditor.EditValue(object value)
		{
			this.EditValue(ConvertValue(value));
		}

		private static T ConvertValue(object value)
		{
			if (value is T)
				return (T)value;
			if (value == null || value is DBNull)
				return default(T);

			TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
			if (value is string)
			{
				if (((string)value).Length == 0 && typeof(T) != typeof(string))
					return default(T);
				if (converter.CanConvertFrom(typeof(string)))
					return (T)converter.ConvertFromInvariantString((string)value);
			}
			if (converter.CanConvertFrom(value.GetType()))
				return (T)converter.ConvertFrom(null, CultureInfo.InvariantCulture, value);
			if (typeof(T) == typeof(string))
				return (T)(object)TypeDescriptor.GetConverter(value).ConvertToInvariantString(value);
			return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
		}
	}
}
