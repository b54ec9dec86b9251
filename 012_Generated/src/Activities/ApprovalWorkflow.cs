using System;

namespace Telerik.Workflow
{
	/// <summary>
	/// A workflow that takes an item (ItemId) through approval: its steps come from LoadActivities,
	/// its SetApprovalStatusActivity steps set ApprovalStatus.
	/// </summary>
	public abstract class ApprovalWorkflow : Activity
	{
		/// <summary>
		/// The file of the workflow's definition, for the tools that show it; the steps themselves
		/// come from LoadActivities.
		/// </summary>
		protected virtual string FilePath
		{
			get { return null; }
		}

		/// <summary>
		/// Builds the steps of the workflow with Activity.Load and AddActivity, in Transaction.
		/// </summary>
		protected abstract void LoadActivities();

		protected internal override void Initialize()
		{
			LoadActivities();
		}

		/// <summary>
		/// The ID of the item the workflow approves.
		/// </summary>
		public Guid ItemId
		{
			get { object id = GetProperty("ItemId"); return id == null ? Guid.Empty : (Guid)id; }
			set { SetProperty("ItemId", value); }
		}

		public ApprovalStatus ApprovalStatus
		{
			get { object status = GetProperty("ApprovalStatus"); return status == null ? ApprovalStatus.Draft : (ApprovalStatus)status; }
			set { SetProperty("ApprovalStatus", value); }
		}
	}
}
