/*
 * Exposes one pageable, sortable, deletable view over the membership users of a UserManager chosen
 * per operation through ObjectCreating. Filter and sort settings live in view state, so they
 * survive postbacks. A select raises Selecting, which can cancel it, then queries the manager by
 * filter type and reports users or error through Selected; a delete reports through Deleted.
 * Errors are rethrown only when no handler marks them handled.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Security.WebControls
{
	/// <summary>
	/// The users of a UserManager as a data source: all users, or those whose name or e-mail is
	/// like FilterExpr, or those of the role FilterExpr; sorted by SortExpr, paged; a delete
	/// removes the user with the key Username.
	/// </summary>
	public class UsersDataSource : DataSourceControl
	{
		private static readonly object SelectingKey = new object();
		private static readonly object SelectedKey = new object();
		private static readonly object ObjectCreatingKey = new object();
		private static readonly object DeletedKey = new object();

		private UsersView view;

		public UsersFilterType FilterType
		{
			// An unset value means UsersFilterType.All.
			get { object o = ViewState["FilterType"]; return o == null ? UsersFilterType.All : (UsersFilterType)o; }
			// Each setter stores the value and raises DataSourceChanged, so a bound control
			// selects again with it.
			set { ViewState["FilterType"] = value; RaiseDataSourceChangedEvent(EventArgs.Empty); }
		}

		public string FilterExpr
		{
			// FilterExpr and SortExpr are null until set.
			get { return (string)ViewState["FilterExpr"]; }
			set { ViewState["FilterExpr"] = value; RaiseDataSourceChangedEvent(EventArgs.Empty); }
		}

		public string SortExpr
		{
			get { return (string)ViewState["SortExpr"]; }
			set { ViewState["SortExpr"] = value; RaiseDataSourceChangedEvent(EventArgs.Empty); }
		}

		public event CancelEventHandler Selecting
		{
			add { Events.AddHandler(SelectingKey, value); }
			remove { Events.RemoveHandler(SelectingKey, value); }
		}

		public event UsersDataSourceStatusEventHandler Selected
		{
			add { Events.AddHandler(SelectedKey, value); }
			remove { Events.RemoveHandler(SelectedKey, value); }
		}

		public event UsersDataSourceObjectEventHandler ObjectCreating
		{
			add { Events.AddHandler(ObjectCreatingKey, value); }
			remove { Events.RemoveHandler(ObjectCreatingKey, value); }
		}

		public event ObjectDataSourceStatusEventHandler Deleted
		{
			add { Events.AddHandler(DeletedKey, value); }
			remove { Events.RemoveHandler(DeletedKey, value); }
		}

		protected override DataSourceView GetView(string viewName)
		{
			if (view == null)
				view = new UsersView(this);
			return view;
		}

		/// <summary>
		/// The UserManager a handler of ObjectCreating gives, else the default one.
		/// </summary>
		internal UserManager CreateManager()
		{
			// Called once per select and once per deleted key, so handlers can pick a manager each
			// time.
			UsersDataSourceEventArgs e = new UsersDataSourceEventArgs();
			UsersDataSourceObjectEventHandler handler = (UsersDataSourceObjectEventHandler)Events[ObjectCreatingKey];
			if (handler != null)
				handler(this, e);
			UserManager manager = e.ObjectInstance as UserManager;
			return manager != null ? manager : UserManager.Default;
		}

		/// <summary>
		/// False when a handler sets Cancel.
		/// </summary>
		internal bool OnSelecting()
		{
			CancelEventArgs e = new CancelEventArgs();
			CancelEventHandler handler = (CancelEventHandler)Events[SelectingKey];
			if (handler != null)
				handler(this, e);
			return !e.Cancel;
		}

		internal void OnSelected(UsersDataSourceStatusEventArgs e)
		{
			UsersDataSourceStatusEventHandler handler = (UsersDataSourceStatusEventHandler)Events[SelectedKey];
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Returns whether a handler marked the error handled.
		/// </summary>
		internal bool OnDeleted(ObjectDataSourceStatusEventArgs e)
		{
			ObjectDataSourceStatusEventHandler handler = (ObjectDataSourceStatusEventHandler)Events[DeletedKey];
			if (handler != null)
				handler(this, e);
			return e.ExceptionHandled;
		}

		private class UsersView : DataSourceView
		{
			private UsersDataSource owner;

			public UsersView(UsersDataSource owner) : base(owner, "DefaultView")
			{
				this.owner = owner;
			}

			public override bool CanPage { get { return true; } }
			public override bool CanSort { get { return true; } }
			public override bool CanRetrieveTotalRowCount { get { return true; } }
			public override bool CanDelete { get { return true; } }

			protected override IEnumerable ExecuteSelect(DataSourceSelectArguments arguments)
			{
				// A cancelled select returns null rows and leaves the total row count untouched.
				if (!owner.OnSelecting())
					return null;
				UserManager manager = owner.CreateManager();
				// The bound control's sort wins; SortExpr applies only when the request has none.
				string sort = String.IsNullOrEmpty(arguments.SortExpression) ? owner.SortExpr : arguments.SortExpression;
				// A MaximumRows of 0 means no paging, so every row from StartRowIndex on is asked
				// for; StartRowIndex 20 with MaximumRows 10 asks for 10 rows starting at index 20.
				int max = arguments.MaximumRows > 0 ? arguments.MaximumRows : int.MaxValue;
				int total = 0;
				MembershipUserCollection users = null;
				Exception error = null;
				try
				{
					// FilterExpr serves as a name pattern, an e-mail pattern or a role name. All
					// and any other value list every user.
					switch (owner.FilterType)
					{
						case UsersFilterType.ByUserName:
							users = manager.FindUsersByName(owner.FilterExpr, arguments.StartRowIndex, max, sort, out total);
							break;
						case UsersFilterType.ByEmail:
							users = manager.FindUsersByEmail(owner.FilterExpr, arguments.StartRowIndex, max, sort, out total);
							break;
						case UsersFilterType.ByRole:
							users = manager.GetUsersInRole(owner.FilterExpr, arguments.StartRowIndex, max, sort, out total);
							break;
						default:
							users = manager.GetAllUsers(arguments.StartRowIndex, max, sort, out total);
							break;
					}
				}
				catch (Exception ex)
				{
					error = ex;
				}
				// Selected gets the users, null after an error, along with the error. The error is
				// rethrown unless a handler sets ExceptionHandled; in that case null rows and a
				// total of 0 are returned.
				UsersDataSourceStatusEventArgs e = new UsersDataSourceStatusEventArgs(users, error);
				owner.OnSelected(e);
				if (error != null && !e.ExceptionHandled)
					throw error;
				// The total is written only when the bound control asks for it.
				if (arguments.RetrieveTotalRowCount)
					arguments.TotalRowCount = total;
				return users;
			}

			/// <summary>
			/// As in the roles source, each key value is a user name, the count rises when
			/// DeleteUser returns true, and the first exception ends the loop.
			/// </summary>
			protected override int ExecuteDelete(IDictionary keys, IDictionary oldValues)
			{
				int deleted = 0;
				Exception error = null;
				try
				{
					foreach (DictionaryEntry key in keys)
					{
						if (owner.CreateManager().DeleteUser((string)key.Value))
							deleted++;
					}
				}
				catch (Exception ex)
				{
					error = ex;
				}
				// Rethrown only when a handler left ExceptionHandled false; otherwise the view
				// still signals a change so bound controls rebind.
				if (!owner.OnDeleted(new ObjectDataSourceStatusEventArgs(deleted, null, error)) && error != null)
					throw error;
				OnDataSourceViewChanged(EventArgs.Empty);
				return deleted;
			}
		}
	}
}
