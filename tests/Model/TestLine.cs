/*
 * Maps one row of table test_Line to an object with an ID, the OrderID of its order and a Text of
 * up to 100 characters. Each stored column has a current field and an original copy. Loading fills
 * both copies, nn_committed copies current to original on Create and on a committed Leave, and
 * nn_undo copies them back on an undone Leave. Order_lnk resolves the TestOrder from OrderID on
 * each read, and each OrderID change unresolves it and refreshes FK__Order_lnk. PrimaryKey and
 * FK__Order_lnk each wrap one Guid, and an empty Guid becomes a DBNull key.
 */
namespace Tests.Model
{
	using System;
	using System.ComponentModel;
	using Norrinex.ORMapper.Base;


	/// <summary>
	/// Persistent test class: a line of a TestOrder, linked to it through OrderID.
	/// Written the way the generator emits a class (see ClassGenBase, LinkPropertyGenerator).
	/// </summary>
	[NObject(TableName="test_Line")]
	[DataSource]
	public class TestLine : IOdbClass, IOdbView, INotifyPropertyChanged
	{
		private Guid _fld__ID;
		/// <summary>
		/// Original ID as last loaded or committed; it is saved next to the current value and
		/// restored by nn_undo.
		/// </summary>
		private Guid _org__ID;
		private Guid _fld__OrderID;
		private Guid _org__OrderID;
		/// <summary>
		/// The resolved order is neither saved nor undone; it is only unresolved whenever OrderID
		/// may have changed.
		/// </summary>
		private LinkToValue<TestOrder> _fld__Order_lnk;
		private string _fld__Text;
		private string _org__Text;

		public TestLine()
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

		[GuidValueAttribute()]
		public virtual Guid OrderID
		{
			get { return this._fld__OrderID; }
			set {
				OdbClassHelper.CheckAssign(this, "OrderID", this._fld__OrderID, value);
				this._fld__OrderID = value;
				FirePropertyChanged("OrderID");
				// The cached order may belong to the old OrderID, so it is dropped before the next
				// read, and the foreign key is brought up to date.
				this._fld__Order_lnk.Unresolve();
				OdbClassHelper.UpdateFK(this, typeof(FK__Order_lnk));
			}
		}

		[LinkToAttribute(LinkFields="OrderID", Indexed=true)]
		public virtual TestOrder Order_lnk
		{
			get {
				// An empty Guid means no order: the link resolves to null instead of looking up a
				// TestOrder under an empty key.
				if (this._fld__OrderID == default(Guid)) {
					this._fld__Order_lnk.ResolveNull();
				}
				else {
					this._fld__Order_lnk.Resolve(new TestOrder.PrimaryKey(((IOdbView) this).Provider, this._fld__OrderID), this);
				}
				return this._fld__Order_lnk.Value;
			}
			set
			{
				OdbClassHelper.CheckLinkAssign(this, "Order_lnk", this._fld__Order_lnk, value);
				// Setting the link only writes OrderID, so the change runs through that setter's
				// check, notification and link reset. Null clears OrderID to Guid.Empty.
				if (value == null) {
					OrderID = default(Guid);
				} else {
					// Element 0 is the order's ID, because TestOrder.PrimaryKey.Keys returns a
					// single Guid.
					object[] ok = ((IOdbClass)value).GetPrimaryKey().Keys();
					OrderID = (Guid)(ok[0]);
				}
			}
		}

		[StringValueAttribute(Length=100)]
		public virtual string Text
		{
			get { return this._fld__Text; }
			set {
				OdbClassHelper.CheckAssign(this, "Text", this._fld__Text, value);
				this._fld__Text = value;
				FirePropertyChanged("Text");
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
			// A line with no ID yet gets a key over DBNull rather than one over Guid.Empty.
			if (this._fld__ID == default(Guid)) {
				return new PrimaryKey(this.nn_provider, DBNull.Value);
			} else {
				return new PrimaryKey(this.nn_provider, this._fld__ID);
			}
		}

		IOdbView IOdbView.LoadDSData(OdbSerializationLoad serInfo)
		{
			// Begin, field copy and End run in this order; EndLoadClass receives state,
			// transaction, provider and cache by ref, and its return value is what the load
			// yields.
			OdbClassHelper.BeginLoadClass(this, serInfo);
			this.nn_LoadDSData(serInfo);
			return OdbClassHelper.EndLoadClass(this, serInfo, ref nn_state, ref nn_transaction, ref nn_provider, ref nn_cache);
		}
		protected virtual void nn_LoadDSData(OdbSerializationLoad serInfo)
		{
			// Each column is read twice: with false for the current value and with true for the
			// original one.
			this._fld__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", false));
			this._org__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", true));
			this._fld__OrderID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("OrderID", false));
			this._org__OrderID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("OrderID", true));
			// The link is unresolved because OrderID has just been replaced.
			this._fld__Order_lnk.Unresolve();
			this._fld__Text = StringValueAttribute.ValueFromDS(serInfo.GetValue("Text", false));
			this._org__Text = StringValueAttribute.ValueFromDS(serInfo.GetValue("Text", true));
		}


		void IOdbView.LoadedDSData(GroupLoader loader)
		{
			nn_LoadedDSData(loader);
		}
		/// <summary>
		/// When LoadedInGroup is true for a null group name, reading Order_lnk resolves the order,
		/// and PreloadLink is handed the result.
		/// </summary>
		protected virtual void nn_LoadedDSData(GroupLoader loader)
		{
			{ if (LinkToAttribute.LoadedInGroup(loader, (string)null)) {LinkToAttribute.PreloadLink(this.Order_lnk);}; }
		}

		void IOdbView.SaveDSData(OdbSerializationSave serInfo)
		{
			OdbClassHelper.SaveClass(this, serInfo);
			this.nn_SaveDSData(serInfo);
		}
		protected virtual void nn_SaveDSData(OdbSerializationSave serInfo)
		{
			// Each column goes out with its current and original value; OrderID is written as a
			// Guid, and the link itself is not saved.
			serInfo.SetValue("ID", this, GuidValueAttribute.ValueToDS(this._fld__ID), GuidValueAttribute.ValueToDS(this._org__ID), typeof(Guid));
			serInfo.SetValue("OrderID", this, GuidValueAttribute.ValueToDS(this._fld__OrderID), GuidValueAttribute.ValueToDS(this._org__OrderID), typeof(Guid));
			serInfo.SetValue("Text", this, StringValueAttribute.ValueToDS(this._fld__Text), StringValueAttribute.ValueToDS(this._org__Text), typeof(string));
		}

		public virtual void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache)
		{
			// A line created without an ID gets a new Guid here. This happens before nn_committed,
			// so the original ID gets the same value.
			if (this._fld__ID == default(Guid)) {
				this._fld__ID = Guid.NewGuid();
			}
			// Copying to the originals before CreateClass makes the new values the baseline, so a
			// later undo returns to them and not to empty fields.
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
			// nn_DeleteObject is empty in this class; TestOrder overrides its own to check its
			// lines before deletion.
			this.nn_DeleteObject();
			OdbClassHelper.DeleteClass (this, ref nn_state);
		}
		protected virtual void nn_DeleteObject()
		{
		}
		void IOdbClass.BeginCommit()
		{
			OdbClassHelper.VerifyClass(this);
			this.nn_verifyData();
		}
		protected virtual void nn_verifyData()
		{
			// Only Text is checked: more than 100 characters throws LengthException, and null
			// passes.
			if (this.Text != null) {
				if (this.Text.Length > 100) {
					throw new LengthException("Text", 100);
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
			// Undo rolls the fields back to the originals, while commit makes the current values
			// the new originals.
			if(undo) {
				this.nn_undo();
			} else {
				this.nn_committed();
			}
		}
		protected virtual void nn_undo()
		{
			this._fld__ID = this._org__ID;
			this._fld__OrderID = this._org__OrderID;
			// OrderID may just have been rolled back, so the cached order is dropped.
			this._fld__Order_lnk.Unresolve();
			this._fld__Text = this._org__Text;
		}
		/// <summary>
		/// Order_lnk has no original copy, so only the three stored columns are copied.
		/// </summary>
		protected virtual void nn_committed()
		{
			this._org__ID = this._fld__ID;
			this._org__OrderID = this._fld__OrderID;
			this._org__Text = this._fld__Text;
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
		protected virtual ObKey nn_GetForeignKey(int index)
		{
			// Index 0 is the only foreign key, the one to the order; any other index gives null.
			if (index == 0) {
				if (this._fld__OrderID == default(Guid)) {
					return new FK__Order_lnk(((IOdbView) this).Provider, DBNull.Value);
				}
				return new FK__Order_lnk(((IOdbView) this).Provider, this._fld__OrderID);
			}
			return null;
		}
		protected virtual ObKey nn_GetForeignKey(Type keyType)
		{
			// Only FK__Order_lnk is known here; any other key type gives null.
			if ((keyType == typeof(FK__Order_lnk))) {
				if (this._fld__OrderID == default(Guid)) {
					return new FK__Order_lnk(((IOdbView) this).Provider, DBNull.Value);
				}
				return new FK__Order_lnk(((IOdbView) this).Provider, this._fld__OrderID);
			}
			return null;
		}
		#endregion
		/// <summary>
		/// Key over the line's ID. The DBNull constructor leaves f__ID empty and passes the null to
		/// ObKey.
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
			/// <summary>
			/// Equality and hash use only f__ID; the cast expects the other key to be a PrimaryKey
			/// too.
			/// </summary>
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
		/// Same shape as PrimaryKey but over OrderID, so all lines of one order produce equal keys.
		/// </summary>
		public class FK__Order_lnk : ObKey
		{
			private Guid f__OrderID;
			public FK__Order_lnk(OdbDataProvider _provider, Guid p__OrderID) : base(_provider)
			{
				this.f__OrderID = p__OrderID;
			}
			/// <summary>
			/// TestOrder uses this constructor to turn its own primary key into the key its lines
			/// carry, copying the single Guid at index 0.
			/// </summary>
			public FK__Order_lnk(ObKey key) : base(key)
			{
				object[] keys = key.Keys();
				this.f__OrderID = (System.Guid) keys[0];
			}
			public FK__Order_lnk(OdbDataProvider _provider, System.DBNull _null) : base(_provider, _null)
			{
			}
			protected override bool KeysEqual(ObKey key) {
				return this.f__OrderID == ((FK__Order_lnk)key).f__OrderID;
			}
			protected override int KeysHash() {
				return this.f__OrderID.GetHashCode();
			}
			public override object[] Keys() {
				return new object[] {this.f__OrderID};
			}
		}
	}
}
