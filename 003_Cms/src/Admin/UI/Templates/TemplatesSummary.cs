/*
 * Lists the CMS page templates in a GridView that comes from a user-control template loaded from
 * TemplateUrl, and raises Select and Delete events for row commands. CreateChildControls
 * instantiates the template and finds the grid named "gridViewControl". It then fills a
 * PageTemplates_WB data source from CmsManager and binds the grid to it by ID. The row handlers
 * decorate each row: RowCreated adds a TemplatePages control and flags broken master pages,
 * RowDataBound fills in a missing theme and adds a delete confirmation, and RowCommand maps the
 * row index back to a template.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using System.Configuration;
using System.Web.Configuration;
using System.Runtime.CompilerServices;

namespace Telerik.Cms.Web.UI
{
    public class TemplatesSummary : CompositeControl
    {
        /// <summary>
        /// Backing delegates for the Delete and Select events, invoked by OnDelete and OnSelect.
        /// </summary>
        private TemplatesSummaryCommandEventHandler m_delete;
        private TemplatesSummaryCommandEventHandler m_select;
        private string templateUrl;
        private PageTemplates_WB dataSource;
        private CmsManager manager;
        private GridView grid;
        /// <summary>
        /// Null means web.config has not been read yet; after the first read it holds the
        /// configured theme or an empty string.
        /// </summary>
        private string theme = null;

        public string TemplateUrl
        {
            get
            {
                return templateUrl;
            }
            set
            {
                templateUrl = value;
            }
        }

        /// <summary>
        /// Created on first access and reused for the rest of this control's lifetime.
        /// </summary>
        private CmsManager Manager
        {
            get
            {
                if (manager == null)
                    manager = new CmsManager();
                return manager;
            }
        }

        /// <summary>
        /// Replaces the query with a fresh collection of templates from the manager, and does
        /// nothing until CreateChildControls has created the data source.
        /// </summary>
        private void LoadTemplates()
        {
            if (dataSource != null)
            {
                dataSource.Query = new PageTemplates();
                dataSource.Query.AddRange(Manager.GetTemplates());
                dataSource.Query.LoadAll();
            }
        }

        public event TemplatesSummaryCommandEventHandler Delete
        {
            // Synchronized makes add and remove lock on this instance, so concurrent subscriptions
            // cannot lose a handler.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_delete += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_delete -= value;
            }
        }

        public event TemplatesSummaryCommandEventHandler Select
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_select += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_select -= value;
            }
        }

        /// <summary>
        /// The empty overrides stop the outer tag that WebControl would write, so only the loaded
        /// template's markup is rendered.
        /// </summary>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
        }
        public override void RenderEndTag(HtmlTextWriter writer)
        {
        }

        protected override void CreateChildControls()
        {
            // Without a TemplateUrl no children are built, grid stays null and no row handlers are
            // attached.
            if (!string.IsNullOrEmpty(TemplateUrl))
            {
                //load template
                ITemplate template = this.Page.LoadTemplate(TemplateUrl);

                template.InstantiateIn(this);

                // The loaded template must contain a GridView with the ID "gridViewControl" for
                // the lines below.
                grid = ControlHelper.GetChildControl<GridView>(this, "gridViewControl");
                if (dataSource == null)
                {
                    dataSource = new PageTemplates_WB();
                    dataSource.ID = "dataSource";
                }
                LoadTemplates();
                // Adding the data source to Controls lets the grid find it through DataSourceID
                // "dataSource".
                this.Controls.Add(dataSource);
                grid.AutoGenerateColumns = false;
                grid.DataSourceID = dataSource.ID;
                grid.RowCreated += new GridViewRowEventHandler(grid_RowCreated);
                grid.RowCommand += new GridViewCommandEventHandler(grid_RowCommand);
                grid.RowDataBound += new GridViewRowEventHandler(grid_RowDataBound);
            }
        }

        private void grid_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Cell 2 holds the theme, and GridView renders an empty bound cell as "&nbsp;", so
            // both forms count as empty.
            if (string.IsNullOrEmpty(e.Row.Cells[2].Text) || e.Row.Cells[2].Text=="&nbsp;")
            {
                if (theme == null)
                {
                    // Opens the application's web.config only for the first empty theme cell;
                    // later rows reuse the cached field.
                    System.Configuration.Configuration configuration = WebConfigurationManager.OpenWebConfiguration("~/web.config");

                    PagesSection pagesSection = (PagesSection)configuration.GetSectionGroup("system.web").Sections["pages"];
                    if (pagesSection != null)
                        theme = pagesSection.Theme;
                    else
                        theme = string.Empty;
                }

                if (!string.IsNullOrEmpty(theme))
                    e.Row.Cells[2].Text = theme;
                else
                    e.Row.Cells[2].Text = Resources.Messages.NoTheme;
            }

            // Header and footer rows have RowIndex -1 and are skipped. Cell 5 holds the delete
            // links, and a confirm returning false cancels the postback. For a template used by 3
            // pages, the message is formatted with 3.
            if (e.Row.RowIndex >= 0)
            {
                IList<Control> buttons = ControlHelper.GetChildControls(e.Row.Cells[5], typeof(LinkButton));
                foreach (Control control in buttons)
                {
                    if (control is LinkButton)
                    {
                        ((LinkButton)control).Attributes.Add("onclick", "return confirm('" + string.Format(Resources.Messages.PagesUsesTemplate, ((PageTemplate)e.Row.DataItem).PagesCount) + "');");
                    }
                }
            }
        }
        private void grid_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // Sort commands are left to the grid. Any other command argument is parsed as a row
            // index into the query, so "2" picks the third template.
            if (e.CommandName != "Sort")
            {
                TemplatesSummaryEventArgs args = new TemplatesSummaryEventArgs(e.CommandName, e.CommandArgument);
                args.SelectedTemplate = dataSource.Query[int.Parse((string)e.CommandArgument)];
                // Names are compared in lowercase, so "DeleteItem" also matches. Other names build
                // the args but raise no event.
                switch (e.CommandName.ToLower())
                {
                    case "select":
                        OnSelect(args);
                        break;
                    case "deleteitem":
                        OnDelete(args);
                        break;
                }
            }
        }

        private void grid_RowCreated(object sender, GridViewRowEventArgs e)
        {
            // DataItem is set only while rows are created during data binding, so the per-row
            // controls are added only then.
            if (e.Row.RowIndex >= 0 && e.Row.DataItem != null)
            {
                TemplatePages pages = new TemplatePages();
                pages.Template = "~/Admin/Templates/Page Templates/TemplatePagesTemplate2.ascx";
                pages.PageTemplate = ((PageTemplate)e.Row.DataItem).Name;
                e.Row.Cells[3].Controls.Add(pages);

                try
                {
                    // Loads the master page only as a test and discards the control. A load
                    // failure marks the row with the "gridBroken" CSS class.
                    Control c = Page.LoadControl("~/App_Master/" + ((PageTemplate)e.Row.DataItem).MasterPage);
                }
                catch (System.Web.HttpException)
                {
                    e.Row.CssClass = "gridBroken";
                }
                catch (ArgumentNullException)
                {
                    // Mono's answer to a file that is not a master page
                    e.Row.CssClass = "gridBroken";
                }
            }
        }

        /// <summary>
        /// Raises the event only when at least one handler is attached.
        /// </summary>
        protected void OnDelete(TemplatesSummaryEventArgs e)
        {
            if (m_delete != null)
                m_delete(this, e);
        }
        protected void OnSelect(TemplatesSummaryEventArgs e)
        {
            if (m_select != null)
                m_select(this, e);
        }
    }

    /// <summary>
    /// Adds the PageTemplate that the command refers to alongside the command name and argument.
    /// </summary>
    public class TemplatesSummaryEventArgs : CommandEventArgs
    {
        PageTemplate selectedTemplate;
        public TemplatesSummaryEventArgs(string commandName, object commandArgument)
            : base(commandName, commandArgument)
        {
        }

        public PageTemplate SelectedTemplate
        {
            get
            {
                return selectedTemplate;
            }
            set
            {
                selectedTemplate = value;
            }
        }
    }
}
