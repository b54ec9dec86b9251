/*
 * Binds a StagedPage as the root object of a web control that pages declare with the ToolboxData
 * tag and edit through WebRootDesigner. Root casts the base item to StagedPage, and CreateInstance
 * supplies a fresh StagedPage.
 */
using System;
using System.ComponentModel;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Base.Serialization;
using Norrinex.ORMapper.WebBinding;
using Norrinex.ORMapper.WebBinding.Design;
using Norrinex.ORMapper.Data;

namespace Telerik.Cms{
#pragma warning disable 1591

	[System.Web.UI.ToolboxData("<{0}:StagedPage_WB runat=server></{0}:StagedPage_WB>")]
	[System.ComponentModel.Designer(typeof(WebRootDesigner), typeof(System.ComponentModel.Design.IDesigner))]
	public class StagedPage_WB : Norrinex.ORMapper.WebBinding.WebRoot
	{
		/// <summary>
		/// Root Object bound to this Control
		/// </summary>
		[Browsable(false)]
		public new StagedPage Root
		{
			get { return (StagedPage)BaseItem; }
			set { BaseItem = value; }
		}
		protected override Norrinex.ORMapper.Base.IOdbView CreateInstance()
		{
			return new StagedPage();
		}
	}

#pragma warning restore 1591
}
