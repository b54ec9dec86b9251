using System;

namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// An inconsistency inside the mapper's own metadata.
	/// </summary>
	[Serializable]
	public class FendatoInternalException : FendatoException
	{
		/// <summary>
		/// The message goes through string.Format, so literal braces in error must be doubled.
		/// </summary>
		public FendatoInternalException(string error, params object[] args) : base(string.Format(error, args)) { }
	}
}
