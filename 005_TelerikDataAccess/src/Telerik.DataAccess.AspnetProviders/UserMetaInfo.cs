/*
 * Represents one persisted row that stores a single named, typed metadata value for a user, keyed
 * by the pair (UserId, PropertyName) and mapped by attributes onto a table. Each column is held
 * twice, as a current value and as the value last loaded or committed. Loading fills both copies
 * and saving hands both to the serializer. Leaving a transaction either copies the originals back
 * (undo) or copies the current values into the originals (commit). A Parent link to Profile is
 * resolved on demand from UserId, and Value picks one of five typed columns according to
 * ValueType.
 */
using System;
using System.ComponentModel;
using Norrinex.ORMapper.Base;

namespace Telerik.DataAccess.AspnetProviders
{
	[NObject(TableName = "telerik_UserMetaInfo")]
	[DataSource]
	public class UserMetaInfo : IOdbClass, IOdbView, INotifyPropertyChanged, IOdbEventVerify
	{
		/// <summary>
		/// Provider, cache, transaction and state are never set directly here; they are passed by
		/// ref into the base helpers (EndLoadClass, CreateClass, AttachProvider, JoinTransaction,
		/// LeaveTransaction, UndeleteClass, DeleteClass), which update them.
		/// </summary>
		private OdbDataProvider nn_provider;
		private ObDataCache nn_cache;
		private Transaction nn_transaction;
		private OdbObjectStates nn_state;
		/// <summary>
		/// Columns come in pairs: _fld__ is the value the properties read and write, and _org__ is
		/// the baseline. nn_undo copies _org__ into _fld__, and nn_committed copies _fld__ into
		/// _org__.
		/// </summary>
		private Guid _fld__UserId;
		private Guid _org__UserId;
		private string _fld__PropertyName;
		private string _org__PropertyName;
		private MetaValueTypes _fld__ValueType;
		private MetaValueTypes _org__ValueType;
		private string _fld__Text;
		private string _org__Text;
		private System.DateTime _fld__DateTime;
		private System.DateTime _org__DateTime;
		private int _fld__Integer;
		private int _org__Integer;
		private double _fld__FloatValue;
		private double _org__FloatValue;
		private bool _fld__BoolValue;
		private bool _org__BoolValue;
		/// <summary>
		/// Caches the Profile that Parent resolved. It is unresolved whenever UserId changes, data
		/// is reloaded or a transaction is undone, so the next read of Parent looks it up again.
		/// </summary>
		private LinkToValue<Profile> _fld__Parent;
		
		public UserMetaInfo()
		{
			this.ContructClass();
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
		/// First part of the primary key and also the link field of Parent, so changing it affects
		/// both the row identity and the parent profile.
		/// </summary>
		[GuidValue]
		[NControlProperty(ControlPropertyType=NControlPropertyTypes.Primary)]
		public virtual Guid UserId
		{
			get
			{
				return _fld__UserId;
			}
			set
			{
				this.CheckCPAssign("UserId", _fld__UserId, value);
				_fld__UserId = value;
				FirePropertyChanged("UserId");
				// The cached Parent belongs to the old UserId, so it is dropped first and then the
				// FK__Parent key is refreshed for the new value.
				_fld__Parent.Unresolve();
				this.UpdateFK(typeof(FK__Parent));
			}
		}
		
		/// <summary>
		/// Second key part (Ordinal=1). Its 50-character limit is enforced only at commit, by
		/// nn_verifyData.
		/// </summary>
		[StringValue(Length=50)]
		[NControlProperty(ControlPropertyType=NControlPropertyTypes.Primary, Ordinal=1)]
		public virtual string PropertyName
		{
			get
			{
				return _fld__PropertyName;
			}
			set
			{
				this.CheckCPAssign("PropertyName", _fld__PropertyName, value);
				_fld__PropertyName = value;
				FirePropertyChanged("PropertyName");
			}
		}
		
		[EnumValue]
		public virtual MetaValueTypes ValueType
		{
			get
			{
				return _fld__ValueType;
			}
			set
			{
				this.CheckAssign("ValueType", _fld__ValueType, value);
				_fld__ValueType = value;
				FirePropertyChanged("ValueType");
			}
		}
		
		/// <summary>
		/// Its 256-character limit is checked at commit, not on assignment.
		/// </summary>
		[StringValue(Length=256)]
		[Index("IX_MetaInfo_ShortText")]
		public virtual string Text
		{
			get
			{
				return _fld__Text;
			}
			set
			{
				this.CheckAssign("Text", _fld__Text, value);
				_fld__Text = value;
				FirePropertyChanged("Text");
			}
		}
		
		[Index("IX_MetaInfo_DateTime")]
		[DateValue]
		public virtual System.DateTime DateTime
		{
			get
			{
				return _fld__DateTime;
			}
			set
			{
				this.CheckAssign("DateTime", _fld__DateTime, value);
				_fld__DateTime = value;
				FirePropertyChanged("DateTime");
			}
		}
		
		[Index("IX_MetaInfo_Integer")]
		[IntegerValue]
		public virtual int Integer
		{
			get
			{
				return _fld__Integer;
			}
			set
			{
				this.CheckAssign("Integer", _fld__Integer, value);
				_fld__Integer = value;
				FirePropertyChanged("Integer");
			}
		}
		
		[DoubleValue]
		[Index("IX_MetaInfo_Float")]
		public virtual double FloatValue
		{
			get
			{
				return _fld__FloatValue;
			}
			set
			{
				this.CheckAssign("FloatValue", _fld__FloatValue, value);
				_fld__FloatValue = value;
				FirePropertyChanged("FloatValue");
			}
		}
		
		[BooleanValue]
		public virtual bool BoolValue
		{
			get
			{
				return _fld__BoolValue;
			}
			set
			{
				this.CheckAssign("BoolValue", _fld__BoolValue, value);
				_fld__BoolValue = value;
				FirePropertyChanged("BoolValue");
			}
		}
		
		[LinkTo(LinkFields="UserId", NonLazy=true, Constraint=ConstraintModes.NoConstraint, Indexed=false)]
		public virtual Profile Parent
		{
			get
			{
				// An empty Guid means no parent, so the link resolves to null without a lookup.
				// Otherwise a Profile key is built from this object's provider and UserId.
				if (_fld__UserId == default(Guid))
					_fld__Parent.ResolveNull();
				else
					_fld__Parent.Resolve(new Profile.PrimaryKey(((IOdbView)(this)).Provider, this._fld__UserId), this);
				return _fld__Parent.Value;
			}
			set
			{
				// Assignment goes through the UserId setter, so unresolving the link and
				// refreshing the foreign key happen there. A non-null profile contributes the
				// first element of its primary key, which must be a Guid.
				this.CheckLinkAssign("Parent", _fld__Parent, value);
				if (value == null)
					this.UserId = default(Guid);
				else
				{
					object[] pk = ((IOdbClass)(value)).GetPrimaryKey().Keys();
					this.UserId = ((System.Guid)(pk[0]));
				}
			}
		}
		
		/// <summary>
		/// Two-part key ordered UserId, PropertyName. Keys() returns that order, and the ObKey-copy
		/// constructor reads it back the same way.
		/// </summary>
		public class PrimaryKey : ObKey
		{
			
			private Guid f__UserId;
			private string f__PropertyName;
			
			public PrimaryKey(OdbDataProvider _provider, Guid p__UserId, string p__PropertyName) : 
					base(_provider)
			{
				this.f__UserId = p__UserId;
				this.f__PropertyName = p__PropertyName;
			}
			
			public PrimaryKey(ObKey key) : 
					base(key)
			{
				object[] keys = key.Keys();
				this.f__UserId = ((Guid)(keys[0]));
				this.f__PropertyName = ((string)(keys[1]));
			}
			
			public PrimaryKey(OdbDataProvider _provider, System.DBNull _null) : 
					base(_provider, _null)
			{
			}
			
			/// <summary>
			/// Assumes the other key is also a UserMetaInfo.PrimaryKey; any other key type makes
			/// the cast throw InvalidCastException.
			/// </summary>
			protected override bool KeysEqual(ObKey key)
			{
				return f__UserId == 
						((UserMetaInfo.PrimaryKey)(key)).f__UserId && f__PropertyName == 
						((UserMetaInfo.PrimaryKey)(key)).f__PropertyName;
			}
			
			protected override int KeysHash()
			{
				// Combines both parts, so keys that KeysEqual treats as equal also hash alike.
				return AddHash(f__UserId.GetHashCode(), f__PropertyName.GetHashCode());
			}
			
			public override object[] Keys()
			{
				object[] ret = new object[2];
				ret[0] = this.f__UserId;
				ret[1] = this.f__PropertyName;
				return ret;
			}
		}
		
		/// <summary>
		/// Single-part key carrying UserId, used to find the Profile this row links to.
		/// </summary>
		public class FK__Parent : ObKey
		{
			
			private Guid f__UserId;
			
			public FK__Parent(OdbDataProvider _provider, Guid p__UserId) : 
					base(_provider)
			{
				this.f__UserId = p__UserId;
			}
			
			public FK__Parent(ObKey key) : 
					base(key)
			{
				object[] keys = key.Keys();
				this.f__UserId = ((Guid)(keys[0]));
			}
			
			public FK__Parent(OdbDataProvider _provider, System.DBNull _null) : 
					base(_provider, _null)
			{
			}
			
			protected override bool KeysEqual(ObKey key)
			{
				return f__UserId == ((UserMetaInfo.FK__Parent)(key)).f__UserId;
			}
			
			protected override int KeysHash()
			{
				return f__UserId.GetHashCode();
			}
			
			public override object[] Keys()
			{
				object[] ret = new object[1];
				ret[0] = this.f__UserId;
				return ret;
			}
		}
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		public virtual void FirePropertyChanged(string propertyName)
		{
			OdbClassHelper.PropertyChanged(PropertyChanged, this, propertyName);
		}
		
		ObKey IOdbClass.GetPrimaryKey()
		{
			// If either key part is unset, a DBNull key is returned. For example, a new object
			// with UserId assigned but PropertyName still null has no usable primary key yet.
			if (this._fld__UserId == default(Guid) || (this._fld__PropertyName == null))
				return new PrimaryKey(nn_provider, DBNull.Value);
			
			return new PrimaryKey(nn_provider, 
						this._fld__UserId, 
						this._fld__PropertyName);
		}
		
		IOdbView IOdbView.LoadDSData(OdbSerializationLoad serInfo)
		{
			// Order matters here: BeginLoadClass first, then the column reads, then EndLoadClass,
			// which receives the state, transaction, provider and cache fields by ref.
			this.BeginLoadClass(serInfo);
			this.nn_LoadDSData(serInfo);
			return this.EndLoadClass(serInfo, ref nn_state, ref nn_transaction, ref nn_provider, ref nn_cache);
		}
		
		protected virtual void nn_LoadDSData(OdbSerializationLoad serInfo)
		{
			// Each column is read twice: false gives the current value and true gives the
			// original, filling both halves of the field pair.
			_fld__UserId = GuidValueAttribute.ValueFromDS((object)serInfo.GetValue("UserId", false));
			_org__UserId = GuidValueAttribute.ValueFromDS((object)serInfo.GetValue("UserId", true));
			_fld__PropertyName = ((string)(object)serInfo.GetValue("PropertyName", false));
			_org__PropertyName = ((string)(object)serInfo.GetValue("PropertyName", true));
			_fld__ValueType = ((MetaValueTypes)EnumValueAttribute.ValueFromDS((object)serInfo.GetValue("ValueType", false)));
			_org__ValueType = ((MetaValueTypes)EnumValueAttribute.ValueFromDS((object)serInfo.GetValue("ValueType", true)));
			_fld__Text = ((string)(object)serInfo.GetValue("Text", false));
			_org__Text = ((string)(object)serInfo.GetValue("Text", true));
			_fld__DateTime = DateValueAttribute.ValueFromDS((object)serInfo.GetValue("DateTime", false));
			_org__DateTime = DateValueAttribute.ValueFromDS((object)serInfo.GetValue("DateTime", true));
			_fld__Integer = IntegerValueAttribute.ValueFromDS((object)serInfo.GetValue("Integer", false));
			_org__Integer = IntegerValueAttribute.ValueFromDS((object)serInfo.GetValue("Integer", true));
			_fld__FloatValue = DoubleValueAttribute.ValueFromDS((object)serInfo.GetValue("FloatValue", false));
			_org__FloatValue = DoubleValueAttribute.ValueFromDS((object)serInfo.GetValue("FloatValue", true));
			_fld__BoolValue = BooleanValueAttribute.ValueFromDS((object)serInfo.GetValue("BoolValue", false));
			_org__BoolValue = BooleanValueAttribute.ValueFromDS((object)serInfo.GetValue("BoolValue", true));
			// The freshly loaded UserId may differ from the one behind any cached Parent.
			_fld__Parent.Unresolve();
		}
		
		void IOdbView.LoadedDSData(GroupLoader loader)
		{
			nn_LoadedDSData(loader);
		}
		
		protected virtual void nn_LoadedDSData(GroupLoader loader)
		{
			// When the load is part of a group, reading Parent here resolves the link, and the
			// resolved profile is passed to PreloadLink.
			if (LinkToAttribute.LoadedInGroup(loader, null))
			{
				LinkToAttribute.PreloadLink(this.Parent);
			}
		}
		
		void IOdbView.SaveDSData(OdbSerializationSave serInfo)
		{
			this.SaveClass(serInfo);
			nn_SaveDSData(serInfo);
		}
		
		protected virtual void nn_SaveDSData(OdbSerializationSave serInfo)
		{
			// Every column passes both its current and original value to the serializer. ValueType
			// is stored as an int, and BoolValue goes through SaveAsBool.
			serInfo.SetValue("UserId", this, GuidValueAttribute.ValueToDS(_fld__UserId), GuidValueAttribute.ValueToDS(this._org__UserId), typeof(System.Guid));
			serInfo.SetValue("PropertyName", this, _fld__PropertyName, _org__PropertyName, typeof(string));
			serInfo.SetValue("ValueType", this, ((int)(_fld__ValueType)), ((int)(_org__ValueType)), typeof(int));
			serInfo.SetValue("Text", this, _fld__Text, _org__Text, typeof(string));
			serInfo.SetValue("DateTime", this, DateValueAttribute.ValueToDS(_fld__DateTime), DateValueAttribute.ValueToDS(this._org__DateTime), typeof(System.DateTime));
			serInfo.SetValue("Integer", this, IntegerValueAttribute.ValueToDS(_fld__Integer), IntegerValueAttribute.ValueToDS(this._org__Integer), typeof(int));
			serInfo.SetValue("FloatValue", this, DoubleValueAttribute.ValueToDS(_fld__FloatValue), DoubleValueAttribute.ValueToDS(this._org__FloatValue), typeof(double));
			serInfo.SetValue("BoolValue", this, BooleanValueAttribute.SaveAsBool(_fld__BoolValue), BooleanValueAttribute.SaveAsBool(this._org__BoolValue), typeof(bool));
		}
		
		public virtual void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache)
		{
			// Originals are aligned with the current values before creation, so a later undo
			// reverts to the values the object had when it was created.
			nn_committed();
			this.CreateClass(tran, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
		}
		
		void IOdbClass.Undelete()
		{
			this.UndeleteClass(ref nn_state);
		}
		
		void IOdbView.Attach(OdbDataProvider provider, ObDataCache cache)
		{
			this.AttachProvider(provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
		}
		
		public virtual void Delete()
		{
			this.nn_DeleteObject();
			// nn_DeleteObject is an empty hook for subclasses and runs before the base deletion
			// changes the state.
			this.DeleteClass(ref nn_state);
		}
		
		protected virtual void nn_DeleteObject()
		{
		}
		
		void IOdbClass.BeginCommit()
		{
			// Runs VerifyClass and then the length checks below. Either can throw, before any
			// column is written.
			this.VerifyClass();
			nn_verifyData();
		}
		
		protected virtual void nn_verifyData()
		{
			// Null values pass. For example, a 51-character PropertyName throws
			// LengthException("PropertyName", 50).
			if (this.PropertyName != null)
			{
				if (this.PropertyName.Length > 50)
					throw new LengthException("PropertyName", 50);
			}
			if (this.Text != null)
			{
				if (this.Text.Length > 256)
					throw new LengthException("Text", 256);
			}
		}
		
		void IOdbClass.Join(Transaction tran)
		{
			this.JoinTransaction(tran, ref nn_transaction, ref nn_state);
		}
		
		void IOdbClass.Leave(Transaction tran, bool undo)
		{
			// The base helper updates the transaction and state first. Undo then restores the
			// originals and drops the cached Parent; otherwise the current values become the new
			// baseline.
			this.LeaveTransaction(tran, undo, ref nn_transaction, ref nn_state);
			if (undo)
				nn_undo();
			else
				nn_committed();
		}
		
		protected virtual void nn_undo()
		{
			// Fields are written directly, so no PropertyChanged events are raised and the
			// assignment checks are not run.
			this._fld__UserId = this._org__UserId;
			_fld__PropertyName = _org__PropertyName;
			_fld__ValueType = _org__ValueType;
			_fld__Text = _org__Text;
			_fld__DateTime = _org__DateTime;
			_fld__Integer = _org__Integer;
			_fld__FloatValue = _org__FloatValue;
			_fld__BoolValue = _org__BoolValue;
			_fld__Parent.Unresolve();
		}
		
		protected virtual void nn_committed()
		{
			this._org__UserId = this._fld__UserId;
			_org__PropertyName = _fld__PropertyName;
			_org__ValueType = _fld__ValueType;
			_org__Text = _fld__Text;
			_org__DateTime = _fld__DateTime;
			_org__Integer = _fld__Integer;
			_org__FloatValue = _fld__FloatValue;
			_org__BoolValue = _fld__BoolValue;
		}
		
		ObKey IOdbClass.GetForeignKey(int index)
		{
			return nn_GetForeignKey(index);
		}
		
		ObKey IOdbClass.GetForeignKey(Type keyType)
		{
			return nn_GetForeignKey(keyType);
		}
		
		/// <summary>
		/// Index 0 is the only foreign key (Parent); any other index returns null. An empty UserId
		/// produces a DBNull key instead of a key holding an empty Guid.
		/// </summary>
		protected virtual ObKey nn_GetForeignKey(int index)
		{
			if (index == 0)
			{
				if (_fld__UserId == default(Guid))
					return new FK__Parent(((IOdbView)(this)).Provider, DBNull.Value);
				return new FK__Parent(((IOdbView)(this)).Provider, _fld__UserId);
			}
			return null;
		}
		
		/// <summary>
		/// Lookup by key type follows the same rules: only FK__Parent is recognised, and any other
		/// type returns null.
		/// </summary>
		protected virtual ObKey nn_GetForeignKey(Type keyType)
		{
			if (keyType == typeof(FK__Parent))
			{
				if (_fld__UserId == default(Guid))
					return new FK__Parent(((IOdbView)(this)).Provider, DBNull.Value);
				return new FK__Parent(((IOdbView)(this)).Provider, _fld__UserId);
			}
			return null;
		}
		
		/// <summary>
		/// Routes to the typed column that ValueType names. For an unlisted ValueType the getter
		/// returns null and the setter does nothing. The setter unboxes exactly: with ValueType
		/// Integer, setting a boxed 5 stores 5 through Integer, but a boxed long throws
		/// InvalidCastException.
		/// </summary>
		public object Value
		{
			get
			{
				switch (this.ValueType)
				{
					case MetaValueTypes.Text:
						return this.Text;
					case MetaValueTypes.Boolean:
						return this.BoolValue;
					case MetaValueTypes.DateTime:
						return this.DateTime;
					case MetaValueTypes.Integer:
						return this.Integer;
					case MetaValueTypes.FloatingPoint:
						return this.FloatValue;
					default:
						return null;
				}
			}
			set
			{
				switch (this.ValueType)
				{
					case MetaValueTypes.Text:
						this.Text = ((string)(value));
						break;
					case MetaValueTypes.Boolean:
						this.BoolValue = ((bool)(value));
						break;
					case MetaValueTypes.DateTime:
						this.DateTime = ((System.DateTime)(value));
						break;
					case MetaValueTypes.Integer:
						this.Integer = ((int)(value));
						break;
					case MetaValueTypes.FloatingPoint:
						this.FloatValue = ((double)(value));
						break;
				}
			}
		}
		
		public void VerifyObject()
		{
			// Dates with a year below 1753, other than MinValue itself, are reset to MinValue; for
			// example, year 1700 becomes MinValue. The reset goes through the DateTime setter, so
			// its assignment check and change event apply.
			if ((DateTime.Year < 1753) && (DateTime > System.DateTime.MinValue))
				DateTime = System.DateTime.MinValue;
		}
	}
}
