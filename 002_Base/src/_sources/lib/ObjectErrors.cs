/*
 * Holds the mapper's error message templates as TString components, which InitializeComponent
 * creates and fills in and the static SR instance shares. The {0} and {1} markers are format
 * placeholders, and the errCtrlProperty text is loaded from the class's resource file instead of a
 * literal.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

using Norrinex.ORMapper.Support;

namespace Norrinex.ORMapper.Base
{
    internal class NNErrors : Component
    {
        #region class members

        private System.ComponentModel.IContainer components;

        internal TString errMissignDataSourceAttribute;
        internal TString errInvalidBaseClass;
        internal TString errNoClasses;
        internal TString errEditHistory;
        internal TString errNoClassType;
        internal TString errRootType;
        internal TString errState2;
        internal TString errNotDeleted;
        internal TString errCtrlPropertyCount;
        internal TString errCtrlProperty;
        internal TString errLinkAssign;

        #endregion

        #region constructors

        public NNErrors()
        {
            InitializeComponent();
        }

        public NNErrors(IContainer container)
        {
            // Adding to the container first means it will dispose this component when it is itself
            // disposed.
            container.Add(this);
            InitializeComponent();
        }

        #endregion
        #region component generated code

        protected override void Dispose(bool disposing)
        {
            // The inner container is released only on explicit disposal, not from the finalizer
            // path.
            if(disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NNErrors));
            this.errMissignDataSourceAttribute = new Norrinex.ORMapper.Support.TString(this.components);
            this.errInvalidBaseClass = new Norrinex.ORMapper.Support.TString(this.components);
            this.errNoClasses = new Norrinex.ORMapper.Support.TString(this.components);
            this.errEditHistory = new Norrinex.ORMapper.Support.TString(this.components);
            this.errNoClassType = new Norrinex.ORMapper.Support.TString(this.components);
            this.errRootType = new Norrinex.ORMapper.Support.TString(this.components);
            this.errState2 = new Norrinex.ORMapper.Support.TString(this.components);
            this.errNotDeleted = new Norrinex.ORMapper.Support.TString(this.components);
            this.errCtrlPropertyCount = new Norrinex.ORMapper.Support.TString(this.components);
            this.errCtrlProperty = new Norrinex.ORMapper.Support.TString(this.components);
            this.errLinkAssign = new Norrinex.ORMapper.Support.TString(this.components);
            // 
            // errMissignDataSourceAttribute
            // 
            this.errMissignDataSourceAttribute.Text = "No DataSourceAttribute declared for class {0}";
            // 
            // errInvalidBaseClass
            // 
            this.errInvalidBaseClass.Text = "Invalid base class {0} for class {1}";
            // 
            // errNoClasses
            // 
            this.errNoClasses.Text = "No database classes declared in assembly {0}";
            // 
            // errEditHistory
            // 
            this.errEditHistory.Text = "Cannot edit history object";
            // 
            // errNoClassType
            // 
            this.errNoClassType.Text = "Error in database class {0}. Database class inheritance requires that base class " +
                "declares classType control property";
            // 
            // errRootType
            // 
            this.errRootType.Text = "Unable to resolve type {0}";
            // 
            // errState2
            // 
            this.errState2.Text = "Object must belong to a transaction";
            // 
            // errNotDeleted
            // 
            this.errNotDeleted.Text = "Object is not deleted";
            // 
            // errCtrlPropertyCount
            // 
            this.errCtrlPropertyCount.Text = "Multiltiple control properties on class {0} property {1}";
            // 
            // errCtrlProperty
            // 
            this.errCtrlProperty.Text = resources.GetString("errCtrlProperty.Text");
            // 
            // errLinkAssign
            // 
            this.errLinkAssign.Text = "Object must be initialized (created or loaded) before link values can be set.";
        }

        #endregion

        /// <summary>
        /// One shared instance is created before the class is first used. It belongs to no
        /// container.
        /// </summary>
        internal static NNErrors SR = new NNErrors();
    }
}
