namespace Telerik.Security
{
	/// <summary>
	/// A role with the number of its users.
	/// </summary>
	public class RoleInfo
	{
		private string name;
		private int usersCount;

		public RoleInfo(string name, int usersCount)
		{
			this.name = name;
			this.usersCount = usersCount;
		}

		public string Name
		{
			get { return name; }
		}

		public int UsersCount
		{
			get { return usersCount; }
		}
	}
}
