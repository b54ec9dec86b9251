/*
 * Builds a page approval workflow as a fixed tree of activities, all loaded within the workflow's
 * transaction. The first top-level listener waits for SendForApproval and marks the item
 * WaitingForApproval. The second offers Approve or Decline, each setting its matching status. A
 * final if/else asks CmsWorkflowService.IsApproved for the item, and only its true branch offers
 * Publish.
 */
using System.Resources;
using Telerik.Cms.Resources;
using Telerik.Security;
using Telerik.Workflow;

namespace Telerik.Cms
{
	public class PageWorkflow : ApprovalWorkflow
	{

		protected override string FilePath
		{
			get
			{
                // The workflow definition path is read from the CMS handler configuration, not
                // from this class.
                return ConfigHelper.CmsHandler.PageWorkflowFile;
			}
		}

		/// <summary>
		/// Local variables are reused: after each reassignment they point to the newly loaded
		/// activity, while the earlier ones stay attached through AddActivity.
		/// </summary>
		protected override void LoadActivities()
		{
			ListenActivity listenActivity = Activity.Load<ListenActivity>(base.Transaction);
			base.AddActivity(listenActivity);

			EventActivity trigger = Activity.Load<EventActivity>(base.Transaction);
			trigger.Caption = Telerik.Cms.Resources.Messages.SendForApproval;
			trigger.CommandName = "SendForApproval";
			listenActivity.AddActivity(trigger);

			SetApprovalStatusActivity setStatus = Activity.Load<SetApprovalStatusActivity>(base.Transaction);
			setStatus.ApprovalStatus = ApprovalStatus.WaitingForApproval;

			trigger.AddActivity(setStatus);

			listenActivity = Activity.Load<ListenActivity>(base.Transaction);
			base.AddActivity(listenActivity);

			trigger = Activity.Load<EventActivity>(base.Transaction);
			trigger.Caption = Telerik.Cms.Resources.Messages.Approve;
			trigger.CommandName = "Approve";
			listenActivity.AddActivity(trigger);

			setStatus = Activity.Load<SetApprovalStatusActivity>(base.Transaction);
			setStatus.ApprovalStatus = ApprovalStatus.Approved;
			trigger.AddActivity(setStatus);

			// Decline sits under the same listener as Approve, so the two are alternative triggers
			// at one step.
			trigger = Activity.Load<EventActivity>(base.Transaction);
			trigger.Caption = Telerik.Cms.Resources.Messages.Decline;
			trigger.CommandName = "Decline";
			listenActivity.AddActivity(trigger);

			setStatus = Activity.Load<SetApprovalStatusActivity>(base.Transaction);
			setStatus.ApprovalStatus = ApprovalStatus.Declined;
			trigger.AddActivity(setStatus);

			IfElseActivity evaluate = Activity.Load<IfElseActivity>(base.Transaction);
			evaluate.InterfaceType = typeof(CmsWorkflowService);
			evaluate.MethodName = "IsApproved";
			// The item's ID is captured when the tree is built and is passed to IsApproved at
			// evaluation.
			evaluate.Parameters = new object[] { base.ItemId };
			base.AddActivity(evaluate);

			ConditionActivity condition = Activity.Load<ConditionActivity>(base.Transaction);
			condition.Condition = true;
			evaluate.AddActivity(condition);

			// The false branch gets no child activities, so an unapproved item is offered no
			// Publish trigger.
			ConditionActivity conditionOther = Activity.Load<ConditionActivity>(base.Transaction);
			conditionOther.Condition = false;
			evaluate.AddActivity(conditionOther);

			listenActivity = Activity.Load<ListenActivity>(base.Transaction);
			condition.AddActivity(listenActivity);

			trigger = Activity.Load<EventActivity>(base.Transaction);
			trigger.Caption = Telerik.Cms.Resources.Messages.Publish;
			trigger.CommandName = "Publish";
			listenActivity.AddActivity(trigger);

			CallExternalMethodActivity publish = Activity.Load<CallExternalMethodActivity>(base.Transaction);
			publish.InterfaceType = typeof(CmsWorkflowService);
			publish.MethodName = "PublishPage";
			publish.Parameters = new object[] { base.ItemId };
			// PublishPage is added before the Published status, so it comes first among the
			// trigger's children.
			trigger.AddActivity(publish);

			setStatus = Activity.Load<SetApprovalStatusActivity>(base.Transaction);
			setStatus.ApprovalStatus = ApprovalStatus.Published;
			trigger.AddActivity(setStatus);
		}
	}
}
