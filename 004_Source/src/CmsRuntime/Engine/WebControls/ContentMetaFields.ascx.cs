/*
 * Shows a content item's metadata as editable controls inside a div and writes the edited values
 * back to the item. CreateChildControls fills a Container from ItemTemplate, or from a built-in
 * template that adds a labelled text box or a check box for each visible meta key. It then copies
 * each key's value into the control whose ID equals the key. SaveContent walks the same keys,
 * reads the controls from that container, converts the text to the key's value type and stores it
 * on the content. Child controls must therefore be created before SaveContent runs.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Cms.Engine.Resources;
using Telerik.Web.UI;
using Telerik.WebControls;


namespace Telerik.Cms.Engine.WebControls
{
    public class ContentMetaFields : CompositeControl
    {
        /// <summary>
        /// Item being edited; when null, the fields show each key's default value and SaveContent
        /// writes nothing.
        /// </summary>
        private IContent content;
        /// <summary>
        /// Built by CreateChildControls and searched again by SaveContent, so both use the same
        /// control instances.
        /// </summary>
        private Container container;
        private ITemplate template;
        ContentManager manager;

        [Browsable(false)]
        public IContent Content
        {
            get
            {
                return content;
            }
            set
            {
                content = value;
                // Clearing the flag makes ASP.NET call CreateChildControls again, so the fields
                // are refilled from the new item.
                ChildControlsCreated = false;
            }
        }

        [Browsable(false)]
        public ContentManager ContentManager
        {
            get
            {
                return manager;
            }
            set
            {
                manager = value;
                ChildControlsCreated = false;
            }
        }

        [Browsable(false)]
        [DefaultValue(null)]
        [TemplateContainer(typeof(ContentMetaFields), BindingDirection.TwoWay)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ITemplate ItemTemplate
        {
            get { return template; }
            set
            {
                // This setter leaves ChildControlsCreated alone, so a new template shows only
                // after the controls are rebuilt.
                template = value;
            }
        }

        protected override System.Web.UI.HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // The class attribute is written only when CssClass is not empty.
            if (!string.IsNullOrEmpty(CssClass))
                writer.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);
        }

        protected override void CreateChildControls()
        {
            base.Controls.Clear();
            // With no manager there are no meta keys, so the control renders as an empty div.
            if (manager == null)
                return;

            container = new Container(this);
            if (template == null)
                template = new DefaultTemplate();
            template.InstantiateIn(container);
            foreach (IMetaInfo meta in manager.MetaKeys.Values)
            {
                // Only keys that are both mandatory and visible use the required lookup; the
                // optional lookup may return null, and such keys are skipped.
                Control c = container.GetField(meta.Key, meta.Mandatory && meta.Visible);
                if (c != null)
                {
                    if (!meta.Visible)
                    {
                        // Hidden keys keep their control in the tree but receive no value.
                        c.Visible = false;
                        continue;
                    }
                    // Example: with no content, a key whose DefaultValue is 5 shows "5" in a text
                    // box.
                    object val = content == null ? meta.DefaultValue : content.GetMetaData(meta.Key);
                    switch (meta.ValueType)
                    {
                        case MetaValueTypes.Boolean:
                            if (c is ICheckBoxControl)
                                ((ICheckBoxControl)c).Checked = val != null && (bool)val;
                            else SetTextControl(c, val);
                            break;
                        case MetaValueTypes.DateTime:
                            if (c is Telerik.WebControls.RadDateInput)
                                ((Telerik.WebControls.RadDateInput)c).SelectedDate = val == null ? DateTime.MinValue : (DateTime)val;
                            else if (c is Telerik.WebControls.RadDatePicker)
                                ((Telerik.WebControls.RadDatePicker)c).SelectedDate = val == null ? DateTime.MinValue : (DateTime)val;
                            else SetTextControl(c, val);
                            break;
                        default:
                            // All other types are shown through ToString, with null shown as an
                            // empty string.
                            SetTextControl(c, val);
                            break;
                    }
                }
            }
            // The container joins the control tree only after every field has been filled.
            Controls.Add(container);
        }

        public void SaveContent()
        {
            if (content == null)
                return;
            foreach (IMetaInfo meta in manager.MetaKeys.Values)
            {
                Control c = container.GetField(meta.Key, meta.Mandatory && meta.Visible);
                // Keys without a control, or hidden keys, keep their stored value untouched.
                if (c == null || !meta.Visible)
                    continue;
                object val = null;
                if (c != null)
                    switch (meta.ValueType)
                    {
                        case MetaValueTypes.Boolean:
                            if (c is ICheckBoxControl)
                            {
                                val = ((ICheckBoxControl)c).Checked;
                            }
                            else
                            {
                                // A text control for a Boolean key must hold "true" or "false" in
                                // any letter case, because bool.Parse rejects other text; empty
                                // text saves false.
                                string text = ((ITextControl)c).Text;
                                if (string.IsNullOrEmpty(text))
                                    val = false;
                                else
                                    val = bool.Parse(text);
                            }
                            break;
                        case MetaValueTypes.DateTime:
                            if (c is Telerik.WebControls.RadDateInput)
                            {
                                val = ((Telerik.WebControls.RadDateInput)c).SelectedDate;
                            }
                            else if (c is Telerik.WebControls.RadDatePicker)
                            {
                                val = ((Telerik.WebControls.RadDatePicker)c).SelectedDate;
                            }
                            else
                            {
                                // Empty text saves DateTime.MinValue, the same value a null date
                                // is shown as on load.
                                string text = ((ITextControl)c).Text;
                                if (string.IsNullOrEmpty(text))
                                    val = DateTime.MinValue;
                                else
                                    val = DateTime.Parse(text);
                            }
                            break;
                        case MetaValueTypes.FloatingPoint:
                            string text2 = ((ITextControl)c).Text;
                            // double.Parse reads the text using the current culture's number
                            // format, for example its decimal separator.
                            if (string.IsNullOrEmpty(text2))
                                val = 0.0;
                            else
                                val = double.Parse(text2);
                            break;
                        case MetaValueTypes.Integer:
                            string text3 = ((ITextControl)c).Text;
                            if (string.IsNullOrEmpty(text3))
                                val = 0;
                            else
                                val = int.Parse(text3);
                            break;
                        default:
                            // ShortText, LongText and any other type are stored as the raw text.
                            val = ((ITextControl)c).Text;
                            break;
                    }
                // Every visible key that has a control is written, even if its value did not
                // change.
                content.SetMetaData(meta.Key, val);
            }
        }

        /// <summary>
        /// Gives text-based controls their display text; a control that does not implement
        /// ITextControl causes an InvalidCastException.
        /// </summary>
        private void SetTextControl(Control ctrl, object data)
        {
            ITextControl textCtrl = ctrl as ITextControl;
            if (textCtrl != null)
                textCtrl.Text = data == null ? string.Empty : data.ToString();
            else throw new InvalidCastException(Messages.InvalidMeatFieldControl);
        }

        private class DefaultTemplate : ITemplate
        {
            #region ITemplate Members

            public void InstantiateIn(Control container)
            {
                // The cast works because CreateChildControls always instantiates templates into a
                // Container.
                ContentMetaFields owner = ((Container)container).Owner;
                HtmlGenericControl fieldSet = new HtmlGenericControl("fieldset");
                container.Controls.Add(fieldSet);
                HtmlGenericControl legent = new HtmlGenericControl("legend");
                legent.InnerText = Messages.Metadata;
                fieldSet.Controls.Add(legent);
                HtmlGenericControl ul = new HtmlGenericControl("ul");
                fieldSet.Controls.Add(ul);
                // The keys come from the same MetaKeys collection, so each generated ID matches
                // the lookup in CreateChildControls and SaveContent.
                foreach (IMetaInfo meta in owner.manager.MetaKeys.Values)
                {
                    if (!meta.Visible)
                        continue;
                    Control c = null;
                    HtmlGenericControl li = new HtmlGenericControl("li");
                    ul.Controls.Add(li);
                    switch (meta.ValueType)
                    {
                        case MetaValueTypes.ShortText:
                        case MetaValueTypes.LongText:
                        case MetaValueTypes.DateTime:
                        case MetaValueTypes.Integer:
                        case MetaValueTypes.FloatingPoint:
                            FieldLabel lbl = new FieldLabel();
                            lbl.TargetID = meta.Key;
                            // Example: a mandatory key "Author" gets the label "Author*:".
                            lbl.Text = meta.Key + (meta.Mandatory ? "*" : "") + ":";
                            lbl.Width = Unit.Pixel(200);
                            li.Controls.Add(lbl);
                            li.Controls.Add(new LiteralControl("&nbsp;"));
                            TextBox tb = new TextBox();
                            if (meta.ValueType == MetaValueTypes.LongText)
                                tb.TextMode = TextBoxMode.MultiLine;
                            else tb.MaxLength = 256;
                            c = tb;
                            break;
                        case MetaValueTypes.Boolean:
                            // A check box shows the key's Caption, while text fields are labelled
                            // with the key itself.
                            c = new CheckBox() { Text = meta.Caption };
                            break;
                    }
                    c.ID = meta.Key;
                    li.Controls.Add(c);
                    // Check boxes get no required validator because they always have a checked or
                    // unchecked value.
                    if (meta.Mandatory && !(c is CheckBox))
                    {
                        RequiredFieldValidator reqValidator = new RequiredFieldValidator();
                        reqValidator.Text = " !*";
                        reqValidator.Font.Bold = true;
                        reqValidator.ControlToValidate = c.ID;
                        li.Controls.Add(reqValidator);
                    }
                }
            }

            #endregion
        }

        private class Container : GenericContainer<ContentMetaFields>
        {
            public Container(ContentMetaFields owner)
                : base(owner)
            {
            }

            /// <summary>
            /// The lookup mode chosen by the caller determines which base method searches for the
            /// control with ID equal to key.
            /// </summary>
            public Control GetField(string key, bool required)
            {
                if (required)
                    return base.FindRequiredControl<Control>(key);
                else
                    return base.FindOptionalControl<Control>(key);
            }
        }
    }
}
