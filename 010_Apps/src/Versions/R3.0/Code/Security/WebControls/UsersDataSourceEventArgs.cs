using System;

namespace Telerik.Security.WebControls
{
	/// <summary>
	/// Lets the page hand the data source the UserManager to work with.
	/// </summary>
	public class UsersDataSourceEventArgs : EventArgs
	{
		private object objectInstance;

		public object ObjectInstance
		{
			get { return objectInstance; }
			set { objectInstance = value; }
		}
	}
}
