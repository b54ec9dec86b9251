using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Web;

namespace Telerik.Cms.Web
{
	/// <summary>
	/// Maps the requested URLs to the CMS pages (the active CmsUrl rows of the default CMS provider),
	/// and gives the home page, the requested path and the themes of the site.
	/// The URLs are read on every call, so pages made or changed by another process are served at once.
	/// </summary>
	public static class UrlHelper
	{
		private static object syncRoot = new object();

		#region Home page

		/// <summary>
		/// The URL of the home page relative to the application, without a leading '/'
		/// (empty when no home page is set): the default URL of the page in variable HomePageID,
		/// or else the URL stored in variable HomePage.
		/// </summary>
		public static string HomePageUrl
		{
			get
			{
				CmsManager manager = new CmsManager();
				string url = null;
				Guid id = ParseGuid(manager.Provider.GetVariable(Variables.HomePageID.ToString()));
				if (id != Guid.Empty)
				{
					CmsPage page = manager.GetPage(id);
					if (page != null)
					{
						CmsUrl defaultUrl = GetLocalUrl(page);
						if (defaultUrl != null)
							url = defaultUrl.Url;
					}
				}
				if (String.IsNullOrEmpty(url))
					url = manager.Provider.GetVariable(Variables.HomePage.ToString());
				return ToAppRelative(url);
			}
		}

		/// <summary>
		/// The id of the home page (variable HomePageID), or Guid.Empty when none is set.
		/// </summary>
		public static Guid HomePageID
		{
			get
			{
				CmsManager manager = new CmsManager();
				return ParseGuid(manager.Provider.GetVariable(Variables.HomePageID.ToString()));
			}
		}

		#endregion

		#region URL lookup

		/// <summary>
		/// Finds the page of a requested path (absolute, with the application path; query strings are ignored).
		/// The default URL of a page gives its id and the query string stored with the URL; any other URL of
		/// the page redirects permanently to the default one; a URL of an external page redirects (302) to the
		/// page's default URL. A path under the URL of a page whose controls name an IUrlRewriterService
		/// (PageBase.ContainesUrlSrvc) gives that page, the service (registered with CmsHttpModule) and the
		/// page's path, so that the service resolves the rest of the path.
		/// The item is empty (PageID Guid.Empty) when no page matches; it is never null.
		/// </summary>
		public static UrlItem GetUrl(string path)
		{
			UrlItem item = new UrlItem();
			if (String.IsNullOrEmpty(path))
				return item;

			string appPath = ApplicationPath;
			string requested = path;
			int i = requested.IndexOf('?');
			if (i > -1)
				requested = requested.Substring(0, i);
			requested = HttpUtility.UrlDecode(requested);
			if (!requested.StartsWith(appPath, StringComparison.OrdinalIgnoreCase))
				return item;
			string relative = requested.Substring(appPath.Length);
			if (relative.Length == 0)
				return item;

			CmsManager manager = new CmsManager();
			IList<CmsUrl> urls = manager.Provider.GetUrls();

			// the page of the URL itself
			foreach (CmsUrl url in urls)
			{
				if (IsLocal(url.Url) && String.Equals(ToAppRelative(url.Url), relative, StringComparison.OrdinalIgnoreCase))
				{
					CmsPage page = manager.GetPage(url.PageID);
					if (page != null)
						return CreateItem(page, url, appPath, false);
				}
			}

			// a page whose URL service resolves the rest of the path, the longest page path first
			List<CmsUrl> candidates = new List<CmsUrl>();
			foreach (CmsUrl url in urls)
			{
				if (!IsLocal(url.Url))
					continue;
				string prefix = WithoutExtension(ToAppRelative(url.Url));
				if (prefix.Length > 0 && relative.Length > prefix.Length + 1
					&& relative.StartsWith(prefix + "/", StringComparison.OrdinalIgnoreCase))
					candidates.Add(url);
			}
			candidates.Sort(delegate(CmsUrl x, CmsUrl y)
			{
				return ToAppRelative(y.Url).Length.CompareTo(ToAppRelative(x.Url).Length);
			});
			foreach (CmsUrl url in candidates)
			{
				CmsPage page = manager.GetPage(url.PageID);
				if (page == null || !page.ContainesUrlSrvc)
					continue;
				Type service = page.GetRewriterService();
				if (service == null)
					continue;
				lock (syncRoot)
				{
					CmsHttpModule.RegisterUrlRewriterService(service);
				}
				item = CreateItem(page, url, appPath, true);
				item.urlService = service;
				return item;
			}

			return item;
		}

		private static UrlItem CreateItem(CmsPage page, CmsUrl url, string appPath, bool servicePath)
		{
			UrlItem item = new UrlItem();
			item.pageID = page.ID;
			item.queryString = url.QueryString;
			item.path = (appPath + WithoutExtension(ToAppRelative(url.Url))).ToLowerInvariant();

			CmsUrl defaultUrl = GetDefaultUrl(page);
			if (page.External)
			{
				// the default URL of an external page is its target
				if (defaultUrl != null && defaultUrl.ID != url.ID && !String.IsNullOrEmpty(defaultUrl.Url))
				{
					item.external = true;
					item.redirect = IsLocal(defaultUrl.Url) ? "~/" + ToAppRelative(defaultUrl.Url) : defaultUrl.Url;
					item.permanent = false;
				}
			}
			else if (!servicePath && defaultUrl != null && defaultUrl.ID != url.ID
				&& defaultUrl.Active && IsLocal(defaultUrl.Url) && ToAppRelative(defaultUrl.Url).Length > 0)
			{
				item.redirect = "~/" + ToAppRelative(defaultUrl.Url);
				item.permanent = true;
			}
			return item;
		}

		#endregion

		#region Request

		/// <summary>
		/// The path the browser requested (before the CMS rewrote it to its entry point), without the query string.
		/// </summary>
		public static string GetRequsetedPaht()
		{
			HttpContext context = HttpContext.Current;
			if (context == null)
				return String.Empty;
			string url = context.Request.RawUrl;
			int i = url.IndexOf('?');
			if (i > -1)
				url = url.Substring(0, i);
			return url;
		}

		/// <summary>
		/// The names of the themes of the site (the folders of ~/App_Themes), sorted.
		/// </summary>
		public static string[] GetThemes()
		{
			string root = HttpRuntime.AppDomainAppPath;
			if (String.IsNullOrEmpty(root))
				return new string[0];
			DirectoryInfo themes = new DirectoryInfo(Path.Combine(root, "App_Themes"));
			if (!themes.Exists)
				return new string[0];

			List<string> names = new List<string>();
			foreach (DirectoryInfo theme in themes.GetDirectories())
			{
				if (!theme.Name.StartsWith("."))
					names.Add(theme.Name);
			}
			names.Sort(StringComparer.OrdinalIgnoreCase);
			return names.ToArray();
		}

		#endregion

		#region Helpers

		/// <summary>
		/// The virtual path of the application, ending with '/'.
		/// </summary>
		private static string ApplicationPath
		{
			get
			{
				string path = HttpRuntime.AppDomainAppVirtualPath;
				if (String.IsNullOrEmpty(path))
					path = "/";
				if (!path.EndsWith("/"))
					path += "/";
				return path;
			}
		}

		/// <summary>
		/// The default URL of a page (its URLs in the order of Ordinal, at DefaultUrlIndex), or null when it has none.
		/// </summary>
		private static CmsUrl GetDefaultUrl(CmsPage page)
		{
			if (page.Urls.Count == 0)
				return null;
			CmsUrl[] urls = page.Urls_static.AsOrderedArray("Ordinal", ListSortDirection.Ascending);
			int index = page.DefaultUrlIndex;
			return urls[index >= 0 && index < urls.Length ? index : 0];
		}

		/// <summary>
		/// The default URL of a page, or its first URL on this site when the default one points elsewhere.
		/// </summary>
		private static CmsUrl GetLocalUrl(CmsPage page)
		{
			CmsUrl url = GetDefaultUrl(page);
			if (url == null || IsLocal(url.Url))
				return url;
			foreach (CmsUrl other in page.Urls_static)
			{
				if (IsLocal(other.Url))
					return other;
			}
			return null;
		}

		/// <summary>
		/// True for a URL of this site (stored as "name.aspx", "/name.aspx" or "~/name.aspx"), false for one with a scheme.
		/// </summary>
		private static bool IsLocal(string url)
		{
			return !String.IsNullOrEmpty(url) && url.IndexOf(':') == -1;
		}

		/// <summary>
		/// A stored URL relative to the application, without a leading '~' or '/'.
		/// </summary>
		private static string ToAppRelative(string url)
		{
			if (String.IsNullOrEmpty(url))
				return String.Empty;
			if (url.StartsWith("~"))
				url = url.Substring(1);
			return url.TrimStart('/');
		}

		private static string WithoutExtension(string url)
		{
			int slash = url.LastIndexOf('/');
			int dot = url.LastIndexOf('.');
			if (dot > slash)
				return url.Substring(0, dot);
			return url;
		}

		private static Guid ParseGuid(string value)
		{
			if (String.IsNullOrEmpty(value))
				return Guid.Empty;
			try
			{
				return new Guid(value);
			}
			catch (FormatException)
			{
				return Guid.Empty;
			}
		}

		#endregion

		/// <summary>
		/// What the CMS does with a requested URL: the page to show (PageID, with QueryString appended to the
		/// request), where to redirect instead (Redirect, Permanent; External for an external page), and the
		/// URL service that resolves the rest of the path after Path.
		/// </summary>
		public class UrlItem
		{
			internal Guid pageID = Guid.Empty;
			internal string queryString;
			internal string redirect;
			internal bool permanent;
			internal bool external;
			internal Type urlService;
			internal string path = String.Empty;

			internal UrlItem()
			{
			}

			/// <summary>
			/// The id of the page, or Guid.Empty when the URL is not one of a page.
			/// </summary>
			public Guid PageID
			{
				get { return pageID; }
			}

			/// <summary>
			/// The query string stored with the URL (without '?'), appended to the request's.
			/// </summary>
			public string QueryString
			{
				get { return queryString; }
			}

			/// <summary>
			/// The URL to redirect to ("~/..." or absolute), or null.
			/// </summary>
			public string Redirect
			{
				get { return redirect; }
			}

			/// <summary>
			/// Whether the redirect is permanent (301).
			/// </summary>
			public bool Permanent
			{
				get { return permanent; }
			}

			/// <summary>
			/// Whether the page is an external page, shown only in preview and edit mode.
			/// </summary>
			public bool External
			{
				get { return external; }
			}

			/// <summary>
			/// The IUrlRewriterService that resolves the rest of the path, or null.
			/// </summary>
			public Type UrlService
			{
				get { return urlService; }
			}

			/// <summary>
			/// The page's path (absolute, lower case, without extension) that precedes the part the URL service resolves.
			/// </summary>
			public string Path
			{
				get { return path; }
			}
		}
	}
}
