/*
 * Works with the content placeholders in master-page markup. ClearContentHolders writes a copy of
 * the file in which every asp:ContentPlaceHolder keeps its opening and closing tags but loses what
 * lay between them; tags are found with a regex. ParseMaster instead loads the master as a control
 * tree and stores the default controls of each placeholder on the template's staged page.
 */
using System;
using System.Text.RegularExpressions;
using System.IO;
using System.Collections;
using Telerik.Cms.Web.UI;
using System.Text;
using Telerik.Web.UI;
using System.Collections.Generic;

namespace Telerik.Cms.Web
{
    class AspxParser
    {
        private FileInfo file;
        /// <summary>
        /// Matches one opening, closing or self-closing tag: endTag captures a leading slash,
        /// tagname a prefixed name, attName and attVal attributes in double, single or no quotes,
        /// and completeTag a trailing slash.
        /// </summary>
        private string regexPattern = "<(?<endTag>/)?(?<tagname>\\w[\\w:]*)((\\s+(?<attName>\\w+)(\\s*=\\s*(?:\"(?<attVal>[^\"]*)\"|'(?<attVal>[^']*)'|(?<attVal>[^'\">\\s]+)))?)+\\s*|\\s*)(?<completeTag>/)?>";


        public AspxParser(FileInfo file)
        {
            this.file = file;
        }

        public void ClearContentHolders(string newFile)
        {
            string content;
            using (StreamReader sr = new StreamReader(file.FullName))
            {
                content = sr.ReadToEnd();
            }

            using (StreamWriter sw = new StreamWriter(newFile))
            {
                Regex regex = new Regex(regexPattern, RegexOptions.IgnoreCase);
                MatchCollection mc = regex.Matches(content);
                ArrayList al = new ArrayList();
                // Records the start and end offsets of each opening placeholder tag and then of
                // its closing tag, so al holds four offsets per placeholder in document order.
                // Self-closing placeholders add nothing and stay in the text untouched.
                foreach (Match m in mc)
                {
                    if (m.Groups["endTag"].Value != "/" && m.Groups["tagname"].Value.ToLower() == "asp:contentplaceholder" && m.Groups["completeTag"].Value != "/")
                    {
                        al.Add(m.Index);
                        al.Add(m.Index + m.Value.Length);
                    }
                    else if (m.Groups["endTag"].Value == "/" && m.Groups["tagname"].Value.ToLower() == "asp:contentplaceholder")
                    {
                        al.Add(m.Index);
                        al.Add(m.Index + m.Value.Length);
                    }
                }

                // Rebuilds the text from the offsets: first the text before the first holder, then
                // for each holder its opening and closing tags, then the text up to the next
                // holder or the end. For example, "<asp:ContentPlaceHolder
                // id=a>x</asp:ContentPlaceHolder>" keeps both tags but drops the "x".
                StringBuilder sb = new StringBuilder();
                if (al.Count > 0)
                {
                    sb.Append(content.Substring(0, (int)al[0]));

                    for (int i = 0; i < al.Count; i += 4)
                    {
                        sb.Append(content.Substring((int)al[i], (int)al[i + 1] - (int)al[i]));
                        sb.Append(content.Substring((int)al[i + 2], (int)al[i + 3] - (int)al[i + 2]));
                        if (i + 4 < al.Count)
                            sb.Append(content.Substring((int)al[i + 3], (int)al[i + 4] - (int)al[i + 3]));
                        else
                            sb.Append(content.Substring((int)al[i + 3], content.Length - (int)al[i + 3]));
                    }
                }
                else
                    sb.Append(content);

                sw.Write(sb.ToString());
            }
        }

        public void ParseMaster(PageTemplate template, System.Web.UI.Page page, string masterPath)
        {
            System.Web.UI.Control c = page.LoadControl(masterPath);
            // Placeholders are collected from anywhere below the loaded master, not only its
            // direct children.
            IList<System.Web.UI.Control> elements = ControlHelper.GetChildControls(c, typeof(System.Web.UI.WebControls.ContentPlaceHolder));
            // the default content of the holders goes into the template's first version, in one transaction
            Norrinex.ORMapper.Base.Transaction tran = new Norrinex.ORMapper.Base.Transaction();
            tran.Join(template);
            StagedPage staged = template.Staged;
            foreach (System.Web.UI.Control e in elements)
            {
                foreach (System.Web.UI.Control element in e.Controls)
                {
                    // Whitespace-only literals are skipped so they are not staged as content;
                    // every other child is added under the ID of its placeholder.
                    if (element is System.Web.UI.LiteralControl)
                    {
                        string t = ((System.Web.UI.LiteralControl)element).Text;
                        if (string.IsNullOrEmpty(t.Trim()))
                            continue;
                    }
                    staged.AddControl(e.ID, element);
                }
            }
            tran.Commit();
        }
    }
}
