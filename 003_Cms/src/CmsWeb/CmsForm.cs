/*
 * Renders a server form whose action attribute is computed before rendering. ProcessAction builds
 * the action from the given URL, or from the raw request URL, and adjusts its query.
 * RenderAttributes then writes through CmsFormHtmlWriter, which swaps the computed action in for
 * the one the base form writes.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Telerik.Cms.Web
{
    public class CmsForm : HtmlForm
    {
        private string action;
        private bool clearQueryString;
        private string[] keysToRemove;

        public CmsForm()
        {
        }

        public CmsForm(string action)
        {
            this.action = action;
        }

        public CmsForm(string action, bool clearQueryString)
            : this(action)
        {
            this.clearQueryString = clearQueryString;
        }

        public CmsForm(string action, string[] keysToRemove)
            : this(action)
        {
            this.keysToRemove = keysToRemove;
        }

        protected override void RenderAttributes(HtmlTextWriter writer)
        {
            try
            {
                // ProcessAction overwrites the action field, so a later render starts from the
                // already processed value.
                ProcessAction();
                base.RenderAttributes(new CmsFormHtmlWriter(action, writer));
            }
            catch (HttpException)
            {
                // On HttpException the action and client ID are written directly, and action is
                // removed from Attributes.
                writer.WriteAttribute("action", action, true);
                this.Attributes.Remove("action");

                this.EnsureID();
                writer.WriteAttribute("id", this.ClientID);
            }
        }

        /// <summary>
        /// The first call stores the passed array itself; later calls copy into a new array, e.g.
        /// {"a"} plus {"b","c"} gives {"a","b","c"}; null or empty keys then change nothing.
        /// </summary>
        public void AddKeysToRemove(params string[] keys)
        {
            if (keysToRemove == null)
            {
                keysToRemove = keys;
            }
            else
            {
                if (keys == null || keys.Length == 0) return;
                string[] array = new string[this.keysToRemove.Length + keys.Length];
                Array.Copy(keysToRemove, array, keysToRemove.Length);
                Array.Copy(keys, 0, array, this.keysToRemove.Length, keys.Length);
                keysToRemove = array;
            }
        }

        private void ProcessAction()
        {
            if (string.IsNullOrEmpty(action))
                action = HttpContext.Current.Request.RawUrl;

            int i = action.IndexOf('?');
            // Three cases in priority order: clearQueryString drops any query; keysToRemove swaps
            // it for the current query minus those keys; otherwise an action with no '?' gets the
            // request's query, e.g. "/p.aspx" with "?id=5" becomes "/p.aspx?id=5".
            if (clearQueryString)
            {
                if (i > -1) action = action.Substring(0, i);
            }
            else if (keysToRemove != null)
            {
                if (i > -1) action = action.Substring(0, i);

                HttpUrlQuery query = HttpUrlQuery.Current;
                foreach (string key in keysToRemove)
                    query.Remove(key);

                action += query.ToString();
            }
            else if (i == -1)
                action += HttpContext.Current.Request.Url.Query;
        }
    }
}
