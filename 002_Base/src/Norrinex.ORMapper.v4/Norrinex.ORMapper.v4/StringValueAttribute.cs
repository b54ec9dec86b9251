/*
 * Declares the attribute that binds a string property to a string field and supplies its
 * persistence type, design-time checks, binding descriptor, XML description and code generator.
 * VerifyAttribute reports a property that is not of type string, and a zero Length on a property
 * marked as an Identity control property. When the nested StringGenerator is handed the
 * DefineVerifyValues phase, it adds checks to the generated verify method. A null value throws
 * MandatoryException when Mandatory is set, and a non-null value longer than Length throws
 * LengthException.
 */
using System;
using System.CodeDom;
using System.Reflection;
using System.ComponentModel;
using System.Xml;
using Norrinex.ORMapper.Base.Generator;
namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// Marks a property as persisted to a string field.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class StringValueAttribute : FieldValueAttribute {
		/// <summary>
		/// Maximum number of characters. Zero means no length check is generated, and
		/// VerifyAttribute reports it as an error on an Identity property.
		/// </summary>
		public int Length;
		/// <summary>
		/// When true, the generated verify code throws MandatoryException for a null value.
		/// </summary>
		public bool Mandatory;

		[Translatable]
		private const string errStringType = "String property {0}.{1} can be bound to a string type field only";
		[Translatable]
		private const string errStringLength = "String must have a length when used at primary key";

		public StringValueAttribute() {
		}

		#region IValueAttribute Members

		public override Type GetPersistType() {
			return typeof(String);
		}

		/// <summary>
		/// See IValueAttribute
		/// </summary>
		public override bool IsMandatory {
			get { return Mandatory; }
		}

		/// <summary>
		/// See IValueAttribute
		/// </summary>
		/// <returns></returns>
		public override Exception Validate() {
			return null;
		}
		/// <summary>
		/// See IValueAttribute.
		/// </summary>
		public override void VerifyAttribute(PropertyInfo boundToProperty, IVerifyReport report)
		{
			// Verify that I am bound to a string <b> only </b>
			Type t2Check = typeof(string);
			if (boundToProperty.PropertyType != t2Check)
			{
				report.ReportError(boundToProperty, ResourceAccess.GetResourceString
					("errStringType", errStringType, new Object[]{this.GetType().Name, this.PropertyName}));
			}
			// A zero length is an error only on an Identity control property, and each matching
			// attribute adds its own report entry.
			if (Length == 0) {
				object[] cArray = boundToProperty.GetCustomAttributes(typeof(NControlPropertyAttribute), false);
				foreach (NControlPropertyAttribute ca in cArray) {
					if (ca.ControlType == NControlPropertyTypes.Identity) {
						report.ReportError(boundToProperty, ResourceAccess.GetResourceString("errStringLength", errStringLength));
					}
				}
			}
		}

		public override PropertyDescriptor BindablePropertyDescriptor(IBindingSupport bs) {
			return new BoundStringPropertyDescriptor(bs, this);
		}

		#endregion

		public override PropertyGenerator PropertyGenerator() {
			return new StringGenerator(this);
		}

		protected override void WriteExtraAttributes(XmlElement classElement, XmlElement propertyElement, Type boundToClass, FieldValueAttribute boundToProperty, bool fHistory) {
			WriteXmlStruct.CreateAttribute(propertyElement, "Length", Length);
		}

		#region ValueFromDS / ValueToDS

		public static String ValueFromDS(Object val) {
			// A null from the store stays null; any value that is not a string makes the cast
			// throw InvalidCastException.
			if (val == null) return null;
			return (String) val;
		}

		public static Object ValueToDS(String val) {
			return val;
		}

		#endregion

		/// <summary>
		/// A class that supports generation of a string value from a StringValueAttribute
		/// </summary>
		protected class StringGenerator : PropertyGenerator {
			protected StringValueAttribute svAttr;

			public StringGenerator(StringValueAttribute svAttr) : base(svAttr) {
				this.svAttr = svAttr;
				this.propertyType2 = new CodeTypeReference(typeof(string));
			}

			public override void InitializePhase(GeneratorPhase phase, IGenerateReport report) {
				if (phase is DefineVerifyValues) {
					GenVerifyData((DefineVerifyValues) phase);
				}
				// Base initialization runs for every phase, after any verify statements have been
				// appended.
				base.InitializePhase (phase, report);
			}

			protected void GenVerifyData(DefineVerifyValues dvv) {
				CodeConditionStatement ccs = new CodeConditionStatement();
				ccs.Condition = new CodeBinaryOperatorExpression(
						new CodePropertyReferenceExpression(new CodeThisReferenceExpression(), this.MakeName(null)),
						CodeBinaryOperatorType.IdentityInequality,
						new CodePrimitiveExpression(null));
				// Without Mandatory the false branch stays empty, so a null value passes
				// verification.
				if (svAttr.IsMandatory) {
					ccs.FalseStatements.Add(new CodeThrowExceptionStatement(new CodeObjectCreateExpression(
						typeof(MandatoryException), new CodePrimitiveExpression(this.MakeName(null)))));
				}
				dvv.VerifyMethod.Statements.Add(ccs);
				// The length check is nested in the non-null branch so that Length is read only on
				// a real string. For example, with Length 10 an 11-character value throws
				// LengthException, while a 10-character value passes.
				if (svAttr.Length > 0) {
					CodeConditionStatement ccs2 = new CodeConditionStatement();
					ccs2.Condition = new CodeBinaryOperatorExpression(new CodePropertyReferenceExpression(new CodePropertyReferenceExpression(new CodeThisReferenceExpression(),
						this.MakeName(null)), "Length"), CodeBinaryOperatorType.GreaterThan, new CodePrimitiveExpression(svAttr.Length));
					ccs2.TrueStatements.Add(new CodeThrowExceptionStatement(new CodeObjectCreateExpression(typeof(LengthException),
						new CodePrimitiveExpression(this.MakeName(null)), new CodePrimitiveExpression(svAttr.Length))));
					ccs.TrueStatements.Add(ccs2);
				}
			}
			public override CodeTypeReference KeyType()
			{
				return this.GetPropertyReference();
			}
		}
	}
}
