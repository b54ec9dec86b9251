/*
 * A component that holds the message texts used by the web binding controls, shared through the
 * static SR instance. Each message is a TString owned by a private container. Each has a {0}
 * placeholder that callers fill with a transaction or control ID, or with a sort expression.
 */
using System.ComponentModel;
using Norrinex.ORMapper.Support;

namespace Norrinex.ORMapper.WebBinding
{
    class WebBinder_errors : System.ComponentModel.Component
    {
        /// <summary>
        /// Container that owns the TString components and is disposed together with this component.
        /// </summary>
        private System.ComponentModel.IContainer components;
        internal Norrinex.ORMapper.Support.TString errNoTransaction;
        internal Norrinex.ORMapper.Support.TString errNoTransactionSet;
        internal Norrinex.ORMapper.Support.TString errInvalidSort;

        public WebBinder_errors()
        {
            //This call is required by the Windows.Forms Component Designer.
            InitializeComponent();
        }

        public WebBinder_errors(System.ComponentModel.IContainer container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);
            InitializeComponent();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// The container must exist first because each TString is constructed with it.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();

            errNoTransaction = new TString(components);
            errNoTransactionSet = new TString(components);
            errInvalidSort = new TString(components);

            errNoTransaction.Text = "No tranaction {0} available. Have you renamed transaction component?";
            errNoTransactionSet.Text = "You must define a transaction for control {0} to enable editing";
            errInvalidSort.Text = "Invalid soft expression {0}";
        }


        /// <summary>Stores the only instance of the class.</summary>
        internal static WebBinder_errors SR = new WebBinder_errors();
    }
}
