/*
 * A parameterless query over VersionItem objects that adds nothing to the base Query.
 */
using Norrinex.ORMapper.Base;


namespace Telerik.Versioning.PresistentObjects
{
	public class VersionsQuery : Query<VersionItem>
	{
		public VersionsQuery()
		{
		}
	}
}
