using System;

namespace Telerik.Cms.Web.UI
{
	/// <summary>
	/// Provides data for the <see cref="PagesDataSource.Selected"/> event: the pages the data source
	/// selected.
	/// </summary>
	public class PagesDataSourceStatusEventArgs : EventArgs
	{
		private object returnValue;

		/// <summary>
		/// Initializes a new instance of the <see cref="PagesDataSourceStatusEventArgs"/> class.
		/// </summary>
		/// <param name="returnValue">The selected pages.</param>
		public PagesDataSourceStatusEventArgs(object returnValue)
		{
			this.returnValue = returnValue;
		}

		/// <summary>
		/// Gets the selected pages: an <see cref="System.Collections.IList"/> of <see cref="CmsPageInfo"/>,
		/// filtered and sorted, before the grid pages it.
		/// </summary>
		public object ReturnValue
		{
			get { return returnValue; }
		}
	}
}
