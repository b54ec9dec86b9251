namespace Norrinex.ORMapper.DataProviders
{
	/// <summary>
	/// Current execution phase of emitter
	/// </summary>
	public enum EmitPhases
	{
		Command, Rename, TableBase, TableHistory, Views, Procedures
	}
}
