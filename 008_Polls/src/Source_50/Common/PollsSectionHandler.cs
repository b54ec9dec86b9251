using System.Configuration;

namespace Telerik.Polls
{
	/// <summary>
	/// The section telerik/polls of web.config (read by ConfigHelper). The polls keep their data on the
	/// mapper's default connection, so the section has no settings.
	/// </summary>
	public class PollsSectionHandler : ConfigurationSection
	{
	}
}
