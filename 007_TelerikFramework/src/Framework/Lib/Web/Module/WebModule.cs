namespace Telerik
{
	using System.Drawing.Design;
	using System.Reflection.Emit;
	using System.Web.UI;

	/// <summary>
	/// Global module abstract for all Web Modules (XForm, WebParts, etc) 
	/// </summary>
	public abstract class WebModule : IWebModule
	{
		public abstract string Name { get; }

		public abstract string Title { get; }

		public abstract string Description { get; }

		public abstract ToolboxItemCollection Controls { get; }

		public virtual IControlPanelCommand[] CreateToolBoxControls(TemplateControl parent)
		{
			return new IControlPanelCommand[0];
		}

		/// <summary>
		/// The control panel container for the web module
		/// </summary>
		public virtual Control CreateControlPanel(TemplateControl parent)
		{
			return null;
		}		
	}
}
