// Stand-in for Telerik RadControls (Telerik.WebControls): helpers shared by the stand-in controls
// (typed ViewState access, postback links, the skin's style sheet link, HTML encoding).
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Telerik.WebControls
{
	internal static class RadHelper
	{
		public static T Get<T>(this StateBag state, string key, T value)
		{
			object o = state[key];
			return o == null ? value : (T)o;
		}

		/// <summary>A javascript: link that posts back to the control with the argument.</summary>
		public static string PostBackHref(Control control, string argument)
		{
			return control.Page == null ? "#" : control.Page.ClientScript.GetPostBackClientHyperlink(control, argument);
		}

		/// <summary>Links {skinsPath}/{skin}/styles.css into the page head, once.</summary>
		public static void RegisterSkin(Control control, string skinsPath, string skin)
		{
			Page page = control.Page;
			if (page == null || page.Header == null || string.IsNullOrEmpty(skinsPath) || string.IsNullOrEmpty(skin))
				return;
			string href = control.ResolveUrl(skinsPath.TrimEnd('/') + "/" + skin + "/styles.css");
			string key = "RadSkin:" + href;
			if (page.Items.Contains(key))
				return;
			page.Items[key] = true;
			HtmlLink link = new HtmlLink();
			link.Href = href;
			link.Attributes["rel"] = "stylesheet";
			link.Attributes["type"] = "text/css";
			page.Header.Controls.Add(link);
		}

		public static string Encode(string text)
		{
			return HttpUtility.HtmlEncode(text ?? string.Empty);
		}
	}
}
