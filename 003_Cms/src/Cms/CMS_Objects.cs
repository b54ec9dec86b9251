/*
 * Maps rows of the sf_CmsVariables table to Variable objects holding a name, an application and a
 * string value, and fetches them through the sf_GetVariable procedure. Each Variable keeps a
 * current and an original copy of every field: loading fills both, commit copies current into
 * original, and undoing a transaction copies original back. OdbClassHelper drives state, provider,
 * cache and transaction through ref parameters, while the object's nn_ hooks do the per-field
 * work. VariablesQuery holds filter values and writes them out when it runs, and GetResults
 * builds, fills and loads one in a single call.
 */
using System;
using System.Data;
using System.ComponentModel;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Base.Serialization;
using Norrinex.ORMapper.Data;

namespace Telerik.Cms{
#pragma warning disable 1591

	// NObjectAttribute:
	[Norrinex.ORMapper.Base.NObjectAttribute(TableName="sf_CmsVariables")]
	// DataSourceAttribute:
	[DataSource()]
	public class Variable : Norrinex.ORMapper.Base.IOdbClass, Norrinex.ORMapper.Base.IOdbView, INotifyPropertyChanged
	{
		public Variable() 
		{
			// The helper receives the instance before any property has been assigned.
			OdbClassHelper.ContructClass(this);
		}
		OdbDataProvider Norrinex.ORMapper.Base.IOdbView.Provider
		{
			get { return nn_provider; }
		}
		ObDataCache Norrinex.ORMapper.Base.IOdbView.Cache
		{
			get { return nn_cache; } 
		}
		OdbObjectStates Norrinex.ORMapper.Base.IOdbClass.CurrentState
		{
			get { return nn_state; }
		}
		Transaction Norrinex.ORMapper.Base.IOdbClass.CurrentTransaction
		{
			get { return nn_transaction; }
		}

		// OdbProperty:
		[Norrinex.ORMapper.Base.StringValueAttribute(Length=50)]
        [Norrinex.ORMapper.Base.NControlPropertyAttribute(NControlPropertyTypes.GridData)]
		public virtual string Name
		{
			get { return _fld__Name; }
			set
			{
				// Name is one of the two primary key parts and goes through CheckCPAssign, where
				// Value uses CheckAssign; the check runs before the field changes, so it gets both
				// the old and the new value.
				OdbClassHelper.CheckCPAssign(this, "Name", _fld__Name, value);
				_fld__Name = value;
				FirePropertyChanged("Name");
			}
		}

		// OdbProperty:
		[Norrinex.ORMapper.Base.StringValueAttribute(Length=50)]
        [Norrinex.ORMapper.Base.NControlPropertyAttribute(NControlPropertyTypes.GridData, Ordinal=1)]
		public virtual string Application
		{
			get { return _fld__Application; }
			set
			{
				OdbClassHelper.CheckCPAssign(this, "Application", _fld__Application, value);
				_fld__Application = value;
				FirePropertyChanged("Application");
			}
		}

		// OdbProperty:
		[Norrinex.ORMapper.Base.StringValueAttribute()]
		public virtual string Value
		{
			get { return _fld__Value; }
			set
			{
				OdbClassHelper.CheckAssign(this, "Value", _fld__Value, value);
				_fld__Value = value;
				FirePropertyChanged("Value");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged
		{
			// Synchronized locks the instance for add and remove, so concurrent subscribe and
			// unsubscribe calls cannot lose a delegate from the combined _PropertyChanged chain.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { _PropertyChanged += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { _PropertyChanged -= value; }
		}
		/// <summary>
		/// Hands the current delegate chain to the helper to raise the event; every setter calls
		/// this after storing the new value, so handlers read the updated property.
		/// </summary>
		public virtual void FirePropertyChanged(string propertyName)
		{
			Norrinex.ORMapper.Base.OdbClassHelper.PropertyChanged(_PropertyChanged, this, propertyName);
		}

		/// <summary>
		/// Gets the primary key of the current instance
		/// </summary>
		/// <returns>Primary key object</returns>
		Norrinex.ORMapper.Base.ObKey Norrinex.ORMapper.Base.IOdbClass.GetPrimaryKey()
		{
			// If either key part is missing, the key is built with DBNull instead, which marks it
			// as undefined; a Variable with Name "Theme" and no Application gets that key, not
			// ("Theme", null).
			if (_fld__Name == null || _fld__Application == null)
			{
				return new PrimaryKey(nn_provider, System.DBNull.Value);
			}
			return new PrimaryKey(nn_provider, _fld__Name, _fld__Application);
		}

		Norrinex.ORMapper.Base.IOdbView Norrinex.ORMapper.Base.IOdbView.LoadDSData(Norrinex.ORMapper.Base.OdbSerializationLoad serInfo)
		{
			// The order is fixed: BeginLoadClass, then the fields, then EndLoadClass, which sets
			// state, transaction, provider and cache by ref and returns the view handed back to
			// the caller.
			OdbClassHelper.BeginLoadClass(this, serInfo);
			nn_LoadDSData(serInfo);
			return OdbClassHelper.EndLoadClass(this, serInfo, ref nn_state, ref nn_transaction, ref nn_provider, ref nn_cache);
		}
		protected virtual void nn_LoadDSData(Norrinex.ORMapper.Base.OdbSerializationLoad serInfo)
		{
			// The flag picks the current (false) or original (true) copy of a column; both are
			// filled so later saves can pass the pair and undo has an original to return to.
			_fld__Name = (string)serInfo.GetValue("Name", false);
			_org__Name = (string)serInfo.GetValue("Name", true);
			_fld__Application = (string)serInfo.GetValue("Application", false);
			_org__Application = (string)serInfo.GetValue("Application", true);
			_fld__Value = (string)serInfo.GetValue("Value", false);
			_org__Value = (string)serInfo.GetValue("Value", true);
		}
		void Norrinex.ORMapper.Base.IOdbView.LoadedDSData(GroupLoader loader)
		{
			nn_LoadedDSData(loader);
		}
		/// <summary>
		/// Empty hook for subclasses; Variable has nothing to do after a load.
		/// </summary>
		protected virtual void nn_LoadedDSData(GroupLoader loader)
		{
		}

		void Norrinex.ORMapper.Base.IOdbView.SaveDSData(Norrinex.ORMapper.Base.OdbSerializationSave serInfo)
		{
			// SaveClass runs before the fields are written, and each SetValue below gets both
			// current and original, so the serializer sees the before and after of every column.
			OdbClassHelper.SaveClass(this, serInfo);
			nn_SaveDSData(serInfo);
		}
		protected virtual void nn_SaveDSData(Norrinex.ORMapper.Base.OdbSerializationSave serInfo)
		{
			serInfo.SetValue("Name", this, _fld__Name, _org__Name, typeof(System.String));
			serInfo.SetValue("Application", this, _fld__Application, _org__Application, typeof(System.String));
			serInfo.SetValue("Value", this, _fld__Value, _org__Value, typeof(System.String));
		}

		/// <summary>
		/// Creates a new instance of the true Class
		/// </summary>
		/// <param name="tran">A transaction handle</param>
		/// <param name="provider">A data provider</param>
		/// <param name="cache">A data cache</param>
		public virtual void Create(Norrinex.ORMapper.Base.Transaction tran, Norrinex.ORMapper.Base.OdbDataProvider provider, Norrinex.ORMapper.Base.ObDataCache cache)
		{
			// Making the originals equal the current values first means an undo right after Create
			// returns to the values set before Create, not to null.
			nn_committed();
			OdbClassHelper.CreateClass(this, tran, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);			
		}

		void Norrinex.ORMapper.Base.IOdbClass.Undelete()
		{
			OdbClassHelper.UndeleteClass(this, ref nn_state);
		}

		void Norrinex.ORMapper.Base.IOdbView.Attach(Norrinex.ORMapper.Base.OdbDataProvider provider, Norrinex.ORMapper.Base.ObDataCache cache)
		{
			OdbClassHelper.AttachProvider(this, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);			
		}

		/// <summary>
		/// Deletes the instance of the true Class
		/// </summary>
		public virtual void Delete()
		{
			// The association hook runs before DeleteClass changes nn_state, so subclass deletes
			// happen while the object is still in its previous state.
			nn_DeleteObject();
			OdbClassHelper.DeleteClass(this, ref nn_state);
		}

		/// <summary>
		/// Template method to implement delete associations
		/// </summary>
		protected virtual void nn_DeleteObject()
		{
		}

		void Norrinex.ORMapper.Base.IOdbClass.BeginCommit()
		{
			// Helper checks run first, then the length limits in nn_verifyData; a throw from
			// either stops the commit.
			OdbClassHelper.VerifyClass(this);
			nn_verifyData();
		}

		/// <summary>
		/// Template method to verify data
		/// </summary>
		/// <exception cref="Norrinex.ORMapper.Base.LengthException">
		/// if length of string property exceeds limit</exception>
		protected virtual void nn_verifyData()
		{
			// Limits match the Length=50 attributes on Name and Application; Value has no length
			// and is not checked. A 51-character Name throws LengthException("Name", 50), while
			// null passes.
			if (Name != null)
			{
				if (Name.Length > 50)
					throw new Norrinex.ORMapper.Base.LengthException("Name", 50);
			}
			if (Application != null)
			{
				if (Application.Length > 50)
					throw new Norrinex.ORMapper.Base.LengthException("Application", 50);
			}
		}

		void Norrinex.ORMapper.Base.IOdbClass.Join(Norrinex.ORMapper.Base.Transaction tran)
		{
			OdbClassHelper.JoinTransaction(this, tran, ref nn_transaction, ref nn_state);
		}

		void Norrinex.ORMapper.Base.IOdbClass.Leave(Norrinex.ORMapper.Base.Transaction tran, bool undo)
		{
			// The helper leaves the transaction first; undo then copies originals back, dropping
			// every change since the last load or commit, and otherwise the current values become
			// the new originals.
			OdbClassHelper.LeaveTransaction(this, tran, undo, ref nn_transaction, ref nn_state);			
			if (undo)
				nn_undo();
			else
				nn_committed();
		}

		protected virtual void nn_undo()
		{
            // Example: loaded Name "A", set to "B", then Leave with undo true gives Name "A"
            // again.
            _fld__Name = _org__Name;
            _fld__Application = _org__Application;
            _fld__Value = _org__Value;
		}

		protected virtual void nn_committed()
		{
            _org__Name = _fld__Name;
            _org__Application = _fld__Application;
            _org__Value = _fld__Value;
		}
		Norrinex.ORMapper.Base.ObKey Norrinex.ORMapper.Base.IOdbClass.GetForeignKey(int index)
		{
			return nn_GetForeignKey(index);
		}

		Norrinex.ORMapper.Base.ObKey Norrinex.ORMapper.Base.IOdbClass.GetForeignKey(System.Type keyType)
		{
			return nn_GetForeignKey(keyType);
		}

		/// <summary>
		/// Variable has no foreign keys, so both lookup overloads end in hooks that return null.
		/// </summary>
		protected virtual Norrinex.ORMapper.Base.ObKey nn_GetForeignKey(int index)
		{
			return null;
		}

		protected virtual Norrinex.ORMapper.Base.ObKey nn_GetForeignKey(System.Type keyType)
		{
			return null;
		}

		/// <summary>
		/// Summary for PrimaryKey of Variable
		/// </summary>
		public class PrimaryKey : Norrinex.ORMapper.Base.ObKey
		{
			/// <summary>
			/// Name comes first and Application second, the same order Keys returns and the copy
			/// constructor reads.
			/// </summary>
			private string f__Name;
			private string f__Application;

			/// <summary>
			/// Initializes a new instance of a primary key of table Variable
			/// </summary>
			/// <param name="_provider">Data Provider Object</param>
			/// <param name="p__Name"></param>
			/// <param name="p__Application"></param>
			public PrimaryKey(Norrinex.ORMapper.Base.OdbDataProvider _provider, string p__Name, string p__Application) : base(_provider) 
			{
				f__Name = p__Name;
				f__Application = p__Application;
			}
			/// <summary>
			/// Initializes a new instance with key values of another Primary Key
			/// </summary>
			/// <param name="key">another Primary Key</param>
			public PrimaryKey(Norrinex.ORMapper.Base.ObKey key) : base(key)
			{
				// Positions 0 and 1 are read as Name and Application, so the source key's Keys
				// must return them in that order and hold at least two values.
				object[] ks = key.Keys();
				f__Name = (string)ks[0];
				f__Application = (string)ks[1];
			}
			/// <summary>
			/// Initializes a new instanwe in a defined statm
			/// </summary>
			/// <param name="_provider">Data Provider Object</param>
			/// <param name="_null">enum DBNull to define undefined state</param>
			public PrimaryKey(Norrinex.ORMapper.Base.OdbDataProvider _provider, System.DBNull _null) : base(_provider, _null) 
			{
			}
			/// <summary>
			/// Compares the values of two primary keys
			/// </summary>
			/// <param name="key">must be another primary key</param>
			/// <returns>true if all Key values are equal</returns>
			protected override bool KeysEqual(Norrinex.ORMapper.Base.ObKey key)
			{
				// String == compares text ordinally and case-sensitively, so ("Theme","Site") and
				// ("theme","Site") are different keys.
				return f__Name == ((PrimaryKey)key).f__Name && f__Application == ((PrimaryKey)key).f__Application;
			}
			/// <summary>
			/// Returns a hash value for this primary key
			/// </summary>
			protected override int KeysHash()
			{
				// Both parts are dereferenced, so hashing needs a key built with non-null Name and
				// Application; GetPrimaryKey supplies such values only when both fields are set.
				return Norrinex.ORMapper.Base.ObKey.AddHash(f__Name.GetHashCode(), f__Application.GetHashCode());
			}
			/// <summary>
			/// Retruns all Key values in a Array
			/// </summary>
			/// <returns>Array of Keys</returns>
			public override object[] Keys()
			{
				return new object[]{f__Name, f__Application};
			}
		}

        /// <summary>
        /// The _fld__ fields hold current values and the _org__ fields the last loaded or committed
        /// ones; nn_undo and nn_committed copy between each pair.
        /// </summary>
        private string _fld__Name;
        private string _org__Name;
        private string _fld__Application;
        private string _org__Application;
        private string _fld__Value;
        private string _org__Value;

        /// <summary>
        /// Set only by OdbClassHelper through ref parameters and exposed read-only through the
        /// explicit interface properties.
        /// </summary>
        private Norrinex.ORMapper.Base.OdbDataProvider nn_provider;
        private Norrinex.ORMapper.Base.ObDataCache nn_cache;
        private Norrinex.ORMapper.Base.Transaction nn_transaction;
        private Norrinex.ORMapper.Base.OdbObjectStates nn_state;

        /// <summary>
        /// Backing delegate for PropertyChanged; add and remove change it under the instance lock.
        /// </summary>
        private System.ComponentModel.PropertyChangedEventHandler _PropertyChanged;
	}

	/// <summary>
    /// This class is used to query one or more objects of type Variable
	/// </summary>	
    // QueryProcedureAttribute:
    [QueryProcedureAttribute("VariablesQuery", ProcedureName="sf_GetVariable")]
    [ToolboxItem(false)]
    public class VariablesQuery : Norrinex.ORMapper.Base.QueryProcedure<Variable>
	{
		public VariablesQuery() 
		{
		}
		// QueryConditionAttribute:
		[Norrinex.ORMapper.Base.StringValueAttribute(Length=50)]
        [Norrinex.ORMapper.Base.QueryConditionAttribute(QueryCondition.Equal, ConditionField="Application")]
		public virtual string Application
		{
			get { return _fld__Application; }
			set { _fld__Application = value; }
		}

		// QueryConditionAttribute:
		[Norrinex.ORMapper.Base.StringValueAttribute(Length=50)]
        [Norrinex.ORMapper.Base.QueryConditionAttribute(QueryCondition.Equal, ConditionField="Name", Optional=true)]
		public virtual string Name
		{
			// Name's condition carries Optional=true, while the Application condition above has no
			// such flag.
			get { return _fld__Name; }
			set { _fld__Name = value; }
		}

        protected override void nn_SaveQueryData(Norrinex.ORMapper.Base.OdbQuerySerialization serInfo)
        {
            base.nn_SaveQueryData(serInfo);

            // Each filter is passed as both current and original value, as a query keeps no
            // original copy of its conditions.
            serInfo.SetValue("Application", this, _fld__Application, _fld__Application, typeof(System.String));
            serInfo.SetValue("Name", this, _fld__Name, _fld__Name, typeof(System.String));
        }
        	
		/// <summary>
		/// For example GetResults("site", "Theme") sets Application "site" and Name "Theme" and
		/// loads the matches; Name may be passed as null since its condition is marked Optional.
		/// </summary>
		static public VariablesQuery GetResults(string p__Application, string p__Name)
		{
			VariablesQuery q = new VariablesQuery();

			q.Application = p__Application;
			q.Name = p__Name;			

			// LoadAll runs before the query is returned, so callers can read results without a
			// further call.
			q.LoadAll();
			return q;
		}

        private string _fld__Application;
        private string _fld__Name;
    }

	// QueryToolBoxItem:
    [System.ComponentModel.ToolboxItem(typeof(Norrinex.ORMapper.Base.Designer.QueryToolBoxItem))]
	public class VariablesQuery_TB : Norrinex.ORMapper.Base.Designer.Query
	{
		/// <summary>
		/// Returns the Type of the wrapped query
		/// </summary>
		/// <returns>Type of wrapped class</returns>
		public override System.Type ActualType()
		{
			// Designer toolbox entry for VariablesQuery; ActualType tells the designer which query
			// class it wraps.
			return typeof(VariablesQuery);
		}
	}
#pragma warning restore 1591
}
