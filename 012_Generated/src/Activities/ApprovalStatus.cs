namespace Telerik.Workflow
{
	/// <summary>
	/// The approval state of the item of an approval workflow.
	/// </summary>
	public enum ApprovalStatus
	{
		// no approval status: the pages grid offers every status but this one as a filter
		None = 0,
		Draft = 1,
		WaitingForApproval = 2,
		Approved = 3,
		Declined = 4,
		Published = 5
	}
}
