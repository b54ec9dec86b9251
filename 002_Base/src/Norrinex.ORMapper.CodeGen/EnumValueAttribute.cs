/*
 * Generates load and save code for enum properties described by Base.EnumValueAttribute. Save
 * writes the enum as a short or an int depending on the attribute's AsShort flag. Load passes the
 * stored value through the attribute's ValueFromDS and casts the result to propertyType2, which
 * SetEnumType assigns. The cast target is therefore whatever SetEnumType last stored when load
 * code is generated. Other phases go to the base generator.
 */
using System.CodeDom;

using Norrinex.ORMapper.Base.Generator;

namespace Norrinex.ORMapper.CodeGen
{
	public class EnumPropertyGen : PropertyGenerator
	{
		/// <summary>
		/// Typed copy of the attribute, read for AsShort when save code is built.
		/// </summary>
		private Base.EnumValueAttribute bva;

		public EnumPropertyGen(Base.EnumValueAttribute bva) : base(bva)
		{
			this.bva = bva;
		}

		public void SetEnumType(CodeTypeReference tEnum)
		{
			// Setting the enum type after construction decides the cast used by load code
			// generated later.
			this.propertyType2 = tEnum;
		}

		public override void InitializePhase(GeneratorPhase phase, IGenerateReport report)
		{
			if (phase is DefineViewLoad)
			{
				this.GenLoadProperty((DefineViewLoad) phase);
				return;
			}
			else if (phase is DefineViewSave) 
			{
				GenSaveProperty((DefineViewSave) phase);
				return;
			}
			// Called base to allow commands and verify method to be done
			base.InitializePhase (phase, report);
		}
		protected void GenSaveProperty(DefineViewSave dvs)
		{
			CodeVariableReferenceExpression serInfo = new CodeVariableReferenceExpression("serInfo");
			CodeMethodInvokeExpression mie = null;
			// AsShort picks the stored width: when it is true both values are cast to short and
			// typeof(short) is declared, otherwise both are cast to int with typeof(int).
			if (bva.AsShort)
			{
				mie = new CodeMethodInvokeExpression(serInfo, "SetValue",
					new CodePrimitiveExpression(MakeExternalName()), 
					new CodeThisReferenceExpression(),
					new CodeCastExpression(typeof(short), new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), MakeName("_fld"))),
					new CodeCastExpression(typeof(short), new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), dvs.IsClass ? MakeName("_org") : MakeName("_fld"))),
					new CodeTypeOfExpression(typeof(short))
					); 
			}
			else
			{
				mie = new CodeMethodInvokeExpression(serInfo, "SetValue",
					new CodePrimitiveExpression(MakeExternalName()), 
					new CodeThisReferenceExpression(),
					new CodeCastExpression(typeof(int), new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), MakeName("_fld"))),
					new CodeCastExpression(typeof(int), new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), dvs.IsClass ? MakeName("_org") : MakeName("_fld"))),
					new CodeTypeOfExpression(typeof(int))
					); 
			}
			dvs.SaveMethod.Statements.Add(new CodeExpressionStatement(mie));
		}

		protected void GenLoadProperty(DefineViewLoad dvl)
		{
			CodeVariableReferenceExpression serInfoGet = new CodeVariableReferenceExpression("serInfo");

			CodeAssignStatement codeAssign = new CodeAssignStatement();
			codeAssign.Left = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), MakeName("_fld"));
			// The cast converts whatever ValueFromDS returns into the enum type the property
			// holds.
			codeAssign.Right = new CodeCastExpression(propertyType2,
				new CodeMethodInvokeExpression(
				new CodeTypeReferenceExpression(fvAttr.GetType()), "ValueFromDS", 
				new CodeMethodInvokeExpression(
					serInfoGet, "GetValue", 
					new CodePrimitiveExpression(MakeExternalName()),
					new CodePrimitiveExpression(false)
					)));
			dvl.LoadMethod.Statements.Add(codeAssign);
			// Only class targets also load the _org field, reading with true where _fld reads with
			// false.
			if (dvl.IsClass)
			{
				codeAssign = new CodeAssignStatement();
				codeAssign.Left = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), MakeName("_org"));
				codeAssign.Right = new CodeCastExpression(propertyType2,
					new CodeMethodInvokeExpression(
					new CodeTypeReferenceExpression(fvAttr.GetType()), "ValueFromDS", 
					new CodeMethodInvokeExpression(
					serInfoGet, "GetValue", 
					new CodePrimitiveExpression(MakeExternalName()),
					new CodePrimitiveExpression(true)
					)));
				dvl.LoadMethod.Statements.Add(codeAssign);

			}
		}

	}
}
