using System.Configuration;

namespace Telerik.Workflow
{
	/// <summary>
	/// Reads the section telerik/workflow of the configuration.
	/// </summary>
	public static class ConfigHelper
	{
		private static WorkflowSection handler;

		public static WorkflowSection WorkflowHandler
		{
			get
			{
				if (handler == null)
				{
					handler = (WorkflowSection)ConfigurationManager.GetSection("telerik/workflow");
					if (handler == null)
						handler = new WorkflowSection();
				}
				return handler;
			}
		}
	}

	/// <summary>
	/// The section telerik/workflow: &lt;workflow deleteOnCompletion="true"/&gt;
	/// </summary>
	public class WorkflowSection : ConfigurationSection
	{
		/// <summary>
		/// Whether a workflow instance is deleted when it completes.
		/// </summary>
		[ConfigurationProperty("deleteOnCompletion", DefaultValue = false)]
		public bool DeleteOnCompletion
		{
			get { return (bool)this["deleteOnCompletion"]; }
			set { this["deleteOnCompletion"] = value; }
		}
	}
}
