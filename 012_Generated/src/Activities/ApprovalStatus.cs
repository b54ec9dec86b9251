namespace Telerik.Workflow
{
	/// <summary>
	/// The approval state of the item of an approval workflow.
	/// </summary>
	public enum ApprovalStatus
	{
		Draft = 0,
		WaitingForApproval = 1,
		Approved = 2,
		Declined = 3,
		Published = 4,
		// The name the pages grid uses for WaitingForApproval
		Approval = WaitingForApproval
	}
}
