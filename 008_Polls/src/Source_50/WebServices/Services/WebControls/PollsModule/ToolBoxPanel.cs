/*
 * Builds a toolbox made of a skinned RadPanelbar with one expanded Filters section, whose single
 * child item renders a PollsFilter through a private template. The ControlPanelID kept in view
 * state is copied to the template when children are created, and the template passes it on to the
 * filter it instantiates.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using Telerik.WebControls;
using System.ComponentModel;
using Telerik.Polls.Resources;

namespace Telerik.Polls.WebControls
{
	public class ToolBoxPanel : CompositeControl, IControlPanelCommand
	{
		private ControlPanel ctrlPnl;
		private RadPanelbar panelBar;

		#region Properties
		/// <summary>
		/// Indicates the ID of the control panel
		/// </summary>
		/// <value></value>
		[
		WebSysDescription("ControlPanelID"),
		Category("Misc"),
		DefaultValue(""),
		Themeable(false)
		]
		public virtual string ControlPanelID
		{
			get
			{
				// View state holds null until the ID is set, so an unset ID reads as an empty
				// string rather than null.
				object val = ViewState["ControlPanelID"];
				if (val != null)
					return (string)val;
				else
					return string.Empty;
			}

			set
			{
				ViewState["ControlPanelID"] = value;
			}
		}

		public ControlPanel ControlPanel
		{
			get { return ctrlPnl; }
			set { ctrlPnl = value; }
		}

		#endregion


		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
		}

		private class FilterTemplate : ITemplate
		{
			private string controlPanelId = string.Empty;

			public virtual string ControlPanelID
			{
				get { return controlPanelId; }
				set	{ controlPanelId = value; }
			}

			public void InstantiateIn(Control container)
			{
				PollsFilter toolboxFilter = new PollsFilter();
				toolboxFilter.ControlPanelID = ControlPanelID;
				container.Controls.Add(toolboxFilter);

			}
		}

		#region CompositeControl members
		protected override void CreateChildControls()
		{
			// Clearing first drops children left by an earlier call before the bar is added again.
			this.Controls.Clear();
			
			if(panelBar == null)
				panelBar = new RadPanelbar();
			panelBar.ID = "panelBar";
			this.Controls.Add(panelBar);
				
			panelBar.CausesValidation = false;

			panelBar.SkinsPath = "~/Admin/Common/Skins/Panelbar";
			panelBar.Skin = "Sitefinity";

			RadPanelItem filterSection = new RadPanelItem();
			filterSection.Expanded     = true;
			
			filterSection.Text = Messages.Filters;
			panelBar.Items.Add(filterSection);

			RadPanelItem radFilters = new RadPanelItem();
			FilterTemplate filterTemplate = new FilterTemplate();
			// The ID is copied here, so a later change to ControlPanelID does not reach this
			// template.
			filterTemplate.ControlPanelID = ControlPanelID;
			radFilters.ItemTemplate = filterTemplate;
			radFilters.Text         = " ";
			filterSection.Items.Add(radFilters);
		}
        #endregion

		private void BindToPanel()
		{
			// Looks the panel up by ID only when none was assigned and an ID exists, so an
			// explicitly set ControlPanel wins.
			if(ctrlPnl == null && ControlPanelID.Length > 0)
			{
				this.ctrlPnl = (ControlPanel)Telerik.Web.UI.ControlHelper.FindControl(this,ControlPanelID);
			}
		}

	}
}
