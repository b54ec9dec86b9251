using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Security;
using System.ComponentModel.Design;

namespace Telerik.Cms.Web.UI
{
    /// <summary>
    /// A DataSourceControl that supplies the version history of a page.
    /// </summary>
    [
    ParseChildren(true),
    PersistChildren(false)
    ]
    public class PageHistoryDataSource : DataSourceControl
    {
		/// <summary>
		/// "DefaultView" is the only view this source has.
		/// </summary>
		protected static readonly string[] views = new string[] { "DefaultView" };

		protected PageHistoryDataSourceView view;

		/// <summary>
		/// Occurs when the data source needs to construct the business object used in a select operation.
		/// </summary>
        [Category("Data")]
		public event ObjectDataSourceObjectEventHandler ObjectCreating
		{
			add
			{
				this.View.ObjectCreating += value;
			}
			remove
			{
				this.View.ObjectCreating -= value;
			}
		}

		/// <summary>
		/// The view is created on first use. If the source is already tracking view state when that
		/// happens, the new view starts tracking too.
		/// </summary>
		protected PageHistoryDataSourceView View
		{
			get
			{
				if (this.view == null)
				{
					this.view = new PageHistoryDataSourceView(this, views[0]);
					IStateManager stateManager = this.view as IStateManager;
					if (this.IsTrackingViewState && stateManager != null)
					{
						stateManager.TrackViewState();
					}
				}
				return this.view;
			}
		}

        /// <summary>
        /// Creates an instance of the <see cref="PageHistoryDataSource"/> class.
        /// </summary>
        public PageHistoryDataSource()
        {
        }
        
        protected override DataSourceView GetView(string viewName)
        {
            // A null name throws. An empty name or "DefaultView", compared without case, returns
            // the one view.
            if (viewName == null || (viewName.Length != 0 && string.Compare(viewName, "DefaultView", StringComparison.OrdinalIgnoreCase) != 0))
            {
                throw new ArgumentException("An invalid view was requested", "viewName");
            }

            return this.View;
        }

        protected override ICollection GetViewNames()
        {
            return PageHistoryDataSource.views;
        }

        /// <summary>
        /// Empty arguments mean the select asks for no particular start row or row count.
        /// </summary>
        public IEnumerable Select()
        {
            return this.View.Select(DataSourceSelectArguments.Empty);
        }
    }

}
