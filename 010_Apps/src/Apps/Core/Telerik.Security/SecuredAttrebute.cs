using System;

namespace Telerik.Security
{
	/// <summary>
	/// Marks a property holding secured child objects: permissions set on the owner are pushed
	/// to the children that inherit permissions (SecurityHelper.SetChildPermissions).
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public sealed class SecuredAttrebute : Attribute
	{
	}
}
