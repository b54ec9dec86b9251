// Stand-in for WebPageBitmap: the original took a screenshot of a web page with a browser control (an STA
// thread hosting a WebBrowser) to make the thumbnails of the template library. A headless server has no
// browser, so this stand-in makes no image: GetBitmap() returns null and the library shows its default
// thumbnail (~/App_Master/Library/Thumbs/Default.gif).
using System;
using System.Drawing;
using System.Web;

namespace Telerik.Web
{
	/// <summary>
	/// A screenshot of a web page, scaled to a thumbnail. This stand-in makes none (see the note at the top
	/// of the file).
	/// </summary>
	public class WebPageBitmap
	{
		private readonly string url;
		private readonly HttpCookieCollection cookies;
		private readonly int browserWidth;
		private readonly int browserHeight;
		private readonly int thumbnailWidth;
		private readonly int thumbnailHeight;

		/// <summary>
		/// Initializes a new instance of the <see cref="WebPageBitmap"/> class.
		/// </summary>
		/// <param name="url">The absolute URL of the page.</param>
		/// <param name="cookies">The cookies to send with the request (the admin's login).</param>
		/// <param name="browserWidth">The width of the browser window, in pixels.</param>
		/// <param name="browserHeight">The height of the browser window, in pixels.</param>
		/// <param name="thumbnailWidth">The width of the thumbnail, in pixels.</param>
		/// <param name="thumbnailHeight">The height of the thumbnail, in pixels.</param>
		public WebPageBitmap(string url, HttpCookieCollection cookies, int browserWidth, int browserHeight, int thumbnailWidth, int thumbnailHeight)
		{
			this.url = url;
			this.cookies = cookies;
			this.browserWidth = browserWidth;
			this.browserHeight = browserHeight;
			this.thumbnailWidth = thumbnailWidth;
			this.thumbnailHeight = thumbnailHeight;
		}

		/// <summary>
		/// Gets the thumbnail of the page.
		/// </summary>
		/// <returns>Always null: there is no browser to render the page.</returns>
		public Bitmap GetBitmap()
		{
			return null;
		}
	}
}
