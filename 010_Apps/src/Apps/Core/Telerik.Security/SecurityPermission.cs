namespace Telerik.Security
{
	/// <summary>
	/// The stored permission of a role on a secured object (the class is generated in SecurityPermission.gen.cs).
	/// </summary>
	public partial class SecurityPermission : Telerik.Security.Permissions.IAccessPermisson
	{
	}

	/// <summary>
	/// The stored permissions that match the conditions added to the query.
	/// </summary>
	public class SecurityPermissionsQuery : Norrinex.ORMapper.Base.Query<SecurityPermission>
	{
	}
}
