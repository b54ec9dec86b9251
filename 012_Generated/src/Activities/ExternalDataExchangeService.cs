using System;
using System.Collections.Generic;

namespace Telerik.Workflow
{
	/// <summary>
	/// The services whose methods the workflows call (CallExternalMethodActivity, IfElseActivity).
	/// </summary>
	public class ExternalDataExchangeService
	{
		private List<object> services = new List<object>();

		public void AddService(object service)
		{
			lock (services)
			{
				if (!services.Contains(service))
					services.Add(service);
			}
		}

		/// <summary>
		/// The service of the type (a class or an interface it implements), or null.
		/// </summary>
		public object GetService(Type serviceType)
		{
			lock (services)
			{
				foreach (object service in services)
				{
					if (serviceType.IsInstanceOfType(service))
						return service;
				}
			}
			return null;
		}
	}
}
