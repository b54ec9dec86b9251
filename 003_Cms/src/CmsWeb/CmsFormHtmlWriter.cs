/*
 * Writer wrapper that replaces the value of the "action" attribute, matched case-insensitively,
 * with a preset form action; other attributes, and action when the preset is null or empty, pass
 * through unchanged.
 */
using System.Web.UI;

namespace Telerik.Cms.Web
{
    class CmsFormHtmlWriter : HtmlTextWriter
    {
        private string formAction = string.Empty;

        public CmsFormHtmlWriter(string formAction, System.IO.TextWriter writer)
            : base(writer)
        {
            this.formAction = formAction;
        }

        public override void WriteAttribute(string name, string value, bool fEncode)
        {
            if (string.Compare(name, "action", true) == 0 && !string.IsNullOrEmpty(formAction))
            {
                base.WriteAttribute(name, this.formAction, fEncode);
            }
            else
            {
                base.WriteAttribute(name, value, fEncode);
            }
        }
    }
}
