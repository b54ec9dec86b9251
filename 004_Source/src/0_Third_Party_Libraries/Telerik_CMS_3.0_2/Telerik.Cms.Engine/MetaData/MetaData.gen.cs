/* ORMapper generated code - do not modify! */
using System;
using System.ComponentModel;
using System.Data;
using System.Runtime.CompilerServices;
using Norrinex.ORMapper.Base;
using Telerik.DataAccess.CustomTypes;
namespace Telerik.Cms.Engine.PersistentObjects { /* Generated Class MetaData*/
public partial class MetaData: IMetaData, INotifyPropertyChanged {
	/// <summary>
	/// Composite primary key of a MetaData row, made of (ContentID, Key); Keys() returns the parts
	/// in that order, and the ObKey-copying constructor reads them back in the same order.
	/// </summary>
	public class PrimaryKey: ObKey {
		private System.Guid f__ContentID;
		private string f__Key;
		#region Constructors
		public PrimaryKey(OdbDataProvider _provider, System.Guid p__ContentID, string p__Key): base(_provider) {
			f__ContentID = p__ContentID;
			f__Key = p__Key;
		}
		/// <summary>
		/// Rebuilds the key from another ObKey by position, so that key's Keys() must yield a Guid
		/// at index 0 and a string at index 1, or the casts throw InvalidCastException.
		/// </summary>
		public PrimaryKey(ObKey key): base(key) {
			object[] keys = key.Keys();
			f__ContentID = (System.Guid)keys[0];
			f__Key = (string)keys[1];
		}
		/// <summary>
		/// Null-key form used when either key part is unset; the fields stay at default(Guid) and
		/// null.
		/// </summary>
		public PrimaryKey(OdbDataProvider _provider, DBNull _null) : base(_provider, _null) {
		}
		#endregion
		#region Key Methods
		/// <summary>
		/// Both parts must match; the cast means the argument has to be a PrimaryKey, and any other
		/// ObKey subtype throws InvalidCastException here.
		/// </summary>
		protected override bool KeysEqual(ObKey key) {
			return f__ContentID == ((PrimaryKey)key).f__ContentID && f__Key == ((PrimaryKey)key).f__Key;
		}
		protected override int KeysHash() {
			return AddHash(f__ContentID.GetHashCode(), f__Key.GetHashCode());
		}
		/// <summary>
		/// Order matters: the copy constructor above and the Parent setter's counterpart on
		/// CmsContentBase index into this array by position.
		/// </summary>
		public override object[] Keys() {
			return new object[] { f__ContentID, f__Key };
		}
		#endregion
	}
	/// <summary>
	/// Foreign key pointing at the parent CmsContentBase row, built from (ContentID, Application);
	/// ContentID is therefore shared between this key and the primary key.
	/// </summary>
	public class FK__Parent: ObKey {
		private System.Guid f__ContentID;
		private string f__Application;
		#region Constructors
		public FK__Parent(OdbDataProvider _provider, System.Guid p__ContentID, string p__Application): base(_provider) {
			f__ContentID = p__ContentID;
			f__Application = p__Application;
		}
		/// <summary>
		/// Same positional contract as PrimaryKey: index 0 must be a Guid, index 1 a string.
		/// </summary>
		public FK__Parent(ObKey key): base(key) {
			object[] keys = key.Keys();
			f__ContentID = (System.Guid)keys[0];
			f__Application = (string)keys[1];
		}
		public FK__Parent(OdbDataProvider _provider, DBNull _null) : base(_provider, _null) {
		}
		#endregion
		#region Key Methods
		protected override bool KeysEqual(ObKey key) {
			return f__ContentID == ((FK__Parent)key).f__ContentID && f__Application == ((FK__Parent)key).f__Application;
		}
		protected override int KeysHash() {
			return AddHash(f__ContentID.GetHashCode(), f__Application.GetHashCode());
		}
		public override object[] Keys() {
			return new object[] { f__ContentID, f__Application };
		}
		#endregion
	}
	#region Class Attributes
	#endregion
	#region Relation Attributes
	#endregion
	#region Constructor/Destructor
	/// <summary>
	/// Construction goes through the class helper so that the persistence bookkeeping fields below
	/// are prepared before first use.
	/// </summary>
	public MetaData(): base() {
		OdbClassHelper.ContructClass(this);
	}
	#endregion
	#region Provider/Key/Cache
	OdbDataProvider IOdbView.Provider { get { return this.nn_provider; } }
	/// <summary>
	/// Provider, cache, state and transaction fields are written only through ref parameters passed
	/// to OdbClassHelper in load, create, attach, delete and transaction methods, and exposed
	/// read-only through explicit interface members.
	/// </summary>
	OdbDataProvider nn_provider;
	ObDataCache IOdbView.Cache { get { return this.nn_cache; } }
	ObDataCache nn_cache;
	#endregion
	#region State Methods
	OdbObjectStates IOdbClass.CurrentState { get { return this.nn_state; } }
	OdbObjectStates nn_state;
	Transaction IOdbClass.CurrentTransaction { get { return this.nn_transaction; } }
	Transaction nn_transaction;
	#endregion
	#region Persistent Fields
	#region -ContentID-
	#region Defines
	public const string C_ContentID = "ContentID";
	#endregion
	[GuidValue]
	[NControlProperty(NControlPropertyTypes.PrimaryKey)]
	public virtual System.Guid ContentID {
		get { return this._fld__ContentID; }
		// ContentID belongs to both the primary key and the Parent foreign key, so besides the
		// key-assignment check, a change drops the cached parent link and refreshes the FK; Key
		// only belongs to the primary key and skips those two steps.
		set {
			OdbClassHelper.CheckCPAssign(this, "ContentID", this._fld__ContentID, value);
			this._fld__ContentID = value;
			this.FirePropertyChanged("ContentID");
			this._fld__Parent.Unresolve();
			OdbClassHelper.UpdateFK(this, typeof(FK__Parent));
		}
	}
	System.Guid _fld__ContentID;
	/// <summary>
	/// Every persistent property has a _fld__ (current) and _org__ (last loaded or committed) pair;
	/// undo copies _org__ back into _fld__, commit copies _fld__ into _org__, and saving passes
	/// both.
	/// </summary>
	System.Guid _org__ContentID;
	#endregion
	#region -Key-
	#region Defines
	public const string C_Key = "Key";
	#endregion
	/// <summary>
	/// Stored in column KeyValue rather than Key; the load and save code uses that column name,
	/// while length errors report the property name.
	/// </summary>
	[StringValue(Length=50, FieldName="KeyValue"), NControlProperty(NControlPropertyTypes.PrimaryKey, Ordinal=1)]
	public virtual string Key {
		get { return this._fld__Key; }
		set {
			OdbClassHelper.CheckCPAssign(this, "Key", this._fld__Key, value);
			this._fld__Key = value;
			this.FirePropertyChanged("Key");
		}
	}
	string _fld__Key;
	string _org__Key;
	#endregion
	#region -ValueType-
	#region Defines
	public const string C_ValueType = "ValueType";
	#endregion
	[EnumValue]
	public virtual MetaValueTypes ValueType {
		get { return this._fld__ValueType; }
		set {
			OdbClassHelper.CheckAssign(this, "ValueType", this._fld__ValueType, value);
			this._fld__ValueType = value;
			this.FirePropertyChanged("ValueType");
		}
	}
	MetaValueTypes _fld__ValueType;
	MetaValueTypes _org__ValueType;
	#endregion
	#region -ShortText-
	#region Defines
	public const string C_ShortText = "ShortText";
	#endregion
	[StringValue(Length=256), Index("IX_sf_MetaData_ShortText")]
	public virtual string ShortText {
		get { return this._fld__ShortText; }
		set {
			OdbClassHelper.CheckAssign(this, "ShortText", this._fld__ShortText, value);
			this._fld__ShortText = value;
			this.FirePropertyChanged("ShortText");
		}
	}
	string _fld__ShortText;
	string _org__ShortText;
	#endregion
	#region -LongText-
	#region Defines
	public const string C_LongText = "LongText";
	#endregion
	[StringValue]
	public virtual string LongText {
		get { return this._fld__LongText; }
		set {
			OdbClassHelper.CheckAssign(this, "LongText", this._fld__LongText, value);
			this._fld__LongText = value;
			this.FirePropertyChanged("LongText");
		}
	}
	string _fld__LongText;
	string _org__LongText;
	#endregion
	#region -DateTime-
	#region Defines
	public const string C_DateTime = "DateTime";
	#endregion
	/// <summary>
	/// Private, so only code in this partial class can read or set it; it maps to column
	/// DateTimeValue, which load and save use.
	/// </summary>
	[UtcDateTimeValue(FieldName="DateTimeValue"), Index("IX_sf_MetaData_DateTimeValue")]
	private DateTime DateTime {
		get { return this._fld__DateTime; }
		set {
			OdbClassHelper.CheckAssign(this, "DateTime", this._fld__DateTime, value);
			this._fld__DateTime = value;
			this.FirePropertyChanged("DateTime");
		}
	}
	DateTime _fld__DateTime;
	DateTime _org__DateTime;
	#endregion
	#region -IntegerValue-
	#region Defines
	public const string C_IntegerValue = "IntegerValue";
	#endregion
	[LongValue, Index("IX_sf_MetaData_Integer")]
	public virtual long IntegerValue {
		get { return this._fld__IntegerValue; }
		set {
			OdbClassHelper.CheckAssign(this, "IntegerValue", this._fld__IntegerValue, value);
			this._fld__IntegerValue = value;
			this.FirePropertyChanged("IntegerValue");
		}
	}
	long _fld__IntegerValue;
	long _org__IntegerValue;
	#endregion
	#region -FloatValue-
	#region Defines
	public const string C_FloatValue = "FloatValue";
	#endregion
	[DoubleValue, Index("IX_sf_MetaData_Float")]
	public virtual double FloatValue {
		get { return this._fld__FloatValue; }
		set {
			OdbClassHelper.CheckAssign(this, "FloatValue", this._fld__FloatValue, value);
			this._fld__FloatValue = value;
			this.FirePropertyChanged("FloatValue");
		}
	}
	double _fld__FloatValue;
	double _org__FloatValue;
	#endregion
	#region -Boolean-
	#region Defines
	public const string C_Boolean = "Boolean";
	#endregion
	[BooleanValue]
	public virtual bool Boolean {
		get { return this._fld__Boolean; }
		set {
			OdbClassHelper.CheckAssign(this, "Boolean", this._fld__Boolean, value);
			this._fld__Boolean = value;
			this.FirePropertyChanged("Boolean");
		}
	}
	bool _fld__Boolean;
	bool _org__Boolean;
	#endregion
	#region -Binary-
	#region Defines
	public const string C_Binary = "Binary";
	#endregion
	[BinaryValue]
	public virtual byte[] Binary {
		get { return this._fld__Binary; }
		set {
			OdbClassHelper.CheckAssign(this, "Binary", this._fld__Binary, value);
			this._fld__Binary = value;
			this.FirePropertyChanged("Binary");
		}
	}
	/// <summary>
	/// The array is held by reference, so undo and commit share the same array object between
	/// _fld__Binary and _org__Binary; changing its bytes in place alters both copies and is not
	/// undone.
	/// </summary>
	byte[] _fld__Binary;
	byte[] _org__Binary;
	#endregion
	#region -Application-
	#region Defines
	public const string C_Application = "Application";
	#endregion
	[StringValue(Length=50)]
	public virtual string Application {
		get { return this._fld__Application; }
		set {
			OdbClassHelper.CheckAssign(this, "Application", this._fld__Application, value);
			this._fld__Application = value;
			this.FirePropertyChanged("Application");
			// Application is the second part of the Parent foreign key, so like ContentID it
			// invalidates the cached link and refreshes the FK.
			this._fld__Parent.Unresolve();
			OdbClassHelper.UpdateFK(this, typeof(FK__Parent));
		}
	}
	string _fld__Application;
	string _org__Application;
	#endregion
	#endregion
	#region Relations
	#region -Parent-
	#region Defines
	public const string C_Parent = "Parent";
	#endregion
	/// <summary>
	/// Parent is not stored in its own column; it is derived from the ContentID and Application
	/// fields, and the getter and setter translate between the two.
	/// </summary>
	[LinkTo(LinkFields="ContentID,Application", Indexed=true, NonLazy=true, Constraint=ConstraintModes.None)]
	public virtual CmsContentBase Parent {
		get {
			// If either link part is unset the link resolves to null; for example, ContentID ==
			// Guid.Empty gives a null Parent even when Application is set. Otherwise the parent is
			// looked up by CmsContentBase's (ContentID, Application) key.
			if (this._fld__ContentID == default(System.Guid) || this._fld__Application == null)
				this._fld__Parent.ResolveNull();
			else
				this._fld__Parent.Resolve(new CmsContentBase.PrimaryKey(((IOdbView)this).Provider, this._fld__ContentID, this._fld__Application), this);
			return this._fld__Parent.Value;
		}
		set {
			OdbClassHelper.CheckLinkAssign(this, "Parent", this._fld__Parent, value);
			// Assigning null clears both link parts through their setters, which also unresolve
			// the link and update the FK.
			if (value == null) {
				this.ContentID = default(System.Guid);
				this.Application = null;
			} else {
				// Reads the parent's primary key by position and assigns through the public
				// setters, so each part triggers its own change notification and FK update;
				// setting ContentID here also changes this object's own primary key.
				object[] keys = ((IOdbClass)value).GetPrimaryKey().Keys();
				this.ContentID = (System.Guid)keys[0];
				this.Application = (string)keys[1];
			}
		}
	}
	/// <summary>
	/// Caches the resolved parent; it is reset with Unresolve whenever a link field changes, after
	/// a load, and on undo, so the next Parent read resolves again from the current field values.
	/// </summary>
	LinkToValue<CmsContentBase> _fld__Parent;
	#endregion
	#endregion
	#region PropertyChanged
	public event PropertyChangedEventHandler PropertyChanged;
	public virtual void FirePropertyChanged(string propertyName) {
		OdbClassHelper.PropertyChanged(this.PropertyChanged, this, propertyName);
	}
	#endregion
	#region Keys
	/// <summary>
	/// A primary key with either part unset is returned in its DBNull form rather than with partial
	/// values.
	/// </summary>
	ObKey IOdbClass.GetPrimaryKey() {
		if (this._fld__ContentID == default(System.Guid) || this._fld__Key == null)
			return new PrimaryKey(this.nn_provider, DBNull.Value);
		else
			return new PrimaryKey(this.nn_provider, this._fld__ContentID, this._fld__Key);
	}
	#endregion
	#region LoadDS
	/// <summary>
	/// Load order: the helper begins the load, the fields are filled, and the helper finishes by
	/// setting state, transaction, provider and cache through ref and returns the resulting view.
	/// </summary>
	IOdbView IOdbView.LoadDSData(OdbSerializationLoad serInfo) {
		OdbClassHelper.BeginLoadClass(this, serInfo);
		nn_LoadDSData(serInfo);
		return OdbClassHelper.EndLoadClass(this, serInfo, ref this.nn_state, ref this.nn_transaction, ref this.nn_provider, ref this.nn_cache);
	}
	/// <summary>
	/// Each field is read twice: with false for the current value into _fld__, with true for the
	/// original value into _org__, so a loaded row can carry pending changes.
	/// </summary>
	protected virtual void nn_LoadDSData(OdbSerializationLoad serInfo) {
		this._fld__ContentID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ContentID", false));
		this._org__ContentID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ContentID", true));
		this._fld__Key = (string)serInfo.GetValue("KeyValue", false);
		this._org__Key = (string)serInfo.GetValue("KeyValue", true);
		this._fld__ValueType = (MetaValueTypes)EnumValueAttribute.ValueFromDS(serInfo.GetValue("ValueType", false));
		this._org__ValueType = (MetaValueTypes)EnumValueAttribute.ValueFromDS(serInfo.GetValue("ValueType", true));
		this._fld__ShortText = (string)serInfo.GetValue("ShortText", false);
		this._org__ShortText = (string)serInfo.GetValue("ShortText", true);
		this._fld__LongText = (string)serInfo.GetValue("LongText", false);
		this._org__LongText = (string)serInfo.GetValue("LongText", true);
		this._fld__DateTime = UtcDateTimeValueAttribute.ValueFromDS(serInfo.GetValue("DateTimeValue", false));
		this._org__DateTime = UtcDateTimeValueAttribute.ValueFromDS(serInfo.GetValue("DateTimeValue", true));
		this._fld__IntegerValue = LongValueAttribute.ValueFromDS(serInfo.GetValue("IntegerValue", false));
		this._org__IntegerValue = LongValueAttribute.ValueFromDS(serInfo.GetValue("IntegerValue", true));
		this._fld__FloatValue = DoubleValueAttribute.ValueFromDS(serInfo.GetValue("FloatValue", false));
		this._org__FloatValue = DoubleValueAttribute.ValueFromDS(serInfo.GetValue("FloatValue", true));
		this._fld__Boolean = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("Boolean", false));
		this._org__Boolean = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("Boolean", true));
		this._fld__Binary = (byte[])serInfo.GetValue("Binary", false);
		this._org__Binary = (byte[])serInfo.GetValue("Binary", true);
		this._fld__Application = (string)serInfo.GetValue("Application", false);
		this._org__Application = (string)serInfo.GetValue("Application", true);
		// Key fields were replaced directly, bypassing the setters, so the cached parent link is
		// cleared here.
		this._fld__Parent.Unresolve();
	}
    void IOdbView.LoadedDSData(GroupLoader loader) {
		this.nn_LoadedDSData(loader);
	}
	/// <summary>
	/// When the group loader reports a group load, the parent is read once so that it is resolved
	/// eagerly, matching NonLazy on the Parent link.
	/// </summary>
	protected virtual void nn_LoadedDSData(GroupLoader loader) {
		if (LinkToAttribute.LoadedInGroup(loader, null))
			LinkToAttribute.PreloadLink(this.Parent);
	}
	#endregion
	#region SaveDS
	/// <summary>
	/// Helper-level save runs first, then the field values are written.
	/// </summary>
	void IOdbView.SaveDSData(OdbSerializationSave serInfo) {
		OdbClassHelper.SaveClass(this, serInfo);
		nn_SaveDSData(serInfo);
	}
	/// <summary>
	/// Both current and original values are passed for every column; ValueType is stored as its int
	/// value, and Key and DateTime go to their renamed columns.
	/// </summary>
	protected virtual void nn_SaveDSData(OdbSerializationSave serInfo) {
		serInfo.SetValue("ContentID", this, GuidValueAttribute.ValueToDS(this._fld__ContentID), GuidValueAttribute.ValueToDS(this._org__ContentID), typeof(System.Guid));
		serInfo.SetValue("KeyValue", this, this._fld__Key, this._org__Key, typeof(string));
		serInfo.SetValue("ValueType", this, (int)this._fld__ValueType, (int)this._org__ValueType, typeof(int));
		serInfo.SetValue("ShortText", this, this._fld__ShortText, this._org__ShortText, typeof(string));
		serInfo.SetValue("LongText", this, this._fld__LongText, this._org__LongText, typeof(string));
		serInfo.SetValue("DateTimeValue", this, UtcDateTimeValueAttribute.ValueToDS(this._fld__DateTime), UtcDateTimeValueAttribute.ValueToDS(this._org__DateTime), typeof(DateTime));
		serInfo.SetValue("IntegerValue", this, LongValueAttribute.ValueToDS(this._fld__IntegerValue), LongValueAttribute.ValueToDS(this._org__IntegerValue), typeof(long));
		serInfo.SetValue("FloatValue", this, DoubleValueAttribute.ValueToDS(this._fld__FloatValue), DoubleValueAttribute.ValueToDS(this._org__FloatValue), typeof(double));
		serInfo.SetValue("Boolean", this, BooleanValueAttribute.SaveAsBool(this._fld__Boolean), BooleanValueAttribute.SaveAsBool(this._org__Boolean), typeof(bool));
		serInfo.SetValue("Binary", this, this._fld__Binary, this._org__Binary, typeof(byte[]));
		serInfo.SetValue("Application", this, this._fld__Application, this._org__Application, typeof(string));
	}
	#endregion
	#region Create
	/// <summary>
	/// Current values are first copied into the originals, so an undo after creation returns to the
	/// values held at that point, not to defaults.
	/// </summary>
	public virtual void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache) {
		this.nn_committed();
		OdbClassHelper.CreateClass(this, tran, provider, cache, ref this.nn_state, ref this.nn_provider, ref this.nn_cache);
	}
	void IOdbClass.Undelete() {
		OdbClassHelper.UndeleteClass(this, ref this.nn_state);
	}
	void IOdbView.Attach(OdbDataProvider provider, ObDataCache cache) {
		OdbClassHelper.AttachProvider(this, provider, cache, ref this.nn_state, ref this.nn_provider, ref this.nn_cache);
	}
	#endregion
	#region Delete
	/// <summary>
	/// nn_DeleteObject runs before the state changes, giving overriding code a place to act while
	/// the object is still in its pre-delete state; here it does nothing.
	/// </summary>
	public virtual void Delete() {
		this.nn_DeleteObject();
		OdbClassHelper.DeleteClass(this, ref this.nn_state);
	}
	protected virtual void nn_DeleteObject() {
	}
	#endregion
	#region Verify
	/// <summary>
	/// Verification runs when the commit starts; nn_verifyData throws before any save if a string
	/// exceeds its declared column length.
	/// </summary>
	void IOdbClass.BeginCommit() {
		OdbClassHelper.VerifyClass(this);
		this.nn_verifyData();
	}
	/// <summary>
	/// The limits match the StringValue lengths: Key 50, ShortText 256, Application 50. A
	/// 51-character Key throws LengthException(C_Key, 50), null values pass, and LongText has no
	/// limit check.
	/// </summary>
	protected virtual void nn_verifyData() {
		if (this.Key != null) {
			if (this.Key.Length > 50) {
				throw new LengthException(C_Key, 50);
			}
		}
		if (this.ShortText != null) {
			if (this.ShortText.Length > 256) {
				throw new LengthException(C_ShortText, 256);
			}
		}
		if (this.LongText != null) {
		}
		if (this.Application != null) {
			if (this.Application.Length > 50) {
				throw new LengthException(C_Application, 50);
			}
		}
	}
	#endregion
	#region Join/Leave
	void IOdbClass.Join(Transaction tran) {
		OdbClassHelper.JoinTransaction(this, tran, ref this.nn_transaction, ref this.nn_state);
	}
	/// <summary>
	/// The helper updates transaction and state first; then on undo the fields return to their
	/// originals, otherwise the current values become the new originals.
	/// </summary>
	void IOdbClass.Leave(Transaction tran, bool undo) {
		OdbClassHelper.LeaveTransaction(this, tran, undo, ref this.nn_transaction, ref this.nn_state);
		if (undo)
			this.nn_undo();
		else
			this.nn_committed();
	}
	protected virtual void nn_undo() {
		this._fld__ContentID = this._org__ContentID;
		this._fld__Key = this._org__Key;
		this._fld__ValueType = this._org__ValueType;
		this._fld__ShortText = this._org__ShortText;
		this._fld__LongText = this._org__LongText;
		this._fld__DateTime = this._org__DateTime;
		this._fld__IntegerValue = this._org__IntegerValue;
		this._fld__FloatValue = this._org__FloatValue;
		this._fld__Boolean = this._org__Boolean;
		this._fld__Binary = this._org__Binary;
		this._fld__Application = this._org__Application;
		// Restored key fields may differ from the ones the cached parent was resolved from, so the
		// link is cleared.
		this._fld__Parent.Unresolve();
	}
	protected virtual void nn_committed() {
		this._org__ContentID = this._fld__ContentID;
		this._org__Key = this._fld__Key;
		this._org__ValueType = this._fld__ValueType;
		this._org__ShortText = this._fld__ShortText;
		this._org__LongText = this._fld__LongText;
		this._org__DateTime = this._fld__DateTime;
		this._org__IntegerValue = this._fld__IntegerValue;
		this._org__FloatValue = this._fld__FloatValue;
		this._org__Boolean = this._fld__Boolean;
		this._org__Binary = this._fld__Binary;
		this._org__Application = this._fld__Application;
	}
	#endregion
	#region ForeignKeys
	ObKey IOdbClass.GetForeignKey(int index) {
		return this.nn_GetForeignKey(index);
	}
	ObKey IOdbClass.GetForeignKey(System.Type keyType) {
		return this.nn_GetForeignKey(keyType);
	}
	/// <summary>
	/// Only index 0 exists (the Parent FK); any other index returns null. An unset ContentID or
	/// null Application gives the DBNull form of the key.
	/// </summary>
	protected virtual ObKey nn_GetForeignKey(int index) {
		if (index == 0) {
			if (this._fld__ContentID == default(System.Guid) || this._fld__Application == null)
				return new FK__Parent(((IOdbView)this).Provider, DBNull.Value);
			else
				return new FK__Parent(((IOdbView)this).Provider, this._fld__ContentID, this._fld__Application);
		}
		return null;
	}

	/// <summary>
	/// Type-based counterpart of the index lookup: only typeof(FK__Parent) is recognised, with the
	/// same null rules, and any other type returns null.
	/// </summary>
	protected virtual ObKey nn_GetForeignKey(System.Type keyType) {
		if (keyType == typeof(FK__Parent)) {
			if (this._fld__ContentID == default(System.Guid) || this._fld__Application == null)
				return new FK__Parent(((IOdbView)this).Provider, DBNull.Value);
			else
				return new FK__Parent(((IOdbView)this).Provider, this._fld__ContentID, this._fld__Application);
		}
		return null;
	}
	#endregion
}} /* End of Generated Class MetaData*/
