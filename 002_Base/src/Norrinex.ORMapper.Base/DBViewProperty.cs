using System;
using System.Reflection;

namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// Describes a property in a class view
	/// </summary>
	public class DBViewPropertyAttribute : Attribute, IVerifyPropertyAttribute
	{
		/// <summary>
		/// Name of the field in the presentation class - not referring to the persistent class
		/// </summary>
		public String Target;
		/// <summary>
		/// Indicates wether the property should be shown for multiple objects if possible.
		/// </summary>
		/// <remarks>The default value is false. Formula's (grouping functions) cannot be used if this property is true.
		/// Instead one should specify the fields for which the formulas must be calculated as the Target part.</remarks>
		public bool Grouped;
		/// <summary>
		/// Name of the field in the persistent class
		/// </summary>
		/// <remarks>To support views of a class through a number of other fields (multiple attributes are allowed),
		/// specify different names for these fields here.</remarks>
		public Type FromDatabaseClass;
		/// <summary>
		/// Full-qualified name of the field
		/// </summary>
		public String FromDatabaseClassRef;
		/// <summary>
		/// Retrieves the name of the field
		/// </summary>
		/// <value>
		/// Returns the datamodel field attribute name if Target is not specified, and Target otherwise.
		/// </value>
		public String EffectiveTargetName(FieldValueAttribute field)
		{
			// Without Target, the field's own property name is used as the display name.
			if(Target==null)
			{
				return(field.PropertyName);
			}
			return(Target);
		}
		/// <summary>
		/// Indicates wether Target is a formula
		/// </summary>
		/// <remarks>Formula's contain a left and a right brace</remarks>
		/// <value>
		/// Returns true if the parenthesis are present
		/// </value>
		public bool IsFormula
		{
			get
			{
				// Only an opening parenthesis is tested, and it must not be the first character.
				// "Sum(x)" counts as a formula; "(x)" does not.
				return(Target!=null && Target.IndexOf("(")>0);
			}
		}

		#region IVerifyPropertyAttribute Members

		/// <summary>
		/// Verification function to check wether this attribute is used correctly
		/// </summary>
		/// <param name="boundToProperty">Property name this attribute is bound to</param>
		/// <param name="report">Reporting object</param>
		public void VerifyAttribute(PropertyInfo boundToProperty, IVerifyReport report)
		{
			// A grouped formula is reported as an error, not thrown, so verification can continue
			// with other attributes.
			if(IsFormula && Grouped)
			{
				report.ReportError(this, String.Format(NNError2.errGroupFormula, boundToProperty.DeclaringType.FullName));
			}
		}

		#endregion
	}
}
