using System;
using System.Xml.XPath;

namespace Norrinex.ORMapper.UpgradeTool
{
	/// <summary>
	/// Identifies the origin of a rule
	/// </summary>
	interface IRuleLocation
	{
		SimpleLexerLocation Location { get; }
	}
	
	/// <summary>
	/// A rule step executes an instruction with the evaluated arguments
	/// </summary>
	interface IRuleStep
	{
		void Execute(XPathNavigator current, Converter upg, string[] args);
	}

}
