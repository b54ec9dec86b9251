namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// Enables fine-tuning of property transaction events with StateFlags
	/// </summary>
	public interface IPropertyFlags
	{
		StateFlags GetPropertyFlags(string propertyName);
		void CheckAssign(string propertyName);
	}
}
