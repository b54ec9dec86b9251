using System;
using System.Collections.Generic;

namespace Telerik.DataAccess
{
	/// <summary>
	/// Tells the caches of the site that the persisted objects of a type have changed:
	/// caches subscribe for a type, the code that changes the objects notifies it.
	/// </summary>
	public static class CacheDependencyHandler
	{
		private static Dictionary<Type, EventHandler> handlers = new Dictionary<Type, EventHandler>();

		/// <summary>
		/// Calls handler whenever the objects of type change.
		/// </summary>
		public static void Subscribe(Type type, EventHandler handler)
		{
			lock (handlers)
			{
				EventHandler current;
				handlers.TryGetValue(type, out current);
				handlers[type] = current + handler;
			}
		}

		/// <summary>
		/// Notifies the subscribers of type; the type is the sender.
		/// </summary>
		public static void Notify(Type type)
		{
			EventHandler handler;
			lock (handlers)
				handlers.TryGetValue(type, out handler);
			if (handler != null)
				handler(type, EventArgs.Empty);
		}
	}
}
