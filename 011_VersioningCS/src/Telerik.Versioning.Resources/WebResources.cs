using System.Web.UI;

// The client script of VersionList (ClientScriptManager.RegisterClientScriptResource)
[assembly: WebResource("Telerik.Versioning.Resources.versioning.js", "text/javascript")]
