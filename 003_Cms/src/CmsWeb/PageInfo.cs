using System;

namespace Telerik.Cms.Web
{
	/// <summary>
	/// A published page as a link: its menu name and its URL (CmsHelper.GetPagesForControl).
	/// </summary>
	public class PageInfo
	{
		private string menuName;
		private string url;

		public PageInfo(string menuName, string url)
		{
			this.menuName = menuName;
			this.url = url;
		}

		/// <summary>
		/// The name of the page in menus.
		/// </summary>
		public string MenuName
		{
			get { return menuName; }
		}

		/// <summary>
		/// The default URL of the page, relative to the application.
		/// </summary>
		public string Url
		{
			get { return url; }
		}
	}
}
