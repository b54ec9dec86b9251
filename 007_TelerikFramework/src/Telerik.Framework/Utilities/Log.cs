namespace Telerik.Utilities
{
	using System;
	using System.Diagnostics;

	/// <summary>
	/// Writes the framework's log entries to the trace listeners of the application.
	/// </summary>
	public static class Log
	{
		/// <summary>
		/// Logs an exception raised while source was at work.
		/// </summary>
		public static void Exception(object source, string message, Exception exception)
		{
			Trace.TraceError("{0} {1}: {2} {3}", (int)MajorCodes.Exception, source, message, exception);
		}
	}
}
