using System;
using System.Collections.Generic;
using Telerik.Workflow;

namespace Tests.Model
{
	/// <summary>
	/// The steps of the CMS's page approval: send for approval; approve or decline; if the service
	/// says approved, wait for publish, which calls the service and sets Published.
	/// </summary>
	public class TestApprovalWorkflow : ApprovalWorkflow
	{
		/// <summary>
		/// The order of the AddActivity calls is the order of the steps; each listen waits for one
		/// of its events before the next step.
		/// </summary>
		protected override void LoadActivities()
		{
			ListenActivity listen = Activity.Load<ListenActivity>(Transaction);
			AddActivity(listen);
			listen.AddActivity(Event("SendForApproval", ApprovalStatus.WaitingForApproval));

			// Second step: Approve or Decline, whichever is sent, sets its status.
			listen = Activity.Load<ListenActivity>(Transaction);
			AddActivity(listen);
			listen.AddActivity(Event("Approve", ApprovalStatus.Approved));
			listen.AddActivity(Event("Decline", ApprovalStatus.Declined));

			IfElseActivity evaluate = Activity.Load<IfElseActivity>(Transaction);
			evaluate.InterfaceType = typeof(TestApprovalService);
			evaluate.MethodName = "IsApproved";
			// ItemId is taken when the activities are built; the service finds the workflow by it,
			// since the workflow's ID is the item's.
			evaluate.Parameters = new object[] { ItemId };
			AddActivity(evaluate);
			ConditionActivity approved = Activity.Load<ConditionActivity>(Transaction);
			// This branch runs when IsApproved returns true; declined keeps its default condition
			// and gets no activities, so a declined item goes no further.
			approved.Condition = true;
			evaluate.AddActivity(approved);
			ConditionActivity declined = Activity.Load<ConditionActivity>(Transaction);
			evaluate.AddActivity(declined);

			listen = Activity.Load<ListenActivity>(Transaction);
			// Publish is offered only under the approved branch.
			approved.AddActivity(listen);
			EventActivity publish = Event("Publish", ApprovalStatus.Published);
			listen.AddActivity(publish);
			CallExternalMethodActivity call = Activity.Load<CallExternalMethodActivity>(Transaction);
			call.InterfaceType = typeof(TestApprovalService);
			call.MethodName = "Publish";
			call.Parameters = new object[] { ItemId };
			publish.AddActivity(call);
		}

		/// <summary>
		/// One step: the command is also its caption, and firing it sets the given status.
		/// </summary>
		private EventActivity Event(string command, ApprovalStatus status)
		{
			EventActivity trigger = Activity.Load<EventActivity>(Transaction);
			trigger.CommandName = command;
			trigger.Caption = command;
			SetApprovalStatusActivity setStatus = Activity.Load<SetApprovalStatusActivity>(Transaction);
			setStatus.ApprovalStatus = status;
			trigger.AddActivity(setStatus);
			return trigger;
		}
	}

	/// <summary>
	/// The service the approval workflow calls (as the CMS's CmsWorkflowService).
	/// </summary>
	public class TestApprovalService
	{
		private readonly WorkflowRuntime runtime;
		public readonly List<Guid> Published = new List<Guid>();

		public TestApprovalService(WorkflowRuntime runtime)
		{
			this.runtime = runtime;
		}

		/// <summary>
		/// The workflow of the item has it approved (the workflow's ID is the item's).
		/// </summary>
		public bool IsApproved(Guid itemId)
		{
			return ((ApprovalWorkflow)runtime.GetWorkflow(itemId).Activity).ApprovalStatus == ApprovalStatus.Approved;
		}

		public void Publish(Guid itemId)
		{
			Published.Add(itemId);
		}
	}
}
