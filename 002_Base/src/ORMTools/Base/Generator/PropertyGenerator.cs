/*
 * Generates one persisted property of a mapped type in several passes, each started by a generator
 * phase given to InitializePhase. The property phase creates the CodeMemberProperty, its
 * attributes, its getter and setter, and the _fld__Name backing field, plus _org__Name for class
 * targets. The load, save, copy-state and query phases then add statements to methods owned by the
 * phase objects, and all of them use the same generated field names. Init must run before any
 * phase, because MakeName and MakeExternalName depend on the stored property name. Inside the
 * getter and setter, nested phases (BeforeReturnValue, BeforeSetValue, AfterSetValue,
 * BeforeSavePropertyValue) are started through GeneratePhase so that other code can add statements
 * at fixed points.
 */
using System;
using System.CodeDom;
using System.Data;
using System.Reflection;
using Norrinex.ORMapper.Base;
using System.Collections.Generic;

namespace Norrinex.ORMapper.Base.Generator
{
	/// <summary>
	/// Summary description for PropertyGen.
	/// </summary>
	public class PropertyGenerator : GeneratorBase
	{
		private string comment;
		private DBViewPropertyAttribute viewProperty;
		/// <summary>
		/// Not set by this class's constructor; subclasses such as PropertyGenVT fill it, and
		/// GetPropertyReference and query parameter declarations read it.
		/// </summary>
		protected CodeTypeReference propertyType2;
		protected FieldValueAttribute fvAttr;
		protected MemberAttributes memberAttr;
		protected NControlPropertyAttribute cpAttr;
		/// <summary>
		/// Null until GenProperty runs for the property phase, and AddAssignStatement and
		/// GenAttributes depend on it.
		/// </summary>
		protected CodeMemberProperty prop;
		private GenAttributeCollection customAttributes;
		private string propertyName;
		/// <summary>
		/// Each entry becomes one QueryConditionAttribute on the generated property; when this is
		/// null, none are added.
		/// </summary>
		protected QueryConditionAttribute[] conditions;

		/// <summary>
		/// Сценарий вызова для порождения кода.
		/// </summary> 
		public PropertyGenerator(FieldValueAttribute fvAttr)
		{
			this.fvAttr = fvAttr;
			customAttributes = new GenAttributeCollection();
		}

		/// <summary>
		/// Инициализация сценария.
		/// </summary>
		/// <param name="propertyName">Имя свойства.</param>
		/// <param name="cpAttr">Атрибут элемента управления.</param>
		/// <param name="memberAttr">Атрибуты порождаемого свойства.</param>
		public void Init(string propertyName,NControlPropertyAttribute cpAttr,MemberAttributes memberAttr)
		{
			this.propertyName = propertyName;
			this.cpAttr = cpAttr;
			this.memberAttr = memberAttr;
		}

		/// <summary>
		/// Defines query condition.
		/// </summary>
		public void InitConditions(QueryConditionAttribute[] conditions)
		{
			this.conditions=conditions;
		}

		/// <summary>
		/// Описание выходного объекта.
		/// </summary>
		/// <param name="dvp"></param>
		/// <param name="report"></param>
		protected void GenProperty(DefinePropertyPhase dvp,IGenerateReport report)
		{
			// The property is added to the type before it is filled in, so later steps and nested
			// phases work on the member that is already in the declaration.
			this.prop = new CodeMemberProperty();
			dvp.TypeDeclaration.Members.Add(prop);
			prop.Name = MakeName(null);
			prop.Type = this.GetPropertyReference();
			GenComment();
			GenAttributes(dvp);
			prop.Attributes= memberAttr;
			// The getter and setter are built before the backing fields are declared; both only
			// refer to the fields by name, so the generated code still compiles.
			GenGetSet(dvp,report);
			DefineFields(dvp);
		}

		protected void GenGetQueryResults(DefineQueryGetResult dqgr)
		{
			// The parameter takes the raw propertyType2, not the Nullable-wrapped type, and is
			// named p__Name; the following statement copies it into query.Name.
			dqgr.GetResultsMethod.Parameters.Add(new CodeParameterDeclarationExpression(this.propertyType2,this.MakeName("p")));

			dqgr.GetResultsMethod.Statements.Add(
				new CodeAssignStatement(
				new CodePropertyReferenceExpression(new CodeVariableReferenceExpression("query"),MakeName(null)),
				new CodeVariableReferenceExpression(MakeName("p"))
				)
				);			
		}

		/// <summary>
		/// Initialze generator/
		/// </summary>
		/// <param name="phase"></param>
		public override void InitializePhase(GeneratorPhase phase,IGenerateReport report)
		{
			// Each handled phase returns at once, so the base class never sees it.
			if(phase is DefinePropertyPhase)
			{
				GenProperty((DefinePropertyPhase)phase,report);
				return;
			}
			if(phase is DefineViewLoad)
			{
				GenLoadProperty((DefineViewLoad)phase);
				return;
			}
			if(phase is DefineViewSave)
			{
				GenSaveProperty((DefineViewSave)phase,report);
				return;
			}
			if(phase is DefineCopyState)
			{
				GenCopyState((DefineCopyState)phase);
				return;
			}
			if(phase is DefineQueryGetResult)
			{
				GenGetQueryResults((DefineQueryGetResult)phase);
				return;
			}
			// Unlike the cases above, this one does not return, so the AfterSetValue phase also
			// reaches the base class.
			if(phase is AfterSetValue)
				GenPropertyChangeNotification((AfterSetValue)phase);

			base.InitializePhase (phase,report);
		}


		/// <summary>
		/// Сгенерировать код для загрузки данных из DataSet
		/// </summary>
		protected void GenLoadProperty(DefineViewLoad dvl)
		{			
			CodeVariableReferenceExpression serInfo = new CodeVariableReferenceExpression("serInfo");
			CodeAssignStatement st = new CodeAssignStatement();
			st.Left = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(),MakeName("_fld"));
			st.Right= new CodeCastExpression(GetPropertyReference(),
				new CodeMethodInvokeExpression(serInfo,"GetValue",new CodePrimitiveExpression(MakeExternalName()),new CodePrimitiveExpression(false)));
			dvl.LoadMethod.Statements.Add(st);
			if(dvl.IsClass)
			{
				st = new CodeAssignStatement();
				st.Left = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(),MakeName("_org"));
				st.Right = new CodeCastExpression(GetPropertyReference(),
					new CodeMethodInvokeExpression(serInfo,"GetValue",new CodePrimitiveExpression(MakeExternalName()),new CodePrimitiveExpression(true)));
				dvl.LoadMethod.Statements.Add(st);
			}				
		}
		
		/// <summary>
		/// Сгенерировать код для сохранения данных из DataSet
		/// </summary>
		protected void GenSaveProperty(DefineViewSave dvs,IGenerateReport report)
		{
			// Runs first so that statements from hooks come before the SetValue call in the save
			// method.
			GeneratePhase(new BeforeSavePropertyValue(dvs),report);
			CodeVariableReferenceExpression serInfo = new CodeVariableReferenceExpression("serInfo");
			// Emits serInfo.SetValue("Column", this, current, original, typeof(PersistType));
			// without a cast or conversion, the fields are passed as they are.
			CodeMethodInvokeExpression st = new CodeMethodInvokeExpression(serInfo,"SetValue",
				new CodePrimitiveExpression(MakeExternalName()),
				new CodeThisReferenceExpression(),
				new CodeFieldReferenceExpression(new CodeThisReferenceExpression(),MakeName("_fld")),
				new CodeFieldReferenceExpression(new CodeThisReferenceExpression(),dvs.IsClass ? MakeName("_org") : MakeName("_fld")),
				new CodeTypeOfExpression(fvAttr.GetPersistType()));
			dvs.SaveMethod.Statements.Add(new CodeExpressionStatement(st));
		}

		protected void GenCopyState(DefineCopyState copy)
		{
			// Undo copies the _org snapshot back into _fld, while Copy takes a new snapshot from
			// _fld, so the two methods are inverses of each other.
			copy.UndoMethod.Statements.Add(new CodeAssignStatement(
				new CodeFieldReferenceExpression(new CodeThisReferenceExpression(),MakeName("_fld")),
				new CodeFieldReferenceExpression(new CodeThisReferenceExpression(),MakeName("_org"))));
			copy.CopyMethod.Statements.Add(new CodeAssignStatement(
				new CodeFieldReferenceExpression(new CodeThisReferenceExpression(),MakeName("_org")),
				new CodeFieldReferenceExpression(new CodeThisReferenceExpression(),MakeName("_fld"))));
		}

		public virtual CodeStatement CreateForeignKey(ViewGenBase genClass)
		{
			return null;			// not a foreign key
		}

		public virtual CodeTypeReference ForeignKeyType()
		{
			throw new NotImplementedException("Method must be overriden");
		}

		public virtual void AddAssignStatement(CodeStatement st)
		{
			// Needs GenProperty to have run already, because prop is null before that.
			prop.SetStatements.Add(st);
		}

		/// <summary>
		/// Comment property.
		/// </summary>
		public string Comment
		{
			get
			{
				return comment;
			}
			set
			{
				comment = value;
			}
		}

		/// <summary>
		/// Control types.
		/// </summary>
		public NControlPropertyTypes ControlType
		{
			get
			{
				// When there is no control attribute, ControlType is None and ControlOrdinal is 0.
				if(cpAttr==null) return NControlPropertyTypes.None;
				return cpAttr.ControlType;
			}
		}

		public int ControlOrdinal
		{
			get
			{
				if(cpAttr==null) return 0;
				return cpAttr.Ordinal;
			}
		}

		public GenAttributeCollection CustomAttributes
		{
			get
			{
				return customAttributes;
			}
		}
		public DBViewPropertyAttribute ViewProperty
		{
			get
			{
				return viewProperty;
			}
			set
			{
				viewProperty=value;
			}
		}

		public virtual CodeTypeReference KeyType()
		{
			return null;
		}

		public virtual CodeExpression GenKeyValueIsNull()
		{
			// Emits key == default(KeyType()), and because KeyType returns null here, subclasses
			// override it for a usable check.
			return new CodeBinaryOperatorExpression(
				GenGetKeyValue(),
				CodeBinaryOperatorType.ValueEquality,
				new CodeDefaultValueExpression(KeyType()));
		}

		public virtual CodeExpression GenGetKeyValue()
		{
			return new CodeFieldReferenceExpression(new CodeThisReferenceExpression(),MakeName("_fld"));
		}

		public virtual CodeExpression GenAssignKeyValue(CodeExpression keyValueExpression)
		{
			// Casts an incoming key expression to KeyType, for example (int)expr.
			return new CodeCastExpression(KeyType(),keyValueExpression);
		}

		#region Generating parts

		protected virtual void GenAttributes(DefinePropertyPhase dvp)
		{			
			// The field attribute always comes first; the control, condition and view attributes
			// are added only when present, and custom attributes are added last.
			prop.CustomAttributes.Add(GenFieldValueAttribute());
			if(cpAttr!=null)
				prop.CustomAttributes.Add(GenNControlValueAttribute());
			if(conditions!=null)
			{
				foreach(QueryConditionAttribute condition in conditions)
					prop.CustomAttributes.Add(GenQueryConditionAttribute(condition));
			}
			if(viewProperty!=null)
				prop.CustomAttributes.Add(this.GenDBViewAttribute());
			customAttributes.GenAttributes(prop.CustomAttributes);
		}

		protected CodeAttributeDeclaration GenDBViewAttribute()
		{
			CodeAttributeDeclaration res=new CodeAttributeDeclaration();
			res.Name=typeof(DBViewPropertyAttribute).FullName;
			// FromDatabaseClassRef is emitted as a type reference rather than a string value.
			GenAttributeBase.AddAttribute(res,"FromDatabaseClass",new CodeTypeReference(viewProperty.FromDatabaseClassRef));
			GenAttributeBase.AddAttribute(res,"Target",viewProperty.Target);
			GenAttributeBase.AddAttribute(res,"Grouped",viewProperty.Grouped);
			return res;
		}

		protected virtual CodeAttributeDeclaration GenQueryConditionAttribute(QueryConditionAttribute condition)
		{
			CodeAttributeDeclaration res = new CodeAttributeDeclaration();
			res.Name = typeof(QueryConditionAttribute).FullName;
			// The condition text is added with a null name, while the other three values are named
			// arguments.
			GenAttributeBase.AddAttribute(res,null,condition.Condition);
			GenAttributeBase.AddAttribute(res,"ConditionSet",condition.ConditionSet);
			GenAttributeBase.AddAttribute(res,"ConditionField",condition.ConditionField);
			GenAttributeBase.AddAttribute(res,"Optional",condition.Optional);
			return res;
		}

		protected void GenGetSet(DefinePropertyPhase dvp,IGenerateReport report)
		{
			// Hooks can add getter statements before the return, which always hands back
			// _fld__Name.
			BeforeReturnValue brv = new BeforeReturnValue(dvp);
			brv.CodeProperty=prop;
			GeneratePhase(brv,report);
            prop.GetStatements.Add(
				new CodeMethodReturnStatement(
				new CodeFieldReferenceExpression(new CodeThisReferenceExpression(),MakeName("_fld"))));			
			// Class targets call a helper with the property name, the old field value and the new
			// value before anything else in the setter; the CP variant is chosen when a control
			// attribute exists.
			if(dvp.IsClass)
			{
				if(cpAttr!=null)
					prop.SetStatements.Add(ViewGenBase.RefObjHelperInvoke(
						"CheckCPAssign",
                        new CodeThisReferenceExpression(),
						new CodePrimitiveExpression(prop.Name),
						new CodeFieldReferenceExpression(new CodeThisReferenceExpression(),MakeName("_fld")),
						new CodePropertySetValueReferenceExpression()));
				else
					prop.SetStatements.Add(ViewGenBase.RefObjHelperInvoke(
						"CheckAssign",
						new CodeThisReferenceExpression(),
						new CodePrimitiveExpression(prop.Name),
						new CodeFieldReferenceExpression(new CodeThisReferenceExpression(),MakeName("_fld")),
						new CodePropertySetValueReferenceExpression()));
			}				
			// Hook statements land between the check call and the field assignment.
			BeforeSetValue bsv = new BeforeSetValue(dvp);
			bsv.CodeProperty = prop;
			GeneratePhase(bsv,report);
			prop.SetStatements.Add(new CodeAssignStatement(
                new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), MakeName("_fld")),
				new CodePropertySetValueReferenceExpression()));
			// Only class targets get the after-set phase; InitializePhase answers that phase with
			// GenPropertyChangeNotification.
			if(dvp.IsClass)
			{
				AfterSetValue asv = new AfterSetValue(dvp);
				asv.CodeProperty = prop;
				GeneratePhase(asv,report);
			}
		}

		protected void GenPropertyChangeNotification(AfterSetValue asv)
		{
			List<string> names=new List<string>();
			names.Add(propertyName);
			// For example, a property Amount with DependancyProperties "Total, Tax" emits
			// FirePropertyChanged calls for "Amount", "Total" and "Tax", in that order; with a
			// trailing comma, an empty name is also added.
			if(!string.IsNullOrEmpty(fvAttr.DependancyProperties))
			{
				foreach(string name in fvAttr.DependancyProperties.Split(','))
					names.Add(name.Trim());
			}
			foreach(string name in names)
				asv.CodeProperty.SetStatements.Add(
					new CodeMethodInvokeExpression(new CodeThisReferenceExpression(),
						"FirePropertyChanged",new CodePrimitiveExpression(name)));
		}

        #endregion

        #region Protected methods (abstract for VT property)

        protected virtual CodeAttributeDeclaration GenFieldValueAttribute()
		{
			CodeAttributeDeclaration cad = new CodeAttributeDeclaration();
			cad.Name = fvAttr.GetType().FullName;
			// Copies every public property that has a setter, with its current value, so the
			// generated attribute repeats the settings of this attribute instance.
			PropertyInfo[] pi = fvAttr.GetType().GetProperties();
			foreach(PropertyInfo f in pi)
			{
				if(f.GetSetMethod()!=null)
					GenAttributeBase.AddAttribute(cad,f.Name,f.GetValue(fvAttr,null));
			}
			FieldInfo[] fi = fvAttr.GetType().GetFields();
			foreach(FieldInfo f in fi)
			{
				// Constants and readonly fields are skipped because they cannot be set in an
				// attribute declaration; public fields such as DateValueAttribute's Format and
				// Mandatory are copied.
				if(!f.IsLiteral&&!f.IsInitOnly)
					GenAttributeBase.AddAttribute(cad,f.Name,f.GetValue(fvAttr));
			}
			return cad;
		}

		protected CodeAttributeDeclaration GenNControlValueAttribute()
		{
			CodeAttributeDeclaration res=new CodeAttributeDeclaration();
			res.Name=typeof(NControlPropertyAttribute).FullName;
			// The control type is emitted as a reference to a member of the NControlPropertyTypes
			// enum, named by NControlPropertyNames.
			res.Arguments.Add(new CodeAttributeArgument(new CodeFieldReferenceExpression(new CodeTypeReferenceExpression(new CodeTypeReference(typeof(NControlPropertyTypes))),NControlPropertyNames.Name(cpAttr.ControlType))));
			// An ordinal of zero or less is left out of the declaration.
			if(cpAttr.Ordinal>0)
				res.Arguments.Add(new CodeAttributeArgument("Ordinal",new CodePrimitiveExpression(cpAttr.Ordinal)));
			return res;
		}


		protected virtual void DefineFields(DefinePropertyPhase genInfo)
		{
			// Uses GetPropertyReference, so a nullable value-type property also gets
			// Nullable-typed fields.
			CodeMemberField fld = new CodeMemberField(GetPropertyReference(),MakeName("_fld"));
			genInfo.TypeDeclaration.Members.Add(fld);
			if(genInfo.IsClass)
			{
				CodeMemberField fldOrg = new CodeMemberField(GetPropertyReference(),MakeName("_org"));
				genInfo.TypeDeclaration.Members.Add(fldOrg);
			}
		}

		protected virtual CodeTypeReference GetPropertyReference()
		{
			return propertyType2;
		}

		#endregion

		#region Generating names

		/// <summary>
		/// Генерация комментариев в заголовке в описании свойства.
		/// </summary>
        protected virtual void GenComment()
		{
			// Emitted as a documentation comment, and only when the text is non-empty.
			if(comment!=null && comment.Length>0)
				prop.Comments.Add(new CodeCommentStatement(comment,true));
		}

		/// <summary>
		/// Сгенерить имя публичного свойства
		/// </summary>
		/// <returns></returns>
		public string MakeName(string prefix)
		{
			// For example, with propertyName "Amount", MakeName("_fld") gives "_fld__Amount" and
			// MakeName(null) gives "Amount".
			if(prefix!=null)
				return prefix + "__" + propertyName;
			else
				return propertyName;
		}

		public string MakeExternalName()
		{
			// The column or storage name used by load and save is the attribute's FieldName, or
			// the property name when FieldName is null.
			if(fvAttr.FieldName!=null)
				return fvAttr.FieldName;
			else
				return propertyName;
		}
		#endregion
	}
}
