/*
 * Base for CMS web controls that hold content and a lazily loaded control. SetContent creates a
 * named content record and passes it to the virtual overload. Control is loaded on first access,
 * and SaveControl acts only once a control exists.
 */
using System.Drawing.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using System.ComponentModel;
using System.IO;
using Norrinex.ORMapper.Base;
using Telerik.Cms.Web.UI;
using Telerik.Web.UI;
using Telerik.Cms;

namespace Telerik.Cms.Web
{
    public abstract class CmsWebControlBase2
    {
        private Control control;

        public CmsWebControlBase2() { }

        public virtual void SetContent(string propertyName, string contentName, string description)
        {
            // The runtime object must implement IOdbClass, otherwise this cast throws
            // InvalidCastException; the new content joins the owning object's current transaction.
            Transaction transaction = ((IOdbClass)this).CurrentTransaction;
            CmsContent c = new CmsContent();
            OdbClass.Create(c, transaction);
            c.Name = contentName;
            c.Description = description;

            SetContent(propertyName, c);
        }

        public virtual void SetContent(string propertyName, CmsContent content) { }

        public Control Control
        {
            get
            {
                if (control == null) LoadControl(); 
                return control; 
            }
        }

        private void LoadControl()
        {
            LoadControl(this);
        }

        protected void SaveControl()
        {
            if (control != null)
                SaveControl(this);
        }

        private CmsControlProperty FindProperty(string name)
        {
            return null;
        }

        private static readonly object syncRoot = new object();
        #region Control Loading and Saving

        private static void LoadControl(CmsWebControlBase2 cmsControl)
        {
            lock (syncRoot)
            {
            }
        }

        private static void SaveControl(CmsWebControlBase2 cmsControl)
        {
            lock (syncRoot)
            {
            }
        }

        #endregion
    }
}
