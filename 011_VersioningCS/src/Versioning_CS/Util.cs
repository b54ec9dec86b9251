/*
 * Finds the current user's name, trying the ASP.NET request user when hosted and a request exists,
 * then the thread principal, and returning an empty string when neither is available.
 */
namespace Telerik.Versioning
{
    internal static class Util
    {
        /// <summary>
        /// gets the name of the current user.
        /// </summary>
        /// <returns></returns>
        internal static string GetCurrentUserName()
        {
            if (System.Web.Hosting.HostingEnvironment.IsHosted)
            {
                System.Web.HttpContext context = System.Web.HttpContext.Current;
                // Without a current request, such as on a background thread, control falls through
                // to the thread principal.
                if (context != null)
                    return context.User.Identity.Name;
            }

            System.Security.Principal.IPrincipal principal = System.Threading.Thread.CurrentPrincipal;
            if (principal != null && principal.Identity != null)
                return principal.Identity.Name;
            else
                return string.Empty;
        }
    }
}
