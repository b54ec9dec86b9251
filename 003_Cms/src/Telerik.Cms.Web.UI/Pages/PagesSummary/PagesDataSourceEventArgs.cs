using System;

namespace Telerik.Cms.Web.UI
{
	/// <summary>
	/// Provides data for the <see cref="PagesDataSource.ObjectCreating"/> event: the handler may give the
	/// manager the data source reads the pages from (a <see cref="Telerik.Sitefinity.SitefinityManager"/>).
	/// </summary>
	public class PagesDataSourceEventArgs : EventArgs
	{
		private object objectInstance;

		/// <summary>
		/// Initializes a new instance of the <see cref="PagesDataSourceEventArgs"/> class.
		/// </summary>
		/// <param name="objectInstance">The manager, or null to let the handler give it.</param>
		public PagesDataSourceEventArgs(object objectInstance)
		{
			this.objectInstance = objectInstance;
		}

		/// <summary>
		/// Gets or sets the manager the data source reads the pages from; when it is left null the data
		/// source makes a <see cref="Telerik.Sitefinity.SitefinityManager"/> of the default provider.
		/// </summary>
		public object ObjectInstance
		{
			get { return objectInstance; }
			set { objectInstance = value; }
		}
	}
}
