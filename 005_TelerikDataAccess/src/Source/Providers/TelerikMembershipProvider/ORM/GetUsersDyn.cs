namespace Telerik.DataAccess.AspnetProviders
{
	/// <summary>
	/// The ad hoc query over the users that Application builds with AndCondition and OrderBy.
	/// </summary>
	[global::System.ComponentModel.ToolboxItem(false)]
	public class GetUsersDyn : global::Norrinex.ORMapper.Base.Query<User>
	{
	}
}
