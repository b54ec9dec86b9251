/*
 * Generates the source code for a link from one persisted class to another: a typed property, a
 * nested foreign-key class and a LinkToValue backing field. SetLinkInfo must run first, because it
 * supplies the target class name and the local key-field generators that every other method reads.
 * InitializePhase then sends each generator phase to a matching method, which adds statements to
 * the property, the load, loaded, undo and verify methods, or the foreign-key list. At run time
 * the generated getter resolves the link lazily through the backing field, and the load and undo
 * code clears that resolution so it is done again.
 */
using System;
using System.Collections.Generic;

using System.CodeDom;

namespace Norrinex.ORMapper.Base.Generator {
    public class LinkPropertyGenerator : PropertyGenerator, IInitLinkGenerator {
        /// <summary>
        /// Name of the target class; it is used for the property type and to build that class's
        /// nested PrimaryKey type.
        /// </summary>
        protected String toClass;
        /// <summary>
        /// Generators for the local fields that hold the target's key, in the same order as the
        /// target's primary key values.
        /// </summary>
        protected List<PropertyGenerator> fromFields;

        public LinkPropertyGenerator(LinkToAttribute fvAttr)
            : base(fvAttr) {
        }

        /// <summary>
        /// Every phase except DefineVerifyValues returns early, so the base class only sees phases
        /// not handled here, plus verification.
        /// </summary>
        public override void InitializePhase(GeneratorPhase phase, IGenerateReport report) {
            if (phase is DefinePropertyPhase) {
                GenProperty((DefinePropertyPhase)phase);
                return;
            }
            if (phase is DefineViewLoad) {
                GenLoadProperty((DefineViewLoad)phase);
                return;
            }
            if (phase is DefineViewLoaded) {
                GenLoadedProperty((DefineViewLoaded)phase);
                return;
            }
            if (phase is DefineViewSave) {
                GenSaveProperty((DefineViewSave)phase);
                return;
            }
            if (phase is DefineGetForeignKeys) {
                CreateForeignKey((DefineGetForeignKeys)phase);
                return;
            }
            if (phase is DefineCopyState) {
                GenCopyState((DefineCopyState)phase);
                return;
            }
            if (phase is DefineVerifyValues)
                GenVerifyData((DefineVerifyValues)phase);
            base.InitializePhase(phase, report);
        }

        private bool IsMandatory {
            get { return ((LinkToAttribute)fvAttr).Mandatory; }
        }

        /// <summary>
        /// Adds Indexed=false to the emitted attribute only when the link is not indexed, because
        /// LinkToAttribute's constructor already defaults Indexed to true.
        /// </summary>
        protected override CodeAttributeDeclaration GenFieldValueAttribute() {
            CodeAttributeDeclaration cad = base.GenFieldValueAttribute();
            LinkToAttribute lt = fvAttr as LinkToAttribute;
            if (lt != null && !lt.Indexed)
                cad.Arguments.Add(new CodeAttributeArgument("Indexed", new CodePrimitiveExpression(false)));
            return cad;
        }

        /// <summary>
        /// Emits three members on the type being generated: the public property typed as the target
        /// class, a nested key class built from fromFields, and a private LinkToValue&lt;target&gt;
        /// backing field that the property's accessors read and write.
        /// </summary>
        protected void GenProperty(DefinePropertyPhase dvp) {
            prop = new CodeMemberProperty();
            dvp.TypeDeclaration.Members.Add(prop);
            prop.Name = MakeName(null);
            CodeTypeReference lvt = new CodeTypeReference("Norrinex.ORMapper.Base.LinkToValue", new CodeTypeReference[] { new CodeTypeReference(toClass) });
            prop.Type = new CodeTypeReference(toClass);
            GenAttributes(dvp);
            prop.Attributes = memberAttr;
            CodeTypeDeclaration fk = new CodeTypeDeclaration(MakeName("FK"));
            dvp.TypeDeclaration.Members.Add(fk);
            ClassGenBase.MakeKeyClass(dvp.DomCompiler, fk, fromFields);
            LinkGenGetSet(dvp);
            CodeMemberField cmf = new CodeMemberField(lvt, MakeName("_fld"));
            dvp.TypeDeclaration.Members.Add(cmf);
        }

        /// <summary>
        /// Builds the getter as "if any key field is null then _fld.ResolveNull() else
        /// _fld.Resolve(new Target.PrimaryKey(provider, keys...), this); return _fld.Value;". The
        /// condition joins each field's null test with OR, so with two key fields A and B it reads
        /// "A is null || B is null". A setter is only added for classes.
        /// </summary>
        protected virtual void LinkGenGetSet(DefinePropertyPhase dvp) {
            CodeConditionStatement cndNull = new CodeConditionStatement();
            prop.GetStatements.Add(cndNull);
            cndNull.TrueStatements.Add(new CodeExpressionStatement(
                new CodeMethodInvokeExpression(
                    new CodeFieldReferenceExpression(
                        new CodeThisReferenceExpression(), MakeName("_fld")), "ResolveNull")));
            foreach (PropertyGenerator pg in fromFields) {
                if (cndNull.Condition == null)
                    cndNull.Condition = pg.GenKeyValueIsNull();
                else
                    cndNull.Condition = new CodeBinaryOperatorExpression(cndNull.Condition, CodeBinaryOperatorType.BooleanOr, pg.GenKeyValueIsNull());
            }
            cndNull.FalseStatements.Add(new CodeExpressionStatement(
                new CodeMethodInvokeExpression(
                    new CodeFieldReferenceExpression(
                        new CodeThisReferenceExpression(), MakeName("_fld")), "Resolve",
                        CreateKey(prop.Type.BaseType + ".PrimaryKey"),
                        new CodeThisReferenceExpression())));
            prop.GetStatements.Add(new CodeMethodReturnStatement(
                new CodePropertyReferenceExpression(
                    new CodeFieldReferenceExpression(
                        new CodeThisReferenceExpression(), MakeName("_fld")), "Value")));
            if (!dvp.IsClass)
                return;
            // The setter first passes the owner, the property name, the backing field and the new
            // value to the CheckLinkAssign helper, and only then rewrites the key fields.
            prop.SetStatements.Add(ViewGenBase.RefObjHelperInvoke("CheckLinkAssign",
                new CodeThisReferenceExpression(),
                new CodePrimitiveExpression(prop.Name),
                new CodeFieldReferenceExpression(
                    new CodeThisReferenceExpression(), MakeName("_fld")),
                new CodePropertySetValueReferenceExpression()));
            // Assigning null clears each key field to the default of its key type, so the getter's
            // null test then takes the ResolveNull path.
            CodeConditionStatement fromNull = new CodeConditionStatement();
            fromNull.Condition = new CodeBinaryOperatorExpression(
                    new CodePropertySetValueReferenceExpression(),
                    CodeBinaryOperatorType.IdentityEquality,
                    new CodePrimitiveExpression(null));
            prop.SetStatements.Add(fromNull);
            foreach (PropertyGenerator pg in fromFields) {
                fromNull.TrueStatements.Add(new CodeAssignStatement(
                    new CodeFieldReferenceExpression(
                        new CodeThisReferenceExpression(), pg.MakeName(null)),
                    new CodeDefaultValueExpression(pg.KeyType())));
            }
            // A non-null value is cast to IOdbClass and its primary key values are spread onto the
            // key fields by position. With two fields A and B, A receives pkeys[0] and B receives
            // pkeys[1], so fromFields must follow the target's key order.
            fromNull.FalseStatements.Add(new CodeVariableDeclarationStatement(new CodeTypeReference(typeof(Object[])), "pkeys",
                new CodeMethodInvokeExpression(
                    new CodeMethodInvokeExpression(
                        new CodeCastExpression(new CodeTypeReference(typeof(IOdbClass)),
                        new CodePropertySetValueReferenceExpression()),
                        "GetPrimaryKey"), "Keys")));
            int keyIdx = 0;
            foreach (PropertyGenerator pg in fromFields) {
                fromNull.FalseStatements.Add(new CodeAssignStatement(
                    new CodeFieldReferenceExpression(
                        new CodeThisReferenceExpression(), pg.MakeName(null)),
                    pg.GenAssignKeyValue(new CodeArrayIndexerExpression(new CodeVariableReferenceExpression("pkeys"), new CodePrimitiveExpression(keyIdx)))));
                keyIdx++;
            }
        }

        /// <summary>
        /// Builds "(_fld.Resolved || _fld.ResolveFromCache(key, this)) &amp;&amp; _fld.IsNotNull".
        /// The OR short-circuits, so an already resolved link skips the cache lookup, and the whole
        /// test is false when the link resolves to null.
        /// </summary>
        internal CodeExpression AvailableFromCache {
            get {
                CodeExpression valueExp = new CodeFieldReferenceExpression(
                        new CodeThisReferenceExpression(), MakeName("_fld"));
                return new CodeBinaryOperatorExpression(
                    new CodeBinaryOperatorExpression(
                        new CodePropertyReferenceExpression(valueExp, "Resolved"),
                        CodeBinaryOperatorType.BooleanOr,
                        new CodeMethodInvokeExpression(valueExp, "ResolveFromCache",
                            CreateKey(toClass + ".PrimaryKey"),
                            new CodeThisReferenceExpression())),
                    CodeBinaryOperatorType.BooleanAnd,
                    new CodePropertyReferenceExpression(valueExp, "IsNotNull"));
            }
        }

        /// <summary>
        /// The foreign-key type is the nested class that GenProperty emits under the same generated
        /// name.
        /// </summary>
        public override CodeTypeReference ForeignKeyType() {
            return new CodeTypeReference(MakeName("FK"));
        }

        /// <summary>
        /// Adds code returning new FK(provider, DBNull.Value) when any key field is null, and
        /// otherwise new FK(provider, key values...). A partly null key is therefore reported as a
        /// single DBNull key.
        /// </summary>
        protected void CreateForeignKey(DefineGetForeignKeys dgfk) {
            CodeObjectCreateExpression objCrt = CreateKey(MakeName("FK"));
            CodeObjectCreateExpression objNull = new CodeObjectCreateExpression();
            objNull.CreateType = new CodeTypeReference(MakeName("FK"));
            objNull.Parameters.Add(new CodePropertyReferenceExpression(new CodeCastExpression(new CodeTypeReference(typeof(IOdbView)), new CodeThisReferenceExpression()), "Provider"));
            objNull.Parameters.Add(new CodeFieldReferenceExpression(
                new CodeTypeReferenceExpression(typeof(System.DBNull)), "Value"));
            CodeConditionStatement cndRv = new CodeConditionStatement();

            cndRv.TrueStatements.Add(new CodeMethodReturnStatement(objNull));
            cndRv.FalseStatements.Add(new CodeMethodReturnStatement(objCrt));
            foreach (PropertyGenerator pg in fromFields) {
                if (cndRv.Condition == null)
                    cndRv.Condition = pg.GenKeyValueIsNull();
                else
                    cndRv.Condition = new CodeBinaryOperatorExpression(cndRv.Condition, CodeBinaryOperatorType.BooleanOr, pg.GenKeyValueIsNull());
            }
            dgfk.AddKey(cndRv, new CodeTypeReference(MakeName("FK")));
        }

        /// <summary>
        /// Constructor arguments are the owner's Provider followed by one value per key field in
        /// fromFields order. The same builder makes both the target's PrimaryKey and the local FK
        /// class.
        /// </summary>
        protected CodeObjectCreateExpression CreateKey(string keyName) {
            CodeObjectCreateExpression objCrt = new CodeObjectCreateExpression();
            objCrt.CreateType = new CodeTypeReference(keyName);
            objCrt.Parameters.Add(new CodePropertyReferenceExpression(new CodeCastExpression(new CodeTypeReference(typeof(IOdbView)), new CodeThisReferenceExpression()), "Provider"));
            foreach (PropertyGenerator pg in fromFields) {
                objCrt.Parameters.Add(pg.GenGetKeyValue());
            }
            return objCrt;
        }

        /// <summary>
        /// Clears the link at the start of loading. Each key field's assignment code also gets an
        /// Unresolve call, plus an UpdateFK helper call for classes, so changing a key value makes
        /// the next property read resolve again.
        /// </summary>
        protected void GenLoadProperty(DefineViewLoad dvl) {
            GenUnresolve(dvl.LoadMethod);
            foreach (PropertyGenerator pg in fromFields) {
                pg.AddAssignStatement(new CodeExpressionStatement(
                    new CodeMethodInvokeExpression(
                        new CodeFieldReferenceExpression(
                            new CodeThisReferenceExpression(), MakeName("_fld")), "Unresolve")));
                if (dvl.IsClass) {
                    pg.AddAssignStatement(ViewGenBase.RefObjHelperInvoke("UpdateFK",
                        new CodeThisReferenceExpression(), new CodeTypeOfExpression(MakeName("FK"))));
                }
            }
        }

        /// <summary>
        /// The group string is copied as a literal into the generated code. Passing the property as
        /// the argument runs its getter, so the link is resolved whenever the loader's group
        /// matches.
        /// </summary>
        protected void GenLoadedProperty(DefineViewLoaded dvl) {
            CodeConditionStatement ccs = new CodeConditionStatement();
            dvl.LoadedMethod.Statements.Add(ccs);
            ccs.Condition = new CodeMethodInvokeExpression(
                new CodeTypeReferenceExpression(new CodeTypeReference("Norrinex.ORMapper.Base.LinkToAttribute")),
                "LoadedInGroup", new CodeVariableReferenceExpression("loader"),
                new CodePrimitiveExpression(((LinkToAttribute)fvAttr).Groups));
            ccs.TrueStatements.Add(new CodeMethodInvokeExpression(
                new CodeTypeReferenceExpression(new CodeTypeReference("Norrinex.ORMapper.Base.LinkToAttribute")),
                "PreloadLink", 
                new CodePropertyReferenceExpression(new CodeThisReferenceExpression(), MakeName(null))));
        }

        protected void GenSaveProperty(DefineViewSave dvs) {
        }

        /// <summary>
        /// The undo method clears the cached target, because the restored key fields may point to a
        /// different row.
        /// </summary>
        protected void GenCopyState(DefineCopyState dcs) {
            GenUnresolve(dcs.UndoMethod);
        }

        /// <summary>
        /// Only mandatory links get a check: for an object that OdbClassHelper.IsAlive reports as
        /// live, reading the property resolves the link, and a null result throws
        /// MandatoryException carrying the property name.
        /// </summary>
        protected void GenVerifyData(DefineVerifyValues dvv) {
            if (!IsMandatory)
                return;
            CodeConditionStatement condPrivateStmt = new CodeConditionStatement();
            CodeConditionStatement ccs = new CodeConditionStatement();
            condPrivateStmt.Condition = new CodeMethodInvokeExpression(new CodeTypeReferenceExpression(typeof(OdbClassHelper)), "IsAlive", new CodeThisReferenceExpression());
            ccs.Condition = new CodeBinaryOperatorExpression(
                    new CodePropertyReferenceExpression(new CodeThisReferenceExpression(), MakeName(null)),
                    CodeBinaryOperatorType.IdentityEquality,
                    new CodePrimitiveExpression(null));
            ccs.TrueStatements.Add(
                new CodeThrowExceptionStatement(
                    new CodeObjectCreateExpression(typeof(Norrinex.ORMapper.Base.MandatoryException),
                        new CodePrimitiveExpression(MakeName(null)))));
            condPrivateStmt.TrueStatements.Add(ccs);
            dvv.VerifyMethod.Statements.Add(condPrivateStmt);
        }

        /// <summary>
        /// Virtual so that subclasses can change how the backing field is reset. The load and
        /// copy-state phases share it.
        /// </summary>
        protected virtual void GenUnresolve(CodeMemberMethod method) {
            method.Statements.Add(new CodeExpressionStatement(
                new CodeMethodInvokeExpression(
                    new CodeFieldReferenceExpression(
                        new CodeThisReferenceExpression(), MakeName("_fld")), "Unresolve")));
        }

        /// <summary>
        /// Besides storing the target and the key fields, this writes their generated names joined
        /// by commas into LinkFields, for example "A,B". LinkToAttribute later splits that string
        /// on ',' to find the same fields.
        /// </summary>
        public virtual void SetLinkInfo(string targetClassName, List<PropertyGenerator> fromFields) {
            toClass = targetClassName;
            this.fromFields = fromFields;
            this.propertyType2 = new CodeTypeReference("Norrinex.ORMapper.Base.LinkToValue", new CodeTypeReference[] { new CodeTypeReference(targetClassName) });
            List<String> fieldArray = new List<string>();
            foreach (PropertyGenerator pg in fromFields)
                fieldArray.Add(pg.MakeName(null));
            (fvAttr as LinkToAttribute).LinkFields = String.Join(",", fieldArray.ToArray());
        }
    }
}
