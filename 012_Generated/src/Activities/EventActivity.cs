namespace Telerik.Workflow
{
	/// <summary>
	/// An event a user raises (CommandName, shown as Caption) while its ListenActivity waits:
	/// executing it runs its children and lets the workflow go on.
	/// </summary>
	public class EventActivity : Activity
	{
		public string Caption
		{
			get { return (string)GetProperty("Caption"); }
			set { SetProperty("Caption", value); }
		}

		public string CommandName
		{
			get { return (string)GetProperty("CommandName"); }
			set { SetProperty("CommandName", value); }
		}

		/// <summary>
		/// True while the workflow waits for this event.
		/// </summary>
		public bool IsWaiting
		{
			get
			{
				return Status != ActivityExecutionStatus.Closed && Parent is ListenActivity &&
					Parent.Status == ActivityExecutionStatus.Executing;
			}
		}

		public override ActivityExecutionStatus Execute(WorkflowRuntime runtime)
		{
			if (!IsWaiting)
				return Status;
			return base.Execute(runtime);
		}
	}
}
