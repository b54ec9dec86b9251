using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web;
using System.Web.UI.WebControls;

namespace Norrinex.ORMapper.WebBinding
{
    /// <summary>
    /// This class is used to show error caused anywhere on a page besides a data-bound control
    /// It contains both a displayable textbox and will be added to the list of validators so that
    /// it will be verified before committing.
    /// </summary>
    public class ErrorText: WebControl,IValidator
    {
        private string text;
        private Exception error;

        public ErrorText()
        {
            // The default "*" matches DefaultValue, so the designer does not persist it.
            text = "*";
        }

        /// <summary>
        /// Creates a textbox and adds it to the validator list so that its validity will be checked
        /// </summary>
        /// <param name="ex">Exception generating this error</param>
        /// <param name="page">Page where this control resides</param>
        public ErrorText(Exception ex, Page page)
        {
            // Registering with page.Validators makes Page.IsValid false, because IsValid is always
            // false here. This blocks a commit.
            page.Validators.Add(this);
            error = ex;
            text = "";
        }

        public static void AddErrorText(Exception ex, Page page)
        {
            // The instance is not added to the control tree. The Validators collection is what
            // keeps it.
            new ErrorText(ex, page);
        }
        [
            Category("Appearance"),
            Bindable(true),
            Description("Text to mark error"),
            DefaultValue("*")
        ]
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }

        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            Browsable(false)
        ]
        public Exception Error
        {
            get
            {
                return error;
            }
            set
            {
                error = value;
            }
        }

        protected override void Render(HtmlTextWriter output)
        {
            output.WriteBeginTag("span");
            // A set CssClass replaces the default error_text class.
            if (CssClass.Length > 0)
            {
                output.WriteAttribute("class",CssClass);
            }
            else 
            {
                output.WriteAttribute("class", "error_text");
            }
            output.Write('>');
            // The text is HTML-encoded before it is written.
            HttpUtility.HtmlEncode(text, output);
            output.WriteEndTag("span");
        }

        public void Validate()
        {
        }

        public bool IsValid
        {
            get
            {
                // This is always invalid, and Validate changes nothing.
                return false;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public string ErrorMessage
        {
            get
            {
                // The message is taken from Error, so Error must be set.
                return error.Message;
            }
            set
            {
                throw new NotSupportedException();
            }
        }
    }
}
