/*
 * Renders a data-bound editor for the allow and deny rights one role has on a single ISecured
 * object. CreateChildControls takes the first data item as that object and builds a role drop-down
 * plus an Allow/Deny check box pair per right. SetCheckBoxes fills the boxes from the object's bit
 * masks for the selected role. Changing the role reloads the boxes, and the save button packs them
 * back into grant and deny masks. Inheritance links rendered in OnPreRender post back to
 * RaisePostBackEvent, and both write paths raise Changed.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Security.Principal;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Norrinex.ORMapper.Base;
using Telerik.Framework.Web;
using Telerik.Security.Permissions;
using Telerik.Security.Resources;

namespace Telerik.Security.Web.UI
{
	/// <summary>
	/// Represents the Telerik.Security-aware check boxes that allows the administrator to match and block access rights on the specified item.
	/// </summary>
	[ToolboxData("<{0}:PermissionSet runat=server></{0}:PermissionSet>")]
	[DefaultProperty("Text")]
	public class PermissionSet : CompositeDataBoundControl, IPostBackEventHandler
	{
		#region Fields

		/// <summary>
		/// Client-side handler attached to every box pair: checking one box unchecks its partner
		/// unless the partner is disabled, so a right is not shown as both allowed and denied in
		/// the browser.
		/// </summary>
		private const string script = "\r\nfunction CheckBoxHandler(sender, target){\r\n    var targetCheck = document.getElementById(target);\r\n    if (!targetCheck.disabled && sender.checked){\r\n        targetCheck.checked = false;\r\n    }\r\n}\r\n";

		private EventHandler<EventArgs> changed;
		/// <summary>
		/// Right names; index 0 gets no row, so entries from index 1 onward map to bit masks 1, 2,
		/// 4 and so on. Kept across postbacks through control state.
		/// </summary>
		private string[] rights;
		private string faq;
		/// <summary>
		/// Starts as NotSet and is resolved once by SetParent.
		/// </summary>
		private InheritModes inheritMode;

		/// <summary>
		/// Parallel arrays: position i holds the boxes for rights[i + 1] and its bit 1 &lt;&lt; i.
		/// </summary>
		private System.Web.UI.WebControls.CheckBox[] allowBoxes;
		private System.Web.UI.WebControls.CheckBox[] denyBoxes;
		private System.Web.UI.WebControls.DropDownList roles;
		private System.Web.UI.WebControls.DropDownList rolesCopy;
		private System.Web.UI.WebControls.LinkButton submit;
		/// <summary>
		/// The object being edited; set from the first data item by CreateChildControls or later by
		/// EnsureDataSource.
		/// </summary>
		private ISecured secObj;

		private ISecured parent;

		/// <summary>
		/// Created in CreateChildControls, then filled or hidden in OnPreRender.
		/// </summary>
		private HtmlGenericControl inheritanceDiv;
		private HtmlGenericControl inheritanceDivBottom;

		#endregion

		#region Properties

		/// <summary>
		/// The title label above the permission set.
		/// </summary>
		[DefaultValue("")]
		[Localizable(true)]
		[Bindable(true)]
		[Category("Appearance")]
		public string Text
		{
			get
			{
				string t = (string)ViewState["Text"];
				// Returns empty rather than null when nothing was stored.
				return (t == null) ? string.Empty : t;
			}

			set
			{
				ViewState["Text"] = value;
			}
		}

		/// <summary>
		/// The names of the permissions, in a comma seperated list.
		/// </summary>
		/// <value>A string containing a comma separated list of permission names.</value>
		[Bindable(true)]
		[Localizable(true)]
		[Category("Appearance")]
		[DefaultValue("")]
		public string RightNames
		{
			get
			{
				if (rights != null) return string.Join(", ", rights);
				return string.Empty;
			}
			set
			{
				// Null or empty clears the list; otherwise each comma-separated name is trimmed,
				// so " Owner , Read" yields Owner and Read, and the getter rejoins them with a
				// comma and a space.
				if (string.IsNullOrEmpty(value))
				{
					rights = null;
				}
				else
				{
					rights = value.Split(',');
					for (int i = 0; i < rights.Length; i++) rights[i] = rights[i].Trim();
				}
			}
		}

		/// <summary>
		/// The array of permissions. If not null, will override the <see cref="RightNames"/>.
		/// </summary>
		/// <value>An array of permissions.</value>
		[Bindable(false)]
		public string[] Rights
		{
			get
			{
				return rights;
			}
			set
			{
				rights = value;
			}
		}

		/// <summary>
		/// The role of which the permissions are being set.
		/// </summary>
		public string SelectedRole
		{
			get
			{
				object obj = ViewState["SelectedRole"];
				// Holds the last role picked in the drop-down; empty means none was stored.
				return obj == null ? string.Empty : (string)obj;
			}
			set
			{
				ViewState["SelectedRole"] = value;
			}
		}

		/// <summary>
		/// FAQ text that will show in the control.
		/// </summary>
		public string FaqText
		{
			get { return faq; }
			set { faq = value; }
		}

		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}
		#endregion
		#region Overrides

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			// Writes only the class attribute, using CssClass when set and PermissionSet
			// otherwise; the base attribute rendering is not called.
			writer.AddAttribute(HtmlTextWriterAttribute.Class, string.IsNullOrEmpty(this.CssClass) ? "PermissionSet" : this.CssClass);
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			if (Page != null)
			{
				// Control state keeps the rights list across postbacks so the same rows are
				// rebuilt; the script key makes it register once per page for all instances.
				Page.RegisterRequiresControlState(this);
				Page.ClientScript.RegisterClientScriptBlock(typeof(PermissionSet), "checkboxhandler", script, true);
			}
		}


		protected override object SaveControlState()
		{
			// Only the rights array is saved, and LoadControlState expects this same one-element
			// layout.
			return new object[] { rights };
		}

		protected override void LoadControlState(object savedState)
		{
			object[] states = (object[])savedState;
			rights = (string[])states[0];
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// Null until child controls exist. The panel shows only when the object has a parent,
			// and its link posts back Break or Inherit to RaisePostBackEvent.
			if (inheritanceDiv != null)
			{
				if (this.InheritMode == InheritModes.CanInherit && EnsureDataSource())
				{
					inheritanceDiv.Visible = true;
					if (secObj.InheritsPermissions)
					{
						inheritanceDiv.InnerHtml = string.Format("<p><strong>This object inherits permissions from its parent.</strong><br />Inherited values are disabled. <a href=\"javascript:{0}\"><strong>Break inheritance</strong></a></p>", Page.ClientScript.GetPostBackEventReference(this, "Break"));
					}
					else
					{
						inheritanceDiv.InnerHtml = string.Format("<p class=\"clearfix\"><a href=\"javascript:{0}\" class=\"inherit\">Inherit permissions</a> from the parent. Inheritance will affect all roles.</p>", Page.ClientScript.GetPostBackEventReference(this, "Inherit"));
					}
				}
				else
				{
					inheritanceDiv.Visible = false;
				}

				// Keep it in sync
				inheritanceDivBottom.Visible = inheritanceDiv.Visible;
			}
		}

		protected override int CreateChildControls(IEnumerable dataSource, bool dataBinding)
		{
			// Returns 1 when the data source yields an item and 0 otherwise; only the first item
			// is used, cast to ISecured.
			int count = 0;

			// Don't databind if DataSource not set;
			if (dataSource != null)
			{
				IEnumerator enumerator = dataSource.GetEnumerator();
				if (enumerator.MoveNext())
				{
					count = 1;
					secObj = (ISecured)enumerator.Current;
				}
			}

			// Global Container
			HtmlGenericControl topdiv = new HtmlGenericControl("div");
			topdiv.Attributes.Add("class", "ItemTools");
			topdiv.InnerHtml = "<br />";
			Controls.Add(topdiv);

			HtmlGenericControl infodiv = new HtmlGenericControl("div");
			infodiv.Attributes.Add("class", "info");
			infodiv.InnerHtml = faq;
			Controls.Add(infodiv);

			HtmlGenericControl container = new HtmlGenericControl("div");
			container.Attributes.Add("class", "mainForm");
			Controls.Add(container);

			HtmlGenericControl fieldSet = new HtmlGenericControl("fieldset");
			container.Controls.Add(fieldSet);

			// Permission set title
			if (!string.IsNullOrEmpty(Text))
			{
				HtmlGenericControl legend = new HtmlGenericControl("legend");
				legend.InnerText = Text;
				fieldSet.Controls.Add(legend);
			}

			// List Container
			HtmlGenericControl list = new HtmlGenericControl("ol");
			fieldSet.Controls.Add(list);

			// Select Role
			HtmlGenericControl item = new HtmlGenericControl("li");
			item.Attributes.Add("class", "selectRole");
			list.Controls.Add(item);

			HtmlGenericControl title = new HtmlGenericControl("h3");
			title.InnerText = Messages.SelectRole;
			item.Controls.Add(title);

			// Auto-postback raises list_SelectedIndexChanged. Roles are bound only when
			// dataBinding is true; otherwise the list restores its items from view state.
			roles = new DropDownList();
			roles.AutoPostBack = true;
			roles.DataSource = UserManager.Default.GetAllRoles();
			roles.SelectedIndexChanged += new EventHandler(this.list_SelectedIndexChanged);
			item.Controls.Add(roles);

			// Set Permissions
			item = new HtmlGenericControl("li");
			item.Attributes.Add("class", "setPerm");
			list.Controls.Add(item);

			title = new HtmlGenericControl("h3");
			title.InnerText = Messages.SetPermissionsForRole;
			item.Controls.Add(title);

			// Without rights no table or box arrays are made, and SetCheckBoxes and the save
			// command then return early.
			if (rights != null)
			{
				// Permissions table
				HtmlGenericControl table = new HtmlGenericControl("table");
				item.Controls.Add(table);

				HtmlGenericControl tableBody = new HtmlGenericControl("tbody");
				table.Controls.Add(tableBody);

				allowBoxes = new System.Web.UI.WebControls.CheckBox[rights.Length - 1];
				denyBoxes = new System.Web.UI.WebControls.CheckBox[rights.Length - 1];

				// Starting at 1 skips rights[0]; for "Owner, Read, Write" two rows are built, Read
				// with mask 1 and Write with mask 2.
				for (int i = 1; i < rights.Length; i++)
				{
					// Container to display the checkboxes
					HtmlGenericControl checkBoxContainer = new HtmlGenericControl("tr");
					tableBody.Controls.Add(checkBoxContainer);

					HtmlGenericControl th = new HtmlGenericControl("th");
					th.InnerText = rights[i];
					checkBoxContainer.Controls.Add(th);

					HtmlGenericControl td = new HtmlGenericControl("td");
					checkBoxContainer.Controls.Add(td);

					System.Web.UI.WebControls.CheckBox allowBox = new System.Web.UI.WebControls.CheckBox();
					allowBox.Text = "Allow";
					td.Controls.Add(allowBox);
					allowBoxes[i - 1] = allowBox;

					td = new HtmlGenericControl("td");
					checkBoxContainer.Controls.Add(td);

					System.Web.UI.WebControls.CheckBox denyBox = new System.Web.UI.WebControls.CheckBox();
					denyBox.Text = "Deny";
					td.Controls.Add(denyBox);
					denyBoxes[i - 1] = denyBox;

					// Each box points the client handler at its partner's ClientID, so the pair
					// toggles each other in the browser.
					allowBox.Attributes.Add("onclick", string.Format("CheckBoxHandler(this, '{0}')", denyBox.ClientID));
					denyBox.Attributes.Add("onclick", string.Format("CheckBoxHandler(this, '{0}')", allowBox.ClientID));
				}
			}

			HtmlGenericControl bottom = new HtmlGenericControl("div");
			bottom.Attributes.Add("class", "bottom");
			bottom.Controls.Add(new HtmlGenericControl("div"));
			container.Controls.Add(bottom);

			// Created empty here; OnPreRender decides its content and visibility.
			inheritanceDiv = new HtmlGenericControl("div");
			inheritanceDiv.Attributes.Add("class", "inheritance");
			container.Controls.Add(inheritanceDiv);

			inheritanceDivBottom = new HtmlGenericControl("div");
			inheritanceDivBottom.Attributes.Add("class", "bottom");
			inheritanceDivBottom.Controls.Add(new HtmlGenericControl("div"));
			container.Controls.Add(inheritanceDivBottom);

			HtmlGenericControl buttonArea = new HtmlGenericControl("p");
			buttonArea.Attributes.Add("class", "button_area");
			container.Controls.Add(buttonArea);

			submit = new LinkButton();
			submit.CssClass = "CmsButLeft ok";
			submit.CommandName = "Submit";
			// Button_Command acts only on the Submit command name set above.
			submit.Command += new CommandEventHandler(Button_Command);

			HtmlGenericControl save = new HtmlGenericControl("strong");
			save.Attributes.Add("class", "CmsButRight light");
			save.InnerText = "Save Changes";
			submit.Controls.Add(save);

			buttonArea.Controls.Add(submit);

			// Initial binding selects the stored role if it still exists in the list, then loads
			// the boxes for that role.
			if (dataBinding)
			{
				roles.DataBind();

				if (!string.IsNullOrEmpty(SelectedRole))
				{
					ListItem matching = roles.Items.FindByValue(SelectedRole);
					if (matching != null) matching.Selected = true;
				}

				SetCheckBoxes();
			}

			return count;
		}

		private bool refreshNeeded = false;
		private void inheritsBox_CheckedChanged(object sender, EventArgs e)
		{
			refreshNeeded = true;
		}

		#endregion
		#region Inheritance

		/// <summary>
		/// NotSet means SetParent has not yet examined the object.
		/// </summary>
		private enum InheritModes { NotSet, CanNotInherit, NoParent, CanInherit }

		private InheritModes InheritMode
		{
			get
			{
				this.SetParent();
				return inheritMode;
			}
		}

		private ISecured ParentObject
		{
			get
			{
				this.SetParent();
				return parent;
			}
		}

		private void SetParent()
		{
			// The lookup runs once, since afterwards inheritMode is no longer NotSet; while secObj
			// is null it stays NotSet and is retried on the next access.
			if (this.parent == null && this.secObj != null && inheritMode == InheritModes.NotSet)
			{
				inheritMode = InheritModes.CanNotInherit;
				Type iSecuredType = typeof(ISecured);
				Type[] interfaces = this.secObj.GetType().GetInterfaces();
				foreach (Type i in interfaces)
				{
					// The first generic interface assignable to ISecured supplies the parent
					// through its Parent property, read by reflection; a null parent gives
					// NoParent, and finding no such interface leaves CanNotInherit.
					if (iSecuredType.IsAssignableFrom(i) && i.IsGenericType)
					{
						this.parent = (ISecured)i.GetProperty("Parent").GetValue(this.secObj, null);
						if (parent == null) inheritMode = InheritModes.NoParent;
						else inheritMode = InheritModes.CanInherit;
						break;
					}
				}
			}
		}

		#endregion
		#region Event: Changed

		public event EventHandler<EventArgs> Changed
		{
			add { changed += value; }
			remove { changed -= value; }
		}

		/// <summary>
		/// Raises Changed with this control as sender when there are subscribers.
		/// </summary>
		protected void OnChanged(EventArgs e)
		{
			if (changed != null) changed(this, e);
		}

		#endregion
		#region Interactions

		private void SetCheckBoxes()
		{
			// Needs both the rights list and the object; otherwise the boxes keep their current
			// state.
			if (rights == null || !EnsureDataSource()) return;

			int mask = 1;

			string role = this.roles.SelectedValue;
			AccessPermission permissions = secObj.GetPermission(role);
			AccessPermission inherited = this.GetParentPermission(role);

			// An unrestricted permission shows every right as allowed, with both boxes locked.
			bool unrestricted = permissions.IsUnrestricted();

			for (int i = 1; i < rights.Length; i++)
			{
				System.Web.UI.WebControls.CheckBox allow = allowBoxes[i - 1];
				System.Web.UI.WebControls.CheckBox deny = denyBoxes[i - 1];

				if (unrestricted)
				{
					allow.Checked = true;
					allow.Enabled = false;
					deny.Checked = false;
					deny.Enabled = false;
				}
				else
				{
					// Each right tests its own bit: with Grant 3 and Deny 0, Read (mask 1) and
					// Write (mask 2) both show Allow checked.
					allow.Checked = (permissions.Grant & mask) == mask;
					deny.Checked = (permissions.Deny & mask) == mask;

					// While inheriting, a box whose bit the parent grants or denies for this role
					// is disabled, so only rights the parent leaves open can be edited.
					if (this.secObj.InheritsPermissions && inherited != null)
					{
						allow.Enabled = !((inherited.Grant & mask) == mask);
						deny.Enabled = !((inherited.Deny & mask) == mask);
					}
					else
					{
						allow.Enabled = true;
						deny.Enabled = true;
					}
					mask *= 2;
				}
			}
		}

		/// <summary>
		/// Null when there is no parent, which SetCheckBoxes treats as nothing inherited.
		/// </summary>
		private AccessPermission GetParentPermission(string role)
		{
			if (ParentObject != null)
			{
				return ParentObject.GetPermission(role);
			}
			return null;
		}

		private bool EnsureDataSource()
		{
			// Supplies secObj on requests where CreateChildControls ran without a data source. It
			// reads from the DataSourceID view through its select callback or from the DataSource
			// property, again keeping only the first item.
			if (secObj == null)
			{
				IEnumerable dataSource = null;
				if (IsBoundUsingDataSourceID)
				{	
					DataSourceView user = GetData();
					if (user != null)
						user.Select(DataSourceSelectArguments.Empty, delegate(IEnumerable data)
						{
							dataSource = data;
						});
				}
				else
					dataSource = (IEnumerable)DataSource;

				if (dataSource != null)
				{
					IEnumerator enumerator = dataSource.GetEnumerator();
					if (enumerator.MoveNext())
					{
						secObj = (ISecured)enumerator.Current;
						return true;
					}
				}
				return false;
			}
			else return true;
		}
		#endregion
		#region Default Command Logic

		private void list_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Reloads the boxes for the newly selected role and keeps the choice in view state for
			// later binding.
			SetCheckBoxes();
			this.SelectedRole = roles.SelectedValue;
		}

		private void Button_Command(object sender, CommandEventArgs e)
		{
			if (e.CommandName == "Submit")
			{
				if (rights == null || !EnsureDataSource()) return;

				// Packs the boxes into bit masks in the same order SetCheckBoxes reads them: Read
				// allowed and Write denied gives grant 1 and deny 2.
				int grant = 0, deny = 0;
				
				int mask = 1;
				for (int i = 1; i < rights.Length; i++)
				{
					if (allowBoxes[i - 1].Checked) grant |= mask;
					if (denyBoxes[i - 1].Checked) deny |= mask;
					mask *= 2;
				}
				Transaction trans = null;
				// A transaction is opened only when the object is an IOdbClass with none of its
				// own. It is committed and left right after the write, and an existing transaction
				// is left untouched.
				if (this.secObj is IOdbClass && ((IOdbClass)this.secObj).CurrentTransaction == null)
				{
					trans = new Transaction();
					trans.Join((IOdbClass)secObj);
				}
				secObj.SetPermissions(grant, deny, roles.SelectedValue);
				if (trans != null)
				{
					trans.Commit();
					trans.Leave((IOdbClass)this.secObj);
				}
				// Subscribers are told only after the permissions have been written.
				this.OnChanged(EventArgs.Empty);

				if (refreshNeeded)
					SetCheckBoxes();
			}
		}

		#endregion

		#region IPostBackEventHandler Members

		public void RaisePostBackEvent(string eventArgument)
		{
			bool value;
			// Only the two arguments emitted by OnPreRender are acted on: Break turns inheritance
			// off and Inherit turns it on.
			if (eventArgument == "Break") value = false;
			else if (eventArgument == "Inherit") value = true;
			else return;

			if (!EnsureDataSource()) return;
			// Inheritance can only change when the object has a parent.
			if (InheritMode != InheritModes.CanInherit) return;

			Transaction trans = null;
			if (this.secObj is IOdbClass && ((IOdbClass)this.secObj).CurrentTransaction == null)
			{
				trans = new Transaction();
				trans.Join((IOdbClass)secObj);
			}
			
			secObj.InheritsPermissions = value;
			
			if (trans != null)
			{
				trans.Commit();
				trans.Leave((IOdbClass)this.secObj);
			}
			this.OnChanged(EventArgs.Empty);
			// The boxes are refreshed because their enabled state depends on whether permissions
			// are inherited.
			this.SetCheckBoxes();
		}

		#endregion
	}
}
