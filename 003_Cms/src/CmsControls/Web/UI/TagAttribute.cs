/*
 * Renders one attribute of a header tag as an li that holds a label, a value editor and a delete
 * link. The parent TagAttributes list creates each item with its position and a one-record data
 * source. While binding, the attribute name is looked up in the parent's attribute definitions: a
 * definition with predefined values gets a combo box that also accepts custom text, and any other
 * gets a plain text box. That choice is kept in control state, so a postback rebuilds the same
 * kind of editor without the data. Delete asks the parent to remove the record at this item's
 * index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using Telerik.WebControls;

namespace Telerik.Cms.Web.UI
{
    public class TagAttribute : CompositeDataBoundControl
    {
        TagAttributes parent;
        /// <summary>
        /// Position of this item in the parent's list. It is fixed at construction, and RemoveAt
        /// uses it to pick the matching record in the parent's source.
        /// </summary>
        int index;
        /// <summary>
        /// Holds whichever editor CreateChildControls built, so Value works only after the child
        /// controls exist.
        /// </summary>
        ITextControl txtAttrValue;
        bool hasPredefinedValues;

        public string Value
        {
            get { return txtAttrValue.Text; }
            set { txtAttrValue.Text = value; }
        }

        public TagAttribute(int index, TagAttributes parent)
        {
            this.index = index;
            this.parent = parent;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Without this registration, SaveControlState and LoadControlState are not called, so
            // hasPredefinedValues would fall back to false on postback and a combo item would come
            // back as a text box.
            if (Page != null)
                Page.RegisterRequiresControlState(this);
        }

        protected override object SaveControlState()
        {
            // This is a one-element array; LoadControlState reads index 0 as a bool, so both
            // methods must keep the same order.
            return new object[] { hasPredefinedValues };
        }

        protected override void LoadControlState(object savedState)
        {
            object[] state = (object[])savedState;
            hasPredefinedValues = (bool)state[0];
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Li; }
        }

        protected override int CreateChildControls(IEnumerable dataSource, bool dataBinding)
        {
            int count = 0;
            HeaderTagAttribute remote = null;
            HtmlAttribute att = null;
            if (dataSource != null)
            {
                IEnumerator e = dataSource.GetEnumerator();
                // Only the first item is read. When the item is null, as it can be when rebuilding
                // without data, hasPredefinedValues keeps the value restored from control state.
                if (e.MoveNext())
                {
                    count = 1;
                    att = (HtmlAttribute)e.Current;
                    if (att != null)
                    {
                        // The attribute name must be a key in the parent's definitions, or the
                        // dictionary indexer throws.
                        remote = parent.GetAttributes()[att.Name];
                        hasPredefinedValues = !(remote.PredefinedValues == null); 
                    }
                }
            }
            FieldLabel label = new FieldLabel();
            label.TargetID = "attrName";
            Controls.Add(label);           
            if (hasPredefinedValues)
            {
                RadComboBox combo = new RadComboBox();
                // Both branches use the ID "attrValue", so only one editor exists at a time.
                combo.ID = "attrValue";
                combo.Skin = "Classic";
                combo.Width = Unit.Pixel(228);
                combo.AllowCustomText = true;
                combo.AutoCompleteSeparator = ";,";
                combo.MarkFirstMatch = true;
                Controls.Add(combo);
                txtAttrValue = combo;
            }
            else
            {
                TextBox tb = new TextBox();
                tb.ID = "attrValue";
                tb.CssClass = "AttrValue";
                Controls.Add(tb);
                txtAttrValue = tb;
            }
            LinkButton deleteButton = new LinkButton();
            deleteButton.Text = Resources.Messages.Delete;
            deleteButton.CommandName = "Delete";
            deleteButton.CssClass = "Delete";
            deleteButton.Command += btnRemove_Command;
            Controls.Add(deleteButton);
            // Values are filled only while data binding. On a plain postback, the editors keep
            // what was posted.
            if (dataBinding && att != null)
            {
                label.Text = att.Name;
                if (hasPredefinedValues)
                {
                    ((RadComboBox)txtAttrValue).DataSource = remote.PredefinedValues;
                    ((RadComboBox)txtAttrValue).DataBind();
                    ((RadComboBox)txtAttrValue).Items.Insert(0, new RadComboBoxItem(att.Value));
                }
                else
                {
                    txtAttrValue.Text = att.Value;
                }
            }

            return count;
        }

        private void btnRemove_Command(object sender, CommandEventArgs e)
        {
            // The parent saves the current edits, deletes the record at this index and rebinds the
            // list.
            parent.RemoveAt(index);
        }
    }
}
