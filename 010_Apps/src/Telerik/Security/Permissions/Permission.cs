using System;

namespace Telerik.Security.Permissions
{
	/// <summary>
	/// Requested access to a secured object.
	/// </summary>
	public enum Permission
	{
		None = 0,
		/// <summary>Changes to the items: the right to create them</summary>
		Write = CrudRights.Create
	}
}
