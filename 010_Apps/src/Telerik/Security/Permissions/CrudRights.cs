using System;

namespace Telerik.Security.Permissions
{
	/// <summary>
	/// View, create, modify, delete and change the permissions of items.
	/// </summary>
	public class CrudRights : Rights
	{
		public const int View = 1;
		public const int Create = 2;
		public const int Modify = 4;
		public const int Delete = 8;
		public const int ChangePermissions = 16;

		public static readonly CrudRights Instance = new CrudRights();

		protected CrudRights()
		{
			Add("View", View);
			Add("Create", Create);
			Add("Modify", Modify);
			Add("Delete", Delete);
			Add("ChangePermissions", ChangePermissions);
		}
	}
}
