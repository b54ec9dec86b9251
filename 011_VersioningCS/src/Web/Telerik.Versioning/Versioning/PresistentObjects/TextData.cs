/*
 * Persists one versioned string value with its System.TypeCode as a row of the mapped table, keyed
 * by Application, ItemID, Version and Key, and linked to a parent VersionItem through the first
 * three of those parts. Each persisted property keeps a current field and an original field;
 * setters validate through OdbClassHelper, raise PropertyChanged, and for the parent-link parts
 * unresolve the cached Parent and refresh its foreign key. Loading fills both fields from serInfo,
 * saving writes both back, and leaving a transaction either restores the originals (undo) or makes
 * the current values the new originals (commit). BeginCommit enforces the 50-character limits on
 * Application and Key.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Norrinex.ORMapper.Base;

namespace Telerik.Versioning.PresistentObjects
{
	/// <summary>
	/// Data descriptor for base types
	/// </summary>
	[NObject(TableName="sf_VrsTxtData")]
	[DataSource()]
	public class TextData : IVersionData, IOdbClass, IOdbView, INotifyPropertyChanged
	{
		/// <summary>
		/// Provider, cache, transaction and state are written only by OdbClassHelper through ref
		/// parameters in Create, Attach, EndLoadClass, Join, Leave, Undelete and Delete; the
		/// explicit interface properties below expose them read-only.
		/// </summary>
		private OdbDataProvider nn_provider;
		private ObDataCache nn_cache;
		private Transaction nn_transaction;
		private OdbObjectStates nn_state;

		/// <summary>
		/// Reads and writes the same string as DataImpl; the setter casts to String, so a
		/// non-string value throws InvalidCastException, while null is stored as null.
		/// </summary>
		public object Data
		{
			get
			{
				return DataImpl;
			}
			set
			{
				DataImpl = (String)value;
			}
		}

		/// <summary>
		/// Copies Application, Key, DataImpl and TypeCode but not ItemID or Version, so the copy
		/// keeps an empty Guid and Version 0, and its Parent getter resolves to null until those
		/// are set.
		/// </summary>
		public IVersionData Copy()
		{
			TextData copy = new TextData();

			copy.Application = Application;
			copy.Key = Key;
			copy.DataImpl = DataImpl;
			copy.TypeCode = TypeCode;

			return copy;
		}

		public  TextData()
		{
			OdbClassHelper.ContructClass(this);
		}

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

		/// <summary>
		/// The _org__ field holds the value as of the last load or commit; both fields go to
		/// serInfo on save, and nn_undo copies the _org__ value back.
		/// </summary>
		private string _fld__Application;
		private string _org__Application;
		[StringValue(Length = 50)]
		[NControlProperty(NControlPropertyTypes.PrimaryKey)]
		public virtual string Application
		{
			set
			{
				// Application is part of both the primary key and the Parent link, so after the
				// assignment and notification the cached Parent is dropped and the foreign key is
				// refreshed to match.
				OdbClassHelper.CheckCPAssign(this, "Application", _fld__Application, value);
				_fld__Application = value;
				FirePropertyChanged("Application");
				_fld__Parent.Unresolve();
			OdbClassHelper.UpdateFK(this, typeof(FK__Parent));
			}
			get
			{
				return _fld__Application;
			}
		}

		private System.Guid _fld__ItemID;
		private System.Guid _org__ItemID;
		[GuidValue()]
		[NControlProperty(NControlPropertyTypes.PrimaryKey, Ordinal = 1)]
		public virtual System.Guid ItemID
		{
			set
			{
				OdbClassHelper.CheckCPAssign(this, "ItemID", _fld__ItemID, value);
				_fld__ItemID = value;
				FirePropertyChanged("ItemID");
				_fld__Parent.Unresolve();
			OdbClassHelper.UpdateFK(this, typeof(FK__Parent));
			}
			get
			{
				return _fld__ItemID;
			}
		}

		private int _fld__Version;
		private int _org__Version;
		[IntegerValue()]
		[NControlProperty(NControlPropertyTypes.PrimaryKey, Ordinal = 2)]
		public virtual int Version
		{
			set
			{
				OdbClassHelper.CheckCPAssign(this, "Version", _fld__Version, value);
				_fld__Version = value;
				FirePropertyChanged("Version");
				_fld__Parent.Unresolve();
			OdbClassHelper.UpdateFK(this, typeof(FK__Parent));
			}
			get
			{
				return _fld__Version;
			}
		}

		/// <summary>
		/// Key belongs to the primary key only, not to the Parent link, so unlike the three setters
		/// above it leaves Parent and the foreign key untouched.
		/// </summary>
		private string _fld__Key;
		private string _org__Key;
		[StringValue(Length = 50, FieldName="KeyValue")]
		[NControlProperty(NControlPropertyTypes.PrimaryKey, Ordinal = 3)]
		public virtual string Key
		{
			set
			{
				OdbClassHelper.CheckCPAssign(this, "Key", _fld__Key, value);
				_fld__Key = value;
				FirePropertyChanged("Key");
			}
			get
			{
				return _fld__Key;
			}
		}

		private LinkToValue<VersionItem> _fld__Parent;
		[LinkTo(LinkFields="Application,ItemID,Version", Indexed=true, Constraint=ConstraintModes.None)]
		public virtual VersionItem Parent
		{
			set
			{
				// The link is stored only as the three key fields; assigning through the property
				// setters makes each one unresolve Parent and update FK__Parent, once per field.
				OdbClassHelper.CheckLinkAssign(this, "Parent", _fld__Parent, value);
				if(value == null)
				{
					Application = null;
					ItemID = default(Guid);
					Version = 0;
				}
				else
				{
					// Takes the parent's primary-key values by position, which must be
					// Application, ItemID, Version in that order.
					object[] keyValues = ((IOdbClass)value).GetPrimaryKey().Keys();
					Application = (string)keyValues[0];
					ItemID = (Guid)keyValues[1];
					Version = (int)keyValues[2];
				}
			}
			get
			{
				// Any unset part means no parent: for example Application "app", a real ItemID and
				// Version 0 resolve to null, so a parent with Version 0 cannot be reached through
				// this link.
				if(_fld__Application == null || _fld__ItemID == default(Guid) || _fld__Version == 0)
				{
					_fld__Parent.ResolveNull();
				}
				else
				{
					_fld__Parent.Resolve(new VersionItem.PrimaryKey(((IOdbView)this).Provider, _fld__Application, _fld__ItemID, _fld__Version), this);
				}
				return _fld__Parent.Value;
			}
		}

		/// <summary>
		/// Holds the payload exposed through Data; it uses CheckAssign rather than CheckCPAssign
		/// because it is not a key part, and it has no length check in nn_verifyData.
		/// </summary>
		private string _fld__DataImpl;
		private string _org__DataImpl;
		[StringValue()]
		private string DataImpl
		{
			set
			{
				OdbClassHelper.CheckAssign(this, "DataImpl", _fld__DataImpl, value);
				_fld__DataImpl = value;
				FirePropertyChanged("DataImpl");
			}
			get
			{
				return _fld__DataImpl;
			}
		}

		private System.TypeCode _fld__TypeCode;
		private System.TypeCode _org__TypeCode;
		[EnumValue()]
		public virtual System.TypeCode TypeCode
		{
			set
			{
				OdbClassHelper.CheckAssign(this, "TypeCode", _fld__TypeCode, value);
				_fld__TypeCode = value;
				FirePropertyChanged("TypeCode");
			}
			get
			{
				return _fld__TypeCode;
			}
		}

		/// <summary>
		/// The public event forwards to this private one, and its add and remove accessors are
		/// Synchronized, so concurrent subscriptions on one instance are serialized.
		/// </summary>
		private event PropertyChangedEventHandler PropertyChangedEvent;

		public event PropertyChangedEventHandler PropertyChanged
		{
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			add{PropertyChangedEvent += value;}
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			remove{PropertyChangedEvent -= value;}
		}

		public virtual void FirePropertyChanged(string propertyName)
		{
			OdbClassHelper.PropertyChanged(PropertyChangedEvent, this, propertyName);
		}

		ObKey IOdbClass.GetPrimaryKey()
		{
			// Returns a DBNull key when any of the four parts is unset, e.g. Key null or Version
			// 0, even if the other parts hold values.
			if(_fld__Application == null || _fld__ItemID == default(System.Guid) || _fld__Version == 0 || _fld__Key == null)
				return new PrimaryKey(nn_provider, System.DBNull.Value);

			else
				return new TextData.PrimaryKey(nn_provider, 
					_fld__Application, 
					_fld__ItemID, 
					_fld__Version, 
					_fld__Key );

		}


		IOdbView IOdbView.LoadDSData(OdbSerializationLoad serInfo)
		{
			// Order matters: columns are copied between BeginLoadClass and EndLoadClass, and only
			// EndLoadClass assigns state, transaction, provider and cache through ref.
			OdbClassHelper.BeginLoadClass(this, serInfo);

			nn_LoadDSData(serInfo);

			return OdbClassHelper.EndLoadClass(this, serInfo, ref nn_state, ref nn_transaction, ref nn_provider, ref nn_cache);
		}

		/// <summary>
		/// Each column is read twice, with false for the current value and true for the original;
		/// the Key property is stored in the KeyValue column.
		/// </summary>
		protected virtual void nn_LoadDSData(OdbSerializationLoad serInfo)
		{
			// _fld__Application
			this._fld__Application = (String)serInfo.GetValue("Application", false);
			this._org__Application = (String)serInfo.GetValue("Application", true);

			// _fld__ItemID
			this._fld__ItemID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ItemID", false));
			this._org__ItemID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ItemID", true));

			// _fld__Version
			this._fld__Version = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("Version", false));
			this._org__Version = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("Version", true));

			// _fld__Key
			this._fld__Key = (String)serInfo.GetValue("KeyValue", false);
			this._org__Key = (String)serInfo.GetValue("KeyValue", true);

			// _fld__Parent
			this._fld__Parent.Unresolve();

			// _fld__DataImpl
			this._fld__DataImpl = (String)serInfo.GetValue("DataImpl", false);
			this._org__DataImpl = (String)serInfo.GetValue("DataImpl", true);

			// _fld__TypeCode
			this._fld__TypeCode = (System.TypeCode)EnumValueAttribute.ValueFromDS(serInfo.GetValue("TypeCode", false));
			this._org__TypeCode = (System.TypeCode)EnumValueAttribute.ValueFromDS(serInfo.GetValue("TypeCode", true));

		}

		void IOdbView.LoadedDSData(GroupLoader loader)
		{
			nn_LoadedDSData(loader);
		}

		protected virtual void nn_LoadedDSData(GroupLoader loader)
		{
			// When the group loader covers this link, reading Parent runs its getter, which
			// resolves the parent ahead of first use.
			if(LinkToAttribute.LoadedInGroup(loader, null))
			{
				LinkToAttribute.PreloadLink(Parent);
			}


		}

		void IOdbView.SaveDSData(OdbSerializationSave serInfo)
		{
			// The helper runs before the columns are written through nn_SaveDSData.
			OdbClassHelper.SaveClass(this, serInfo);

			nn_SaveDSData(serInfo);

		}

		protected virtual void nn_SaveDSData(OdbSerializationSave serInfo)
		{
			// _fld__Application
			serInfo.SetValue("Application", this, this._fld__Application, this._org__Application, typeof(string));

			// _fld__ItemID
			serInfo.SetValue("ItemID", this, GuidValueAttribute.ValueToDS(this._fld__ItemID), GuidValueAttribute.ValueToDS(this._org__ItemID), typeof(System.Guid));

			// _fld__Version
			serInfo.SetValue("Version", this, IntegerValueAttribute.ValueToDS(this._fld__Version), IntegerValueAttribute.ValueToDS(this._org__Version), typeof(int));

			// _fld__Key
			serInfo.SetValue("KeyValue", this, this._fld__Key, this._org__Key, typeof(string));

			// _fld__DataImpl
			serInfo.SetValue("DataImpl", this, this._fld__DataImpl, this._org__DataImpl, typeof(string));

			// _fld__TypeCode
			serInfo.SetValue("TypeCode", this, (int)this._fld__TypeCode, (int)this._org__TypeCode, typeof(int));

		}

		public virtual void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache)
		{
			// Marking the current values as originals first means a freshly built object registers
			// with no pending differences.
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
			// Subclasses can override nn_DeleteObject to act before the helper changes the state;
			// here it does nothing.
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
			// Null Application or Key passes; a 51-character value throws LengthException,
			// matching the StringValue(Length = 50) mapping.
			if(Application != null)
			{
				if(Application.Length > 50)
				{
					throw new LengthException("Application", 50); 
				}
			}
			if(Key != null)
			{
				if(Key.Length > 50)
				{
					throw new LengthException("Key", 50); 
				}
			}
		}

		void IOdbClass.Join(Transaction tran)
		{
			OdbClassHelper.JoinTransaction(this, tran, ref nn_transaction, ref nn_state);
		}

		void IOdbClass.Leave(Transaction tran, bool undo)
		{
			OdbClassHelper.LeaveTransaction(this, tran, undo, ref nn_transaction, ref nn_state);
			
			// undo rolls the fields back to the last committed values; otherwise the current
			// values become the new baseline for the next transaction.
			if(undo)
			{
				nn_undo();
			}
			else
			{
				nn_committed();
			}
		}

		/// <summary>
		/// Restores fields directly without raising PropertyChanged or calling UpdateFK; Parent is
		/// unresolved because the key parts it depends on may have changed.
		/// </summary>
		protected virtual void nn_undo()
		{
			// _fld__Application
			_fld__Application = _org__Application;

			// _fld__ItemID
			_fld__ItemID = _org__ItemID;

			// _fld__Version
			_fld__Version = _org__Version;

			// _fld__Key
			_fld__Key = _org__Key;

			// _fld__Parent
			_fld__Parent.Unresolve();

			// _fld__DataImpl
			_fld__DataImpl = _org__DataImpl;

			// _fld__TypeCode
			_fld__TypeCode = _org__TypeCode;

		}

		/// <summary>
		/// Parent has no original copy because it is derived from Application, ItemID and Version.
		/// </summary>
		protected virtual void nn_committed()
		{
			// _fld__Application
			_org__Application = _fld__Application;

			// _fld__ItemID
			_org__ItemID = _fld__ItemID;

			// _fld__Version
			_org__Version = _fld__Version;

			// _fld__Key
			_org__Key = _fld__Key;

			// _fld__DataImpl
			_org__DataImpl = _fld__DataImpl;

			// _fld__TypeCode
			_org__TypeCode = _fld__TypeCode;

		}

		ObKey IOdbClass.GetForeignKey(int index)
		{
			return nn_GetForeignKey(index);
		}

		ObKey IOdbClass.GetForeignKey(System.Type keyType)
		{
			return nn_GetForeignKey(keyType);
		}

		protected virtual ObKey nn_GetForeignKey(int index)
		{
			// Index 0 is the only foreign key, FK__Parent; any other index returns null, and an
			// unset link part gives a DBNull key.
			if(index == 0)
				if(_fld__Application == null || _fld__ItemID == default(System.Guid) || _fld__Version == 0)
					return new FK__Parent((this as IOdbView).Provider, System.DBNull.Value);

				else
					return new FK__Parent((this as IOdbView).Provider, 
						_fld__Application, 
						_fld__ItemID, 
						_fld__Version);
			return null;
		}

		protected virtual ObKey nn_GetForeignKey(Type keyType)
		{
			// Same result as the index overload, selected by key type; other types return null.
			if(keyType == typeof(FK__Parent))
				if(_fld__Application == null || _fld__ItemID == default(System.Guid) || _fld__Version == 0)
					return new FK__Parent((this as IOdbView).Provider, System.DBNull.Value);

				else
					return new FK__Parent((this as IOdbView).Provider, 
						_fld__Application, 
						_fld__ItemID, 
						_fld__Version);
			return null;
		}

		/// <summary>
		/// Four-part key in the column order Application, ItemID, Version, Key; equality and
		/// hashing use all four, and Keys returns them in that order.
		/// </summary>
		public class PrimaryKey : ObKey
		{
			private string f__Application;
			private Guid f__ItemID;
			private int f__Version;
			private string f__Key;

			public PrimaryKey(OdbDataProvider _provider, 
				string p__Application, 
				Guid p__ItemID, 
				int p__Version, 
				string p__Key) : base(_provider)
			{
				f__Application = p__Application;
				f__ItemID = p__ItemID;
				f__Version = p__Version;
				f__Key = p__Key;
			}

			public PrimaryKey(ObKey key) : base(key)
			{
				// Expects the source key's values in the same order as Keys below; the casts throw
				// if a position holds another type.
				object[] keyValues = key.Keys();
				f__Application = (string)keyValues[0];
				f__ItemID = (Guid)keyValues[1];
				f__Version = (int)keyValues[2];
				f__Key = (string)keyValues[3];
			}

			public PrimaryKey(OdbDataProvider _provider, System.DBNull _null) : base(_provider, _null)
			{
			}

			protected override bool KeysEqual(ObKey key)
			{
				return  f__Application == ((PrimaryKey)key).f__Application && f__ItemID == ((PrimaryKey)key).f__ItemID && f__Version == ((PrimaryKey)key).f__Version && f__Key == ((PrimaryKey)key).f__Key;
			}

			protected override int KeysHash() 
			{
				// Combines the four part hashes left to right with AddHash, so the order of the
				// parts changes the result.
				return AddHash(AddHash(AddHash(f__Application.GetHashCode(), f__ItemID.GetHashCode()), f__Version.GetHashCode()), f__Key.GetHashCode());
			}

			public override object[] Keys()
			{
				return new object[]{f__Application, f__ItemID, f__Version, f__Key};
			}
		}

		/// <summary>
		/// Three-part key matching the positions of VersionItem's primary key, as the Parent setter
		/// reads them.
		/// </summary>
		public class FK__Parent : ObKey
		{
			private string f__Application;
			private Guid f__ItemID;
			private int f__Version;

			public FK__Parent(OdbDataProvider _provider, string p__Application, Guid p__ItemID, int p__Version) : base(_provider)
			{
				f__Application = p__Application;
				f__ItemID = p__ItemID;
				f__Version = p__Version;
			}

			public FK__Parent(ObKey key) : base(key)
			{
				object[] keyValues = key.Keys();
				f__Application = (string)keyValues[0];
				f__ItemID = (Guid)keyValues[1];
				f__Version = (int)keyValues[2];
			}

			public FK__Parent(OdbDataProvider _provider, System.DBNull _null) : base(_provider, _null)
			{
			}

			protected override bool KeysEqual(ObKey key)
			{
				// Compares Application, ItemID and Version only; the Key part plays no role in the
				// parent link.
				return  f__Application == ((FK__Parent)key).f__Application && f__ItemID == ((FK__Parent)key).f__ItemID && f__Version == ((FK__Parent)key).f__Version;
			}

			protected override int KeysHash() 
			{
				return AddHash(AddHash(f__Application.GetHashCode(), f__ItemID.GetHashCode()), f__Version.GetHashCode());
			}

			public override object[] Keys()
			{
				return new object[]{f__Application, f__ItemID, f__Version};
			}
		}

	}
}
