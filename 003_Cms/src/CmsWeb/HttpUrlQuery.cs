namespace Telerik.Cms.Web
{
	using System;
	using System.Collections.Specialized;
	using System.Text;
	using System.Web;

	/// <summary>
	/// An editable copy of a query string.
	/// </summary>
	public class HttpUrlQuery : NameValueCollection
	{
		public HttpUrlQuery()
		{
		}

		public HttpUrlQuery(NameValueCollection query) : base(query)
		{
		}

		/// <summary>
		/// A copy of the query string of the current request.
		/// </summary>
		public static HttpUrlQuery Current
		{
			get { return new HttpUrlQuery(HttpContext.Current.Request.QueryString); }
		}

		/// <summary>
		/// The query string with its leading "?", or an empty string when there are no parameters.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			foreach (string key in AllKeys)
			{
				foreach (string value in GetValues(key))
				{
					sb.Append(sb.Length == 0 ? '?' : '&');
					if (key != null)
						sb.Append(HttpUtility.UrlEncode(key)).Append('=');
					sb.Append(HttpUtility.UrlEncode(value));
				}
			}
			return sb.ToString();
		}
	}
}
