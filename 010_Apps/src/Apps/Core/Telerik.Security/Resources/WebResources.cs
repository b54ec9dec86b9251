using System.Web.UI;

// The client script of the users admin (ManageUsers, ClientScriptManager.RegisterClientScriptResource)
[assembly: WebResource("Telerik.Security.Resources.manageUsers.js", "text/javascript")]
