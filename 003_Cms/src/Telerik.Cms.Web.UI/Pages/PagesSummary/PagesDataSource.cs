using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Sitefinity;
using Telerik.Workflow;

namespace Telerik.Cms.Web.UI
{
	/// <summary>
	/// A DataSourceControl that supplies the pages of the site as <see cref="CmsPageInfo"/> items (all of
	/// them, those in one workflow status, or the most recently changed first) and deletes pages. It reads
	/// and deletes through a <see cref="SitefinityManager"/>, which the ObjectCreating event may give.
	/// </summary>
	[
	ParseChildren(true),
	PersistChildren(false)
	]
	public class PagesDataSource : DataSourceControl
	{
		protected static readonly string[] views = new string[] { "DefaultView" };

		protected PagesDataSourceView view;

		/// <summary>
		/// Initializes a new instance of the <see cref="PagesDataSource"/> class.
		/// </summary>
		public PagesDataSource()
		{
		}

		/// <summary>
		/// Occurs when the data source needs the manager it reads the pages from.
		/// </summary>
		[Category("Data")]
		public event PagesDataSourceObjectEventHandler ObjectCreating
		{
			add { this.View.ObjectCreating += value; }
			remove { this.View.ObjectCreating -= value; }
		}

		/// <summary>
		/// Occurs when the pages have been selected.
		/// </summary>
		[Category("Data")]
		public event PagesDataSourceStatusEventHandler Selected
		{
			add { this.View.Selected += value; }
			remove { this.View.Selected -= value; }
		}

		/// <summary>
		/// Occurs when a page has been deleted, or deleting it failed (the exception is in the event data
		/// and is not thrown when a handler sets ExceptionHandled).
		/// </summary>
		[Category("Data")]
		public event ObjectDataSourceStatusEventHandler Deleted
		{
			add { this.View.Deleted += value; }
			remove { this.View.Deleted -= value; }
		}

		/// <summary>
		/// Gets or sets how the pages are filtered.
		/// </summary>
		[Category("Data")]
		[DefaultValue(PagesFilterType.All)]
		public PagesFilterType FilterType
		{
			get
			{
				object o = ViewState["FilterType"];
				return o == null ? PagesFilterType.All : (PagesFilterType)o;
			}
			set
			{
				// The change event is raised only when the value really changes, so bound controls
				// select again only then.
				if (FilterType != value)
				{
					ViewState["FilterType"] = value;
					RaiseDataSourceChangedEvent(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets the filter value: with <see cref="PagesFilterType.ByWorkflowStatus"/>, the name of
		/// the <see cref="ApprovalStatus"/> of the pages to select.
		/// </summary>
		[Category("Data")]
		[DefaultValue("")]
		public string FilterExpr
		{
			get
			{
				string s = (string)ViewState["FilterExpr"];
				return s == null ? string.Empty : s;
			}
			set
			{
				if (FilterExpr != value)
				{
					ViewState["FilterExpr"] = value;
					RaiseDataSourceChangedEvent(EventArgs.Empty);
				}
			}
		}

		protected PagesDataSourceView View
		{
			get
			{
				if (this.view == null)
				{
					this.view = new PagesDataSourceView(this, views[0]);
					IStateManager stateManager = this.view as IStateManager;
					if (this.IsTrackingViewState && stateManager != null)
					{
						stateManager.TrackViewState();
					}
				}
				return this.view;
			}
		}

		protected override DataSourceView GetView(string viewName)
		{
			if (viewName == null || (viewName.Length != 0 && string.Compare(viewName, views[0], StringComparison.OrdinalIgnoreCase) != 0))
			{
				throw new ArgumentException("An invalid view was requested", "viewName");
			}

			return this.View;
		}

		protected override ICollection GetViewNames()
		{
			return PagesDataSource.views;
		}

		/// <summary>
		/// Selects the pages.
		/// </summary>
		/// <returns>The <see cref="CmsPageInfo"/> items.</returns>
		public IEnumerable Select()
		{
			return this.View.Select(DataSourceSelectArguments.Empty);
		}
	}

	/// <summary>
	/// Represents the pages supplied by the <see cref="PagesDataSource"/>. (PagesDataSourceView.cs beside this
	/// file holds the delegates of the data source's events.)
	/// </summary>
	public class PagesDataSourceView : DataSourceView
	{
		/// <summary>
		/// These are keys of the handlers in the Events list. Only their identity matters.
		/// </summary>
		private static readonly object EventObjectCreating = new object();
		private static readonly object EventSelected = new object();
		private static readonly object EventDeleted = new object();

		private PagesDataSource owner;

		/// <summary>
		/// Initializes a new instance of the <see cref="PagesDataSourceView"/> class.
		/// </summary>
		/// <param name="owner">The data source.</param>
		/// <param name="name">The name of the view.</param>
		public PagesDataSourceView(PagesDataSource owner, string name)
			: base(owner, name)
		{
			this.owner = owner;
		}

		/// <summary>
		/// Occurs when the view needs the manager it reads the pages from.
		/// </summary>
		public event PagesDataSourceObjectEventHandler ObjectCreating
		{
			add { Events.AddHandler(EventObjectCreating, value); }
			remove { Events.RemoveHandler(EventObjectCreating, value); }
		}

		/// <summary>
		/// Occurs when the pages have been selected.
		/// </summary>
		public event PagesDataSourceStatusEventHandler Selected
		{
			add { Events.AddHandler(EventSelected, value); }
			remove { Events.RemoveHandler(EventSelected, value); }
		}

		/// <summary>
		/// Occurs when a page has been deleted or deleting it failed.
		/// </summary>
		public event ObjectDataSourceStatusEventHandler Deleted
		{
			add { Events.AddHandler(EventDeleted, value); }
			remove { Events.RemoveHandler(EventDeleted, value); }
		}

		public override bool CanDelete
		{
			get { return true; }
		}

		public override bool CanSort
		{
			get { return true; }
		}

		protected virtual void OnObjectCreating(PagesDataSourceEventArgs e)
		{
			PagesDataSourceObjectEventHandler handler = (PagesDataSourceObjectEventHandler)Events[EventObjectCreating];
			if (handler != null)
				handler(this, e);
		}

		protected virtual void OnSelected(PagesDataSourceStatusEventArgs e)
		{
			PagesDataSourceStatusEventHandler handler = (PagesDataSourceStatusEventHandler)Events[EventSelected];
			if (handler != null)
				handler(this, e);
		}

		protected virtual void OnDeleted(ObjectDataSourceStatusEventArgs e)
		{
			ObjectDataSourceStatusEventHandler handler = (ObjectDataSourceStatusEventHandler)Events[EventDeleted];
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Selects the pages.
		/// </summary>
		public IEnumerable Select(DataSourceSelectArguments args)
		{
			return this.ExecuteSelect(args);
		}

		protected override IEnumerable ExecuteSelect(DataSourceSelectArguments arguments)
		{
			SitefinityManager manager = GetManager();

			ApprovalStatus status = ApprovalStatus.Draft;
			bool byStatus = owner.FilterType == PagesFilterType.ByWorkflowStatus;
			// The status name is compared without case. Under ByWorkflowStatus an empty or unknown
			// name selects no pages, not all of them. Draft is only a starting value and is never
			// compared unless the name parsed.
			bool validStatus = byStatus && TryParseStatus(owner.FilterExpr, out status);

			List<CmsPageInfo> pages = new List<CmsPageInfo>();
			foreach (object item in manager.GetPages())
			{
				// Items that are not CmsPage are skipped.
				CmsPage page = item as CmsPage;
				if (page == null)
					continue;
				CmsPageInfo info = new CmsPageInfo(page);
				if (byStatus && (!validStatus || info.WorkflowStatus != status))
					continue;
				pages.Add(info);
			}

			string sortExpression = arguments == null ? null : arguments.SortExpression;
			// An explicit sort expression takes precedence over the History filter's own ordering,
			// which puts the newest DateModified first.
			if (!string.IsNullOrEmpty(sortExpression))
				Sort(pages, sortExpression);
			else if (owner.FilterType == PagesFilterType.History)
				pages.Sort(delegate(CmsPageInfo x, CmsPageInfo y) { return y.DateModified.CompareTo(x.DateModified); });

			// Selected handlers get the same list that is returned.
			OnSelected(new PagesDataSourceStatusEventArgs(pages));
			return pages;
		}

		protected override int ExecuteDelete(IDictionary keys, IDictionary oldValues)
		{
			int affected = 0;
			try
			{
				object key = keys == null ? null : keys["ID"];
				if (key == null)
					throw new ArgumentException("The ID of the page to delete is missing.", "keys");
				// The key may be a Guid or anything whose text parses as one. A text that does not
				// parse throws inside the try and is reported like any other failure.
				Guid id = key is Guid ? (Guid)key : new Guid(key.ToString());

				SitefinityManager manager = GetManager();
				CmsPage page = manager.GetPage(id, true) as CmsPage;
				// A page that is not found counts as 0 rows deleted, without an error, and Deleted
				// is still raised.
				if (page != null)
				{
					// The rights check runs before the delete. A refusal goes through the catch
					// like any other failure.
					new PagePermission(page, PageRights.Delete).Demand();
					manager.DeletePage(page);
					affected = 1;
				}
			}
			catch (Exception ex)
			{
				// Handlers see the exception first. It is rethrown unless one of them sets
				// ExceptionHandled, and then 0 is returned.
				ObjectDataSourceStatusEventArgs failed = new ObjectDataSourceStatusEventArgs(null, null, ex);
				OnDeleted(failed);
				if (!failed.ExceptionHandled)
					throw;
				return 0;
			}

			ObjectDataSourceStatusEventArgs done = new ObjectDataSourceStatusEventArgs(null, null);
			done.AffectedRows = affected;
			OnDeleted(done);
			// This tells bound controls to select again so the deleted page disappears from them.
			OnDataSourceViewChanged(EventArgs.Empty);
			return affected;
		}

		private SitefinityManager GetManager()
		{
			// The manager comes from an ObjectCreating handler when one gives a SitefinityManager,
			// otherwise a new one is made for this call.
			PagesDataSourceEventArgs e = new PagesDataSourceEventArgs(null);
			OnObjectCreating(e);
			SitefinityManager manager = e.ObjectInstance as SitefinityManager;
			if (manager == null)
				manager = new SitefinityManager();
			return manager;
		}

		/// <summary>
		/// The name is matched against the ApprovalStatus names without case. Null or empty returns
		/// false with status left as Draft.
		/// </summary>
		private static bool TryParseStatus(string name, out ApprovalStatus status)
		{
			status = ApprovalStatus.Draft;
			if (string.IsNullOrEmpty(name))
				return false;
			foreach (string item in Enum.GetNames(typeof(ApprovalStatus)))
			{
				if (string.Equals(item, name, StringComparison.OrdinalIgnoreCase))
				{
					status = (ApprovalStatus)Enum.Parse(typeof(ApprovalStatus), item);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Sorts by a property of <see cref="CmsPageInfo"/>: "MenuName" or "MenuName DESC".
		/// </summary>
		private static void Sort(List<CmsPageInfo> pages, string sortExpression)
		{
			// "MenuName DESC" sorts descending by MenuName. A trailing " ASC" is removed and sorts
			// ascending. The property name is matched without case, and an unknown name throws
			// ArgumentException.
			string propertyName = sortExpression.Trim();
			bool descending = false;
			if (propertyName.EndsWith(" DESC", StringComparison.OrdinalIgnoreCase))
			{
				descending = true;
				// 5 is the length of " DESC", as 4 is that of " ASC" below.
				propertyName = propertyName.Substring(0, propertyName.Length - 5).Trim();
			}
			else if (propertyName.EndsWith(" ASC", StringComparison.OrdinalIgnoreCase))
			{
				propertyName = propertyName.Substring(0, propertyName.Length - 4).Trim();
			}

			PropertyDescriptor property = TypeDescriptor.GetProperties(typeof(CmsPageInfo)).Find(propertyName, true);
			if (property == null)
				throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "The pages cannot be sorted by '{0}'.", sortExpression), "sortExpression");

			pages.Sort(delegate(CmsPageInfo x, CmsPageInfo y)
			{
				object a = property.GetValue(x);
				object b = property.GetValue(y);
				int result;
				// If either value is a string, both are compared as strings without case in the
				// current culture. Otherwise Comparer.Default is used, which puts null first.
				if (a is string || b is string)
					result = string.Compare((string)a, (string)b, StringComparison.CurrentCultureIgnoreCase);
				else
					result = Comparer.Default.Compare(a, b);
				// Negating the result reverses the order for DESC.
				return descending ? -result : result;
			});
		}
	}
}
