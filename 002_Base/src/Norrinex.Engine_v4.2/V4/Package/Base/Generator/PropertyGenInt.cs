using System;
using System.CodeDom;


namespace Norrinex.ORMapper.Base.Generator
{
	/// <summary>
	/// Genereaza o proprietate de tip intreg
	/// </summary>
	public class PropertyGenInt : PropertyGenVT
	{
		private bool fAutoID;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="faAttr">atributul fielduri</param>
		/// <param name="propertyType">proprietatea obiectului</param>
		/// <param name="fNullable">daca atributul e nullable</param>
		/// <param name="fAutoID">daca ID-ul se genereaza automat</param>
		public PropertyGenInt(FieldValueAttribute faAttr, Type propertyType, bool fNullable, bool fAutoID) : base(faAttr, propertyType, fNullable)
		{
			this.fAutoID = fAutoID;
		}
		/// <summary>
		/// Initializeaza faza de generare
		/// </summary>
		/// <param name="phase">faza</param>
		public override void InitializePhase(GeneratorPhase phase, IGenerateReport report)
		{
			DefineCreateValues dcv = phase as DefineCreateValues;
			if(dcv!=null)
			{
				GenCreateInstance(dcv);
				return;
			}
			base.InitializePhase(phase, report);
		}

		protected void GenCreateInstance(DefineCreateValues dcv)
		{
			if(!fAutoID) return;
				
			CodeConditionStatement cond = new CodeConditionStatement();
			cond.Condition = new CodeBinaryOperatorExpression(
				GenGetKeyValue(), CodeBinaryOperatorType.ValueEquality, 
				new CodeDefaultValueExpression(this.propertyType2));
			dcv.CreateMethod.Statements.Add(cond);

			cond.TrueStatements.Add(
				new CodeAssignStatement(new CodeFieldReferenceExpression( 
				new CodeThisReferenceExpression(), MakeName("_fld")),
				new CodeCastExpression(this.propertyType2,
				new CodeMethodInvokeExpression( new CodeVariableReferenceExpression("provider"), "NextCounterValue",
				new CodePrimitiveExpression("ID"), new CodePrimitiveExpression(256)))));
		
				
		}
	}
}
