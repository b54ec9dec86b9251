using System;
using System.Windows.Forms.Design;

namespace Norrinex.ORMapper.DataProviders
{
	/// <summary>
	/// Design-time editor of a provider's UpgradeRules: picks the rules file.
	/// </summary>
	public class SqlrulePathEditor : FileNameEditor
	{
		protected override void InitializeDialog(System.Windows.Forms.OpenFileDialog openFileDialog)
		{
			base.InitializeDialog(openFileDialog);
			openFileDialog.Filter = "Upgrade rules (*.rules)|*.rules|All files (*.*)|*.*";
		}
	}
}
