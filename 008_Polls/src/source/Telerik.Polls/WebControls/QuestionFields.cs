/*
 * Renders a poll's questions as a list of QuestionField controls, one per item in the bound data
 * source. Each field receives its zero-based position and its Question, and this control writes no
 * wrapper element of its own.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.ComponentModel;
using System.Security;
using System.Security.Permissions;
using System.Collections;
using Telerik.Polls.Resources;
using Telerik.Web.UI;
using Norrinex.ORMapper.Base;

namespace Telerik.Polls.WebControls
{
    /// <summary>
    /// WebControl, representing list of Question objects. It generates a question field for each 
    /// question of a poll.
    /// </summary>
    [DefaultProperty("Text"), ToolboxData("<{0}:QuestionFields runat=server></{0}:QuestionFields>")]
    public class QuestionFields : CompositeDataBoundControl
    {
        #region RenderBegin and End

        public override void RenderBeginTag(HtmlTextWriter writer)
        {
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
        }

        #endregion

        #region CreateChildControls

        /// <summary>
        /// Each item is cast to Question, so the source must hold only Question objects; the return
        /// value is the item count, and a null source yields zero fields.
        /// </summary>
        protected override int CreateChildControls(IEnumerable dataSource, bool dataBinding)
        {
            int i = 0;

            if (dataSource != null)
            {
                IEnumerator enumerator = dataSource.GetEnumerator();

                while (enumerator.MoveNext())
                {
                    QuestionField answers = new QuestionField(i, (Question)enumerator.Current);
                    this.Controls.Add(answers);
                    i++;
                }
            }

            return i;
        }

        #endregion
    }
}
