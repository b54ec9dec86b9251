namespace Telerik.Cms.Web
{
	using System;
	using System.Web;

	/// <summary>
	/// Helpers for the URLs of the site's pages.
	/// </summary>
	public static class UrlPath
	{
		/// <summary>
		/// True for a URL with a scheme ("http://host/page").
		/// </summary>
		public static bool IsAbsolute(string url)
		{
			return Uri.IsWellFormedUriString(url, UriKind.Absolute);
		}

		/// <summary>
		/// Makes a URL of the site ("~/a/b.aspx" or "a/b.aspx") absolute to the server,
		/// "/app/a/b.aspx"; absolute URLs stay. When encode is true, the path is URL-encoded.
		/// </summary>
		public static string ResolveUrl(string url, bool encode)
		{
			if (IsAbsolute(url))
				return url;
			string query = String.Empty;
			int i = url.IndexOf('?');
			if (i > -1)
			{
				query = url.Substring(i);
				url = url.Substring(0, i);
			}
			if (!url.StartsWith("/") && !url.StartsWith("~"))
				url = "~/" + url;
			if (url.StartsWith("~"))
				url = VirtualPathUtility.ToAbsolute(url, HttpRuntime.AppDomainAppVirtualPath ?? "/");
			if (encode)
				url = HttpUtility.UrlPathEncode(url);
			return url + query;
		}
	}
}
