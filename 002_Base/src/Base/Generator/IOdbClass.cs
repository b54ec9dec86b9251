using System;
using Norrinex.ORMapper.Base;

namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// Interface for DBServer objects
	/// </summary>
	public interface IOdbClass : IOdbView
	{
		/// <summary>
		/// Returns the primary key of this object.
		/// </summary>
		/// <returns>Primary key value for this object</returns>
		ObKey GetPrimaryKey();

		/// <summary>
		/// Returns the foreign key at the given relation index
		/// </summary>
		/// <param name="index">Index starting from 0 indicating which relation is requested.</param>
		/// <returns>Key of the object that is targeted by this relation</returns>
		ObKey GetForeignKey(int index);

		/// <summary>
		/// Returns the foreign key of the given key type.
		/// </summary>
		/// <returns>Key requested</returns>
		ObKey GetForeignKey(Type keyType);
		
		/// <summary>
		/// Current state for this object.
		/// </summary>
		OdbObjectStates CurrentState { get; }

		/// <summary>
		/// Joins this object with a transaction.
		/// </summary>
		void Join(Transaction tran);

		/// <summary>
		/// Leaves this object from a transaction.
		/// </summary>
		/// <param name="fUndo">True undoes all uncommitted changes</param>
		void Leave(Transaction tran, bool fUndo);

		/// <summary>
		/// This function is called by tran when the BeginCommit()
		/// is requested
		/// </summary>
		void BeginCommit();

		/// <summary>
		/// The transaction that is joined with this object
		/// </summary>
		Transaction CurrentTransaction { get; }

		/// <summary>
		/// Marks this object as being ready for delete within transaction
		/// </summary>
		void Delete();

		/// <summary>
		/// Creates this object within a transaction
		/// </summary>
		void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache);

		/// <summary>
		/// Undeletes this object.
		/// </summary>
		void Undelete();
	}
}
