namespace Telerik.Web
{
	using System;

	/// <summary>
	/// Names the IUrlRewriterService that resolves the URLs of the pages holding the control.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public sealed class UrlRewriterServiceAttribute : Attribute
	{
		private string serviceType;

		/// <param name="serviceType">Type name of the IUrlRewriterService</param>
		public UrlRewriterServiceAttribute(string serviceType)
		{
			this.serviceType = serviceType;
		}

		public string ServiceType
		{
			get { return serviceType; }
		}
	}
}
