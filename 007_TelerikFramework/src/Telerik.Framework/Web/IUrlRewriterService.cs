/*
 * Contract that resolves the current or a given raw URL to rewrite data.
 */
namespace Telerik.Web
{
	public interface IUrlRewriterService
	{
		IUrlRewriteData GetPath();

		IUrlRewriteData GetPath(string rowUrl);
	}
}
