namespace Telerik.Utilities
{
	/// <summary>
	/// Summary description for IConstraint.
	/// </summary>
	public interface IConstraint
	{
		/// <summary>
		/// Eval returns only a bool, so any explanation has to come from Message.
		/// </summary>
		bool Eval();

		string Message { get; }
	}
}
