/*
 * Gives a generator a relation's target class name and source field.
 */
namespace Norrinex.ORMapper.CodeGen
{
	public interface IInitRelationGenerator
	{
		void SetRelationInfo(string targetClassName, string fromField);
	}
}
