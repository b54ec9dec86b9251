/*
 * Maps one row of sf_GC_Variables: a string Value stored under the pair Application and Name.
 * Variable implements the mapper's object interfaces itself. Each column is held twice, as a
 * current _fld__ copy and an original _org__ copy. Loading fills both copies, setters change only
 * the current one, and saving hands both to the serializer. Leaving a transaction either copies
 * the originals back (undo) or makes the current values the new originals (commit). Explicit
 * interface members forward to protected virtual nn_ hooks, which a subclass can override.
 */
using System;
using Norrinex.ORMapper.Base;
using System.ComponentModel;

namespace Telerik.Cms.Engine.PersistentObjects 
{


	#region Variable class

	[DataSource()]  
	[NObjectAttribute(ClassName="CmsEngVariable", TableName="sf_GC_Variables")]  
	public class Variable: IOdbClass, IOdbView, System.ComponentModel.INotifyPropertyChanged
	{
		// Connectivity support
		private OdbDataProvider nn_provider;
		/// <summary>
		/// Provider, cache, transaction and state are written only by OdbClassHelper calls through
		/// ref arguments, and are read back through the interface properties.
		/// </summary>
		private ObDataCache nn_cache;
		private Transaction nn_transaction;
		private OdbObjectStates nn_state;
		private string _fld__Application;
		private string _org__Application;
		private string _fld__Name;
		private string _org__Name;
		private string _fld__Value;
		private string _org__Value;    
    
		public Variable()
		{
			OdbClassHelper.ContructClass(this);
		}
    
		// Implementation of IOdbView
		OdbDataProvider IOdbView.Provider 
		{
			get 
			{
				return nn_provider;
			}
		}
    
		ObDataCache IOdbView.Cache 
		{
			get 
			{
				return nn_cache;
			}
		}
    
		OdbObjectStates IOdbClass.CurrentState 
		{
			get 
			{
				return nn_state;
			}
		}
    
		Transaction IOdbClass.CurrentTransaction 
		{
			get 
			{
				return nn_transaction;
			}
		}
    
		[StringValueAttribute(Length=50), NControlPropertyAttribute(NControlPropertyTypes.Key)]  
		public virtual string Application
		{
			get 
			{
				return _fld__Application;
			}
			set 
			{
				// Application and Name, the two key properties, go through CheckCPAssign, while
				// Value goes through CheckAssign.
				OdbClassHelper.CheckCPAssign(this, "Application", _fld__Application, value);
				_fld__Application = value;
				// The field is set before the event is raised, so handlers that read the property
				// see the new value.
				FirePropertyChanged(@"Application");
			}
		}
    
		[StringValueAttribute(Length=50), NControlPropertyAttribute(NControlPropertyTypes.Key, Ordinal=1)]  
		public virtual string Name
		{
			get 
			{
				return _fld__Name;
			}
			set 
			{
				OdbClassHelper.CheckCPAssign(this, "Name", _fld__Name, value);
				_fld__Name = value;
				FirePropertyChanged(@"Name");
			}
		}
    
		[StringValueAttribute(Length=256)]  
		public virtual string Value
		{
			get 
			{
				return _fld__Value;
			}
			set 
			{
				OdbClassHelper.CheckAssign(this, "Value", _fld__Value, value);
				_fld__Value = value;
				FirePropertyChanged(@"Value");
			}
		}
    
		/// <summary>
		/// A two-string key in a fixed order: Application first and Name second, as Keys returns
		/// them and the ObKey constructor reads them back.
		/// </summary>
		public class PrimaryKey : ObKey
		{
			private string f__Application;
			private string f__Name;
      
			public PrimaryKey(OdbDataProvider _provider, string p__Application, string p__Name) : base(_provider) 
			{
				this.f__Application = p__Application; this.f__Name = p__Name;
			} 
			public PrimaryKey(ObKey key) : base(key)
			{
				// Reads positions 0 and 1 of the other key, which must hold Application and Name
				// in that order.
				object[] keys = key.Keys();
				this.f__Application = (string)keys[0]; this.f__Name = (string)keys[1];
			}
			public PrimaryKey(OdbDataProvider _provider, DBNull _null) : base(_provider, _null)
			{ }
      
      /// <summary>
      /// The argument must be a PrimaryKey; any other ObKey type makes the cast throw.
      /// </summary>
      protected override bool KeysEqual(ObKey key)
			{ 
				return f__Application == ((PrimaryKey)key).f__Application && f__Name == ((PrimaryKey)key).f__Name;
			}
      protected override int KeysHash()
			{
				return AddHash(f__Application.GetHashCode(), f__Name.GetHashCode());
			}
      public override object[] Keys()
			{ 
				return new object[] { 
					f__Application, f__Name
				};
			}
		}
    
		ObKey IOdbClass.GetPrimaryKey()
		{
			// If either key part is null, for example on a new Variable whose Name is not set yet,
			// the key is built from DBNull instead of from the two strings.
			if ((_fld__Application == null || _fld__Name == null)) {
				return new PrimaryKey(nn_provider, DBNull.Value);
			}
			else {
				return new PrimaryKey(nn_provider, _fld__Application, _fld__Name);
			}
		}
    
		IOdbView IOdbView.LoadDSData(Norrinex.ORMapper.Base.OdbSerializationLoad serInfo)
		{
			OdbClassHelper.BeginLoadClass(this, serInfo);
			nn_LoadDSData(serInfo);
			// Loading runs BeginLoadClass, then reads the column values, then calls EndLoadClass,
			// which receives the four connectivity fields by ref and whose result is returned as
			// the loaded view.
			return OdbClassHelper.EndLoadClass(this, serInfo, ref nn_state, ref nn_transaction, ref nn_provider, ref nn_cache);
		}
    
		protected virtual void nn_LoadDSData(Norrinex.ORMapper.Base.OdbSerializationLoad serInfo)
		{
			_fld__Application = (string)serInfo.GetValue("Application", false);
			_org__Application = (string)serInfo.GetValue("Application", true);
			_fld__Name = (string)serInfo.GetValue("Name", false);
			_org__Name = (string)serInfo.GetValue("Name", true);
			_fld__Value = (string)serInfo.GetValue("Value", false);
			_org__Value = (string)serInfo.GetValue("Value", true);
		}
    
		void IOdbView.LoadedDSData(GroupLoader loader)
		{
			nn_LoadedDSData(loader);
		}
    
		protected virtual void nn_LoadedDSData(GroupLoader loader)
		{
		}

		void Norrinex.ORMapper.Base.IOdbView.SaveDSData(Norrinex.ORMapper.Base.OdbSerializationSave serInfo)
		{
			OdbClassHelper.SaveClass(this, serInfo);
			nn_SaveDSData(serInfo);
		}
    
		protected virtual void nn_SaveDSData(OdbSerializationSave serInfo)
		{
			serInfo.SetValue("Application", this, _fld__Application, _org__Application, typeof(System.String));
			serInfo.SetValue("Name", this, _fld__Name, _org__Name, typeof(System.String));
			serInfo.SetValue("Value", this, _fld__Value, _org__Value, typeof(System.String));
		}
    
		public virtual void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache)
		{
			// The originals are set to the current values before the object is registered, so a
			// later undo falls back to the values given at creation rather than to null.
			nn_committed();
			OdbClassHelper.CreateClass(this, tran, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
		}
    
		void IOdbClass.Undelete()
		{
			OdbClassHelper.UndeleteClass(this, ref nn_state);
		}
    
		void IOdbView.Attach(OdbDataProvider provider, ObDataCache cache)
		{
			OdbClassHelper.AttachProvider(this, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
		}
    
		public virtual void Delete()
		{
			// The nn_DeleteObject hook runs before DeleteClass changes the state.
			nn_DeleteObject();
			OdbClassHelper.DeleteClass(this, ref nn_state);
		}
    
		protected virtual void nn_DeleteObject()
		{
		}
    
		void IOdbClass.BeginCommit()
		{
			OdbClassHelper.VerifyClass(this);
			nn_verifyData();
		}
    
		protected virtual void nn_verifyData()
		{
			// The limits match the StringValueAttribute lengths. Null values pass, while a
			// 51-character Name throws LengthException("Name", 50) out of BeginCommit.
			if (Application != null)
			{
				if ((Application.Length > 50))
				{
					throw new LengthException("Application", 50);
				}
			}
			if (Name != null)
			{
				if ((Name.Length > 50))
				{
					throw new LengthException("Name", 50);
				}
			}
			if (Value != null)
			{
				if ((Value.Length > 256))
				{
					throw new LengthException("Value", 256);
				}
			}
		}
    
		void IOdbClass.Join(Norrinex.ORMapper.Base.Transaction tran)
		{
			OdbClassHelper.JoinTransaction(this, tran, ref nn_transaction, ref nn_state);
		}
    
		void IOdbClass.Leave(Norrinex.ORMapper.Base.Transaction tran, bool undo)
		{
			OdbClassHelper.LeaveTransaction(this, tran, undo, ref nn_transaction, ref nn_state);
			// The transaction is left first. Then undo copies the originals back into the current
			// fields, while commit copies the current values over the originals.
			if (undo)
				nn_undo();
			else
				nn_committed();
		}
    
		protected virtual void nn_undo()
		{
			_fld__Application = _org__Application;
			_fld__Name = _org__Name;
			_fld__Value = _org__Value;
		}
    
		protected virtual void nn_committed()
		{
			_org__Application = _fld__Application;
			_org__Name = _fld__Name;
			_org__Value = _fld__Value;
		}
    
		ObKey IOdbClass.GetForeignKey(int index)
		{
			return nn_GetForeignKey(index);
		}
    
		ObKey IOdbClass.GetForeignKey(Type keyType)
		{
			return nn_GetForeignKey(keyType);
		}
    
		protected virtual ObKey nn_GetForeignKey(int index)
		{
			// Variable has no foreign keys, so both lookups return null.
			return null;
		}
    
		protected virtual ObKey nn_GetForeignKey(Type keyType)
		{
			return null;
		}
    
		public event PropertyChangedEventHandler PropertyChanged;
    
		public virtual void FirePropertyChanged(string propertyName)
		{
			// Raising the event is left to OdbClassHelper, which is given the handler list, the
			// sender and the property name.
			OdbClassHelper.PropertyChanged(PropertyChanged, this, propertyName);
		}
	}
    
  #endregion  
}
