using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Norrinex.ORMapper.Base;
using Telerik.Utilities;

namespace Telerik.Workflow
{
	/// <summary>
	/// A step of a workflow, stored as a PersistedActivity: its type, name, status, the values of its
	/// properties and its child activities. The base activity runs its children in order and waits
	/// (stays Executing) where a child waits; when a waiting child closes, the activity goes on.
	/// </summary>
	public class Activity
	{
		private PersistedActivity persisted;
		private Transaction transaction;
		private Activity parent;
		private List<Activity> activities = new List<Activity>();
		private Dictionary<string, object> properties = new Dictionary<string, object>();
		// true while Execute runs the children: a child that closes then needs no notice
		private bool executing;

		/// <summary>
		/// Raised when the execution status of the activity changes.
		/// </summary>
		public event ExecutionChangedEventHandler ExecutionStatusChanged;

		#region Loading and storing

		/// <summary>
		/// Creates a new activity of type T, stored in the transaction.
		/// </summary>
		public static T Load<T>(Transaction transaction) where T : Activity
		{
			return (T)Create(typeof(T), transaction);
		}

		internal static Activity Create(Type activityType, Transaction transaction)
		{
			Activity activity = (Activity)Activator.CreateInstance(activityType);
			activity.transaction = transaction;
			activity.persisted = new PersistedActivity();
			transaction.Create(activity.persisted);
			activity.persisted.Type = activityType.FullName + ", " + activityType.Assembly.GetName().Name;
			// unique names within the 50 characters of the column
			string typeName = activityType.Name.Length > 41 ? activityType.Name.Substring(0, 41) : activityType.Name;
			activity.persisted.Name = typeName + "_" + activity.persisted.ID.ToString("N").Substring(0, 8);
			return activity;
		}

		/// <summary>
		/// Loads a stored activity with its children. A FileLoadException tells that the activity's
		/// type is no longer available.
		/// </summary>
		public static Activity Load(PersistedActivity persisted, Transaction transaction)
		{
			Type activityType = TypeResolutionService.ResolveType(persisted.Type);
			if (activityType == null)
				throw new FileLoadException(String.Format("The activity type {0} can't be loaded.", persisted.Type));
			Activity activity = (Activity)Activator.CreateInstance(activityType);
			activity.persisted = persisted;
			activity.transaction = transaction;
			if (persisted.Properties != null && persisted.Properties.Length > 0)
			{
				using (MemoryStream stream = new MemoryStream(persisted.Properties))
					activity.properties = (Dictionary<string, object>)new BinaryFormatter().Deserialize(stream);
			}
			List<PersistedActivity> children = new List<PersistedActivity>(persisted.Activities);
			children.Sort(delegate(PersistedActivity a, PersistedActivity b) { return a.Ordinal.CompareTo(b.Ordinal); });
			foreach (PersistedActivity child in children)
			{
				Activity childActivity = Load(child, transaction);
				childActivity.parent = activity;
				activity.activities.Add(childActivity);
			}
			return activity;
		}

		/// <summary>
		/// The stored activity, with the current values of the properties.
		/// </summary>
		public PersistedActivity GetPersisted()
		{
			return persisted;
		}

		/// <summary>
		/// Called once when the activity is created as the main activity of a workflow.
		/// </summary>
		protected internal virtual void Initialize()
		{
		}

		/// <summary>
		/// A property value stored with the activity.
		/// </summary>
		protected object GetProperty(string name)
		{
			object value;
			properties.TryGetValue(name, out value);
			return value;
		}

		protected void SetProperty(string name, object value)
		{
			properties[name] = value;
			using (MemoryStream stream = new MemoryStream())
			{
				new BinaryFormatter().Serialize(stream, properties);
				byte[] data = stream.ToArray();
				Store(delegate { persisted.Properties = data; });
			}
		}

		/// <summary>
		/// Changes the stored activity inside its transaction, or in a transaction of its own.
		/// </summary>
		private void Store(Action change)
		{
			if (((IOdbClass)persisted).CurrentTransaction != null || ((IOdbClass)persisted).CurrentState == OdbObjectStates.New)
			{
				change();
				return;
			}
			Transaction tran = new Transaction();
			tran.Join(persisted);
			change();
			tran.Commit();
		}

		/// <summary>
		/// Deletes the stored activity and its children in the activity's transaction.
		/// </summary>
		public void Delete()
		{
			foreach (Activity child in activities)
				child.Delete();
			transaction.Delete(persisted);
		}

		#endregion

		#region Tree

		public string Name
		{
			get { return persisted.Name; }
		}

		public Activity Parent
		{
			get { return parent; }
		}

		public IList<Activity> Activities
		{
			get { return activities.AsReadOnly(); }
		}

		public Transaction Transaction
		{
			get { return transaction; }
		}

		/// <summary>
		/// Adds a child activity after the others.
		/// </summary>
		public void AddActivity(Activity activity)
		{
			activity.parent = this;
			activities.Add(activity);
			Activity owner = this;
			Store(delegate
			{
				activity.persisted.Parent = owner.persisted;
				activity.persisted.Ordinal = (short)(activities.Count - 1);
			});
		}

		/// <summary>
		/// The activity of the name: this one or one of its descendants; null when there is none.
		/// </summary>
		public Activity Find(string name)
		{
			if (Name == name)
				return this;
			foreach (Activity child in activities)
			{
				Activity found = child.Find(name);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// The main activity of the workflow.
		/// </summary>
		protected Activity Root
		{
			get { return parent == null ? this : parent.Root; }
		}

		#endregion

		#region Execution

		public ActivityExecutionStatus Status
		{
			get { return persisted.Status; }
			protected set
			{
				if (persisted.Status == value)
					return;
				persisted.Status = value;
				if (ExecutionStatusChanged != null)
					ExecutionStatusChanged(this, new ExecutionChangedEventArgs(value));
			}
		}

		/// <summary>
		/// Runs the activity as far as it can and returns its status: Closed when done, Executing while it waits.
		/// </summary>
		public virtual ActivityExecutionStatus Execute(WorkflowRuntime runtime)
		{
			if (Status == ActivityExecutionStatus.Closed)
				return Status;
			Status = ActivityExecutionStatus.Executing;
			if (!ExecuteChildren(runtime))
				return Status;
			Close(runtime);
			return Status;
		}

		/// <summary>
		/// Runs the children in order; false when one of them waits.
		/// </summary>
		protected bool ExecuteChildren(WorkflowRuntime runtime)
		{
			return ExecuteChildren(activities, runtime);
		}

		protected bool ExecuteChildren(IEnumerable<Activity> children, WorkflowRuntime runtime)
		{
			executing = true;
			try
			{
				foreach (Activity child in children)
				{
					if (child.Status != ActivityExecutionStatus.Closed && child.Execute(runtime) != ActivityExecutionStatus.Closed)
						return false;
				}
				return true;
			}
			finally
			{
				executing = false;
			}
		}

		/// <summary>
		/// Marks the activity done and lets its parent go on.
		/// </summary>
		protected void Close(WorkflowRuntime runtime)
		{
			Status = ActivityExecutionStatus.Closed;
			if (parent != null && !parent.executing && parent.Status == ActivityExecutionStatus.Executing)
				parent.OnChildClosed(this, runtime);
		}

		/// <summary>
		/// A child closed outside of this activity's Execute (an event came): go on from there.
		/// </summary>
		protected virtual void OnChildClosed(Activity child, WorkflowRuntime runtime)
		{
			Execute(runtime);
		}

		#endregion
	}
}
