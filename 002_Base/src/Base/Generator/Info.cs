using System.Collections;
using System.Collections.Generic;
using Norrinex.ORMapper.Collection;

namespace Norrinex.ORMapper.Base
{
	#region GroupExternals

	/// <summary>
	/// Specifies how to locate group members
	/// </summary>
	public interface IGroup
	{
		/// <summary>
		/// Finds members for a group.
		/// </summary>
		/// <param name="parent">The instance that has the group property with this attribute</param>
		/// <returns>List of OdbClasses in this group</returns>
		IEnumerable<IOdbView> EnumMembers(object parent, string groupName);
	}

	#endregion
}
