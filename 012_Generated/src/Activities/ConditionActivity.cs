namespace Telerik.Workflow
{
	/// <summary>
	/// A branch of an IfElseActivity: its children run when the result of the IfElse equals Condition.
	/// </summary>
	public class ConditionActivity : Activity
	{
		public bool Condition
		{
			get { object condition = GetProperty("Condition"); return condition != null && (bool)condition; }
			set { SetProperty("Condition", value); }
		}
	}
}
