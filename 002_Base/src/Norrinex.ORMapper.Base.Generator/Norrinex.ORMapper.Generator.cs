/*
 * Generates code for view classes whose properties are drawn from database classes, using the view
 * generator base it extends. In the define-property phase, before the base handles the phase, it
 * hooks each non-formula property whose source database class has a link registered through
 * SetClassLink. The hooked getter returns the value through that link when the link reports the
 * value is available from cache. The hooked setter writes the value through the link. After the
 * base finalizes that phase, one DBViewClassAttribute declaration per entry in ViewAttrs is added
 * to the generated type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Web;
using System.Web.SessionState;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.CodeDom;
using System.CodeDom.Compiler;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Base.Generator;
using Norrinex.ORMapper.Collection;



namespace Norrinex.ORMapper.Base.Generator
{
	public class DBViewGenBase: ViewGenBase
	{
		/// <summary>
		/// Filled by callers through ViewAttrs; read when emitting attributes and when deriving
		/// link names.
		/// </summary>
		private List<DBViewClassAttribute> viewAttrs;
		/// <summary>
		/// Keyed by database class name, matched against each property's FromDatabaseClassRef;
		/// links must be registered before the define-property phase starts or no property gets
		/// hooked.
		/// </summary>
		private Norrinex.ORMapper.Collection.Map<string,LinkPropertyGenerator> linkMap;

		public DBViewGenBase(NDbViewAttribute viewAttr):base(viewAttr)
		{
			viewAttrs = new List<DBViewClassAttribute>();
			linkMap = new Norrinex.ORMapper.Collection.Map<string,LinkPropertyGenerator>();
		}

		public override void InitializePhase(GeneratorPhase phase, IGenerateReport report)
		{
			if (phase is DefinePropertyPhase) {
				// Runs before base.InitializePhase so the handlers are attached before the base
				// processes this phase.
				ActualLinkCheck();
			}
			base.InitializePhase(phase, report);
		}

		private void ActualLinkCheck()
		{
			foreach(PropertyGenerator pg in ChildGenerators) {
       				if (pg.ViewProperty == null || pg.ViewProperty.IsFormula) {   // Don't test properties with formulas
          				continue;
       				}

				// A null result means no link is registered for the source class, and the property
				// is left as generated.
				LinkPropertyGenerator link = linkMap.Lookup(pg.ViewProperty.FromDatabaseClassRef);
       				if (link != null) {
          				pg.BeforeChildPhases+= new GeneratePhaseHandler(pg_BeforeChildPhases);
       				}
    			}
		}

		/// <summary>
		/// Only attached to properties whose lookup succeeded, so the repeated lookups below find a
		/// link.
		/// </summary>
		private void pg_BeforeChildPhases(object sender, GeneratePhaseArgs args)
		{
 			// Insert test to see if "actual" link is set.
    			if (args.Phase is BeforeReturnValue) {
        			PropertyGenerator pg = (PropertyGenerator) sender;
        			LinkPropertyGenerator link = linkMap.Lookup(pg.ViewProperty.FromDatabaseClassRef);

       				// Prepends a guarded early return to the getter: with link name
       				// Customer_actual and no Target, property Name yields "if (available) return
       				// this.Customer_actual.Name;".
       				CodeConditionStatement outer = new CodeConditionStatement();
       				outer.Condition = link.AvailableFromCache;
       				outer.TrueStatements.Add(
          				new CodeMethodReturnStatement(
             				new CodePropertyReferenceExpression(
                				new CodePropertyReferenceExpression(new CodeThisReferenceExpression(), link.MakeName(null)),
                				pg.ViewProperty.Target != null ? pg.ViewProperty.Target.ToString() : pg.MakeName(null)
             				)));

                			((BeforeReturnValue)(object)args.Phase).CodeProperty.GetStatements.Add(outer);
         			}

    			// Insert assignment via link.
         			if (args.Phase is BeforeSetValue) {
            				PropertyGenerator pg = (PropertyGenerator) sender;
            				LinkPropertyGenerator link = linkMap.Lookup(pg.ViewProperty.FromDatabaseClassRef);

            				// Unlike the getter, the assignment through the link is added without
            				// any cache condition.
            				CodeAssignStatement assignOuter = new CodeAssignStatement(
               			   		new CodePropertyReferenceExpression(
                 				new CodePropertyReferenceExpression(new CodeThisReferenceExpression(), link.MakeName(null)),
                 				pg.ViewProperty.Target != null ? pg.ViewProperty.Target.ToString() : (pg.MakeName(null))
               				),
               				new CodePropertySetValueReferenceExpression()
            				);
            				((BeforeSetValue)(object)args.Phase).CodeProperty.SetStatements.Add(assignOuter);
         			}
		}



		public override void FinalizePhase(GeneratorPhase phase, IGenerateReport report)
		{
			base.FinalizePhase(phase, report);
			// Runs after base.FinalizePhase, so the attributes are added to the type declaration
			// that phase produced.
			if (phase is DefinePropertyPhase) {
				GenViewAttrs((DefinePropertyPhase)phase);
			}
		}

		/// <summary>
		/// Add attributes for all view classes
		/// </summary>
		/// <param name="definePropertyPhase"></param>
		private void GenViewAttrs(DefinePropertyPhase definePropertyPhase)
		{
			foreach(DBViewClassAttribute dbView in viewAttrs) {
				definePropertyPhase.TypeDeclaration.CustomAttributes.Add(GenViewAttr(dbView));
			}
		}

		/// <summary>
		/// Generates a single database view attribute.
		/// </summary>
		/// <param name="viewAttr"></param>
		/// <returns></returns>
		private CodeAttributeDeclaration GenViewAttr(DBViewClassAttribute viewAttr)
		{
			CodeAttributeDeclaration viewAttrDeclaration = new CodeAttributeDeclaration();
			viewAttrDeclaration.Name = typeof(DBViewClassAttribute).FullName;

			// Standard database class attribute.
			GenAttributeBase.AddAttribute(viewAttrDeclaration, null, new CodeTypeReference(viewAttr.DatabaseClassS));
			// The database class type and link path are positional arguments; Mandatory is emitted
			// as a named argument only when true.
			GenAttributeBase.AddAttribute(viewAttrDeclaration, null, viewAttr.LinkPath);

			if (viewAttr.Mandatory) {
				GenAttributeBase.AddAttribute(viewAttrDeclaration, "Mandatory", viewAttr.Mandatory);
			}

			return viewAttrDeclaration;
		}


		public List<DBViewClassAttribute> ViewAttrs {
			get {
				return viewAttrs;
			}
		}

		/// <summary>
		/// Get name of link from name of view.
		/// </summary>
		/// <param name="viewClass"></param>
		/// <returns></returns>
		public string LinkName(string viewClass)
		{
			// Matches on DatabaseClassS; a name with no matching entry throws ArgumentException.
			DBViewClassAttribute dbClass = ViewAttrs.Find(delegate(DBViewClassAttribute attr) { return attr.DatabaseClassS == viewClass; });

			if (dbClass == null) {
				throw new System.ArgumentException("Internal call error " + viewClass,"viewClass");
			}
			if (String.IsNullOrEmpty(dbClass.ClassLinkName)) {
				// With no explicit link name, the text after the last dot is used: "Shop.Customer"
				// gives "Customer_actual"; a name without a dot has LastIndexOf -1 and is kept
				// whole.
				int lastDot = viewClass.LastIndexOf('.');
				return viewClass.Substring(lastDot+1) + "_actual";
			} else {
				return dbClass.ClassLinkName;
			}
		}
		
		/// <summary>
		/// Register link for op view class.
		/// </summary>
		/// <param name="baseClass"></param>
		/// <param name="propertyGen"></param>
		public void SetClassLink(string baseClass, LinkPropertyGenerator propertyGen)
		{
			// The key must equal the properties' FromDatabaseClassRef for ActualLinkCheck to find
			// this generator.
			linkMap.SetAt(baseClass, propertyGen);
		}
	}
}
