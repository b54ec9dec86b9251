namespace Telerik.Web.UI
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;

	/// <summary>
	/// A web property grid: edits the browsable properties of a control, grouped by category.
	/// </summary>
	/// <remarks>
	/// A property gets a check box (bool), a drop-down list (a type converter with exclusive standard
	/// values, such as an enumeration) or a text box (any value its type converter reads from a
	/// string, invariant culture, as the CMS persists it). A property whose value has properties of its
	/// own (Font) is opened with a link: <see cref="PropertyPath"/> then names it and the view edits
	/// its properties. A property marked with <see cref="WebEditorAttribute"/> is edited by that web
	/// editor: Modal editors replace the grid until the user accepts or cancels, the others open under
	/// the property; the view is their <see cref="IWebUITypeEditorHost"/>.
	/// The host sets <see cref="EditedControl"/> on every request; the values the user has changed are
	/// kept in the view state and given again to the control, and <see cref="EditedControl"/> returns
	/// the control with them.
	/// </remarks>
	public class PropertyView : CompositeControl, IWebUITypeEditorHost
	{
		private static readonly object EventCanceledKey = new object();
		private static readonly object EventSavingKey = new object();

		private Control editedControl;
		private bool changesApplied;
		private object component;
		private List<PropertyEditor> editors;
		private IWebUITypeEditor webEditor;
		private PropertyDescriptor webEditorProperty;
		private Dictionary<string, string[]> invalidValues;

		#region Properties

		/// <summary>
		/// Gets or sets the control whose properties are edited. Get returns it with the values the user has entered.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Control EditedControl
		{
			get
			{
				this.ApplyChanges();
				if (!this.CollectValues())
				{
					// the host shows the first value that can't be read (its editor shows it too)
					foreach (KeyValuePair<string, string[]> invalid in this.invalidValues)
						throw new FormatException(invalid.Key + ": " + invalid.Value[1]);
				}
				return this.editedControl;
			}
			set
			{
				this.editedControl = value;
				this.changesApplied = false;
				this.ChildControlsCreated = false;
			}
		}

		/// <summary>
		/// Gets or sets the path of the property whose properties are shown ("Font"; "" for the
		/// properties of <see cref="EditedControl"/> itself).
		/// </summary>
		[Browsable(false), DefaultValue("")]
		public string PropertyPath
		{
			get
			{
				object o = ViewState["PropertyPath"];
				return o == null ? String.Empty : (string)o;
			}
			set
			{
				// the values posted for the object shown so far are taken before another one is shown
				this.CollectValues();
				this.editors = null;
				ViewState["PropertyPath"] = value;
				this.ChildControlsCreated = false;
			}
		}

		/// <summary>
		/// The name of the property whose web editor is open.
		/// </summary>
		private string EditorProperty
		{
			get { return (string)ViewState["EditorProperty"]; }
			set { ViewState["EditorProperty"] = value; }
		}

		/// <summary>
		/// True once the open web editor has been given the value of its property.
		/// </summary>
		private bool EditorValueSet
		{
			get
			{
				object o = ViewState["EditorValueSet"];
				return o != null && (bool)o;
			}
			set { ViewState["EditorValueSet"] = value; }
		}

		/// <summary>
		/// The values the user has changed: full property path ("Font.Bold") to the value as an invariant string.
		/// </summary>
		private Hashtable Changes
		{
			get
			{
				Hashtable changes = (Hashtable)ViewState["Changes"];
				if (changes == null)
				{
					changes = new Hashtable();
					ViewState["Changes"] = changes;
				}
				return changes;
			}
		}

		/// <summary>
		/// A div.
		/// </summary>
		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}

		#endregion

		#region Events

		/// <summary>
		/// Occurs when the user cancels a web editor.
		/// </summary>
		public event EventHandler<EventArgs> Canceled
		{
			add { Events.AddHandler(EventCanceledKey, value); }
			remove { Events.RemoveHandler(EventCanceledKey, value); }
		}

		/// <summary>
		/// Occurs when the user accepts the value of a web editor, before the value is taken.
		/// </summary>
		public event EventHandler<EventArgs> Saving
		{
			add { Events.AddHandler(EventSavingKey, value); }
			remove { Events.RemoveHandler(EventSavingKey, value); }
		}

		/// <summary>
		/// Raises the Canceled event.
		/// </summary>
		protected virtual void OnCanceled(EventArgs e)
		{
			EventHandler<EventArgs> handler = (EventHandler<EventArgs>)Events[EventCanceledKey];
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Raises the Saving event.
		/// </summary>
		protected virtual void OnSaving(EventArgs e)
		{
			EventHandler<EventArgs> handler = (EventHandler<EventArgs>)Events[EventSavingKey];
			if (handler != null)
				handler(this, e);
		}

		#endregion

		#region State

		/// <summary>
		/// Loads the view state. When the editors were made before it (from no kept changes, path or
		/// open editor), the changes are given to the control again and the editors made anew.
		/// </summary>
		protected override void LoadViewState(object savedState)
		{
			base.LoadViewState(savedState);
			this.changesApplied = false;
			if (this.ChildControlsCreated)
			{
				this.editors = null;
				this.ChildControlsCreated = false;
			}
		}

		/// <summary>
		/// Gives the changed values kept in the view state to the edited control, once per control.
		/// </summary>
		private void ApplyChanges()
		{
			if (this.changesApplied || this.editedControl == null)
				return;
			this.changesApplied = true;

			Hashtable changes = (Hashtable)ViewState["Changes"];
			if (changes == null || changes.Count == 0)
				return;

			List<string> paths = new List<string>();
			foreach (string path in changes.Keys)
				paths.Add(path);
			paths.Sort(StringComparer.Ordinal);

			foreach (string path in paths)
			{
				int dot = path.LastIndexOf('.');
				object owner = dot < 0 ? this.editedControl : ResolvePath(this.editedControl, path.Substring(0, dot));
				if (owner == null)
					continue;
				PropertyDescriptor prop = TypeDescriptor.GetProperties(owner).Find(path.Substring(dot + 1), false);
				if (prop == null || prop.IsReadOnly)
					continue;
				try
				{
					SetValue(prop, owner, (string)changes[path]);
				}
				catch (Exception)
				{
					// the value was valid when it was entered; a control that no longer takes it keeps its own
				}
			}
		}

		/// <summary>
		/// Takes the values posted in the editors into the shown object and keeps the changed ones.
		/// Returns false when a value could not be read: its editor shows why.
		/// </summary>
		private bool CollectValues()
		{
			if (this.editors == null || this.component == null || this.Page == null || !this.Page.IsPostBack)
				return true;

			bool valid = true;
			foreach (PropertyEditor editor in this.editors)
			{
				string text = editor.GetText();
				if (text == null || text == ValueToString(editor.Property, editor.Property.GetValue(this.component)))
					continue;
				try
				{
					SetValue(editor.Property, this.component, text);
					this.KeepChange(editor.Property, text);
					editor.SetError(null);
				}
				catch (Exception ex)
				{
					// the text stays in the editor, with the reason, until it is mended
					if (ex.InnerException != null)
						ex = ex.InnerException;
					if (this.invalidValues == null)
						this.invalidValues = new Dictionary<string, string[]>();
					this.invalidValues[this.FullPath(editor.Property.Name)] = new string[] { text, ex.Message };
					editor.SetError(ex.Message);
					valid = false;
				}
			}
			return valid;
		}

		private void KeepChange(PropertyDescriptor prop, string text)
		{
			Hashtable changes = this.Changes;
			changes[this.FullPath(prop.Name)] = text;
			ViewState["Changes"] = changes;
			ViewState.SetItemDirty("Changes", true);
		}

		/// <summary>
		/// The path of a property of the shown object from the edited control ("Font.Bold").
		/// </summary>
		private string FullPath(string name)
		{
			string path = this.PropertyPath;
			return path.Length > 0 ? path + "." + name : name;
		}

		#endregion

		#region Child controls

		/// <summary>
		/// Creates the editors of the properties of the shown object, or the open Modal web editor.
		/// </summary>
		protected override void CreateChildControls()
		{
			// values posted in the editors of before are kept before they are dropped
			this.CollectValues();

			this.Controls.Clear();
			this.editors = null;
			this.component = null;
			this.webEditor = null;
			this.webEditorProperty = null;

			if (this.editedControl == null)
				return;
			this.ApplyChanges();

			string path = this.PropertyPath;
			this.component = path.Length == 0 ? this.editedControl : ResolvePath(this.editedControl, path);
			if (this.component == null)
			{
				ViewState["PropertyPath"] = String.Empty;
				path = String.Empty;
				this.component = this.editedControl;
			}

			List<PropertyDescriptor> properties = GetProperties(this.component);
			string editorProperty = this.EditorProperty;
			if (!String.IsNullOrEmpty(editorProperty))
			{
				foreach (PropertyDescriptor prop in properties)
				{
					if (prop.Name == editorProperty)
					{
						this.webEditor = CreateWebEditor(prop);
						if (this.webEditor != null)
							this.webEditorProperty = prop;
						break;
					}
				}
				if (this.webEditor == null)
					this.EditorProperty = null;
			}

			if (this.webEditor != null && this.webEditor.GetEditStyle() == UITypeEditorEditStyle.Modal)
			{
				this.AddWebEditorPanel(this);
				return;
			}

			if (path.Length > 0)
				this.Controls.Add(this.CreatePathBar(path));

			this.editors = new List<PropertyEditor>();
			Table table = new Table();
			table.CellSpacing = 0;
			table.CssClass = "PropertyGrid";
			this.Controls.Add(table);

			string category = null;
			foreach (PropertyDescriptor prop in properties)
			{
				string propCategory = String.IsNullOrEmpty(prop.Category) ? "Misc" : prop.Category;
				if (propCategory != category)
				{
					category = propCategory;
					TableRow categoryRow = new TableRow();
					categoryRow.CssClass = "Category";
					TableHeaderCell categoryCell = new TableHeaderCell();
					categoryCell.ColumnSpan = 2;
					categoryCell.Text = Encode(category);
					categoryRow.Cells.Add(categoryCell);
					table.Rows.Add(categoryRow);
				}
				this.AddPropertyRow(table, prop);
			}
		}

		private void AddPropertyRow(Table table, PropertyDescriptor prop)
		{
			TableRow row = new TableRow();
			table.Rows.Add(row);
			TableCell nameCell = new TableCell();
			nameCell.CssClass = "Name";
			row.Cells.Add(nameCell);
			TableCell valueCell = new TableCell();
			valueCell.CssClass = "Value";
			row.Cells.Add(valueCell);

			FieldLabel label = new FieldLabel();
			label.Text = Encode(prop.DisplayName);
			if (!String.IsNullOrEmpty(prop.Description))
				label.ToolTip = prop.Description;
			nameCell.Controls.Add(label);

			object value = prop.GetValue(this.component);
			string text = ValueToString(prop, value);

			if (HasWebEditor(prop))
			{
				Label valueLabel = new Label();
				valueLabel.Text = Encode(text);
				valueCell.Controls.Add(valueLabel);
				LinkButton open = new LinkButton();
				open.ID = "e_" + prop.Name;
				open.Text = "...";
				open.CssClass = "OpenEditor";
				open.CommandName = "OpenEditor";
				open.CommandArgument = prop.Name;
				open.CausesValidation = false;
				open.Command += new CommandEventHandler(this.Button_Command);
				valueCell.Controls.Add(open);
				label.TargetID = open.ID;

				if (this.webEditorProperty == prop)
				{
					TableRow editorRow = new TableRow();
					editorRow.CssClass = "Editor";
					TableCell editorCell = new TableCell();
					editorCell.ColumnSpan = 2;
					editorRow.Cells.Add(editorCell);
					table.Rows.Add(editorRow);
					this.AddWebEditorPanel(editorCell);
				}
				return;
			}

			TypeConverter converter = prop.Converter;
			if (prop.IsReadOnly || !converter.CanConvertFrom(typeof(string)))
			{
				// an object with properties of its own: opened by a link
				LinkButton expand = new LinkButton();
				expand.ID = "x_" + prop.Name;
				expand.Text = text.Length > 0 ? Encode(text) : "...";
				expand.CssClass = "Expand";
				expand.CommandName = "Expand";
				expand.CommandArgument = prop.Name;
				expand.CausesValidation = false;
				expand.Command += new CommandEventHandler(this.Button_Command);
				valueCell.Controls.Add(expand);
				label.TargetID = expand.ID;
				return;
			}

			PropertyEditor editor;
			if (prop.PropertyType == typeof(bool))
			{
				CheckBox box = new CheckBox();
				box.ID = "p_" + prop.Name;
				box.Checked = value != null && (bool)value;
				valueCell.Controls.Add(box);
				editor = new PropertyEditor(prop, box);
			}
			else if (converter.GetStandardValuesSupported() && converter.GetStandardValuesExclusive())
			{
				DropDownList list = new DropDownList();
				list.ID = "p_" + prop.Name;
				ICollection values = converter.GetStandardValues();
				if (values != null)
				{
					foreach (object standard in values)
					{
						string item = ValueToString(prop, standard);
						if (list.Items.FindByValue(item) == null)
							list.Items.Add(new ListItem(item, item));
					}
				}
				if (list.Items.FindByValue(text) == null)
					list.Items.Insert(0, new ListItem(text, text));
				list.SelectedValue = text;
				valueCell.Controls.Add(list);
				editor = new PropertyEditor(prop, list);
			}
			else
			{
				TextBox box = new TextBox();
				box.ID = "p_" + prop.Name;
				box.Text = text;
				valueCell.Controls.Add(box);
				editor = new PropertyEditor(prop, box);
			}
			label.TargetID = editor.Control.ID;

			Label error = new Label();
			error.CssClass = "Error";
			error.Visible = false;
			valueCell.Controls.Add(error);
			editor.ErrorLabel = error;
			this.editors.Add(editor);

			string[] invalid;
			if (this.invalidValues != null && this.invalidValues.TryGetValue(this.FullPath(prop.Name), out invalid) && editor.Control is TextBox)
			{
				((TextBox)editor.Control).Text = invalid[0];
				editor.SetError(invalid[1]);
			}
		}

		private Control CreatePathBar(string path)
		{
			HtmlGenericControl bar = new HtmlGenericControl("div");
			bar.Attributes.Add("class", "PropertyPath");
			LinkButton up = new LinkButton();
			up.ID = "up";
			up.Text = "..";
			up.CssClass = "Up";
			up.CommandName = "Up";
			up.CausesValidation = false;
			up.Command += new CommandEventHandler(this.Button_Command);
			bar.Controls.Add(up);
			bar.Controls.Add(new LiteralControl(" " + Encode(path.Replace(".", " / "))));
			return bar;
		}

		/// <summary>
		/// Adds the open web editor with its OK and Cancel commands. The editor is in the control tree
		/// (its OnInit has run) before it is given the value.
		/// </summary>
		private void AddWebEditorPanel(Control parent)
		{
			HtmlGenericControl panel = new HtmlGenericControl("div");
			panel.Attributes.Add("class", "WebEditor");
			parent.Controls.Add(panel);

			string title = this.webEditor.Title;
			HtmlGenericControl heading = new HtmlGenericControl("h4");
			heading.InnerText = String.IsNullOrEmpty(title) ? this.webEditorProperty.DisplayName : title;
			panel.Controls.Add(heading);

			Control editorControl = (Control)this.webEditor;
			editorControl.ID = "editor";
			panel.Controls.Add(editorControl);
			if (!this.EditorValueSet)
			{
				this.webEditor.EditValue(this.webEditorProperty.GetValue(this.component));
				this.EditorValueSet = true;
			}

			HtmlGenericControl commands = new HtmlGenericControl("div");
			commands.Attributes.Add("class", "Commands");
			panel.Controls.Add(commands);

			LinkButton ok = new LinkButton();
			ok.ID = "editorOk";
			ok.Text = "OK";
			ok.CssClass = "ok";
			ok.CommandName = "AcceptEditor";
			ok.Command += new CommandEventHandler(this.Button_Command);
			commands.Controls.Add(ok);
			commands.Controls.Add(new LiteralControl(" "));

			LinkButton cancel = new LinkButton();
			cancel.ID = "editorCancel";
			cancel.Text = "Cancel";
			cancel.CssClass = "cancel";
			cancel.CommandName = "CancelEditor";
			cancel.CausesValidation = false;
			cancel.Command += new CommandEventHandler(this.Button_Command);
			commands.Controls.Add(cancel);
		}

		private IWebUITypeEditor CreateWebEditor(PropertyDescriptor prop)
		{
			WebEditorAttribute attribute = (WebEditorAttribute)prop.Attributes[typeof(WebEditorAttribute)];
			if (attribute == null)
				return null;
			Type type = Telerik.Utilities.TypeResolutionService.ResolveType(attribute.EditorTypeName);
			if (type == null || !typeof(IWebUITypeEditor).IsAssignableFrom(type) || !typeof(Control).IsAssignableFrom(type))
				return null;

			IWebUITypeEditor editor = (IWebUITypeEditor)Activator.CreateInstance(type);
			editor.TypeContainer = this.editedControl;
			editor.HostControl = this;
			return editor;
		}

		private static bool HasWebEditor(PropertyDescriptor prop)
		{
			WebEditorAttribute attribute = (WebEditorAttribute)prop.Attributes[typeof(WebEditorAttribute)];
			return attribute != null && !prop.IsReadOnly
				&& Telerik.Utilities.TypeResolutionService.ResolveType(attribute.EditorTypeName) != null;
		}

		#endregion

		#region Commands

		private void Button_Command(object sender, CommandEventArgs e)
		{
			string path = this.PropertyPath;
			switch (e.CommandName)
			{
				case "Expand":
				case "Up":
				case "OpenEditor":
					// the view stays while a value can't be read, so that the user sees why
					if (!this.CollectValues())
						return;
					break;
			}

			switch (e.CommandName)
			{
				case "Expand":
					this.CloseEditor();
					this.PropertyPath = this.FullPath((string)e.CommandArgument);
					break;
				case "Up":
					this.CloseEditor();
					int dot = path.LastIndexOf('.');
					this.PropertyPath = dot < 0 ? String.Empty : path.Substring(0, dot);
					break;
				case "OpenEditor":
					this.EditorProperty = (string)e.CommandArgument;
					this.EditorValueSet = false;
					this.ChildControlsCreated = false;
					break;
				case "AcceptEditor":
					if (this.webEditor != null)
					{
						this.OnSaving(EventArgs.Empty);
						this.AcceptEditorValue();
					}
					this.CloseEditor();
					break;
				case "CancelEditor":
					if (this.webEditor != null)
						this.OnCanceled(EventArgs.Empty);
					this.CloseEditor();
					break;
			}
		}

		private void AcceptEditorValue()
		{
			PropertyDescriptor prop = this.webEditorProperty;
			object value = this.webEditor.Value;
			string text;
			if (value == null || prop.PropertyType.IsInstanceOfType(value))
				text = ValueToString(prop, value);
			else
				text = TypeDescriptor.GetConverter(value).ConvertToInvariantString(value);
			SetValue(prop, this.component, text);
			this.KeepChange(prop, text);
		}

		private void CloseEditor()
		{
			this.EditorProperty = null;
			this.EditorValueSet = false;
			this.ChildControlsCreated = false;
		}

		#endregion

		#region Helpers

		/// <summary>
		/// The browsable properties of an object that the view can edit, by category and name.
		/// </summary>
		private static List<PropertyDescriptor> GetProperties(object component)
		{
			List<PropertyDescriptor> list = new List<PropertyDescriptor>();
			foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(component))
			{
				if (!prop.IsBrowsable)
					continue;
				object value;
				try
				{
					value = prop.GetValue(component);
				}
				catch (Exception)
				{
					// a property that can't be read here (it wants a page, say) is not shown
					continue;
				}
				bool editable = !prop.IsReadOnly && prop.Converter.CanConvertFrom(typeof(string));
				bool expandable = prop.Converter.GetPropertiesSupported() && value != null;
				if (editable || expandable || HasWebEditor(prop))
					list.Add(prop);
			}
			list.Sort(delegate(PropertyDescriptor x, PropertyDescriptor y)
			{
				int c = String.Compare(x.Category, y.Category, StringComparison.OrdinalIgnoreCase);
				return c != 0 ? c : String.Compare(x.DisplayName, y.DisplayName, StringComparison.OrdinalIgnoreCase);
			});
			return list;
		}

		/// <summary>
		/// The object a property path ("Font") leads to from a component; null when the path is not valid.
		/// </summary>
		private static object ResolvePath(object component, string path)
		{
			object current = component;
			foreach (string name in path.Split('.'))
			{
				if (current == null)
					return null;
				PropertyDescriptor prop = TypeDescriptor.GetProperties(current).Find(name, false);
				if (prop == null)
					return null;
				current = prop.GetValue(current);
			}
			return current;
		}

		/// <summary>
		/// A value as the invariant string of its property's type converter, as the CMS persists it.
		/// </summary>
		private static string ValueToString(PropertyDescriptor prop, object value)
		{
			if (value == null)
				return String.Empty;
			string text = prop.Converter.ConvertToInvariantString(value);
			return text == null ? String.Empty : text;
		}

		/// <summary>
		/// Sets a property from the invariant string of its value; an empty string that the converter
		/// can't read resets the property to its default.
		/// </summary>
		private static void SetValue(PropertyDescriptor prop, object component, string text)
		{
			object value;
			try
			{
				value = prop.Converter.ConvertFromInvariantString(text);
			}
			catch (Exception)
			{
				if (text.Length == 0 && prop.CanResetValue(component))
				{
					prop.ResetValue(component);
					return;
				}
				throw;
			}
			prop.SetValue(component, value);
		}

		private static string Encode(string text)
		{
			return System.Web.HttpUtility.HtmlEncode(text);
		}

		#endregion

		/// <summary>
		/// The editor of one property: a text box, a check box or a drop-down list.
		/// </summary>
		private class PropertyEditor
		{
			public readonly PropertyDescriptor Property;
			public readonly Control Control;
			public Label ErrorLabel;

			public PropertyEditor(PropertyDescriptor property, Control control)
			{
				this.Property = property;
				this.Control = control;
			}

			/// <summary>
			/// The value in the editor as an invariant string.
			/// </summary>
			public string GetText()
			{
				if (this.Control is CheckBox)
					return ((CheckBox)this.Control).Checked ? Boolean.TrueString : Boolean.FalseString;
				if (this.Control is ListControl)
					return ((ListControl)this.Control).SelectedValue;
				if (this.Control is ITextControl)
					return ((ITextControl)this.Control).Text;
				return null;
			}

			public void SetError(string message)
			{
				if (this.ErrorLabel == null)
					return;
				this.ErrorLabel.Visible = message != null;
				this.ErrorLabel.Text = message == null ? String.Empty : System.Web.HttpUtility.HtmlEncode(message);
			}
		}
	}
}
