namespace Norrinex.ORMapper.DataProviders
{
	/// <summary>
	/// Fetches connection info
	/// </summary>
	public delegate string[] EnumConnectionInfoHandler();

	public enum ImportItemTypes
	{
		Table, View
	}

	/// <summary>
	/// SQL produced type of commands
	/// </summary>
	public enum SQLCommandTypes
	{
		Other, QueryDirect, QueryProcedure, QueryPKDirect, QueryPKProcedure, 
		QueryFKDirect, QueryFKProcedure, InsertDirect, InsertProcedure, 
		UpdateDirect, UpdateProcedure, DeleteDirect, DeleteProcedure, InsertHistory
	}
}
