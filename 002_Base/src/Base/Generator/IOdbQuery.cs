using Norrinex.ORMapper.Collection;

namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// Interface for all query and procedure type classes
	/// Provides for enumeration of returned objects
	/// </summary>
	public interface IOdbQuery
	{
		void GetQueryData(OdbSerializationSave serInfo, OdbDataProvider provider);
		/// <summary>
		/// For internal use only!
		/// </summary>
		void AddLoadedClass(IOdbClass cl);
		OdbDataProvider Provider { get; }
	}
}
