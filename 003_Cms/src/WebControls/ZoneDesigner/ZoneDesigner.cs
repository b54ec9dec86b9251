/*
 * ZoneDesigner renders one editable zone: a heading showing Text and a content div whose id is
 * also Text. The div holds the master controls first, then one ControlDesigner per staged control
 * link, or an "add controls" message when there are no staged links. Delete requests from each
 * ControlDesigner are re-raised with the zone as sender. Both lists are read only when child
 * controls are built, so AddControl calls must come first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Cms.Resources;

namespace Telerik.Cms.Web.UI
{
	public class ZoneDesigner : CompositeControl
	{
		#region Properties
		[Bindable(true)]
		[Category("Appearance")]
		[DefaultValue("")]
		[Localizable(true)]
		public string Text
		{
			get
			{
				String s = (String)ViewState["Text"];
				return ((s == null) ? String.Empty : s);
			}
			set
			{
				ViewState["Text"] = value;
			}
		}

		[DefaultValue("")]
		[Bindable(true)]
		[Category("Misc")]
		[Localizable(true)]
		public string PlaceHolderId
		{
			get
			{
				String s = (String)ViewState["PlaceHolderId"];
				return ((s == null) ? String.Empty : s);
			}
			set { ViewState["PlaceHolderId"] = value; }
		}


		/// <summary>
		/// Staged CMS controls; each one is wrapped in a ControlDesigner.
		/// </summary>
		private List<StagedControlLink> cmsControls = new List<StagedControlLink>();
        /// <summary>
        /// Created lazily through MasterControls; CreateChildControls checks the field so an empty
        /// list is never allocated.
        /// </summary>
        private List<Control> masterControls;

		public List<Control> MasterControls
		{
			get 
			{
				if (masterControls == null)
					masterControls = new List<Control>();
				return masterControls; 
			}
		}

		public void AddControl(StagedControlLink item)
		{
			cmsControls.Add(item);
		}

		public void AddControl(Control item)
		{
			MasterControls.Add(item);
		}

		public event EventHandler<ControlDeletingEventArgs> ControlDeleting;
		#endregion

		#region Events
		/// <summary>
		/// Forwards the designer's event args unchanged, so handlers see the zone as sender.
		/// </summary>
		void designer_ControlDeleting(object sender, ControlDeletingEventArgs e)
		{
			if (ControlDeleting != null)
				ControlDeleting(this, e);
		}
		#endregion
		#region Render Methods
		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div;}
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "ZoneDesigner");
		}

		protected override void CreateChildControls()
		{
			this.Controls.Clear();

			HtmlGenericControl nameHolder = new HtmlGenericControl("div");
			nameHolder.Attributes.Add("class", "ZoneName");
			this.Controls.Add(nameHolder);

			HtmlGenericControl control = new HtmlGenericControl("h3");
			control.InnerText = this.Text;
			nameHolder.Controls.Add(control);

			HtmlGenericControl holder = new HtmlGenericControl("div");
			// The client id of the content area equals the display text, and toolbox.ZoneHover
			// receives this element.
			holder.Attributes.Add("id", this.Text);
			// Only staged controls count here. A zone holding only master controls still gets
			// ContentAreaEmpty and the "add controls" message.
			if (cmsControls.Count == 0)
				holder.Attributes.Add("class", "ContentAreaEmpty");
			else
				holder.Attributes.Add("class", "ContentArea");
			holder.Attributes.Add("onmouseover", "javascript:toolbox.ZoneHover(this,true)");
			holder.Attributes.Add("onmouseout", "javascript:toolbox.ZoneHover(this,false)");			
			this.Controls.Add(holder);

			if (masterControls != null)
			{
				foreach (Control ctrl in masterControls)
					holder.Controls.Add(ctrl);
			}

			
			if (cmsControls.Count == 0)
			{
				HtmlGenericControl _message = new HtmlGenericControl("p");
				_message.Controls.Add(new LiteralControl(Messages.AddControlsFromHere));
				holder.Controls.Add(_message);
			}

			foreach (StagedControlLink item in cmsControls)
			{
				ControlDesigner designer = new ControlDesigner(item);
				designer.ControlDeleting += new EventHandler<ControlDeletingEventArgs>(designer_ControlDeleting);
				holder.Controls.Add(designer);
			}

		}
		#endregion
	}
}
