/*
 * Builds, through the CodeDOM, the partial source class for a persisted object type and its nested
 * primary-key class, driven by generator phases. Initializing the DefineClassPhase runs
 * GenerateClass, which creates nn_classDecl and adds it to the namespace. ChildGenerationPhases
 * then hands out follow-up phases that all target that declaration, and InitializePhase creates
 * the members each phase stands for. FinalizePhase later appends the closing statements of the
 * Create and foreign-key methods, after other handlers have had the chance to fill the methods
 * stored on those phases. The recurring test dsAttr != null && baseClass == null selects the root
 * case, where the class implements the IOdbClass members itself; otherwise the generated hooks
 * override the protected nn_ methods and chain to the base class.
 */
using System;
using System.Collections.Generic;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Reflection;
using System.ComponentModel;

namespace Norrinex.ORMapper.Base.Generator
{
	public class ClassGenBase : ViewGenBase
	{
		#region constructors
		/// <summary>
		/// Keeps the attribute in objectAttr as well as handing it to ViewGenBase; the dsAttr,
		/// baseClass, className and dom values used below are not declared in this class.
		/// </summary>
		public ClassGenBase( NObjectAttribute objectAttr )
            : base( objectAttr )
		{
            this.objectAttr = objectAttr;
		}		
		#endregion

		#region methods
		/// <summary>
		/// Fans the class definition out into nine sub-phases: properties, view load, view loaded,
		/// view save, create, delete, verify, copy state and foreign keys, in that order. Each
		/// shares the DefineClassPhase's DomCompiler and points at the same class declaration.
		/// </summary>
		public override List<GeneratorPhase> ChildGenerationPhases( GeneratorPhase phase, IGenerateReport report )
		{
			List < GeneratorPhase > ret = new List < GeneratorPhase >();

			// Every other phase gets an empty list, so only the class definition produces
			// sub-phases.
			if ( phase is DefineClassPhase )
			{
                DefinePropertyPhase dpp = new DefinePropertyPhase();
                dpp.DomCompiler = ( ( DefineClassPhase )phase ).DomCompiler;
                // nn_classDecl is read at this moment, so these phases see the generated
                // declaration only if GenerateClass has already run for this DefineClassPhase.
                dpp.TypeDeclaration = nn_classDecl;
                // Only the property and view load/loaded/save phases are flagged as belonging to a
                // class; the create, delete, verify, copy and foreign-key phases leave IsClass
                // unset.
                dpp.IsClass = true;
				ret.Add( dpp );

				//Method to loadview values from object
				DefineViewLoad dvl = new DefineViewLoad();
                dvl.DomCompiler = dpp.DomCompiler;
                dvl.TypeDeclaration = nn_classDecl;
                dvl.IsClass = true;
				ret.Add( dvl );
			
                //Method to loadview values from object
                DefineViewLoaded dvl2 = new DefineViewLoaded();
                dvl2.DomCompiler = dpp.DomCompiler;
                dvl2.TypeDeclaration = nn_classDecl;
                dvl2.IsClass = true;
                ret.Add( dvl2 );

                //Method to saveview values to object
                DefineViewSave dvs = new DefineViewSave();
                dvs.DomCompiler = dpp.DomCompiler;
                dvs.TypeDeclaration = nn_classDecl;
                dvs.IsClass = true;
                ret.Add( dvs );

                //Define the values to be sent to ClassHelper.CreateClass
                DefineCreateValues dcv = new DefineCreateValues();
                dcv.DomCompiler = dpp.DomCompiler;
                dcv.TypeDeclaration = nn_classDecl;
                ret.Add(dcv);

                //Define the values to be sent to ClassHelper.DeleteClass
                DefineDeleteValues ddv = new DefineDeleteValues();
                ddv.DomCompiler = dpp.DomCompiler;
                ddv.TypeDeclaration = nn_classDecl;
                ret.Add(ddv);

                //Define the values needed for OdbClassHelper.VerifyClass
                DefineVerifyValues dvv = new DefineVerifyValues();
                dvv.DomCompiler = dpp.DomCompiler;
                dvv.TypeDeclaration = nn_classDecl;
                ret.Add(dvv);

                //Define the copy properties
                DefineCopyState dcs = new DefineCopyState();
                dcs.DomCompiler = dpp.DomCompiler;
                dcs.TypeDeclaration = nn_classDecl;
                ret.Add(dcs);

                //Define GetForeignKeys
                DefineGetForeignKeys dgfk = new DefineGetForeignKeys();
                dgfk.DomCompiler = dpp.DomCompiler;
                dgfk.TypeDeclaration = nn_classDecl;
                ret.Add(dgfk);
           }

			return ret;				
		}

        /// <summary>
        /// Dispatches on the concrete phase type, and the first match returns. Property and view
        /// phases have no branch here and go on to ViewGenBase.
        /// </summary>
        public override void InitializePhase( GeneratorPhase phase, IGenerateReport report )
        {
            if ( phase is DefineClassPhase )
            {
                GenerateClass( ( DefineClassPhase )phase );
                return;
            }
            if ( phase is DefineCreateValues )
            {
                ImplementCreate( ( DefineCreateValues )phase );
                return;
            }
            if ( phase is DefineGetForeignKeys )
            {
                ImplementGetForeignKeys( ( DefineGetForeignKeys )phase );
                return;
            }
            if ( phase is DefineDeleteValues )
            {
                ImplementDeleteWithCheck( ( DefineDeleteValues )phase );
                return;
            }
            if ( phase is DefineVerifyValues )
            {
                ImplementVerify( ( DefineVerifyValues )phase );
                return;
            }
            if ( phase is DefineCopyState )
            {
                ImplementCopyState( ( DefineCopyState )phase );
                return;
            }
			// Any phase not handled above, including DefinePropertyPhase and the view load/save
			// phases, is left to the base generator.
			base.InitializePhase( phase, report );
        }

        /// <summary>
        /// Only the foreign-key and create phases need a second pass. Their methods were created
        /// during initialization and get their final statements here; all other phases are ignored.
        /// </summary>
        public override void FinalizePhase( GeneratorPhase phase, IGenerateReport report )
        {
            if ( phase is DefineGetForeignKeys )
            {
                ImplementGetForeignKeys2( ( DefineGetForeignKeys )phase );
                return;
            }
            if ( phase is DefineCreateValues )
            {
                ImplementCreate2( ( DefineCreateValues )phase );
                return;
            }
        }
		/// <summary>
		/// Creates the class declaration that every later phase writes into, so it must run before
		/// any member-producing step of this class.
		/// </summary>
		protected void GenerateClass( DefineClassPhase dcp )
		{
			nn_classDecl = new CodeTypeDeclaration( className );
            dcp.CNamespace.Types.Add( nn_classDecl );
			// Partial, so hand-written code can extend the same class alongside the generated
			// part.
			nn_classDecl.IsPartial = true;
			// A derived class inherits the IOdbClass and INotifyPropertyChanged plumbing from
			// baseClass; only a root class lists the two interfaces directly.
			if( baseClass != null )
			{
				nn_classDecl.BaseTypes.Add( new CodeTypeReference( baseClass ) );
			}
			else
			{
				nn_classDecl.BaseTypes.Add( new CodeTypeReference( typeof( IOdbClass ) ) );
				nn_classDecl.BaseTypes.Add( new CodeTypeReference( typeof( INotifyPropertyChanged ) ) );
			}

			GenContructor();
			GenComment();
			GenAttributes();
			// MakePKClass runs before ImplementIOdbClass. A root class without identity properties
			// therefore fails in MakeKeyClass before GetPrimaryKey could build a method with no
			// condition.
			MakePKClass();
			MakePCInterface();
			ImplementIOdbClass();
			DeclareHelpFields( false );
			
			// GenWebBinder may return null, in which case no extra type is added to the namespace.
			CodeTypeDeclaration ctd = GenWebBinder();
			if( ctd != null )
			{
				dcp.CNamespace.Types.Add( ctd );
			}
		}

        /// <summary>
        /// Only a root class with dsAttr gets a nested key class; derived classes reuse the one
        /// declared in their base.
        /// </summary>
        protected virtual void MakePKClass()
        {
            if ( dsAttr == null || baseClass != null )
                return;
            List < PropertyGenerator > keys = PrimaryKeys;
            CodeTypeDeclaration pkClass = new CodeTypeDeclaration( MakePKClassName( className ) );
            nn_classDecl.Members.Add( pkClass );
            MakeKeyClass( dom, pkClass, keys );
        }

        /// <summary>
        /// Adds the INotifyPropertyChanged event and a public FirePropertyChanged(propertyName)
        /// helper to root classes only, so derived classes inherit both rather than redeclaring
        /// them.
        /// </summary>
        protected virtual void MakePCInterface()
        {
            if ( dsAttr == null || baseClass != null )
                return;
            CodeMemberEvent ce = new CodeMemberEvent();
            ce.Name = "PropertyChanged";
            ce.Attributes = MemberAttributes.Public;
            ce.Type = new CodeTypeReference( typeof( PropertyChangedEventHandler ) );
            ce.ImplementationTypes.Add( new CodeTypeReference( typeof( INotifyPropertyChanged ) ) );


            nn_classDecl.Members.Add( ce );

            CodeMemberMethod cm = new CodeMemberMethod();
            cm.Attributes = MemberAttributes.Public;
            cm.Name = "FirePropertyChanged";
            cm.Parameters.Add( new CodeParameterDeclarationExpression( new CodeTypeReference( typeof( string ) ), "propertyName" ) );
            // The generated body passes the event's delegate, the object and the name to
            // OdbClassHelper.PropertyChanged, which raises the notification outside the generated
            // class.
            cm.Statements.Add( new CodeMethodInvokeExpression( new CodeTypeReferenceExpression( typeof (OdbClassHelper)),"PropertyChanged",
                new CodeEventReferenceExpression(new CodeThisReferenceExpression(),"PropertyChanged"),new CodeThisReferenceExpression(),new CodeVariableReferenceExpression( "propertyName") ) );
            nn_classDecl.Members.Add( cm );
        }

        /// <summary>
        /// Returns "PrimaryKey" whatever the argument is. The key class is nested inside each
        /// generated class, so one fixed name serves every class.
        /// </summary>
        public static string MakePKClassName( string className )
        {
            return "PrimaryKey";
        }

        /// <summary>
        /// Adds the root-class IOdbClass members in this order. Each called method returns early
        /// for derived classes or classes without dsAttr.
        /// </summary>
        protected virtual void ImplementIOdbClass()
        {
            ImplementProvider();
            ImplementCache();
            ImplementState();
            ImplementGetPrimaryKey();
            ImplementTransaction();
        }

        /// <summary>
        /// Emits an explicit IOdbClass.CurrentState getter that returns the generated object's
        /// nn_state field.
        /// </summary>
        protected virtual void ImplementState()
        {
            if ( dsAttr == null || baseClass != null )
                return;
            CodeMemberProperty cp = new CodeMemberProperty();
            cp.Name = "CurrentState";
            cp.PrivateImplementationType = new CodeTypeReference( typeof( IOdbClass ) );
            cp.Type = new CodeTypeReference( typeof( OdbObjectStates ) );
            cp.GetStatements.Add( new CodeMethodReturnStatement( new CodeFieldReferenceExpression( new CodeThisReferenceExpression(), "nn_state" ) ) );
            nn_classDecl.Members.Add( cp );
        }

        /// <summary>
        /// Emits an explicit IOdbClass.GetPrimaryKey. It returns a null key (provider plus
        /// DBNull.Value) when any identity value is null, and otherwise a PrimaryKey built from the
        /// provider and every key value.
        /// </summary>
        protected virtual void ImplementGetPrimaryKey()
        {
            if ( dsAttr == null || baseClass != null )
                return;
            CodeMemberMethod cp = new CodeMemberMethod();
            nn_classDecl.Members.Add( cp );
            cp.Name = "GetPrimaryKey";
            cp.PrivateImplementationType = new CodeTypeReference( typeof( IOdbClass ) );
            cp.ReturnType = new CodeTypeReference( typeof( ObKey ) );
            List < PropertyGenerator > keys = PrimaryKeys;

            // coce receives its key-value arguments in the loop at the end; coce1 is complete
            // already and matches the (provider, DBNull) constructor of the key class.
            CodeObjectCreateExpression coce = new CodeObjectCreateExpression();
            coce.CreateType = new CodeTypeReference( MakePKClassName( className ) );
            coce.Parameters.Add( new CodeFieldReferenceExpression( new CodeThisReferenceExpression(), "nn_provider" ) );

            CodeObjectCreateExpression coce1 = new CodeObjectCreateExpression();
            coce1.CreateType = new CodeTypeReference( MakePKClassName( className ) );
            coce1.Parameters.Add( new CodeFieldReferenceExpression( new CodeThisReferenceExpression(), "nn_provider" ) );
            coce1.Parameters.Add( new CodeFieldReferenceExpression( new CodeTypeReferenceExpression( typeof( DBNull ) ), "Value" ) );

            CodeConditionStatement cond = new CodeConditionStatement();
            cp.Statements.Add( cond );

            cond.TrueStatements.Add( new CodeMethodReturnStatement( coce1 ) );
            cond.FalseStatements.Add( new CodeMethodReturnStatement( coce ) );
            
            // ORs the null tests of all keys. For keys Id and Code the condition becomes IdIsNull
            // || CodeIsNull, and a single null is enough to return the null key.
            foreach ( PropertyGenerator pg in keys )
            {
                if ( cond.Condition == null )
                {
                    cond.Condition = pg.GenKeyValueIsNull();
                }
                else
                {
                    cond.Condition = new CodeBinaryOperatorExpression( cond.Condition, CodeBinaryOperatorType.BooleanOr, pg.GenKeyValueIsNull() );
                }
            }

            // Appends key values in PrimaryKeys order, the same order the key class's first
            // constructor declares its parameters, so the arguments line up positionally.
            foreach ( PropertyGenerator pg in keys )
            {
                coce.Parameters.Add( pg.GenGetKeyValue() );
            }
        }

        /// <summary>
        /// For a root class, emits two explicit IOdbClass.GetForeignKey overloads (by index and by
        /// key type) that forward to the protected nn_GetForeignKey hooks.
        /// </summary>
        protected virtual void ImplementGetForeignKeys( DefineGetForeignKeys dgfk )
        {
            if ( dsAttr != null && baseClass == null)
            {
                CodeMemberMethod cp = new CodeMemberMethod();
                nn_classDecl.Members.Add( cp );
                cp.Name = "GetForeignKey";
                cp.ReturnType = new CodeTypeReference( typeof( ObKey ) );
                cp.Parameters.Add( new CodeParameterDeclarationExpression( new CodeTypeReference( typeof ( int ) ),"index") ); 
                cp.PrivateImplementationType = new CodeTypeReference( typeof( IOdbClass ) );
                
                cp.Statements.Add( new CodeMethodReturnStatement(
                    new CodeMethodInvokeExpression( new CodeThisReferenceExpression(),"nn_GetForeignKey",new CodeVariableReferenceExpression("index") ) ) );

                CodeMemberMethod cp1 = new CodeMemberMethod();
                nn_classDecl.Members.Add( cp1 );
                cp1.Name = "GetForeignKey";
                cp1.ReturnType = new CodeTypeReference( typeof( ObKey ) );
                cp1.Parameters.Add( new CodeParameterDeclarationExpression( new CodeTypeReference( typeof ( Type ) ), "keyType" ) );
                cp1.PrivateImplementationType = new CodeTypeReference( typeof( IOdbClass ) );
                cp1.Statements.Add( new CodeMethodReturnStatement(
                    new CodeMethodInvokeExpression( new CodeThisReferenceExpression(),"nn_GetForeignKey",new CodeVariableReferenceExpression( "keyType" ) ) ) );
            }

            // The hooks are emitted for every class but stay without a body here. They are stored
            // on the phase so that other handlers can add statements before
            // ImplementGetForeignKeys2 appends the final return.
            CodeMemberMethod cm = new CodeMemberMethod();
            nn_classDecl.Members.Add( cm );
            cm.Attributes = MemberAttributes.Family;
            cm.ReturnType = new CodeTypeReference( typeof( ObKey ) );
            cm.Name = "nn_GetForeignKey";
            cm.Parameters.Add( new CodeParameterDeclarationExpression( new CodeTypeReference( typeof( int ) ),"index") );

            CodeMemberMethod cm1 = new CodeMemberMethod();
            nn_classDecl.Members.Add( cm1 );
            cm1.Attributes = MemberAttributes.Family;
            cm1.ReturnType = new CodeTypeReference( typeof( ObKey ) );
            cm1.Name = "nn_GetForeignKey";
            cm1.Parameters.Add( new CodeParameterDeclarationExpression( new CodeTypeReference( typeof( Type ) ),"keyType") );
            dgfk.GetKey1Method = cm;
            dgfk.GetKey2Method = cm1;
        }

        /// <summary>
        /// Appends the fallback return to the nn_GetForeignKey hooks. A derived class overrides
        /// them and delegates to the base; a root class returns null.
        /// </summary>
        protected virtual void ImplementGetForeignKeys2( DefineGetForeignKeys dgfk )
        {
            if ( dsAttr == null || baseClass != null )
            {
                dgfk.GetKey1Method.Attributes |= MemberAttributes.Override;
                dgfk.GetKey2Method.Attributes |= MemberAttributes.Override;

                dgfk.GetKey2Method.Statements.Add( new CodeMethodReturnStatement(
                    new CodeMethodInvokeExpression( new CodeBaseReferenceExpression(),"nn_GetForeignKey",new CodeVariableReferenceExpression( "keyType" ) ) ) );

                // The index overload shifts the index by this class's FKCount before asking the
                // base. With FKCount 3, index 5 becomes base.nn_GetForeignKey(2).
                dgfk.GetKey1Method.Statements.Add( new CodeMethodReturnStatement(
                    new CodeMethodInvokeExpression( new CodeBaseReferenceExpression(),"nn_GetForeignKey",
                        new CodeBinaryOperatorExpression( new CodeVariableReferenceExpression( "index" ),CodeBinaryOperatorType.Subtract, 
                            new CodePrimitiveExpression( dgfk.FKCount ) ) ) ) );

                return;
            }
            // In a root class an unmatched index or key type yields null.
            dgfk.GetKey1Method.Statements.Add( new CodeMethodReturnStatement( new CodePrimitiveExpression( null ) ) );
            dgfk.GetKey2Method.Statements.Add( new CodeMethodReturnStatement( new CodePrimitiveExpression( null ) ) );
        }
        
        /// <summary>
        /// Root classes get explicit IOdbClass.Join and Leave methods that update nn_transaction
        /// and nn_state through OdbClassHelper. Every class gets the nn_undo and nn_committed hooks
        /// that Leave chooses between.
        /// </summary>
        protected virtual void ImplementCopyState( DefineCopyState dcs )
        {
            if ( dsAttr != null && baseClass == null ) 
            {
                CodeMemberMethod jm = new CodeMemberMethod();
                nn_classDecl.Members.Add( jm );
                jm.Parameters.Add( new CodeParameterDeclarationExpression( new CodeTypeReference( typeof( Transaction ) ), "tran" ) );
                jm.PrivateImplementationType = new CodeTypeReference( typeof( IOdbClass ) );
                jm.Name = "Join";
                // nn_transaction and nn_state are passed by ref, so the helper can assign the
                // object's transaction and state directly.
                jm.Statements.Add( new CodeExpressionStatement( new CodeMethodInvokeExpression( new CodeTypeReferenceExpression( new CodeTypeReference( typeof ( OdbClassHelper ) ) ),"JoinTransaction",
                    new CodeThisReferenceExpression(),
                    new CodeVariableReferenceExpression( "tran" ),
                    new CodeDirectionExpression( FieldDirection.Ref,new CodeFieldReferenceExpression( new CodeThisReferenceExpression(),"nn_transaction" ) ),
                    new CodeDirectionExpression( FieldDirection.Ref,new CodeFieldReferenceExpression( new CodeThisReferenceExpression(),"nn_state" ) ) ) ) );

                CodeMemberMethod lm = new CodeMemberMethod();
                nn_classDecl.Members.Add( lm );
                lm.Name = "Leave";
                lm.PrivateImplementationType = new CodeTypeReference( typeof( IOdbClass ) );
                lm.Parameters.Add( new CodeParameterDeclarationExpression( new CodeTypeReference( typeof( Transaction ) ), "tran" ) );
                lm.Parameters.Add( new CodeParameterDeclarationExpression( new CodeTypeReference( typeof( bool ) ), "undo" ) );
                // Leave first lets LeaveTransaction update the fields, then runs nn_undo when undo
                // is true and nn_committed otherwise.
                lm.Statements.Add( new CodeExpressionStatement( new CodeMethodInvokeExpression( new CodeTypeReferenceExpression( new CodeTypeReference( typeof( OdbClassHelper ) ) ), "LeaveTransaction",
                    new CodeThisReferenceExpression(),
                    new CodeVariableReferenceExpression( "tran" ),
                    new CodeVariableReferenceExpression( "undo" ),
                    new CodeDirectionExpression( FieldDirection.Ref, new CodeFieldReferenceExpression( new CodeThisReferenceExpression(), "nn_transaction" ) ),
                    new CodeDirectionExpression( FieldDirection.Ref, new CodeFieldReferenceExpression( new CodeThisReferenceExpression(), "nn_state" ) ) ) ) );

                CodeConditionStatement ccs = new CodeConditionStatement();
                lm.Statements.Add( ccs );
                ccs.TrueStatements.Add( new CodeMethodInvokeExpression( new CodeThisReferenceExpression(), "nn_undo" ) );
                ccs.FalseStatements.Add( new CodeMethodInvokeExpression( new CodeThisReferenceExpression(), "nn_committed" ) );
                ccs.Condition = new CodeVariableReferenceExpression( "undo");
            }

            // Stored on the phase so other code can fill in the undo body. In a derived class the
            // override first calls base.nn_undo, so undo runs through the whole hierarchy.
            CodeMemberMethod cm = new CodeMemberMethod();
            nn_classDecl.Members.Add( cm );
            cm.Attributes = MemberAttributes.Family;
            

            cm.Name = "nn_undo";
            if ( dsAttr == null || baseClass != null )
            {
                cm.Attributes |= MemberAttributes.Override;
                cm.Statements.Add( new CodeMethodInvokeExpression( new CodeBaseReferenceExpression(), "nn_undo" ) );
            }
            dcs.UndoMethod = cm;

            // nn_committed follows the same pattern as nn_undo and is stored as the phase's
            // CopyMethod. Create also calls it in ImplementCreate2.
            CodeMemberMethod em = new CodeMemberMethod();
            nn_classDecl.Members.Add( em );
            em.Attributes = MemberAttributes.Family;
            em.Name = "nn_committed";
            if ( dsAttr == null || baseClass != null )
            {
                em.Attributes |= MemberAttributes.Override;
                em.Statements.Add( new CodeMethodInvokeExpression( new CodeBaseReferenceExpression(), "nn_committed" ) );
            }
            dcs.CopyMethod = em;
        }

        /// <summary>
        /// Root classes only: an explicit IOdbClass.CurrentTransaction getter returning
        /// nn_transaction.
        /// </summary>
        protected void ImplementTransaction()
        {
            if ( dsAttr != null && baseClass == null )
            {
                CodeMemberProperty cp = new CodeMemberProperty();
                cp.Name = "CurrentTransaction";
                cp.PrivateImplementationType = new CodeTypeReference( typeof( IOdbClass ) );
                cp.Type = new CodeTypeReference( typeof( Transaction ) );
                cp.GetStatements.Add( new CodeMethodReturnStatement( new CodeFieldReferenceExpression( new CodeThisReferenceExpression(), "nn_transaction" ) ) );
                nn_classDecl.Members.Add( cp );
            }
        }

        /// <summary>
        /// A root class gets an explicit BeginCommit that first runs OdbClassHelper.VerifyClass on
        /// the object and then the nn_verifyData hook.
        /// </summary>
        protected void ImplementVerify( DefineVerifyValues dvv )
        {
            if ( dsAttr != null && baseClass == null )
            {
                CodeMemberMethod em1 = new CodeMemberMethod();
                nn_classDecl.Members.Add( em1 );
                em1.Name = "BeginCommit";
                em1.PrivateImplementationType = new CodeTypeReference( typeof( IOdbClass ) );
                em1.Statements.Add( new CodeMethodInvokeExpression( new CodeTypeReferenceExpression( new CodeTypeReference( typeof ( OdbClassHelper ) ) ), "VerifyClass"
                        ,new CodeThisReferenceExpression() ));
                em1.Statements.Add( new CodeMethodInvokeExpression( new CodeThisReferenceExpression(), "nn_verifyData" ) );
            }
            // The nn_verifyData hook is stored as the phase's VerifyMethod for other code to fill.
            // Derived overrides call the base version first.
            CodeMemberMethod em = new CodeMemberMethod();
            nn_classDecl.Members.Add( em );
            em.Attributes = MemberAttributes.Family;
            em.Name = "nn_verifyData";
            if ( dsAttr == null || baseClass != null )
            {
                em.Attributes |= MemberAttributes.Override;
                em.Statements.Add( new CodeMethodInvokeExpression( new CodeBaseReferenceExpression(), "nn_verifyData" ) );
            }
            dvv.VerifyMethod = em;
        }
        
        /// <summary>
        /// Root classes only: declares Create(tran, provider, cache), Undelete and IOdbView.Attach.
        /// Create's body is added later in ImplementCreate2.
        /// </summary>
        protected virtual void ImplementCreate( DefineCreateValues dcv )
        {
            if( dsAttr == null || baseClass != null ) 
                return;
            CodeMemberMethod cm = new CodeMemberMethod();
            cm.Parameters.Add( new CodeParameterDeclarationExpression( new CodeTypeReference( typeof( Transaction ) ), "tran" ) );
			cm.Parameters.Add( new CodeParameterDeclarationExpression( new CodeTypeReference( typeof( OdbDataProvider ) ), "provider" ) );
			cm.Parameters.Add( new CodeParameterDeclarationExpression( new CodeTypeReference( typeof( ObDataCache ) ), "cache" ) );
            nn_classDecl.Members.Add( cm );
            cm.Attributes = MemberAttributes.Public;
            cm.Name = "Create";
            // Only the VB provider gets the IOdbClass implementation link on Create; for other
            // providers it is emitted as a plain public method.
            if( dom is Microsoft.VisualBasic.VBCodeProvider )
            {
                cm.PrivateImplementationType = new CodeTypeReference( typeof( IOdbClass ) );
            }
            // The phase keeps the method so its statements can be added during FinalizePhase.
            dcv.CreateMethod = cm;

            CodeMemberMethod cm2 = new CodeMemberMethod();
            nn_classDecl.Members.Add( cm2 );
            cm2.PrivateImplementationType = new CodeTypeReference( typeof( IOdbClass ) );
            cm2.Attributes = MemberAttributes.Public;
            cm2.Name = "Undelete";
            // Undelete passes nn_state by ref so OdbClassHelper.UndeleteClass can change the
            // object's state.
            cm2.Statements.Add( new CodeMethodInvokeExpression( new CodeTypeReferenceExpression( new CodeTypeReference( typeof ( OdbClassHelper ) ) ), "UndeleteClass",
                new CodeThisReferenceExpression(), new CodeDirectionExpression( FieldDirection.Ref, 
                    new CodeFieldReferenceExpression( new CodeThisReferenceExpression(), "nn_state" ) ) ) );
            
            CodeMemberMethod cm1 = new CodeMemberMethod();
            cm1.Parameters.Add( new CodeParameterDeclarationExpression( new CodeTypeReference( typeof( OdbDataProvider ) ), "provider" ) );
			cm1.Parameters.Add( new CodeParameterDeclarationExpression( new CodeTypeReference( typeof( ObDataCache ) ), "cache" ) );
            nn_classDecl.Members.Add( cm1 );
            // Attach hands the provider and cache to OdbClassHelper.AttachProvider, which can
            // assign nn_state, nn_provider and nn_cache through the ref arguments.
            cm1.PrivateImplementationType = new CodeTypeReference( typeof( IOdbView ) );
            cm1.Name = "Attach";
            cm1.Statements.Add( new CodeMethodInvokeExpression( new CodeTypeReferenceExpression( new CodeTypeReference( typeof( OdbClassHelper ) ) ), "AttachProvider",
                new CodeThisReferenceExpression(),
                new CodeVariableReferenceExpression( "provider" ),
				new CodeVariableReferenceExpression( "cache" ),
                new CodeDirectionExpression( FieldDirection.Ref, new CodeFieldReferenceExpression( new CodeThisReferenceExpression(), "nn_state" ) ),
                new CodeDirectionExpression( FieldDirection.Ref, new CodeFieldReferenceExpression( new CodeThisReferenceExpression(), "nn_provider" ) ),
				new CodeDirectionExpression( FieldDirection.Ref, new CodeFieldReferenceExpression( new CodeThisReferenceExpression(), "nn_cache" ) ) ) );
        }
        
        /// <summary>
        /// Returns when no Create method was recorded on the phase, as for derived classes or
        /// classes without dsAttr.
        /// </summary>
        protected virtual void ImplementCreate2( DefineCreateValues dcv )
        {
            if ( dcv.CreateMethod == null )
                return;
            // Appended at finalization, after anything other code put into Create: nn_committed
            // runs first, then OdbClassHelper.CreateClass receives the arguments and ref access to
            // state, provider and cache.
            dcv.CreateMethod.Statements.Add( new CodeMethodInvokeExpression( new CodeThisReferenceExpression(), "nn_committed" ) );
            dcv.CreateMethod.Statements.Add( new CodeExpressionStatement( new CodeMethodInvokeExpression( new CodeTypeReferenceExpression( new CodeTypeReference( typeof( OdbClassHelper ) ) ), "CreateClass",
                new CodeThisReferenceExpression(),
                new CodeVariableReferenceExpression( "tran" ),
                new CodeVariableReferenceExpression( "provider" ),
                new CodeVariableReferenceExpression( "cache" ),
                new CodeDirectionExpression( FieldDirection.Ref, new CodeFieldReferenceExpression( new CodeThisReferenceExpression(), "nn_state" ) ),
                new CodeDirectionExpression( FieldDirection.Ref, new CodeFieldReferenceExpression( new CodeThisReferenceExpression(), "nn_provider" ) ),
                new CodeDirectionExpression( FieldDirection.Ref, new CodeFieldReferenceExpression( new CodeThisReferenceExpression(), "nn_cache" ) ) ) ) );
        }
        /// <summary>
        /// A root class gets a public Delete that runs the nn_DeleteObject hook and then
        /// OdbClassHelper.DeleteClass with ref access to nn_state.
        /// </summary>
        protected virtual void ImplementDeleteWithCheck( DefineDeleteValues ddv )
        {            
            if( dsAttr != null && baseClass == null ) 
            {                
                CodeMemberMethod cm1 = new CodeMemberMethod();
                nn_classDecl.Members.Add( cm1 );
                cm1.Attributes = MemberAttributes.Public;                
                cm1.Name = "Delete";
                // As with Create, the VB provider alone gets the IOdbClass implementation link.
                if( dom is Microsoft.VisualBasic.VBCodeProvider )
                {
                    cm1.PrivateImplementationType = new CodeTypeReference( typeof( IOdbClass ) );
                }                
                cm1.Statements.Add( new CodeMethodInvokeExpression( new CodeThisReferenceExpression(), "nn_DeleteObject" ) );
                cm1.Statements.Add( new CodeMethodInvokeExpression( new CodeTypeReferenceExpression( new CodeTypeReference( typeof ( OdbClassHelper ) ) ), "DeleteClass",
                    new CodeThisReferenceExpression(), new CodeDirectionExpression( FieldDirection.Ref, 
                        new CodeFieldReferenceExpression( new CodeThisReferenceExpression(), "nn_state" ) )  ) );
            }
            // The nn_DeleteObject hook is stored as the phase's DeleteMethod. Derived overrides
            // first call the base version, so deletion steps run through the whole hierarchy.
            CodeMemberMethod cm = new CodeMemberMethod();
            nn_classDecl.Members.Add( cm );            
            cm.Attributes = MemberAttributes.Family;
            cm.Name = "nn_DeleteObject";
            if( dsAttr == null || baseClass != null ) 
            {
                cm.Attributes |= MemberAttributes.Override;
                cm.Statements.Add( new CodeMethodInvokeExpression( new CodeBaseReferenceExpression(), "nn_DeleteObject" ) );
            }
            ddv.DeleteMethod = cm;
        }

		/// <summary>
		/// Fills pkClass as an ObKey subclass with one field per key, three constructors, and
		/// KeysEqual, KeysHash and Keys overrides. The loop below extends all of them in the same
		/// key order.
		/// </summary>
		public static void MakeKeyClass( CodeDomProvider dom, CodeTypeDeclaration pkClass, List < PropertyGenerator > keys )
		{
            // A class without any identity property cannot get a key class, so generation stops
            // with the translatable error.
            if ( keys.Count == 0 )
                throw new FendatoException ( "errNoPrimaryKey", errNoPrimaryKey );
			pkClass.BaseTypes.Add( new CodeTypeReference( typeof( ObKey ) ) );
			pkClass.TypeAttributes = TypeAttributes.Public;

			// First constructor: the provider plus one parameter per key; the loop adds those
			// parameters and copies each one into its field.
			CodeConstructor code = new CodeConstructor();
			code.Attributes = MemberAttributes.Public;
			code.Parameters.Add( new CodeParameterDeclarationExpression( new CodeTypeReference( typeof( OdbDataProvider ) ), "_provider" ) );
			code.BaseConstructorArgs.Add( new CodeVariableReferenceExpression( "_provider" ) );
			pkClass.Members.Add( code );

			// Second constructor: copies another key. It reads key.Keys() into pkeys and casts
			// element i into the field of key i, which relies on Keys() returning values in the
			// same order this class declares them.
			CodeConstructor code1 = new CodeConstructor();
			code1.Attributes = MemberAttributes.Public;
			code1.Parameters.Add( new CodeParameterDeclarationExpression( typeof( ObKey ), "key" ) );
			pkClass.Members.Add( code1 );
			code1.BaseConstructorArgs.Add( new CodeVariableReferenceExpression( "key"  ) );
			code1.Statements.Add( new CodeVariableDeclarationStatement( new CodeTypeReference( typeof( object [] ) ), "pkeys",
				new CodeMethodInvokeExpression ( new CodeVariableReferenceExpression( "key" ),"Keys" ) ) );
			
			// Third constructor: the provider and DBNull, forwarded to the base. GetPrimaryKey
			// uses it when any key value is null.
			CodeConstructor code2 = new CodeConstructor();
			code2.Attributes = MemberAttributes.Public;
			code2.Parameters.Add( new CodeParameterDeclarationExpression( new CodeTypeReference( typeof( OdbDataProvider ) ), "_provider" ) );
			code2.Parameters.Add( new CodeParameterDeclarationExpression( new CodeTypeReference( typeof( DBNull ) ), "_null" ) );
			code2.BaseConstructorArgs.Add( new CodeVariableReferenceExpression( "_provider" ) );
			code2.BaseConstructorArgs.Add( new CodeVariableReferenceExpression( "_null" ) );
			pkClass.Members.Add( code2 );
		
			// KeysEqual casts the other key to this key class and ANDs a comparison of each field;
			// for keys a and b it becomes this.a == other.a && this.b == other.b.
			CodeMemberMethod keyequals = new CodeMemberMethod();
			keyequals.Attributes = MemberAttributes.Family | MemberAttributes.Override;
			keyequals.Name = "KeysEqual";
			keyequals.ReturnType = new CodeTypeReference( typeof( bool ) );
			keyequals.Parameters.Add( new CodeParameterDeclarationExpression( new CodeTypeReference( typeof( ObKey ) ), "key" ) );
			CodeMethodReturnStatement breturn = new CodeMethodReturnStatement();
			keyequals.Statements.Add( breturn );
			pkClass.Members.Add( keyequals );

			// KeysHash starts from the first field's hash and folds in each further field with
			// ObKey.AddHash. Three keys a, b, c give AddHash(AddHash(a.GetHashCode(),
			// b.GetHashCode()), c.GetHashCode()).
			CodeMemberMethod keyshash = new CodeMemberMethod();
			keyshash.Attributes = MemberAttributes.Family | MemberAttributes.Override;
			keyshash.Name = "KeysHash";
			keyshash.ReturnType = new CodeTypeReference( typeof( int ) );
            CodeMethodReturnStatement breturnkeys = new CodeMethodReturnStatement();
			keyshash.Statements.Add( breturnkeys );		
			pkClass.Members.Add( keyshash );

			// Keys returns the fields as an object array in loop order; the ObKey constructor
			// above reads them back by the same index.
			CodeMemberMethod keys2 = new CodeMemberMethod();
			keys2.Attributes = MemberAttributes.Public | MemberAttributes.Override;
			keys2.Name = "Keys";
			keys2.ReturnType = new CodeTypeReference( typeof( object[] ) );
			CodeMethodReturnStatement breturn1 = new CodeMethodReturnStatement();
			CodeArrayCreateExpression a1 = new CodeArrayCreateExpression();
			breturn1.Expression = a1; 
			a1.CreateType = new CodeTypeReference( typeof( object[] ) );
			keys2.Statements.Add( breturn1 );
			pkClass.Members.Add( keys2 );
			
			// i tracks the position of each key in the pkeys array and must advance exactly once
			// per key.
			int i = 0;
			foreach( PropertyGenerator pg in keys )
			{
				code.Parameters.Add( new CodeParameterDeclarationExpression( pg.KeyType(), pg.MakeName( "p" ) ) );
				code.Statements.Add( new CodeAssignStatement( new CodeFieldReferenceExpression( new CodeThisReferenceExpression(), pg.MakeName( "f" ) ), 
					new CodeVariableReferenceExpression( pg.MakeName( "p" ) ) ) );
				pkClass.Members.Add( new CodeMemberField( pg.KeyType(), pg.MakeName( "f" ) ) );
					
				code1.Statements.Add( new CodeAssignStatement( new CodeFieldReferenceExpression( new CodeThisReferenceExpression(), pg.MakeName( "f" ) ),
					new CodeCastExpression( pg.KeyType(), new CodeArrayIndexerExpression( new CodeVariableReferenceExpression( "pkeys" ) , new CodePrimitiveExpression( i ) ) ) ) );
			
				CodeExpression sm = null;
				// For VB the field comparison is emitted as an Equals call; other providers get
				// the value-equality operator.
				if( dom is Microsoft.VisualBasic.VBCodeProvider )
				{
					sm = new CodeMethodInvokeExpression( new CodeFieldReferenceExpression(  new CodeThisReferenceExpression(),pg.MakeName( "f" ) )
						,"Equals",new CodeFieldReferenceExpression( new CodeCastExpression( new CodeTypeReference( pkClass.Name ), 
						new CodeVariableReferenceExpression( "key" ) ), pg.MakeName( "f" ) ) );
				}
				else
				{
					sm = new CodeBinaryOperatorExpression( new CodeFieldReferenceExpression(  new CodeThisReferenceExpression(),pg.MakeName( "f" ) )
						,CodeBinaryOperatorType.ValueEquality,new CodeFieldReferenceExpression( new CodeCastExpression( new CodeTypeReference( pkClass.Name ), 
						new CodeVariableReferenceExpression( "key" ) ), pg.MakeName( "f" ) ) );
				}

				// The first key sets the expression and later keys are ANDed onto it, so a single
				// key produces no leading operator.
				if( breturn.Expression != null )
				{
					breturn.Expression = new CodeBinaryOperatorExpression( breturn.Expression, CodeBinaryOperatorType.BooleanAnd, sm );
				}
				else
				{
					breturn.Expression = sm;
				}
				CodeMethodInvokeExpression cm = new CodeMethodInvokeExpression( new CodeFieldReferenceExpression(  new CodeThisReferenceExpression(),pg.MakeName( "f" ) ),"GetHashCode" );

                // Same pattern for the hash: the first key's GetHashCode is used as it is, and
                // each later key wraps the running expression in ObKey.AddHash.
                if (breturnkeys.Expression != null)
                {
                    breturnkeys.Expression = new CodeMethodInvokeExpression(new CodeTypeReferenceExpression(typeof (ObKey)), "AddHash", 
                        breturnkeys.Expression,cm);
                }
                else
                {
                    breturnkeys.Expression = cm;
                }

				// Each field is added to the Keys array at the same index i that the copy
				// constructor uses.
				a1.Initializers.Add( new CodeFieldReferenceExpression ( new CodeThisReferenceExpression(),pg.MakeName( "f" ) ) ) ;
				i++;
			}	
		}

        /// <summary>
        /// Collects the child generators whose ControlType is Identity, in ChildGenerators order;
        /// each access builds a new list. This order fixes the parameter, field and Keys order of
        /// the key class.
        /// </summary>
        List < PropertyGenerator > PrimaryKeys
        {
            get
            {
                List < PropertyGenerator > ret = new List < PropertyGenerator >();
                foreach( PropertyGenerator pg in ChildGenerators )
                {
                    if ( pg.ControlType == NControlPropertyTypes.Identity )
                    {
                        ret.Add( pg );
                    }
                }
                return ret;
            }
        }
		
		#endregion
        /// <summary>
        /// Message thrown by MakeKeyClass when no identity property exists, marked for translation
        /// and raised together with the key "errNoPrimaryKey".
        /// </summary>
        [Translatable]
        const string errNoPrimaryKey = "Each class must declare a primary key";
        /// <summary>
        /// The attribute handed to the constructor, also passed to ViewGenBase.
        /// </summary>
        protected NObjectAttribute objectAttr;
	}
}
