/*
 * Gives a generator a link's target class and source field generators.
 */
using System.Collections.Generic;

namespace Norrinex.ORMapper.Base.Generator
{
	public interface IInitLinkGenerator
	{
		void SetLinkInfo(string targetClassName, List<PropertyGenerator> fromFields);
	}
}
