/*
 * Web control that binds one Poll. Its Root property reads and writes the inherited BaseItem as a
 * Poll, and its factory override builds a new, empty Poll.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.WebBinding;
using Norrinex.ORMapper.WebBinding.Design;

namespace Telerik.Polls
{
    [ToolboxData("<{0}:Poll_WB runat=server></{0}:Poll_WB>")]
    [Designer(typeof(WebRootDesigner), typeof(IDesigner))]
	public class Poll_WB : WebRoot
	{
        [Browsable(false)]
        public new Poll Root
        {
            // The cast throws InvalidCastException if BaseItem holds a non-Poll object, and
            // returns null when BaseItem is null.
            get { return (Poll)BaseItem ; }
            set { BaseItem = value;}
        }

        protected override IOdbView CreateInstance()
        {
			return new Poll();
        }
	}
}
