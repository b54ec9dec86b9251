namespace Telerik.Polls.WebControls
{
	/// <summary>
	/// What PollEditor does: creates a poll or edits one.
	/// </summary>
	public enum Modes
	{
		Insert,
		Edit
	}
}
