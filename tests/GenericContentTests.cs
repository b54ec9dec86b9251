using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The generic content module (004) in ~/Admin/Modules.aspx as a browser drives it.
	/// </summary>
	public partial class SiteTests
	{
		private const string ContentPanel = "ctl00$Content$controlPanel$ctl00$";

		[Fact]
		public void GenericContentItemIsCreatedWithItsMetaFieldsAndListed()
		{
			Browser browser = new Browser();
			browser.LogIn(site.Administrator, site.Password);
			Answer modules = browser.Get("/Admin/Modules.aspx");
			Assert.Contains(">Generic Content</a>", modules.Body);
			Answer insert = browser.Submit(modules, "Create new item");
			Assert.Contains("Title*:", insert.Body);
			Answer list = browser.Submit(insert, "Save", ContentPanel + "ctl00", "<p>Shared text " + site.Suffix + "</p>",
				ContentPanel + "ctl01$ctl00$Title", "Item " + site.Suffix, ContentPanel + "ctl01$ctl00$Author", "Ann");
			Assert.True(list.Status == HttpStatusCode.OK, Regex.Match(list.Body, "Exception stack trace.{0,3000}", RegexOptions.Singleline).Value);
			Assert.Matches("<td>Item " + site.Suffix + "</td><td>Ann</td><td><span[^>]*>Published:</span></td>", list.Body);
			Assert.Contains("<td>Item " + site.Suffix + "</td>", browser.Get("/Admin/Modules.aspx?module=_GenericContent").Body);
		}
	}
}
