// Stand-in for Telerik RadControls (Telerik.WebControls): RadAjaxPanel, RadAjaxManager and
// AjaxLoadingPanel without AJAX. The panel is a plain div whose controls post back with the whole page
// (which updates everything an AJAX setting names); the manager records its settings and renders
// nothing; the loading panel renders hidden, as no partial request ever runs.
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	public class RadAjaxPanel : Panel
	{
		private readonly AjaxClientEvents clientEvents = new AjaxClientEvents();

		public string AjaxUrl { get { return ViewState.Get("AjaxUrl", string.Empty); } set { ViewState["AjaxUrl"] = value; } }

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public AjaxClientEvents ClientEvents { get { return clientEvents; } }
	}

	/// <summary>Names of client functions; kept for the page, not called by the stand-in.</summary>
	public class AjaxClientEvents
	{
		public string OnResponseEnd { get; set; }
	}

	public class RadAjaxManager : Control
	{
		private readonly AjaxSettingsCollection ajaxSettings = new AjaxSettingsCollection();

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public AjaxSettingsCollection AjaxSettings { get { return ajaxSettings; } }

		protected override void Render(HtmlTextWriter writer)
		{
		}
	}

	/// <summary>Which control updates which, and the loading panel shown meanwhile.</summary>
	public class AjaxSettingsCollection
	{
		private readonly List<object[]> settings = new List<object[]>();

		public void AddAjaxSetting(Control ajaxifiedControl, Control updatedControl, AjaxLoadingPanel loadingPanel)
		{
			settings.Add(new object[] { ajaxifiedControl, updatedControl, loadingPanel });
		}
	}

	public class AjaxLoadingPanel : Panel
	{
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
			base.AddAttributesToRender(writer);
		}
	}
}
