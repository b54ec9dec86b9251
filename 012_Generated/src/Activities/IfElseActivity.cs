namespace Telerik.Workflow
{
	/// <summary>
	/// Calls a method of a service (as CallExternalMethodActivity does) and runs the ConditionActivity
	/// whose Condition equals the result; it closes when that branch closes.
	/// </summary>
	public class IfElseActivity : CallExternalMethodActivity
	{
		public override ActivityExecutionStatus Execute(WorkflowRuntime runtime)
		{
			if (Status == ActivityExecutionStatus.Closed)
				return Status;
			ConditionActivity chosen = null;
			foreach (Activity child in Activities)
			{
				if (child.Status != ActivityExecutionStatus.Initialized)
					chosen = (ConditionActivity)child;
			}
			if (chosen == null)
			{
				bool result = (bool)Invoke(runtime);
				foreach (Activity child in Activities)
				{
					ConditionActivity condition = child as ConditionActivity;
					if (condition != null && condition.Condition == result)
					{
						chosen = condition;
						break;
					}
				}
			}
			Status = ActivityExecutionStatus.Executing;
			if (chosen == null || ExecuteChildren(new Activity[] { chosen }, runtime))
				Close(runtime);
			return Status;
		}

		protected override void OnChildClosed(Activity child, WorkflowRuntime runtime)
		{
			Close(runtime);
		}
	}
}
