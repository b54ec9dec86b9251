using System;
using System.Security;
using System.Security.Permissions;

namespace Telerik.Security
{
	/// <summary>
	/// The rights of a role on a secured object (old model): a grant and a deny mask of rights,
	/// or unrestricted. Built from a stored permission (IAccessPermission), Grant and Deny write
	/// through to it. Built from a secured object and the requested rights, it is a demand:
	/// CheckDemand compares the rights of the current user's roles with the request.
	/// Mono enforces no code-access security, so the demand is made here.
	/// </summary>
	public class AccessPermission
	{
		private int grant;
		private int deny;
		private bool unrestricted;
		private IAccessPermission stored;
		private ISecured securedObject;
		private int requested;

		public AccessPermission()
		{
		}

		public AccessPermission(PermissionState state)
		{
			unrestricted = state == PermissionState.Unrestricted;
		}

		public AccessPermission(int grant, int deny)
		{
			this.grant = grant;
			this.deny = deny;
		}

		public AccessPermission(IAccessPermission stored)
		{
			this.stored = stored;
			this.grant = stored.Grant;
			this.deny = stored.Deny;
		}

		/// <summary>
		/// A demand of the requested rights on the object.
		/// </summary>
		public AccessPermission(ISecured securedObject, int requested)
		{
			this.securedObject = securedObject;
			this.requested = requested;
		}

		public int Grant
		{
			get { return grant; }
			set
			{
				grant = value;
				if (stored != null)
					stored.Grant = value;
			}
		}

		public int Deny
		{
			get { return deny; }
			set
			{
				deny = value;
				if (stored != null)
					stored.Deny = value;
			}
		}

		/// <summary>
		/// The stored permission this one was read from, or null.
		/// </summary>
		public IAccessPermission StoredPermisson
		{
			get { return stored; }
		}

		public bool IsUnrestricted()
		{
			return unrestricted;
		}

		/// <summary>
		/// The rights of both permissions: grants and denies are joined.
		/// </summary>
		public AccessPermission Union(AccessPermission other)
		{
			AccessPermission result = Copy();
			if (other != null)
			{
				result.grant |= other.grant;
				result.deny |= other.deny;
				result.unrestricted |= other.unrestricted;
			}
			return result;
		}

		/// <summary>
		/// A copy that is not bound to the stored permission.
		/// </summary>
		public AccessPermission Copy()
		{
			AccessPermission copy = new AccessPermission(grant, deny);
			copy.unrestricted = unrestricted;
			return copy;
		}

		/// <summary>
		/// True when the current user's roles hold the requested rights on the object.
		/// </summary>
		public bool CheckDemand()
		{
			return CheckDemand(requested);
		}

		/// <summary>
		/// True when the current user's roles hold the given rights on the object.
		/// </summary>
		public bool CheckDemand(int rights)
		{
			AccessPermission held = securedObject != null ?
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
