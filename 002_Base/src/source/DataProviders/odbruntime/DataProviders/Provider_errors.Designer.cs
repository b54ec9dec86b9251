namespace Norrinex.ORMapper.Base.DataProviders 
{
	using System;
	using System.ComponentModel;
	using Norrinex.ORMapper.Support;

	internal class Provider_errors : Component
	{
		private IContainer components;
		internal TString errNoConnection;
		internal TString errNoVersion;

		internal static Provider_errors SR = new Provider_errors();

		public Provider_errors()
		{
			InitializeComponent();
		}

		public Provider_errors(IContainer container)
		{
			container.Add(this);
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			this.errNoConnection = new TString(this.components);
			this.errNoVersion = new TString(this.components);
			this.errNoConnection.Text = "Data provider is not connected";
			this.errNoVersion.Text = "Database initialization error: Version is not available";
		}
	}
}
