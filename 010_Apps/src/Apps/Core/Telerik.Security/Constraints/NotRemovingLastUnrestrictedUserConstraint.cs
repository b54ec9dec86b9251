/*
 * Blocks taking a user out of an unrestricted role when no other user would remain in it; Eval is
 * true when the removal may go on.
 */
using System;
using System.Web.Security;
using Telerik.Security.Configuration;

namespace Telerik.Utilities.Constraints
{
	/// <summary>
	/// The last user of an unrestricted role can't leave it.
	/// </summary>
	public class NotRemovingLastUnrestrictedUserConstraint : IConstraint
	{
		private string userName;
		private string roleName;
		private RoleProvider roleProvider;

		public NotRemovingLastUnrestrictedUserConstraint(string userName, string roleName, RoleProvider roleProvider)
		{
			this.userName = userName;
			this.roleName = roleName;
			this.roleProvider = roleProvider;
		}

		public bool Eval()
		{
			// A role not marked unrestricted in the configuration never blocks the removal.
			if (!ConfigHelper.IsRoleUnrestricted(roleName))
				return true;
			// Any other member keeps the role filled. With members {X, Y}, removing X finds Y and
			// passes. With member {x}, removing X matches without regard to case and fails, and an
			// empty role also fails.
			foreach (string user in roleProvider.GetUsersInRole(roleName))
			{
				if (!String.Equals(user, userName, StringComparison.OrdinalIgnoreCase))
					return true;
			}
			return false;
		}

		public string Message
		{
			get { return String.Format("The user {0} is the last user of the unrestricted role {1} and can't leave it.", userName, roleName); }
		}
	}
}
