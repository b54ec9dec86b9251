/*
 * Checks that a page name is unique among the children of one parent page. Eval asks the manager
 * for the parent's child pages, skips the page whose id is excludePageId, and fails on an exact,
 * case-sensitive name match. When no manager is given, Eval creates one and keeps it for later
 * calls. Guid.Empty as excludePageId excludes nothing unless a page has that id. Message supplies
 * the text to show when Eval returns false.
 */
using System;
using System.Collections.Generic;
using Telerik.Utilities;
using Telerik.Sitefinity;
using Telerik.Cms;

namespace Telerik.Sitefinity
{
	public class PageNameConstraint:IConstraint
	{
        private Guid parentId;
        private string pageName;
        private Guid excludePageId;
        private SitefinityManager manager;
		public PageNameConstraint(Guid parentId, string pageName)
            : this(parentId, pageName, null, Guid.Empty)
		{
		}

		public PageNameConstraint(Guid parentId, string pageName, SitefinityManager manager)
            : this(parentId, pageName, manager, Guid.Empty)
		{
		}
		public PageNameConstraint(Guid parentId, string pageName, Guid excludePageId)
            : this(parentId,pageName,null,excludePageId)
		{

		}
		public PageNameConstraint(Guid parentId, string pageName, SitefinityManager manager,Guid excludePageId)
		{
			this.parentId = parentId;
			this.pageName = pageName;
            this.manager = manager;
            this.excludePageId = excludePageId;
		}
		/// <summary>
		/// Executes validation
		/// </summary>
		public bool Eval()
		{
            if (manager == null)
                manager = new SitefinityManager();
            System.Collections.IList pages = manager.GetPages(this.parentId);
            foreach (CmsPage p in pages)
            {
                // Skipping this id lets a page being renamed keep its own current name.
                if (p.ID == this.excludePageId)
                    continue;
                // string.Equals is ordinal here, so "About" and "about" count as different names.
                if (p.Name.Equals(this.pageName))
                    return false;
            }
            return true;
		}
		public string Message
		{
			get { return Cms.Resources.Messages.PageNameConsistencyMsg; }
		}
	}
}
