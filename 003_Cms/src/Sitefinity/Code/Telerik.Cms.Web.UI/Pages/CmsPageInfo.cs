using System;
using Telerik.Workflow;

namespace Telerik.Cms.Web.UI
{
	/// <summary>
	/// A row of the pages grid (<see cref="ManagePagesGrid"/>): what the grid shows of a
	/// <see cref="CmsPage"/>, read once when <see cref="PagesDataSource"/> selects the pages.
	/// </summary>
	public class CmsPageInfo
	{
		private Guid id;
		private Guid parentId;
		private string name;
		private string menuName;
		private string title;
		private string url;
		private string template;
		private bool navigable;
		private PageStatus status;
		private ApprovalStatus workflowStatus;
		private bool locked;
		private string lockedBy;
		private DateTime dateCreated;
		private DateTime dateModified;

		/// <summary>
		/// Initializes a new instance of the <see cref="CmsPageInfo"/> class from a page.
		/// </summary>
		/// <param name="page">The page.</param>
		public CmsPageInfo(CmsPage page)
		{
			if (page == null)
				throw new ArgumentNullException("page");

			this.id = page.ID;
			this.parentId = page.ParentID;
			this.name = page.Name;
			this.menuName = page.MenuName;
			this.title = page.Title;
			this.navigable = page.Navigable;
			this.status = page.Status;
			this.dateCreated = page.DateCreated;
			this.dateModified = page.DateModified;
			this.url = page.Urls.Count > 0 ? page.DefaultUrl.Url : string.Empty;
			this.template = page.Template != null ? page.Template.Name : string.Empty;

			// the latest version is the staged page; a page never edited has none yet
			if (page.History.Count > 0)
			{
				StagedPage staged = page.GetVersion(page.History.Count);
				if (staged != null && staged.Locked)
				{
					this.locked = true;
					this.lockedBy = staged.Modifier;
				}
			}
			if (this.lockedBy == null)
				this.lockedBy = string.Empty;

			// a page that no workflow runs for has no approval status
			this.workflowStatus = ApprovalStatus.None;
			CmsSectionHandler settings = ConfigHelper.CmsHandler;
			if (settings != null && settings.AllowPageWorkflow)
			{
				WorkflowInstance instance = WorkflowRuntime.Instance.GetWorkflow(page.ID);
				if (instance != null)
				{
					ApprovalWorkflow workflow = instance.Activity as ApprovalWorkflow;
					if (workflow != null)
						this.workflowStatus = workflow.ApprovalStatus;
				}
			}
		}

		/// <summary>
		/// Gets the ID of the page.
		/// </summary>
		public Guid ID
		{
			get { return id; }
		}

		/// <summary>
		/// Gets the ID of the parent page; <see cref="Guid.Empty"/> for a page at the top of the site.
		/// </summary>
		public Guid ParentID
		{
			get { return parentId; }
		}

		/// <summary>
		/// Gets the name of the page (the last part of its URL).
		/// </summary>
		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Gets the name of the page in menus.
		/// </summary>
		public string MenuName
		{
			get { return menuName; }
		}

		/// <summary>
		/// Gets the title of the page.
		/// </summary>
		public string Title
		{
			get { return title; }
		}

		/// <summary>
		/// Gets the default URL of the page, relative to the site ("about/team.aspx").
		/// </summary>
		public string Url
		{
			get { return url; }
		}

		/// <summary>
		/// Gets the name of the template of the page; empty when it has none.
		/// </summary>
		public string Template
		{
			get { return template; }
		}

		/// <summary>
		/// Gets a value indicating whether the page shows in the site's navigation.
		/// </summary>
		public bool Navigable
		{
			get { return navigable; }
		}

		/// <summary>
		/// Gets the publishing status of the page.
		/// </summary>
		public PageStatus Status
		{
			get { return status; }
		}

		/// <summary>
		/// Gets the approval status of the page: the status of its page workflow when workflow is on and the
		/// page has one; otherwise None.
		/// </summary>
		public ApprovalStatus WorkflowStatus
		{
			get { return workflowStatus; }
		}

		/// <summary>
		/// Gets a value indicating whether the page is being edited (its staged version is checked out).
		/// </summary>
		public bool Locked
		{
			get { return locked; }
		}

		/// <summary>
		/// Gets the name of the user who is editing the page; empty when the page is not locked.
		/// </summary>
		public string LockedBy
		{
			get { return lockedBy; }
		}

		/// <summary>
		/// Gets the date the page was made.
		/// </summary>
		public DateTime DateCreated
		{
			get { return dateCreated; }
		}

		/// <summary>
		/// Gets the date the page was last changed.
		/// </summary>
		public DateTime DateModified
		{
			get { return dateModified; }
		}
	}
}
