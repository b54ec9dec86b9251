/*
 * Token kinds for a simple lexer; bracket and punctuation kinds are numbered from ten upward.
 */
using System.Xml.XPath;
using System.Xml.Schema;
using System.Xml.Xsl;

namespace Norrinex.ORMapper.UpgradeTool
{
	public enum SimpleLexerToken
	{
		lxError, lxString, lxXPath, lxName, lxEOF, 
		lxLeftBracket = 10, lxRightBracket, lxLeftParen, lxRightParen, 
		lxComma, lxBDirective
	}
}
