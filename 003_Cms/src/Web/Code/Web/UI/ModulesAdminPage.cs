/*
 * Admin page for one web module, chosen from the "module" query value or, without one, the first
 * module the user has minimal permissions for. MenuItemName builds the menu key from that module.
 */
using System.Web;
using System.Web.UI;
using Telerik.Cms.Modules;
using Telerik.Cms.Web.UI;
using Telerik.Cms.Resources;

namespace Telerik.Cms.Web
{
    public class ModulesAdminPage : AdminPage
    {
        /// <summary>
        /// Set once a lookup has run, so the module is resolved at most once per page instance.
        /// While no web modules exist it stays false and the check repeats.
        /// </summary>
        bool initialized = false;
        IWebModule module;

        /// <summary>
        /// For example, a module named X gives "modules_X". With no module the key is "modules".
        /// </summary>
        public override string MenuItemName
        {
            get
            {
                if (Module != null)
                    return "modules_" + Module.Name;
                else
                    return "modules";
            }
        }

        public IWebModule Module
        {
            get
            {
                // A named module that fails CheckMinimalPermissions raises a SecurityException.
                // Without a name, the first module in Values order that passes is used, or null if
                // none passes.
                if (!initialized && module == null && ModuleManager.WebModules.Count > 0)
                {
                    string moduleName = Request.QueryString["module"];

                    if (!string.IsNullOrEmpty(moduleName))
                    {
                        module = ModuleManager.WebModules[moduleName];

                        // check module permissions
                        if (!Util.CheckMinimalPermissions(module))
                            throw new System.Security.SecurityException(string.Format(Messages.InsufficientPermissionsForModule, moduleName));
                    }
                    else
                    {
                        foreach (IWebModule mod in ModuleManager.WebModules.Values)
                        {
                            if (Telerik.Cms.Web.UI.Util.CheckMinimalPermissions(mod))
                            {
                                module = mod;
                                break;
                            }
                        }
                    }
                    initialized = true;
                }
                return module;
            }
        }


    }
}
