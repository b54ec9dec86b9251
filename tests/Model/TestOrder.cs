/*
 * Maps one row of table test_Order: ID, a unique Name of up to 50 characters, Amount, Active, a
 * Version control value, a Created date, and the Lines relation to the TestLine rows that point
 * here through Order_lnk. Current and original field pairs drive load, save, undo and commit the
 * same way as in TestLine, and Lines stays outside them. Lines is built on first read and
 * refreshed against this order's key on every read. Delete has Lines check the linked lines first.
 * The order has no foreign keys of its own.
 */
namespace Tests.Model
{
	using System;
	using System.ComponentModel;
	using Norrinex.ORMapper.Base;


	/// <summary>
	/// Persistent test class: an order with a unique name, a version and a relation to its lines.
	/// Written the way the generator emits a class (see ClassGenBase).
	/// </summary>
	[NObject(TableName="test_Order")]
	[DataSource]
	public class TestOrder : IOdbClass, IOdbView, INotifyPropertyChanged
	{
		private Guid _fld__ID;
		private Guid _org__ID;
		private string _fld__Name;
		private string _org__Name;
		private int _fld__Amount;
		private int _org__Amount;
		private bool _fld__Active;
		private bool _org__Active;
		private long _fld__Version;
		private long _org__Version;
		private DateTime _fld__Created;
		private DateTime _org__Created;
		/// <summary>
		/// Lines has no original copy; the getter creates it lazily, and each load replaces it.
		/// </summary>
		private Relation__Lines _fld__Lines;

		public TestOrder()
		{
			OdbClassHelper.ContructClass((IOdbView)this);
		}
		/// <summary>
		///Access to the IOdbView interface
		/// </summary>
		private OdbDataProvider nn_provider;
		OdbDataProvider IOdbView.Provider
		{
			get { return this.nn_provider; }
		}
		private ObDataCache nn_cache;
		ObDataCache IOdbView.Cache
		{
			get { return this.nn_cache; }
		}
		private OdbObjectStates nn_state;
		OdbObjectStates IOdbClass.CurrentState
		{
			get { return this.nn_state; }
		}
		private Transaction nn_transaction;
		Transaction IOdbClass.CurrentTransaction
		{
			get { return this.nn_transaction;}
		}

		[NControlPropertyAttribute(NControlPropertyTypes.Identity)]
		[GuidValueAttribute(AutoGenGUID=true)]
		public virtual Guid ID
		{
			get { return this._fld__ID; }
			set {
				OdbClassHelper.CheckCPAssign(this, "ID", this._fld__ID, value);
				this._fld__ID = value;
				FirePropertyChanged("ID");
			}
		}

		/// <summary>
		/// The 50-character limit is enforced in nn_verifyData, and the column is indexed as unique
		/// under test_Order_Name.
		/// </summary>
		[StringValueAttribute(Length=50)]
		[IndexAttribute("test_Order_Name", Unique=true)]
		public virtual string Name
		{
			get { return this._fld__Name; }
			set {
				OdbClassHelper.CheckAssign(this, "Name", this._fld__Name, value);
				this._fld__Name = value;
				FirePropertyChanged("Name");
			}
		}

		[IntegerValueAttribute()]
		public virtual int Amount
		{
			get { return this._fld__Amount; }
			set {
				OdbClassHelper.CheckAssign(this, "Amount", this._fld__Amount, value);
				this._fld__Amount = value;
				FirePropertyChanged("Amount");
			}
		}

		[BooleanValueAttribute()]
		public virtual bool Active
		{
			get { return this._fld__Active; }
			set {
				OdbClassHelper.CheckAssign(this, "Active", this._fld__Active, value);
				this._fld__Active = value;
				FirePropertyChanged("Active");
			}
		}

		/// <summary>
		/// Like ID, Version is a control property and so is assigned through CheckCPAssign rather
		/// than CheckAssign.
		/// </summary>
		[NControlPropertyAttribute(NControlPropertyTypes.Version)]
		[LongValueAttribute()]
		public virtual long Version
		{
			get { return this._fld__Version; }
			set {
				OdbClassHelper.CheckCPAssign(this, "Version", this._fld__Version, value);
				this._fld__Version = value;
				FirePropertyChanged("Version");
			}
		}

		/// <summary>
		/// The property is declared with DateValueAttribute, but loading and saving go through
		/// Telerik.DataAccess.CustomTypes.UtcDateTimeValueAttribute.
		/// </summary>
		[DateValueAttribute()]
		public virtual DateTime Created
		{
			get { return this._fld__Created; }
			set {
				OdbClassHelper.CheckAssign(this, "Created", this._fld__Created, value);
				this._fld__Created = value;
				FirePropertyChanged("Created");
			}
		}

		[RelationToAttribute(ChildLinkProperty="Order_lnk")]
		public virtual Relation__Lines Lines
		{
			get {
				if (this._fld__Lines == null) {
					// The new relation gets false for fLoaded, together with the name of the child
					// link it follows.
					this._fld__Lines = new Relation__Lines(this, "Order_lnk", false);
				}
				// The relation object is kept across reads, but DoAutoRefresh runs on every read.
				// Its key comes from this order's primary key, so an order without an ID gives a
				// key over DBNull.
				this._fld__Lines.DoAutoRefresh(new TestLine.FK__Order_lnk(((IOdbClass)this).GetPrimaryKey()));
				return this._fld__Lines;
			}
		}

		private PropertyChangedEventHandler _notificationEvent;
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				this._notificationEvent += value;
			}
			remove
			{
				this._notificationEvent -= value;
			}
		}
		public virtual void FirePropertyChanged(string propertyName)
		{
			OdbClassHelper.PropertyChanged (_notificationEvent, this, propertyName);
		}
		ObKey IOdbClass.GetPrimaryKey()
		{
			// An unsaved order with an empty ID gets a DBNull key, and any lines keyed from it get
			// a DBNull FK__Order_lnk as well.
			if (this._fld__ID == default(Guid)) {
				return new PrimaryKey(this.nn_provider, DBNull.Value);
			} else {
				return new PrimaryKey(this.nn_provider, this._fld__ID);
			}
		}

		IOdbView IOdbView.LoadDSData(OdbSerializationLoad serInfo)
		{
			OdbClassHelper.BeginLoadClass(this, serInfo);
			this.nn_LoadDSData(serInfo);
			return OdbClassHelper.EndLoadClass(this, serInfo, ref nn_state, ref nn_transaction, ref nn_provider, ref nn_cache);
		}
		protected virtual void nn_LoadDSData(OdbSerializationLoad serInfo)
		{
			this._fld__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", false));
			this._org__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", true));
			this._fld__Name = StringValueAttribute.ValueFromDS(serInfo.GetValue("Name", false));
			this._org__Name = StringValueAttribute.ValueFromDS(serInfo.GetValue("Name", true));
			this._fld__Amount = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("Amount", false));
			this._org__Amount = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("Amount", true));
			// Active is read with ValueFromDS but written with SaveAsBool in nn_SaveDSData.
			this._fld__Active = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("Active", false));
			this._org__Active = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("Active", true));
			this._fld__Version = LongValueAttribute.ValueFromDS(serInfo.GetValue("Version", false));
			this._org__Version = LongValueAttribute.ValueFromDS(serInfo.GetValue("Version", true));
			this._fld__Created = Telerik.DataAccess.CustomTypes.UtcDateTimeValueAttribute.ValueFromDS(serInfo.GetValue("Created", false));
			this._org__Created = Telerik.DataAccess.CustomTypes.UtcDateTimeValueAttribute.ValueFromDS(serInfo.GetValue("Created", true));
			// Lines is replaced by a fresh, not-loaded relation on each load, so a relation built
			// before the load is not reused.
			this._fld__Lines = new Relation__Lines(this, "Order_lnk", false);
		}


		void IOdbView.LoadedDSData(GroupLoader loader)
		{
			nn_LoadedDSData(loader);
		}
		/// <summary>
		/// Empty, because TestOrder has no link property to preload.
		/// </summary>
		protected virtual void nn_LoadedDSData(GroupLoader loader)
		{
		}

		void IOdbView.SaveDSData(OdbSerializationSave serInfo)
		{
			OdbClassHelper.SaveClass(this, serInfo);
			this.nn_SaveDSData(serInfo);
		}
		protected virtual void nn_SaveDSData(OdbSerializationSave serInfo)
		{
			serInfo.SetValue("ID", this, GuidValueAttribute.ValueToDS(this._fld__ID), GuidValueAttribute.ValueToDS(this._org__ID), typeof(Guid));
			serInfo.SetValue("Name", this, StringValueAttribute.ValueToDS(this._fld__Name), StringValueAttribute.ValueToDS(this._org__Name), typeof(string));
			serInfo.SetValue("Amount", this, IntegerValueAttribute.ValueToDS(this._fld__Amount), IntegerValueAttribute.ValueToDS(this._org__Amount), typeof(int));
			// Active is saved with SaveAsBool, as GetTestOrders does for its Active parameter.
			serInfo.SetValue("Active", this, BooleanValueAttribute.SaveAsBool(this._fld__Active), BooleanValueAttribute.SaveAsBool(this._org__Active), typeof(bool));
			serInfo.SetValue("Version", this, LongValueAttribute.ValueToDS(this._fld__Version), LongValueAttribute.ValueToDS(this._org__Version), typeof(long));
			serInfo.SetValue("Created", this, Telerik.DataAccess.CustomTypes.UtcDateTimeValueAttribute.ValueToDS(this._fld__Created), Telerik.DataAccess.CustomTypes.UtcDateTimeValueAttribute.ValueToDS(this._org__Created), typeof(DateTime));
		}

		public virtual void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache)
		{
			// A missing ID is generated before the originals are copied, so the original ID and
			// the current ID match after Create.
			if (this._fld__ID == default(Guid)) {
				this._fld__ID = Guid.NewGuid();
			}
			this.nn_committed();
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
			this.nn_DeleteObject();
			OdbClassHelper.DeleteClass (this, ref nn_state);
		}
		protected virtual void nn_DeleteObject()
		{
			// CheckDelete receives the key that this order's lines hold in FK__Order_lnk, along
			// with their link property name, and runs before DeleteClass changes the state.
			this.Lines.CheckDelete(new TestLine.FK__Order_lnk(((IOdbClass)this).GetPrimaryKey()), "Order_lnk");
		}
		void IOdbClass.BeginCommit()
		{
			OdbClassHelper.VerifyClass(this);
			this.nn_verifyData();
		}
		protected virtual void nn_verifyData()
		{
			// Name longer than 50 characters throws LengthException; null passes, and no other
			// field is checked.
			if (this.Name != null) {
				if (this.Name.Length > 50) {
					throw new LengthException("Name", 50);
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
			if(undo) {
				this.nn_undo();
			} else {
				this.nn_committed();
			}
		}
		/// <summary>
		/// Lines is not rolled back; only the six stored columns are restored.
		/// </summary>
		protected virtual void nn_undo()
		{
			this._fld__ID = this._org__ID;
			this._fld__Name = this._org__Name;
			this._fld__Amount = this._org__Amount;
			this._fld__Active = this._org__Active;
			this._fld__Version = this._org__Version;
			this._fld__Created = this._org__Created;
		}
		protected virtual void nn_committed()
		{
			this._org__ID = this._fld__ID;
			this._org__Name = this._fld__Name;
			this._org__Amount = this._fld__Amount;
			this._org__Active = this._fld__Active;
			this._org__Version = this._fld__Version;
			this._org__Created = this._fld__Created;
		}
		#region Indexers
		ObKey IOdbClass.GetForeignKey(int index)
		{
			return this.nn_GetForeignKey(index);
		}
		ObKey IOdbClass.GetForeignKey(Type keyType)
		{
			return this.nn_GetForeignKey(keyType);
		}
		/// <summary>
		/// TestOrder has no links, so every index and every key type gives null.
		/// </summary>
		protected virtual ObKey nn_GetForeignKey(int index)
		{
			return null;
		}
		protected virtual ObKey nn_GetForeignKey(Type keyType)
		{
			return null;
		}
		#endregion
		/// <summary>
		/// A single-Guid key like TestLine.PrimaryKey but a separate type, so KeysEqual casts the
		/// other key to this type.
		/// </summary>
		public class PrimaryKey : ObKey
		{
			private Guid f__ID;
			public PrimaryKey(OdbDataProvider _provider, Guid p__ID) : base(_provider)
			{
				this.f__ID = p__ID;
			}
			public PrimaryKey(ObKey key) : base(key)
			{
				object[] keys = key.Keys();
				this.f__ID = (System.Guid) keys[0];
			}
			public PrimaryKey(OdbDataProvider _provider, System.DBNull _null) : base(_provider, _null)
			{
			}
			protected override bool KeysEqual(ObKey key) {
				return this.f__ID == ((PrimaryKey)key).f__ID;
			}
			protected override int KeysHash() {
				return this.f__ID.GetHashCode();
			}
			public override object[] Keys() {
				return new object[] {this.f__ID};
			}
		}
		/// <summary>
		/// Typed relation to TestLine lines; the constructor only forwards the parent, the link
		/// property name and the loaded flag to Relation.
		/// </summary>
		public class Relation__Lines : Relation<TestLine>
		{
			public Relation__Lines(IOdbClass parent, string linkProperty, bool fLoaded) : base(parent, linkProperty, fLoaded)
			{
			}
		}
	}
}
