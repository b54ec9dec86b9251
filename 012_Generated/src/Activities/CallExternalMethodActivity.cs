/*
 * Invokes a named method on a service found through the runtime's ExternalDataExchangeService,
 * with the interface, method name and arguments kept as activity properties. Execute calls the
 * method once and closes, and IfElseActivity branches on the result that Invoke returns.
 */
using System;
using System.Reflection;
using Telerik.Utilities;

namespace Telerik.Workflow
{
	/// <summary>
	/// Calls MethodName with Parameters on the service of InterfaceType that the runtime's
	/// ExternalDataExchangeService holds.
	/// </summary>
	public class CallExternalMethodActivity : Activity
	{
		public Type InterfaceType
		{
			get
			{
				string name = (string)GetProperty("InterfaceType");
				return name == null ? null : TypeResolutionService.ResolveType(name, true);
			}
			// Stored as "FullName, AssemblyName", the same form Activity.Create uses for activity
			// types, and the getter resolves it back.
			set { SetProperty("InterfaceType", value == null ? null : value.FullName + ", " + value.Assembly.GetName().Name); }
		}

		public string MethodName
		{
			get { return (string)GetProperty("MethodName"); }
			set { SetProperty("MethodName", value); }
		}

		public object[] Parameters
		{
			get { return (object[])GetProperty("Parameters"); }
			set { SetProperty("Parameters", value); }
		}

		public override ActivityExecutionStatus Execute(WorkflowRuntime runtime)
		{
			if (Status == ActivityExecutionStatus.Closed)
				return Status;
			// An exception here skips Close, so the status stays as it was and a later Execute
			// calls the method again.
			Invoke(runtime);
			Close(runtime);
			return Status;
		}

		/// <summary>
		/// Calls the method and returns its result.
		/// </summary>
		protected object Invoke(WorkflowRuntime runtime)
		{
			Type serviceType = InterfaceType;
			ExternalDataExchangeService exchange = runtime.GetService<ExternalDataExchangeService>();
			object service = exchange == null ? null : exchange.GetService(serviceType);
			// Null when the runtime has no exchange service or none of its services is an instance
			// of InterfaceType.
			if (service == null)
				throw new InvalidOperationException(String.Format("No service {0} is registered with the workflow runtime.", serviceType.FullName));
			MethodInfo method = serviceType.GetMethod(MethodName);
			if (method == null)
				throw new MissingMethodException(serviceType.FullName, MethodName);
			return method.Invoke(service, Parameters);
		}
	}
}
