using System;

using Norrinex.ORMapper.Collection;
using Norrinex.ORMapper.Support;

namespace Norrinex.ORMapper.Base {
	/// <summary>
	/// An argument given when the DBClass joins a (new) transaction
	/// </summary>
	public class TransactionChangedArgs : EventArgs {
		IOdbClass dbclass;
		bool fJoin;
		/// <summary>
		/// Constructor allows to incorporate the values in one place
		/// </summary>
		public TransactionChangedArgs(IOdbClass dbclass, bool fJoin) {
			this.dbclass = dbclass;
			this.fJoin = fJoin;
		}
		/// <summary>
		/// The dbclass object that notified the transaction
		/// </summary>
		public IOdbClass DBClass {
			get {
				return dbclass;
			}
		}
		/// <summary>
		/// True if the DB Class just joined, else false
		/// </summary>
		public bool Join {
			get {
				return fJoin;
			}
		}
	}

	/// <summary>
	/// An event argument send TransactionObjectStateChange
	/// </summary>
	public class TransactionObjectStateChangeArgs : EventArgs {
		IOdbClass dbObject;
		OdbStateChange state;

		/// <summary>
		/// Constructor to incorporate values in one place
		/// </summary>
		public TransactionObjectStateChangeArgs(IOdbClass dbclass, OdbStateChange state) {
			this.dbObject = dbclass;
			this.state = state;
		}

		/// <summary>
		/// The odb-aware class that has changed state
		/// </summary>
		public IOdbClass DbObject {
			get {
				return dbObject;
			}
		}
		
		/// <summary>
		/// The new state for this DbClass
		/// </summary>
		public OdbStateChange State {
			get {
				return state;
			}
		}
	}

	/// <summary>
	/// An event argument sent when transactions have changed property values
	/// </summary>
	public class TransactionPropertyChangeArgs : EventArgs {
		IOdbClass dbObject;
		string propertyName;
		object oldValue;
		object newValue;

		/// <summary>
		/// Constructor incorporates values in one place.
		/// </summary>
		public TransactionPropertyChangeArgs(IOdbClass dbObject, string propertyName, object oldValue, object newValue) {
			this.dbObject = dbObject;
			this.propertyName = propertyName;
			this.oldValue = oldValue;
			this.newValue = newValue;
		}

		/// <summary>
		/// The database object generating the event
		/// </summary>
		public IOdbClass DbObject {
			get {
				return dbObject;
			}
		}
		/// <summary>
		/// The name of the property bound to the event
		/// </summary>
		public string PropertyName {
			get {
				return propertyName;
			}
		}
		/// <summary>
		/// The old value of the bound property
		/// </summary>
		public object OldValue {
			get {
				return oldValue;
			}
		}
		/// <summary>
		/// The new value of the bound property
		/// </summary>
		public object NewValue {
			get {
				return newValue;
			}
		}
	}
}
