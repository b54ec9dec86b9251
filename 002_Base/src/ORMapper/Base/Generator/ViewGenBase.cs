/*
 * Uses CodeDOM to build a partial class for one view described by an NViewAttribute, and
 * optionally a companion web-binder class, during a series of generator phases. The constructor
 * stores the attribute and Init supplies the class name, optional base class, optional
 * DataSourceAttribute and provider, all of which the phase handlers read later. InitializePhase
 * sends a DefineClassPhase to Generate, which creates nn_classDecl and adds the class-level
 * members. ChildGenerationPhases then queues property, load, loaded and save phases that all point
 * at that same declaration. The DataSource plumbing (explicit IOdbView members and helper fields)
 * is emitted only when dsAttr is set and baseClass is null; otherwise the generated hooks override
 * and call the base class.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using Norrinex.ORMapper.WebBinding;
using Norrinex.ORMapper.WebBinding.Design;
using System.Web.UI;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Generic;

namespace Norrinex.ORMapper.Base.Generator
{
   public class ViewGenBase : GeneratorBase
   {
      // fields
      private String comment;
      /// <summary>
      /// Created by Generate and filled by every Gen/Implement method; ChildGenerationPhases copies
      /// this reference into each child phase, so it is null there unless Generate has already run.
      /// </summary>
      protected CodeTypeDeclaration nn_classDecl;
      /// <summary>
      /// Extra attributes that callers add through CustomAttributes; GenAttributes writes them
      /// after the view attribute and before any DataSource attribute.
      /// </summary>
      protected GenAttributeCollection nn_customAttributes;
      protected NViewAttribute viewAttr;
      /// <summary>
      /// A non-null dsAttr combined with a null baseClass marks the class that owns the
      /// provider/cache plumbing; every other combination gets overrides that call base.
      /// </summary>
      protected DataSourceAttribute dsAttr;
      protected string className;
      /// <summary>
      /// When null, the generated class implements IOdbView directly instead of inheriting from
      /// this type name.
      /// </summary>
      protected string baseClass;
      protected internal CodeDomProvider dom;

      // constructor
      public ViewGenBase(NViewAttribute viewAttr)
      {
         this.viewAttr = viewAttr;
         this.nn_customAttributes = new GenAttributeCollection();
      }

      // methods
      public void Init(string className, string baseClass, DataSourceAttribute dsAttr, CodeDomProvider dom)
      {
         // These values are only read later, by Generate and the phase handlers, so Init has to
         // run before InitializePhase is given a DefineClassPhase.
         this.dsAttr = dsAttr;
         this.baseClass = baseClass;
         this.className = className;
         this.dom = dom;
      }

		/// <summary>
		/// Each check is a separate if, so a phase object matching several of these types would run
		/// every matching handler before base.InitializePhase.
		/// </summary>
		public override void InitializePhase(GeneratorPhase phase, IGenerateReport report)
      {
			if (phase is DefineClassPhase)
			{
				Generate((DefineClassPhase)phase);
				// Returning here means base.InitializePhase is never called for the
				// class-definition phase.
				return;
			}
         if(phase is DefineViewLoad)
				ImplementLoadDS((DefineViewLoad)phase);
         if (phase is DefineViewLoaded)
				ImplementLoadedDS((DefineViewLoaded)phase);
         if (phase is DefineViewSave)
				ImplementSaveDS((DefineViewSave)phase);
         // Reached for the load, loaded and save phases as well as for any phase type not
         // recognised above.
         base.InitializePhase(phase, report);
      }

		/// <summary>
		/// Starts from the base list and, only for a DefineClassPhase, appends four phases in the
		/// order property, load, loaded, save; for example, a base list of two gives six entries.
		/// </summary>
		public override List<GeneratorPhase> ChildGenerationPhases(GeneratorPhase phase, IGenerateReport report)
		{
         List<GeneratorPhase> ret = base.ChildGenerationPhases(phase, report);

			// order of code generation is important !!!
			if (phase is DefineClassPhase)
			{
				DefinePropertyPhase def = new DefinePropertyPhase();
				// The DomCompiler comes from the parent class phase, and the three later phases
				// copy it from def, so all four share one compiler and one type declaration.
				def.DomCompiler = ((DefineClassPhase)phase).DomCompiler;
				def.TypeDeclaration = nn_classDecl;
				ret.Add(def);
				
				DefineViewLoad dvl = new DefineViewLoad();
				dvl.DomCompiler = def.DomCompiler;
				dvl.TypeDeclaration = nn_classDecl;
				ret.Add(dvl);
				
				DefineViewLoaded dvld = new DefineViewLoaded();
				dvld.DomCompiler = def.DomCompiler;
				dvld.TypeDeclaration = nn_classDecl;
				ret.Add(dvld);
				
				DefineViewSave dvs = new DefineViewSave();
				dvs.DomCompiler = def.DomCompiler;
				dvs.TypeDeclaration = nn_classDecl;
				ret.Add(dvs);
			}
			return ret;
		}

		protected void Generate(DefineClassPhase dcp)
		{
			// Declare the class.
			this.nn_classDecl = new CodeTypeDeclaration(this.className);
			// The declaration is added to the namespace before it has members; the later calls
			// mutate the same object, so everything they add still ends up in the output.
			dcp.CNamespace.Types.Add(this.nn_classDecl);

			// Decorate the class.
			this.nn_classDecl.IsPartial = true;
			// With a base class, IOdbView is not listed here, because the view is expected to come
			// through the base type.
			if (this.baseClass != null)
				this.nn_classDecl.BaseTypes.Add(new CodeTypeReference(this.baseClass));
			else
				this.nn_classDecl.BaseTypes.Add(new CodeTypeReference(typeof(IOdbView)));
			// Order matters: GenContructor and every Implement method add to nn_classDecl, so
			// Generate must create it first.
			GenContructor();
			GenComment();
			GenAttributes();
			ImplementProvider();
			ImplementCache();
			ImplementViewAttach();
			// Passing true emits only nn_provider and nn_cache; the nn_state and nn_transaction
			// fields used by the IsClass branch of LoadDSData come only from a call with false.
			DeclareHelpFields(true);
			// The web binder is a separate top-level type added to the same namespace, not a
			// nested class.
			CodeTypeDeclaration nn_wbClassDecl = GenWebBinder();
			if (nn_wbClassDecl != null)
				dcp.CNamespace.Types.Add(nn_wbClassDecl);
		}

		/// <summary>
		/// Returns null when the WebBinder flag is off; otherwise builds className + "_WB",
		/// deriving from WebRoot, with designer attributes, a CreateInstance override and a typed
		/// Root property.
		/// </summary>
		protected CodeTypeDeclaration GenWebBinder()
		{
			if(!viewAttr.WebBinder)
				return null;

			CodeTypeDeclaration nn_wbClassDecl = new CodeTypeDeclaration(className + "_WB");
			nn_wbClassDecl.BaseTypes.Add(new CodeTypeReference(typeof(WebRoot)));
			nn_wbClassDecl.TypeAttributes = TypeAttributes.Public;
			CodeAttributeDeclaration nn_designerAttr = new CodeAttributeDeclaration(new CodeTypeReference(typeof(DesignerAttribute)));
			nn_designerAttr.Arguments.Add(new CodeAttributeArgument(new CodeTypeOfExpression(typeof(WebRootDesigner))));
			nn_designerAttr.Arguments.Add(new CodeAttributeArgument(new CodeTypeOfExpression(typeof(IDesigner))));
			nn_wbClassDecl.CustomAttributes.Add(nn_designerAttr);
			nn_designerAttr = new CodeAttributeDeclaration(new CodeTypeReference(typeof(ToolboxDataAttribute)));
			// The {0} is the tag-prefix placeholder that the designer fills in; for className
			// "Order" the text is "<{0}:Order_WB runat=server></{0}:Order_WB>".
			nn_designerAttr.Arguments.Add(new CodeAttributeArgument(new CodePrimitiveExpression("<{0}:" + className + "_WB runat=server></{0}:" + className + "_WB>")));
			nn_wbClassDecl.CustomAttributes.Add(nn_designerAttr);

			CodeMemberMethod ret = new CodeMemberMethod();
			ret.Name = "CreateInstance";
			ret.ReturnType = new CodeTypeReference(typeof(IOdbView));
			// Family plus Override emits a protected override that returns a new instance of the
			// generated view class.
			ret.Attributes = MemberAttributes.Family | MemberAttributes.Override;
			ret.Statements.Add(new CodeMethodReturnStatement(new CodeObjectCreateExpression(new CodeTypeReference(className))));
			nn_wbClassDecl.Members.Add(ret);

			CodeMemberProperty root = new CodeMemberProperty();
			root.Name = "Root";
			// Final makes Root a non-virtual public property.
			root.Attributes = MemberAttributes.Public | MemberAttributes.Final;
			root.Type = new CodeTypeReference(className);
			// Browsable(false) keeps Root out of the designer's property grid.
			nn_designerAttr = new CodeAttributeDeclaration(new CodeTypeReference(typeof(BrowsableAttribute)));
			nn_designerAttr.Arguments.Add(new CodeAttributeArgument(new CodePrimitiveExpression(false)));
			root.CustomAttributes.Add(nn_designerAttr);
			// The getter casts BaseItem to the view type, and the setter stores value into
			// BaseItem unchanged.
			root.GetStatements.Add(new CodeMethodReturnStatement(new CodeCastExpression(new CodeTypeReference(className), new CodePropertyReferenceExpression(new CodeThisReferenceExpression(), "BaseItem"))));
			root.SetStatements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(new CodeThisReferenceExpression(), "BaseItem"), new CodeArgumentReferenceExpression("value")));
			nn_wbClassDecl.Members.Add(root);
			return nn_wbClassDecl;
		}

      /// <summary>
      /// Read-only accessor; callers add entries to the returned collection, and the entries take
      /// effect only if they are added before GenAttributes runs.
      /// </summary>
      public GenAttributeCollection CustomAttributes
      {
         get 
         { 
            return this.nn_customAttributes; 
         }
      }

      public String Comment
      {
         get { return comment; }
         set { comment = value; }
      }

      /// <summary>
      /// Emits a public parameterless constructor whose only statement is
      /// OdbClassHelper.ContructClass(this).
      /// </summary>
      protected virtual void GenContructor()
      {
         // constructor
         CodeConstructor ctor = new CodeConstructor();
         ctor.Attributes = MemberAttributes.Public;
         nn_classDecl.Members.Add(ctor);

         // init ctor
         ctor.Statements.Add(RefObjHelperInvoke("ContructClass"));
      }
      public static CodeTypeReferenceExpression RefOdbHelperClass()
      {
         return new CodeTypeReferenceExpression(new CodeTypeReference(typeof(OdbClassHelper)));
      }
      /// <summary>
      /// If no arguments are given, `this` becomes the single argument; for example,
      /// RefObjHelperInvoke("ContructClass") yields OdbClassHelper.ContructClass(this). If
      /// arguments are given, `this` is not added.
      /// </summary>
      public static CodeStatement RefObjHelperInvoke(string methodName, params CodeExpression[] parameters)
      {
         if (parameters.Length == 0)
            parameters = new CodeExpression[] { new CodeThisReferenceExpression() };
         return new CodeExpressionStatement(new CodeMethodInvokeExpression(RefOdbHelperClass(), methodName, parameters));
      }
		protected virtual void GenAttributes()
		{
         CodeAttributeDeclaration nn_attrClass = new CodeAttributeDeclaration();
         // The attribute is named after the runtime type of viewAttr, so an NObjectAttribute is
         // reproduced as that subtype and not as NViewAttribute.
         nn_attrClass.Name = viewAttr.GetType().FullName;
         nn_classDecl.CustomAttributes.Add(nn_attrClass);
         GenAttributeBase.AddAttribute(nn_attrClass, "ClassName", viewAttr.ClassName);
         GenAttributeBase.AddAttribute(nn_attrClass, "ReadAccess", viewAttr.ReadAccess);
         GenAttributeBase.AddAttribute(nn_attrClass, "ViewName", viewAttr.ViewName);
         // WebBinder is written only when it is true, so a false value is left out of the emitted
         // attribute.
         if(viewAttr.WebBinder)
            GenAttributeBase.AddAttribute(nn_attrClass, "WebBinder", viewAttr.WebBinder);

         // Object attributes carry table, procedure, update-access and history settings on top of
         // the view settings.
         if(viewAttr is NObjectAttribute)
         {
            NObjectAttribute nnObjAttrClass = viewAttr as NObjectAttribute;
            GenAttributeBase.AddAttribute(nn_attrClass, "DeleteProcedure", nnObjAttrClass.DeleteProcedure);
            GenAttributeBase.AddAttribute(nn_attrClass, "InsertProcedure", nnObjAttrClass.InsertProcedure);
            GenAttributeBase.AddAttribute(nn_attrClass, "TableName", nnObjAttrClass.TableName);
            GenAttributeBase.AddAttribute(nn_attrClass, "UpdateAccess", nnObjAttrClass.UpdateAccess);
            GenAttributeBase.AddAttribute(nn_attrClass, "UpdateProcedure", nnObjAttrClass.UpdateProcedure);
            GenAttributeBase.AddAttribute(nn_attrClass, "NoProcedures", nnObjAttrClass.NoProcedures);
            GenAttributeBase.AddAttribute(nn_attrClass, "HistoryViewName", nnObjAttrClass.HistoryViewName);
            GenAttributeBase.AddAttribute(nn_attrClass, "HistoryTableName", nnObjAttrClass.HistoryTableName);
         }

         nn_customAttributes.GenAttributes(nn_classDecl.CustomAttributes);

         // Unlike the other plumbing, the DataSource attribute depends only on dsAttr and is also
         // emitted when baseClass is set.
         if(dsAttr != null)
         {
            nn_attrClass = new CodeAttributeDeclaration();
            nn_attrClass.Name = typeof(DataSourceAttribute).FullName;
            nn_classDecl.CustomAttributes.Add(nn_attrClass);
            GenAttributeBase.AddAttribute(nn_attrClass, "History", dsAttr.History);
            GenAttributeBase.AddAttribute(nn_attrClass, "ManualUpgrade", dsAttr.ManualUpgrade);
            GenAttributeBase.AddAttribute(nn_attrClass, "SchemaVersion", dsAttr.SchemaVersion);
            GenAttributeBase.AddAttribute(nn_attrClass, "Provider", dsAttr.Provider);
            GenAttributeBase.AddAttribute(nn_attrClass, "Priority", dsAttr.Priority);
         }
      }

      /// <summary>
      /// For the owning class, emits an explicit IOdbView.LoadDSData that calls
      /// nn_LoadDSData(serInfo) and returns OdbClassHelper.EndLoadClass. In class phases it first
      /// calls BeginLoadClass and passes nn_state, nn_transaction, nn_provider and nn_cache by ref;
      /// for views only nn_provider and nn_cache are passed. A protected nn_LoadDSData hook is
      /// always added and handed to the phase as dvl.LoadMethod.
      /// </summary>
      protected virtual void ImplementLoadDS(DefineViewLoad dvl)
      {
         // in view load ds! we must be in ritual order !!!
         if (dsAttr != null && baseClass == null)
         {
            CodeMemberMethod nn_method = new CodeMemberMethod();
            nn_classDecl.Members.Add(nn_method);
            nn_method.Name = "LoadDSData";
            nn_method.PrivateImplementationType = new CodeTypeReference(typeof(IOdbView));
            nn_method.Parameters.Add(new CodeParameterDeclarationExpression(new CodeTypeReference(typeof(OdbSerializationLoad)), "serInfo"));
            nn_method.ReturnType = new CodeTypeReference(typeof(IOdbView));
            // BeginLoadClass and the four-field EndLoadClass overload are used only when the phase
            // reports IsClass.
            if (dvl.IsClass)
               nn_method.Statements.Add(new CodeMethodInvokeExpression(new CodeTypeReferenceExpression(new CodeTypeReference(typeof(OdbClassHelper))), "BeginLoadClass", new CodeThisReferenceExpression(), new CodeVariableReferenceExpression("serInfo")));
            nn_method.Statements.Add(new CodeMethodInvokeExpression(new CodeThisReferenceExpression(), "nn_LoadDSData", new CodeVariableReferenceExpression("serInfo")));
            if (dvl.IsClass)
               nn_method.Statements.Add(new CodeMethodReturnStatement(new CodeMethodInvokeExpression(
                  new CodeTypeReferenceExpression(new CodeTypeReference(typeof(OdbClassHelper))), "EndLoadClass", new CodeThisReferenceExpression(), new CodeVariableReferenceExpression("serInfo"),
                  new CodeDirectionExpression(System.CodeDom.FieldDirection.Ref, new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "nn_state")),
                  new CodeDirectionExpression(System.CodeDom.FieldDirection.Ref, new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "nn_transaction")),
                  new CodeDirectionExpression(System.CodeDom.FieldDirection.Ref, new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "nn_provider")),
                  new CodeDirectionExpression(System.CodeDom.FieldDirection.Ref, new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "nn_cache")))));
            else
               nn_method.Statements.Add(new CodeMethodReturnStatement(new CodeMethodInvokeExpression(
                  new CodeTypeReferenceExpression(new CodeTypeReference(typeof(OdbClassHelper))), "EndLoadClass", new CodeThisReferenceExpression(), new CodeVariableReferenceExpression("serInfo"),
                  new CodeDirectionExpression(System.CodeDom.FieldDirection.Ref, new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "nn_provider")),
                  new CodeDirectionExpression(System.CodeDom.FieldDirection.Ref, new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "nn_cache")))));
         }
         CodeMemberMethod nn_methodLoadDSData = new CodeMemberMethod();
         nn_classDecl.Members.Add(nn_methodLoadDSData);
         nn_methodLoadDSData.Attributes = MemberAttributes.Family;
         nn_methodLoadDSData.Name = "nn_LoadDSData";
         nn_methodLoadDSData.Parameters.Add(new CodeParameterDeclarationExpression(new CodeTypeReference(typeof(OdbSerializationLoad)), "serInfo"));

         dvl.LoadMethod = nn_methodLoadDSData;
         // This condition is the exact complement of the one above, so each class gets either the
         // explicit interface entry point or an override that runs base.nn_LoadDSData(serInfo)
         // first.
         if (dsAttr == null || baseClass != null)
         {
            nn_methodLoadDSData.Attributes |= MemberAttributes.Override;
            nn_methodLoadDSData.Statements.Add(new CodeMethodInvokeExpression(new CodeBaseReferenceExpression(), "nn_LoadDSData", new CodeVariableReferenceExpression("serInfo")));
         }
      }

      /// <summary>
      /// Follows the same pattern as ImplementLoadDS with a GroupLoader argument and no return
      /// value: the owning class gets an explicit IOdbView.LoadedDSData that forwards to
      /// nn_LoadedDSData, and the hook is exposed through dvl.LoadedMethod.
      /// </summary>
      protected virtual void ImplementLoadedDS(DefineViewLoaded dvl)
      {
         // in view load ds! we must be in ritual order !!!
         if (dsAttr != null && baseClass == null)
         {
            CodeMemberMethod nn_method = new CodeMemberMethod();
            nn_classDecl.Members.Add(nn_method);
            nn_method.Name = "LoadedDSData";
            nn_method.PrivateImplementationType = new CodeTypeReference(typeof(IOdbView));
            nn_method.Parameters.Add(new CodeParameterDeclarationExpression(new CodeTypeReference(typeof(GroupLoader)), "loader"));
            nn_method.Statements.Add(new CodeMethodInvokeExpression(new CodeThisReferenceExpression(), "nn_LoadedDSData", new CodeVariableReferenceExpression("loader")));
         }
         CodeMemberMethod nn_methodLoadDSData = new CodeMemberMethod();
         nn_classDecl.Members.Add(nn_methodLoadDSData);
         nn_methodLoadDSData.Attributes = MemberAttributes.Family;
         nn_methodLoadDSData.Name = "nn_LoadedDSData";
         nn_methodLoadDSData.Parameters.Add(new CodeParameterDeclarationExpression(new CodeTypeReference(typeof(GroupLoader)), "loader"));

         dvl.LoadedMethod = nn_methodLoadDSData;
         // Derived classes, and classes without a DataSource attribute, chain to
         // base.nn_LoadedDSData(loader) before their own statements.
         if (dsAttr == null || baseClass != null)
         {
            nn_methodLoadDSData.Attributes |= MemberAttributes.Override;
            nn_methodLoadDSData.Statements.Add(new CodeMethodInvokeExpression(new CodeBaseReferenceExpression(), "nn_LoadedDSData", new CodeVariableReferenceExpression("loader")));
         }
      }

      /// <summary>
      /// Returns true as soon as any attribute's declaration name equals the full name of
      /// RemoveAttribute; only names are compared, and an empty collection returns false.
      /// </summary>
      protected bool IsRemoved(PropertyGenerator prop)
      {
         foreach (GenAttributeBase attr in prop.CustomAttributes)
            if (attr.Declaration.Name == typeof(RemoveAttribute).FullName)
               return true;
         return false;
      }
      /// <summary>
      /// The owning class gets an explicit IOdbView.SaveDSData that calls
      /// OdbClassHelper.SaveClass(this, serInfo) before nn_SaveDSData(serInfo), so the helper's
      /// part runs before the per-property hook.
      /// </summary>
      protected virtual void ImplementSaveDS(DefineViewSave dvs)
      {
         // in view save ds! we must be in ritual order !!!
         if (dsAttr != null && baseClass == null)
         {
            CodeMemberMethod nn_method = new CodeMemberMethod();
            nn_classDecl.Members.Add(nn_method);
            nn_method.Name = "SaveDSData";
            nn_method.Parameters.Add(new CodeParameterDeclarationExpression(new CodeTypeReference(typeof(OdbSerializationSave)), "serInfo"));
            nn_method.PrivateImplementationType = new CodeTypeReference(typeof(IOdbView));
            nn_method.Statements.Add(new CodeMethodInvokeExpression(new CodeTypeReferenceExpression(new CodeTypeReference(typeof(OdbClassHelper))), "SaveClass", new CodeExpression[] { new CodeThisReferenceExpression(), new CodeVariableReferenceExpression("serInfo") }));
            nn_method.Statements.Add(new CodeMethodInvokeExpression(new CodeThisReferenceExpression(), "nn_SaveDSData", new CodeVariableReferenceExpression("serInfo")));
         }
         CodeMemberMethod nn_methodLoadDSData = new CodeMemberMethod();
         nn_classDecl.Members.Add(nn_methodLoadDSData);
         nn_methodLoadDSData.Attributes = MemberAttributes.Family;
         nn_methodLoadDSData.Name = "nn_SaveDSData";
         nn_methodLoadDSData.Parameters.Add(new CodeParameterDeclarationExpression(new CodeTypeReference(typeof(OdbSerializationSave)), "serInfo"));
         // The save hook is handed to the phase as dvs.SaveMethod; other classes turn it into an
         // override that calls base.nn_SaveDSData(serInfo) first.
         dvs.SaveMethod = nn_methodLoadDSData;
         if (dsAttr == null || baseClass != null)
         {
            nn_methodLoadDSData.Attributes |= MemberAttributes.Override;
            nn_methodLoadDSData.Statements.Add(new CodeMethodInvokeExpression(new CodeBaseReferenceExpression(), "nn_SaveDSData", new CodeVariableReferenceExpression("serInfo")));
         }
      }


      /// <summary>
      /// Emits a get-only explicit IOdbView.Provider that returns the nn_provider field declared by
      /// DeclareHelpFields.
      /// </summary>
      protected virtual void ImplementProvider()
      {
         if (dsAttr == null || baseClass != null)
            return;
         CodeMemberProperty nn_property = new CodeMemberProperty();
         nn_property.Name = "Provider";
         nn_property.PrivateImplementationType = new CodeTypeReference(typeof(IOdbView));
         nn_property.Type = new CodeTypeReference(typeof(OdbDataProvider));
         nn_property.GetStatements.Add(new CodeMethodReturnStatement(new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "nn_provider")));
         nn_classDecl.Members.Add(nn_property);
      }
      /// <summary>
      /// Emits a get-only explicit IOdbView.Cache backed by the nn_cache field, under the same
      /// owning-class condition as the field itself.
      /// </summary>
      protected virtual void ImplementCache()
      {
         if (dsAttr == null || baseClass != null)
            return;
         CodeMemberProperty nn_property = new CodeMemberProperty();
         nn_property.Name = "Cache";
         nn_property.PrivateImplementationType = new CodeTypeReference(typeof(IOdbView));
         nn_property.Type = new CodeTypeReference(typeof(ObDataCache));
         nn_property.GetStatements.Add(new CodeMethodReturnStatement(new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "nn_cache")));
         nn_classDecl.Members.Add(nn_property);
      }
      /// <summary>
      /// Adds no fields unless this class owns the data source; fView true stops after provider and
      /// cache, while false also declares nn_transaction and nn_state.
      /// </summary>
      protected virtual void DeclareHelpFields(bool fView)
      {
         if (dsAttr == null || baseClass != null)
            return;
         nn_classDecl.Members.Add(new CodeMemberField(new CodeTypeReference(typeof(OdbDataProvider)), "nn_provider"));
         nn_classDecl.Members.Add(new CodeMemberField(new CodeTypeReference(typeof(ObDataCache)), "nn_cache"));
         if (fView)
            return;
         nn_classDecl.Members.Add(new CodeMemberField(new CodeTypeReference(typeof(Transaction)), "nn_transaction"));
         nn_classDecl.Members.Add(new CodeMemberField(new CodeTypeReference(typeof(OdbObjectStates)), "nn_state"));
      }
      /// <summary>
      /// Emits an explicit IOdbView.Attach(provider, cache) that calls
      /// OdbClassHelper.AttachProvider with nn_provider and nn_cache passed by ref, so the helper
      /// can assign the fields that Provider and Cache return.
      /// </summary>
      protected virtual void ImplementViewAttach()
		{
         if (dsAttr == null || baseClass != null)
         return;
      CodeMemberMethod nn_method = new CodeMemberMethod();
      nn_method.Parameters.Add(new CodeParameterDeclarationExpression(new CodeTypeReference(typeof(OdbDataProvider)), "provider"));
      nn_method.Parameters.Add(new CodeParameterDeclarationExpression(new CodeTypeReference(typeof(ObDataCache)), "cache"));
      nn_classDecl.Members.Add(nn_method);
      nn_method.PrivateImplementationType = new CodeTypeReference(typeof(IOdbView));
      nn_method.Name = "Attach";
      nn_method.Statements.Add(new CodeMethodInvokeExpression(new CodeTypeReferenceExpression(new CodeTypeReference(typeof(OdbClassHelper))), "AttachProvider",
         new CodeThisReferenceExpression(), new CodeVariableReferenceExpression("provider"), 
         new CodeVariableReferenceExpression("cache"), 
         new CodeDirectionExpression(FieldDirection.Ref, new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "nn_provider")), 
         new CodeDirectionExpression(FieldDirection.Ref, new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "nn_cache"))));
		}
      /// <summary>
      /// Writes Comment as a documentation comment (the true argument) on the class, and only when
      /// it is neither null nor empty.
      /// </summary>
      protected virtual void GenComment()
      {
         if (comment != null && comment.Length > 0)
            nn_classDecl.Comments.Add(new CodeCommentStatement(comment, true));
      }

   }
}
