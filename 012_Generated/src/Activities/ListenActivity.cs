namespace Telerik.Workflow
{
	/// <summary>
	/// Waits until one of its EventActivity children is executed, then closes.
	/// </summary>
	public class ListenActivity : Activity
	{
		public override ActivityExecutionStatus Execute(WorkflowRuntime runtime)
		{
			if (Status == ActivityExecutionStatus.Closed)
				return Status;
			Status = ActivityExecutionStatus.Executing;
			foreach (Activity child in Activities)
			{
				if (child.Status == ActivityExecutionStatus.Closed)
				{
					Close(runtime);
					break;
				}
			}
			return Status;
		}

		protected override void OnChildClosed(Activity child, WorkflowRuntime runtime)
		{
			Close(runtime);
		}
	}
}
