namespace Telerik
{
	using System;
	using Telerik.Utilities;

	/// <summary>
	/// Enforces the rules of an operation before it runs.
	/// </summary>
	public static class Constraints
	{
		/// <summary>
		/// Throws an InvalidOperationException with the constraint's message when it does not hold.
		/// </summary>
		public static void Enforce(IConstraint constraint)
		{
			if (!constraint.Eval())
				throw new InvalidOperationException(constraint.Message);
		}
	}
}
