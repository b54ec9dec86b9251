/*
 * Emits load and save code for a property by routing values through static ValueFromDS and
 * ValueToDS methods on the runtime type of the field value attribute. Load reads the external name
 * from a serInfo variable into the _fld field and, for classes, a second read into the _org field.
 * Save hands serInfo.SetValue the converted current value, the converted _org value (or _fld
 * again) and the attribute's persist type. Other phases go to the base generator.
 */
using System;
using System.CodeDom;

namespace Norrinex.ORMapper.Base.Generator
{


	public class PropertyGen : PropertyGenerator
	{
		public PropertyGen(FieldValueAttribute faAttr, Type propertyType) : base(faAttr)
		{
			// The given property type is kept as a CodeTypeReference in propertyType2.
			this.propertyType2 = new CodeTypeReference(propertyType);
		}

		#region DEFINES LOAD SAVE LINK

		public override void InitializePhase(GeneratorPhase phase, IGenerateReport report)
		{
			if (phase is DefineViewLoad)
			{
				this.GenLoadProperty((DefineViewLoad) phase);
				return ;
			}
			else if (phase is DefineViewSave)
			{
				this.GenSaveProperty((DefineViewSave) phase);
				return;
			}
			// Called base to allow commands and verify method to be done
			base.InitializePhase (phase, report);
		}

		#endregion DEFINES LOAD SAVE LINK

		#region VIEW LOAD SAVE

		protected void GenLoadProperty(DefineViewLoad dvl)
		{
			CodeVariableReferenceExpression serInfoGet = new CodeVariableReferenceExpression("serInfo");

			CodeAssignStatement codeAssign = new CodeAssignStatement();
			codeAssign.Left = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), MakeName("_fld"));
			// The call is bound against fvAttr's runtime type, so that class must declare a static
			// ValueFromDS taking the object GetValue returns, as
			// GuidValueAttribute.ValueFromDS(object) does.
			codeAssign.Right = 
				new CodeMethodInvokeExpression(
				new CodeTypeReferenceExpression(fvAttr.GetType()), "ValueFromDS", 
				new CodeMethodInvokeExpression(
				serInfoGet, "GetValue", 
				new CodePrimitiveExpression(MakeExternalName()),
				new CodePrimitiveExpression(false)));

			dvl.LoadMethod.Statements.Add(codeAssign);
			// Only class targets get the _org field; its read passes true to GetValue where the
			// _fld read passes false.
			if (dvl.IsClass)
			{
				codeAssign = new CodeAssignStatement();
				codeAssign.Left = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), MakeName("_org"));
				codeAssign.Right = 
					new CodeMethodInvokeExpression(
					new CodeTypeReferenceExpression(fvAttr.GetType()), "ValueFromDS", 
					new CodeMethodInvokeExpression(
					serInfoGet, "GetValue", 
					new CodePrimitiveExpression(MakeExternalName()),
					new CodePrimitiveExpression(true)));

				dvl.LoadMethod.Statements.Add(codeAssign);

			}
		}

		protected void GenSaveProperty(DefineViewSave dvs)
		{
			CodeVariableReferenceExpression serInfo = new CodeVariableReferenceExpression("serInfo");
			// SetValue gets the external name, this, the converted current value, the converted
			// original value and the persist type, in that order.
			CodeMethodInvokeExpression mie = new CodeMethodInvokeExpression(serInfo, "SetValue",
				new CodePrimitiveExpression(MakeExternalName()), 
				new CodeThisReferenceExpression(),
				new CodeMethodInvokeExpression(
					new CodeTypeReferenceExpression(fvAttr.GetType()), "ValueToDS",
					new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), MakeName("_fld"))),
				new CodeMethodInvokeExpression(
					new CodeTypeReferenceExpression(fvAttr.GetType()), "ValueToDS",
					new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), 
					dvs.IsClass ? MakeName("_org") : MakeName("_fld"))),
				new CodeTypeOfExpression(this.fvAttr.GetPersistType())
				);
			dvs.SaveMethod.Statements.Add(new CodeExpressionStatement(mie));
		}

		#endregion VIEW LOAD SAVE

		#region QUERIES

		/// <summary>
		/// Return the type reference to the KeyType of the property.
		/// </summary>
		/// <returns></returns>
		public override CodeTypeReference KeyType()
		{
			return this.GetPropertyReference();  
		}

		#endregion QUERIES

	}
}
