using System.ComponentModel;

namespace Telerik.Security.WebControls
{
	/// <summary>
	/// Lets a handler cancel an action on users before it runs.
	/// </summary>
	public class ActionCancelEventArgs : CancelEventArgs
	{
	}
}
