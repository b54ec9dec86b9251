using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Norrinex.ORMapper.DataProviders
{
	/// <summary>
	/// Design-time editor of a provider's connection string: the string is typed in the property grid.
	/// </summary>
	public class ConnectionStringEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.None;
		}
	}
}
