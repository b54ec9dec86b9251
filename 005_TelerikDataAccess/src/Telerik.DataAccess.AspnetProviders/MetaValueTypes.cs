namespace Telerik.DataAccess.AspnetProviders
{
	/// <summary>
	/// The kind of value a UserMetaInfo row holds, and so the column that holds it.
	/// </summary>
	public enum MetaValueTypes
	{
		Text,
		Boolean,
		DateTime,
		Integer,
		FloatingPoint
	}
}
