using System.Web.UI;

// The client scripts of the CMS controls (ClientScriptManager.RegisterClientScriptResource)
[assembly: WebResource("Telerik.Cms.Resources.SiteMapPanel.js", "text/javascript")]
[assembly: WebResource("Telerik.Cms.Resources.managePagesGrid.js", "text/javascript")]
[assembly: WebResource("Telerik.Cms.Resources.pagehistory.js", "text/javascript")]
[assembly: WebResource("Telerik.Cms.Resources.toolbox.js", "text/javascript")]
[assembly: WebResource("Telerik.Cms.Resources.controldesigner.js", "text/javascript")]
[assembly: WebResource("Telerik.Cms.Resources.ctrlUpl.js", "text/javascript")]
