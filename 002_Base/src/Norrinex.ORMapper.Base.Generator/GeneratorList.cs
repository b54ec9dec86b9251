namespace Norrinex.ORMapper.Base.Generator
{
	/// <summary>
	/// Typed list of generators; it adds nothing to the base List.
	/// </summary>
	public class GeneratorList: System.Collections.Generic.List<GeneratorBase>
	{
	}	// class GeneratorList
}	// namespace Norrinex.ORMapper.Base.Generator
