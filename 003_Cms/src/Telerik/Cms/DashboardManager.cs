namespace Telerik.Cms
{
	/// <summary>
	/// Represents helper class for webpages used for dashboard chart application
	/// </summary>
	public class DashboardManager
	{
		public DashboardManager()
		{
		} 
		private CmsManager cmsManager = null;
		public CmsManager CmsManager
		{
			get 
			{
				if (cmsManager == null)
				{
					cmsManager = new CmsManager();
				}
				return cmsManager;
			}
		}

		
	}
}
