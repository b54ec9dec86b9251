using System;

namespace Telerik.SystemTools
{
	/// <summary>
	/// Thrown by VirtualDirectory when a virtual directory can't be found, created or changed as asked.
	/// </summary>
	public class VirtualDirectoryException : Exception
	{
		public VirtualDirectoryException(string message)
			: base(message)
		{
		}
	}
}
