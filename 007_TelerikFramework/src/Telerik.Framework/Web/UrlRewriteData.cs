/*
 * Read-only result of a URL rewrite: a key, data and a query string.
 */
namespace Telerik.Web
{
	public interface IUrlRewriteData
	{
		string Key {get;}

		object Data {get;}

		string QueryString { get; }
	}
}
