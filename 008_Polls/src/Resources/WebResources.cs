using System.Web.UI;

// the polls' embedded resources that the controls ask WebResource.axd for
[assembly: WebResource("Telerik.Polls.Resources.polls.js", "text/javascript")]
[assembly: WebResource("Telerik.Polls.Resources.example.gif", "image/gif")]
