/*
 * Loads the telerik/cms configuration section once, when the class is first used, and exposes it.
 */
using System.Configuration;


namespace Telerik.Cms
{
	public class ConfigHelper
    {
        private static CmsSectionHandler handler = (CmsSectionHandler) ConfigurationManager.GetSection("telerik/cms");

        public static CmsSectionHandler CmsHandler
        {
			get { return handler; }
        }
    }
}
