using System;

namespace Norrinex.ORMapper.DataProviders
{
	/// <summary>
	/// The SQL body of a database view ("AS SELECT ..."). ProviderType names the statement builder
	/// the body is written for; a body without ProviderType serves every provider.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public class SQLViewAttribute : Attribute
	{
		private string viewContents;
		private string providerType;

		public SQLViewAttribute(string viewContents)
		{
			this.viewContents = viewContents;
		}

		public string ViewContents
		{
			get { return viewContents; }
		}

		public string ProviderType
		{
			get { return providerType; }
			set { providerType = value; }
		}
	}
}
