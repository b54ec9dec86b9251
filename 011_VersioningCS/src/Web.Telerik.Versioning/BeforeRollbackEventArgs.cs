using System;

namespace Telerik.Versioning.WebControls
{
	/// <summary>
	/// Provides a data for Grid BeforeRollback event of the VersionsList control.
	/// </summary>
	public class BeforeRollbackEventArgs : System.ComponentModel.CancelEventArgs
	{
		private Guid itemId;
		private int version;

		/// <summary>
		/// Initializes a new instance of the <see cref="BeforeRollbackEventArgs"/> class.
		/// </summary>
		/// <param name="itemId">The versioned item id.</param>
		/// <param name="version">The version of the current item.</param>
		public BeforeRollbackEventArgs(Guid itemId, int version)
		{
			this.itemId = itemId;
			this.version = version;
		}

		/// <summary>
		/// A reference to the versioned item.
		/// </summary>
		public Guid ItemID
		{
			get { return itemId; }
		}

		/// <summary>
		/// The version which will be restored (rolled back).
		/// </summary>
		public int Version
		{
			get { return version; }
		}
	}
}
