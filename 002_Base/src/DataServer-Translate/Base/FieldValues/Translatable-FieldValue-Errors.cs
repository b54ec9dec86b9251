/*
 * Holds the field-value error message texts as TString components. They are built in
 * InitializeComponent under the components container, and one shared instance is exposed through
 * the static SR field.
 */
using System;
using System.ComponentModel;
using Norrinex.ORMapper.Support;


namespace Norrinex.ORMapper.Base {
	internal class FieldValue_Errors : System.ComponentModel.Component {
		private System.ComponentModel.IContainer components;

		// TString AUTO GENERATED
		#region Translatable strings

		internal Norrinex.ORMapper.Support.TString errFieldLength;

		internal Norrinex.ORMapper.Support.TString errNoPrecision;

		internal Norrinex.ORMapper.Support.TString errNoValue;

		internal Norrinex.ORMapper.Support.TString errLinkCacheIsNull;

		#endregion Translatable strings

		// AUTO GENERATE CONSTRUCTOR...
		#region NO CODE LISTING

		public FieldValue_Errors()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Adds itself to the given container before building its messages, so that the container
		/// can dispose it along with its own components.
		/// </summary>
		public FieldValue_Errors(System.ComponentModel.IContainer container) {
			container.Add(this);
			InitializeComponent();
		}	


		#region Component Designer generated code

		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if( components != null )
					components.Dispose();
			}

			base.Dispose( disposing );
		}

		/// <summary>
		/// errNoValue and errFieldLength use composite-format placeholders, {0} for the property
		/// and {1} for the maximum length.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();

			this.errNoPrecision = new Norrinex.ORMapper.Support.TString(components);
			this.errNoValue = new Norrinex.ORMapper.Support.TString(components);
			this.errFieldLength = new Norrinex.ORMapper.Support.TString(components);
			this.errLinkCacheIsNull = new Norrinex.ORMapper.Support.TString(components);
			// 
			// errNoPrecision
			// 
			this.errNoPrecision.Text = "Decimal types must declare a precision";
			// 
			// errNoValue
			// 
			this.errNoValue.Text = "Property {0} is mandatory. You must give a value to it.";
			// 
			// errFieldLength
			// 
			this.errFieldLength.Text = "Value for property {0} is too long. Maximun length is {1}";
			// 
			// errLinkCacheIsNull
			// 
			this.errLinkCacheIsNull.Text = "Cannot assign link to unexisting item. (Forget to call Create?)";

		}
		#endregion

		#endregion NO CODE LISTING

		// Total hack to obtain singleton
		internal static FieldValue_Errors SR = new FieldValue_Errors();
	}
}
