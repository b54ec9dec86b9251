using System;

namespace Telerik.Workflow
{
	public delegate void ExecutionChangedEventHandler(object sender, ExecutionChangedEventArgs e);

	/// <summary>
	/// The new execution status of an activity.
	/// </summary>
	public class ExecutionChangedEventArgs : EventArgs
	{
		private ActivityExecutionStatus status;

		public ExecutionChangedEventArgs(ActivityExecutionStatus status)
		{
			this.status = status;
		}

		public ActivityExecutionStatus Status
		{
			get { return status; }
		}
	}
}
