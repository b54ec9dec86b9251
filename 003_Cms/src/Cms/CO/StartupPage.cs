using System;

namespace Telerik.Cms.Web
{
    public class StartupPage : System.Web.UI.Page
    {
        #region Methods

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }

        #endregion
    }
}
