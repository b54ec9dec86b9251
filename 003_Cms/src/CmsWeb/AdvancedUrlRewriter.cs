/*
 * Rewrites a request path using the first matching regex rule in a configuration section. The
 * configuration system calls Create, which keeps the section node, and GetRewritedURL fetches this
 * handler and calls GetSubstitution on it.
 */
using System;
using System.Xml;
using System.Text.RegularExpressions;
using System.Configuration;
using System.Web;

namespace Telerik.Cms.Web
{
	public class AdvancedUrlRewriter : IConfigurationSectionHandler 
	{
		protected XmlNode _oRules = null;

		protected AdvancedUrlRewriter()
		{
			// Create no instance of this class
		}

		public string GetSubstitution(string zPath)
		{
			Regex oRegEx;
			Match oMatch;

			// Rules are tried in document order, and the first whose url pattern matches wins;
			// e.g. url "^/old/(.*)$" with rewrite "/new/$1" turns "/old/a.aspx" into
			// "/new/a.aspx".
			foreach (XmlNode oNode in this._oRules.SelectNodes("rule"))
			{
				oRegEx = new Regex(oNode.SelectSingleNode("url/text()").Value);
				oMatch = oRegEx.Match(zPath);

				if (oMatch.Success)
				{
					return oRegEx.Replace(zPath,oNode.SelectSingleNode("rewrite/text()").Value);
				}
			} 

			return zPath;
		}

		public static string GetRewritedURL(string path)
		{
			AdvancedUrlRewriter ru = (AdvancedUrlRewriter)ConfigurationManager.GetSection("telerik/urlrewrites");
		    // Without the section, the path is returned unchanged.
		    if (ru != null)
		    {
		        string s = ru.GetSubstitution(path);
		        if(s.Length > 0)
		        {
		            return s;
		        }else
		        {
		            return string.Empty;
		        }
		    }
            return path;
		}
			
		public object Create(object parent, object configContext, XmlNode section)
		{
			_oRules = section;

			return this;
		}
	}
}
