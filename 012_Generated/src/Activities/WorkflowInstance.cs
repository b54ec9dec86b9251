using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using Telerik.Framework.Xml;
using Telerik.Workflow;

namespace Telerik.Workflow
{
	/// <summary>
	/// Defines a persisted instance of a <see cref="Telerik.Workflow.Activity"/> and the manager of its execution.
	/// </summary>
	public partial class WorkflowInstance : Norrinex.ORMapper.Base.IOdbClass, Norrinex.ORMapper.Base.IOdbView
	{
		private bool _running = false;
		private Activity _activity;
		private WorkflowRuntime _runtime;
		private bool valid = true;

		/// <summary>
		/// Gets or sets the main <see cref="Activity"/> of the workflow.
		/// </summary>
		public Activity Activity
		{
			get 
			{
                if (_activity == null)
                {
                    if (m_activity != null && this.valid)
                    {
                        _activity = Activity.Load(m_activity, new Norrinex.ORMapper.Base.Transaction());
                    }
                }
				return this._activity;
			}
			set 
			{
                 this._activity = value;
                 if (_activity == null)
                     m_activity = null;
                 else
				 m_activity = _activity.GetPersisted(); 
			}
		}

		/// <summary>
		/// Gets or sets the workflow status.
		/// </summary>
		public WorkflowStatus Status
		{
			get {return StatusImpl;}
			set 
			{
                if (((Norrinex.ORMapper.Base.IOdbClass)this).CurrentTransaction == null)
                {
                    Norrinex.ORMapper.Base.Transaction transaction = new Norrinex.ORMapper.Base.Transaction();
                    transaction.Join(this);
                    StatusImpl = value;
                    transaction.Commit();
                }
                else
                {
                    StatusImpl = value;
                }
                
            }
		}

        /// <summary>
        /// Holds a reference to the internal runtime object.
        /// </summary>
        public WorkflowRuntime WorkflowRuntime
        {
            get { return _runtime; }
            internal set { _runtime = value; }
        }

        /// <summary>
        /// Loads the main activity of the workflow.
        /// </summary>
        /// <returns>The validateion is successfully or not.</returns>
        internal bool Validate()
        {
            try
            {
                Activity activity = this.Activity;
            }
            //if there is exception FileLoadException this means the assembly isn't avalable
            catch (FileLoadException)
            {
                valid = false;
                Norrinex.ORMapper.Base.Transaction tran = new Norrinex.ORMapper.Base.Transaction();
                tran.Join(this);

                DeleteActivitiesRecursive(this.m_activity);

                Delete(true);

                tran.Commit();
            }
            return this.valid;
        }

        private void DeleteActivitiesRecursive(PersistedActivity activity)
        {
            if (activity != null)
            {
                ((Norrinex.ORMapper.Base.IOdbClass)this).CurrentTransaction.Join(activity);
                for (int i = 0; i < activity.Activities.Count; i++)
                {
                    DeleteActivitiesRecursive(activity.Activities_static[i]);
                }
                activity.Delete();
            }
        }


		/// <summary>
        /// Finds an activity by its name in the main <see cref="Activity"/> of the workflow.
		/// </summary>
		/// <param name="name">The name of the activity to find.</param>
		/// <returns>The found <see cref="Activity"/>.</returns>
		public Activity Find(string name)
		{
			return this.Activity.Find(name);
		}

		/// <summary>
		/// Starts execution of the workflow.
		/// </summary>
        public void Start()
        {
            if (this.Status == WorkflowStatus.Uninitialized || this.Status == WorkflowStatus.Running && !_running)
            {
                _running = true;
                this.Status = WorkflowStatus.Running;

                AsignActivities(this.Activity);

                ActivityExecutionStatus status = Activity.Execute(this._runtime);

                // the main activity's ExecutionStatusChanged may have completed the workflow already
                if (status == ActivityExecutionStatus.Closed && this.Status != WorkflowStatus.Completed)
                {
                    this.Status = WorkflowStatus.Completed;
                    if (ConfigHelper.WorkflowHandler.DeleteOnCompletion)
                        Delete(true);
                }
            }
        }

        private void AsignActivities(Activity activity)
        {
            activity.ExecutionStatusChanged += new ExecutionChangedEventHandler(activity_ExecutionStatusChanged);
            foreach (Activity childActivity in activity.Activities)
                AsignActivities(childActivity);
        }

        private void activity_ExecutionStatusChanged(object sender, ExecutionChangedEventArgs e)
        {
            if (ExecutionStatusChanged != null)
                ExecutionStatusChanged(sender, e);

            if (sender.Equals(_activity) && e.Status.Equals(ActivityExecutionStatus.Closed))
            {
                this.Status = WorkflowStatus.Completed;

                if (ConfigHelper.WorkflowHandler.DeleteOnCompletion)
                    Delete(true);
            }
        }

        /// <summary>
        /// This event is raised whenever the status of an <see cref="Activity"/> changes.
        /// </summary>
        public event EventHandler<ExecutionChangedEventArgs> ExecutionStatusChanged;

        /// <summary>
        /// Deletes the workflow instance and, if requested, its main activity.
        /// </summary>
        /// <param name="cascade">Whether the main activity is deleted as well.</param>
        public virtual void Delete(bool cascade)
        {
            if (cascade && this.Activity != null)
            {
                Activity.Delete();
                Activity.Transaction.Join(this);
                this.Delete();
                Activity.Transaction.Commit();
                _activity = null;
            }
            else
                this.Delete();
            _runtime = null;
        }

	}	
	
	/// <summary>
	/// Queries the database to return all workflows in a specific state.
	/// </summary>
	public partial class AllWorkflows : Norrinex.ORMapper.Base.QueryProcedure<WorkflowInstance>
	{
	}
	
	/// <summary>
	/// Provides Norrinex Visual IDS access to the AllWorkflows QueryProcedure.
	/// </summary>
	public partial class AllWorkflows_TB : Norrinex.ORMapper.Base.Designer.Query
	{
	}
	
	/// <summary>
	/// Queries the database to return all workflows in a specific state and type.
	/// </summary>
	public partial class LoadWorkflows : Norrinex.ORMapper.Base.QueryProcedure<WorkflowInstance>
	{
	}
	
	/// <summary>
	/// Provides Norrinex Visual IDS access to the LoadWorkflows QueryProcedure.
	/// </summary>
	public partial class LoadWorkflows_TB : Norrinex.ORMapper.Base.Designer.Query
	{
	}
	
	/// <summary>
	/// Queries the database to return a workflow by its ID.
	/// </summary>
	public partial class GetWorkflow : Norrinex.ORMapper.Base.QueryProcedure<WorkflowInstance>
	{
	}
	
	/// <summary>
	/// Provides Norrinex Visual IDS access to the GetWorkflow QueryProcedure.
	/// </summary>
	public partial class GetWorkflow_TB : Norrinex.ORMapper.Base.Designer.Query
	{
	}
}

/* EOF */
