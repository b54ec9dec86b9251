/*
 * Component that appears in the designer toolbox through QueryToolBoxItem; its virtual ActualType
 * returns null unless a subclass overrides it.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using Norrinex.ORMapper.Designer;
using Norrinex.ORMapper.Base;
using NNLib = Norrinex.ORMapper.Base;
using System.Windows.Forms.Design;
using Norrinex.ORMapper.Support;




namespace Norrinex.ORMapper.Base.Designer
{
	[ToolboxItem(typeof(QueryToolBoxItem))]
	public class Query : Component
	{
		public virtual Type ActualType()
		{
			return null;
		}
	}

}
