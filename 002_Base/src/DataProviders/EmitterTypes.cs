namespace Norrinex.ORMapper.DataProviders
{
	/// <summary>
	/// Indicates the provider features
	/// </summary>
	public enum SQLProviderLevels
	{
		Basic, Advanced, QueryProcedures
	}
}
