/*
 * Web binding root for CmsWebControl, given a WebRootDesigner and toolbox markup. CreateInstance
 * supplies new CmsWebControl items, and Root reads and writes BaseItem as that type.
 */
using System.ComponentModel.Design;
using System.Web.UI;
using System.ComponentModel;
using System.Web;
using System.Drawing.Design;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Base.Designer;
using Norrinex.ORMapper.WebBinding;
using Norrinex.ORMapper.WebBinding.Design;

namespace Telerik.Cms {
	[
	System.ComponentModel.Designer(typeof(WebRootDesigner), typeof(System.ComponentModel.Design.IDesigner)), 
	 
	ToolboxData("<{0}:CmsWebControl_WB runat=server></{0}:CmsWebControl_WB>")]
	public class CmsWebControl_WB : WebRoot {

		[ System.ComponentModel.Browsable(false) ]
		public CmsWebControl Root
		{
			get
			{
				// The cast throws if BaseItem holds an object of another type.
				return (CmsWebControl) BaseItem;
			}
			set
			{
				BaseItem = value;
			}
		}

		protected override IOdbView CreateInstance()
		{
			return new CmsWebControl();
		}
	}
}
