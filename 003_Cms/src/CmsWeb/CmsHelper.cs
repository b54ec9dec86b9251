/*
 * Static helpers for the web layer: a lazily built table of toolbox items, product version
 * strings, control-tree searches, and the published pages that host a given control type. The
 * toolbox table is filled from configured toolbox entries first and then from the controls of
 * every loaded web module. syncRoot guards that fill and also serializes GetPagesForControl.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Reflection;

namespace Telerik.Cms.Web
{
    public static class CmsHelper
    {
        private static Dictionary<string, CmsToolboxItem> toolboxControls;
        private static string product, shortVersion;
        private static object syncRoot = new object();

        static CmsHelper()
        {
            // Built from this assembly's version: e.g. 3.2.1500.2 gives a full string ending in
            // "3.2.1500.2" and a short one ending in "3.2".
            Version v = typeof(CmsHelper).Assembly.GetName().Version;
            product = "Sitefinity " + v.ToString();
            shortVersion = "Sitefinity " + v.Major + "." + v.Minor;
        }

        /// <summary>
        /// Items are keyed by the string form of their hash code; module controls are filed under
        /// their module's title.
        /// </summary>
        public static IDictionary<string, CmsToolboxItem> ToolboxControls
        {
            get
            {
                if (toolboxControls == null)
                {
                    lock (syncRoot)
                    {
                        toolboxControls = new Dictionary<string, CmsToolboxItem>();
                        foreach (ToolboxControlElement element in ConfigHelper.CmsHandler.ToolboxControls)
                        {
                            CmsToolboxItem tbo = null;
                            // An entry names either a type or a URL. A type that fails to load
                            // becomes an item holding the exception under the entry's section, so
                            // the remaining entries are still read.
                            if (!string.IsNullOrEmpty(element.Type))
                            {
                                Type t = null;
                                ToolboxItem toolboxItem = null;
                                try
                                {
                                    t = Type.GetType(element.Type, true);
                                }
                                catch (Exception e)
                                {
                                    tbo = new CmsToolboxItem(e, element.Section);
                                }

                                if (tbo == null)
                                {
                                    System.ComponentModel.AttributeCollection attributes = TypeDescriptor.GetAttributes(t);
                                    // A ToolboxItemAttribute on the type selects the item class,
                                    // built with its constructor taking a Type when one exists,
                                    // otherwise with the parameterless one.
                                    ToolboxItemAttribute attr = attributes[typeof(ToolboxItemAttribute)] as ToolboxItemAttribute;
                                    if (attr != null && attr.ToolboxItemType != null)
                                    {
                                        ConstructorInfo cons = attr.ToolboxItemType.GetConstructor(new Type[] { typeof(Type) });
                                        if (cons == null)
                                            toolboxItem = (ToolboxItem)Activator.CreateInstance(attr.ToolboxItemType);
                                        else
                                            toolboxItem = (ToolboxItem)Activator.CreateInstance(attr.ToolboxItemType, new object[] { t });
                                        // Mono's WebControlToolboxItem (of every WebControl) leaves the item empty
                                        if (string.IsNullOrEmpty(toolboxItem.TypeName))
                                            toolboxItem = null;
                                    }

                                    // With no usable item, one is built from the type and the
                                    // entry's name and description; an item that is already a
                                    // CmsToolboxItem is used as is; any other is wrapped with the
                                    // entry's data and override flag.
                                    if (toolboxItem == null)
                                        tbo = new CmsToolboxItem(t, element.Section, element.Name, element.Description);
                                    else if (toolboxItem is CmsToolboxItem)
                                        tbo = (CmsToolboxItem)toolboxItem;
                                    else
                                        tbo = new CmsToolboxItem(toolboxItem, element.Section, element.Name, element.Description, element.OverrideToolboxItem);
                                }
                            }
                            else if (!string.IsNullOrEmpty(element.Url))
                            {
                                tbo = new CmsToolboxItem(element.Url, element.Section, element.Name, element.Description);
                            }
                            else
                            {
                                // An entry with neither type nor URL is a configuration error that
                                // reports the element's source file and line.
                                throw new ConfigurationErrorsException(Resources.Messages.TypeOrUrlMustBeSpec, element.ElementInformation.Source, element.ElementInformation.LineNumber);
                            }
                            toolboxControls.Add(tbo.GetHashCode().ToString(), tbo);
                        }

                        foreach (Telerik.IWebModule module in Telerik.ModuleManager.WebModules.Values)
                        {
                            foreach (ToolboxItem control in module.Controls)
                            {
                                CmsToolboxItem tbo = new CmsToolboxItem(control, module.Title);
                                toolboxControls.Add(tbo.GetHashCode().ToString(), tbo);
                            }
                        }
                    }
                }

                return toolboxControls;
            }
        }

        public static HtmlMeta CreateMeta(string name, string content)
        {
            HtmlMeta meta = new HtmlMeta();
            meta.Name = name;
            meta.Content = content;
            return meta;
        }

        /// <summary>
        /// Depth-first, parent before children, including the starting control and the controls
        /// inside any found placeholder.
        /// </summary>
        public static void FindContentPlaceHolders(Control control, List<ContentPlaceHolder> list)
        {
            if (control is ContentPlaceHolder) list.Add((ContentPlaceHolder)control);
            foreach (Control c in control.Controls) FindContentPlaceHolders(c, list);
        }

        /// <summary>
        /// Checks the control itself, then all direct children, and only then each child's subtree
        /// in order, so a shallow match wins over a deeper one. Returns null when nothing matches;
        /// a null control or empty ID throws ArgumentNullException.
        /// </summary>
        public static Control FindControl(Control control, string controlID)
        {
            if (control == null)
                throw new ArgumentNullException("control");
            if (string.IsNullOrEmpty(controlID))
                throw new ArgumentNullException("controlID");

            if (control.ID == controlID)
                return control;
            else
            {
                foreach (Control c in control.Controls)
                {
                    if (c.ID == controlID) return c;
                }

                foreach (Control c in control.Controls)
                {
                    Control child = FindControl(c, controlID);
                    if (child != null) return child;
                }

                return null;
            }
        }

        public static string ProductFullVersion
        {
            get
            {
                return product;
            }
        }

        public static string ProductShortVersion
        {
            get
            {
                return shortVersion;
            }
        }

        /// <summary>
        /// Collects the menu name and default URL of each page linked to a control of the given
        /// type, keeping only published pages of the manager provider's application.
        /// </summary>
        public static IList<PageInfo> GetPagesForControl(Type type)
        {
            lock (syncRoot)
            {
                CmsManager manager = new CmsManager();

                IList<CmsWebControl> controls = manager.GetControls(type);

                List<PageInfo> cpis = new List<PageInfo>();
                foreach (CmsWebControl cmsControl in controls)
                {
                    for (int i = 0; i < cmsControl.PageLinks.Count; i++)
                    {
                        CmsWebControlLink link = cmsControl.PageLinks_static[i];
                        CmsPage p = link.Page as CmsPage;
                        if (p != null && p.Status == PageStatus.Published && manager.Provider.Application == p.Application)
                            cpis.Add(new PageInfo(link.Page.MenuName, p.DefaultUrl.Url));
                    }
                }

                return cpis;
            }
        }
    }
}
