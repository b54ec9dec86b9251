namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// Support interface for an object's intereactino with the DataStore
	/// </summary>
	public interface IOdbView
	{
		IOdbView LoadDSData(OdbSerializationLoad serInfo);
		void LoadedDSData(GroupLoader loader);
		void SaveDSData(OdbSerializationSave serInfo);
		OdbDataProvider Provider { get; }
		ObDataCache Cache { get; }
		void Attach(OdbDataProvider provider, ObDataCache cache);
	}
}
