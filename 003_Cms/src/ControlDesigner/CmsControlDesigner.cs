using System;
using System.Web.UI;
using System.Web.UI.Design;

namespace Telerik.Cms.Web.UI
{
    /// <summary>
    /// A class that provides a design mode behavior for the cms controls.
    /// </summary>
    public class CmsControlDesigner : System.Web.UI.Design.ControlDesigner
    {
        private bool error;
        /// <summary>
        /// Gets a value indicating whether error has occured in the render process.
        /// </summary>
        public bool HasError
        {
            get { return error; }
        }

        /// <summary>
        /// Gets a literal control holding the design-time HTML of the control.
        /// </summary>
        /// <returns>A design-time control.</returns>
        public virtual Control GetDesignTimeControl()
        {
            return new LiteralControl(base.GetDesignTimeHtml());
        }

		/// <summary>
		/// Gets design-time HTML for the control if an exception occurs.
		/// </summary>
		/// <param name="e">The exception.</param>
		/// <returns>The HTML to render for design-time control.</returns>
		protected override string GetErrorDesignTimeHtml(Exception e)
		{
			error = true;
			return base.GetErrorDesignTimeHtml(e);
		}

        private const string emptyHtml = "<p class=\"cmsDefaultContent\"><a title=\"{0}\" href=\"javascript:controlManager.EditControl('{1}')\" allowDesignTime=\"true\">{2}</a>{3}</p>";
        protected override string GetEmptyDesignTimeHtml()
        {
            ControlDesigner host = (ControlDesigner)Component.Site.Container;
            Guid id = host.ControlLink.ControlID;
            
            return string.Format(emptyHtml, Resources.Messages.ClickHere+EmptyText,id,Resources.Messages.ClickHere,EmptyText);
        }

        protected virtual string EmptyText
        {
            get
            {
                if (Component is ITextControl) return Resources.Messages.ToAddContent;
                return Resources.Messages.ToEditProperties;
            }
        }
        
    }
}
