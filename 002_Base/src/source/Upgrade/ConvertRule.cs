using System;
using System.Xml.XPath;

namespace Norrinex.ORMapper.UpgradeTool
{
	/// <summary>
	/// A named rule of the Converter. Rules with the same name are tried in order; the first whose
	/// When condition (an XPath expression) holds, or that has none, runs.
	/// </summary>
	public abstract class ConvertRule
	{
		private string name;
		private string when;

		protected ConvertRule(string name)
		{
			this.name = name;
		}

		public string Name
		{
			get { return name; }
		}

		public string When
		{
			get { return when; }
			set { when = value; }
		}

		public abstract void Run(Converter converter, XPathNavigator current, string[] args);
	}
}
