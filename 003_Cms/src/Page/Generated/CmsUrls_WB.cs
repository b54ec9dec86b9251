/*
 * Web query control for CmsPages: the Query property casts BaseQuery to CmsPages and stores
 * assignments back into it, and CreateInstance supplies new CmsPage objects.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Norrinex.ORMapper.Base;
using System.ComponentModel;

namespace Telerik.Cms
{
	[System.Web.UI.ToolboxData("<{0}:CmsPages_WB runat=server></{0}:CmsPages_WB>")]
	[System.ComponentModel.Designer(typeof(Norrinex.ORMapper.WebBinding.Design.WebQueryDesigner), typeof(System.ComponentModel.Design.IDesigner))]
	public class CmsPages_WB : Norrinex.ORMapper.WebBinding.WebQuery
	{
		#region " Properties "

		[System.ComponentModel.Browsable(false)]
		public new CmsPages Query
		{
			get
			{
				// Throws InvalidCastException when BaseQuery holds a non-null object that is not a
				// CmsPages.
				return (CmsPages)base.BaseQuery;
			}
			set
			{
				BaseQuery = value;
			}
		}

		#endregion

		#region " Override methods "

		protected override IOdbView CreateInstance()
		{
			return new CmsPage();
		}

		#endregion
	}
}
