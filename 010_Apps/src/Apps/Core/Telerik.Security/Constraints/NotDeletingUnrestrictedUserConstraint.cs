/*
 * Blocks deleting a user who belongs to any role that the telerik/security configuration marks
 * unrestricted; Eval is true when the delete may go on.
 */
using System;
using System.Web.Security;
using Telerik.Security.Configuration;

namespace Telerik.Utilities.Constraints
{
	/// <summary>
	/// A user of an unrestricted role can't be deleted.
	/// </summary>
	public class NotDeletingUnrestrictedUserConstraint : IConstraint
	{
		private string userName;
		private RoleProvider roleProvider;

		public NotDeletingUnrestrictedUserConstraint(string userName, RoleProvider roleProvider)
		{
			this.userName = userName;
			this.roleProvider = roleProvider;
		}

		public bool Eval()
		{
			// The first unrestricted role found decides the result. A user whose role list is
			// empty passes.
			foreach (string role in roleProvider.GetRolesForUser(userName))
			{
				if (ConfigHelper.IsRoleUnrestricted(role))
					return false;
			}
			return true;
		}

		public string Message
		{
			get { return String.Format("The user {0} belongs to an unrestricted role and can't be deleted.", userName); }
		}
	}
}
