/*
 * Persists a byte array as a row of table sf_VrsBinData, keyed by Application, ItemID, Version and
 * Key and linked to a parent VersionItem through the first three of those. Each persistent value
 * has a current (_fld__) field and an original (_org__) field. Loading fills both, saving hands
 * both to the serializer, and leaving a transaction either copies the originals back (undo) or
 * copies the current values over them (commit). Setters run an OdbClassHelper check, assign, then
 * raise PropertyChanged. The nested PrimaryKey and FK__Parent classes carry the four-part and
 * three-part keys with matching equality, hashing and key arrays.
 */
using System;
using System.Data;
using Norrinex.ORMapper.Impl;
using Norrinex.ORMapper.Base;
using Telerik.Versioning;

namespace Telerik.Versioning.PresistentObjects
{
#pragma warning disable 1591,1572,1571
	
	[DataSource()]
	[NObject(TableName = "sf_VrsBinData")]
	public class BinaryData: IVersionData, IOdbClass, IOdbView, System.ComponentModel.INotifyPropertyChanged
	{
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		
		#region Not presistent members

        /// <summary>
        /// Untyped view of DataImpl for IVersionData. The setter casts to byte[], so any other
        /// non-null object throws InvalidCastException. Writes go through DataImpl's setter, so the
        /// assignment check and change notification still apply.
        /// </summary>
        public object Data
        {
            get { return DataImpl; }
            set { DataImpl = (byte[])value; }
        }

        /// <summary>
        /// Copies only Application, Key, DataImpl and Serialized. ItemID and Version stay at
        /// Guid.Empty and 0, so the copy has no Parent and a null primary key until they are set.
        /// The byte array reference is shared between both instances, not cloned.
        /// </summary>
        public IVersionData Copy()
        {
            BinaryData tmp = new BinaryData();

            tmp.Application = Application;
            tmp.Key = Key;
            tmp.DataImpl = DataImpl;
            tmp.Serialized = Serialized;

            return tmp;
        }


		#endregion Not presistent members

		#region abstract methods
		public BinaryData()
		{			
			// The constructor's only work is handing the new instance to
			// OdbClassHelper.ContructClass before any property is assigned.
			OdbClassHelper.ContructClass(this);
		}

		#region IOdbClass implementation
		/// <summary>
		/// The provider, cache, transaction and state are written only by being passed by ref into
		/// OdbClassHelper calls (load, create, attach, join, leave). They are read back through the
		/// explicit interface properties below.
		/// </summary>
		private OdbDataProvider nn_provider;
		private ObDataCache  nn_cache;
		private Transaction nn_transaction;
		private OdbObjectStates nn_state;

		OdbDataProvider IOdbView.Provider { get { return nn_provider; } }
		ObDataCache IOdbView.Cache { get { return nn_cache; } }
		OdbObjectStates IOdbClass.CurrentState { get { return nn_state; } }
		Transaction IOdbClass.CurrentTransaction { get { return nn_transaction; } }
		#endregion IOdbClass implementation

		#region Persistent members with default impl.
		//
		// Persistent members with default impl.
		// Don't change these methods
		//
		private string	_fld__Application;
		/// <summary>
		/// Original value as of the last load or commit. It is restored into the current field on
		/// undo and sent alongside it when saving.
		/// </summary>
		private string	_org__Application;
		[StringValue(Length=50)]
		[NControlProperty(NControlPropertyTypes.PrimaryKey)]
		public virtual string Application
		{
			get { return _fld__Application; }
			set
			{ 
				// Application, ItemID and Version are the parent link fields. Each setter checks,
				// assigns, notifies, then unresolves the cached Parent so the next read
				// re-resolves with the new key, and refreshes the FK__Parent foreign key.
				OdbClassHelper.CheckCPAssign(this, "Application", _fld__Application, value);
				_fld__Application = value;
				FirePropertyChanged("Application");
				_fld__Parent.Unresolve();
				OdbClassHelper.UpdateFK(this, typeof(FK__Parent));
			}
		}

		private Guid	_fld__ItemID;
		private Guid	_org__ItemID;
		[GuidValue()]
		[NControlProperty(NControlPropertyTypes.PrimaryKey, Ordinal = 1)]
		public virtual Guid ItemID
		{
			get { return _fld__ItemID; }
			set
			{ 
				OdbClassHelper.CheckCPAssign(this, "ItemID", _fld__ItemID, value);
				_fld__ItemID = value;
				FirePropertyChanged("ItemID");
				_fld__Parent.Unresolve();
				OdbClassHelper.UpdateFK(this, typeof(FK__Parent));
			}
		}

		private int	_fld__Version;
		private int	_org__Version;
		[IntegerValue()]
		[NControlProperty(NControlPropertyTypes.PrimaryKey, Ordinal = 2)]
		public virtual int Version
		{
			get { return _fld__Version; }
			set
			{ 
				OdbClassHelper.CheckCPAssign(this, "Version", _fld__Version, value);
				_fld__Version = value;
				FirePropertyChanged("Version");
				_fld__Parent.Unresolve();
				OdbClassHelper.UpdateFK(this, typeof(FK__Parent));
			}
		}

		private string	_fld__Key;
		private string	_org__Key;
		/// <summary>
		/// Stored under column KeyValue, and that column name is the one used by load and save. Key
		/// is not a link field, so its setter leaves Parent alone.
		/// </summary>
		[StringValue(Length = 50, FieldName="KeyValue")]
		[NControlProperty(NControlPropertyTypes.PrimaryKey, Ordinal = 3)]
		public virtual string Key
		{
			get { return _fld__Key; }
			set
			{ 
				OdbClassHelper.CheckCPAssign(this, "Key", _fld__Key, value);
				_fld__Key = value;
				FirePropertyChanged("Key");
			}
		}

		private LinkToValue<VersionItem>	_fld__Parent;
		[LinkTo(LinkFields = "Application,ItemID,Version", Indexed = true, Constraint = ConstraintModes.Restricted)]
		public virtual VersionItem Parent
		{
			get
			{
				// Any unset link part counts as no parent: a null Application, an empty Guid or
				// Version 0. For example, Application "a" with a valid ItemID but Version 0
				// resolves to null instead of querying VersionItem.
				if (_fld__Application == null || _fld__ItemID == default(Guid) || _fld__Version == 0)
				{
					_fld__Parent.ResolveNull();
				}
				else
				{
					_fld__Parent.Resolve(new VersionItem.PrimaryKey(((IOdbView)this).Provider, _fld__Application, _fld__ItemID, _fld__Version), this);
				}
				return _fld__Parent.Value;
			}
			set
			{
				OdbClassHelper.CheckLinkAssign(this, "Parent", _fld__Parent, value);
				// Clearing the parent resets all three link fields through their setters, so three
				// change notifications and three FK refreshes follow.
				if (value == null)
				{
					Application = null;
					ItemID = default(Guid);
					Version = 0;
				}
				else
				{
					// Assumes the parent's key array is ordered Application, ItemID, Version, as
					// the casts require. A key of another shape throws on cast.
					object[] keys = ((IOdbClass)value).GetPrimaryKey().Keys();
					Application = (string)keys[0];
					ItemID = (Guid)keys[1];
					Version = (int)keys[2];
				}
			}
		}

		private Byte[]	_fld__DataImpl;
		private Byte[]	_org__DataImpl;
		[BinaryValue()]
		private Byte[] DataImpl
		{
			get { return _fld__DataImpl; }
			set
			{ 
				OdbClassHelper.CheckAssign(this, "DataImpl", _fld__DataImpl, value);
				_fld__DataImpl = value;
				FirePropertyChanged("DataImpl");
			}
		}

		private bool	_fld__Serialized;
		private bool	_org__Serialized;
		[BooleanValue()]
		public virtual bool Serialized
		{
			get { return _fld__Serialized; }
			set
			{ 
				OdbClassHelper.CheckAssign(this, "Serialized", _fld__Serialized, value);
				_fld__Serialized = value;
				FirePropertyChanged("Serialized");
			}
		}

		#endregion Persistent members with default impl.



		//
		// INotifyPropertyChanged implementation with Events
		//
		public virtual void FirePropertyChanged(string propertyName)
		{
			// Passes the event delegate, which is null while nobody subscribes, to the helper
			// together with this instance and the property name.
			OdbClassHelper.PropertyChanged(PropertyChanged, this, propertyName);
		}

		#region "Primary Key Class"
		public class PrimaryKey: ObKey
		{
			private string f__Application;
			private Guid f__ItemID;
			private int f__Version;
			private string f__Key;
			public PrimaryKey(OdbDataProvider _provider, string p__Application, Guid p__ItemID, int p__Version, string p__Key)
				: base(_provider)
			{
					f__Application = p__Application;
					f__ItemID = p__ItemID;
					f__Version = p__Version;
					f__Key = p__Key;
			}
			/// <summary>
			/// Reads the key array by position 0 to 3, the same order Keys() writes, so building a
			/// PrimaryKey from another key's Keys() keeps every field.
			/// </summary>
			public PrimaryKey(ObKey key)
				: base(key)
			{
					object[] keys = key.Keys();
					f__Application = (string)keys[0];
					f__ItemID = (Guid)keys[1];
					f__Version = (int)keys[2];
					f__Key = (string)keys[3];
			}
			/// <summary>
			/// Represents the null key, returned by GetPrimaryKey when any key part is unset.
			/// </summary>
			public PrimaryKey(OdbDataProvider _provider, DBNull _null) : base(_provider, _null) {}

			protected override bool KeysEqual(ObKey key)
			{
				return f__Application == ((PrimaryKey)key).f__Application &&
					f__ItemID == ((PrimaryKey)key).f__ItemID &&
					f__Version == ((PrimaryKey)key).f__Version &&
					f__Key == ((PrimaryKey)key).f__Key;
			}

			protected override int KeysHash()
			{
				// Folds the hashes left to right: Application with ItemID, that result with
				// Version, then with Key.
				return AddHash(AddHash(AddHash(f__Application.GetHashCode(), f__ItemID.GetHashCode()), f__Version.GetHashCode()), f__Key.GetHashCode());
			}

			public override object[] Keys()
			{
				object[] o = new object[4];
				o[0] = f__Application;
				o[1] = f__ItemID;
				o[2] = f__Version;
				o[3] = f__Key;
				return o;
			}
		}
		#endregion


		#region Foreign Keys for link properties
		/// <summary>
		/// The three-part key of the Parent link, in the same order as LinkFields
		/// "Application,ItemID,Version".
		/// </summary>
		public class FK__Parent: ObKey
		{
			private string f__Application;
			private Guid f__ItemID;
			private int f__Version;

			public FK__Parent(OdbDataProvider _provider, string p__Application, Guid p__ItemID, int p__Version)
				: base(_provider)
			{
				f__Application = p__Application;
				f__ItemID = p__ItemID;
				f__Version = p__Version;
			}
			public FK__Parent(ObKey key)
				: base(key)
			{
				object[] keys = key.Keys();
				f__Application = (string)keys[0];
				f__ItemID = (Guid)keys[1];
				f__Version = (int)keys[2];
			}
			public FK__Parent(OdbDataProvider _provider, DBNull _null) : base(_provider, _null) {}

			protected override bool KeysEqual(ObKey key)
			{
				return f__Application == ((FK__Parent)key).f__Application
					&& f__ItemID == ((FK__Parent)key).f__ItemID
					&& f__Version == ((FK__Parent)key).f__Version;
			}

			protected override int KeysHash()
			{
				return AddHash(AddHash(f__Application.GetHashCode(), f__ItemID.GetHashCode()), f__Version.GetHashCode());
			}

			public override object[] Keys()
			{
				object[] o = new object[3];
				o[0] = f__Application;
				o[1] = f__ItemID;
				o[2] = f__Version;
				return o;
			}
		}
		#endregion

		#endregion abstract methods

		#region IOdbClass/IOdbView implementation
		ObKey IOdbClass.GetPrimaryKey()
		{
			// A null Key also makes the primary key null, unlike the Parent check, which ignores
			// Key.
			if (
				(_fld__Application == null) ||
				(_fld__ItemID == default(Guid)) ||
				(_fld__Version == 0) ||
				(_fld__Key == null)
			)
			{
				return new PrimaryKey(nn_provider, DBNull.Value);
			}

			return new PrimaryKey(nn_provider, _fld__Application, _fld__ItemID, _fld__Version, _fld__Key);
		}

		IOdbView IOdbView.LoadDSData(OdbSerializationLoad serInfo)
		{
			// Order matters: BeginLoadClass first, then the fields, then EndLoadClass, which
			// receives the state fields by ref and returns the view.
			OdbClassHelper.BeginLoadClass(this, serInfo);
			nn_LoadDSData(serInfo);
			return OdbClassHelper.EndLoadClass(this, serInfo, ref nn_state, ref nn_transaction, ref nn_provider, ref nn_cache);
		}

		protected virtual void nn_LoadDSData(OdbSerializationLoad serInfo)
		{
			// Fields are filled directly, bypassing the setters, so loading raises no
			// notifications and runs no assign checks. The second GetValue argument picks the
			// current (false) or original (true) value.
			_fld__Application =  (string)serInfo.GetValue("Application", false);
			_org__Application =  (string)serInfo.GetValue("Application", true);
			_fld__ItemID =  GuidValueAttribute.ValueFromDS(serInfo.GetValue("ItemID", false));
			_org__ItemID =  GuidValueAttribute.ValueFromDS(serInfo.GetValue("ItemID", true));
			_fld__Version =  IntegerValueAttribute.ValueFromDS(serInfo.GetValue("Version", false));
			_org__Version =  IntegerValueAttribute.ValueFromDS(serInfo.GetValue("Version", true));
			_fld__Key =  (string)serInfo.GetValue("KeyValue", false);
			_org__Key =  (string)serInfo.GetValue("KeyValue", true);
			// The key fields were just replaced, so any cached Parent is dropped.
			_fld__Parent.Unresolve();
			_fld__DataImpl =  (Byte[])serInfo.GetValue("DataImpl", false);
			_org__DataImpl =  (Byte[])serInfo.GetValue("DataImpl", true);
			_fld__Serialized =  BooleanValueAttribute.ValueFromDS(serInfo.GetValue("Serialized", false));
			_org__Serialized =  BooleanValueAttribute.ValueFromDS(serInfo.GetValue("Serialized", true));
		}

		void IOdbView.LoadedDSData(GroupLoader loader)
		{
			nn_LoadedDSData(loader);
		}

		protected virtual void nn_LoadedDSData(GroupLoader loader)
		{
			// Reading this.Parent resolves the link before it is passed on for preloading.
			if (LinkToAttribute.LoadedInGroup(loader, null))
			{
				LinkToAttribute.PreloadLink(this.Parent);
			}
		}

		void IOdbView.SaveDSData(OdbSerializationSave serInfo)
		{
			// Each column is written with both its current and original value. Guid, int and bool
			// go through the attribute converters, mirroring the ValueFromDS calls on load.
			OdbClassHelper.SaveClass(this, serInfo);
			nn_SaveDSData(serInfo);
		}

		protected virtual void nn_SaveDSData(OdbSerializationSave serInfo)
		{
			serInfo.SetValue("Application",  this, _fld__Application, _org__Application, typeof(string));
			serInfo.SetValue("ItemID",  this, GuidValueAttribute.ValueToDS(_fld__ItemID), GuidValueAttribute.ValueToDS(_org__ItemID), typeof(Guid));
			serInfo.SetValue("Version",  this, IntegerValueAttribute.ValueToDS(_fld__Version), IntegerValueAttribute.ValueToDS(_org__Version), typeof(int));
			serInfo.SetValue("KeyValue",  this, _fld__Key, _org__Key, typeof(string));
			serInfo.SetValue("DataImpl",  this, _fld__DataImpl, _org__DataImpl, typeof(Byte[]));
			serInfo.SetValue("Serialized",  this, BooleanValueAttribute.SaveAsBool(_fld__Serialized), BooleanValueAttribute.SaveAsBool(_org__Serialized), typeof(bool));
		}

		public virtual void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache)
		{
			// Snapshots the current values as originals before creation, so a later undo returns
			// to the created values rather than to defaults.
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
			// nn_DeleteObject is an empty, overridable hook that runs before the helper marks the
			// object deleted.
			nn_DeleteObject();
			OdbClassHelper.DeleteClass(this, ref nn_state);
		}

		protected virtual void nn_DeleteObject()
		{
		}

		void IOdbClass.BeginCommit()
		{
			OdbClassHelper.VerifyClass(this);
			// Helper verification runs first, then this class's own checks.
			nn_verifyData();
		}

		protected virtual void nn_verifyData()
		{
			// The 50-character limits match StringValue Length=50 on Application and Key. A null
			// value passes, while a 51-character Key throws LengthException("Key", 50).
			if (Application != null)
			{
				if (Application.Length > 50)
				{
					throw new LengthException("Application", 50);
				}
			};
			if (Key != null)
			{
				if (Key.Length > 50)
				{
					throw new LengthException("Key", 50);
				}
			};
		}

		void IOdbClass.Join(Transaction tran)
		{
			OdbClassHelper.JoinTransaction(this, tran, ref nn_transaction, ref nn_state);
		}

		void IOdbClass.Leave(Transaction tran, bool undo)
		{
			// The helper updates the transaction and state first. Then undo restores the
			// originals, or commit makes the current values the new originals.
			OdbClassHelper.LeaveTransaction(this, tran, undo, ref nn_transaction, ref nn_state);
			if (undo)
			{
				nn_undo();
			}
			else
			{
				nn_committed();
			}
		}

		protected virtual void nn_undo()
		{
			_fld__Application = _org__Application;
			_fld__ItemID = _org__ItemID;
			_fld__Version = _org__Version;
			_fld__Key = _org__Key;
			// Restored key fields may differ, so the cached Parent is dropped. Fields are assigned
			// directly here, so undo raises no PropertyChanged.
			_fld__Parent.Unresolve();
			_fld__DataImpl = _org__DataImpl;
			_fld__Serialized = _org__Serialized;
		}

		protected virtual void nn_committed()
		{
			_org__Application = _fld__Application;
			_org__ItemID = _fld__ItemID;
			_org__Version = _fld__Version;
			_org__Key = _fld__Key;
			_org__DataImpl = _fld__DataImpl;
			_org__Serialized = _fld__Serialized;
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
			// Index 0 is the only foreign key, and any other index yields null. The null-key rule
			// is the same as in the Parent getter.
			if (index == 0)
			{
				if (_fld__Application == null || _fld__ItemID == default(Guid) || _fld__Version == 0)
				{
					return new FK__Parent(((IOdbView)this).Provider, DBNull.Value);
				}
				return new FK__Parent(((IOdbView)this).Provider, _fld__Application, _fld__ItemID, _fld__Version);
			}
			return null;
		}

		protected virtual ObKey nn_GetForeignKey(Type keyType)
		{
			// Lookup by key type mirrors the index version. FK__Parent is the same type the
			// link-field setters pass to UpdateFK.
			if (keyType == typeof(FK__Parent))
			{
				if (_fld__Application == null || _fld__ItemID == default(Guid) || _fld__Version == 0)
				{
					return new FK__Parent(((IOdbView)this).Provider, DBNull.Value);
				}
				return new FK__Parent(((IOdbView)this).Provider, _fld__Application, _fld__ItemID, _fld__Version);
			}
			return null;
		}
		#endregion IOdbClass/IOdbView implementation
	}
#pragma warning restore 1591,1572,1571
}
