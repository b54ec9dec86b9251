namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// Thrown when a string value exceeds the length allowed for its property.
	/// </summary>
	public class LengthException : FendatoException {
		private string invalidPropertyName;

		public LengthException(string propertyName, int length)
			: base(FieldValue_Errors.SR.errFieldLength, new object[]{propertyName, length}) {
			invalidPropertyName = propertyName;
		}

		/// <summary>
		/// The name of the property whose value is too long
		/// </summary>
		public string InvalidPropertyName {
			get { return invalidPropertyName; }
		}
	}
}
