/*
 * Renders a div in which an administrator picks a role and sets allow and deny check boxes, one
 * pair per right of a secured item, then saves them as permission bit masks. Setting Item,
 * SelectedRole, ItemType, ItemID or ProviderName clears ChildControlsCreated, so
 * CreateChildControls rebuilds the template inside a Container. It then fills the role list from
 * the item's security provider and checks boxes from the role's permission masks. The save
 * button's command raises a cancellable Updating event, ORs the checked rights into allow and deny
 * masks, stores them on the item and raises Updated. Control state carries the provider name,
 * role, item type and id across postbacks, but not the item itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Security.Permissions;
using Telerik.Security.Resources;
using Telerik.Web.UI;

namespace Telerik.Security.WebControls
{
	using ISecured = Telerik.Security.Permissions.ISecured;

	/// <summary>
	/// Represents the Telerik.Security-aware check boxes that allows the administrator to match and block access rights on the specified item.
	/// </summary>
	[ToolboxData("<{0}:PermissionSet runat=server></{0}:PermissionSet>")]
	public class PermissionSet : CompositeControl
	{
		/// <summary>
		/// Keys under which the Updating and Updated handlers are stored in the control's Events
		/// list.
		/// </summary>
		private static readonly object EventUpdatingKey = new object();
		private static readonly object EventUpdatedKey = new object();
		/// <summary>
		/// Built only when Item is set, so it stays null otherwise and OnPreRender checks for it.
		/// </summary>
		private Container container;
		private ITemplate itemTemplate;
		private string providerName;
		private string selectedRole;
		private string itemType;
		private Guid itemId;
		private ISecured item;
		/// <summary>
		/// Set when the selected role's permission is unrestricted; it disables the save button and
		/// makes button_Command return without saving.
		/// </summary>
		private bool unrestricted;

		/// <summary>
		/// Gets or sets a value indicating whether the user is allowed to select a different role to set permissions for.
		/// </summary>
		/// <value>
		///     <c>true</c> if [allow select role]; otherwise, <c>false</c>.
		/// </value>
		[DefaultValue(true)]
		[Category("Behavior")]
		public virtual bool AllowSelectRole
		{
			get
			{
				// A missing ViewState entry means the default of true; the setter writes only on a
				// change, so the default is never stored.
				object state = this.ViewState["AllowSelctRole"];
				if (state != null)
					return (bool)state;
				else
					return true;
			}
			set
			{
				bool oldValue = this.AllowSelectRole;
				if (value != oldValue)
					this.ViewState["AllowSelctRole"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the selected role.
		/// </summary>
		/// <value>The name of the selected role.</value>
		[Category("Data")]
		[DefaultValue("")]
		public string SelectedRole
		{
			get
			{
				return this.selectedRole;
			}
			set
			{
				this.selectedRole = value;
				// Clearing ChildControlsCreated makes the next EnsureChildControls rebuild the
				// check boxes for the new value.
				this.ChildControlsCreated = false;
			}
		}

		/// <summary>
		/// Gets or sets the type of item to secure.
		/// </summary>
		/// <value>The type of the item.</value>
		[Category("Data")]
		[DefaultValue("")]
		public string ItemType
		{
			get
			{
				return this.itemType;
			}
			set
			{
				this.itemType = value;
				this.ChildControlsCreated = false;
			}
		}

		/// <summary>
		/// Gets or sets the id of the item to secure.
		/// </summary>
		/// <value>The item id.</value>
		[Category("Data")]
		public Guid ItemID
		{
			get
			{
				return this.itemId;
			}
			set
			{
				this.itemId = value;
				this.ChildControlsCreated = false;
			}
		}

		/// <summary>
		/// Gets or sets the item to secure.
		/// </summary>
		/// <value>The item.</value>
		[Browsable(false)]
		public ISecured Item
		{
			get
			{
				return this.item;
			}
			set
			{
				this.item = value;
				this.ChildControlsCreated = false;
			}
		}

		/// <summary>
		/// Gets or sets the name of the security provider of the item.
		/// </summary>
		/// <value>The name of the provider.</value>
		[Category("Data")]
		public string ProviderName
		{
			get
			{
				return this.providerName;
			}
			set
			{
				this.providerName = value;
				this.ChildControlsCreated = false;
			}
		}

		/// <summary>
		/// Gets or sets a custom template for rendering the control.
		/// </summary>
		/// <value>The item template.</value>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[TemplateContainer(typeof(PermissionSet), BindingDirection.TwoWay)]
		[Browsable(false)]
		[DefaultValue(null)]
		public virtual ITemplate ItemTemplate
		{
			get
			{
				return this.itemTemplate;
			}
			set
			{
				this.itemTemplate = value;
			}
		}

		protected override HtmlTextWriterTag TagKey
		{
			get
			{
				return HtmlTextWriterTag.Div;
			}
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			if (!string.IsNullOrEmpty(this.CssClass))
				writer.AddAttribute(HtmlTextWriterAttribute.Class, this.CssClass);
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// Without this registration ASP.NET never calls SaveControlState or LoadControlState.
			if (this.Page != null)
				this.Page.RegisterRequiresControlState(this);
		}

		protected override object SaveControlState()
		{
			// The array order must match the indexes LoadControlState reads back.
			return new object[] { providerName, selectedRole, itemType, itemId };
		}

		protected override void LoadControlState(object savedState)
		{
			if (savedState != null)
			{
				object[] states = (object[])savedState;

				providerName = (string)states[0];
				selectedRole = (string)states[1];
				itemType = (string)states[2];
				itemId = (Guid)states[3];
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// The cast requires the template's save button to be a WebControl.
			if (container != null)
				((WebControl)container.SubmitButton).Enabled = !this.unrestricted;
		}

		protected override void CreateChildControls()
		{
			// Clearing first keeps a rebuild after a role change from duplicating the controls.
			this.Controls.Clear();

			if (item != null)
			{
				container = new Container(this);

				// The default template is kept in itemTemplate, so later rebuilds reuse it.
				if (itemTemplate == null)
					itemTemplate = new DefaultTemplate(this);

				itemTemplate.InstantiateIn(container);

				this.Controls.Add(container);

				// The provider comes from the item's own SecurityProviderName, not from the
				// ProviderName property.
				SecurityProvider provider = SecurityManager.Providers[item.SecurityProviderName];
				string[] roles = provider.RoleProvider.GetAllRoles();

				// Fill roles
				ListControl rolesList = container.RolesList;
				if (rolesList != null && roles.Length > 0)
				{
					// With roles "Admins" and "Editors" and no role chosen, "Admins" is picked;
					// the case-insensitive match below also selects it when the role was stored as
					// "admins".
					if (string.IsNullOrEmpty(selectedRole)) selectedRole = roles[0];

					rolesList.Visible = this.AllowSelectRole;
					// AutoPostBack makes a selection post back and raise SelectedIndexChanged,
					// which triggers a rebuild for the new role.
					rolesList.AutoPostBack = true;
					rolesList.SelectedIndexChanged += new EventHandler(roles_SelectedIndexChanged);

					foreach (string role in roles)
					{
						ListItem item = new ListItem(role);
						if (role.Equals(selectedRole, StringComparison.OrdinalIgnoreCase)) item.Selected = true;
						rolesList.Items.Add(item);
					}
				}

				// Select check boxes
				if (!string.IsNullOrEmpty(selectedRole))
				{
					ApplicationPermission permission = item.GetPermission(selectedRole);
					ApplicationPermission inheritedPermission = null;
					unrestricted = permission.IsUnrestricted();

					Rights rights = item.GetRights();
					IList<string> keys = rights.Keys;

					for (int i = 0; i < keys.Count; i++)
					{
						string right = keys[i];

						WebControl allowCheck = (WebControl)container.CheckBoxes["allow" + right];
						WebControl denyCheck = (WebControl)container.CheckBoxes["deny" + right];

						// An unrestricted role shows every right as allowed and nothing denied,
						// with both boxes locked.
						if (unrestricted)
						{
							((ICheckBoxControl)allowCheck).Checked = true;
							allowCheck.Enabled = false;
							((ICheckBoxControl)denyCheck).Checked = false;
							denyCheck.Enabled = false;
						}
						else
						{
							// A box is checked only when all bits of the right are in the mask:
							// value 4 with Grant 6 gives 6 & 4 = 4, checked; value 3 with Grant 2
							// gives 2, unchecked.
							int toCompare = rights.GetValue(i);
							((ICheckBoxControl)allowCheck).Checked = (permission.Grant & toCompare) == toCompare;
							((ICheckBoxControl)denyCheck).Checked = (permission.Deny & toCompare) == toCompare;

							if (item.InheritsPermissions && inheritedPermission != null)
							{
								allowCheck.Enabled = !((inheritedPermission.Grant & toCompare) == toCompare);
								denyCheck.Enabled = !((inheritedPermission.Deny & toCompare) == toCompare);
							}
							else
							{
								allowCheck.Enabled = true;
								denyCheck.Enabled = true;
							}
						}
					}

					// Submit button
					container.SubmitButton.CommandName = "SavePermissions";
					// The command is wired only when a role is selected, so saving needs both an
					// item and a role.
					container.SubmitButton.Command += new CommandEventHandler(button_Command);
				}
			}
		}

		private void button_Command(object sender, CommandEventArgs e)
		{
			// Keeps an unrestricted role's permissions from being overwritten, even if the
			// disabled button is bypassed.
			if (unrestricted) return;

			switch (e.CommandName)
			{
				case "SavePermissions":
					CancelEventArgs cancel = new CancelEventArgs();
					// A handler can set Cancel to stop before anything is read or written.
					OnUpdating(cancel);

					if (cancel.Cancel)
						return;

					int allow = 0, deny = 0;
					Rights rights = item.GetRights();
					IList<string> rightList = rights.Keys;
					for (int i = 0; i < rightList.Count; i++)
					{
						string right = rightList[i];

						Control allowCheck = container.CheckBoxes["allow" + right];
						Control denyCheck = container.CheckBoxes["deny" + right];

						// Checked rights are ORed together: allow boxes for values 1 and 4 give
						// allow = 5.
						if (((ICheckBoxControl)allowCheck).Checked) allow |= rights.GetValue(i);
						if (((ICheckBoxControl)denyCheck).Checked) deny |= rights.GetValue(i);
					}

					// Writes for selectedRole, which LoadControlState restored on this postback.
					item.SetPermissions(allow, deny, selectedRole);
					OnUpdated(EventArgs.Empty);
					
					break;
			}
		}

		private void roles_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The rebuild that follows shows the new role's check boxes.
			selectedRole = ((ListControl)sender).SelectedValue;
			ChildControlsCreated = false;
		}

		#region DefaultTemplate class

		/// <summary>
		/// Builds the markup used when no ItemTemplate is given; its ids "rolesList",
		/// "allow"/"deny" plus the right name, and "saveButton" are the ones Container looks up.
		/// </summary>
		private class DefaultTemplate : ITemplate
		{
			private PermissionSet parent;

			public DefaultTemplate(PermissionSet parent)
			{
				this.parent = parent;
			}

			public void InstantiateIn(Control container)
			{
				// Fielset Element
				HtmlGenericControl fieldset = new HtmlGenericControl("fieldset");
				container.Controls.Add(fieldset);

				// Role DropDown
				DropDownList roles = new DropDownList();
				roles.ID = "rolesList";
				fieldset.Controls.Add(roles);

				// Permissions List
				if (parent != null && parent.item != null)
				{
					HtmlGenericControl ul = new HtmlGenericControl("pl");
					fieldset.Controls.Add(ul);

					Rights rights = parent.item.GetRights();
					for (int i = 0; i < rights.Keys.Count; i++)
					{
						// The check box ids are built from the right's name; the lookups use the
						// entries of rights.Keys.
						string right = rights.GetName(i);

						HtmlGenericControl li = new HtmlGenericControl("li");
						ul.Controls.Add(li);

						// Right Label
						HtmlGenericControl rightSpan = new HtmlGenericControl("strong");
						rightSpan.InnerText = right;
						li.Controls.Add(rightSpan);

						// Allow Checkbox
						CheckBox allow = new CheckBox();
						allow.ID = "allow" + right;
						allow.Text = "Allow";
						li.Controls.Add(allow);

						// Deny Checkbox
						CheckBox deny = new CheckBox();
						deny.ID = "deny" + right;
						deny.Text = "Deny";
						li.Controls.Add(deny);
					}
				}

				// Submit Button
				Button submit = new Button();
				submit.ID = "saveButton";
				// The button text comes from the Messages resource rather than a literal.
				submit.Text = Messages.Save;
				container.Controls.Add(submit);
			}
		}

		#endregion

		#region Container class

		/// <summary>
		/// Finds the template's role list, save button and check boxes on first use and caches them
		/// for the rest of the request.
		/// </summary>
		private class Container : GenericContainer<PermissionSet>
		{
			private ListControl rolesList;
			private IButtonControl submitButton;
			private Dictionary<string, Control> checkBoxes;

			public Container(PermissionSet owner)
				: base(owner)
			{
			}

			public ListControl RolesList
			{
				get
				{
					// The template must give its role list the id "rolesList".
					if (rolesList == null)
						rolesList = FindRequiredControl<ListControl>("rolesList");

					return rolesList;
				}
			}

			public IButtonControl SubmitButton
			{
				get
				{
					if (submitButton == null)
						submitButton = (IButtonControl)FindControl(typeof(IButtonControl), "saveButton", true);

					return submitButton;
				}
			}

			public Dictionary<string, Control> CheckBoxes
			{
				get
				{
					if (checkBoxes == null)
						checkBoxes = FindControls<ICheckBoxControl>();

					return checkBoxes;
				}
			}
		}

		#endregion

		#region Events

		#region Event: Updating

		[Category("Action")]
		public event CancelEventHandler Updating
		{
			add { Events.AddHandler(EventUpdatingKey, value); }
			remove { Events.RemoveHandler(EventUpdatingKey, value); }
		}

		protected void OnUpdating(CancelEventArgs e)
		{
			// The entry is null when nobody has subscribed, so raising the event then does
			// nothing.
			CancelEventHandler h = (CancelEventHandler)Events[EventUpdatingKey];
			if (h != null) h(this, e);
		}

		#endregion

		#region Event: Updated

		[Category("Action")]
		public event EventHandler Updated
		{
			add { Events.AddHandler(EventUpdatedKey, value); }
			remove { Events.RemoveHandler(EventUpdatedKey, value); }
		}

		protected void OnUpdated(EventArgs e)
		{
			// Raised only after SetPermissions has run, and never when Updating was cancelled.
			EventHandler h = (EventHandler)Events[EventUpdatedKey];
			if (h != null) h(this, e);
		}

		#endregion

		#endregion
	}
}
