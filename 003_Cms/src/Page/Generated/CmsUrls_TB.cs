/*
 * Designer toolbox entry whose ActualType points the designer at the CmsPages query.
 */
using System;

namespace Telerik.Cms
{
	[System.ComponentModel.ToolboxItem(typeof(Norrinex.ORMapper.Base.Designer.QueryToolBoxItem))]
	public class CmsPages_TB : Norrinex.ORMapper.Base.Designer.Query
	{
		public override Type ActualType()
		{
			return typeof(CmsPages);
		}
	}
}
