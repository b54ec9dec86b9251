/*
 * Blocks deleting a role that the telerik/security configuration marks unrestricted: Eval is true
 * when the delete may go on, with Message as the reason when it is false.
 */
using System;
using System.Web.Security;
using Telerik.Security.Configuration;

namespace Telerik.Utilities.Constraints
{
	/// <summary>
	/// An unrestricted role can't be deleted.
	/// </summary>
	public class NotDeletingUnrestricetdRolesConstraint : IConstraint
	{
		private string roleName;
		private RoleProvider roleProvider;

		public NotDeletingUnrestricetdRolesConstraint(string roleName, RoleProvider roleProvider)
		{
			this.roleName = roleName;
			this.roleProvider = roleProvider;
		}

		public bool Eval()
		{
			// The lookup ignores case, and a role absent from the configuration counts as
			// restricted, so it may be deleted.
			return !ConfigHelper.IsRoleUnrestricted(roleName);
		}

		public string Message
		{
			get { return String.Format("The role {0} is unrestricted and can't be deleted.", roleName); }
		}
	}
}
