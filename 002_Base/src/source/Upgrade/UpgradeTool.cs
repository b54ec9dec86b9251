/*
 * Runs a small rule script over an XML document to build text. SimpleLexer tokenizes a script read
 * from a file or an embedded resource. Converter.ParseRules turns it into named ParseRule objects
 * whose bodies are lists of steps, and Converter.Run sends each call by name to the first rule
 * whose optional when-XPath holds. Steps append to the shared Output buffer: a single-quoted
 * literal with $ substitution, a double-quoted XPath result, or a call to another rule. Built-in
 * rules share the Converter's variables and current-rule context; rules must be compiled before
 * Run can find them, and Open supplies the navigator Run starts from.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;
using System.Reflection;
using Norrinex.ORMapper.Collection;
using System.Xml.Schema;
using System.Resources;

using Norrinex.ORMapper.Base;

namespace Norrinex.ORMapper.UpgradeTool
{
	#region Converter Rules

	#region ParseRule
	/// <summary>
	/// Holds the compiled rules, the variables and the output buffer, and is passed as the
	/// namespace resolver to every XPath evaluation so that expressions can use the n prefix.
	/// </summary>
	public class Converter : IXmlNamespaceResolver
	{
		/// <summary>
		/// A rule defined in script text: an ordered list of steps run against the same node and
		/// arguments. Its location is reported when variable substitution fails while it is the
		/// running rule.
		/// </summary>
		private class ParseRule : ConvertRule, IRuleLocation
		{
            private SimpleLexerLocation location;
            private List<IRuleStep> steps;

			internal ParseRule(string name, SimpleLexerLocation location) : base(name)
			{
                this.location = location;
                steps = new List<IRuleStep> ();
			}

            /// <summary>
            /// Entered with '{' as the current token; reads steps until the matching '}' and leaves
            /// the token after it current. The token picks the step kind: a bare name is a rule
            /// call, a single-quoted string a literal, a double-quoted string an XPath. Reaching
            /// end of input first throws errEOF.
            /// </summary>
            public void Parse (SimpleLexer lx)
			{

				lx.NextToken ();

				while (lx.CurrentToken != SimpleLexerToken.lxEOF && lx.CurrentToken != SimpleLexerToken.lxRightBracket)
				{
					lx.Assume (false, SimpleLexerToken.lxName, SimpleLexerToken.lxString, SimpleLexerToken.lxXPath);

					switch (lx.CurrentToken)
					{
						case SimpleLexerToken.lxName:
							// rule Call or Assign
							string assignName = lx.CurrentValue;

							// Advances past the name so that ExternalCallStep.Parse sees either
							// '(' or the next body token, which it then leaves in place.
							lx.NextToken ();

							ExternalCallStep step = new ExternalCallStep (assignName);
                            step.Parse (lx);

                            steps.Add (step);

                            break;

						case SimpleLexerToken.lxString:
								// string Const
                            steps.Add (new ConstEmitStep (lx.CurrentValue, lx.Location));

                            lx.NextToken ();

							break;

						case SimpleLexerToken.lxXPath:
							// XPath : value evaluation
                            steps.Add (new EmitStep (lx.CurrentValue, lx.Location));

                            lx.NextToken ();

							break;
					}
				}

				if (lx.CurrentToken == SimpleLexerToken.lxRightBracket)
				{
					lx.NextToken ();
					return;
				}
				throw new FendatoException ("errEOF", errEOF);

			}

			/// <summary>
			/// Steps run in source order and append to the shared Output, so output order follows
			/// the rule text; args are this call's values and feed $0, $1 and so on in each step.
			/// </summary>
			public override void Run (Converter converter, XPathNavigator current, string[] args)
			{
				foreach (IRuleStep step in steps)
				{
                    step.Execute (current, converter, args);
				}
			}

            public SimpleLexerLocation Location 
            {
                get
                {
                    return location;
                }
            }
		}

		/// <summary>
		/// Appends the string value of an XPath evaluated at the current node after $ substitution;
		/// a node-set result must hold exactly one node, as EvalAsString requires.
		/// </summary>
		private class EmitStep : IRuleStep, IRuleLocation
		{
			string xPathFormula;
            SimpleLexerLocation location;

			public EmitStep (string xPathFormula, SimpleLexerLocation location)
			{
				this.xPathFormula = xPathFormula;
                this.location = location;
			}

			public void Execute (XPathNavigator current, Converter upg, string[] args)
			{
				string value = upg.EvalAsString (current, xPathFormula, args);
				upg.Output.Append (value);
			}

            public SimpleLexerLocation Location 
            {
                get
                {
                    return location;
                }
            }
		}

		/// <summary>
		/// Appends literal text after $ substitution only and never evaluates it as XPath; for
		/// example 'id=$0$' called with args {"7"} emits id=7.
		/// </summary>
		private class ConstEmitStep : IRuleStep, IRuleLocation
		{
			string contents;
            SimpleLexerLocation location;

			public ConstEmitStep (string contents, SimpleLexerLocation location)
			{
				this.contents = contents;
				this.location = location;
			}

			public void Execute (XPathNavigator current, Converter upg, string[] args)
			{
				upg.Output.Append (upg.ParseExpression (current, contents, args));
			}

            public SimpleLexerLocation Location 
            {
                get
                {
                    return location;
                }
            }
		}

		/// <summary>
		/// Calls another rule by name; callArgs stays null when no parentheses followed the name.
		/// </summary>
		public class ExternalCallStep : IRuleStep
		{
			private string callName;
			private CallParam[] callArgs;

			public ExternalCallStep (string callName)
			{
				this.callName = callName;
			}

			/// <summary>
			/// Each argument is a name, a single-quoted string or a double-quoted XPath, separated
			/// by commas. A trailing comma before ')' is accepted, and '()' gives an empty array
			/// rather than null.
			/// </summary>
			public void Parse (SimpleLexer lx)
			{
				if (lx.CurrentToken != SimpleLexerToken.lxLeftParen)
				{
					callArgs = null;
					return;
				}

				lx.NextToken ();

				List<CallParam> p = new List<CallParam> ();

				while (lx.CurrentToken != SimpleLexerToken.lxRightParen)
				{
					lx.Assume (false, SimpleLexerToken.lxXPath, SimpleLexerToken.lxString, SimpleLexerToken.lxName);
					// Only double-quoted XPath arguments are non-constant, so a bare rule name
					// passed to For or Select arrives as plain text.
					p.Add (new CallParam (lx.CurrentValue, lx.CurrentToken != SimpleLexerToken.lxXPath));

					lx.Assume (true, SimpleLexerToken.lxComma, SimpleLexerToken.lxRightParen);
					if (lx.CurrentToken == SimpleLexerToken.lxComma)
					{
						lx.NextToken ();
					}
				}

				lx.NextToken ();
				callArgs = p.ToArray ();
			}

			public void Execute (XPathNavigator current, Converter upg, string[] args)
			{
				// Arguments are resolved in the caller's context before the call: constants get $
				// substitution and XPath arguments are evaluated to strings. So a script passes
				// For an XPath to iterate by single-quoting it, since a double-quoted one would be
				// evaluated here. The caller's own args are never forwarded unless passed
				// explicitly.
				if (callArgs == null)
				{
					// 無引数コール
					upg.Run (callName, current, new string[0]);
					return;
				}
				// 引数有りコール
				string[] parsedArgs = new string[callArgs.Length];

				for (int i = 0; i < parsedArgs.Length; i++)
				{
					if (callArgs[i].Constant)
					{
						parsedArgs[i] = upg.ParseExpression (current, callArgs[i].Value, args);
					}
					else
					{
						parsedArgs[i] = upg.EvalAsString (current, callArgs[i].Value, args);
					}
				}
				upg.Run (callName, current, parsedArgs);
			}

		}
		#endregion

		#region For Rule
		/// <summary>
		/// Built-in For and OrderBy: args[0] is an XPath selecting nodes, then for OrderBy an
		/// ordering expression, then the rule name; any further args are forwarded to that rule for
		/// each node.
		/// </summary>
		internal class ForRule : ConvertRule
		{
			private bool fOrdered;

			internal ForRule (bool fOrdered) : base (fOrdered ? "OrderBy" : "For")
			{
				this.fOrdered = fOrdered;
			}


			public override void Run (Converter converter, XPathNavigator current, string[] args)
			{
				// メソッド実行パラメータ
				if (fOrdered)
				{
					if (args == null || args.Length < 3)
					{
						throw new System.ArgumentException ("Provide at least condition , order and rule");
					}
				}
				else
				{
					if (args == null || args.Length < 2)
					{
						throw new System.ArgumentException ("Provide at least condition and rule");
					}
				}
				// For(sel, rule, a, b) gives argStart 2 and argsToPass {a, b}; OrderBy(sel, key,
				// rule, a) gives argStart 3 and argsToPass {a}.
				int argStart = fOrdered ? 3 : 2;

				// やるのはこれだけ
				//
				// for(当該のパラメータ,達成条件、実行するメソッド、 [ (メソッドに渡すパラメータ1, 2,...) ] );

				string[] argsToPass = new string[args.Length - argStart];
				int i;
				for (i = argStart; i < args.Length; i++)
				{
					argsToPass[i - argStart] = args[i];
				}
				// 達成条件  引き続く文を回す
				XPathNodeIterator itr = current.Evaluate (args[0], converter) as XPathNodeIterator;
				// A result that is not a node set, such as a number or a boolean, runs nothing.
				if (itr == null)
				{
					return;
				}
				// Unordered: each node is handled as the iterator yields it, and the rule finishes
				// before the iterator moves on, so the current node needs no clone.
				if (!fOrdered)
				{
					// 単純繰り返し再帰 
					while (itr.MoveNext ())
					{
						// 別ルール実行 
						converter.Run (args[1], itr.Current, argsToPass);
					}
				}
				else
				{
					// 強制順番ソートしながら全実行
					RunInOrder (args[1], args[2], itr, converter, argsToPass);
				}
			}

			/// <summary>
			/// Collects every node first, evaluating orderByExpr at each one with the forwarded
			/// args and parsing the result as a double. The rule then runs over the nodes in
			/// ascending key order; a non-numeric key throws errNoNumber.
			/// </summary>
			private void RunInOrder (string orderByExpr, string rule, XPathNodeIterator itr, Converter converter, string[] args)
			{
				System.Collections.Generic.SortedList<double, XPathNavigator> order = new SortedList <double, XPathNavigator>();

				while (itr.MoveNext ())
				{
					string orderBy = converter.EvalAsString (itr.Current, orderByExpr, args);
					double dOrderBy;

					if (!double.TryParse (orderBy, out dOrderBy))
					{
						throw new FendatoException ("errNoNumber", errNoNumber, orderBy);
					}
					// Equal keys are nudged up by 1e-8 until free, so ties keep iteration order:
					// keys 2, 1, 2 become 2, 1, 2.00000001, and the nodes run second, first,
					// third.
					while (order.ContainsKey (dOrderBy))
					{
						dOrderBy += 0.00000001;
					}

					// Cloned because the next MoveNext repositions itr.Current.
					order.Add (dOrderBy, itr.Current.Clone ());
				}

				foreach (XPathNavigator next in order.Values)
				{
					converter.Run (rule, next, args);
				}

			}

		}
		#endregion

		#region SelectRule

		/// <summary>
		/// Select(expr, rule, ...) runs rule on the single node that expr selects and forwards the
		/// remaining args. Zero or several nodes, or a non-node-set result, throw errSelect with
		/// the count (0 for a non-node-set).
		/// </summary>
		internal class SelectRule : ConvertRule
		{
			internal SelectRule () : base ("Select")
			{
			}

			public override void Run (Converter converter, XPathNavigator current, string[] args)
			{
				if (args == null || args.Length < 2)
				{
					throw new ArgumentException ("Provide at least select expression and rule");
				}

				string[] argsToPass = new string[args.Length - 2];
				int i;
				for (i = 2; i < args.Length; i++)
				{
					argsToPass[i - 2] = args[i];
				}

				XPathNodeIterator itr = current.Evaluate (args[0], converter) as XPathNodeIterator;
				if (itr == null || itr.Count != 1)
				{
					throw new FendatoException (Upgrade_errors.SR.errSelect, args[0], itr == null ? 0 : itr.Count);
				}

				itr.MoveNext ();
				converter.Run (args[1], itr.Current, argsToPass);
			}
		}
		#endregion

		#region OnceRule

		/// <summary>
		/// Once(key, rule, ...) runs rule only the first time a given key string is seen.
		/// </summary>
		internal class OnceRule : ConvertRule
		{
			internal OnceRule () : base ("Once")
			{
			}

			/// <summary>
			/// Keys seen by this instance. The constructor registers one instance per Converter, so
			/// the memory lasts across Compile and Open calls. The key is an already-resolved
			/// argument, so 'table_$0$' runs once for each distinct $0.
			/// </summary>
			Set<string> conditions = new Set<string> ();

			public override void Run (Converter converter, XPathNavigator current, string[] args)
			{
				if (args == null || args.Length < 2)
				{
					throw new ArgumentException ("Provide at least condition and rule");
				}

				if (conditions.Has (args[0]))
				{
					return;
				}

				conditions.Add (args[0]);

				string[] argsToPass = new string[args.Length - 2];

				for (int i = 2; i < args.Length; i++)
				{
					argsToPass[i - 2] = args[i];
				}

				converter.Run (args[1], current, argsToPass);
			}
		}
		#endregion

		#region SetVariable

		internal class SetRule : ConvertRule
		{
			internal SetRule () : base ("Set")
			{
			}


			/// <summary>
			/// Set(name, value) overwrites the variable so that later $name$ references see the new
			/// value; it reads only args[0] and args[1] and ignores extra ones.
			/// </summary>
			public override void Run (Converter converter, XPathNavigator current, string[] args)
			{
				converter.SetVar (args[0], args[1]);
			}
		}
		#endregion

		#region AppendVariable

		/// <summary>
		/// 変数へ値のAppend
		/// </summary>
		internal class AppendRule : ConvertRule
		{
			internal AppendRule () : base ("Append")
			{
			}


			/// <summary>
			/// Append(name, text) creates the variable when absent, otherwise concatenates: with
			/// Sep unset, Append(Sep, ',') then Append(Sep, 'x') leaves ",x".
			/// </summary>
			public override void Run (Converter converter, XPathNavigator current, string[] args)
			{
				string cur = converter.GetVar (args[0]);
				if (cur == null)
				{
					converter.SetVar (args[0], args[1]);
				}
				else
				{
					converter.SetVar (args[0], cur + args[1]);
				}
			}
		}
		#endregion

		#region Trace
		internal class TraceRule : ConvertRule
		{
			internal TraceRule () : base ("Trace")
			{
			}

			/// <summary>
			/// Turns trace on when the argument parses to an integer above zero and off otherwise;
			/// a non-integer makes int.Parse throw.
			/// </summary>
			public override void Run (Converter converter, XPathNavigator current, string[] args)
			{
				converter.trace = int.Parse (args[0]) > 0;
			}
		}

		#endregion

		#endregion
		/// <summary>
		/// One parsed call argument: Value is the token text, and Constant is false only for
		/// double-quoted XPath arguments, which Execute evaluates instead of substituting.
		/// </summary>
		public class CallParam
		{
			private string myValue;
			private bool constant;

			public CallParam (string value, bool constant)
			{
				myValue = value;
				this.constant = constant;
			}

			public string Value
			{
				get
				{
					return myValue;
				}
			}

			public bool Constant
			{
				get
				{
					return constant;
				}
			}
		}

		#region Variables
		/// <summary>
		/// Default texts passed with a key to FendatoException; each key matches its constant's
		/// name.
		/// </summary>
		[Translatable]
		private const string errNoRule = "No rule {0}";
        [Translatable]
        private const string errDirectiveName = "Invalid directive {0}";
        [Translatable]
        private const string errSpecifier = "Specifier should be when, not {0}";
        [Translatable]
        private const string errEOF = "Invalid EOF inside rule";
        [Translatable]
        private const string errNoNumber = "Order by statement must evaluate to a number. Value {0} is invalid";
        [Translatable]
        private const string errExpression = "Invalid expression {0}";
        [Translatable]
        private const string errVarName = "Invalid variable name: {0}";

        /// <summary>
        /// Rule lists keyed by name, in definition order; Run scans a list from the front, so
        /// earlier definitions and the built-ins win.
        /// </summary>
        Map<string, List<ConvertRule>> rules;
        /// <summary>
        /// Held from Open until Close.
        /// </summary>
        private XPathDocument doc;
        /// <summary>
        /// Shared by every emit step; no method here clears it.
        /// </summary>
        private StringBuilder output;
        /// <summary>
        /// Script variables for $name$ substitution and for Set and Append.
        /// </summary>
        private Map<string, string> vars;
        /// <summary>
        /// Values supplied by the host, reachable only through GetSystemParam and SetSystemParam.
        /// </summary>
        private Map<string, object> convertParams;
        /// <summary>
        /// The rule now running, restored after each Run; used for same-name fall-through and to
        /// give script locations in substitution errors.
        /// </summary>
        private ConvertRule context;
        private bool trace;
		#endregion

		/// <summary>
		/// Built-ins are registered first, so a script rule named For, Set and so on goes after the
		/// built-in in that name's list.
		/// </summary>
		public Converter()
		{
            rules = new Map <string, List<ConvertRule>>();
            output = new StringBuilder();
            vars = new Map<string, string>();
            convertParams = new Map<string, object>();

            AddRule (new ForRule (false));
            AddRule (new ForRule (true));
            AddRule (new SelectRule ());
            AddRule (new OnceRule ());
            AddRule (new SetRule ());
            AddRule (new AppendRule ());
            AddRule (new TraceRule ());

            // Presets $Quote$ to expand to an apostrophe.
            vars.SetAt("Quote", "'");
        }

        private Assembly resAssembly;
        /// <summary>
        /// Parses a script and adds its rules to the existing set, so repeated calls and #include
        /// accumulate rather than replace. A name starting with res: in any case is read from an
        /// embedded resource in resAssembly or an assembly it references; any other name is read
        /// from the file system. resAssembly is kept so that #include resolves the same way.
        /// </summary>
        public void Compile (string fileName, Assembly resAssembly)
        {
            this.resAssembly = resAssembly;
            SimpleLexer lx = new SimpleLexer ();

            if (fileName.ToLower().StartsWith("res:"))
            {
                // For res:Main.rules the resource lookup name is Main.rules.
                Stream stream = ResolveResource(fileName.Substring(4), resAssembly);
                if (stream == null)
                {
                    throw new IOException(string.Format(Upgrade_errors.SR.errNoResource.Text, fileName));
                }

                using (StreamReader sr = new StreamReader(stream))
                {
                    lx.Open (sr, fileName);
                    ParseRules (lx);
                }
            }
            else
            {
                using (StreamReader sr = new StreamReader (fileName))
                {
                    lx.Open (sr, fileName);
                    ParseRules (lx);
                }
            }

        }

        /// <summary>
        /// DTDs are ignored and no resolver is set, so no external entities are fetched. The
        /// navigator is on the first child of the root, which is the document element unless a
        /// comment or processing instruction comes first.
        /// </summary>
        public XPathNavigator Open ( string inputFile )
        {
            XmlReaderSettings settings = new XmlReaderSettings ();
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create (inputFile, settings))
            {
                doc = new XPathDocument (reader);
            }
            XPathNavigator ret = doc.CreateNavigator ();
            ret.MoveToFirstChild ();
            return ret;
        }

        /// <summary>
        /// Drops only the document; Output, variables and the Once keys all remain.
        /// </summary>
        public void Close ( )
        {
            doc = null;
        }

        public StringBuilder Output
        {
            get
            {
                return output;
            }
        }

        public string GetVar ( string varName )
        {
            return vars.Lookup(varName);
        }

        public void SetVar ( string varName, string value )
        {
            vars.SetAt ( varName, value );
        }

        public object GetSystemParam ( string paramName )
        {
            return convertParams.Lookup(paramName);
        }

        public void SetSystemParam ( string paramName, object value )
        {
            convertParams.SetAt(paramName, value);
        }

        /// <summary>
        /// Looks up the list by name (a missing name throws errNoRule) and runs the first rule that
        /// has no When or whose When XPath is true; if none match, nothing happens. When the
        /// running rule calls its own name, the scan starts after it, so the call falls through to
        /// the next definition instead of recursing. With Col when A, Col when B and an unguarded
        /// Col, a call from the first starts testing at the second.
        /// </summary>
        public void Run ( string ruleName, XPathNavigator current,  params string[] args )
        {
            List < ConvertRule > ruleSet = GetRules( ruleName, true );

            ConvertRule oldContext = context;
            try
            {
                int start = 0;
                if (context != null && context.Name == ruleName)
                {
                    for (; start < ruleSet.Count && ruleSet[start] != context; start++)
                    {
                    }
                    start++;
                }

                for (int i = start; i < ruleSet.Count; i++)
                {
                    ConvertRule rule = ruleSet[i];
                    if (rule.When != null)
                    {
                        if (EvalAsBoolean(current,rule.When, args))
                        {
                            context = rule;
                            rule.Run(this, current, args);
                            return;
                        }
                    }
                    else
                    {
                        context = rule;
                        rule.Run(this, current, args);
                        return;
                    }
                }
            }
            finally
            {
                // Restored even when an exception is thrown, so a failed nested call cannot leave
                // its rule as context for the caller's later steps.
                context = oldContext;
            }
                
        }

        /// <summary>
        /// Appends to the name's list and creates the list on first use; several rules with one
        /// name are allowed and kept in order.
        /// </summary>
        public void AddRule (ConvertRule rule)
        {
            List<ConvertRule> ruleSet = rules.Lookup(rule.Name);
            if (ruleSet == null)
            {
                ruleSet = new List<ConvertRule>();
                rules.SetAt(rule.Name, ruleSet);
            }

            ruleSet.Add(rule);
          }

		private List<ConvertRule> GetRules (string ruleName, bool fMustFind)
        {
            List<ConvertRule> rs = rules.Lookup(ruleName);
            if (rs == null && fMustFind) {
				throw new FendatoException ("errNoRule", errNoRule, ruleName);
			}
            return rs;
        }

		/// <summary>
		/// The top level is either a #directive or name [when "xpath"] { body }. The guard must be
		/// a double-quoted token, and any other word after the rule name throws errSpecifier.
		/// </summary>
		private void ParseRules (SimpleLexer lx)
		{
			lx.NextToken ();

			while (lx.CurrentToken != SimpleLexerToken.lxEOF)
			{
				if (lx.CurrentToken == SimpleLexerToken.lxBDirective)
				{
					ParseDirectirve (lx);
				}
				else
				{
					lx.Assume (false, SimpleLexerToken.lxName);

					ParseRule newRule = new ParseRule (lx.CurrentValue, lx.Location);
					if (lx.NextToken () == SimpleLexerToken.lxName)
					{
						if (lx.CurrentValue == "when")
						{
							lx.Assume (true, SimpleLexerToken.lxXPath);
							newRule.When = lx.CurrentValue;
						}
						else
						{
							throw new FendatoException ("errSpecifier", errSpecifier, lx.CurrentValue);
						}
						lx.NextToken ();
					}

					lx.Assume(false, SimpleLexerToken.lxLeftBracket);

					newRule.Parse (lx);

					AddRule (newRule);
				}
			}
		}

        /// <summary>
        /// Only #include 'file' is known. The file is compiled at once, so its rules take this
        /// position in the outer script's order; the name must be single-quoted and may use the
        /// res: prefix.
        /// </summary>
        private void ParseDirectirve(SimpleLexer lx)
        {
            lx.Assume(true, SimpleLexerToken.lxName);
            if (lx.CurrentValue == "include")
            {
                lx.Assume(true, SimpleLexerToken.lxString);
                this.Compile(lx.CurrentValue, resAssembly);
                // Compile used its own lexer, so this one still sits on the file name and must
                // advance.
                lx.NextToken();
                return;
            }
            throw new FendatoException("errDirectiveName", errDirectiveName, lx.CurrentValue);
        }

        /// <summary>
        /// Splits on '$' and treats every odd-indexed piece as a reference. A number picks that
        /// positional argument (empty when past the end of args); any other name must be an
        /// existing variable. For 'a$0$b$Quote$' with args {"x"} the pieces are a, 0, b, Quote and
        /// an empty string, giving axb'. Text with no '$' comes back unchanged.
        /// </summary>
        private string ParseExpression(XPathNavigator current, string xpathExpr, params string[] args)
        {
            string[] vnames = xpathExpr.Split('$');
            if (vnames.Length == 1)
            {
                return xpathExpr;
            }
            for (int i = 1; i < vnames.Length; i += 2)
            {
                int varNo;
                if (int.TryParse(vnames[i], out varNo))
                {
                    if (varNo >= args.Length)
                    {
                        vnames[i] = "";
                    }
                    else
                    {
                        vnames[i] = args[varNo];
                    }
                }
                else
                {
                    string vValue = GetVar(vnames[i]);
                    if (vValue == null)
                    {
                        // A script rule in context supplies its location, so the error points into
                        // the script.
                        if (context is IRuleLocation)
                            throw new CompileException(((IRuleLocation)context).Location, Upgrade_errors.SR.errVarName, vnames[i]);
                        else
                            throw new FendatoException(Upgrade_errors.SR.errVarName, vnames[i]);
                    }
                    vnames[i] = vValue;
                }
            }
            return string.Join("", vnames);
		}

		/// <summary>
		/// Substitutes $ references, evaluates at current, then converts: a number, string or
		/// boolean uses ToString, so count(item) over three items gives "3". A node set must hold
		/// exactly one node, whose typed value is returned. The error names the expression as
		/// written, before substitution.
		/// </summary>
		public string EvalAsString (XPathNavigator current, string xpathExpr, params string[] args)
		{
            object vRet = current.Evaluate(ParseExpression(current, xpathExpr, args), this);
			XPathNodeIterator itr = vRet as XPathNodeIterator;
			if (itr == null)
			{
				return vRet.ToString ();
			}

			if (itr.Count != 1)
			{
				throw new FendatoException (Upgrade_errors.SR.errExpression, xpathExpr);
			}

			itr.MoveNext ();
			return itr.Current.TypedValue.ToString ();
         }

        /// <summary>
        /// A boolean is returned as is, and a node set is true when non-empty. Any other result is
        /// true when its string form is non-empty, so a number such as 0 counts as true because "0"
        /// has length 1.
        /// </summary>
        public bool EvalAsBoolean(XPathNavigator current, string xpathExpr, params string[] args)
        {
            object vRet = current.Evaluate(ParseExpression(current, xpathExpr, args), this);
            if (vRet is bool)
            {
                return (bool)vRet;
            }
            XPathNodeIterator itr = vRet as XPathNodeIterator;
            if (itr == null)
            {
                return vRet.ToString().Length > 0;
            }
            return itr.Count > 0;
		}

        /// <summary>
        /// Searches fromAssembly's manifest resources case-insensitively, then goes depth-first
        /// through referenced assemblies, returning the first match or null.
        /// </summary>
        private Stream ResolveResource(string pathName, Assembly fromAssembly)
        {
            return ResolveResource(pathName, fromAssembly, new Set<string>());
        }

        private Stream ResolveResource(string pathName, Assembly fromAssembly, Set<string> visited)
        {
            // Recording full names stops reference cycles from recursing without end.
            visited.Add(fromAssembly.FullName);
            foreach (string res in fromAssembly.GetManifestResourceNames())
            {
                if (string.Compare(res, pathName, true) == 0)
                {
                    return fromAssembly.GetManifestResourceStream(res);
                }
            }

            foreach (AssemblyName asm in fromAssembly.GetReferencedAssemblies())
            {
                Assembly a = Assembly.Load(asm);
                if (a == typeof(string).Assembly || visited.Has(a.FullName))
                {
                    continue; // system worldではresolvingしない
                }
                else
                {
                    Stream s = ResolveResource(pathName, a, visited);
                    if (s != null)
                    {
                        return s;
                    }
                }
            }
            return null;
        }

        #region IXmlNamespaceResolver メンバ

        /// <summary>
        /// Every evaluation sees a single prefix, n, bound to one fixed namespace URI.
        /// </summary>
        IDictionary<string, string> IXmlNamespaceResolver.GetNamespacesInScope(XmlNamespaceScope scope)
        {
            //resolver
            return new Dictionary<string, string>() { { "n", "http://www.norrinex.net/schemas/DataStruct1" } };
        }

        /// <summary>
        /// Any prefix other than n resolves to null.
        /// </summary>
        string IXmlNamespaceResolver.LookupNamespace(string prefix)
        {
            if (prefix == "n")
            {
                return "http://www.norrinex.net/schemas/DataStruct1";
            }
            return null;
        }

        string IXmlNamespaceResolver.LookupPrefix(string namespaceName)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion
    }
	#region ResResolver
	/// <summary>
	/// XmlResolver that looks up resm URIs as embedded resources in driverAssembly and its
	/// references; any other scheme goes to a standard XmlUrlResolver.
	/// </summary>
	public class ResResolver : XmlResolver
	{
        [Norrinex.ORMapper.Base.Translatable]
        private const string errNoResource = "No resource stream {0} found from assembly {1} of referenced assemblies.";

		private Assembly driverAssembly;

		public ResResolver (Assembly driverAssembly)
		{
			this.driverAssembly = driverAssembly;
		}

		public override System.Net.ICredentials Credentials
		{
			set { throw new Exception("The method or operation is not implemented."); }
		}

		/// <summary>
		/// Only Stream results are served; other requested types get null. The key is the URI's
		/// PathAndQuery, matched case-insensitively against resource names, and no match throws
		/// errNoResource.
		/// </summary>
		public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
		{
			if (ofObjectToReturn != typeof(Stream))
			{
				return null;
			}

			if (string.Compare (absoluteUri.Scheme, "resm", true) != 0)
			{
				return new XmlUrlResolver().GetEntity(absoluteUri, role, ofObjectToReturn);
			}

            Stream stream = ResolveResource(absoluteUri.PathAndQuery, driverAssembly);
			if (stream == null)
			{
				throw new FendatoException ("errNoResource", errNoResource, absoluteUri.ToString (), driverAssembly.FullName);
			}

			return stream;
		}


        private Stream ResolveResource(string pathName, Assembly fromAssembly)
        {
            return ResolveResource(pathName, fromAssembly, new Set<string>());
        }

        /// <summary>
        /// Same depth-first search as the Converter's, but without skipping the core library.
        /// </summary>
        private Stream ResolveResource(string pathName, Assembly fromAssembly, Set<string> visited)
        {
            visited.Add(fromAssembly.FullName);
            foreach (string res in fromAssembly.GetManifestResourceNames())
            {
                if (string.Compare(res, pathName, true) == 0)
                {
                    return fromAssembly.GetManifestResourceStream(res);
                }
            }

            foreach (AssemblyName asm in fromAssembly.GetReferencedAssemblies())
            {
                Assembly a = Assembly.Load(asm);
                if (visited.Has(a.FullName))
                {
                    continue;
                }
                Stream s = ResolveResource(pathName, a, visited);
                if (s != null)
                {
                    return s;
                }
            }
            return null;
        }
	}
	#endregion
	#region Simple Lexer

	/// <summary>
	/// Script position given in compile errors: stream name and 1-based line, formatted as name:
	/// line.
	/// </summary>
	public struct SimpleLexerLocation
	{
        public string StreamName;
        public int StreamLine;
        public override string ToString()
        {
	        return string.Format("{0}: {1}", StreamName, StreamLine);
        }
	}

	/// <summary>
	/// Single-pass tokenizer with one character of lookahead: ch is the current character and
	/// lastCh a pushed-back one. Each NextToken reads a fresh character first, so every scanner
	/// must push back the character that ended its token.
	/// </summary>
	public class SimpleLexer
	{
		#region Variables
        [Translatable]
        private const string errEOFComment = "Unexpected end of file (mid comment)";
        [Translatable]
        private const string errEOFPassthrough = "Unexpected end of file during a passthrough comment";
      
        private SimpleLexerToken token;
        protected TextReader tr;
        protected int line;
        protected int col;
        protected string streamName;
        protected StringBuilder curValue;

        protected int ch;		// the last character read
        protected int lastCh;	// reouble buffer for ungetChar
        /// <summary>
        /// Block comment text gathers here across the whole stream.
        /// </summary>
        protected StringBuilder comments;

        #endregion
		#region Constructor
        public SimpleLexer ()
        {
            curValue = new StringBuilder ();
            comments = new StringBuilder ();
        }

        /// <summary>
        /// Resets the position; a lastCh of -1 means nothing is pushed back.
        /// </summary>
        public void Open (TextReader reader, string streamName)
        {
            tr = reader;
            this.streamName = streamName;
            line = 1;
            col = 0;
            ch = 0;
            lastCh = -1;
        }

        #endregion
		/// <summary>
		/// Advances first when fAdvance is set, then requires the current token to be one of tokens
		/// and returns it; otherwise throws CompileException with the expected names and the
		/// current text.
		/// </summary>
		public SimpleLexerToken Assume (bool fAdvance, params SimpleLexerToken[] tokens)
        {
            if (fAdvance)
            {
                NextToken ();
            }

            for (int i = 0; i < tokens.Length; i++)
            {
                if (token == tokens[i])
                {
                    return token;
                }
            }

            throw new CompileException (Location, Upgrade_errors.SR.errAssume, tokenNames (tokens), CurrentValue);
        }

        private string tokenNames(SimpleLexerToken[] tokens)
        {
            StringBuilder sb = new StringBuilder ();
            for (int i = 0; i < tokens.Length; i++)
            {
                if (i > 0)
                {
                    sb.Append (",");
                }
                sb.Append (tokens[i]);
            }
            return sb.ToString ();
        }



        /// <summary>
        /// curValue is cleared first, so CurrentValue holds only the latest token's text. Double
        /// quotes give lxXPath and single quotes lxString, the reverse of how the script treats
        /// them.
        /// </summary>
        public SimpleLexerToken NextToken()
        {
            curValue.Length = 0;
            if (tr == null)
            {
                // not opened source
                token = SimpleLexerToken.lxEOF;
                return token;
            }

            nextChar ();
            skipWhite ();
            if (ch < 0)
            {
                token = SimpleLexerToken.lxEOF;
                return token;
            }
            if ((ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z'))
            {
                token = parseName ();
            }
            else if (ch == '"')
            {
                parseString ('"');
                token = SimpleLexerToken.lxXPath;
            }
            else if (ch == '\'')
            {
                parseString ('\'');
                token = SimpleLexerToken.lxString;
            }
            else
            {
                token = parseToken ();
            }
            return token;
        }

        public SimpleLexerToken CurrentToken
        {
            get
            {
                return token;
            }
        }

        public string CurrentValue
        {
            get
            {
                return curValue.ToString ();
            }
        }

        public SimpleLexerLocation Location
        {
            get
            {
                SimpleLexerLocation ret;
                ret.StreamLine = line;
                ret.StreamName = streamName;
                return ret;
            }
        }



        /// <summary>
        /// A pushed-back character comes back without changing line, since it was counted when
        /// first read; -1 means end of input.
        /// </summary>
        protected int nextChar ()
        {
            if (lastCh >= 0)
            {
                ch = lastCh;
                lastCh = -1;
                return ch;
            }

            ch = tr.Read ();

            // Convert EOL +1 
            if (ch == '\n')
            {
                line++;
                col = 0;
            }
            else
            {
                col++;
            }
            return ch;
        }

        protected void  ungetChar ()
        {
            lastCh = ch;
        }
      

        protected void ungetChar (int putCh)
        {
            lastCh = putCh;
        }

        
		/// <summary>
		/// Skips spaces, tabs, line breaks and both comment forms, leaving ch on the first
		/// significant character. A lone '/' is no comment: the next character is pushed back and
		/// ch is restored to '/', which parseToken then rejects.
		/// </summary>
		private int skipWhite()
		{
			while (ch == '/' || ch == ' ' || ch == '\t' || ch == '\n' || ch == '\r')
			{
				if (ch == '/')
				{
					int lastCh = ch;

					nextChar ();

					if (ch == '*')
					{
						skipComment1 ();
					}
					else if (ch == '/')
					{
						skipComment2 ();
					}
					else
					{
						ungetChar (ch);
						
						ch = lastCh;

						return ch;
					}
				}
				else
				{
					nextChar ();
				}
			}
			return ch;
		}

		private void skipComment1 ()
		{
			nextChar ();
			comments.Append ((char) ch);
			do
			{
				if (ch == '*')
				{
					nextChar ();
					if (ch == '/')
					{
						comments.Append ('\n');
						nextChar ();
						return;
					}
					comments.Append ('*');
					continue;
				}
				if (ch =='\r')
				{
					nextChar ();
				}
				else
				{
					comments.Append ((char) ch);
					nextChar ();
				}
			} while (ch >= 0);

			throw new FendatoException ("errEOFComment", errEOFComment);

		}

		/// <summary>
		/// Consumes through the newline and loads the next character, so skipWhite continues from
		/// there.
		/// </summary>
		private void skipComment2 ()
		{
			do 
			{
				nextChar ();
			}
			while (ch >= 0 && ch != '\n');

			if (ch =='\n')
			{
				nextChar ();
			}
		}

		protected int addChar ()
		{
			curValue.Append ((char) ch);
			return nextChar ();
		}

		/// <summary>
		/// A doubled delimiter is an escaped one. Literals with the same quote, separated only by
		/// whitespace or comments (even across lines), join into one token: 'ab''c' 'd' yields
		/// ab'cd. A newline or end of input inside a literal throws.
		/// </summary>
		private void parseString (char delim)
		{
			nextChar ();

			while (true)
			{
				if (ch == delim)
				{
					nextChar ();
					if (ch == delim)
					{
						addChar ();
					}
					else
					{
						skipWhite ();
						if (ch != delim)
						{
							// Pushes back the first character after the literal for the next
							// NextToken.
							ungetChar ();
							return;
						}
						nextChar ();
					}
				}
				else
				{
					if (ch =='\n')
                    {
                        throw new CompileException(this.Location, Upgrade_errors.SR.errLxStringNewline);
                    }
                    if (ch < 0)
                    {
                        throw new CompileException(this.Location, Upgrade_errors.SR.errLxStringEof);
                    }
					addChar ();

				}
			}
		}

		/*
		 * Parse an identifier. Letters, digits and '_' are allowed after
		 * the first character.
		 */
		private SimpleLexerToken parseName ()
		{

			while ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9') || ch == '_')
            {
                addChar();
            }
			// Pushes back the character that ended the name.
			ungetChar ();
			return SimpleLexerToken.lxName;
		}

		/*
		 * Return a single-character punctuation token: { } ( ) , #
		 */
		private SimpleLexerToken parseToken ()
		{
			// The character itself is the token and is not pushed back; any character outside the
			// six listed throws errInvalidToken.
			curValue.Append ((char) ch);

			int lastCh = ch;

			switch (lastCh)
			{
				case '{':
					return SimpleLexerToken.lxLeftBracket;
				case '}':
					return SimpleLexerToken.lxRightBracket;
				case '(':
					return SimpleLexerToken.lxLeftParen;
				case ')':
					return SimpleLexerToken.lxRightParen;
				case ',':
					return SimpleLexerToken.lxComma;
				case '#':
					return SimpleLexerToken.lxBDirective;
				default:

					throw new CompileException (Location, Upgrade_errors.SR.errInvalidToken, ch);
			}
		}
	}
	#endregion
}
