using System;
using Telerik.Security.Permissions;

namespace Telerik.Cms.Engine.Security
{
	/// <summary>
	/// A request of rights on the generic content of a provider (its GlobalPermissions root),
	/// for the provider or for one of its content items.
	/// </summary>
	public class GlobalPermission : ApplicationPermission
	{
		private IContent contentOwner;

		public GlobalPermission(GlobalPermissions permissions) : this(permissions, 0, null)
		{
		}

		public GlobalPermission(GlobalPermissions permissions, int requestRights) : this(permissions, requestRights, null)
		{
		}

		public GlobalPermission(GlobalPermissions permissions, IContent contentOwner) : this(permissions, 0, contentOwner)
		{
		}

		public GlobalPermission(GlobalPermissions permissions, int requestRights, IContent contentOwner)
			: base(permissions, requestRights)
		{
			this.contentOwner = contentOwner;
		}

		/// <summary>
		/// The content item the rights are requested on, or null for the provider's content.
		/// </summary>
		public IContent ContentOwner
		{
			get { return contentOwner; }
		}
	}
}
