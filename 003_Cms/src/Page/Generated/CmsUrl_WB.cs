/*
 * Web binding root control whose Root property casts BaseItem to CmsPage and stores assignments
 * back into it, while CreateInstance gives the base class a new CmsPage when it needs one.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Norrinex.ORMapper.Base;

namespace Telerik.Cms
{
	[System.ComponentModel.Designer(typeof(Norrinex.ORMapper.WebBinding.Design.WebRootDesigner), typeof(System.ComponentModel.Design.IDesigner))]
	[ToolboxData("<{0}:CmsPage_WB runat=server></{0}:CmsPage_WB>")]
	public class CmsPage_WB : Norrinex.ORMapper.WebBinding.WebRoot
	{
		[System.ComponentModel.Browsable(false)]
		public new CmsPage Root
		{
			get
			{
				return (CmsPage)BaseItem;
			}
			set
			{
				BaseItem = value;
			}
		}

		#region " Override methods "

		protected override IOdbView CreateInstance()
		{
			return new CmsPage();
		}

		#endregion
	}
}
