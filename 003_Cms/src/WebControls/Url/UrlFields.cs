/*
 * UrlFields is a data-bound editor for a page's URLs. Each bound CmsUrl becomes a UrlField inside
 * an ol, followed by an "add URL" link. The add link writes current edits into the CmsUrls_WB
 * query and appends a new empty URL from the parent's source page. Update writes the edits back
 * inside the source's transaction, deletes URLs whose text was cleared, sets the page's default
 * URL index and requests rebinding. Update accepts only DataSourceID binding.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Common;
using Telerik.Cms.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;
using System.Web.UI.HtmlControls;
using Telerik.Cms.Resources;

namespace Telerik.Cms.Web.UI
{
    [ToolboxData("<{0}:UrlFields runat=server></{0}:UrlFields>")]
    public class UrlFields:CompositeDataBoundControl
    {
        private List<UrlField> fields;
        private PageProperties parent;

        public UrlFields(PageProperties parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Left empty so no outer tag wraps the list.
        /// </summary>
        public override void RenderBeginTag(HtmlTextWriter writer) { }
        public override void RenderEndTag(HtmlTextWriter writer) { }
        
        /// <summary>
        /// Fields are rebuilt on every call with IDs fld0, fld1 and so on, in data order. The
        /// returned count is stored by the base class. On a postback without binding, the base
        /// class passes that many null items, so each UrlField then gets a null CmsUrl.
        /// </summary>
        protected override int CreateChildControls(IEnumerable dataSource, bool dataBinding)
        {
            HtmlGenericControl list = new HtmlGenericControl("ol");
            this.Controls.Add(list);
            fields = new List<UrlField>();
            if (dataSource != null)
            {
                IEnumerator enumerator = dataSource.GetEnumerator();
                UrlField field;
                while (enumerator.MoveNext())
                {
                    field = new UrlField(fields.Count, (CmsUrl)enumerator.Current);
                    field.ID = "fld" + (fields.Count).ToString();
                    fields.Add(field);
                    list.Controls.Add(field.CreateChildControls());
                }

            }
            LinkButton addButton = new LinkButton();
            addButton.Text = Messages.AddUrl;
            addButton.CommandName = "AddUrl";
            addButton.Command += new CommandEventHandler(btn_Command);
            this.Controls.Add(addButton);
            return fields.Count;
        }

        /// <summary>
        /// Takes the source from DataSourceID or DataSource, and either must be a CmsUrls_WB or the
        /// cast throws. Pending edits are saved before the new empty URL is appended.
        /// </summary>
        void btn_Command(object sender, CommandEventArgs e)
        {
            CmsUrls_WB source = null;
            if (this.IsBoundUsingDataSourceID)
                source = (CmsUrls_WB)this.GetDataSource();
            else
                source = (CmsUrls_WB)this.DataSource;
            UpdateValues(source);
            CmsPage page = parent.GetSourcePage();
            source.Query.Add(page.AddUrl(string.Empty));
        }

        /// <summary>
        /// Only fields with DataItemIndex above zero and non-empty text are written. Text is split
        /// on '?': "a/b?x=1" gives Url "a/b" and QueryString "x=1". "a?b?c" gives Url "a" and
        /// QueryString "b". Empty text leaves the URL unchanged here, unlike Update.
        /// </summary>
        private void UpdateValues(CmsUrls_WB source)
        {
            Transaction trans = source.Transaction.Transaction;
            CmsUrl url;
            string[] strParts;
            foreach (UrlField field in fields)
            {
                if (field.DataItemIndex > 0)
                {
                    url = source.Query[field.DataItemIndex];
                    if (field.Text.Length > 0)
                    {
                        trans.Join(url);
                        strParts = field.Text.Split('?');
                        url.Url = strParts[0];
                        if (strParts.Length > 1)
                            url.QueryString = strParts[1];
                    }
                }
            }
        }

        /// <summary>
        /// Every field with DataItemIndex above zero is joined to the transaction, then updated or,
        /// when its text is empty, deleted. The last field marked default wins. If none is marked,
        /// DefaultUrlIndex becomes 0.
        /// </summary>
        public void Update(CmsPage page)
        { 
            CmsUrls_WB source = null;
            if (this.IsBoundUsingDataSourceID)
                source = (CmsUrls_WB)this.GetDataSource();
            else
                throw new InvalidOperationException("This control supports only DataSourceID binding");
            Transaction trans = source.Transaction.Transaction;
            short index = 0;
            CmsUrl url;
            string[] strParts;
            foreach (UrlField field in fields)
            {
                if (field.DataItemIndex > 0)
                {
                    url = source.Query[field.DataItemIndex];
                    trans.Join(url);
                    if (field.Text.Length > 0)
                    {
                         strParts = field.Text.Split('?');
                         url.Url = strParts[0];
                         if (strParts.Length > 1)
                             url.QueryString = strParts[1];
                         if (field.IsDefault)
                             index = (short)field.DataItemIndex;
                    }
                    else
                        url.Delete();
                }
            }
            page.DefaultUrlIndex = index;
            this.RequiresDataBinding = true;
         }
    }
}
