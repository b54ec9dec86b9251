using System;
using Norrinex.ORMapper.Base;

namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// The value returned by a CacheMergeDelegate method
	/// </summary>
	/// 
	public enum CacheMergeModes 
	{
		KeepCurrent,
		KeepNew
	}

	/// <summary>
	/// Custom cache behaviours in events can be specified through a delegate
	/// of this signature. Object type identifies the object but no
	/// properties are available. <i>KeepCurrent/KeepNew</i> specifies which
	/// version to keep.
	/// </summary>
	public delegate CacheMergeModes CacheMergeDelegate(IOdbClass currentClass, IOdbClass newClass);
		
	public delegate void TransactionChangedHandler(object sender, TransactionChangedArgs args);
	public delegate void TransactionObjectStateChangeHandler(object sender, TransactionObjectStateChangeArgs args);
	
	public delegate S Selector<S, T>(T selectFrom);
	public delegate void TransactionPropertyChangeHandler(object sender, TransactionPropertyChangeArgs args);

	public delegate void AssignErrorHandler(object sender, AssignErrorArgs args);
}
