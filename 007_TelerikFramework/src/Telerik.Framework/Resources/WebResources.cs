using System.Web.UI;

// The client script of the Telerik.Web.UI controls (ClientScriptManager.RegisterClientScriptResource)
[assembly: WebResource("Telerik.Web.UI.Resources.common.js", "text/javascript")]
