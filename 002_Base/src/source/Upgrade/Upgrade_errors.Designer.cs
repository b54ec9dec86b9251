namespace Norrinex.ORMapper.UpgradeTool
{
    using Norrinex.ORMapper.Support;

    
    internal class Upgrade_errors : System.ComponentModel.Component
    {
        
        private System.ComponentModel.IContainer components;
        
        internal TString errLxStringNewline;
        
        internal TString errLxStringEof;

        internal TString errAssume;
        
        private TString errCondition;
        
        internal TString errNoClasses;
        
        internal TString errNoResource;

        internal TString errInvalidToken;

        internal TString errExpression;

        internal TString errVarName;

        internal TString errSelect;
        
        internal TString errQueryMetadata;
        
        public Upgrade_errors()
        {
            this.InitializeComponent();
        }
        
        public Upgrade_errors(System.ComponentModel.IContainer container)
        {
            container.Add(this);
            this.InitializeComponent();
        }
        
        internal static Upgrade_errors SR = new Upgrade_errors();
        
        protected override void Dispose(bool disposing)
        {
            if ((disposing && (this.components != null)))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Upgrade_errors));
            this.errLxStringNewline = new TString(this.components);
            this.errLxStringEof = new TString(this.components);
            this.errAssume = new TString(this.components);
            this.errNoClasses = new TString(this.components);
            this.errCondition = new TString(this.components);
            this.errNoResource = new TString(this.components);
            this.errInvalidToken = new TString(this.components);
            this.errExpression = new TString(this.components);
            this.errVarName = new TString(this.components);
            this.errSelect = new TString(this.components);
            this.errQueryMetadata = new TString(this.components);
            resources.ApplyResources(this.errLxStringNewline, "errLxStringNewline");
            resources.ApplyResources(this.errLxStringEof, "errLxStringEof");
            resources.ApplyResources(this.errAssume, "errAssume");
            resources.ApplyResources(this.errNoClasses, "errNoClasses");
            resources.ApplyResources(this.errCondition, "errCondition");
            resources.ApplyResources(this.errNoResource, "errNoResource");
            resources.ApplyResources(this.errInvalidToken, "errInvalidToken");
            resources.ApplyResources(this.errExpression, "errExpression");
            resources.ApplyResources(this.errVarName, "errVarName");
            resources.ApplyResources(this.errSelect, "errSelect");
            resources.ApplyResources(this.errQueryMetadata, "errQueryMetadata");
        }
    }
}
