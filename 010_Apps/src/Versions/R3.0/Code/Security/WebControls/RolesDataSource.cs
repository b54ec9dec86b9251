/*
 * Exposes a single view over the roles of a UserManager chosen per operation through
 * ObjectCreating. A select lists the manager's roles; a delete removes the roles named by the key
 * values, reports through Deleted and then signals a view change.
 */
using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Security.WebControls
{
	/// <summary>
	/// The roles of a UserManager (RoleInfo rows, key Name) as a data source; a delete removes the role.
	/// </summary>
	public class RolesDataSource : DataSourceControl
	{
		private static readonly object ObjectCreatingKey = new object();
		private static readonly object DeletedKey = new object();

		private RolesView view;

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
			// One view is made on the first request and reused for any view name.
			if (view == null)
				view = new RolesView(this);
			return view;
		}

		/// <summary>
		/// Each call hands a fresh event argument to the handler. An ObjectInstance that is missing
		/// or not a UserManager falls back to UserManager.Default.
		/// </summary>
		private UserManager CreateManager()
		{
			UsersDataSourceEventArgs e = new UsersDataSourceEventArgs();
			UsersDataSourceObjectEventHandler handler = (UsersDataSourceObjectEventHandler)Events[ObjectCreatingKey];
			if (handler != null)
				handler(this, e);
			UserManager manager = e.ObjectInstance as UserManager;
			return manager != null ? manager : UserManager.Default;
		}

		private class RolesView : DataSourceView
		{
			private RolesDataSource owner;

			public RolesView(RolesDataSource owner) : base(owner, "DefaultView")
			{
				this.owner = owner;
			}

			public override bool CanDelete { get { return true; } }

			protected override IEnumerable ExecuteSelect(DataSourceSelectArguments arguments)
			{
				return owner.CreateManager().GetRoles();
			}

			/// <summary>
			/// Each key's value is taken as a role name, and the count rises only when DeleteRole
			/// returns true. An exception ends the loop, leaving later keys untried, and is
			/// rethrown after Deleted unless a handler sets ExceptionHandled.
			/// </summary>
			protected override int ExecuteDelete(IDictionary keys, IDictionary oldValues)
			{
				int deleted = 0;
				Exception error = null;
				try
				{
					foreach (DictionaryEntry key in keys)
					{
						if (owner.CreateManager().DeleteRole((string)key.Value))
							deleted++;
					}
				}
				catch (Exception ex)
				{
					error = ex;
				}
				ObjectDataSourceStatusEventArgs e = new ObjectDataSourceStatusEventArgs(deleted, null, error);
				ObjectDataSourceStatusEventHandler handler = (ObjectDataSourceStatusEventHandler)owner.Events[DeletedKey];
				if (handler != null)
					handler(owner, e);
				if (error != null && !e.ExceptionHandled)
					throw error;
				// Reached on success or after a handled error, so bound controls rebind either
				// way.
				OnDataSourceViewChanged(EventArgs.Empty);
				return deleted;
			}
		}
	}
}
