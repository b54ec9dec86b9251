/*
 * Provides a dialog for switching a rich text editor's toolbars, tools and modules on or off, and
 * for editing the editor's other properties through a property view. Show snapshots the given
 * editor into a flat object array and builds a separate RadEditor from it, so the dialog edits
 * that copy. The same array is carried across postbacks as control state and replayed into a fresh
 * editor on each request. CreateChildControls builds one checkbox per toolbar, per tool that has a
 * CommandName and per module. submit_Command writes those checkboxes back in the same order, then
 * Hide clears the dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Cms.Engine.Resources;
using Telerik.Utilities.Reflection;
using Telerik.Web.UI;
using Telerik.WebControls;
using Telerik.WebControls.RadEditorUtils;

namespace Telerik.Cms.Engine.WebControls
{
    public class EditorOptionsDialog : CompositeControl
    {
        /// <summary>
        /// The editor being configured. It is null while the dialog is hidden, and then no child
        /// controls are built.
        /// </summary>
        private RadEditor editor;
        /// <summary>
        /// Checkboxes in creation order: each toolbar followed by its tools that have a
        /// CommandName, and after all toolbars the modules. submit_Command depends on this order to
        /// map each box back to its item.
        /// </summary>
        private List<CheckBox> boxes;
        private PropertyView propertyView;
        private PlaceHolder barsCnt;
        /// <summary>
        /// Flat snapshot of the editor: first the serialized properties, then one bool per toolbar
        /// and per tool (tools without a CommandName included), then one bool per module.
        /// </summary>
        private object[] controlState;

        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            //prevents rendering default div
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
            //prevents rendering default div   
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (Page != null)
            {
                // Control state keeps the editor snapshot across postbacks even when view state is
                // disabled.
                Page.RegisterRequiresControlState(this);
                
                // Page.Header is dereferenced, so the page needs a server-side head element or
                // this throws.
                HtmlLink css = new HtmlLink();
                css.Attributes.Add("rel", "Stylesheet");
                css.Attributes.Add("type", "text/css");
                css.Href = "~/Admin/Common/EditorConfig.css";
                Page.Header.Controls.Add(css);
            }
        }

        protected override void LoadControlState(object savedState)
        {
            // A null state means the dialog was hidden on the previous request, so editor stays
            // null and nothing is rendered.
            if (savedState != null)
            {
                controlState = (object[])savedState;
                if (controlState != null)
                    LoadControl();
            }
        }

        protected override object SaveControlState()
        {
            // Takes a fresh snapshot of the current editor so that changes made during this
            // request are persisted. When editor is null, controlState is returned unchanged, so a
            // dialog hidden with Hide saves null.
            SaveControl();
            return controlState;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // While the property view has a non-empty PropertyPath, the toolbar and module
            // checkboxes are hidden and only the property view shows.
            if (propertyView != null && !string.IsNullOrEmpty(propertyView.PropertyPath))
                barsCnt.Visible = false;
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            // Hidden dialog: the controls were cleared above, so nothing is rendered.
            if (editor == null)
                return;
            HtmlGenericControl cnt = new HtmlGenericControl("div");
            cnt.Attributes.Add("class", "configEditor");
            Controls.Add(cnt);
            LinkButton closeBtn = new LinkButton(); //dismiss button
            closeBtn.Text = "Close";
            closeBtn.Attributes.Add("class", "close");
            closeBtn.Click += this.cancel_Click;
            cnt.Controls.Add(closeBtn);
            HtmlGenericControl title = new HtmlGenericControl("h3");
            title.Attributes.Add("class", "title");
            title.InnerText = Messages.EditorTools;
            cnt.Controls.Add(title);
            HtmlGenericControl cfgPanel = new HtmlGenericControl("div");
            cfgPanel.Attributes.Add("class", "configTools");
            cnt.Controls.Add(cfgPanel);           
            barsCnt = new PlaceHolder();
            cfgPanel.Controls.Add(barsCnt);
            boxes = new List<CheckBox>();
            // The toolbar heading is added only when toolbars exist, but the modules section below
            // is always built.
            if (editor.Toolbars.Count > 0) //render toolbars and tools
            {
                HtmlGenericControl toolsTitle = new HtmlGenericControl("h4"); // tools title
                toolsTitle.InnerText = Messages.SelectEditorToobars;
                barsCnt.Controls.Add(toolsTitle);
                foreach (Toolbar bar in editor.Toolbars)
                {
                    HtmlGenericControl fieldSet = new HtmlGenericControl("fieldset");
                    barsCnt.Controls.Add(fieldSet);
                    HtmlGenericControl legent = new HtmlGenericControl("legend");
                    fieldSet.Controls.Add(legent);
                    CheckBox cbToolbar = new CheckBox();
                    // The label comes from the resource key "edtr_" plus the toolbar name. When
                    // that lookup yields nothing, the raw name is used instead.
                    cbToolbar.Text = Messages.ResourceManager.GetString("edtr_" + bar.Name);
                    if (string.IsNullOrEmpty(cbToolbar.Text)) cbToolbar.Text = bar.Name;
                    cbToolbar.Checked = bar.IsEnabled;
                    legent.Controls.Add(cbToolbar);
                    boxes.Add(cbToolbar);
                    HtmlGenericControl ul = new HtmlGenericControl("ul");
                    fieldSet.Controls.Add(ul);
                    foreach (Tool tool in bar.Tools)
                    {
                        // Tools without a CommandName get no checkbox. submit_Command skips them
                        // in the same way, so the indexes stay aligned.
                        if (string.IsNullOrEmpty(tool.CommandName))
                            continue;
                        HtmlGenericControl li = new HtmlGenericControl("li");
                        ul.Controls.Add(li);
                        CheckBox cbTool = new CheckBox();
                        cbTool.Text = Messages.ResourceManager.GetString("edtr_" + tool.CommandName);
                        if (string.IsNullOrEmpty(cbTool.Text)) cbTool.Text = tool.CommandName;
                        cbTool.Checked = tool.IsEnabled;
                        li.Controls.Add(cbTool);
                        boxes.Add(cbTool);
                    }
                }
            }
            HtmlGenericControl optionsTitle = new HtmlGenericControl("h4"); // options title
            optionsTitle.InnerText = Messages.SelectEditorAdvancedOptions;
            barsCnt.Controls.Add(optionsTitle);
            HtmlGenericControl fs = new HtmlGenericControl("fieldset");
            barsCnt.Controls.Add(fs);
            HtmlGenericControl lg = new HtmlGenericControl("legend");
            lg.InnerText = Messages.edtr_Modules ;
            fs.Controls.Add(lg);
            HtmlGenericControl ul1 = new HtmlGenericControl("ul");
            fs.Controls.Add(ul1);
            foreach (Module mod in editor.Modules) //render the modules
            {
                HtmlGenericControl li = new HtmlGenericControl("li");
                ul1.Controls.Add(li);
                CheckBox cb = new CheckBox();
                cb.Text = Messages.ResourceManager.GetString("edtr_" + mod.Name);
                if (string.IsNullOrEmpty(cb.Text)) cb.Text = mod.Name;
                cb.Checked = mod.IsEnabled;
                li.Controls.Add(cb);
                boxes.Add(cb);
            }
            propertyView = new PropertyView();
            propertyView.CssClass = "sf_EditorProps";
            // The property view edits the same editor instance whose toolbars and modules
            // submit_Command reads back.
            propertyView.EditedControl = editor;
            cfgPanel.Controls.Add(propertyView);
            LinkButton btnOk = new LinkButton();
            btnOk.CssClass = "CmsButLeft ok";
            btnOk.CommandName = "Submit";
            btnOk.Command += this.submit_Command;
            cnt.Controls.Add(btnOk);
            HtmlGenericControl strong = new HtmlGenericControl("strong");
            strong.Attributes.Add("class", "CmsButRight light");
            strong.InnerText = Messages.DoneMessage;
            btnOk.Controls.Add(strong);
            cnt.Controls.Add(new LiteralControl("<span class=\"cmsorlbl\"> " + Messages.Or + " </span>"));
            LinkButton cancelBtn  = new LinkButton();
            cancelBtn.Text = Messages.Cancel;
            cancelBtn.Attributes.Add("class", "cmscclcmd");
            cancelBtn.Click += new EventHandler(this.cancel_Click);
            cnt.Controls.Add(cancelBtn);
        }

        public void Hide()
        {
            // Clearing editor and controlState makes the next CreateChildControls render nothing
            // and SaveControlState persist null. Resetting ChildControlsCreated forces that
            // rebuild.
            editor = null;
            controlState = null;
            ChildControlsCreated = false;
        }

        public void Show(RadEditor editor)
        {
            this.editor = editor;
            // Passes the editor through the same serialization that control state uses.
            // SaveControl fills controlState, and clearing editor makes LoadControl build a new
            // RadEditor from that state, so the dialog works on a copy.
            SaveControl();
            this.editor = null;
            LoadControl();
            // Clears the copy's HTML so that only its configuration is edited here.
            this.editor.Html = null;
            ChildControlsCreated = false;
        }

        private void SaveControl()
        {
            if (editor != null)
            {
                List<object> list = new List<object>();
                SaveControl(editor, ref list);
                foreach (Toolbar bar in editor.Toolbars)
                {
                    list.Add(bar.IsEnabled);
                    foreach (Tool tool in bar.Tools)
                        list.Add(tool.IsEnabled);
                }
                foreach (Module mod in editor.Modules)
                    list.Add(mod.IsEnabled);
                controlState = list.ToArray();
            }
        }

        /// <summary>
        /// Appends one entry per browsable property whose converter can produce a string. That
        /// entry is a nested object[] when the converter exposes sub-properties (recursing into the
        /// value), and otherwise the invariant string form. Entries follow the order of
        /// TypeDescriptor.GetProperties, and LoadControl walks them in that same order.
        /// </summary>
        private void SaveControl(object component, ref List<object> list)
        {
            if (component != null)
            {
                PropertyDescriptorCollection props = TypeDescriptor.GetProperties(component);
                List<object> lst;
                foreach (PropertyDescriptor prop in props)
                {
                    if (prop.IsBrowsable && prop.Converter.CanConvertTo(typeof(string)))
                    {
                        if (prop.Converter.GetPropertiesSupported())
                        {
                            lst = new List<object>();
                            SaveControl(prop.GetValue(component), ref lst);
                            list.Add(lst.ToArray());
                        }
                        else
                            list.Add(prop.Converter.ConvertToInvariantString(prop.GetValue(component)));
                    }
                }
            }
        }

        /// <summary>
        /// Expects the property entries at the start of controlState, followed by exactly one bool
        /// per toolbar, tool and module of the rebuilt editor. For example, N property entries plus
        /// one toolbar with two tools and one module gives N+4 items, and the flags are read from
        /// index N onward.
        /// </summary>
        private void LoadControl()
        {
            if (editor == null)
                editor = new RadEditor();
            int idx = LoadControl(editor, controlState);
            foreach (Toolbar bar in editor.Toolbars)
            {
                bar.IsEnabled = (bool)controlState[idx++];
                foreach (Tool tool in bar.Tools)
                    tool.IsEnabled = (bool)controlState[idx++];
            }
            foreach (Module mod in editor.Modules)
                mod.IsEnabled = (bool)controlState[idx++];
        }

        /// <summary>
        /// Mirrors SaveControl: it applies the same property filter in the same order, recurses
        /// into nested arrays, and converts strings back through ReflectionHelper. It returns the
        /// number of top-level entries consumed, which is where the toggle flags begin.
        /// </summary>
        private int LoadControl(object component, object[] state)
        {
            int idx = 0;
            if (component != null && state != null)
            {
                PropertyDescriptorCollection props = TypeDescriptor.GetProperties(component);
                foreach (PropertyDescriptor prop in props)
                {
                    if (prop.IsBrowsable && prop.Converter.CanConvertTo(typeof(string)))
                    {
                        if (prop.Converter.GetPropertiesSupported())
                            LoadControl(prop.GetValue(component), (object[])state[idx++]);
                        else
                            prop.SetValue(component, ReflectionHelper.GetPropertyValueFromString(prop, (string)state[idx++]));
                    }
                }
            }
            return idx;
        }

        #region Event handlers

        private void cancel_Click(object sender, EventArgs e)
        {
            Hide();
        }

        private void submit_Command(object sender, CommandEventArgs e)
        {
            // Writes back into the editor held by the property view, so property edits and
            // checkbox choices land on the same object.
            RadEditor edt = (RadEditor)propertyView.EditedControl;
            int idx = 0;
            // Walks in the same order as CreateChildControls, so boxes[idx] lines up. For example,
            // a toolbar with tools A, B (no CommandName) and C uses boxes 0, 1 and 2 for the bar,
            // A and C.
            foreach (Toolbar bar in edt.Toolbars)
            {
                bar.IsEnabled = boxes[idx++].Checked;
                foreach (Tool tool in bar.Tools)
                    if (!string.IsNullOrEmpty(tool.CommandName))
                        tool.IsEnabled = boxes[idx++].Checked;
            }
            foreach (Module mod in edt.Modules)
            {
                mod.IsEnabled = boxes[idx++].Checked;
            }
            // Once the choices are applied, hiding drops the editor and the control state.
            Hide();
        }
        #endregion
    }
}
