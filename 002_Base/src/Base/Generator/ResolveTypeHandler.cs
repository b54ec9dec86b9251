/*
 * Handler signature for events that carry ResolveTypeArgs.
 */
namespace Norrinex.ORMapper.Base
{
	public delegate void ResolveTypeHandler(object sender, ResolveTypeArgs args);

}
