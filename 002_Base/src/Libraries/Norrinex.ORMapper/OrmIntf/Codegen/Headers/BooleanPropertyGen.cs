/*
 * Emits the code that saves a boolean property. InitializePhase takes over the DefineViewSave
 * phase and passes every other phase to the base generator. GenSaveProperty builds a call to
 * serInfo.SetValue and appends it to that phase's SaveMethod. The call's arguments are the
 * external name, the object itself, the current value, the original value and the stored type. The
 * attribute's flags choose whether the value is stored as int, short or bool.
 */
using System;
using System.CodeDom;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Base.Exceptions;
using Norrinex.ORMapper.Base.Load;
using Norrinex.ORMapper.Base.Sequence;
using CGP = Norrinex.ORMapper.Base.Generator;
using USR = Norrinex.ORMapper.Base.NNError2;

namespace Norrinex.ORMapper.Base.Generator
{
	///---------------------------------------------
	/// BooleanPropertyDeclaration
	///---------------------------------------------
	/// <summary>Boolean field declarator</summary>
	public class BooleanPropertyGen : PropertyGenVT
	{
		/// <summary>
		/// Kept from the constructor so GenSaveProperty can read its AsInteger and AsShort flags.
		/// </summary>
		private BooleanValueAttribute bva;
		/// <summary>Constructor</summary>
		/// <param name="bva">Attribute to declare a field</param>
		/// <param name="fNullable">Is the property nullable</param>
		public BooleanPropertyGen(BooleanValueAttribute bva, bool fNullable) : base(bva, typeof(bool), fNullable) {
			this.bva = bva; 
		}

		/// <summary>Phase initialization</summary>
		public override void InitializePhase(GeneratorPhase phase, IGenerateReport report)
		{
			/// Define save to the stream
			if (phase is DefineViewSave) {
				GenSaveProperty((DefineViewSave)phase);
				// Returning here keeps the base class from also emitting save code for this phase.
				return;
			}
			base.InitializePhase(phase, report);
		}

		protected void GenSaveProperty(DefineViewSave dvs)
		{
			/// Add saving of the value to the stream
			CodeVariableReferenceExpression serInfo = new CodeVariableReferenceExpression("serInfo");
			CodeMethodInvokeExpression invokeSave = null;
			// AsInteger is tested first, so when both AsInteger and AsShort are set the value is
			// stored as int.
			if (bva.AsInteger) {
				// The fourth argument reads _org only when dvs.IsClass is true; otherwise _fld is
				// passed as both current and original value, so a field holding true is sent as
				// true twice. The argument order matches OdbSerializationSave.SetValue.
				invokeSave = new CodeMethodInvokeExpression(serInfo, "SetValue",
						new CodePrimitiveExpression(MakeExternalName()),
						new CodeThisReferenceExpression(),
						new CodeMethodInvokeExpression(
							new CodeTypeReferenceExpression(typeof(BooleanValueAttribute)),
							"SaveAsInt32",
							new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), MakeName("_fld"))),
						new CodeMethodInvokeExpression(
							new CodeTypeReferenceExpression(typeof(BooleanValueAttribute)),
							"SaveAsInt32",
							new CodeFieldReferenceExpression(new CodeThisReferenceExpression(),
							dvs.IsClass ? MakeName("_org") : MakeName("_fld"))),
						new CodeTypeOfExpression(typeof(int))
				);
			} else if (bva.AsShort) {
				invokeSave = new CodeMethodInvokeExpression(serInfo, "SetValue",
						new CodePrimitiveExpression(MakeExternalName()),
						new CodeThisReferenceExpression(),
						new CodeMethodInvokeExpression(
							new CodeTypeReferenceExpression(typeof(BooleanValueAttribute)),
							"SaveAsInt16",
							new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), MakeName("_fld"))),
						new CodeMethodInvokeExpression(
							new CodeTypeReferenceExpression(typeof(BooleanValueAttribute)),
							"SaveAsInt16",
							new CodeFieldReferenceExpression(new CodeThisReferenceExpression(),
							dvs.IsClass ? MakeName("_org") : MakeName("_fld"))),
						new CodeTypeOfExpression(typeof(short))
				);
			} else {
				// Neither flag is set, so both values go through SaveAsBool and the stored type
				// stays bool.
				invokeSave = new CodeMethodInvokeExpression(serInfo, "SetValue",
						new CodePrimitiveExpression(MakeExternalName()),
						new CodeThisReferenceExpression(),
						new CodeMethodInvokeExpression(
							new CodeTypeReferenceExpression(typeof(BooleanValueAttribute)),
							"SaveAsBool",
							new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), MakeName("_fld"))),
						new CodeMethodInvokeExpression(
							new CodeTypeReferenceExpression(typeof(BooleanValueAttribute)),
							"SaveAsBool",
							new CodeFieldReferenceExpression(new CodeThisReferenceExpression(),
							dvs.IsClass ? MakeName("_org") : MakeName("_fld"))),
						new CodeTypeOfExpression(typeof(bool))
				);
			}
			// Appends the call to the end of SaveMethod, so properties are saved in the order
			// their generators receive this phase.
			dvs.SaveMethod.Statements.Add(new CodeExpressionStatement(invokeSave));
		}
	}
}
