namespace Telerik.Polls
{
	/// <summary>
	/// The rights on polls that PollsPermission requests.
	/// </summary>
	public enum Rights
	{
		None,
		Create,
		Edit,
		Delete
	}
}
