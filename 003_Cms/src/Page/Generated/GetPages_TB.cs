/*
 * Designer toolbox entry whose ActualType points the designer at the GetPages query.
 */
using System;

namespace Telerik.Cms
{
	[System.ComponentModel.ToolboxItem(typeof(Norrinex.ORMapper.Base.Designer.QueryToolBoxItem))]
	public class GetPages_TB : Norrinex.ORMapper.Base.Designer.Query
	{
		public override Type ActualType()
		{
			return typeof(GetPages);
		}
	}
}
