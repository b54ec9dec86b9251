/*
 * Designer toolbox item whose ActualType reports the VersionItems query type.
 */
using System;
using System.ComponentModel;
using Norrinex.ORMapper.Base.Designer;
using Norrinex.ORMapper.Base;

namespace Telerik.Versioning.PresistentObjects {

[ToolboxItem(typeof(QueryToolBoxItem))]
public class VersionItems_TB : Query
{
	public override Type ActualType()
	{
		return typeof(VersionItems);
	}
}
}
