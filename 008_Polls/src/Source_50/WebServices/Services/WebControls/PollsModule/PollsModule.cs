using System.Drawing.Design;
using System.Web.UI;
using Telerik.Polls.Resources;

namespace Telerik.Polls
{
	/// <summary>
	/// The polls module: the PollBox of the page editor's toolbox, and the admin's control panel (the polls
	/// list, the editor, a poll's view) with its filters.
	/// </summary>
	public class PollsModule : Telerik.WebModule
	{
		internal const string ModuleName = "Polls";

		///<inheritdoc/>
		public override string Name
		{
			get { return ModuleName; }
		}

		///<inheritdoc/>
		public override string Title
		{
			get { return Messages.ModuleTitle; }
		}

		///<inheritdoc/>
		public override string Description
		{
			get { return Messages.WhatIsPollPar; }
		}

		///<inheritdoc/>
		public override ToolboxItemCollection Controls
		{
			get { return new ToolboxItemCollection(new ToolboxItem[] { new WebControls.PollBoxToolboxItem() }); }
		}

		///<inheritdoc/>
		public override Control CreateControlPanel(TemplateControl parent)
		{
			return new WebControls.ControlPanel();
		}

		///<inheritdoc/>
		public override IControlPanelCommand[] CreateToolBoxControls(TemplateControl parent)
		{
			return new IControlPanelCommand[] { new WebControls.ToolBoxPanel() };
		}
	}
}
