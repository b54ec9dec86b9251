/*
 * Keys for site variables, under which SitefinityManager stores the home page's URL and ID.
 */
using Telerik.Cms;
using Telerik.Configuration;
using Telerik.DataAccess;
using Telerik.Utilities.Reflection;
using Telerik.Sitefinity.Configuration;

namespace Telerik.Sitefinity 
{
    public enum Variables
    {
        HomePage,
        HomePageID
    }
}
