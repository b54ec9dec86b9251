/*
 * Tests an approval workflow whose state is kept in PostgreSQL, acting out separate requests by
 * building a fresh WorkflowRuntime with its own object cache for each step. Start creates and
 * starts the workflow under the item's Guid, which is also its instance ID. Raise loads it in a
 * new runtime, finds the EventActivity for a command and executes it. The TestApprovalService that
 * NewRuntime registers records what gets published. The constructor points the provider at the
 * fixture's database and upgrades its schema before each test.
 */
using System;
using System.Collections.Generic;
using Norrinex.ORMapper.Base;
using Telerik.Workflow;
using Tests.Model;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The workflow engine (012) on PostgreSQL: an approval workflow stored, started, advanced by its
	/// events in later runtimes (as later requests do), through an IfElse into a registered service.
	/// </summary>
	[Collection("PostgreSQL")]
	public class WorkflowTests
	{
		public WorkflowTests(PostgreSqlDatabase db)
		{
			DataConnection.Initialize(false, typeof(WorkflowInstance).Assembly);
			OdbDataProvider.SetProvider("", db.Provider);
			db.Provider.Upgrade();
		}

		/// <summary>
		/// A runtime of a new request: its own cache and the approval service registered.
		/// </summary>
		private static WorkflowRuntime NewRuntime(out TestApprovalService service)
		{
			// A new cache per runtime makes GetWorkflow read the stored state instead of objects
			// kept by an earlier runtime.
			ObDataCache.Current = new ObDataCache();
			WorkflowRuntime runtime = new WorkflowRuntime();
			ExternalDataExchangeService exchange = new ExternalDataExchangeService();
			runtime.AddService(exchange);
			service = new TestApprovalService(runtime);
			// Registered with the exchange service so that the workflow's activities can reach it.
			exchange.AddService(service);
			return runtime;
		}

		internal static WorkflowInstance Start(WorkflowRuntime runtime, Guid id)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("ItemId", id);
			// The item's ID is also the instance ID, so Raise and GetWorkflow find the workflow by
			// the same Guid; ItemId hands it to the workflow too.
			WorkflowInstance instance = runtime.CreateWorkflow(typeof(TestApprovalWorkflow), parameters, id);
			instance.Start();
			return instance;
		}

		/// <summary>
		/// Executes the event the workflow waits for in a new runtime, and returns the workflow.
		/// </summary>
		internal static TestApprovalWorkflow Raise(Guid id, string command, out TestApprovalService service)
		{
			WorkflowRuntime runtime = NewRuntime(out service);
			TestApprovalWorkflow workflow = (TestApprovalWorkflow)runtime.GetWorkflow(id).Activity;
			EventActivity trigger = null;
			// Searches only the children of the top-level activities; if several match, the last
			// one wins.
			foreach (Activity listen in workflow.Activities)
				foreach (Activity child in listen.Activities)
					if (child is EventActivity && ((EventActivity)child).CommandName == command)
						trigger = (EventActivity)child;
			if (trigger == null)
				trigger = (EventActivity)FindPublish(workflow);
			// Executing is allowed only for the event the workflow is waiting for right now.
			Assert.True(trigger.IsWaiting);
			trigger.Execute(runtime);
			return workflow;
		}

		private static Activity FindPublish(Activity activity)
		{
			// Depth-first, returning the first Publish event met, or null when the tree has none.
			if (activity is EventActivity && ((EventActivity)activity).CommandName == "Publish")
				return activity;
			foreach (Activity child in activity.Activities)
			{
				Activity found = FindPublish(child);
				if (found != null)
					return found;
			}
			return null;
		}

		[Fact]
		public void AnApprovalWorkflowWaitsForItsEventsAcrossRuntimesUntilPublished()
		{
			Guid id = Guid.NewGuid();
			TestApprovalService service;
			WorkflowInstance instance = Start(NewRuntime(out service), id);
			Assert.Equal(WorkflowStatus.Running, instance.Status);
			Assert.Equal(ApprovalStatus.Draft, ((ApprovalWorkflow)instance.Activity).ApprovalStatus);

			Assert.Equal(ApprovalStatus.WaitingForApproval, Raise(id, "SendForApproval", out service).ApprovalStatus);
			// the approval takes the IfElse into its true branch, which waits for Publish
			Assert.Equal(ApprovalStatus.Approved, Raise(id, "Approve", out service).ApprovalStatus);
			// Approval alone publishes nothing; the service is called only when Publish runs.
			Assert.Empty(service.Published);
			Assert.Equal(ApprovalStatus.Published, Raise(id, "Publish", out service).ApprovalStatus);
			Assert.Equal(new[] { id }, service.Published.ToArray());

			// Loaded once more in a new runtime, the finished workflow is stored as completed with
			// its root activity closed.
			WorkflowInstance done = NewRuntime(out service).GetWorkflow(id);
			Assert.Equal(WorkflowStatus.Completed, done.Status);
			Assert.Equal(ActivityExecutionStatus.Closed, done.Activity.Status);
		}

		[Fact]
		public void AWaitingEventOnlyRunsWhenItsTurnComes()
		{
			Guid id = Guid.NewGuid();
			TestApprovalService service;
			WorkflowRuntime runtime = NewRuntime(out service);
			Start(runtime, id);
			TestApprovalWorkflow workflow = (TestApprovalWorkflow)runtime.GetWorkflow(id).Activity;
			// An event in the second top-level activity, which the just-started workflow does not
			// wait for yet.
			EventActivity approve = (EventActivity)workflow.Activities[1].Activities[0];
			Assert.False(approve.IsWaiting);
			// Executing it anyway changes neither the workflow's status nor the activity's.
			approve.Execute(runtime);
			Assert.Equal(ApprovalStatus.Draft, workflow.ApprovalStatus);
			Assert.Equal(ActivityExecutionStatus.Initialized, approve.Status);
		}

		[Fact]
		public void TerminateWorkflowDeletesTheInstanceAndItsActivities()
		{
			Guid id = Guid.NewGuid();
			TestApprovalService service;
			Start(NewRuntime(out service), id);
			// Counted before terminating, so rows of other workflows in the shared table do not
			// matter; the check is on how many rows this instance's termination removes.
			long activities = Convert.ToInt64(PostgreSqlDatabase.Scalar("SELECT count(*) FROM sf_activity"));

			NewRuntime(out service).TerminateWorkflow(id);
			Assert.Null(NewRuntime(out service).GetWorkflow(id));
			Assert.Equal(activities - 16, Convert.ToInt64(PostgreSqlDatabase.Scalar("SELECT count(*) FROM sf_activity")));
		}

		[Fact]
		public void ACompletedWorkflowIsDeletedWhenTheConfigurationSaysSo()
		{
			HostedSite.Run(DeclineWithDeleteOnCompletion);
		}

		private static void DeclineWithDeleteOnCompletion()
		{
			// The hosted site's configuration must ask for completed workflows to be deleted.
			Assert.True(ConfigHelper.WorkflowHandler.DeleteOnCompletion);
			DataConnection.Initialize(false, typeof(WorkflowInstance).Assembly);
			// The site's own connection is upgraded, since this test runs inside the hosted
			// application.
			Telerik.DataAccess.NorrinexHelper.SetConnection("Sitefinity").Upgrade();
			Guid id = Guid.NewGuid();
			TestApprovalService service;
			Start(NewRuntime(out service), id);
			Raise(id, "SendForApproval", out service);
			// declined: the IfElse takes its empty false branch and the workflow completes
			Assert.Equal(ApprovalStatus.Declined, Raise(id, "Decline", out service).ApprovalStatus);
			Assert.Empty(service.Published);
			// With deletion on completion, no stored workflow is left to load.
			Assert.Null(NewRuntime(out service).GetWorkflow(id));
		}
	}
}
