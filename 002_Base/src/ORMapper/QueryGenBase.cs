/*
 * Generates CodeDOM source for a query class described by a QueryProcedureAttribute, under a
 * phase-driven generator. Init must run before the DefineClassPhase reaches InitializePhase,
 * because Generate reads the class name, the item name and the provider set there. Generate builds
 * a partial class that derives from QueryProcedure of the item type, plus a toolbox companion
 * class and, when the attribute asks for one, a web binder class. ChildGenerationPhases then
 * queues property, save and GetResults phases that all target that same class declaration.
 * GetResults is built in two halves: InitializePhase declares a local query, and FinalizePhase
 * appends LoadAll and the return.
 */
using System;
using System.Reflection;
using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.CodeDom.Compiler;
using System.Data;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Drawing.Text;
using System.Windows.Forms;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Base.Generator;

namespace Norrinex.ORMapper.Base.Generator
{
	public class QueryGenBase : GeneratorBase{
		
		// input
		private string comment;
	
		// output
		CodeTypeDeclaration classDecl;
		/// <summary>
		/// Extra attributes collected through the CustomAttributes property; GenAttributes emits
		/// them after the QueryProcedure attribute and before ToolboxItem(false).
		/// </summary>
		private GenAttributeCollection customAttributes;
	
		
		// Input from Table iterator
		protected QueryProcedureAttribute objectAttr;
		private List<PropertyGenerator> properties;
		string className;
		string itemClassName;
		CodeDomProvider dom;
	
		public QueryGenBase(QueryProcedureAttribute objectAttr)
		{
			this.objectAttr = objectAttr;
			this.customAttributes = new GenAttributeCollection();
		}

		/// <summary>
		/// Must be called before Generate. className names the generated class and is the stem of
		/// the _WB and _TB companion types; itemClassName is the generic argument of the base class
		/// and the type CreateInstance builds.
		/// </summary>
		public void Init(string className, string itemClassName, CodeDomProvider dom)
		{
			this.className = className;
			this.itemClassName = itemClassName;
			this.dom = dom;
		}
		
		public string Comment
		{
			get{ return this.comment;}
			set{ this.comment = value;}
		}

		
		/// <summary>
		/// Phases are matched by runtime type, in the order written; any phase this generator does
		/// not handle goes to the base class.
		/// </summary>
		public override void InitializePhase(GeneratorPhase phase, IGenerateReport report)
		{
			if(phase is DefineClassPhase)
			{
				this.Generate((DefineClassPhase)phase);
			}
			else if(phase is DefineViewSave)
			{
				this.ImplementSaveDS((DefineViewSave)phase);
			}
			else if(phase is DefineQueryGetResult)
			{
				this.GetStaticExecute((DefineQueryGetResult)phase);
			}
			else 
			{
				base.InitializePhase (phase, report);
			}
		}

		/// <summary>
		/// Only DefineQueryGetResult gets finishing work here: it completes the GetResults method
		/// that InitializePhase started, so that method has no return statement until this runs.
		/// </summary>
		public override void FinalizePhase(GeneratorPhase phase, IGenerateReport report)
		{
			if(phase is DefineQueryGetResult)
			{
				this.GetStaticExecute2((DefineQueryGetResult)phase);
			}
			else
			{
				base.FinalizePhase (phase, report);
			}
		}
		
		/// <summary>
		/// Relies on Generate having already created classDecl for this DefineClassPhase; otherwise
		/// each child phase would carry a null TypeDeclaration. All three phases share the class
		/// phase's DomCompiler.
		/// </summary>
		public override List<GeneratorPhase> ChildGenerationPhases(GeneratorPhase phase, IGenerateReport report)
		{
			List<GeneratorPhase> phases = base.ChildGenerationPhases (phase, report);
			if(phase is DefineClassPhase)
			{
				DefineClassPhase dcp = (DefineClassPhase) phase;
				DefinePropertyPhase dp = new DefinePropertyPhase();
				dp.DomCompiler = dcp.DomCompiler;
				dp.TypeDeclaration = this.classDecl;
				dp.IsQuery = true;
				phases.Add(dp);
				
				DefineViewSave dtps = new DefineViewSave();
				dtps.DomCompiler = dcp.DomCompiler;
				dtps.TypeDeclaration = this.classDecl;
				phases.Add(dtps);
				
				DefineQueryGetResult dqsr = new DefineQueryGetResult();
				dqsr.DomCompiler = dcp.DomCompiler;
				dqsr.TypeDeclaration = this.classDecl;
				phases.Add(dqsr);

			}
			return phases;
		}

        /// <summary>
        /// The class is added to the namespace first, then filled with a constructor, a comment and
        /// attributes. The toolbox class is always added; the web binder only when GenWebBinder
        /// returns one. For example, className "OrderQuery" and itemClassName "Order" produce
        /// "public partial class OrderQuery : QueryProcedure&lt;Order&gt;", then OrderQuery_TB and,
        /// optionally, OrderQuery_WB.
        /// </summary>
        public virtual void Generate(DefineClassPhase dcp)
		{
			this.classDecl = new CodeTypeDeclaration(className);
			this.classDecl.IsPartial =true;			

			this.classDecl.BaseTypes.Add(new CodeTypeReference("Norrinex.ORMapper.Base.QueryProcedure", new CodeTypeReference(itemClassName)));
			dcp.CNamespace.Types.Add(this.classDecl);

			this.GenContructor();

			this.GenComment();
			this.GenAttributes();
			CodeTypeDeclaration wb = this.GenWebBinder();
			CodeTypeDeclaration tb = this.GenToolboxClass();
			dcp.CNamespace.Types.Add(tb);
			if(wb != null)
			{
				dcp.CNamespace.Types.Add(wb);
			}
		}

		/// <summary>
		/// Returns null when the WebBinder flag is off. Otherwise builds className_WB, which
		/// derives from WebQuery, uses WebQueryDesigner as its designer, and carries toolbox
		/// markup.
		/// </summary>
		protected virtual CodeTypeDeclaration GenWebBinder()
		{
			if(!objectAttr.WebBinder)
			{
				return null;
			}
			else
			{
				CodeTypeDeclaration wb;
				wb = new CodeTypeDeclaration (className+"_WB");
				wb.BaseTypes.Add(new CodeTypeReference(typeof(Norrinex.ORMapper.WebBinding.WebQuery)));
				wb.TypeAttributes = TypeAttributes.Public;

				CodeAttributeDeclaration attr = 
					new CodeAttributeDeclaration(new CodeTypeReference(typeof(System.ComponentModel.DesignerAttribute)));
				attr.Arguments.Add(new CodeAttributeArgument(
					new CodeTypeOfExpression(typeof(Norrinex.ORMapper.WebBinding.Design.WebQueryDesigner))));
				attr.Arguments.Add(new CodeAttributeArgument(
					new CodeTypeOfExpression(typeof(IDesigner))));
				wb.CustomAttributes.Add(attr);
				attr = new CodeAttributeDeclaration(new CodeTypeReference(typeof(System.Web.UI.ToolboxDataAttribute)));
				attr.Arguments.Add(new CodeAttributeArgument(
					new CodePrimitiveExpression("<{0}:" + className + "_WB runat=server></{0}:" + className + "_WB>")));
				wb.CustomAttributes.Add(attr);
		
				// Emits a protected override of CreateInstance that returns a new instance of the
				// item class, typed as IOdbView.
				CodeMemberMethod constructor = new CodeMemberMethod();
				constructor.Name = "CreateInstance";
				constructor.ReturnType = new CodeTypeReference(typeof(IOdbView));
				constructor.Attributes = MemberAttributes.Override | MemberAttributes.Family;
				constructor.Statements.Add(
					new CodeMethodReturnStatement(
						new CodeObjectCreateExpression(
							new CodeTypeReference(itemClassName))));
				wb.Members.Add(constructor);
				// A typed wrapper over the inherited BaseQuery, hidden from the property browser:
				// the getter casts BaseQuery to the query class and the setter assigns the value
				// through unchanged.
				CodeMemberProperty queryProp = new CodeMemberProperty();
				queryProp.Name = "Query";
				queryProp.Attributes = MemberAttributes.Public | MemberAttributes.Final;
				queryProp.Type = new CodeTypeReference(className);
				attr = new CodeAttributeDeclaration(new CodeTypeReference(typeof(System.ComponentModel.BrowsableAttribute)));
				attr.Arguments.Add(new CodeAttributeArgument(new CodePrimitiveExpression(false)));
				queryProp.CustomAttributes.Add(attr);
			
				queryProp.GetStatements.Add(
					new CodeMethodReturnStatement(
						new CodeCastExpression(
							new CodeTypeReference(className),
							new CodePropertyReferenceExpression(
								new CodeThisReferenceExpression(),
								"BaseQuery"))));
			
				queryProp.SetStatements.Add(
					new CodeAssignStatement(
						new CodePropertyReferenceExpression(
							new CodeThisReferenceExpression(),
							"BaseQuery"),
						new CodeArgumentReferenceExpression("value")));
				wb.Members.Add(queryProp);
				
				return wb;
			}
		}

		public CodeTypeDeclaration ClassDecl{
			get{ return this.classDecl;}
		}
		
		public GenAttributeCollection CustomAttributes
		{
			get
			{
				return this.customAttributes;
			}
		}
	
		/// <summary>
		/// The query name goes in without an argument name and ProcedureName is always written. The
		/// other arguments appear only when they differ from their defaults: boolean flags only
		/// when true, OrderBy and Group only when non-null, MaxRows only when above zero. So
		/// MaxRows 0 is omitted, while 50 becomes MaxRows=50. The class then gets
		/// ToolboxItem(false); the _TB class carries its own toolbox attribute.
		/// </summary>
		protected virtual void GenAttributes()
		{
			CodeAttributeDeclaration attr = new CodeAttributeDeclaration();
			attr.Name = typeof(QueryProcedureAttribute).FullName;
			this.classDecl.CustomAttributes.Add(attr);
			GenAttributeBase.AddAttribute(attr, null, this.objectAttr.QueryName);
			GenAttributeBase.AddAttribute(attr, "ProcedureName", this.objectAttr.ProcedureName);
			if(objectAttr.ManualUpgrade)
			{
				GenAttributeBase.AddAttribute(attr, "ManualUpgrade", this.objectAttr.ManualUpgrade);
			}
			if(objectAttr.OrderBy != null)
			{
				GenAttributeBase.AddAttribute(attr, "OrderBy", this.objectAttr.OrderBy);
			}

			if (objectAttr.MaxRows > 0)
			{
				GenAttributeBase.AddAttribute(attr, "MaxRows", objectAttr.MaxRows);
			}

			if(this.objectAttr.History)
			{
				GenAttributeBase.AddAttribute(attr, "History", this.objectAttr.History);
			}			

			if(this.objectAttr.WebBinder)
			{
				GenAttributeBase.AddAttribute(attr, "WebBinder", this.objectAttr.WebBinder);
			}
			if (objectAttr.Group != null)
			{
				GenAttributeBase.AddAttribute(attr, "Group", this.objectAttr.Group);
			}

			if(this.objectAttr.NoProcedure)
			{
				GenAttributeBase.AddAttribute(attr, "NoProcedure", this.objectAttr.NoProcedure);
			}			


			this.customAttributes.GenAttributes(this.classDecl.CustomAttributes);

			attr = new CodeAttributeDeclaration();
			attr.Name = typeof(ToolboxItemAttribute).FullName;
			attr.Arguments.Add(new CodeAttributeArgument(new CodePrimitiveExpression(false)));

			this.classDecl.CustomAttributes.Add(attr);
		}
		
		/// <summary>
		/// Builds className_TB, deriving from Designer.Query and tagged with QueryToolBoxItem. Its
		/// ActualType override returns typeof the generated query class.
		/// </summary>
		protected virtual CodeTypeDeclaration GenToolboxClass()
		{
			CodeTypeDeclaration tb;
			tb = new CodeTypeDeclaration (className+"_TB");
			tb.BaseTypes.Add(new CodeTypeReference(typeof(Norrinex.ORMapper.Base.Designer.Query)));
			tb.TypeAttributes = TypeAttributes.Public;

			CodeAttributeDeclaration attr = 
				new CodeAttributeDeclaration(new CodeTypeReference(typeof(System.ComponentModel.ToolboxItemAttribute)));
			attr.Arguments.Add(new CodeAttributeArgument(
				new CodeTypeOfExpression(typeof(Norrinex.ORMapper.Base.Designer.QueryToolBoxItem))));
			tb.CustomAttributes.Add(attr);
					
			CodeMemberMethod constructor = new CodeMemberMethod();
			constructor.Name = "ActualType";
			constructor.ReturnType = new CodeTypeReference(typeof(Type));
			constructor.Attributes = MemberAttributes.Public | MemberAttributes.Override;
			constructor.Statements.Add(
				new CodeMethodReturnStatement(
					new CodeTypeOfExpression(
						new CodeTypeReference(className))));
			tb.Members.Add(constructor);
			return tb;
		}

		/// <summary>
		/// Emits a public parameterless constructor.
		/// </summary>
		protected virtual void GenContructor()
		{
			CodeConstructor con = new CodeConstructor();
			con.Attributes = MemberAttributes.Public;
			this.classDecl.Members.Add(con);
		}

		/// <summary>
		/// Emits an nn_SaveQueryData override whose only statement forwards serInfo to the base. It
		/// is handed to the phase as SaveMethod, where other generators working on that phase can
		/// reach it.
		/// </summary>
		protected virtual void ImplementSaveDS(DefineViewSave dqs)
		{
			CodeMemberMethod m = new CodeMemberMethod();
			this.classDecl.Members.Add(m);
			m.Name = "nn_SaveQueryData";
			m.Parameters.Add(new CodeParameterDeclarationExpression(new CodeTypeReference(typeof(OdbQuerySerialization)), "serInfo"));
			m.Attributes= MemberAttributes.Family|MemberAttributes.Override;
			m.Statements.Add(new CodeMethodInvokeExpression(
				new CodeBaseReferenceExpression(), 
				"nn_SaveQueryData",
				new CodeVariableReferenceExpression("serInfo")));
			dqs.SaveMethod = m;
		}

		/// <summary>
		/// First half of the static GetResults: adds the method to the phase's type, records it on
		/// dqgr, and declares a local "query" as a new instance of the generated class.
		/// </summary>
		protected void GetStaticExecute(DefineQueryGetResult dqgr)
		{
			CodeMemberMethod m = new CodeMemberMethod();
			dqgr.TypeDeclaration.Members.Add(m);
			dqgr.GetResultsMethod = m;
			m.Attributes= MemberAttributes.Public|MemberAttributes.Static;
			m.ReturnType = new CodeTypeReference(this.classDecl.Name);
			m.Name = "GetResults";
			m.Statements.Add(
				new CodeVariableDeclarationStatement(
					new CodeTypeReference(this.classDecl.Name), 
					"query",
					new CodeObjectCreateExpression(new CodeTypeReference(this.classDecl.Name))));
		}

		/// <summary>
		/// Depends on GetStaticExecute having set GetResultsMethod and declared "query". The
		/// finished method is: OrderQuery query = new OrderQuery(); any statements added in
		/// between; query.LoadAll(); return query;.
		/// </summary>
		protected void GetStaticExecute2(DefineQueryGetResult dqgr)
		{
			dqgr.GetResultsMethod.Statements.Add(new CodeMethodInvokeExpression(
				new CodeVariableReferenceExpression("query"),
				"LoadAll"));
			dqgr.GetResultsMethod.Statements.Add(new CodeMethodReturnStatement(new CodeVariableReferenceExpression("query")));										  
		}

		/// <summary>
		/// A null or empty comment adds nothing; otherwise the text becomes a documentation comment
		/// on the class, because the second argument is true.
		/// </summary>
		protected virtual void GenComment()
		{
			if(this.comment != null && this.comment.Length >0)
			{
				this.classDecl.Comments.Add(new CodeCommentStatement(this.comment, true));
			}
		}	
	}
}
