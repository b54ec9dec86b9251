using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Web.UI;
using System.Web.Security;
using Telerik.Web;
using Norrinex.ORMapper.Base;

using Telerik.DataAccess.CustomTypes;
using Telerik.Cms.Resources;

namespace Telerik.Cms
{
	/// <summary>
	/// A staged page is a working copy of a PageBase, stored in sf_StagedPage and keyed by the
	/// parent's ID plus Version, so one page can hold several staged versions.
	/// </summary>
	[NObject(WebBinder = true, TableName="sf_StagedPage")]
	[DataSource()]
	/// <summary>
	/// Represents a Telerik CMS staged page
	/// </summary>
	public class StagedPage : IOdbView, IOdbClass, IOdbEventVerify, IOdbEventDelete, INotifyPropertyChanged
	{
		private static Object syncRoot = new Object();

		private OdbDataProvider nn_provider;
		private ObDataCache nn_cache;
		private Transaction nn_transaction;
		private OdbObjectStates nn_state;
		private Guid _fld__ID;
		private Guid _org__ID;
		private Int32 _fld__Version;
		private Int32 _org__Version;
		private String _fld__MasterPage;
		private String _org__MasterPage;
		private String _fld__Name;
		private String _org__Name;
		private String _fld__MenuName;
		private String _org__MenuName;
		private String _fld__Title;
		private String _org__Title;
		private String _fld__Description;
		private String _org__Description;
		private String _fld__Keywords;
		private String _org__Keywords;
		private String _fld__Theme;
		private String _org__Theme;
		private Boolean _fld__Navigable;
		private Boolean _org__Navigable;
		private Int32 _fld__Ordinal;
		private Int32 _org__Ordinal;
		private String _fld__Modifier;
		private String _org__Modifier;
		private DateTime _fld__Stamp;
		private DateTime _org__Stamp;
		private Boolean _fld__Locked;
		private Boolean _org__Locked;
		private Relation__CmsControls _fld__CmsControls;
		private String _fld__ParentApp;
		private String _org__ParentApp;
		private LinkToValue<PageBase> _fld__Parent;
		private Guid _fld__TemplateID;
		private Guid _org__TemplateID;
		private String _fld__TemplateApp;
		private String _org__TemplateApp;
		private LinkToValue<PageTemplate> _fld__Template;
		
		/// <summary>
		/// Creates a new staged version of a Telerik CMS page
		/// </summary>
		/// <param name="parent">the <see cref="T:Telerik.Cms.PageBase"/> instance for which the staged version will be created</param>
		/// <exception cref="T:System.InvalidOperationException">thrown if there is no current transaction</exception>
		public StagedPage(PageBase parent)
		{
			// The new page is created in the parent's transaction, so the parent must already be
			// in one.
			IOdbClass cmsClass = (IOdbClass)parent;
			if (cmsClass.CurrentTransaction == null)
				throw new InvalidOperationException(Messages.E0003);

            this.Parent = parent;
			// Numbering continues the parent's history, so a page with two stored versions gets
			// version 3. Parent is assigned first because it also sets ID, the first half of the
			// primary key.
			this.Version = parent.History.Count + 1;
			// Create must come before Copy, which reads the target's transaction to create the
			// control links.
			cmsClass.CurrentTransaction.Create(this);
			Copy(parent, this);
		}

		/// <summary>
		/// Creates a new, empty staged page
		/// </summary>
		public StagedPage()
		{
			// Used when the ORM materialises a stored row; no key or transaction is set here.
			OdbClassHelper.ContructClass((IOdbView)this);
		}
       
		/// <summary>
		/// Gets a value that indicates if the current staged page is checked out from the database
		/// </summary>
		public Boolean IsCheckedOut
		{
			get
			{
				// Checked-out state is nothing more than the Locked flag.
				return this.Locked;
			}
		}

		/// <summary>
		/// Marks the staged page as checked out
		/// </summary>
		/// <returns>thr staged page if the the staged page is not already checked out; otherwise returns the latest staged version</returns>
        public StagedPage CheckOut()
        {
			// The AllowPageHistory setting decides whether a checkout opens a new version.
			return CheckOut(ConfigHelper.CmsHandler.AllowPageHistory);
        }

        /// <summary>
        /// Marks the staged page as checked out
        /// </summary>
        /// <param name="increaseVersion">indicates if the version should be increased or not</param>
        /// <returns>the staged page if the the staged page is not already checked out; otherwise returns the latest staged version</returns>
        private StagedPage CheckOut(Boolean increaseVersion)
		{
            StagedPage stagedPage = this;
            // Nothing happens, and this instance is returned as it is, when the page is already
            // locked, has no parent or is not the newest version. Version must equal the parent's
            // history count, e.g. the third of three versions.
            if ((!this.Locked) && Parent != null && this.Parent.History.Count == this.Version )
            {
				IOdbClass cmsClass = (IOdbClass)this;
				if (cmsClass.CurrentTransaction == null)
					throw new InvalidOperationException(Messages.E0003);

				// With history on, a stored version is never edited in place. A new version Count
				// + 1 is created and filled from this one, so with three versions the checked-out
				// copy becomes version 4. A transient page has never been saved, so it is refilled
				// from the published parent instead. With history off and a stored page, the page
				// is only locked.
				if (increaseVersion && cmsClass.CurrentState != OdbObjectStates.TRANSIENT)
                {
                    stagedPage = new StagedPage();
                    // Parent and Version are set before Create, so the new object carries its
                    // two-part key (ID, Version) when it enters the transaction. Copy then needs
                    // that transaction to create the control links.
                    stagedPage.Parent = Parent;
                    stagedPage.Version = Parent.History.Count + 1;
					cmsClass.CurrentTransaction.Create(stagedPage);
                    StagedPage.Copy(this, stagedPage); 
                }
                else if (cmsClass.CurrentState == OdbObjectStates.TRANSIENT)
                {
                    StagedPage.Copy(Parent, stagedPage);
                }
                
                // Membership.GetUser returns null when no user is signed in, and the previous
                // Modifier is kept then.
                MembershipUser user = Membership.GetUser();
                if (user != null)
                    stagedPage.Modifier = user.UserName;

                // The lock goes on the returned page, which is the new version when one was
                // created, not necessarily this instance.
                stagedPage.Locked = true;
            }
            return stagedPage;
		}

        /// <summary>
        /// Marks the staged page as checked in
        /// </summary>
        public void CheckIn()
        {
            this.Locked = false;
        }

        /// <summary>
        /// Undoes the check out, resets the staged page to the published version or deletes it
        /// </summary>
        public void UndoCheckOut()
        {
            if (this.Locked && Parent != null)
            {
				IOdbClass cmsClass = (IOdbClass)this;
				if (cmsClass.CurrentTransaction == null)
					throw new InvalidOperationException(Messages.E0003);

				// With history on, the checked-out copy is a version of its own and is deleted
				// outright. With history off there is only one staged page, so its content is
				// reset from the published parent.
				if (ConfigHelper.CmsHandler.AllowPageHistory)
                    this.Delete();
                else
                    StagedPage.Copy(Parent, this);
                // Locked is cleared on the deleted instance too, so the object in memory reads as
                // checked in.
                this.Locked = false;
            }
        }

        /// <summary>
        /// Rollbacks the staged page to the current version deleting all greater versions
        /// </summary>
        public void Rollback()
        {
            IOdbClass cmsClass = (IOdbClass)this;
			if (cmsClass.CurrentTransaction == null)
				throw new InvalidOperationException(Messages.E0003);

			if (this.Parent.History.Count > 0)
            {
                // Sorting ascending by Version is what lets the loop below treat position i-1 as
                // version i.
                this.Parent.History_static.Sort("Version", ListSortDirection.Ascending);
                // Walks from the highest position down to the one just above this version and
                // deletes each entry. With five history entries and Version 3, i runs 5 then 4, so
                // positions 4 and 3 go and three entries remain. This maps position i-1 to version
                // i, which holds only while versions are numbered 1, 2, 3 without gaps.
                for (Int32 i = this.Parent.History_static.Count; i > this.Version; i--)
                {
                    StagedPage sp = this.Parent.History_static[i-1];
                    // Each removed version is joined to this page's transaction before it is
                    // deleted, so the deletions commit or roll back with the caller's work.
                    cmsClass.CurrentTransaction.Join(sp);
	                sp.Delete();
	            }
            }
        }

        /// <summary>
        /// Publishes the staged page
        /// </summary>
        public void Publish()
        {
            // A locked, checked-out page is not published, and the call then does nothing.
            if (!this.Locked)
            {
				IOdbClass thisClass = (IOdbClass)this;
				IOdbClass parentClass = (IOdbClass)Parent;
				// The parent has to end up in this page's transaction so its new content and links
				// commit together with the staged page. A parent held by another transaction is
				// released from it first.
				if (parentClass.CurrentTransaction != null && parentClass.CurrentTransaction != thisClass.CurrentTransaction)
					parentClass.CurrentTransaction.Leave(parentClass);
				// use same transaction
				if (parentClass.CurrentTransaction == null)
					thisClass.CurrentTransaction.Join(Parent);
				
				Copy(this, Parent);
				// Records which staged version is now live.
				Parent.Version = this.Version;
                // Archived pages keep their status and only receive the new content.
                if (Parent.Status != PageStatus.Archived)
                    Parent.Status = PageStatus.Published;
            }
        }

        

		/// <summary>
		/// Adds a control at the end of a specified container
		/// </summary>
		/// <param name="containerId">the id of the content container where the control will be added to</param>
		/// <param name="type">the type of the control to be added</param>
		public void AddControl(String containerId, Type type)
		{
			// The count covers every container, not just this one. It is clamped to the
			// container's size further on, so this still appends at the end.
			this.AddControl(containerId, type, this.CmsControls.Count);
		}

		/// <summary>
		/// Adds a control at a specified position in a container
		/// </summary>
		/// <param name="containerId">the id of the content container where the control will be added to</param>
		/// <param name="type">the type of the control to be added</param>
		/// <param name="ordinal">the zero based position where the new control should be added</param>
		public void AddControl(String containerId, Type type, Int32 ordinal)
		{
			// A null type is ignored without error, while the other overloads throw.
			if (type == null)
				return;

			Transaction tran = ((IOdbClass)this).CurrentTransaction;
			if (tran == null)
				throw new InvalidOperationException(Messages.E0003);

			CmsWebControl cmsControl = new CmsWebControl(type);
			// The control is created in the page's transaction before it is linked, so both commit
			// together.
			tran.Create(cmsControl);

			this.AddControl(containerId, cmsControl, ordinal);
		}

		/// <summary>
		/// Adds a control at the end of a specified container
		/// </summary>
		/// <param name="containerId">the id of the content container where the control will be added to</param>
		/// <param name="control">the instance of the CMS web control to be added</param>
		public void AddControl(String containerId, System.Web.UI.Control control)
		{
			// No name is given, and the control goes to the end of the container.
			this.AddControl(containerId, null, control);
		}

		/// <summary>
		/// Adds a control at the end of a specified container
		/// </summary>
		/// <param name="containerId">the id of the content container where the control will be added to</param>
		/// <param name="url">the URL of the control to be added</param>
		public void AddControl(String containerId, String url)
		{
			AddControl(containerId, url, this.CmsControls.Count);
		}

		/// <summary>
		/// Adds a control at a specified position in a container
		/// </summary>
		/// <param name="containerId">the id of the content container where the control will be added to</param>
		/// <param name="url">the URL of the control to be added</param>
		/// <param name="ordinal">the zero based position where the new control should be added</param>
		public void AddControl(String containerId, String url, Int32 ordinal)
		{
			Transaction tran = ((IOdbClass)this).CurrentTransaction;
			if (tran == null)
				throw new InvalidOperationException(Messages.E0003);

			CmsWebControl cmsControl = new CmsWebControl(url);
			tran.Create(cmsControl);

			this.AddControl(containerId, cmsControl, ordinal);
		}

		/// <summary>
		/// Adds a control at a specified position in a container
		/// </summary>
		/// <param name="containerId">the id of the content container where the control will be added to</param>
		/// <param name="name">the name of the control to be added</param>
		/// <param name="control">the instance of the <see cref="T:System.Web.UI.Control"/> to be added</param>
		public void AddControl(String containerId, String name, System.Web.UI.Control control)
		{
			if (control == null)
				throw new ArgumentNullException("control");

			Transaction tran = ((IOdbClass)this).CurrentTransaction;
			if (tran == null)
				throw new InvalidOperationException(Messages.E0003);

			CmsWebControl cmsControl = new CmsWebControl(control);
			tran.Create(cmsControl);
			cmsControl.Name = name;

			this.AddControl(containerId, cmsControl);
		}

		/// <summary>
		/// Adds a control at the end of a specified container
		/// </summary>
		/// <param name="containerId">the id of the content container where the control will be added to</param>
		/// <param name="cmsControl">the <see cref="T:Telerik.Cms.CmsWebControl"/> representing the control that will be added</param>
		public void AddControl(String containerId, CmsWebControl cmsControl)
		{
			this.AddControl(containerId, cmsControl, this.CmsControls.Count);
		}

		/// <summary>
		/// Adds a control at a specified position in a container
		/// </summary>
		/// <param name="containerId">the id of the content container where the control will be added to</param>
		/// <param name="cmsControl">the <see cref="T:Telerik.Cms.CmsWebControl"/> representing the control that will be added</param>
		/// <param name="ordinal">the zero based position where the new control should be added</param>
		public void AddControl(String containerId, CmsWebControl cmsControl, Int32 ordinal)
		{
			// An empty id is refused the same as null.
			if (String.IsNullOrEmpty(containerId))
				throw new ArgumentNullException("containerId");
			if (cmsControl == null)
				throw new ArgumentNullException("cmsControl");

			Transaction tran = ((IOdbClass)this).CurrentTransaction;
			if (tran == null)
				throw new InvalidOperationException(Messages.E0003);

			List<StagedControlLink> controlsForContainer = this.GetControlsForContainer(containerId);

			// Ordinals outside 0..count are clamped. Asking for 9 in a container of 3 appends at
			// position 3, and -1 inserts at 0.
			if (ordinal > controlsForContainer.Count)
				ordinal = controlsForContainer.Count;
			if (ordinal < 0)
				ordinal = 0;

			// Existing links are renumbered by sorted position, not by stored ordinal, so gaps
			// close and a slot stays free at the insert point. For example, ordinals 0, 1, 2 with
			// an insert at 1 become 0, 2, 3, and the new link takes 1. Each link is joined before
			// its ordinal changes so the change is saved.
			for (Int32 i = 0; i < controlsForContainer.Count; i++)
			{
				// join transaction
				StagedControlLink stagedControlLink = controlsForContainer[i];
				tran.Join(stagedControlLink);
				// modify the ordinal
				if (i < ordinal)
					stagedControlLink.Ordinal = i;
				else
					stagedControlLink.Ordinal = i + 1;
			}

			StagedControlLink link = new StagedControlLink();
			link.Page = this;
			link.Control = cmsControl;
			link.ContainerID = containerId;
			link.Ordinal = ordinal;
			tran.Create(link);
		}

		/// <summary>
		/// Moves a control to a new position
		/// </summary>
		/// <param name="containerId">the id of the content container where the control will be added to</param>
		/// <param name="ordinal">the zero based position where the new control should be added</param>
		/// <param name="control">the <see cref="T:Telerik.Cms.CmsWebControl"/> to be moved</param>
		public void MoveControl(CmsWebControl control, String containerId, Int32 ordinal)
		{
			if (control == null)
				throw new ArgumentNullException("control");

			this.MoveControl(control.ID, containerId, ordinal);
		}

		/// <summary>
		/// Moves a control to a new position
		/// </summary>
		/// <param name="containerId">the id of the content container where the control will be added to</param>
		/// <param name="ordinal">the zero based position where the new control should be added</param>
		/// <param name="id">the id of control to be moved</param>
		public void MoveControl(Guid id, String containerId, Int32 ordinal)
		{
			Transaction tran = ((IOdbClass)this).CurrentTransaction;
			if (tran == null)
				throw new InvalidOperationException(Messages.E0003);

			// Throws ArgumentException when no link on this page refers to the control.
			StagedControlLink link = GetLinkForControl(id);

			// The list is taken before ContainerID changes. For a move to another container the
			// moved link is not in it. For a move within the same container it is, and the clamp
			// below counts it.
			List<StagedControlLink> controlsForContainer = this.GetControlsForContainer(containerId);

			if (ordinal > controlsForContainer.Count)
				ordinal = controlsForContainer.Count;
			if (ordinal < 0)
				ordinal = 0;

			tran.Join(link);
			link.Ordinal = ordinal;
			String oldContainerId = link.ContainerID;
			
			if (oldContainerId.Equals(containerId))
			{
				// Taken out so the renumbering below leaves the new ordinal free for the moved
				// link.
				controlsForContainer.Remove(link);
			}
			else
			{
				link.ContainerID = containerId;
			}
			
			// Same scheme as AddControl: positions before the target keep their index and the rest
			// shift up by one.
			for (Int32 i = 0; i < controlsForContainer.Count; i++)
			{
				StagedControlLink ctrl = controlsForContainer[i];
				tran.Join(ctrl);

				if (i < ordinal)
					ctrl.Ordinal = i;
				else
					ctrl.Ordinal = i + 1;
			}

			// The old container is renumbered 0..n-1 to close the hole left behind. The link
			// already carries the new container id, so it is not picked up here.
			if (!oldContainerId.Equals(containerId))
			{
				controlsForContainer = this.GetControlsForContainer(oldContainerId);
				for (Int32 i = 0; i < controlsForContainer.Count; i++)
				{
					StagedControlLink ctrl = controlsForContainer[i];
					tran.Join(ctrl);
					ctrl.Ordinal = i;
				}
			}
		}

		/// <summary>
		/// Removes a control from a staged page
		/// </summary>
		/// <param name="control">the CMS control to be removed</param>
		public void RemoveControl(CmsWebControl control)
		{
			if (control == null)
				throw new ArgumentNullException("control");

			this.RemoveControl(control.ID);
		}

		/// <summary>
		/// Removes a control from a staged page
		/// </summary>
		/// <param name="id">the id of CMS control to be removed</param>
		public void RemoveControl(Guid id)
		{
			Transaction tran = ((IOdbClass)this).CurrentTransaction;
			if (tran == null)
				throw new InvalidOperationException(Messages.E0003);

			StagedControlLink link = GetLinkForControl(id);

			// A control still used by a published page or by another staged version is kept, and
			// only this link goes. Otherwise the control itself is deleted.
			if (link.Control.PageLinks.Count > 0 || link.Control.StagedLinks.Count > 1)
			{
				tran.Join(link);
				link.Delete();
			}
			else
			{
				tran.Join(link.Control);
				link.Control.Delete();
			}

			// The link is still read after deletion to know which container to renumber.
			List<StagedControlLink> controlsForContainer = this.GetControlsForContainer(link.ContainerID);
			controlsForContainer.Remove(link);

			// Remaining links get 0..n-1, so ordinals 0, 1, 2 with 1 removed become 0, 1.
			for (Int32 i = 0; i < controlsForContainer.Count; i++)
			{
				StagedControlLink ctrl = controlsForContainer[i];
				tran.Join(ctrl);
				ctrl.Ordinal = i;
			}
		}

		/// <summary>
		/// Returns one container's links ordered by Ordinal, or an empty list when the page has
		/// none. The sort is done in place on the cached relation, so it reorders
		/// CmsControls_static for every caller.
		/// </summary>
		private List<StagedControlLink> GetControlsForContainer(String containerId)
		{
			List<StagedControlLink> res = new List<StagedControlLink>();

			// Reading CmsControls refreshes the relation from the store, and the loop then uses
			// the cached CmsControls_static so it works on one set.
			if (this.CmsControls.Count > 0)
			{
				this.CmsControls_static.Sort("Ordinal", ListSortDirection.Ascending);
				
				for (Int32 i = 0; i < this.CmsControls_static.Count; i++)
				{
					if (this.CmsControls_static[i].ContainerID.Equals(containerId))
						res.Add(this.CmsControls_static[i]);
				}
			}

			return res;
		}

		/// <summary>
		/// Matches on the control's id, not the link's. Throws ArgumentException naming "id" when
		/// nothing matches.
		/// </summary>
		private StagedControlLink GetLinkForControl(Guid id)
		{
			for (Int32 i = 0; i < this.CmsControls.Count; i++)
				if (CmsControls_static[i].ControlID == id)
					return CmsControls_static[i];

			throw new ArgumentException(Messages.InvalidControlId, "id");
		}

		/// <summary>
		/// Called by the Telerik Data Access ORM framework before an object is deleted
		/// </summary>
		public void DeleteObject()
		{
			Transaction tran = ((IOdbClass)this).CurrentTransaction;

			if (this.CmsControls.Count > 0)
			{
				// we don't modify the database - we manualu delete envery element in the collection
				List<StagedControlLink> list = new List<StagedControlLink>(this.CmsControls_static);
				// Enumerates a copy, because deleting links or controls changes the relation while
				// it is being walked.
				foreach (StagedControlLink link in list)
				{
					// A control that no published page uses and no other staged version links to
					// belongs only to this page and is deleted with it. A shared control loses
					// only this page's link.
					if (link.Control.PageLinks.Count == 0 && link.Control.StagedLinks.Count < 2)
					{
						tran.Join(link.Control);
						link.Control.Delete();
					}
					else
					{
						tran.Join(link);
						link.Delete();
					}
				}
			}

		}

		/// <summary>
		/// Called by the Telerik Data Access ORM framework before an object is varified for insert and update
		/// </summary>
		public void VerifyObject()
		{
			UrlRewriterServiceAttribute attr = null;
			// check if the page contains UrlReverServices
			foreach (StagedControlLink link in this.CmsControls_static)
			{
				attr = this.GetRewriterService(link.Control.ControlType);
				if (attr != null)
				{
					break;
				}
			}

			// True when any control on the page has a type carrying UrlRewriterServiceAttribute.
			// The scan stops at the first match.
			Boolean contUrlService = (attr != null);
			
            // update the page if the property is outdated
			if (this.Parent.ContainesUrlSrvc != contUrlService)
			{
				Transaction transaction = ((IOdbClass)this).CurrentTransaction;
				// Joined so the parent's flag is saved with this page.
				transaction.Join(this.Parent);
				this.Parent.ContainesUrlSrvc = contUrlService;
			}
		}

		private UrlRewriterServiceAttribute GetRewriterService(Type type)
		{
			// TypeDescriptor.GetAttributes also returns attributes inherited from base types.
			System.ComponentModel.AttributeCollection attributes = TypeDescriptor.GetAttributes(type);

			foreach (Attribute attr in attributes)
				if (attr is UrlRewriterServiceAttribute)
					return (UrlRewriterServiceAttribute)attr;

			return null;
		}

        /// <summary>
        /// Copies a staged page to a simple(published) page
        /// </summary>
        /// <param name="source">the source staged page</param>
        /// <param name="target">the target page</param>
        internal static void Copy(StagedPage source, PageBase target)
		{
			// One lock shared by all three Copy overloads, so within the process only one copy
			// runs at a time, whatever pages are involved.
			lock (syncRoot)
			{
				// The target's transaction creates and deletes the links, so the target must
				// already be in one. Publish joins the parent for this reason.
				Transaction tran = ((IOdbClass)target).CurrentTransaction;

				// Only template, master page, theme and controls are carried over, and the
				// published page's name, title, description and keywords stay as they are.
				// Template exists only on CmsPage targets.
				if (target is CmsPage)
					((CmsPage)target).Template= source.Template;
				target.MasterPage = source.MasterPage;
				target.Theme = source.Theme;

				// delete old links
				if (target.CmsControls.Count > 0)
				{
					// we don't modify the database - we manualu delete envery element in the collection
					List<CmsWebControlLink> list = new List<CmsWebControlLink>(target.CmsControls_static);
					foreach (CmsWebControlLink link in list)
					{
						// For a published target, a control is deleted only when this page's link
						// is its sole use: at most one page link and no staged links.
						if (link.Control.PageLinks.Count < 2 && link.Control.StagedLinks.Count == 0)
						{
							tran.Join(link.Control);
							link.Control.Delete();
						}
						else
						{
							tran.Join(link);
							link.Delete();
						}
					}
				}

				// add new links
				for (Int32 i = 0; i < source.CmsControls.Count; i++)
				{
					StagedControlLink stagedLink = source.CmsControls_static[i];

					CmsWebControlLink link = new CmsWebControlLink();
					link.Page = target;
					// Each new link points at the control returned by Copy under the target's
					// transaction and keeps the source's container and ordinal. The layout is
					// reproduced without reusing the source's links.
					CmsWebControl control = stagedLink.Control.Copy(tran);
					link.Control = control;
					link.ContainerID = stagedLink.ContainerID;
					link.Ordinal = stagedLink.Ordinal;
					tran.Create(link);
				}
			}
        }

		/// <summary>
		/// Copies a staged page to another staged page
		/// </summary>
		/// <param name="source">the source staged page</param>
		/// <param name="target">the target staged page</param>
		internal static void Copy(StagedPage source, StagedPage target)
        {
			lock (syncRoot)
			{
				Transaction tran = ((IOdbClass)target).CurrentTransaction;

				target.Name = source.Name;
				target.MenuName = source.MenuName;
				target.Template = source.Template;
				target.MasterPage = source.MasterPage;
				target.Theme = source.Theme;
				target.Title = source.Title;
				target.Description = source.Description;
				target.Keywords = source.Keywords;
			
				// delete old links
				if (target.CmsControls.Count > 0)
				{
					// we don't modify the database - we manualu delete envery element in the collection
					List<StagedControlLink> list = new List<StagedControlLink>(target.CmsControls_static);
					foreach (StagedControlLink link in list)
					{
						if (link.Control.PageLinks.Count < 2 && link.Control.StagedLinks.Count == 0)
						{
							tran.Join(link.Control);
							link.Control.Delete();
						}
						else
						{
							tran.Join(link);
							link.Delete();
						}
					}
				}

				// add new links
				for (Int32 i = 0; i < source.CmsControls.Count; i++)
				{
					StagedControlLink stagedLink = source.CmsControls_static[i];

					StagedControlLink link = new StagedControlLink();
					link.Page = target;
					CmsWebControl control = stagedLink.Control.Copy(tran);
					link.Control = control;
					link.ContainerID = stagedLink.ContainerID;
					link.Ordinal = stagedLink.Ordinal;
					tran.Create(link);
				}
			}
        }

        /// <summary>
        /// Copies a simple(published) page to a staged page
        /// </summary>
        /// <param name="source">the source page</param>
        /// <param name="target">the target staged page</param>
        internal static void Copy(PageBase source, StagedPage target)
        {
			lock (syncRoot)
			{
				Transaction tran = ((IOdbClass)target).CurrentTransaction;

				target.Name = source.Name;
				target.MenuName = source.MenuName;
				// Template is taken only from CmsPage sources, and other page types leave the
				// target's template unchanged.
				if (source is CmsPage)
					target.Template = ((CmsPage)source).Template;
				target.MasterPage = source.MasterPage;
				target.Theme = source.Theme;
				target.Title = source.Title;
				target.Description = source.Description;
				target.Keywords = source.Keywords;

				// delete old links
				if (target.CmsControls.Count > 0)
				{
					// we don't modify the database - we manualu delete envery element in the collection
					List<StagedControlLink> list = new List<StagedControlLink>(target.CmsControls_static);
					foreach (StagedControlLink link in list)
					{
						// Same rule as DeleteObject: the control is deleted only when no published
						// page and no other staged version use it.
						if (link.Control.PageLinks.Count == 0 && link.Control.StagedLinks.Count < 2)
						{
							tran.Join(link.Control);
							link.Control.Delete();
						}
						else
						{
							tran.Join(link);
							link.Delete();
						}
					}
				}

				// add new links
				for (Int32 i = 0; i < source.CmsControls.Count; i++)
				{
					CmsWebControlLink pageLink = source.CmsControls_static[i];

					StagedControlLink link = new StagedControlLink();
					link.Page = target;
					CmsWebControl control = pageLink.Control.Copy(tran);
					link.Control = control;
					link.ContainerID = pageLink.ContainerID;
					link.Ordinal = pageLink.Ordinal;
					tran.Create(link);
				}
			}
		}

		OdbDataProvider IOdbView.Provider
		{
			get
			{
				return nn_provider;
			}
		}

		ObDataCache IOdbView.Cache
		{
			get
			{
				return nn_cache;
			}
		}

		OdbObjectStates IOdbClass.CurrentState
		{
			get
			{
				return nn_state;
			}
		}

		Transaction IOdbClass.CurrentTransaction
		{
			get
			{
				return nn_transaction;
			}
		}

		[NControlProperty(NControlPropertyTypes.PrimaryKey)]
		[GuidValue]
		public virtual Guid ID
		{
			get
			{
				return _fld__ID;
			}
			set
			{
				OdbClassHelper.CheckCPAssign(this, "ID", _fld__ID, value);
				_fld__ID = value;
				FirePropertyChanged("ID");
				// ID is both half of the primary key and half of the Parent link, so changing it
				// drops the resolved parent and rewrites that foreign key.
				_fld__Parent.Unresolve();
				OdbClassHelper.UpdateFK(this, typeof(FK__Parent));
			}
		}

		[IntegerValue]
		[NControlProperty(NControlPropertyTypes.PrimaryKey, Ordinal = 1)]
		public virtual Int32 Version
		{
			get
			{
				return _fld__Version;
			}
			set
			{
				OdbClassHelper.CheckCPAssign(this, "Version", _fld__Version, value);
				_fld__Version = value;
				FirePropertyChanged("Version");
			}
		}

		[StringValue(Length = 256)]
		public virtual String MasterPage
		{
			get
			{
				return _fld__MasterPage;
			}
			set
			{
				OdbClassHelper.CheckAssign(this, "MasterPage", _fld__MasterPage, value);
				_fld__MasterPage = value;
				FirePropertyChanged("MasterPage");
			}
		}

		[StringValue(Length = 50)]
		public virtual String Name
		{
			get
			{
				return _fld__Name;
			}
			set
			{
				OdbClassHelper.CheckAssign(this, "Name", _fld__Name, value);
				_fld__Name = value;
				FirePropertyChanged("Name");
			}
		}

		[StringValue(Length = 50)]
		public virtual String MenuName
		{
			get
			{
				return _fld__MenuName;
			}
			set
			{
				OdbClassHelper.CheckAssign(this, "MenuName", _fld__MenuName, value);
				_fld__MenuName = value;
				FirePropertyChanged("MenuName");
			}
		}

		[StringValue(Length = 125)]
		public virtual String Title
		{
			get
			{
				return _fld__Title;
			}
			set
			{
				OdbClassHelper.CheckAssign(this, "Title", _fld__Title, value);
				_fld__Title = value;
				FirePropertyChanged("Title");
			}
		}

		[StringValue(Length = 500)]
		public virtual String Description
		{
			get
			{
				return _fld__Description;
			}
			set
			{
				OdbClassHelper.CheckAssign(this, "Description", _fld__Description, value);
				_fld__Description = value;
				FirePropertyChanged("Description");
			}
		}

		[StringValue(Length = 500)]
		public virtual String Keywords
		{
			get
			{
				return _fld__Keywords;
			}
			set
			{
				OdbClassHelper.CheckAssign(this, "Keywords", _fld__Keywords, value);
				_fld__Keywords = value;
				FirePropertyChanged("Keywords");
			}
		}

		[StringValue(Length = 50)]
		public virtual String Theme
		{
			get
			{
				return _fld__Theme;
			}
			set
			{
				OdbClassHelper.CheckAssign(this, "Theme", _fld__Theme, value);
				_fld__Theme = value;
				FirePropertyChanged("Theme");
			}
		}

		[BooleanValue(AsInteger = true)]
		public virtual Boolean Navigable
		{
			get
			{
				return _fld__Navigable;
			}
			set
			{
				OdbClassHelper.CheckAssign(this, "Navigable", _fld__Navigable, value);
				_fld__Navigable = value;
				FirePropertyChanged("Navigable");
			}
		}

		[IntegerValue]
		public virtual Int32 Ordinal
		{
			get
			{
				return _fld__Ordinal;
			}
			set
			{
				OdbClassHelper.CheckAssign(this, "Ordinal", _fld__Ordinal, value);
				_fld__Ordinal = value;
				FirePropertyChanged("Ordinal");
			}
		}

		[StringValue(Length = 50)]
		public virtual String Modifier
		{
			get
			{
				return _fld__Modifier;
			}
			set
			{
				OdbClassHelper.CheckAssign(this, "Modifier", _fld__Modifier, value);
				_fld__Modifier = value;
				FirePropertyChanged("Modifier");
			}
		}

		[UtcModifiedValue]
		public virtual DateTime Stamp
		{
			get
			{
				return _fld__Stamp;
			}
			set
			{
				OdbClassHelper.CheckAssign(this, "Stamp", _fld__Stamp, value);
				_fld__Stamp = value;
				FirePropertyChanged("Stamp");
			}
		}

		[BooleanValue]
		public virtual Boolean Locked
		{
			get
			{
				return _fld__Locked;
			}
			set
			{
				OdbClassHelper.CheckAssign(this, "Locked", _fld__Locked, value);
				_fld__Locked = value;
				FirePropertyChanged("Locked");
			}
		}

		[RelationTo(Transient = true, ChildLinkProperty = "Page")]
		public virtual Relation__CmsControls CmsControls
		{
			get
			{
				if (_fld__CmsControls == null)
				{
					_fld__CmsControls = new Relation__CmsControls(this, "Page", false);
				}
				// Every read refreshes the relation for this page's key. CmsControls_static
				// returns the same instance without refreshing.
				_fld__CmsControls.DoAutoRefresh(new StagedControlLink.FK__Page(((IOdbClass)this).GetPrimaryKey()));
				return _fld__CmsControls;
			}
		}

		/// <summary>
		/// Call CmsControls first when the stored links may have changed.
		/// </summary>
		public virtual Relation__CmsControls CmsControls_static
		{
			get
			{
				if (_fld__CmsControls == null)
				{
					_fld__CmsControls = new Relation__CmsControls(this, "Page", false);
				}
				return _fld__CmsControls;
			}
		}

		[StringValue(Length = 50)]
		public virtual String ParentApp
		{
			get
			{
				return _fld__ParentApp;
			}
			set
			{
				OdbClassHelper.CheckAssign(this, "ParentApp", _fld__ParentApp, value);
				_fld__ParentApp = value;
				FirePropertyChanged("ParentApp");
				_fld__Parent.Unresolve();
				OdbClassHelper.UpdateFK(this, typeof(FK__Parent));
			}
		}

		[LinkTo(LinkFields = "ID,ParentApp", Indexed = true, Constraint = ConstraintModes.None)]
		public virtual PageBase Parent
		{
			get
			{
				// A page with an empty ID or no ParentApp has no parent, and Parent then returns
				// null.
				if (_fld__ID == Guid.Empty || _fld__ParentApp == null)
					_fld__Parent.ResolveNull();
				else
					_fld__Parent.Resolve(new PageBase.PrimaryKey(((IOdbView)this).Provider, _fld__ID, _fld__ParentApp), this);
				return _fld__Parent.Value;
			}
			set
			{
				OdbClassHelper.CheckLinkAssign(this, "Parent", _fld__Parent, value);
				if (value == null)
				{
					ID = Guid.Empty;
					ParentApp = null;
				}
				else
				{
					// The parent's key parts are taken in order (ID, application), matching
					// LinkFields "ID,ParentApp". Assigning null clears both.
					Object[] keys = ((IOdbClass)value).GetPrimaryKey().Keys();
					ID = (Guid)keys[0];
					ParentApp = (String)keys[1];
				}
			}
		}

		[GuidValue]
		public virtual Guid TemplateID
		{
			get
			{
				return _fld__TemplateID;
			}
			set
			{
				OdbClassHelper.CheckAssign(this, "TemplateID", _fld__TemplateID, value);
				_fld__TemplateID = value;
				FirePropertyChanged("TemplateID");
				_fld__Template.Unresolve();
				OdbClassHelper.UpdateFK(this, typeof(FK__Template));
			}
		}

		[StringValue(Length = 50)]
		public virtual String TemplateApp
		{
			get
			{
				return _fld__TemplateApp;
			}
			set
			{
				OdbClassHelper.CheckAssign(this, "TemplateApp", _fld__TemplateApp, value);
				_fld__TemplateApp = value;
				FirePropertyChanged("TemplateApp");
				_fld__Template.Unresolve();
				OdbClassHelper.UpdateFK(this, typeof(FK__Template));
			}
		}

		[LinkTo(LinkFields = "TemplateID,TemplateApp", Indexed = true, Constraint = ConstraintModes.None)]
		public virtual PageTemplate Template
		{
			get
			{
				// A page with an empty TemplateID or no TemplateApp has no template.
				if (_fld__TemplateID == Guid.Empty || _fld__TemplateApp == null)
					_fld__Template.ResolveNull();
				else
					_fld__Template.Resolve(new PageBase.PrimaryKey(((IOdbView)this).Provider, _fld__TemplateID, _fld__TemplateApp), this);
				return _fld__Template.Value;
			}
			set
			{
				OdbClassHelper.CheckLinkAssign(this, "Template", _fld__Template, value);
				if (value == null)
				{
					TemplateID = Guid.Empty;
					TemplateApp = null;
				}
				else
				{
					Object[] keys = ((IOdbClass)value).GetPrimaryKey().Keys();
					TemplateID = (Guid)keys[0];
					TemplateApp = (String)keys[1];
				}
			}
		}

		/// <summary>
		/// Occurs when a property value changes
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises the <see cref="E:PropertyChanged"/> event for the specified property
		/// </summary>
		/// <param name="propertyName">the name of the changed property</param>
		public virtual void FirePropertyChanged(String propertyName)
		{
			OdbClassHelper.PropertyChanged(PropertyChanged, this, propertyName);
		}

		ObKey IOdbClass.GetPrimaryKey()
		{
			// Without an ID, or with Version 0, the page has a null key. The constructor that
			// takes a parent always sets Version to at least 1.
			if (_fld__ID == Guid.Empty || _fld__Version == 0)
				return new PrimaryKey(nn_provider, DBNull.Value);
			else
				return new PrimaryKey(nn_provider, _fld__ID, _fld__Version);
		}

		IOdbView IOdbView.LoadDSData(OdbSerializationLoad serInfo)
		{
			OdbClassHelper.BeginLoadClass(this, serInfo);
			nn_LoadDSData(serInfo);
			return OdbClassHelper.EndLoadClass(this, serInfo, ref nn_state, ref nn_transaction, ref nn_provider, ref nn_cache);
		}

		protected virtual void nn_LoadDSData(OdbSerializationLoad serInfo)
		{
			// Each field is read twice, as current value and as original value, so an undo can
			// return to what was loaded.
			_fld__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", false));
			_org__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", true));
			_fld__Version = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("Version", false));
			_org__Version = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("Version", true));
			_fld__MasterPage = (String)serInfo.GetValue("MasterPage", false);
			_org__MasterPage = (String)serInfo.GetValue("MasterPage", true);
			_fld__Name = (String)serInfo.GetValue("Name", false);
			_org__Name = (String)serInfo.GetValue("Name", true);
			_fld__MenuName = (String)serInfo.GetValue("MenuName", false);
			_org__MenuName = (String)serInfo.GetValue("MenuName", true);
			_fld__Title = (String)serInfo.GetValue("Title", false);
			_org__Title = (String)serInfo.GetValue("Title", true);
			_fld__Description = (String)serInfo.GetValue("Description", false);
			_org__Description = (String)serInfo.GetValue("Description", true);
			_fld__Keywords = (String)serInfo.GetValue("Keywords", false);
			_org__Keywords = (String)serInfo.GetValue("Keywords", true);
			_fld__Theme = (String)serInfo.GetValue("Theme", false);
			_org__Theme = (String)serInfo.GetValue("Theme", true);
			_fld__Navigable = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("Navigable", false));
			_org__Navigable = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("Navigable", true));
			_fld__Ordinal = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("Ordinal", false));
			_org__Ordinal = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("Ordinal", true));
			_fld__Modifier = (String)serInfo.GetValue("Modifier", false);
			_org__Modifier = (String)serInfo.GetValue("Modifier", true);
			_fld__Stamp = UtcModifiedValueAttribute.ValueFromDS(serInfo.GetValue("Stamp", false));
			_org__Stamp = UtcModifiedValueAttribute.ValueFromDS(serInfo.GetValue("Stamp", true));
			_fld__Locked = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("Locked", false));
			_org__Locked = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("Locked", true));
			// The control relation is replaced by an unloaded one and both links are unresolved,
			// so nothing from the earlier state survives a reload.
			_fld__CmsControls = new Relation__CmsControls(this, "Page", false);
			_fld__ParentApp = (String)serInfo.GetValue("ParentApp", false);
			_org__ParentApp = (String)serInfo.GetValue("ParentApp", true);
			_fld__Parent.Unresolve();
			_fld__TemplateID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("TemplateID", false));
			_org__TemplateID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("TemplateID", true));
			_fld__TemplateApp = (String)serInfo.GetValue("TemplateApp", false);
			_org__TemplateApp = (String)serInfo.GetValue("TemplateApp", true);
			_fld__Template.Unresolve();
		}

		void IOdbView.LoadedDSData(GroupLoader loader)
		{
			nn_LoadedDSData(loader);
		}

		protected virtual void nn_LoadedDSData(GroupLoader loader)
		{
			// Fills the control relation from the group load using this page's key. Parent and
			// Template are preloaded only when the group load asks for them.
			CmsControls_static.LoadRelation2(loader, new StagedControlLink.FK__Page(((IOdbClass)this).GetPrimaryKey()), null);
			if (LinkToAttribute.LoadedInGroup(loader, null))
				LinkToAttribute.PreloadLink(Parent);
			if (LinkToAttribute.LoadedInGroup(loader, null))
				LinkToAttribute.PreloadLink(Template);
		}

		void IOdbView.SaveDSData(OdbSerializationSave serInfo)
		{
			OdbClassHelper.SaveClass(this, serInfo);
			nn_SaveDSData(serInfo);
		}

		protected virtual void nn_SaveDSData(OdbSerializationSave serInfo)
		{
			serInfo.SetValue("ID", this, GuidValueAttribute.ValueToDS(_fld__ID), GuidValueAttribute.ValueToDS(_org__ID), typeof(Guid));
			serInfo.SetValue("Version", this, IntegerValueAttribute.ValueToDS(_fld__Version), IntegerValueAttribute.ValueToDS(_org__Version), typeof(Int32));
			serInfo.SetValue("MasterPage", this, _fld__MasterPage, _org__MasterPage, typeof(String));
			serInfo.SetValue("Name", this, _fld__Name, _org__Name, typeof(String));
			serInfo.SetValue("MenuName", this, _fld__MenuName, _org__MenuName, typeof(String));
			serInfo.SetValue("Title", this, _fld__Title, _org__Title, typeof(String));
			serInfo.SetValue("Description", this, _fld__Description, _org__Description, typeof(String));
			serInfo.SetValue("Keywords", this, _fld__Keywords, _org__Keywords, typeof(String));
			serInfo.SetValue("Theme", this, _fld__Theme, _org__Theme, typeof(String));
			// Navigable is stored as Int32 and Locked as Boolean, matching their BooleanValue
			// attributes.
			serInfo.SetValue("Navigable", this, BooleanValueAttribute.SaveAsInt32(_fld__Navigable), BooleanValueAttribute.SaveAsInt32(_org__Navigable), typeof(Int32));
			serInfo.SetValue("Ordinal", this, IntegerValueAttribute.ValueToDS(_fld__Ordinal), IntegerValueAttribute.ValueToDS(_org__Ordinal), typeof(Int32));
			serInfo.SetValue("Modifier", this, _fld__Modifier, _org__Modifier, typeof(String));
			serInfo.SetValue("Stamp", this, UtcModifiedValueAttribute.ValueToDS(_fld__Stamp), UtcModifiedValueAttribute.ValueToDS(_org__Stamp), typeof(DateTime));
			serInfo.SetValue("Locked", this, BooleanValueAttribute.SaveAsBool(_fld__Locked), BooleanValueAttribute.SaveAsBool(_org__Locked), typeof(Boolean));
			serInfo.SetValue("ParentApp", this, _fld__ParentApp, _org__ParentApp, typeof(String));
			serInfo.SetValue("TemplateID", this, GuidValueAttribute.ValueToDS(_fld__TemplateID), GuidValueAttribute.ValueToDS(_org__TemplateID), typeof(Guid));
			serInfo.SetValue("TemplateApp", this, _fld__TemplateApp, _org__TemplateApp, typeof(String));
		}

		public virtual void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache)
		{
			// Originals are set to the current values at creation, so an undo before the first
			// commit returns to the values assigned so far.
			nn_committed();
			OdbClassHelper.CreateClass(this, tran, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
		}

		void IOdbClass.Undelete()
		{
			OdbClassHelper.UndeleteClass(this, ref nn_state);
		}

		void IOdbView.Attach(OdbDataProvider provider, ObDataCache cache)
		{
			OdbClassHelper.AttachProvider(this, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
		}

		public virtual void Delete()
		{
			// the links to the controls go first: the check below refuses a version that still has them
			DeleteObject();
			nn_DeleteObject();
			OdbClassHelper.DeleteClass(this, ref nn_state);
		}

		protected virtual void nn_DeleteObject()
		{
			CmsControls.CheckDelete(new StagedControlLink.FK__Page(((IOdbClass)this).GetPrimaryKey()), "Page");
		}

		void IOdbClass.BeginCommit()
		{
			OdbClassHelper.VerifyClass(this);
			nn_verifyData();
		}

		protected virtual void nn_verifyData()
		{
			// These limits repeat the StringValue lengths on the properties, and the two have to
			// change together.
			if (MasterPage != null && MasterPage.Length > 256)
				throw new LengthException("MasterPage", 256);
			if (Name != null && Name.Length > 50)
				throw new LengthException("Name", 50);
			if (MenuName != null && MenuName.Length > 50)
				throw new LengthException("MenuName", 50);
			if (Title != null && Title.Length > 125)
				throw new LengthException("Title", 125);
			if (Description != null && Description.Length > 500)
				throw new LengthException("Description", 500);
			if (Keywords != null && Keywords.Length > 500)
				throw new LengthException("Keywords", 500);
			if (Theme != null && Theme.Length > 50)
				throw new LengthException("Theme", 50);
			if (Modifier != null && Modifier.Length > 50)
				throw new LengthException("Modifier", 50);
			if (ParentApp != null && ParentApp.Length > 50)
				throw new LengthException("ParentApp", 50);
			if (TemplateApp != null && TemplateApp.Length > 50)
				throw new LengthException("TemplateApp", 50);
		}

		void IOdbClass.Join(Transaction tran)
		{
			OdbClassHelper.JoinTransaction(this, tran, ref nn_transaction, ref nn_state);
		}

		void IOdbClass.Leave(Transaction tran, Boolean undo)
		{
			OdbClassHelper.LeaveTransaction(this, tran, undo, ref nn_transaction, ref nn_state);
			// An undo restores the original values, while a commit makes the current values the
			// new originals.
			if (undo)
				nn_undo();
			else
				nn_committed();
		}

		protected virtual void nn_undo()
		{
			_fld__ID = _org__ID;
			_fld__Version = _org__Version;
			_fld__MasterPage = _org__MasterPage;
			_fld__Name = _org__Name;
			_fld__MenuName = _org__MenuName;
			_fld__Title = _org__Title;
			_fld__Description = _org__Description;
			_fld__Keywords = _org__Keywords;
			_fld__Theme = _org__Theme;
			_fld__Navigable = _org__Navigable;
			_fld__Ordinal = _org__Ordinal;
			_fld__Modifier = _org__Modifier;
			_fld__Stamp = _org__Stamp;
			_fld__Locked = _org__Locked;
			_fld__ParentApp = _org__ParentApp;
			// Links are unresolved because their key fields may have been set back.
			_fld__Parent.Unresolve();
			_fld__TemplateID = _org__TemplateID;
			_fld__TemplateApp = _org__TemplateApp;
			_fld__Template.Unresolve();
		}

		protected virtual void nn_committed()
		{
			_org__ID = _fld__ID;
			_org__Version = _fld__Version;
			_org__MasterPage = _fld__MasterPage;
			_org__Name = _fld__Name;
			_org__MenuName = _fld__MenuName;
			_org__Title = _fld__Title;
			_org__Description = _fld__Description;
			_org__Keywords = _fld__Keywords;
			_org__Theme = _fld__Theme;
			_org__Navigable = _fld__Navigable;
			_org__Ordinal = _fld__Ordinal;
			_org__Modifier = _fld__Modifier;
			_org__Stamp = _fld__Stamp;
			_org__Locked = _fld__Locked;
			_org__ParentApp = _fld__ParentApp;
			_org__TemplateID = _fld__TemplateID;
			_org__TemplateApp = _fld__TemplateApp;
		}

		ObKey IOdbClass.GetForeignKey(Int32 index)
		{
			return nn_GetForeignKey(index);
		}

		ObKey IOdbClass.GetForeignKey(Type keyType)
		{
			return nn_GetForeignKey(keyType);
		}

		protected virtual ObKey nn_GetForeignKey(Int32 index)
		{
			// Index 0 is the Parent key and 1 the Template key; any other index yields null.
			if (index == 0)
			{
				if (_fld__ID == Guid.Empty || _fld__ParentApp == null)
					return new FK__Parent(((IOdbView)this).Provider, DBNull.Value);
				else
					return new FK__Parent(((IOdbView)this).Provider, _fld__ID, _fld__ParentApp);
			}
			else if (index == 1)
			{
				if (_fld__TemplateID == Guid.Empty || _fld__TemplateApp == null)
					return new FK__Template(((IOdbView)this).Provider, DBNull.Value);
				else
					return new FK__Template(((IOdbView)this).Provider, _fld__TemplateID, _fld__TemplateApp);
			}
			else
				return null;
		}

		protected virtual ObKey nn_GetForeignKey(Type keyType)
		{
			if (keyType == typeof(FK__Parent))
			{
				if (_fld__ID == Guid.Empty || _fld__ParentApp == null)
					return new FK__Parent(((IOdbView)this).Provider, DBNull.Value);
				else
					return new FK__Parent(((IOdbView)this).Provider, _fld__ID, _fld__ParentApp);
			}
			else if (keyType == typeof(FK__Template))
			{
				if (_fld__TemplateID == Guid.Empty || _fld__TemplateApp == null)
					return new FK__Template(((IOdbView)this).Provider, DBNull.Value);
				else
					return new FK__Template(((IOdbView)this).Provider, _fld__TemplateID, _fld__TemplateApp);
			}
			else
				return null;
		}

		/// <summary>
		/// The order ID then Version is shared by the constructors, Keys() and the equality check.
		/// A key rebuilt from another ObKey reads its parts by position.
		/// </summary>
		public class PrimaryKey : ObKey
		{
			private Guid f__ID;
			private Int32 f__Version;

			public PrimaryKey(OdbDataProvider _provider, Guid p__ID, Int32 p__Version) : base(_provider)
			{
				f__ID = p__ID;
				f__Version = p__Version;
			}

			public PrimaryKey(ObKey key) : base(key)
			{
				Object[] keys = key.Keys();
				f__ID = (Guid)keys[0];
				f__Version = (Int32)keys[1];
			}

			public PrimaryKey(OdbDataProvider _provider, DBNull _null) : base(_provider, _null)
			{
			}

			protected override Boolean KeysEqual(ObKey key)
			{
				PrimaryKey other = (PrimaryKey)key;
				return f__ID == other.f__ID && f__Version == other.f__Version;
			}

			protected override Int32 KeysHash()
			{
				return ObKey.AddHash(f__ID.GetHashCode(), f__Version.GetHashCode());
			}

			public override Object[] Keys()
			{
				return new Object[] { f__ID, f__Version };
			}
		}

		public class Relation__CmsControls : Relation<StagedControlLink>
		{
			public Relation__CmsControls(IOdbClass parent, String linkProperty, Boolean fLoaded) : base(parent, linkProperty, fLoaded)
			{
			}
		}

		/// <summary>
		/// Parts are ID then ParentApp, in the order of the Parent link fields.
		/// </summary>
		public class FK__Parent : ObKey
		{
			private Guid f__ID;
			private String f__ParentApp;

			public FK__Parent(OdbDataProvider _provider, Guid p__ID, String p__ParentApp) : base(_provider)
			{
				f__ID = p__ID;
				f__ParentApp = p__ParentApp;
			}

			public FK__Parent(ObKey key) : base(key)
			{
				Object[] keys = key.Keys();
				f__ID = (Guid)keys[0];
				f__ParentApp = (String)keys[1];
			}

			public FK__Parent(OdbDataProvider _provider, DBNull _null) : base(_provider, _null)
			{
			}

			protected override Boolean KeysEqual(ObKey key)
			{
				FK__Parent other = (FK__Parent)key;
				return f__ID == other.f__ID && f__ParentApp == other.f__ParentApp;
			}

			protected override Int32 KeysHash()
			{
				return ObKey.AddHash(f__ID.GetHashCode(), f__ParentApp.GetHashCode());
			}

			public override Object[] Keys()
			{
				return new Object[] { f__ID, f__ParentApp };
			}
		}

		public class FK__Template : ObKey
		{
			private Guid f__TemplateID;
			private String f__TemplateApp;

			public FK__Template(OdbDataProvider _provider, Guid p__TemplateID, String p__TemplateApp) : base(_provider)
			{
				f__TemplateID = p__TemplateID;
				f__TemplateApp = p__TemplateApp;
			}

			public FK__Template(ObKey key) : base(key)
			{
				Object[] keys = key.Keys();
				f__TemplateID = (Guid)keys[0];
				f__TemplateApp = (String)keys[1];
			}

			public FK__Template(OdbDataProvider _provider, DBNull _null) : base(_provider, _null)
			{
			}

			protected override Boolean KeysEqual(ObKey key)
			{
				FK__Template other = (FK__Template)key;
				return f__TemplateID == other.f__TemplateID && f__TemplateApp == other.f__TemplateApp;
			}

			protected override Int32 KeysHash()
			{
				return ObKey.AddHash(f__TemplateID.GetHashCode(), f__TemplateApp.GetHashCode());
			}

			public override Object[] Keys()
			{
				return new Object[] { f__TemplateID, f__TemplateApp };
			}
		}

	}
}
