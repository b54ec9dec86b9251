/*
 * Routes CMS requests by rewriting friendly URLs to an entry page. At BeginRequest the URL is
 * resolved to a template, a rewriter-service result or a page record, with redirects for aliases,
 * the default page and SSL. The page ID goes into HttpContext.Items, where PostAuthenticateRequest
 * reads it to decide whether a login is required. When the CMS is disabled in configuration, the
 * only handler installed redirects to the startup wizard.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.IO;
using System.Security.Principal;
using Telerik.Cms.Web.UI;
using Telerik.Web;

namespace Telerik.Cms.Web
{
    /// <summary>
    /// Implements the CMS HttpModule class.
    /// </summary>
    public class CmsHttpModule : IHttpModule
    {
        /// <summary>
        /// Application-relative paths, set once by the static constructor.
        /// </summary>
        private static readonly string entryPoint, editPoint, previewPoint, appPath;
        /// <summary>
        /// One instance per registered service type, looked up by the type a parsed URL names.
        /// </summary>
        private static Dictionary<Type, IUrlRewriterService> rewriterSrvcs = new Dictionary<Type, IUrlRewriterService>();

        /// <summary>
        /// Must first run during a request, since the application path comes from the current
        /// request. E.g. "/site" gives appPath "/site/", and a configured entry point
        /// "/cms/entry.aspx" gives "/site/cms/entry.aspx".
        /// </summary>
        static CmsHttpModule()
        {
            string path = HttpContext.Current.Request.ApplicationPath;
            if (!path.EndsWith("/"))
                path += "/";
            appPath = path;

            string rawEp = ConfigHelper.CmsHandler.EntryPoint;
            if (string.IsNullOrEmpty(rawEp))
                entryPoint = appPath + "cmsentrypoint.aspx";
            else
                entryPoint = appPath + rawEp.TrimStart('/');

            editPoint = appPath + "Admin/EditPage.aspx";
            previewPoint = appPath + "Admin/PreviewPage.aspx";

            Telerik.ModuleManager.LoadModules(false);
        }

        #region IHttpModule Members

        /// <summary>
        /// This method does nothing.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Registers event handlers.
        /// </summary>
        /// <param name="context"></param>
        public void Init(HttpApplication context)
        {
            if (ConfigHelper.CmsHandler.Disabled)
            {
                context.BeginRequest += new EventHandler(context_BeginStartUpWizard);
            }
            else
            {
                CmsWorkflowService.Initialize();
                context.BeginRequest += new EventHandler(BeginRequest);
                context.PostAuthenticateRequest += new EventHandler(context_PostAuthenticateRequest);
                context.PreRequestHandlerExecute += new EventHandler(context_PreRequestHandlerExecute);

                SiteMap.SiteMapResolve += new SiteMapResolveEventHandler(SiteMap_SiteMapResolve);
            }
        }

        private void context_BeginStartUpWizard(object sender, EventArgs e)
        {
            string startUpWizUrl = appPath + "cmsstartup.aspx";
            string fullUrl = HttpContext.Current.Request.FilePath;
            // Only .aspx requests are redirected, so other files still load; the wizard page
            // itself is excluded to avoid a redirect loop.
            if (fullUrl.IndexOf(".aspx") < 0 || fullUrl.Equals(startUpWizUrl, StringComparison.OrdinalIgnoreCase))
                return;
            else
                HttpContext.Current.Response.Redirect(startUpWizUrl);
        }

        private System.Web.SiteMapNode SiteMap_SiteMapResolve(object sender, SiteMapResolveEventArgs e)
        {
            // When the CMS provider has no current node, a request for default.aspx, with its
            // query stripped, resolves to the home page node.
            if (e.Provider.CurrentNode == null && e.Provider is CmsSiteMapProvider)
            {
                string url = e.Context.Request.RawUrl;
                int i = url.IndexOf('?');
                if (i > -1) url = url.Substring(0, i);

                if (url.Equals(appPath + "default.aspx", StringComparison.OrdinalIgnoreCase))
                {
                    url = appPath + UrlHelper.HomePageUrl;
                    SiteMapNode current = e.Provider.FindSiteMapNode(url);
                    return current;
                }
            }

            return SiteMap.CurrentNode;
        }

        private void context_PreRequestHandlerExecute(object sender, EventArgs e)
        {
            Norrinex.ORMapper.Base.DataConnection.InitWebRequest();
        }

        private void context_PostAuthenticateRequest(object sender, EventArgs e)
        {
            IPrincipal user = HttpContext.Current.User;
            // Any request carrying cmspagemode needs an authenticated user, whatever the page.
            if (HttpContext.Current.Request.QueryString["cmspagemode"] != null)
            {
                if (user == null || !user.Identity.IsAuthenticated)
                    RedirectToLogin();
            }

            object id = HttpContext.Current.Items["cmspageid"];
            // Templates skip the anonymous check; otherwise the page ID stored during BeginRequest
            // decides whether anonymous users must log in.
            if ((HttpContext.Current.Items["IsTemplate"] != null) && ((bool)HttpContext.Current.Items["IsTemplate"])) return;
            if (id != null)
            {
                CmsManager manager = new CmsManager();
                Telerik.Cms.CmsPage page = manager.GetPage((Guid)id);

                if (page.DenyAnonymous && !user.Identity.IsAuthenticated)
                    RedirectToLogin();
            }
        }

        private void RedirectToHttps()
        {
            HttpContext.Current.Response.Redirect(HttpContext.Current.Request.Url.AbsoluteUri.Replace("http://", "https://"), true);
        }

        private void RedirectToHttp()
        {
            HttpContext.Current.Response.Redirect(HttpContext.Current.Request.Url.AbsoluteUri.Replace("https://", "http://"), true);
        }

        private void RedirectToLogin()
        {
            // The raw URL, including its query, is encoded into ReturnUrl; passing true ends the
            // request.
            string loginUrl = FormsAuthentication.LoginUrl + "?ReturnUrl=" + HttpContext.Current.Server.UrlEncode(HttpContext.Current.Request.RawUrl);
            HttpContext.Current.Response.Redirect(loginUrl, true);
        }

        private void BeginRequest(object sender, EventArgs e)
        {
            // the object cache of this thread holds the objects of the request it served before
            Norrinex.ORMapper.Base.DataConnection.InitWebRequest();
            HttpContext context = HttpContext.Current;
            // E.g. "/site/About.aspx?x=1" gives file "/site/about.aspx" and query "?x=1"; the
            // lowercased file is used for lookups.
            string url = GetUrl(context);
            string[] parts = url.Split('?');
            string file = parts[0].ToLower();
            string query = null;
            if (parts.Length > 1)
                query = "?" + parts[1];
            string pageMode = context.Request.QueryString["cmspagemode"];
            context.Items["cmspagemode"] = pageMode;

            //redirect from Defualt.aspx to Home page of the Site
            if (file.Equals(appPath + "default.aspx", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(UrlHelper.HomePageUrl))
                Redirect(appPath + UrlHelper.HomePageUrl, true);

            // A .template URL shows the named template through the entry page chosen by pageMode;
            // when the template exists, handling stops here.
            if (Path.GetExtension(file).Equals(".template", StringComparison.OrdinalIgnoreCase))
            {
                CmsManager manager = new CmsManager();
                // the name as the template has it: the database compares names case by case
                PageTemplate template = manager.GetTemplate(HttpUtility.UrlDecode(Path.GetFileNameWithoutExtension(parts[0])));
                if (template != null)
                {
                    context.Items["cmspageid"] = template.ID;
                    context.Items["IsTemplate"] = true;
                    NavigateToPage(template.ID, query, null, pageMode);

                    return;
                }
            }

            UrlHelper.UrlItem parsedUrl = UrlHelper.GetUrl(file);

            // For a URL owned by a rewriter service, the path without the URL's own part goes to
            // that service. Its result is stored in Items under its key; with no result the URL is
            // parsed again.
            if (parsedUrl.UrlService != null)
            {
                IUrlRewriterService svc = rewriterSrvcs[parsedUrl.UrlService];
                IUrlRewriteData data = svc.GetPath(file.Replace(parsedUrl.Path, string.Empty));
                if (data == null) parsedUrl = UrlHelper.GetUrl(file);
                else context.Items[data.Key] = data.Data;
            }

            // Alias redirects are skipped in edit and preview modes.
            if (!string.IsNullOrEmpty(parsedUrl.Redirect) && pageMode != "preview" && pageMode != "edit")
                Redirect(parsedUrl.Redirect, parsedUrl.Permanent);

            // External pages are rewritten only in edit or preview mode; otherwise the request
            // continues unchanged.
            if (parsedUrl.PageID != System.Guid.Empty && (!parsedUrl.External || pageMode == "preview" || pageMode == "edit"))
            {
                context.Items["cmspageid"] = parsedUrl.PageID;
                NavigateToPage(parsedUrl.PageID, query, parsedUrl.QueryString, pageMode);
            }
        }

        /// <summary>
        /// Permanent redirects set status 301 and a Location header, then end the response; others
        /// use Response.Redirect.
        /// </summary>
        private void Redirect(string url, bool permanent)
        {
            HttpResponse response = HttpContext.Current.Response;
            if (permanent)
            {
                response.Status = "301 Moved Permanently";
                response.AddHeader("Location", UrlPath.ResolveUrl(url, true));
                response.End();
            }
            else
            {
                response.Redirect(UrlPath.ResolveUrl(url, true));
            }
        }

        private void NavigateToPage(Guid id, string query, string appendQuery, string pageMode)
        {
            // Merges the request query with the URL's stored query: "?a=1" plus "b=2" gives
            // "?a=1&b=2", and no request query gives "?b=2".
            if (!string.IsNullOrEmpty(appendQuery))
            {
                if (string.IsNullOrEmpty(query))
                    query = "?" + appendQuery;
                else
                    query = query + "&" + appendQuery;
            }

            HttpContext.Current.RewritePath(GetEntryPoint(id, pageMode) + query, false);
        }

        private string GetEntryPoint(Guid id, string pageMode)
        {
            // Edit and preview modes map to their admin pages without loading the page.
            switch (pageMode)
            {
                case "preview":
                    return previewPoint;

                case "edit":
                    return editPoint;
            }

            CmsManager manager = new CmsManager();
            CmsPage page = manager.GetPage(id);
            // A missing page is accepted only for a template request, which is shown through the
            // preview page.
            if (page == null)
            {
                object o = HttpContext.Current.Items["IsTemplate"];
                if (o != null && (bool)o) return previewPoint;
                else throw new ApplicationException("Inconsistent data!");
            }

            // A page that requires SSL forces https and one that does not forces http; both
            // redirects end the request.
            if (page.RequireSSL && !HttpContext.Current.Request.IsSecureConnection)
                RedirectToHttps();
            else if (HttpContext.Current.Request.IsSecureConnection && !page.RequireSSL)
                RedirectToHttp();

            return entryPoint;
        }

        /// <summary>
        /// Virtual so a subclass can supply a different URL to route.
        /// </summary>
        protected virtual string GetUrl(HttpContext context)
        {
            return context.Request.RawUrl;
        }

        #endregion

        /// <summary>
        /// Null or already registered types are ignored; otherwise one instance is made with the
        /// parameterless constructor.
        /// </summary>
        internal static void RegisterUrlRewriterService(Type svc)
        {
            if (svc != null)
            {
                if (!rewriterSrvcs.ContainsKey(svc))
                {
                    IUrlRewriterService instance = (IUrlRewriterService)Activator.CreateInstance(svc);
                    rewriterSrvcs.Add(svc, instance);
                }
            }
        }
    }

    public class CmsHttpModuleUrlRewrite : CmsHttpModule
    {
        protected override string GetUrl(HttpContext context)
        {
            string url = base.GetUrl(context);
            // Routes the URL produced by the configured regex rules; an empty rewrite result is
            // passed on as an empty string.
            return AdvancedUrlRewriter.GetRewritedURL(url);
        }
    }
}
