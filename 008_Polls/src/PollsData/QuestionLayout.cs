namespace Telerik.Polls
{
	/// <summary>
	/// How the visitors answer a question (Question.Layout, saved as a number). The editor lists the names
	/// in this order and selects Items[(int)Layout]; each name is also the key of its text in the messages.
	/// </summary>
	public enum QuestionLayout
	{
		RadioButton,
		Checkbox,
		DropDownList
	}
}
