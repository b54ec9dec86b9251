/*
 * Exception for a property with no value; the base gets the errNoValue message and the property
 * name.
 */
using Norrinex.ORMapper.Base;


namespace Norrinex.ORMapper.Base
{
	public class MandatoryException: FendatoException {
		private string invalidPropertyName;

		public MandatoryException(string propertyName): base(FieldValue_Errors.SR.errNoValue, propertyName)
		{
			this.invalidPropertyName = propertyName;
		}
		/// <summary>
		/// Returns the property name given to the constructor.
		/// </summary>
		public string InvalidPropertyName {
			get {
				return invalidPropertyName;
			}
		}
	}
}
