/*
 * Supplies one page of version history for the item given by the ObjectCreating handlers.
 * ExecuteSelect raises the event, gets nothing but an empty list back when no PageBase is
 * supplied, and otherwise passes the start row and maximum rows to GetHistory. The total row count
 * it returns is written back into the arguments for paging.
 */
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Management;

namespace Telerik.Cms.Web.UI
{
    /// <summary>
	/// Represents the page version history supplied by the PageHistoryDataSource.
	/// </summary>
	public class PageHistoryDataSourceView : DataSourceView
	{
		/// <summary>
		/// Static key for the handler list stored in Events.
		/// </summary>
		private static readonly object EventObjectCreating = new object();

		/// <summary>
        /// Occurs when the data source needs to construct the object used in a select operation.
        /// </summary>
        public event ObjectDataSourceObjectEventHandler ObjectCreating
		{
			add
			{
				Events.AddHandler(EventObjectCreating, value);
			}
			remove
			{
				Events.RemoveHandler(EventObjectCreating, value);
			}
		}

		protected virtual void OnObjectCreating(ObjectDataSourceEventArgs e)
		{
            ObjectDataSourceObjectEventHandler onObjectCreatingHandler = (ObjectDataSourceObjectEventHandler)Events[EventObjectCreating];
			if (null != onObjectCreatingHandler)
			{
				onObjectCreatingHandler(this, e);
			}
		}

        /// <summary>
        /// Returning true tells bound controls they may send paging arguments.
        /// </summary>
        public override bool CanPage
		{
			get
			{
				return true;
			}
		}

        public override bool CanRetrieveTotalRowCount
        {
            get
            {
                return true;
            }
        }

        public PageHistoryDataSourceView(PageHistoryDataSource owner, string name)
            : base(owner, name)
        {
        }

        protected override System.Collections.IEnumerable ExecuteSelect(DataSourceSelectArguments arguments)
        {
		    // The instance starts as null; a handler must set ObjectInstance to a PageBase or the
		    // result is empty.
		    ObjectDataSourceEventArgs e = new ObjectDataSourceEventArgs(null);
            this.OnObjectCreating(e);

            PageBase host = e.ObjectInstance as PageBase;
            if (host == null)
                return new ArrayList();

            int totalRecords = 0;
            IEnumerable history = host.GetHistory(arguments.StartRowIndex, arguments.MaximumRows, out totalRecords);
            // Callers such as a paging grid read the total from the same arguments object after
            // the select.
            arguments.TotalRowCount = totalRecords;
            return history;
        }
            
		/// <summary>
		/// Runs the query at once, without the callback form that the base class exposes.
		/// </summary>
		public IEnumerable Select(DataSourceSelectArguments args)
		{
			return this.ExecuteSelect(args);
		}
	}
}
