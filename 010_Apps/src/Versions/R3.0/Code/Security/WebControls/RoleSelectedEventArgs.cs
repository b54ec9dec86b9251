using System;

namespace Telerik.Security.WebControls
{
	/// <summary>
	/// The role selected in a panel.
	/// </summary>
	public class RoleSelectedEventArgs : EventArgs
	{
		private string roleName;

		public RoleSelectedEventArgs(string roleName)
		{
			this.roleName = roleName;
		}

		public string RoleName
		{
			get { return roleName; }
		}
	}
}
