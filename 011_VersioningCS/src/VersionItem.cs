/*
 * Persists one version record in table sf_VersionItem, keyed by the combination of Application, ID
 * and Version. Each column is held as a pair of fields: a current value and an original value. The
 * current value is what the properties expose. The original value is the last loaded or committed
 * one. Loading fills both from the serialization info and saving hands both back, while Leave
 * either restores the originals (undo) or copies the current values into them (commit). Two child
 * relations, TextData and BinaryData, link back through their Parent property and are built lazily
 * against the current primary key.
 */
using System;
using System.ComponentModel;
using Norrinex.ORMapper.Base;

using Telerik.Versioning.Resources;

namespace Telerik.Versioning.PresistentObjects
{
	// ********** CLASS: VersionItem **********

	[NObject(TableName="sf_VersionItem")]
	[DataSource]
	public partial class VersionItem : IVersionItem, IOdbEventCreate, IOdbEventDelete, IOdbEventVerify, IOdbClass, IOdbView, INotifyPropertyChanged
	{
		// ********** PRIMARY KEY **********

		public class PrimaryKey : ObKey
		{
			/// <summary>
			/// Key parts are kept in the order Application, ID, Version; Keys() writes them and the
			/// ObKey constructor reads them back by that same position.
			/// </summary>
			private string f__Application;
			private Guid f__ID;
			private int f__Version;

			public PrimaryKey(OdbDataProvider _provider, string p__Application, Guid p__ID, int p__Version) : base(_provider)
			{
				this.f__Application = p__Application;
				this.f__ID = p__ID;
				this.f__Version = p__Version;
			}

			/// <summary>
			/// Rebuilds the key positionally from another key's Keys() array, so that array must
			/// hold a string, a Guid and an int at indices 0, 1 and 2, or the casts throw.
			/// </summary>
			public PrimaryKey(ObKey key) : base(key)
			{
				object[] keyValues = key.Keys();
				f__Application = (string)keyValues[0];
				f__ID = (Guid)keyValues[1];
				f__Version = (int)keyValues[2];
			}

			/// <summary>
			/// Null key, returned by GetPrimaryKey whenever any key part is unset.
			/// </summary>
			public PrimaryKey(OdbDataProvider _provider, System.DBNull _null) : base(_provider, _null)
			{
			}

			/// <summary>
			/// Equal only when all three parts match, with the string compared by value; the
			/// argument is cast to VersionItem.PrimaryKey without a type check.
			/// </summary>
			protected override bool KeysEqual(ObKey key)
			{
				return f__Application == ((VersionItem.PrimaryKey)key).f__Application && f__ID == ((VersionItem.PrimaryKey)key).f__ID && f__Version == ((VersionItem.PrimaryKey)key).f__Version;
			}

			/// <summary>
			/// Folds the ID hash into the Application hash, then folds the Version hash into that
			/// result.
			/// </summary>
			protected override int KeysHash()
			{
				return ObKey.AddHash(ObKey.AddHash(f__Application.GetHashCode(), f__ID.GetHashCode()), f__Version.GetHashCode());
			}

			/// <summary>
			/// Returns a new array on each call, in the order the ObKey constructor expects.
			/// </summary>
			public override object[] Keys()
			{
				object[] keyValues = new object[3];
				keyValues[0] = f__Application;
				keyValues[1] = f__ID;
				keyValues[2] = f__Version;
				return keyValues;
			}
		}


		// ********** RELATION CLASSES **********

		public class Relation__TextData : Relation<TextData>
		{
			/// <summary>
			/// The link property ("Parent" at every call site here) and the loaded flag are passed
			/// straight to the base relation.
			/// </summary>
			public Relation__TextData(IOdbClass parent, string linkProperty, bool fLoaded) : base(parent, linkProperty, fLoaded)
			{
			} // constructor
		} // Relation__TextData

		public class Relation__BinaryData : Relation<BinaryData>
		{
			public Relation__BinaryData(IOdbClass parent, string linkProperty, bool fLoaded) : base(parent, linkProperty, fLoaded)
			{
			} // constructor
		} // Relation__BinaryData


		// ********** FIELDS **********

		private OdbDataProvider nn_provider;
		/// <summary>
		/// These state fields and the provider field above are written only through ref arguments
		/// to OdbClassHelper: during loading and in Create, Attach, Join, Leave, Undelete and
		/// Delete.
		/// </summary>
		private ObDataCache nn_cache;
		private Transaction nn_transaction;
		private OdbObjectStates nn_state;

		/// <summary>
		/// Each column has a _fld__ field holding the current value and an _org__ field holding the
		/// loaded or committed value; nn_undo copies _org__ into _fld__, nn_committed copies the
		/// other way, and save passes both.
		/// </summary>
		private string _fld__Application;
		private string _org__Application;
		private Guid _fld__ID;
		private Guid _org__ID;
		private int _fld__Version;
		private int _org__Version;
		private string _fld__Label;
		private string _org__Label;
		private string _fld__Modifier;
		private string _org__Modifier;
		private DateTime _fld__TimeStamp;
		private DateTime _org__TimeStamp;
		private string _fld__Description;
		private string _org__Description;
		/// <summary>
		/// The relation fields have no original copy, so undo and commit leave them as they are.
		/// </summary>
		private Relation__TextData _fld__TextData;
		private Relation__BinaryData _fld__BinaryData;
		private bool _fld__Locked;
		private bool _org__Locked;


		// ********** CONSTRUCTOR **********

		public VersionItem()
		{
			OdbClassHelper.ContructClass(this);
		} // constructor


		// ********** PROPERTIES **********

		[NControlProperty(NControlPropertyTypes.Primary)]
		[StringValue(Length=50)]
		public virtual string Application
		{
			get { return _fld__Application; }

			set 
			{ 
				// Key properties use CheckCPAssign, while the other columns use CheckAssign. The
				// check sees the old and new values before the field changes, so if it throws, the
				// field is unchanged and no notification fires.
				OdbClassHelper.CheckCPAssign(this, "Application", _fld__Application, value); 
				_fld__Application = value;
				FirePropertyChanged("Application");
			}
		} // property Application

		/// <summary>
		/// The ordinals put ID second and Version third, matching the order PrimaryKey stores its
		/// parts.
		/// </summary>
		[NControlProperty(NControlPropertyTypes.Primary, Ordinal=1)]
		[GuidValue]
		public virtual Guid ID
		{
			get { return _fld__ID; }

			set 
			{ 
				OdbClassHelper.CheckCPAssign(this, "ID", _fld__ID, value); 
				_fld__ID = value;
				FirePropertyChanged("ID");
			}
		} // property ID

		[NControlProperty(NControlPropertyTypes.Primary, Ordinal=2)]
		[IntegerValue]
		public virtual int Version
		{
			get { return _fld__Version; }

			set 
			{ 
				OdbClassHelper.CheckCPAssign(this, "Version", _fld__Version, value); 
				_fld__Version = value;
				FirePropertyChanged("Version");
			}
		} // property Version

		/// <summary>
		/// This length of 50 is enforced again at commit by nn_verifyData.
		/// </summary>
		[StringValue(Length = 50)]
		[Index("IX_VersionItem_Label")]      
		public virtual string Label
		{
			get { return _fld__Label; }

			set 
			{ 
				OdbClassHelper.CheckAssign(this, "Label", _fld__Label, value); 
				_fld__Label = value;
				FirePropertyChanged("Label");
			}
		} // property Label

		[StringValue(Length=50)]
		[Index("IX_VersionItem_Modifier")]		
		public virtual string Modifier
		{
			get { return _fld__Modifier; }

			set 
			{ 
				OdbClassHelper.CheckAssign(this, "Modifier", _fld__Modifier, value); 
				_fld__Modifier = value;
				FirePropertyChanged("Modifier");
			}
		} // property Modifier

		/// <summary>
		/// Stored under the column name TimeValue, and both load and save use that name rather than
		/// TimeStamp.
		/// </summary>
		[Telerik.DataAccess.CustomTypes.UtcModifiedValue(FieldName="TimeValue")]
		public virtual DateTime TimeStamp
		{
			get { return _fld__TimeStamp; }

			set 
			{ 
				OdbClassHelper.CheckAssign(this, "TimeStamp", _fld__TimeStamp, value); 
				_fld__TimeStamp = value;
				FirePropertyChanged("TimeStamp");
			}
		} // property TimeStamp

		/// <summary>
		/// The limit of 256 is enforced again at commit by nn_verifyData.
		/// </summary>
		[StringValue(Length=256)]
		public virtual string Description
		{
			get { return _fld__Description; }

			set 
			{ 
				OdbClassHelper.CheckAssign(this, "Description", _fld__Description, value); 
				_fld__Description = value;
				FirePropertyChanged("Description");
			}
		} // property Description


		/// <summary>
		/// Every read calls DoAutoRefresh with a foreign key built from the current primary key, so
		/// changing a key part affects the next read.
		/// </summary>
		[RelationTo(Transient=true, ChildLinkProperty="Parent")]
		public virtual Relation__TextData TextData
		{
			get 
			{
				if (_fld__TextData == null)
				{
					_fld__TextData = new Relation__TextData(this, "Parent", false);
				}
				_fld__TextData.DoAutoRefresh(new TextData.FK__Parent(((IOdbClass)this).GetPrimaryKey()));
				return _fld__TextData;
			}
		} // property TextData


		/// <summary>
		/// Returns the same relation object without refreshing it; nn_LoadedDSData uses this form
		/// so that loading does not trigger a refresh.
		/// </summary>
		public virtual Relation__TextData TextData_static
		{
			get 
			{
				if (_fld__TextData == null)
				{
					_fld__TextData = new Relation__TextData(this, "Parent", false);
				}
				return _fld__TextData;
			}
		} // property TextData_static


		/// <summary>
		/// Behaves like TextData: the relation is created lazily and refreshed on every read
		/// against the current primary key.
		/// </summary>
		[RelationTo(Transient=true, ChildLinkProperty="Parent")]
		public virtual Relation__BinaryData BinaryData
		{
			get 
			{
				if (_fld__BinaryData == null)
				{
					_fld__BinaryData = new Relation__BinaryData(this, "Parent", false);
				}
				_fld__BinaryData.DoAutoRefresh(new BinaryData.FK__Parent(((IOdbClass)this).GetPrimaryKey()));
				return _fld__BinaryData;
			}
		} // property BinaryData


		/// <summary>
		/// Unrefreshed access to the BinaryData relation, used during group loading.
		/// </summary>
		public virtual Relation__BinaryData BinaryData_static
		{
			get 
			{
				if (_fld__BinaryData == null)
				{
					_fld__BinaryData = new Relation__BinaryData(this, "Parent", false);
				}
				return _fld__BinaryData;
			}
		} // property BinaryData_static


		[BooleanValue]
		public virtual bool Locked
		{
			get { return _fld__Locked; }

			set 
			{ 
				OdbClassHelper.CheckAssign(this, "Locked", _fld__Locked, value); 
				_fld__Locked = value;
				FirePropertyChanged("Locked");
			}
		} // property Locked


		/// <summary>
		/// These explicit members expose the state fields that OdbClassHelper fills in.
		/// </summary>
		Norrinex.ORMapper.Base.OdbObjectStates IOdbClass.CurrentState
		{
			get { return nn_state; }
		} // property CurrentState

		Transaction IOdbClass.CurrentTransaction
		{
			get { return nn_transaction; }
		} // property CurrentTransaction

		OdbDataProvider IOdbView.Provider
		{
			get { return nn_provider; }
		} // property Provider

		ObDataCache IOdbView.Cache
		{
			get { return nn_cache; }
		} // property Cache


		// ********** PROPERTY CHANGE NOTIFICATION **********

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Passes the event delegate itself, which is null while no handler is subscribed.
		/// </summary>
		public virtual void FirePropertyChanged(string propertyName)
		{
			OdbClassHelper.PropertyChanged(PropertyChanged, this, propertyName);
		} // FirePropertyChanged


		// ********** KEYS **********

		ObKey IOdbClass.GetPrimaryKey()
		{
			// Any unset part gives the null key. For example, Application "app" with a non-empty
			// ID and Version 0 yields the DBNull key, so an item at Version 0 never gets a real
			// key.
			if (_fld__Application == null || _fld__ID == Guid.Empty || _fld__Version == 0)
			{
				return new PrimaryKey(nn_provider, DBNull.Value);
			}
			return new PrimaryKey(nn_provider, _fld__Application, _fld__ID, _fld__Version);
		} // GetPrimaryKey

		ObKey IOdbClass.GetForeignKey(int index)
		{
			return nn_GetForeignKey(index);
		} // GetForeignKey

		ObKey IOdbClass.GetForeignKey(Type keyType)
		{
			return nn_GetForeignKey(keyType);
		} // GetForeignKey

		/// <summary>
		/// This type declares no foreign keys, so both overloads return null unless a subclass
		/// overrides them.
		/// </summary>
		protected virtual ObKey nn_GetForeignKey(int index)
		{
			return null;
		} // nn_GetForeignKey

		protected virtual ObKey nn_GetForeignKey(Type keyType)
		{
			return null;
		} // nn_GetForeignKey


		// ********** LOADING AND SAVING **********

		IOdbView IOdbView.LoadDSData(OdbSerializationLoad serInfo)
		{
			// The order is BeginLoadClass, then reading the columns, then EndLoadClass, which sets
			// the state, transaction, provider and cache fields by ref.
			OdbClassHelper.BeginLoadClass(this, serInfo);
			nn_LoadDSData(serInfo);
			return OdbClassHelper.EndLoadClass(this, serInfo, ref nn_state, ref nn_transaction, ref nn_provider, ref nn_cache);
		} // LoadDSData

		protected virtual void nn_LoadDSData(OdbSerializationLoad serInfo)
		{
			// In GetValue, the flag false reads the current value and true reads the original
			// value.
			_fld__Application = (string)serInfo.GetValue("Application", false);
			_org__Application = (string)serInfo.GetValue("Application", true);
			_fld__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", false));
			_org__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", true));
			_fld__Version = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("Version", false));
			_org__Version = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("Version", true));
			_fld__Label = (string)serInfo.GetValue("Label", false);
			_org__Label = (string)serInfo.GetValue("Label", true);
			_fld__Modifier = (string)serInfo.GetValue("Modifier", false);
			_org__Modifier = (string)serInfo.GetValue("Modifier", true);
			_fld__TimeStamp = Telerik.DataAccess.CustomTypes.UtcModifiedValueAttribute.ValueFromDS(serInfo.GetValue("TimeValue", false));
			_org__TimeStamp = Telerik.DataAccess.CustomTypes.UtcModifiedValueAttribute.ValueFromDS(serInfo.GetValue("TimeValue", true));
			_fld__Description = (string)serInfo.GetValue("Description", false);
			_org__Description = (string)serInfo.GetValue("Description", true);
			// Every load replaces the relations with fresh instances marked as not loaded, which
			// drops any earlier contents.
			_fld__TextData = new Relation__TextData(this, "Parent", false);
			_fld__BinaryData = new Relation__BinaryData(this, "Parent", false);
			_fld__Locked = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("Locked", false));
			_org__Locked = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("Locked", true));
		} // nn_LoadDSData

		void IOdbView.LoadedDSData(GroupLoader loader)
		{
			nn_LoadedDSData(loader);
		} // LoadedDSData

		protected virtual void nn_LoadedDSData(GroupLoader loader)
		{
			// The foreign key comes from the key fields just read in nn_LoadDSData, so this must
			// run after that load.
			TextData_static.LoadRelation2(loader, new TextData.FK__Parent(((IOdbClass)this).GetPrimaryKey()), null);
			BinaryData_static.LoadRelation2(loader, new BinaryData.FK__Parent(((IOdbClass)this).GetPrimaryKey()), null);
		} // nn_LoadedDSData

		void IOdbView.SaveDSData(OdbSerializationSave serInfo)
		{
			// The helper runs before the columns are written.
			OdbClassHelper.SaveClass(this, serInfo);
			nn_SaveDSData(serInfo);
		} // SaveDSData

		protected virtual void nn_SaveDSData(OdbSerializationSave serInfo)
		{
			// Each call passes the current value first and the original value second, which lets
			// the serializer compare them.
			serInfo.SetValue("Application", this, _fld__Application, _org__Application, typeof(string));
			serInfo.SetValue("ID", this, GuidValueAttribute.ValueToDS(_fld__ID), GuidValueAttribute.ValueToDS(_org__ID), typeof(Guid));
			serInfo.SetValue("Version", this, IntegerValueAttribute.ValueToDS(_fld__Version), IntegerValueAttribute.ValueToDS(_org__Version), typeof(int));
			serInfo.SetValue("Label", this, _fld__Label, _org__Label, typeof(string));
			serInfo.SetValue("Modifier", this, _fld__Modifier, _org__Modifier, typeof(string));
			serInfo.SetValue("TimeValue", this, Telerik.DataAccess.CustomTypes.UtcModifiedValueAttribute.ValueToDS(_fld__TimeStamp), Telerik.DataAccess.CustomTypes.UtcModifiedValueAttribute.ValueToDS(_org__TimeStamp), typeof(DateTime));
			serInfo.SetValue("Description", this, _fld__Description, _org__Description, typeof(string));
			// Locked goes through SaveAsBool rather than a ValueToDS conversion.
			serInfo.SetValue("Locked", this, BooleanValueAttribute.SaveAsBool(_fld__Locked), BooleanValueAttribute.SaveAsBool(_org__Locked), typeof(bool));
		} // nn_SaveDSData


		// ********** LIFE CYCLE **********

		public virtual void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache)
		{
			// The current values are snapshotted as originals before the object is registered, so
			// a later undo returns to the values it was created with.
			nn_committed();
			OdbClassHelper.CreateClass(this, tran, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
		} // Create

		void IOdbClass.Undelete()
		{
			OdbClassHelper.UndeleteClass(this, ref nn_state);
		} // Undelete

		void IOdbView.Attach(OdbDataProvider provider, ObDataCache cache)
		{
			OdbClassHelper.AttachProvider(this, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
		} // Attach

		public virtual void Delete()
		{
			// If CheckDelete throws for either relation, DeleteClass is never reached and the
			// object's state stays unchanged.
			nn_DeleteObject();
			OdbClassHelper.DeleteClass(this, ref nn_state);
		} // Delete

		protected virtual void nn_DeleteObject()
		{
			// Uses the refreshing TextData property, so the child relation is refreshed against
			// the current key before the check.
			this.TextData.CheckDelete(new TextData.FK__Parent(((IOdbClass)this).GetPrimaryKey()), "Parent");
			this.BinaryData.CheckDelete(new BinaryData.FK__Parent(((IOdbClass)this).GetPrimaryKey()), "Parent");
		} // nn_DeleteObject

		void IOdbClass.BeginCommit()
		{
			// The helper verification runs first, then the length checks in nn_verifyData.
			OdbClassHelper.VerifyClass(this);
			nn_verifyData();
		} // BeginCommit

		protected virtual void nn_verifyData()
		{
			// Null values pass these checks. For example, a 51-character Label throws
			// LengthException("Label", 50).
			if (Application != null && Application.Length > 50)
				throw new LengthException("Application", 50);
			if (Label != null && Label.Length > 50)
				throw new LengthException("Label", 50);
			if (Modifier != null && Modifier.Length > 50)
				throw new LengthException("Modifier", 50);
			if (Description != null && Description.Length > 256)
				throw new LengthException("Description", 256);
		} // nn_verifyData

		void IOdbClass.Join(Transaction tran)
		{
			OdbClassHelper.JoinTransaction(this, tran, ref nn_transaction, ref nn_state);
		} // Join

		void IOdbClass.Leave(Transaction tran, bool undo)
		{
			// The helper updates the transaction and state fields first; then the undo flag picks
			// between restoring the originals and snapshotting the current values.
			OdbClassHelper.LeaveTransaction(this, tran, undo, ref nn_transaction, ref nn_state);
			if (undo)
			{
				nn_undo();
			}
			else
			{
				nn_committed();
			}
		} // Leave

		protected virtual void nn_undo()
		{
			// Only the scalar columns are restored; the TextData and BinaryData relations are not
			// touched.
			_fld__Application = _org__Application;
			_fld__ID = _org__ID;
			_fld__Version = _org__Version;
			_fld__Label = _org__Label;
			_fld__Modifier = _org__Modifier;
			_fld__TimeStamp = _org__TimeStamp;
			_fld__Description = _org__Description;
			_fld__Locked = _org__Locked;
		} // nn_undo

		protected virtual void nn_committed()
		{
			// After this runs, the _fld__ and _org__ values are equal, so save passes identical
			// current and original values until a property changes.
			_org__Application = _fld__Application;
			_org__ID = _fld__ID;
			_org__Version = _fld__Version;
			_org__Label = _fld__Label;
			_org__Modifier = _fld__Modifier;
			_org__TimeStamp = _fld__TimeStamp;
			_org__Description = _fld__Description;
			_org__Locked = _fld__Locked;
		} // nn_committed
	} // VersionItem
} // namespace Telerik.Versioning.PresistentObjects
