using System.Configuration;

namespace Telerik.Polls
{
	/// <summary> 
	/// This class offers the main application configuration  
	/// </summary> 
	internal static class ConfigHelper
	{
		public static PollsSectionHandler PollsHandler
		{
			get
			{
				return _pollsHandler;
			}
		}

		static PollsSectionHandler _pollsHandler = (PollsSectionHandler)ConfigurationManager.GetSection("telerik/polls");
	}
}
