/*
 * Puts an entry in the designer toolbox through QueryToolBoxItem; ActualType tells it the entry
 * stands for ControlsByType, which hides itself from the toolbox.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Xml.Serialization;

using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Base.Designer;

namespace Telerik.Cms {

	[ToolboxItem(typeof(QueryToolBoxItem))]
	public class ControlsByType_TB : Query {

		public override Type ActualType()
		{
			return typeof(ControlsByType);
		}
	}
}
