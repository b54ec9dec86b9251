/*
 * Generates through CodeDom a relation property on a persistent class: a nested list class derived
 * from Relation<Target>, a backing field, and a read-only property over that field.
 * InitializePhase dispatches by phase, and only DefinePropertyPhase and DefineViewLoad emit code
 * here. SetRelationInfo has to run before DefinePropertyPhase, because targetClass is set only
 * there and GenRelation uses it both as the generic argument and as the prefix of the FK__ key
 * class.
 */
using System;
using System.CodeDom;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Base.Generator;

namespace Norrinex.ORMapper.CodeGen
{
	/// <summary>
	/// Generates a relation property: the list of child objects whose link (ChildLinkProperty)
	/// points to this object. The list class Relation__Name is nested in the generated class,
	/// loaded on demand through the child's foreign key FK__link.
	/// </summary>
	public class RelationPropertyGenerator : PropertyGenerator, IInitRelationGenerator
	{
		/// <summary>
		/// Full name of the child class; it stays null until SetRelationInfo is called.
		/// </summary>
		protected string targetClass;
		/// <summary>
		/// The child's link property that points back to this object; it is passed as a string to
		/// the relation constructor and appended to FK__ to name the key class.
		/// </summary>
		protected string fromField;

		public RelationPropertyGenerator(RelationToAttribute fvAttr) : base(fvAttr)
		{
			fromField = fvAttr.ChildLinkProperty;
		}

		/// <summary>
		/// Also writes fromField back into the attribute, so that the generator and the attribute
		/// hold the same link name afterwards.
		/// </summary>
		public void SetRelationInfo(string targetClassName, string fromField)
		{
			this.targetClass = targetClassName;
			this.fromField = fromField;
			((RelationToAttribute)fvAttr).ChildLinkProperty = fromField;
		}

		public override void InitializePhase(GeneratorPhase phase, IGenerateReport report)
		{
			if (phase is DefinePropertyPhase)
			{
				GenRelation((DefinePropertyPhase)phase);
				return;
			}
			// The generated load method replaces the field with a new relation whose fLoaded is
			// false, so a list left from an earlier load is not kept.
			if (phase is DefineViewLoad)
			{
				((DefineViewLoad)phase).LoadMethod.Statements.Add(new CodeAssignStatement(FieldRef(), NewRelation()));
				return;
			}
			// These phases return without emitting anything, so the base handling never sees the
			// relation.
			if (phase is DefineViewSave || phase is DefineCopyState || phase is DefineQueryGetResult)
				return;
			base.InitializePhase(phase, report);
		}

		private string RelationClass
		{
			get { return MakeName("Relation"); }
		}

		private CodeFieldReferenceExpression FieldRef()
		{
			return new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), MakeName("_fld"));
		}

		private CodeObjectCreateExpression NewRelation()
		{
			// Emitted as new Relation__Name(this, "fromField", false), so the list starts out
			// unloaded.
			return new CodeObjectCreateExpression(RelationClass, new CodeThisReferenceExpression(),
				new CodePrimitiveExpression(fromField), new CodePrimitiveExpression(false));
		}

		protected void GenRelation(DefinePropertyPhase dvp)
		{
			// public class Relation__Name : Relation<Target>
			CodeTypeDeclaration rel = new CodeTypeDeclaration(RelationClass);
			rel.BaseTypes.Add(new CodeTypeReference("Norrinex.ORMapper.Base.Relation", new CodeTypeReference(targetClass)));
			// The nested class only forwards parent, link property and loaded flag to the Relation
			// base constructor.
			CodeConstructor ctor = new CodeConstructor();
			ctor.Attributes = MemberAttributes.Public;
			ctor.Parameters.Add(new CodeParameterDeclarationExpression(typeof(IOdbClass), "parent"));
			ctor.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "linkProperty"));
			ctor.Parameters.Add(new CodeParameterDeclarationExpression(typeof(bool), "fLoaded"));
			ctor.BaseConstructorArgs.Add(new CodeVariableReferenceExpression("parent"));
			ctor.BaseConstructorArgs.Add(new CodeVariableReferenceExpression("linkProperty"));
			ctor.BaseConstructorArgs.Add(new CodeVariableReferenceExpression("fLoaded"));
			rel.Members.Add(ctor);
			dvp.TypeDeclaration.Members.Add(rel);

			dvp.TypeDeclaration.Members.Add(new CodeMemberField(RelationClass, MakeName("_fld")));

			prop = new CodeMemberProperty();
			dvp.TypeDeclaration.Members.Add(prop);
			prop.Name = MakeName(null);
			prop.Type = new CodeTypeReference(RelationClass);
			GenAttributes(dvp);
			prop.Attributes = memberAttr;
			// There is no setter: the field is assigned only inside the generated class, and
			// callers change the list's contents, not the list object.
			prop.HasSet = false;

			// Lazy creation on first read, so a class that never touches the relation builds no
			// list.
			CodeConditionStatement isNull = new CodeConditionStatement(
				new CodeBinaryOperatorExpression(FieldRef(), CodeBinaryOperatorType.IdentityEquality, new CodePrimitiveExpression(null)),
				new CodeAssignStatement(FieldRef(), NewRelation()));
			prop.GetStatements.Add(isNull);
			// Refresh from the child's foreign key that equals the primary key of this object
			prop.GetStatements.Add(new CodeMethodInvokeExpression(FieldRef(), "DoAutoRefresh",
				new CodeObjectCreateExpression(targetClass + ".FK__" + fromField,
					new CodeMethodInvokeExpression(
						new CodeCastExpression(typeof(IOdbClass), new CodeThisReferenceExpression()), "GetPrimaryKey"))));
			// The generated getter reads: if (_fld == null) _fld = new Relation__Name(...);
			// _fld.DoAutoRefresh(new Target.FK__link(((IOdbClass)this).GetPrimaryKey())); return
			// _fld. DoAutoRefresh is therefore called on every read.
			prop.GetStatements.Add(new CodeMethodReturnStatement(FieldRef()));
		}
	}
}
