namespace Telerik
{
	using System;
	using System.Collections.Specialized;
	using System.Web.Hosting;

	/// <summary>
	/// Reads the application name of a provider's configuration.
	/// </summary>
	public static class ApplicationHelper
	{
		/// <summary>
		/// Returns the applicationName attribute of the provider's configuration (and removes it
		/// from the collection), or the virtual path of the web application when it is not given.
		/// </summary>
		public static string GetApplication(NameValueCollection config)
		{
			string app = config["applicationName"];
			config.Remove("applicationName");
			if (String.IsNullOrEmpty(app))
				app = HostingEnvironment.ApplicationVirtualPath;
			if (String.IsNullOrEmpty(app))
				app = "/";
			return app;
		}
	}
}
