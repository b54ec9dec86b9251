using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Norrinex.ORMapper.Support;

namespace Norrinex.ORMapper.Base.Design
{
	/// <summary>
	/// Design-time dialog of the query toolbox item: picks the query class to drop on the form.
	/// </summary>
	public class TypeEditorForm : Form
	{
		public TString errQueryType;
		private ListBox typeList;

		public TypeEditorForm()
		{
			errQueryType = new TString();
			errQueryType.Text = "The query type {0} can't be created.";
			typeList = new ListBox();
			typeList.Dock = DockStyle.Fill;
			typeList.DoubleClick += delegate { DialogResult = DialogResult.OK; };
			Button ok = new Button();
			ok.Text = "OK";
			ok.Dock = DockStyle.Bottom;
			ok.DialogResult = DialogResult.OK;
			Controls.Add(typeList);
			Controls.Add(ok);
			AcceptButton = ok;
			Text = "Select a query";
		}

		/// <summary>
		/// Lists the query classes the designer host knows and returns the one picked, or null.
		/// </summary>
		public Type Pick(IDesignerHost host)
		{
			typeList.Items.Clear();
			ITypeDiscoveryService td = host.GetService(typeof(ITypeDiscoveryService)) as ITypeDiscoveryService;
			if (td != null)
			{
				foreach (Type t in td.GetTypes(typeof(object), false))
				{
					if (!t.IsAbstract && !t.IsGenericTypeDefinition && t.IsDefined(typeof(QueryAttribute), true))
						typeList.Items.Add(t);
				}
			}
			if (ShowDialog() != DialogResult.OK || typeList.SelectedItem == null)
				return null;
			return (Type)typeList.SelectedItem;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				errQueryType.Dispose();
			base.Dispose(disposing);
		}
	}
}
