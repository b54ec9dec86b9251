/*
 * Provides workflow callbacks for CMS pages: publishing a page's staged version, archiving a page
 * and reading a page workflow's approval status. One instance is built by a static field
 * initializer, and its constructor registers it with the shared workflow runtime's
 * ExternalDataExchangeService, adding that service to the runtime first if it is absent. Each call
 * locks the instance, so calls that share the one manager and its transaction run one at a time.
 */
using System;
using Telerik.Workflow;

namespace Telerik.Cms
{
	public class CmsWorkflowService
	{
		
		private CmsManager manager;
        private WorkflowRuntime runtime;
		private static CmsWorkflowService instance = new CmsWorkflowService();
		private CmsWorkflowService()
		{
			manager=new CmsManager();
            runtime = WorkflowRuntime.Instance;
            // The exchange service is reused if already registered, so the runtime holds only one.
            ExternalDataExchangeService workflowService = runtime.GetService<ExternalDataExchangeService>();
            if (workflowService == null)
            {
                workflowService = new ExternalDataExchangeService();
                runtime.AddService(workflowService);
            }
			workflowService.AddService(this);
		}
		public void PublishPage(Guid pageId)
		{
			lock(this)
			{
				CmsPage page=manager.GetPage(pageId);
				StagedPage staged=page.Staged;
				// If the staged page is already enlisted in some transaction, it leaves it before
				// joining the manager's, so the publish is committed by the manager's transaction.
				Norrinex.ORMapper.Base.Transaction tran=((Norrinex.ORMapper.Base.IOdbClass)staged).CurrentTransaction;
				if (tran!=null)
					tran.Leave(staged);
				manager.Transaction.Join((Norrinex.ORMapper.Base.IOdbClass)staged);
				staged.Publish();
				manager.Transaction.Commit();
			}
		}
		public void ArchivePage(Guid pageId)
		{
			lock(this)
			{
				CmsPage page=manager.GetPage(pageId);
				manager.Transaction.Join((Norrinex.ORMapper.Base.IOdbClass)page);
				page.Status=PageStatus.Archived;
				manager.Transaction.Commit();
			}
		}
		public bool IsApproved(Guid pageId)
		{
			lock(this)
			{
				// The workflow instance is looked up by the page id and its root activity is cast
				// to PageWorkflow.
				PageWorkflow workflow=(PageWorkflow)runtime.GetWorkflow(pageId).Activity;
				return workflow.ApprovalStatus==ApprovalStatus.Approved;
			}
		}
		/// <summary>
		/// Registers the service with the workflow runtime (the static instance does it once).
		/// </summary>
		public static void Initialize()
		{
			// Reading the static field makes the static initializer run, which constructs and
			// registers the singleton.
			GC.KeepAlive(instance);
		}
		public static CmsWorkflowService Instance
		{
			get { return instance; }
		}
	}
}
