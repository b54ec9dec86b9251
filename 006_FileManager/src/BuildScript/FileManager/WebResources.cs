using System.Web.UI;

// The client script of the file manager (ManageFiles: ClientScriptManager.RegisterClientScriptResource)
[assembly: WebResource("Telerik.FileManager.Resources.FileManagerClientScripts.js", "text/javascript")]
