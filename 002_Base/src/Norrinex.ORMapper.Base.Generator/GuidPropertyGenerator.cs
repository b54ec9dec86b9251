/*
 * Generates CodeDom for Guid properties on top of PropertyGenVT. In the create-values phase it can
 * emit code that gives an empty key a new Guid, and in the verify phase code that throws
 * MandatoryException while the property still holds the empty Guid. The two constructor flags
 * decide whether each piece is emitted, and every other phase goes to the base generator.
 */
using System;
using System.CodeDom;

using Norrinex.ORMapper.Base.Generator;

namespace Norrinex.ORMapper.Base.Generator
{
	/// <summary>
	/// Generador de código de propiedades <see cref="System.Guid"/>
	/// </summary>
	public class PropertyGenGuid : PropertyGenVT
	{
		/// <summary>
		/// Indica si la propiedad debe inicializarse automáticamente a un nuevo guid.
		/// </summary>
		private bool fAutoID;

		/// <summary>
        /// Indica si la propiedad es mandatoria.
		/// </summary>
		private bool fMandatory;

		public PropertyGenGuid(global::Norrinex.ORMapper.Base.FieldValueAttribute faAttr, Type propertyType, bool fAutoID, bool fMandatory) : base(faAttr, propertyType, false)
		{
			this.fAutoID = fAutoID;
			this.fMandatory = fMandatory;
		}

		public override void InitializePhase(GeneratorPhase phase, IGenerateReport report)
		{
			DefineCreateValues dcv = phase as DefineCreateValues;

			if (dcv != null)
			{
				this.GenCreateInstance(dcv);
				// Returning here keeps the base generator from also handling the create phase.
				return;
			}
			else if (phase is DefineVerifyValues)
			{
				// The verify phase does not return, so the base generator's verify code is added
				// after this mandatory check.
				this.GenVerifyData((DefineVerifyValues) phase);
			}

			// Called base to allow commands and verify method to be done
			base.InitializePhase (phase, report);
		}

		protected void GenCreateInstance(DefineCreateValues dcv)
		{
			// With AutoID off nothing is added to the create method.
			if (!this.fAutoID)
				return;

			global::System.CodeDom.CodeConditionStatement cond = new global::System.CodeDom.CodeConditionStatement();
			// default(Guid) is Guid.Empty, so the generated test fires only for an all-zero key,
			// and a key that is already set is kept.
			cond.Condition = new CodeBinaryOperatorExpression( GenGetKeyValue(),
				CodeBinaryOperatorType.ValueEquality,
				new global::System.CodeDom.CodeDefaultValueExpression(new global::System.CodeDom.CodeTypeReference(typeof(Guid))));

			dcv.CreateMethod.Statements.Add(cond);

			// The new Guid is written straight to the _fld field, not through the property setter.
			cond.TrueStatements.Add( new CodeAssignStatement(
				new CodeFieldReferenceExpression(
				new CodeThisReferenceExpression(), MakeName("_fld")),
				new CodeMethodInvokeExpression(
				new global::System.CodeDom.CodeTypeReferenceExpression(typeof(Guid)), "NewGuid")));
		}
		protected void GenVerifyData(DefineVerifyValues dvv)
		{
			// Non-mandatory properties get no verify statement.
			if (!this.fMandatory)
				return;

			global::System.CodeDom.CodeConditionStatement cond = new global::System.CodeDom.CodeConditionStatement();
			// Unlike the create check, this reads the value through the property named by
			// MakeName(null).
			cond.Condition = new CodeBinaryOperatorExpression( 
				new CodePropertyReferenceExpression(
				new global::System.CodeDom.CodeThisReferenceExpression(), MakeName(null)),
				CodeBinaryOperatorType.ValueEquality,
				new global::System.CodeDom.CodeDefaultValueExpression(new global::System.CodeDom.CodeTypeReference(typeof(Guid)))
				);

			// The exception is built with the property name as its only argument.
			cond.TrueStatements.Add( new CodeThrowExceptionStatement(
				new CodeObjectCreateExpression(typeof(MandatoryException),
				new CodePrimitiveExpression(MakeName(null)))));
			dvv.VerifyMethod.Statements.Add(cond);
		}


	}

}
