namespace Telerik.Workflow
{
	public partial class WorkflowInstance
	{
		/// <summary>
		/// Takes up a running instance that a runtime found again: its activities report to it,
		/// and the events executed on them go on from where the workflow waits.
		/// </summary>
		internal void Attach()
		{
			_running = true;
			AsignActivities(this.Activity);
		}
	}
}
