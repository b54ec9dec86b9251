namespace Telerik
{
	using System.Drawing.Design;
	using System.Web;
	using System.Web.UI;

	/// <summary>
	/// Basic Module interface.
	/// </summary>
	public interface IModule
	{
		string Name { get; }

		string Title { get; }

		string Description { get; }

		ToolboxItemCollection Controls { get; }
	}

	/// <summary>
	/// Module interface for web modules
	/// </summary>
	public interface IWebModule : IModule
	{
		/// <summary>
		/// Returns a array for a list of toolbox user control.
		/// </summary>
		IControlPanelCommand[] CreateToolBoxControls(TemplateControl parent);

		/// <summary>
		/// Dynamic creation of the Control panel
		/// </summary>
		Control CreateControlPanel(TemplateControl parent);
	}

	public interface IControlPanelCommand
	{
		string ControlPanelID { get; set; }
	}

	public interface IControlPanel
	{
		string Title { get; }

		string Status { get; }

		string SuccessMessage { get; }

		string FailureMessage { get; }
	}
}
