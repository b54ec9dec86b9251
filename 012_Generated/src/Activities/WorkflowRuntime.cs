using System;
using System.Collections.Generic;
using System.Reflection;
using Norrinex.ORMapper.Base;

namespace Telerik.Workflow
{
	/// <summary>
	/// Creates, finds and ends the workflow instances, which are stored with their activities
	/// (WorkflowInstance, PersistedActivity), and holds the services the workflows call.
	/// A stored instance continues where it stopped when a runtime finds it again.
	/// </summary>
	public class WorkflowRuntime
	{
		private static WorkflowRuntime instance = new WorkflowRuntime();
		private List<object> services = new List<object>();

		public static WorkflowRuntime Instance
		{
			get { return instance; }
		}

		public void AddService(object service)
		{
			lock (services)
				services.Add(service);
		}

		/// <summary>
		/// The first service of type T, or null.
		/// </summary>
		public T GetService<T>() where T : class
		{
			lock (services)
			{
				foreach (object service in services)
				{
					if (service is T)
						return (T)service;
				}
			}
			return null;
		}

		/// <summary>
		/// Stores a new instance of the workflow type (an Activity) under the ID. The parameters are
		/// set on the properties of the same names of the workflow.
		/// </summary>
		public WorkflowInstance CreateWorkflow(Type workflowType, Dictionary<string, object> parameters, Guid instanceId)
		{
			Transaction tran = new Transaction();
			Activity workflow = Activity.Create(workflowType, tran);
			if (parameters != null)
			{
				foreach (KeyValuePair<string, object> parameter in parameters)
				{
					PropertyInfo property = workflowType.GetProperty(parameter.Key);
					if (property == null)
						throw new ArgumentException(String.Format("The workflow {0} has no property {1}.", workflowType.FullName, parameter.Key), "parameters");
					property.SetValue(workflow, parameter.Value, null);
				}
			}
			workflow.Initialize();

			WorkflowInstance workflowInstance = new WorkflowInstance();
			workflowInstance.ID = instanceId;
			workflowInstance.Type = workflowType.FullName;
			tran.Create(workflowInstance);
			workflowInstance.Activity = workflow;
			tran.Commit();
			workflowInstance.WorkflowRuntime = this;
			return workflowInstance;
		}

		/// <summary>
		/// The stored instance of the ID, waiting where it stopped; null when there is none.
		/// </summary>
		public WorkflowInstance GetWorkflow(Guid instanceId)
		{
			GetWorkflow query = new GetWorkflow();
			query.WorkflowID = instanceId;
			query.LoadAll();
			if (query.Count == 0)
				return null;
			WorkflowInstance workflowInstance = query[0];
			workflowInstance.WorkflowRuntime = this;
			if (!workflowInstance.Validate())
				return null;
			if (workflowInstance.Status == WorkflowStatus.Running)
				workflowInstance.Attach();
			return workflowInstance;
		}

		/// <summary>
		/// Ends the instance of the ID and deletes it with its activities.
		/// </summary>
		public void TerminateWorkflow(Guid instanceId)
		{
			WorkflowInstance workflowInstance = GetWorkflow(instanceId);
			if (workflowInstance != null)
				workflowInstance.Delete(true);
		}
	}
}
