using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web;

using Telerik.Cms.Engine;
using Telerik.Cms.Engine.Resources;
using Telerik.Cms.Engine.Security;
using Telerik.Security.Permissions;
using Telerik.Web.UI;

namespace Telerik.Cms.Engine.WebControls
{
	/// <summary>
	/// Dialog for sharing content.
	/// </summary>
	public class ShareContentDialog : CompositeControl
	{
		/// <summary>
		/// binding and providerName travel in control state (see SaveControlState), so an open
		/// dialog reopens on postback even with view state turned off.
		/// </summary>
		private Boolean binding;
		private String providerName;
		private ContentManager manager;
		private ITemplate dialogTemplate;
		private Container container;

		/// <summary>
		/// Gets or sets the dialog template path.
		/// </summary>
		public String DialogTemplatePath
		{
			get
			{
				String tempResult = (String)ViewState["DialogTemplatePath"];
				return (String.IsNullOrEmpty(tempResult) ? String.Empty : tempResult);
			}
			set
			{
				ViewState["DialogTemplatePath"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the dialog template.
		/// </summary>
		public ITemplate DialogTemplate
		{
			get
			{
				return dialogTemplate;
			}
			set
			{
				dialogTemplate = value;
			}
		}

		/// <summary>
		/// This member overrides Control.RenderBeginTag.
		/// </summary>
		public override void RenderBeginTag(HtmlTextWriter writer)
		{
			// do nothing - render no tag
		}

		/// <summary>
		/// This member overrides Control.RenderEndTag.
		/// </summary>
		public override void RenderEndTag(HtmlTextWriter writer)
		{
			// do nothing - render no tag
		}

		/// <summary>
		/// This member overrides Control.OnInit.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// Control state is only saved and loaded for controls registered here. Without this
			// call, binding would reset to false on every postback.
			if (Page != null) 
			{
				Page.RegisterRequiresControlState(this);
			}

			// Control state is loaded after OnInit. So on a postback binding here holds only what
			// was set before the control joined the page.
			if (binding) manager = new ContentManager(providerName);
		}

		/// <summary>
		/// This member overrides Control.LoadControlState.
		/// </summary>
		protected override void LoadControlState(Object savedState)
		{
			if (savedState != null)
			{
				// Slot order must match SaveControlState: [0] provider name, [1] binding flag.
				Object[] _params = (Object[])savedState;
				providerName = (String)_params[0];
				binding = (Boolean)_params[1];
			}
		}

		/// <summary>
		/// This member overrides Control.SaveControlState.
		/// </summary>
		protected override Object SaveControlState()
		{
			return (new Object[] { providerName, binding });
		}

		/// <summary>
		/// This member overrides Control.CreateChildControls.
		/// </summary>
		protected override void CreateChildControls()
		{
			// Show and Hide rebuild the children, so they are cleared first to avoid duplicates.
			// With binding false the dialog renders nothing.
			Controls.Clear();
			if (!binding) return;
			// After a postback only providerName comes back from control state, so the manager is
			// rebuilt from it.
			if (manager == null) manager = new ContentManager(providerName);

			container = new Container(this);

			// load layout
			if (dialogTemplate == null)
			{
				if (Page != null)
				{
					// Assumes the parent is an HtmlContentEditor whose TypeContainer is a
					// GenericContent. Any other parent throws InvalidCastException.
					GenericContent t = (GenericContent)((HtmlContentEditor)Parent).TypeContainer;
					String folder = t.ShareContentDialogTemplate;
					// The template path set on the content type wins. The provider's path is the
					// fallback.
					if (String.IsNullOrEmpty(folder)) folder = manager.Provider.ShareContentDialogTemplate;

					// A path that does not map to an existing file falls back to the built-in
					// layout instead of failing.
					if (System.IO.File.Exists(Page.MapPath(folder)))
						dialogTemplate = Page.LoadTemplate(folder);
					else
						dialogTemplate = new DefaultTemplate(this);
				}
			}
			// Needs either an assigned DialogTemplate or a Page. With neither, dialogTemplate is
			// still null here.
			dialogTemplate.InstantiateIn(container);
			// under Mono a loaded template builds its controls when it joins the page: add the container first
			Controls.Add(container);

			// init container
			container.MetaFields.ContentManager = manager;
			// Command names are set here, so a custom template need not set them. Button_Command
			// dispatches on these exact strings.
			container.SaveButton.CommandName = "Save";
			container.SaveButton.Command += Button_Command;
			container.CancelButton.CommandName = "Cancel";
			container.CancelButton.Command += Button_Command;
			// A back button is optional in custom templates. The default layout supplies one with
			// the ID "backButton".
			if (container.BackButton != null)
			{
				container.BackButton.CommandName = "Cancel";
				container.BackButton.Command += Button_Command;
			}
		}

		/// <summary>
		/// Displays the dialog.
		/// </summary>
		/// <param name="providerName">Name of the provider source.</param>
		public void Show(String providerName)
		{
			binding = true;
			this.providerName = providerName;
			manager = new ContentManager(this.providerName);
			// Mono's RecreateChildControls builds the children twice, and the dropped ones keep their places
			// in the control state: build them once
			ChildControlsCreated = false;
			EnsureChildControls();
		}

		/// <summary>
		/// Hides the dialog.
		/// </summary>
		public void Hide()
		{
			binding = false;
			providerName = null;
			ChildControlsCreated = false;
			EnsureChildControls();
		}

		private void Button_Command(object sender, CommandEventArgs e) 
		{
			switch (e.CommandName) 
			{
				// Changed is raised with the meta fields as sender before Hide, because Hide
				// clears the children that hold the entered values.
				case "Save":
					// save meta data
					if (Changed != null) Changed(container.MetaFields, EventArgs.Empty);

					// hide dialog
					Hide();
					break;

				case "Cancel":
					// hide dialog
					Hide();
					break;
			}
		}

		/// <summary>
		/// Occurs when changed.
		/// </summary>
		public event EventHandler<EventArgs> Changed;


		/// <summary>
		/// Built-in layout. The IDs saveButton, cancelButton, backButton and contentMetaFields must
		/// match the names Container looks up.
		/// </summary>
		private class DefaultTemplate : ITemplate
		{
			private ShareContentDialog parent;

			public DefaultTemplate(ShareContentDialog parent)
			{
				this.parent = parent;
			}

			#region ITemplate Members
			public void InstantiateIn(Control container)
			{
				// create editor
				HtmlGenericControl div = new HtmlGenericControl("div");
				div.Attributes.Add("class", "configEditor");
				container.Controls.Add(div);

				// create close link
				LinkButton closeLink = new LinkButton();
				closeLink.ID = "backButton";
				closeLink.Text = "Close";
				closeLink.CommandName = "Cancel";
				closeLink.Attributes.Add("class", "close");
				div.Controls.Add(closeLink);

				// create title heading
				HtmlGenericControl h = new HtmlGenericControl("h3");
				h.Attributes.Add("class", "title");
				h.InnerText = Messages.ShareContent;
				div.Controls.Add(h);

				// create tools
				HtmlGenericControl cfgTools = new HtmlGenericControl("div");
				cfgTools.Attributes.Add("class", "configTools");
				div.Controls.Add(cfgTools);

				// create fieldset
				HtmlGenericControl fs = new HtmlGenericControl("fieldset");
				div.Controls.Add(fs);
				HtmlGenericControl l = new HtmlGenericControl("legent");
				l.InnerText = Messages.Properties;
				fs.Controls.Add(l);

				// create meta fields
				ContentMetaFields metaFields = new ContentMetaFields();
				metaFields.ID = "contentMetaFields";
				fs.Controls.Add(metaFields);

				// create commit button
				LinkButton CmsButLeft = new LinkButton();
				// The button has no Text; its caption is the strong element added to it below.
				CmsButLeft.CssClass = "CmsButLeft ok";
				CmsButLeft.ID = "saveButton";
				CmsButLeft.CommandName = "Save";
				div.Controls.Add(CmsButLeft);

				HtmlGenericControl CmsButLight = new HtmlGenericControl("strong");
				CmsButLight.Attributes.Add("class", "CmsButRight light");
				CmsButLight.InnerText = Messages.DoneMessage;
				CmsButLeft.Controls.Add(CmsButLight);

				// "or" label
				div.Controls.Add(new LiteralControl("<span class=\"cmsorlbl\"> "+Messages.Or+" </span>"));

				// create cancel link
				LinkButton cancelLink = new LinkButton();
				cancelLink.ID = "cancelButton";
				cancelLink.Text = Messages.Cancel;
				cancelLink.Attributes.Add("class", "cmscclcmd");
				cancelLink.CommandName = "Cancel";
				div.Controls.Add(cancelLink);
			}
			#endregion
		}

		/// <summary>
		/// Resolves template controls by ID on first use and caches them for later calls.
		/// </summary>
		private class Container : GenericContainer<ShareContentDialog>
		{
			private Boolean optionalLoaded;
			private ContentMetaFields metaFields;
			private Control separator1;
			private IButtonControl saveButton;
			private IButtonControl cancelButton;
			private IButtonControl backButton;

			public Container(ShareContentDialog owner) : base(owner)
			{
			}

			public ContentMetaFields MetaFields
			{
				get
				{
					if (metaFields == null)
						metaFields = FindRequiredControl<ContentMetaFields>();
					return metaFields;
				}
			}

			public IButtonControl SaveButton
			{
				get
				{
					if (saveButton == null)
						saveButton = (IButtonControl)FindRequiredControl<Control>("saveButton");
					return saveButton;
				}
			}

			public Control Separator1
			{
				get
				{
					LoadOptionalControls();
					return separator1;
				}
			}

			public IButtonControl CancelButton
			{
				get
				{
					if (cancelButton == null)
						cancelButton = (IButtonControl)FindRequiredControl<Control>("cancelButton");
					return cancelButton;
				}
			}

			public IButtonControl BackButton
			{
				get
				{
					LoadOptionalControls();
					return backButton;
				}
			}

			/// <summary>
			/// Optional lookups run once. A control missing from the template stays null afterwards
			/// rather than being searched for again.
			/// </summary>
			private void LoadOptionalControls()
			{
				if (!optionalLoaded)
				{
					metaFields = FindOptionalControl<ContentMetaFields>("contentMetaFields");
					separator1 = FindOptionalControl<Control>("separator1");
					backButton = (IButtonControl)FindControl(typeof(IButtonControl), "backButton", false);
					optionalLoaded = true;
				}
			}
		}
	}
}
