/*
 * Registers the generic content module with the host's web module system: it reports its name,
 * localized title and description, offers one toolbox item, builds its admin control panel and
 * command panel, and exposes per-provider security roots taken from ContentManager, with
 * SecurityRoot picking the default provider's entry.
 */
using System.Drawing.Design;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Provider;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using Telerik.Versioning;
using Telerik.Security.Permissions;
using Telerik.Cms.Engine;
using Telerik.Cms.Engine.Resources;
using Telerik.Cms.Engine.WebControls;
using Telerik.Cms.Engine.Configuration;

namespace Telerik.Cms.Engine
{
	///<exclude/>
	public class GenericContentModule : Telerik.WebModule, ISecuredModule
	{
		/// <summary>
		/// Name returns this constant, so it serves as the module's identifier.
		/// </summary>
		internal const string ModuleName = "_GenericContent";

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
			get { return Messages.ModuleDescription; }
		}

		///<inheritdoc/>
		public override ToolboxItemCollection Controls
		{
			// A new collection and toolbox item are built on every read.
			get { return new ToolboxItemCollection(new ToolboxItem[] { new GenericContentToolboxItem() }); }
		}

		///<inheritdoc/>
		public override Control CreateControlPanel(TemplateControl parent)
		{
			// The parent argument is not used; each call returns a new panel.
			return new WebControls.Admin.ControlPanel();
		}
	
		///<inheritdoc/>
		public override IControlPanelCommand[] CreateToolBoxControls(TemplateControl parent)
		{
			return new IControlPanelCommand[]{new WebControls.Admin.CommandPanel()};
		}

		///<inheritdoc/>
		public ISecured SecurityRoot
		{
			// Looks up the configured default provider name in SecurityRoots.
			get { return this.SecurityRoots[Telerik.Cms.Engine.Configuration.ConfigHelper.Handler.DefaultProvider]; }
		}

		/// <summary>
		/// Provides access to all security roots per provider.
		/// </summary>
		public IDictionary<string, ISecured>SecurityRoots
		{
			get { return ContentManager.SecurityRoots; }
		}
	}
}
