using System;
using System.Security;
using Telerik.Security;

namespace Telerik.Polls
{
	/// <summary>
	/// A request of a right on polls. A user of an unrestricted role (telerik/security) holds every right;
	/// the owner of a poll may also edit and delete it. Rights.None is always granted.
	/// </summary>
	public class PollsPermission
	{
		private Rights right;

		public PollsPermission(Rights right)
		{
			this.right = right;
		}

		public bool CheckDemand()
		{
			return right == Rights.None || Telerik.Security.SecurityManager.IsCurrentUserUnrestricted();
		}

		public bool CheckDemand(string owner)
		{
			if (CheckDemand())
				return true;
			return right != Rights.Create && !String.IsNullOrEmpty(owner)
				&& String.Equals(owner, SecurityHelper.GetCurrentUserName(), StringComparison.OrdinalIgnoreCase);
		}

		public void Demand()
		{
			if (!CheckDemand())
				throw new SecurityException(right.ToString());
		}

		public void Demand(string owner)
		{
			if (!CheckDemand(owner))
				throw new SecurityException(right.ToString());
		}
	}
}
