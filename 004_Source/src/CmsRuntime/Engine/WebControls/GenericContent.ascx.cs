/*
 * Renders a block of HTML either from a stored content item, looked up by ID through
 * ContentManager, or from markup held inline in the Content property. Content also stores the ID:
 * ContentID parses it as a GUID, and setting ContentID writes the GUID string back into it.
 * ProviderName travels in control state, while the other settings live in view state.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Cms.Engine.Resources;
using Telerik.Web.UI;

namespace Telerik.Cms.Engine.WebControls
{
    [ToolboxItem(typeof(GenericContentToolboxItem))]
    public class GenericContent : WebControl, IContentContainer
    {
        private string providerName;

        [Browsable(true)]
        public Guid ContentID
        {
            get
            {
                // Parsing is tried only for a 36-character string, the hyphenated form
                // Guid.ToString writes, such as "6f9619ff-8b86-d011-b42d-00cf4fc964ff". Any other
                // string, or a 36-character one that fails to parse, gives Guid.Empty.
                string id =(string) Content;
                if (id != null && id.Length == 36)
                {
                    try
                    {
                        return new Guid(id);
                    }
                    catch
                    {
                    }
                }
                return Guid.Empty;
            }
            set
            {
                // Guid.Empty stores null, which the Content getter reports as an empty string.
                if (value != Guid.Empty)
                    Content = value.ToString();
                else Content = null;
            }
        }

        [Browsable(true)]
        public string ProviderName
        {
            get { return providerName; }
            set
            {
                providerName = value;
            }
        }

        [Browsable(false)]
        [WebEditor("Telerik.Cms.Engine.WebControls.HtmlContentEditor, Telerik.Cms.Engine")]
        [TypeConverter(typeof(StringConverter))]
        public object Content
        {
            get 
            {
                // A null value in view state is returned as an empty string.
                var val = (string)ViewState["Content"];
                return val==null?string.Empty:val;
            }
            set { ViewState["Content"] = (string)value; }
        }

        [Browsable(true)]
        public string EditorTemplatePath
        {
            get
            {
                var val = (string)ViewState["EditorTemplatePath"];
                return (string.IsNullOrEmpty(val))? string.Empty : val;
            }
            set { ViewState["EditorTemplatePath"] = value; }
        }

        [Browsable(true)]
        public string ShareContentDialogTemplate
        {
            get
            {
                var val = (string)ViewState["ShareContentDialogTemplate"];
                return (string.IsNullOrEmpty(val)) ? string.Empty : val;
            }
            set { ViewState["ShareContentDialogTemplate"] = value; }
        }

        [Browsable(true)]
        public string SelectContentDialogTemplate
        {
            get
            {
                var val = (string)ViewState["SelectContentDialogTemplate"];
                return (string.IsNullOrEmpty(val)) ? string.Empty : val;
            }
            set { ViewState["SelectContentDialogTemplate"] = value; }
        }

        [Category("Behavior")]
        [DefaultValue(false)]
        [Themeable(false)]
        public virtual bool UseStagedVersion
        {
            get
            {
                // The value is stored under the view state key "AllowRollback", not under the
                // property's own name.
                object value = ViewState["AllowRollback"];
                return value == null ? false : (bool)value;
            }
            set
            {
                ViewState["AllowRollback"] = value;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Control state keeps providerName across postbacks independently of view state.
            if (Page != null)
                Page.RegisterRequiresControlState(this);
        }

        protected override void LoadControlState(object savedState)
        {
            if (savedState != null)
            {
                object[] state = (object[])savedState;
                // Position 0 matches the single-element array written by SaveControlState.
                providerName = (string)state[0];
            }
        }

        protected override object SaveControlState()
        {
            return new object[] { providerName };
        }

        protected override void Render(HtmlTextWriter writer)
        {
            Guid id = this.ContentID;
            if (id != Guid.Empty)
            {
                ContentManager mgr = new ContentManager(providerName);
                IContent content;
                string mode = System.Web.HttpContext.Current.Items["cmspagemode"] as string;
                // The current state from GetCurrentState is used when UseStagedVersion is set, in
                // design mode, or when HttpContext.Items gives the page mode "edit" or "preview".
                // Otherwise GetContent is used.
                if (UseStagedVersion || DesignMode || mode=="edit" || mode=="preview")
                    content = mgr.GetCurrentState(id);
                else
                    content = mgr.GetContent(id);
                // A missing item throws here, and a MIME type not starting with "text/html" throws
                // below, instead of anything being rendered.
                if (content == null)
                    throw new ArgumentException(Messages.InvalidContentId);
                if (!content.MimeType.StartsWith("text/html"))
                    throw new InvalidOperationException(string.Format(Messages.NotSupportedMimeType, content.MimeType));
                writer.Write((string)content.Content);
            }
            else if (Content != null)
            {
                // When there is no valid ID, Content is treated as inline HTML and written
                // directly.
                writer.Write((string)Content);
            }
        }
    }

    public class GenericContentToolboxItem : ToolboxItem
    {
        public GenericContentToolboxItem()
            : base(typeof(GenericContent))
        {
            // The toolbox display name and description come from localized resources.
            this.DisplayName = Messages.GenericContent_DisplayName;
            Description = Messages.GenericContent_Description;
        }
    }
} 
