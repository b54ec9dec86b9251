/*
 * Exception raised during compilation, whose message prefixes the formatted error text with the
 * source location.
 */
using System;
using Norrinex.ORMapper.Support;
using Norrinex.ORMapper.Base;


namespace Norrinex.ORMapper.UpgradeTool
{
    /// <summary>
    /// Structure Compilerの例外
    /// </summary>
    public class CompileException : ApplicationException
    {
        /// <summary>
        /// The message is the location's text, then ": ", then error.Text with its {0}-style
        /// placeholders filled from args.
        /// </summary>
        public CompileException(SimpleLexerLocation loc, TString error, params object[] args) 
        : base (loc.ToString() + ": " + string.Format(error.Text, args))
        {
 	    }

    }
}
