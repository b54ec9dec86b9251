/*
 * Holds localizable error texts as designer-style components. The shared instance SR creates a
 * TString for errNoType and lets ComponentResourceManager fill its properties from the
 * Support_errors resources under the key prefix errNoType. TString is a component that only
 * carries one localizable Text. Dispose on either class disposes the container built in
 * InitializeComponent.
 */
namespace Norrinex.ORMapper.Support {
	internal class Support_errors : System.ComponentModel.Component {
		private System.ComponentModel.IContainer components = null;

		public Support_errors() {
			InitializeComponent();
		}

		public Support_errors(System.ComponentModel.IContainer container) {
			container.Add(this);
			InitializeComponent();
		}

		/// <summary>
		/// Built once when the class is first used; callers read the error texts through this
		/// instance.
		/// </summary>
		internal static Support_errors SR = new Support_errors();
		internal TString errNoType;

		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Support_errors));
			this.errNoType = new TString(this.components);
			resources.ApplyResources(this.errNoType, "errNoType");
			
		}
	}

	public class TString : System.ComponentModel.Component {
		private string text;
		private System.ComponentModel.IContainer components;

		public TString() {
			InitializeComponent();
		}
		public TString(System.ComponentModel.IContainer container) {
			container.Add(this);
			InitializeComponent();
		}
		[System.ComponentModel.Localizable(true)]
		public string Text {
			get {return text; }
			set {text = value; }
		}
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
		}

	}
}
