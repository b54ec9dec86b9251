/*
 * A descriptor exposing field attributes, and the edit-object handler delegate.
 */
namespace Norrinex.ORMapper.Base
{
	public interface IFieldPropertyDescriptor
	{
		FieldValueAttribute FieldAttributes { get; }
	}
	public delegate void EditObjectHandler(object sender, EditObjectArgs args);
}
