namespace Norrinex.ORMapper.Base.NPath 
{
	using System.ComponentModel;
	using Norrinex.ORMapper.Support;

	/// <summary>
	///		Summary description for NPath_errors.
	/// </summary>
	internal class NPath_errors : System.ComponentModel.Component
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		internal TString errMemberAmbiquous;

		internal TString errNoMember;

		internal TString errMemberType;

		internal TString errMemberType2;

		internal TString errToken;

		internal TString errMissignChar;

		internal TString errDelims;

		internal TString errNoGlobalMember;

		internal NPath_errors()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		internal NPath_errors(System.ComponentModel.IContainer container)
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
		protected override void Dispose( bool disposing )
		{
			// To release resource when dispose.
			if( disposing )
			{
				if
					(components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.errMemberAmbiquous = new TString(this.components);
			this.errNoMember = new TString(this.components);
			this.errMemberType = new TString(this.components);
			this.errMemberType2 = new TString(this.components);
			this.errToken = new TString(this.components);
			this.errMissignChar = new TString(this.components);
			this.errDelims = new TString(this.components);
			this.errNoGlobalMember = new TString(this.components);

			// Initialize default property values for internal objects
			this.errMemberAmbiquous.Text = "Member {0} is ambiquous definition in class {1}";
			this.errNoMember.Text = "Member {0} is not defined in class {1} or member is not public.";
			this.errMemberType.Text = "Member {0} in class {1} must be field or property";
			this.errMemberType2.Text = "Member {0} in class {1} must be a method";
			this.errToken.Text = "Invalid token {0}({1}) in expression";
			this.errMissignChar.Text = "Missign {0} from expression";
			this.errDelims.Text = "Invalid , or ] in expression";
			this.errNoGlobalMember.Text = "Member {0} is not defined in global classes";
		}
		#endregion

		
		/// <summary>
		/// The globals Instance of TheResources class.
		/// </summary>
		internal static NPath_errors SR = new NPath_errors(); 
	}
}
