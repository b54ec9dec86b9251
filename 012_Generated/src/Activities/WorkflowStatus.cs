namespace Telerik.Workflow
{
	/// <summary>
	/// The state of a workflow instance.
	/// </summary>
	public enum WorkflowStatus
	{
		Uninitialized = 0,
		Running = 1,
		Completed = 2,
		Terminated = 3
	}
}
