/*
 * Toolbox is an admin panel that can be collapsed. It lists the registered toolbox controls,
 * grouped into drop-down panels by section, beside a list of the master page's content
 * placeholders and Add and Move buttons. The client script toolbox.js fills the hidden fields sel,
 * tIdx and status. On postback, Button_Command reads those fields and calls the ToolBar found
 * through ToolBarID. The status field carries the expanded state across postbacks. BuildJavaScript
 * reads that state in PreRender to set initial visibility and tooltips, so the child controls must
 * exist before either runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Common;
using Telerik;
using Telerik.Cms.Engine;
using Telerik.Cms.Resources;
using Telerik.Web.UI;

namespace Telerik.Cms.Web.UI
{
	[ToolboxData("<{0}:ToolboxControls runat=server></{0}:ToolboxControls>")]
	public class Toolbox : CompositeControl, IPostBackEventHandler
    {		
        #region Properties        
		[Themeable(false)]
		[Category("Misc")]
		[WebSysDescription("ToolBarID"), DefaultValue("")]
		public virtual string ToolBarID
		{
			get
			{
				object foo = ViewState["ToolBarID"];
				if (foo != null)
					return (string) foo;
				else
					return string.Empty;
			}
			set
			{
				ViewState["ToolBarID"] = value;
			}
		}

		/// <summary>
		/// Reads as true when ViewState holds nothing. It picks the collapse tooltip text and is
		/// passed to ToolBox.Create as the string "true" or "false".
		/// </summary>
		[DefaultValue("")]
		[Themeable(false)]
		[Category("Behavior")]
		[WebSysDescription("EnablePanelDrag")]
		public virtual bool EnablePanelDrag
		{
			get 
			{
				object o = ViewState["EnablePanelDrag"];
				if (o != null)
					return (bool) o;
				else
					return true;
			}
			set { ViewState["EnablePanelDrag"] = value; }
		}
		
		[WebSysDescription("Expanded"), DefaultValue(false)]
		[Themeable(false)]
		[Category("Behavior")]
		public virtual bool Expanded
		{			
			// Any non-empty status value counts as expanded. The setter writes "ex" or an empty
			// string. Both accessors build the child controls first because status is created
			// there.
			get
			{
				EnsureChildControls();
				return !String.IsNullOrEmpty(status.Value);
			}
			set
			{
				EnsureChildControls();

				if (value)
					status.Value = "ex";
				else
					status.Value = "";
			}
		}				

		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}
		#endregion

		/// <summary>
		/// One panel per section name, created on demand by GetPanel. IDs follow creation order:
		/// pnl0, pnl1 and so on.
		/// </summary>
		private List<DropDownPanel> panels = new List<DropDownPanel>();
		
		private HtmlInputHidden status;
		
		private HtmlGenericControl titlebar;
		private HtmlGenericControl controlsLoader;
		private HyperLink expandCollapseLink;
		private HtmlGenericControl expandPanel;
		private DropDownList zones;
		private ToolBar toolBar;
		
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			writer.AddAttribute(HtmlTextWriterAttribute.Id, this.ClientID);
			writer.AddAttribute(HtmlTextWriterAttribute.Class, String.IsNullOrEmpty(this.CssClass) ? "addControls" : this.CssClass);			
		}

		/// <summary>
		/// sel holds a toolbox key for AddControl or a Guid string for MoveControl. tIdx holds an
		/// optional position that is parsed as Int32.
		/// </summary>
		private HtmlInputHidden selectedItem;
		private HtmlInputHidden targetIndex;

		/// <summary>
		/// Items get IDs e0, e1 and so on in dictionary enumeration order, and each one carries its
		/// dictionary key in a controlId attribute. For example, items in sections A, B, A give
		/// pnl0 (A) holding e0 and e2, and pnl1 (B) holding e1.
		/// </summary>
		protected override void CreateChildControls()
		{
			Controls.Clear();

			titlebar = new HtmlGenericControl("div");
			titlebar.ID = "titlebar";
			titlebar.Attributes.Add("class", "titlebar");
			this.Controls.Add(this.titlebar);

			expandCollapseLink = new HyperLink();
			expandCollapseLink.Attributes.Add("class", "cmstoolbox");
			expandCollapseLink.ID = "expandCollapseLink";
			expandCollapseLink.NavigateUrl = "javascript:toolbox.Toggle();";
			expandCollapseLink.Text = Messages.Toolbox;
			expandCollapseLink.Controls.Add(new LiteralControl(Messages.Toolbox));
			titlebar.Controls.Add(expandCollapseLink);
			
			expandPanel = new HtmlGenericControl("div");			
			expandPanel.ID = "controlsContainer";
			expandPanel.Attributes.Add("class", "cmsControlsContainer");
			this.Controls.Add(expandPanel);

			HtmlGenericControl label = new HtmlGenericControl("label");
			label.InnerText = Messages.Toolbox_Step1;
			expandPanel.Controls.Add(label);

			controlsLoader = new HtmlGenericControl("div");
			controlsLoader.ID = "controlsLoader";
			controlsLoader.Attributes.Add("class", "controlsLoader");
			expandPanel.Controls.Add(controlsLoader);

			int index = 0;
			foreach (KeyValuePair<string, CmsToolboxItem> tbControl in CmsHelper.ToolboxControls)
			{
				CmsToolboxItem v = tbControl.Value;
				DropDownPanel panel = GetPanel(v.Section);
				panel.Collapsed = false;
				HtmlGenericControl cntrol = new HtmlGenericControl("div");
				cntrol.ID = "e" + index;
				cntrol.Attributes.Add("controlId", tbControl.Key);
				cntrol.Style.Add(HtmlTextWriterStyle.Cursor, "default");
				cntrol.Attributes.Add("class", "ControlItem");
				cntrol.InnerText = v.DisplayName;
				if (!string.IsNullOrEmpty(v.Description))
					cntrol.Attributes.Add("title", v.Description);
				
				panel.Controls.Add(cntrol);
				index++;
			}

			HtmlAnchor anchor = new HtmlAnchor();
			anchor.Title = Messages.UploadControl;
			anchor.InnerText = Messages.UploadControl;
			anchor.Attributes.Add("class", "uplCtrl");
			anchor.HRef = "javascript:toolbox.UploadControl()";
			expandPanel.Controls.Add(anchor);

			FieldLabel fLabel = new FieldLabel();
			fLabel.Text = Messages.Toolbox_Step2;
			fLabel.TargetID = "addCtrl_zns";
			expandPanel.Controls.Add(fLabel);

			zones = new DropDownList();
			zones.ID = "addCtrl_zns";
			expandPanel.Controls.Add(zones);
			// LoadZones binds the toolbar, so building children throws InvalidOperationException
			// when ToolBarID is empty or names no control.
			LoadZones();

			fLabel = new FieldLabel();
			fLabel.Text = Messages.Toolbox_Step3;
			fLabel.TargetID = "addCtrl";
			expandPanel.Controls.Add(fLabel);

			#region Add Button
			Button addBtn = new Button();
			addBtn.OnClientClick = "cmscancelsubmit=false";
			addBtn.ID = "addCtrl";
			addBtn.CommandName = "AddControl";
			addBtn.Text = Messages.Add;
			addBtn.CssClass = "add";
			addBtn.Command += new CommandEventHandler(Button_Command);
			expandPanel.Controls.Add(addBtn);
			#endregion
			#region Hidden Button
			// This button has no text and is hidden with display:none, so MoveControl arrives only
			// when something on the client submits it.
			Button btn = new Button();
			btn.ID = "moveCtrl";
			btn.CommandName = "MoveControl";
			btn.Style.Add(HtmlTextWriterStyle.Display, "none");
			btn.Command += new CommandEventHandler(Button_Command);
			expandPanel.Controls.Add(btn);
			#endregion

			HtmlGenericControl footer = new HtmlGenericControl("div");
			footer.ID = "footer";
			footer.Attributes.Add("class", "footer");
			this.Controls.Add(footer);
			
			// These hidden fields sit directly under the toolbox and are the channel between the
			// client script and Button_Command.
			selectedItem = new HtmlInputHidden();
			selectedItem.ID = "sel";
			Controls.Add(selectedItem);

			targetIndex = new HtmlInputHidden();
			targetIndex.ID = "tIdx";
			Controls.Add(targetIndex);

			status = new HtmlInputHidden();
			status.ID = "status";
			this.Controls.Add(status);
		}	
		
		/// <summary>
		/// The stylesheet goes into Page.Header, which is null unless the page's head runs at
		/// server. The inline script is added last, so it renders after the panels and hidden
		/// fields it refers to.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			HtmlLink link = new HtmlLink();
			link.Href = ResolveUrl("~/Admin/Common/AddControlsPanel/AddControls.css");
			link.Attributes.Add("rel", "stylesheet");
			link.Attributes.Add("type", "text/css");
			this.Page.Header.Controls.Add(link);
			this.Page.ClientScript.RegisterClientScriptResource(typeof(Toolbox),
				 "Telerik.Cms.Resources.toolbox.js");
			this.Controls.Add(new LiteralControl(this.BuildJavaScript()));
		}

		private void LoadZones()
		{
			zones.Items.Clear();
			// Zones are listed only when a toolbar is bound, it has a staged page, and that page
			// has a template or the toolbar is in PageTemplate mode. Otherwise the list stays
			// empty, and AddControl then does nothing because no zone is selected.
			if (BindToToolBar() && toolBar.StagedPage != null && (toolBar.StagedPage.Template != null || toolBar.DataMode == ToolBar.PageMode.PageTemplate))
			{
				List<ContentPlaceHolder> holders = new List<ContentPlaceHolder>();
				CmsHelper.FindContentPlaceHolders(this.Page.Master, holders);
				foreach (ContentPlaceHolder holder in holders)
					zones.Items.Add(holder.ID);
			}
		}
		
		/// <summary>
		/// Besides returning the script, this method sets the link tooltip and the panel's display
		/// style from status. Collapsed hides the panel and sets the form class to 'ex'; expanded
		/// shows it and sets 'coll'. The application path gets a trailing slash: "/cms" becomes
		/// "/cms/", and "/" stays "/".
		/// </summary>
		private string BuildJavaScript()
		{
			string cllapseString = EnablePanelDrag ? Messages.Toolbox_CollapseDrag : Messages.Toolbox_Collapse;
			string expandString = Messages.Toolbox_Expand;
			string appPath = this.Page.Request.ApplicationPath;
			if (!appPath.EndsWith("/"))
				appPath += "/";
			
			StringBuilder temp = new StringBuilder();
			
			temp.Append("<script language='JavaScript'>");
			
			if (String.IsNullOrEmpty(status.Value))
			{
				expandCollapseLink.Attributes.Add("title", expandString);
				expandPanel.Style.Add(HtmlTextWriterStyle.Display, "none");
				temp.Append("document.forms[0].className = 'ex';");
			}
			else
			{
				expandCollapseLink.Attributes.Add("title", cllapseString);
				expandPanel.Style.Add(HtmlTextWriterStyle.Display, "");
				temp.Append("document.forms[0].className = 'coll';");
			}
			
			temp.AppendFormat("var expandText = '{0}';", expandString);
			temp.AppendFormat("var collapseText = '{0}';", cllapseString);
			// Passes the client ID, a postback reference with argument "Refresh", the drag flag
			// and the application path.
			temp.AppendFormat("ToolBox.Create(\"{0}\", \"{1}\", \"{2}\", \"{3}\");",
				this.ClientID, this.Page.ClientScript.GetPostBackEventReference(this, "Refresh"),
				EnablePanelDrag ? "true" : "false", appPath);			
			temp.Append("</script>");

			return temp.ToString();
		}
		/// <summary>
		/// AddControl needs a bound toolbar, a selected item and a selected zone. MoveControl needs
		/// only a selected item, which must parse as a Guid or a FormatException follows. In both
		/// cases a non-numeric tIdx makes Int32.Parse throw.
		/// </summary>
		private void Button_Command(object sender, CommandEventArgs e)
		{
			int position;
			switch (e.CommandName)
			{
				case "AddControl":
					if (this.BindToToolBar() && !String.IsNullOrEmpty(selectedItem.Value) && !String.IsNullOrEmpty(zones.SelectedValue))
					{
						//translate target index otherwise add at the end
						if (String.IsNullOrEmpty(targetIndex.Value))
							toolBar.AddContol(selectedItem.Value, zones.SelectedValue);
						else
							toolBar.AddContol(selectedItem.Value, zones.SelectedValue, Int32.Parse(targetIndex.Value));
					}
					break;
				case "MoveControl":
					position = 100000;//wwithout positioning this element will be moved to the end
					if (!String.IsNullOrEmpty(targetIndex.Value))
						position = Int32.Parse(targetIndex.Value);

					if (this.BindToToolBar() && !String.IsNullOrEmpty(selectedItem.Value))
						toolBar.MoveControl(new Guid(selectedItem.Value), zones.SelectedValue, position);
					break;
			}
		}		
		
		#region IPostBackEventHandler Members

		public void RaisePostBackEvent(string eventArgument)
		{
			if (eventArgument.Equals("Refresh"))
			{
			}
		}

		#endregion

		/// <summary>
		/// Matches the name against existing panel Text by exact, case-sensitive comparison.
		/// controlsLoader must already exist, since new panels are added to it.
		/// </summary>
		private DropDownPanel GetPanel(string name)
		{
			foreach (DropDownPanel f in panels)
				if (f.Text == name)
					return f;

			DropDownPanel panel = new DropDownPanel();
			panel.CssClass = "cmstlbpnl";
			panel.ID = "pnl" + panels.Count;
			panel.Text = name;
			this.controlsLoader.Controls.Add(panel);
			panels.Add(panel);
			return panel;
		}
		/// <summary>
		/// The result is cached in toolBar after the first lookup. This method never returns false:
		/// an empty ToolBarID or a missing control throws InvalidOperationException, and a found
		/// control that is not a ToolBar fails the cast.
		/// </summary>
		private bool BindToToolBar()
		{
			if (toolBar != null)
				return true;
			else
			{
				if (ToolBarID.Length > 0)
				{					
					Control toolbar = ControlHelper.FindControl(this, ToolBarID);
					if (toolbar == null)
						throw new InvalidOperationException(String.Format(Messages.NoToolBar, ToolBarID));									
					toolBar = (ToolBar)toolbar;
					return true;
				}
				else
					throw new InvalidOperationException(Messages.ToolBarNotSet);
			}
		}
	}
}
