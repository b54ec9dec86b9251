/*
 * Copies its stored ApprovalStatus, Draft when unset, onto the root ApprovalWorkflow when
 * executed, then closes at once without waiting.
 */
namespace Telerik.Workflow
{
	/// <summary>
	/// Sets the approval status of the workflow's item.
	/// </summary>
	public class SetApprovalStatusActivity : Activity
	{
		public ApprovalStatus ApprovalStatus
		{
			get { object status = GetProperty("ApprovalStatus"); return status == null ? ApprovalStatus.Draft : (ApprovalStatus)status; }
			set { SetProperty("ApprovalStatus", value); }
		}

		public override ActivityExecutionStatus Execute(WorkflowRuntime runtime)
		{
			if (Status == ActivityExecutionStatus.Closed)
				return Status;
			((ApprovalWorkflow)Root).ApprovalStatus = ApprovalStatus;
			// Close may resume a parent that waits outside its own Execute.
			Close(runtime);
			return Status;
		}
	}
}
