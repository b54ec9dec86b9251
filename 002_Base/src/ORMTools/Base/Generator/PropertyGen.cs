/*
 * Generates the load, save and key-access code for value-type properties. Values pass through
 * static conversion methods on the field attribute's own type, and the property type can be
 * wrapped in System.Nullable. It takes over the view-load and view-save phases from
 * PropertyGenerator and hands every other phase to the base class. When the property is nullable,
 * the key-related expressions read the generated field through its Value and HasValue members.
 */
using System;
using System.CodeDom;
using System.Data;
using Norrinex.ORMapper.Base;

namespace Norrinex.ORMapper.Base.Generator
{
	/// <summary>
	/// Summary description for PropertyGenVT.
	/// </summary>
	public class PropertyGenVT : PropertyGenerator
	{
		/// <summary>
		/// When true, the generated property and its fields are typed as System.Nullable of the
		/// value type, and loading calls NullableValueFromDS instead of ValueFromDS.
		/// </summary>
		protected bool propertyNullable;

		/// <summary>
		/// Сценарий вызова для порождения кода.
		/// </summary> 
		public PropertyGenVT(FieldValueAttribute faAttr,Type propertyType,bool fNullable)
            : base(faAttr)
		{
			// Stores the bare value type; the Nullable wrapping is added on demand by
			// GetPropertyReference, so query parameters built by the base class keep the unwrapped
			// type.
			this.propertyType2 = new CodeTypeReference(propertyType);
			this.propertyNullable = fNullable;
		}

		/// <summary>
		/// Initialze generator/
		/// </summary>
		/// <param name="phase"></param>
		public override void InitializePhase(GeneratorPhase phase,IGenerateReport report)
		{
			// These phases are caught before the base call, and the return stops the base class
			// from also emitting its own cast-based load or save code for the same property.
			if(phase is DefineViewLoad)
			{
				GenLoadProperty((DefineViewLoad)phase);
				return;
			}
			if(phase is DefineViewSave)
			{
				GenSaveProperty((DefineViewSave)phase);
				return;
			}

			base.InitializePhase (phase,report);
		}

		protected void GenLoadProperty(DefineViewLoad dvl)
		{			
			CodeVariableReferenceExpression serInfo = new CodeVariableReferenceExpression("serInfo");
			CodeAssignStatement st = new CodeAssignStatement();
			st.Left = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(),MakeName("_fld"));
			// Emits roughly this._fld__Name = AttrType.ValueFromDS(serInfo.GetValue("Column",
			// false)), so the attribute type's static converter turns the stored object into the
			// field's value type.
			st.Right= new CodeMethodInvokeExpression(
				new CodeTypeReferenceExpression(fvAttr.GetType()),
				propertyNullable ? "NullableValueFromDS":"ValueFromDS",
				new CodeMethodInvokeExpression(serInfo,"GetValue",new CodePrimitiveExpression(MakeExternalName()),new CodePrimitiveExpression(false)));					
			dvl.LoadMethod.Statements.Add(st);
			// Only class targets get the _org field, so only they get the second read, which
			// differs from the first only in the true flag passed to GetValue.
			if(dvl.IsClass)
			{
				st = new CodeAssignStatement();
				st.Left = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(),MakeName("_org"));
				st.Right = new CodeMethodInvokeExpression(
					new CodeTypeReferenceExpression(fvAttr.GetType()),// объект, методы которого вызываются
					propertyNullable ? "NullableValueFromDS":"ValueFromDS",//имя метода
					new CodeMethodInvokeExpression(serInfo,"GetValue",new CodePrimitiveExpression(MakeExternalName()),new CodePrimitiveExpression(true)));
				dvl.LoadMethod.Statements.Add(st);

			}				

		}
		
		/// <summary>
		/// Сгенерировать код для сохранения данных из DataSet
		/// </summary>
		protected void GenSaveProperty(DefineViewSave dvs)
		{
			CodeVariableReferenceExpression serInfo = new CodeVariableReferenceExpression("serInfo");
			// Both the current and the original value go through the attribute type's static
			// ValueToDS before SetValue; non-class targets have no _org field and pass _fld twice.
			CodeMethodInvokeExpression st = new CodeMethodInvokeExpression(serInfo,"SetValue",
				new CodePrimitiveExpression(MakeExternalName()),
				new CodeThisReferenceExpression(),
				new CodeMethodInvokeExpression(new CodeTypeReferenceExpression(fvAttr.GetType()),"ValueToDS",
					new CodeFieldReferenceExpression(new CodeThisReferenceExpression(),MakeName("_fld"))),
				new CodeMethodInvokeExpression(new CodeTypeReferenceExpression(fvAttr.GetType()),"ValueToDS",
					new CodeFieldReferenceExpression(new CodeThisReferenceExpression(),dvs.IsClass ? MakeName("_org") : MakeName("_fld"))),
				new CodeTypeOfExpression(fvAttr.GetPersistType()));
			dvs.SaveMethod.Statements.Add(new CodeExpressionStatement(st));
		}

		protected override CodeTypeReference GetPropertyReference()
		{
			// For example, an int property marked nullable yields System.Nullable<int>, which is
			// the type used for both the property and its backing fields.
			if(propertyNullable)
				return new CodeTypeReference("System.Nullable",propertyType2);
			else
				return propertyType2;
		}

		public override CodeTypeReference KeyType()
		{
			return GetPropertyReference();
		}

		public override CodeExpression GenGetKeyValue()
		{
			// For a nullable property the key is read as _fld__Name.Value, giving the unwrapped
			// value the key type expects.
			if(propertyNullable)
				return new CodePropertyReferenceExpression(new CodeFieldReferenceExpression(new CodeThisReferenceExpression(),MakeName("_fld")),"Value");
			else
				return base.GenGetKeyValue();
		}

		public override CodeExpression GenKeyValueIsNull()
		{
			// Emits _fld__Name.HasValue == false for nullable properties instead of comparing the
			// field against a default value.
			if(propertyNullable)
				return new CodeBinaryOperatorExpression(
					new CodePropertyReferenceExpression(new CodeFieldReferenceExpression(new CodeThisReferenceExpression(),MakeName("_fld")),"HasValue"),
					CodeBinaryOperatorType.ValueEquality,
					new CodePrimitiveExpression(false)
				);
			else
				return base.GenKeyValueIsNull();
		}
	}
}
