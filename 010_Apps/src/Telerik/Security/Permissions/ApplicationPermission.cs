using System;
using System.Security;
using System.Security.Permissions;
using Telerik.Security;

namespace Telerik.Security.Permissions
{
	/// <summary>
	/// The rights of a role on a secured object (permissions stored through a SecurityProvider):
	/// a grant and a deny mask of rights, or unrestricted. Built from a secured object and the
	/// requested rights, it is a demand: CheckDemand compares the rights of the current user's
	/// roles with the request. Mono enforces no code-access security, so the demand is made here.
	/// </summary>
	public class ApplicationPermission
	{
		private int grant;
		private int deny;
		private bool unrestricted;
		private ISecured securedObject;
		private int requested;

		public ApplicationPermission()
		{
		}

		public ApplicationPermission(PermissionState state)
		{
			unrestricted = state == PermissionState.Unrestricted;
		}

		public ApplicationPermission(int grant, int deny)
		{
			this.grant = grant;
			this.deny = deny;
		}

		/// <summary>
		/// A demand of the requested rights on the object.
		/// </summary>
		public ApplicationPermission(ISecured securedObject, int requested)
		{
			this.securedObject = securedObject;
			this.requested = requested;
		}

		public ApplicationPermission(ISecured securedObject, Permission requested)
			: this(securedObject, (int)requested)
		{
		}

		public int Grant
		{
			get { return grant; }
			set { grant = value; }
		}

		public int Deny
		{
			get { return deny; }
			set { deny = value; }
		}

		public bool IsUnrestricted()
		{
			return unrestricted;
		}

		/// <summary>
		/// The rights of both permissions: grants and denies are joined.
		/// </summary>
		public ApplicationPermission Union(ApplicationPermission other)
		{
			ApplicationPermission result = new ApplicationPermission(grant, deny);
			result.unrestricted = unrestricted;
			if (other != null)
			{
				result.grant |= other.grant;
				result.deny |= other.deny;
				result.unrestricted |= other.unrestricted;
			}
			return result;
		}

		public bool CheckDemand()
		{
			return CheckDemand(requested);
		}

		/// <summary>
		/// True when the current user's roles hold the given rights on the object.
		/// </summary>
		public virtual bool CheckDemand(int rights)
		{
			ApplicationPermission held = securedObject != null ?
				securedObject.GetPermission(UserManager.GetCurrentUserRoles()) : this;
			if (held.IsUnrestricted())
				return true;
			return (held.Grant & rights) == rights && (held.Deny & rights) == 0;
		}

		/// <summary>
		/// Throws a SecurityException unless the current user holds the requested rights.
		/// </summary>
		public void Demand()
		{
			if (!CheckDemand())
				throw new SecurityException("The current user has no permission for the requested operation.");
		}
	}
}
