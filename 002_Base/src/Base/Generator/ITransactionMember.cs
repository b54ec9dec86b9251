using System;
namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// Interface for clients of type transaction
	/// </summary>
	[Obsolete("Use transaction events for non IOdbClass members")]
	public interface ITransactionMember
	{
		bool Attach(Transaction tran);
		void Detach(Transaction tran, bool fUndo);
		void BeginCommit();
	}

	public interface IOdbEventPersist
	{
		void PersistObject(OdbSerializationSave saveData);
		LoadModes LoadedObject(OdbSerializationLoad loadData, object loadContext);
	}
	public interface IOdbEventVerify 
	{
		void VerifyObject();
	}
	public interface IOdbEventCreate 
	{
		void CreateObject(OdbDataProvider provider);
	}
	public interface IOdbEventEdit
	{
		void EditingObject(Transaction transaction);
		void EditObject();
	}
	public interface IOdbEventDelete
	{
		void DeleteObject();
	}

	/// <summary>
	/// Specifies how an object is handled after it has been loaded
	/// </summary>
	public enum LoadModes
	{
		Normal,		// Retains the object type (after lookup) and loads the props
		New,		// Returns a new object and copies only the matching props
		NoTransaction,	// Returns the transaction variant locked member object
		Skip,		// The object should be skipped and not assigned to property
	}
}
