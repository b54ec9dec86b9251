namespace Telerik.Workflow
{
	/// <summary>
	/// The state of an activity: not started, started and waiting (for an event or a child), or done.
	/// </summary>
	public enum ActivityExecutionStatus : byte
	{
		Initialized = 0,
		Executing = 1,
		Closed = 2
	}
}
