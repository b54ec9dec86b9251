using System;

namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// Lifetime phases for an object regarding the database queries and commit
	/// </summary>
	public enum OdbObjectStates
	{
		Uninitialized = 0,
		New,			// new - not saved
		Loaded,			// loaded from dataview or dataset
		Modified,		// modified in this transaciton - waiting for udpate
		Deleted,		// deleted in this transaciton - waiting for delete
		History,		// loaded in history mode - cannot be edited/deleted 

		// The names other files use for the same states
		Created = Uninitialized,
		Transient = Uninitialized,
		TRANSIENT = Uninitialized,
		Data = Uninitialized,
		osNew = Uninitialized,
		Dirty = Modified,
		Persistent = Deleted,
		dsdpDel = Deleted
	}
	#region LOBState externals

	/// <summary>
	/// Used as EventArgs for the TransactionObjectStateChange event. Shows what has happened.
	/// </summary>
	public enum OdbStateChange
	{
		New = 1,
		Modify = 2,
		Delete = 3,
		Undelete = 4
	}

	#endregion
}
