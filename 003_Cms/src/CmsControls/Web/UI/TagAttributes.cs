/*
 * Edits the stored HTML attributes of one header tag control, rendered as an ol list. Binding
 * creates one TagAttribute child per attribute record, each given its position and a one-record
 * list. While some defined names are still unused, it also adds a drop-down of those names that
 * posts back to add a record. Adding, removing and saving fetch the same HtmlAttributes_WB source
 * and first copy the editors' values into its records in order. They then change records through
 * its transaction and set RequiresDataBinding so the list is rebuilt. Children and records are
 * matched by position, so the order of source.Query must not change between binding and postback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Norrinex.ORMapper.Base;
using Telerik.Security;

namespace Telerik.Cms.Web.UI
{
    [ToolboxData("<{0}:TagAttributes runat=server></{0}:TagAttributes>")]
    public class TagAttributes : CompositeDataBoundControl
    {
        HeaderTag parent;
        DropDownList ddlAttrNames;
        /// <summary>
        /// Children in source order: entry i pairs with source.Query[i] in UpdateValues, Update and
        /// RemoveAt.
        /// </summary>
        List<TagAttribute> attribs;

        public TagAttributes(HeaderTag parent)
        {
            this.parent = parent;
        }


        #region CompositeDataBoundComponent Members

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Ol; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // Setting the property, not only the written attribute, keeps the default on later
            // renders.
            if (String.IsNullOrEmpty(this.CssClass))
                this.CssClass = "TagAttributes";
            writer.AddAttribute(HtmlTextWriterAttribute.Class, this.CssClass);
        }

        protected override int CreateChildControls(IEnumerable dataSource, bool dataBinding)
        {
            int count = 0;
            attribs = new List<TagAttribute>();
            if (dataSource != null)
            {
                IEnumerator e = dataSource.GetEnumerator();
                while (e.MoveNext())
                {
                    HtmlAttribute att = (HtmlAttribute)e.Current;
                    TagAttribute ta = new TagAttribute(count, this);
                    // A one-record list makes each child bind exactly the attribute at position
                    // count.
                    IList<HtmlAttribute> list = new List<HtmlAttribute>(1);
                    list.Add(att);
                    ta.DataSource = list;
                    attribs.Add(ta);
                    Controls.Add(ta);
                    count++;
                }
            }
            Dictionary<string, HeaderTagAttribute> atts = GetAttributes();
            // The check compares counts only: with three definitions and two rows, the add row
            // appears.
            if (atts.Count > attribs.Count)
            {
                HtmlGenericControl li = new HtmlGenericControl("li");
                li.Attributes.Add("class", "commands");
                Controls.Add(li);
                HtmlGenericControl span = new HtmlGenericControl("span");
                span.InnerText = Resources.Messages.AddNewAttribute;
                li.Controls.Add(span);
                ddlAttrNames = new DropDownList();
                ddlAttrNames.ID = "AttrNames";
                ddlAttrNames.AutoPostBack = true;
                ddlAttrNames.SelectedIndexChanged += ddlAttrNames_SelectedIndexChanged;
                li.Controls.Add(ddlAttrNames);
                // Drop-down items are filled only while binding; on postback they come back from
                // view state, so SelectedValue still works.
                if (dataBinding)
                {
                    HtmlAttributes_WB source = GetDataSource1();
                    IList<string> atts2 = new List<string>();
                    foreach (string key in atts.Keys)
                    {
                        bool isUsed = false;
                        for (int i = 0; i < attribs.Count; i++)
                        {
                            // This scans the first attribs.Count records. For example, with
                            // definitions href, rel and type and rows href and rel, only type is
                            // offered.
                            HtmlAttribute att = source.Query[i];
                            if (att.Name == key)
                            {
                                isUsed = true;
                                break;
                            }
                        }
                        if (!isUsed)
                            atts2.Add(key);
                    }
                    ddlAttrNames.DataSource = atts2;
                    ddlAttrNames.DataBind();
                    // This placeholder sits at index 0, and the selection handler ignores it.
                    ddlAttrNames.Items.Insert(0, "[Select to add]");
                }
            }

            return attribs.Count;
        }

        private void ddlAttrNames_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ddlAttrNames.SelectedIndex == 0) return;
            HtmlAttributes_WB source = GetDataSource1();
            Transaction trAttrs = source.Transaction.Transaction;
            // Typed values are copied into the records before the new one is added, so rebinding
            // does not lose unsaved edits.
            UpdateValues(source);
            string name = ddlAttrNames.SelectedValue;
            HtmlAttribute att = new HtmlAttribute();
            att.ControlID = parent.ControlID;
            att.Name = name;
            trAttrs.Create(att);
            // The record is appended last, so after rebinding it becomes the last child and keeps
            // the positional pairing.
            source.Query.Add(att);
            RequiresDataBinding = true;
        }

        public override void DataBind()
        {
            // The base call builds the children; each one is then bound here so its editor
            // receives its record.
            base.DataBind();

            foreach (TagAttribute att in attribs)
            {
                att.DataBind();
            }
        }

        private void btn_Command(object sender, CommandEventArgs e)
        {
            HtmlAttributes_WB source = GetDataSource1();
            Transaction trAttrs = source.Transaction.Transaction;
            UpdateValues(source);
            string name = ddlAttrNames.SelectedValue;
            HtmlAttribute att = new HtmlAttribute();
            att.ControlID = parent.ControlID;
            att.Name = name;
            trAttrs.Create(att);
            source.Query.Add(att);
            RequiresDataBinding = true;
        }

        internal void RemoveAt(int index)
        {
            HtmlAttributes_WB source = GetDataSource1();
            Transaction trAttrs = source.Transaction.Transaction;
            // Edits are saved first so that the remaining rows keep their typed values after the
            // list rebinds.
            UpdateValues(source);
            HtmlAttribute att = source.Query[index];
            trAttrs.Delete(att);
            source.Query.Remove(att);
            trAttrs.Leave(att);
            RequiresDataBinding = true;
        }

        internal void UpdateValues()
        {
            UpdateValues(GetDataSource1());
        }

        internal void UpdateValues(HtmlAttributes_WB source)
        {
            Transaction trAtts = source.Transaction.Transaction;
            // source.Query must hold at least attribs.Count records, in the order the children
            // were built.
            for (int i = 0; i < attribs.Count; i++)
            {
                HtmlAttribute att = source.Query[i];
                trAtts.Join(att);
                att.Value = attribs[i].Value;
            }
        }

        public void Update()
        {
            HtmlAttributes_WB source = GetDataSource1();
            Transaction trAtts = source.Transaction.Transaction;
            HtmlAttribute att = null;
            int count = 0;
            for (int i = 0; i < attribs.Count; i++)
            {
                att = source.Query[i];
                trAtts.Join(att);
                // Rows left empty are deleted. For example, with href "a.css" and rel "", href is
                // kept, rel is deleted and count ends at 1.
                if (attribs[i].Value.Length > 0)
                {
                    att.Value = attribs[i].Value;
                    count++;
                }
                else
                    att.Delete();
            }
            // When every row was empty, the owning control record of the last attribute is deleted
            // as well, and no rebind is requested. With no rows at all, att stays null and the
            // list just rebinds.
            if (count == 0 && att != null)
            {
                trAtts.Join(att.Control);
                att.Control.Delete();
            }
            else RequiresDataBinding = true;
        }

        #endregion

        #region internal

        /// <summary>
        /// The definitions are keyed by attribute name; TagAttribute looks them up by the bound
        /// record's Name.
        /// </summary>
        internal Dictionary<string, HeaderTagAttribute> GetAttributes()
        {
            return parent.GetAttributes();
        }

        #endregion

        #region private

        private HtmlAttributes_WB GetDataSource1()
        {
            // Whichever source is in use must be an HtmlAttributes_WB, or the cast throws.
            if (IsBoundUsingDataSourceID)
            {
                return (HtmlAttributes_WB)GetDataSource();
            }
            else return (HtmlAttributes_WB)DataSource;
        }

        #endregion
    }
}
