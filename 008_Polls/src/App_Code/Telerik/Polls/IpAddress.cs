/*
 * Maps one row of the sf_Polls_IPData table: an ID, an address of at most 16 characters, a UTC
 * vote date, and the PollID foreign key with a lazily resolved link to its Poll. Each persisted
 * value is kept twice, as a current `_fld__` copy and an original `_org__` copy. Loading fills
 * both copies, saving writes both, committing copies current into original, and an undone
 * transaction copies original back into current. An empty Guid stands for "no value" throughout:
 * the key methods turn it into a DBNull key, and the Poll getter turns it into a null link.
 */
#pragma warning disable 1591

namespace Telerik.Polls {
    using System;
    
    
    /// <summary>
    ///Table-Type IpAddress.
    ///</summary>
    [Norrinex.ORMapper.Base.NObjectAttribute(TableName="sf_Polls_IPData")]
    [Norrinex.ORMapper.Base.DataSourceAttribute()]
    public class IpAddress : Norrinex.ORMapper.Base.IOdbClass, Norrinex.ORMapper.Base.IOdbView, System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>
        /// Provider, cache, transaction and state are held here and exposed read-only through the
        /// explicit interface members. They are changed only by being passed by ref to the helper
        /// calls in loading, Create, Attach, Delete, Undelete and transaction join and leave.
        /// </summary>
        private Norrinex.ORMapper.Base.OdbDataProvider nn_provider;
        
        private Norrinex.ORMapper.Base.ObDataCache nn_cache;
        
        private Norrinex.ORMapper.Base.Transaction nn_transaction;
        
        private Norrinex.ORMapper.Base.OdbObjectStates nn_state;
        
        /// <summary>
        /// Each `_fld__` field holds the working value that the properties read and write. Its
        /// `_org__` twin holds the last loaded or committed value, which nn_undo restores.
        /// </summary>
        private System.Guid _fld__ID;
        
        private System.Guid _org__ID;
        
        private string _fld__Address;
        
        private string _org__Address;
        
        private System.DateTime _fld__VoteDate;
        
        private System.DateTime _org__VoteDate;
        
        private System.Guid _fld__PollID;
        
        private System.Guid _org__PollID;
        
        /// <summary>
        /// This link is reset through Unresolve whenever PollID can change: in the PollID setter,
        /// after a load and in nn_undo.
        /// </summary>
        private Norrinex.ORMapper.Base.LinkToValue<Poll> _fld__Poll;
        
        /// <summary>
        ///Default Constructor
        ///</summary>
        public IpAddress() {
            Norrinex.ORMapper.Base.OdbClassHelper.ContructClass(this);
        }
        
        Norrinex.ORMapper.Base.OdbDataProvider Norrinex.ORMapper.Base.IOdbView.Provider {
            get {
                return this.nn_provider;
            }
        }
        
        Norrinex.ORMapper.Base.ObDataCache Norrinex.ORMapper.Base.IOdbView.Cache {
            get {
                return this.nn_cache;
            }
        }
        
        Norrinex.ORMapper.Base.OdbObjectStates Norrinex.ORMapper.Base.IOdbClass.CurrentState {
            get {
                return this.nn_state;
            }
        }
        
        Norrinex.ORMapper.Base.Transaction Norrinex.ORMapper.Base.IOdbClass.CurrentTransaction {
            get {
                return this.nn_transaction;
            }
        }
        
        /// <summary>
        ///Property for persistent member ID. This is a ControlProperty.
        ///</summary>
        [Norrinex.ORMapper.Base.NControlPropertyAttribute(Norrinex.ORMapper.Base.NControlPropertyTypes.Field)]
        [Norrinex.ORMapper.Base.GuidValueAttribute(AutoGenGUID=true)]
        public virtual System.Guid ID {
            get {
                return this._fld__ID;
            }
            set {
                // The check gets both the old and the new value before the field changes. If it
                // throws, the ID keeps its old value and no change event fires. ID is the only
                // property that goes through CheckCPAssign; the others use CheckAssign.
                Norrinex.ORMapper.Base.OdbClassHelper.CheckCPAssign(this, "ID", this._fld__ID, value);
                this._fld__ID = value;
                this.FirePropertyChanged("ID");
            }
        }
        
        /// <summary>
        ///Property for persistent member Address.
        ///</summary>
        [Norrinex.ORMapper.Base.StringValueAttribute(Length=16)]
        public virtual string Address {
            get {
                return this._fld__Address;
            }
            set {
                // If the check throws, the address stays unchanged and no event is raised. The
                // 16-character limit is not enforced here; it is enforced only when nn_verifyData
                // runs during BeginCommit.
                Norrinex.ORMapper.Base.OdbClassHelper.CheckAssign(this, "Address", this._fld__Address, value);
                this._fld__Address = value;
                this.FirePropertyChanged("Address");
            }
        }
        
        /// <summary>
        ///Property for persistent member VoteDate.
        ///</summary>
        [Telerik.DataAccess.CustomTypes.UtcDateTimeValueAttribute()]
        public virtual System.DateTime VoteDate {
            get {
                return this._fld__VoteDate;
            }
            set {
                Norrinex.ORMapper.Base.OdbClassHelper.CheckAssign(this, "VoteDate", this._fld__VoteDate, value);
                this._fld__VoteDate = value;
                this.FirePropertyChanged("VoteDate");
            }
        }
        
        /// <summary>
        ///Property for persistent member PollID. This is a Foreign-Key.
        ///</summary>
        [Norrinex.ORMapper.Base.GuidValueAttribute()]
        public virtual System.Guid PollID {
            get {
                return this._fld__PollID;
            }
            set {
                Norrinex.ORMapper.Base.OdbClassHelper.CheckAssign(this, "PollID", this._fld__PollID, value);
                this._fld__PollID = value;
                this.FirePropertyChanged("PollID");
                // The link and the foreign key are updated only after the new value is stored, so
                // both see the new PollID.
                this._fld__Poll.Unresolve();
                Norrinex.ORMapper.Base.OdbClassHelper.UpdateFK(this, typeof(FK__Poll));
            }
        }
        
        /// <summary>
        ///Property for persistent navigator Poll. This is a Link-To.
        ///</summary>
        [Norrinex.ORMapper.Base.LinkToAttribute(LinkFields="PollID", Indexed=true, Constraint=Norrinex.ORMapper.Base.ConstraintModes.Undefined)]
        public virtual Poll Poll {
            get {
                // Guid.Empty means the row has no poll, so the link is resolved as null. Any other
                // value builds a Poll key from this object's provider and the PollID, and the link
                // is resolved on every read.
                if ((this._fld__PollID == new System.Guid())) {
                    this._fld__Poll.ResolveNull();
                }
                else {
                    this._fld__Poll.Resolve(new Poll.PrimaryKey(((Norrinex.ORMapper.Base.IOdbView)(this)).Provider, this._fld__PollID), this);
                }
                return this._fld__Poll.Value;
            }
            set {
                // The link itself is never assigned here. Both branches go through the PollID
                // setter, which runs its check, raises the event, resets the link and updates the
                // foreign key. Assigning null stores Guid.Empty. Assigning a Poll whose key is {g}
                // stores g, taken from the first key value, so that value must be a Guid or the
                // cast throws.
                Norrinex.ORMapper.Base.OdbClassHelper.CheckLinkAssign(this, "Poll", this._fld__Poll, value);
                if ((value == null)) {
                    this.PollID = new System.Guid();
                }
                else {
                    object[] keys = ((Norrinex.ORMapper.Base.IOdbClass)(value)).GetPrimaryKey().Keys();
                    this.PollID = ((System.Guid)(keys[0]));
                }
            }
        }

        /// <summary>
        ///Event for property changed.
        ///</summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        ///Fire an event that a property has changed.
        ///</summary>
        public virtual void FirePropertyChanged(string propertyName) {
            // The event field is passed as is, so it may be null when nothing has subscribed.
            Norrinex.ORMapper.Base.OdbClassHelper.PropertyChanged(this.PropertyChanged, this, propertyName);
        }
        
        Norrinex.ORMapper.Base.ObKey Norrinex.ORMapper.Base.IOdbClass.GetPrimaryKey() {
            // An ID not yet assigned gives a DBNull key, for example on a new object before Create
            // gives it a Guid.
            if ((this._fld__ID == new System.Guid())) {
                return new PrimaryKey(this.nn_provider, System.DBNull.Value);
            }
            else {
                return new PrimaryKey(this.nn_provider, this._fld__ID);
            }
        }
        
        /// <summary>
        /// The steps must run in this order: BeginLoadClass, then the field fill, then
        /// EndLoadClass. EndLoadClass gets the four state fields by ref, and its return value is
        /// what the caller receives.
        /// </summary>
        Norrinex.ORMapper.Base.IOdbView Norrinex.ORMapper.Base.IOdbView.LoadDSData(Norrinex.ORMapper.Base.OdbSerializationLoad serInfo) {
            Norrinex.ORMapper.Base.OdbClassHelper.BeginLoadClass(this, serInfo);
            this.nn_LoadDSData(serInfo);
            return Norrinex.ORMapper.Base.OdbClassHelper.EndLoadClass(this, serInfo, ref this.nn_state, ref this.nn_transaction, ref this.nn_provider, ref this.nn_cache);
        }
        
        protected virtual void nn_LoadDSData(Norrinex.ORMapper.Base.OdbSerializationLoad serInfo) {
            // In each pair of reads, the false flag supplies the current value and the true flag
            // the original, matching the `_fld__` and `_org__` targets.
            this._fld__ID = Norrinex.ORMapper.Base.GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", false));
            this._org__ID = Norrinex.ORMapper.Base.GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", true));
            this._fld__Address = ((string)(serInfo.GetValue("Address", false)));
            this._org__Address = ((string)(serInfo.GetValue("Address", true)));
            this._fld__VoteDate = Telerik.DataAccess.CustomTypes.UtcDateTimeValueAttribute.ValueFromDS(serInfo.GetValue("VoteDate", false));
            this._org__VoteDate = Telerik.DataAccess.CustomTypes.UtcDateTimeValueAttribute.ValueFromDS(serInfo.GetValue("VoteDate", true));
            this._fld__PollID = Norrinex.ORMapper.Base.GuidValueAttribute.ValueFromDS(serInfo.GetValue("PollID", false));
            this._org__PollID = Norrinex.ORMapper.Base.GuidValueAttribute.ValueFromDS(serInfo.GetValue("PollID", true));
            // Freshly loaded data may carry a different PollID, so any previously resolved Poll is
            // dropped.
            this._fld__Poll.Unresolve();
        }
        
        void Norrinex.ORMapper.Base.IOdbView.LoadedDSData(Norrinex.ORMapper.Base.GroupLoader loader) {
            this.nn_LoadedDSData(loader);
        }
        
        protected virtual void nn_LoadedDSData(Norrinex.ORMapper.Base.GroupLoader loader) {
            if (Norrinex.ORMapper.Base.LinkToAttribute.LoadedInGroup(loader, null)) {
                // Reading this.Poll runs its getter, so the link is resolved, or set null for an
                // empty PollID, before PreloadLink receives it.
                Norrinex.ORMapper.Base.LinkToAttribute.PreloadLink(this.Poll);
            }
        }
        
        void Norrinex.ORMapper.Base.IOdbView.SaveDSData(Norrinex.ORMapper.Base.OdbSerializationSave serInfo) {
            // The helper's save runs before the field values are written.
            Norrinex.ORMapper.Base.OdbClassHelper.SaveClass(this, serInfo);
            this.nn_SaveDSData(serInfo);
        }
        
        protected virtual void nn_SaveDSData(Norrinex.ORMapper.Base.OdbSerializationSave serInfo) {
            // Both the current and the original value go out for every column. The Guid and date
            // values are converted with ValueToDS; Address is passed unchanged.
            serInfo.SetValue("ID", this, Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(this._fld__ID), Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(this._org__ID), typeof(System.Guid));
            serInfo.SetValue("Address", this, this._fld__Address, this._org__Address, typeof(string));
            serInfo.SetValue("VoteDate", this, Telerik.DataAccess.CustomTypes.UtcDateTimeValueAttribute.ValueToDS(this._fld__VoteDate), Telerik.DataAccess.CustomTypes.UtcDateTimeValueAttribute.ValueToDS(this._org__VoteDate), typeof(System.DateTime));
            serInfo.SetValue("PollID", this, Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(this._fld__PollID), Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(this._org__PollID), typeof(System.Guid));
        }
        
        public virtual void Create(Norrinex.ORMapper.Base.Transaction tran, Norrinex.ORMapper.Base.OdbDataProvider provider, Norrinex.ORMapper.Base.ObDataCache cache) {
            // A caller-supplied non-empty ID is kept. This direct assignment bypasses
            // CheckCPAssign and raises no change event.
            if ((this._fld__ID == new System.Guid())) {
                this._fld__ID = System.Guid.NewGuid();
            }
            // Snapshotting before CreateClass makes the originals equal to the values being
            // created, so a later undo returns to them rather than to defaults.
            this.nn_committed();
            Norrinex.ORMapper.Base.OdbClassHelper.CreateClass(this, tran, provider, cache, ref this.nn_state, ref this.nn_provider, ref this.nn_cache);
        }
        
        void Norrinex.ORMapper.Base.IOdbClass.Undelete() {
            Norrinex.ORMapper.Base.OdbClassHelper.UndeleteClass(this, ref this.nn_state);
        }
        
        void Norrinex.ORMapper.Base.IOdbView.Attach(Norrinex.ORMapper.Base.OdbDataProvider provider, Norrinex.ORMapper.Base.ObDataCache cache) {
            Norrinex.ORMapper.Base.OdbClassHelper.AttachProvider(this, provider, cache, ref this.nn_state, ref this.nn_provider, ref this.nn_cache);
        }
        
        public virtual void Delete() {
            // The overridable hook runs before DeleteClass; here it is empty.
            this.nn_DeleteObject();
            Norrinex.ORMapper.Base.OdbClassHelper.DeleteClass(this, ref this.nn_state);
        }
        
        protected virtual void nn_DeleteObject() {
        }
        
        void Norrinex.ORMapper.Base.IOdbClass.BeginCommit() {
            // The helper's verification runs first, then the field limits of this class.
            Norrinex.ORMapper.Base.OdbClassHelper.VerifyClass(this);
            this.nn_verifyData();
        }
        
        protected virtual void nn_verifyData() {
            if ((this.Address != null)) {
                if ((this.Address.Length > 16)) {
                    throw new Norrinex.ORMapper.Base.LengthException("Address", 16);
                }
            }
        }
        
        void Norrinex.ORMapper.Base.IOdbClass.Join(Norrinex.ORMapper.Base.Transaction tran) {
            Norrinex.ORMapper.Base.OdbClassHelper.JoinTransaction(this, tran, ref this.nn_transaction, ref this.nn_state);
        }
        
        void Norrinex.ORMapper.Base.IOdbClass.Leave(Norrinex.ORMapper.Base.Transaction tran, bool undo) {
            // The transaction state is updated by the helper first. Only then are the field copies
            // either rolled back or accepted.
            Norrinex.ORMapper.Base.OdbClassHelper.LeaveTransaction(this, tran, undo, ref this.nn_transaction, ref this.nn_state);
            if (undo) {
                this.nn_undo();
            }
            else {
                this.nn_committed();
            }
        }
        
        protected virtual void nn_undo() {
            // The values are restored straight into the fields, so no property checks run and no
            // change events fire.
            this._fld__ID = this._org__ID;
            this._fld__Address = this._org__Address;
            this._fld__VoteDate = this._org__VoteDate;
            this._fld__PollID = this._org__PollID;
            this._fld__Poll.Unresolve();
        }
        
        protected virtual void nn_committed() {
            // PollID does not change here, so the Poll link is left as it is.
            this._org__ID = this._fld__ID;
            this._org__Address = this._fld__Address;
            this._org__VoteDate = this._fld__VoteDate;
            this._org__PollID = this._fld__PollID;
        }
        
        Norrinex.ORMapper.Base.ObKey Norrinex.ORMapper.Base.IOdbClass.GetForeignKey(int index) {
            return this.nn_GetForeignKey(index);
        }
        
        Norrinex.ORMapper.Base.ObKey Norrinex.ORMapper.Base.IOdbClass.GetForeignKey(System.Type keyType) {
            return this.nn_GetForeignKey(keyType);
        }
        
        /// <summary>
        /// Index 0 is the only foreign key; any other index returns null. An empty PollID yields a
        /// DBNull FK__Poll key.
        /// </summary>
        protected virtual Norrinex.ORMapper.Base.ObKey nn_GetForeignKey(int index) {
            if ((index == 0)) {
                if ((this._fld__PollID == new System.Guid())) {
                    return new FK__Poll(((Norrinex.ORMapper.Base.IOdbView)(this)).Provider, System.DBNull.Value);
                }
                else {
                    return new FK__Poll(((Norrinex.ORMapper.Base.IOdbView)(this)).Provider, this._fld__PollID);
                }
            }
            return null;
        }
        
        protected virtual Norrinex.ORMapper.Base.ObKey nn_GetForeignKey(System.Type keyType) {
            // FK__Poll is the only key type recognised; any other type returns null.
            if ((keyType == typeof(FK__Poll))) {
                if ((this._fld__PollID == new System.Guid())) {
                    return new FK__Poll(((Norrinex.ORMapper.Base.IOdbView)(this)).Provider, System.DBNull.Value);
                }
                else {
                    return new FK__Poll(((Norrinex.ORMapper.Base.IOdbView)(this)).Provider, this._fld__PollID);
                }
            }
            return null;
        }
        
        /// <summary>
        /// The primary key wraps the single ID Guid: equality, hash and Keys() all use just that
        /// value.
        /// </summary>
        public class PrimaryKey : Norrinex.ORMapper.Base.ObKey {
            
            private System.Guid f__ID;
            
            public PrimaryKey(Norrinex.ORMapper.Base.OdbDataProvider _provider, System.Guid p__ID) : 
                    base(_provider) {
                this.f__ID = p__ID;
            }
            
            public PrimaryKey(Norrinex.ORMapper.Base.ObKey key) : 
                    base(key) {
                // The first value of the given key must be a Guid, or the cast throws.
                object[] keys = key.Keys();
                this.f__ID = ((System.Guid)(keys[0]));
            }
            
            /// <summary>
            /// f__ID is left at its default, Guid.Empty, so Keys() returns an empty Guid for such a
            /// key.
            /// </summary>
            public PrimaryKey(Norrinex.ORMapper.Base.OdbDataProvider _provider, System.DBNull _null) : 
                    base(_provider, _null) {
            }
            
            protected override bool KeysEqual(Norrinex.ORMapper.Base.ObKey key) {
                // The cast requires the argument to be a PrimaryKey; any other key type throws.
                return (this.f__ID == ((PrimaryKey)(key)).f__ID);
            }
            
            protected override int KeysHash() {
                return this.f__ID.GetHashCode();
            }
            
            public override object[] Keys() {
                return new object[] {
                        this.f__ID};
            }
        }
        
        /// <summary>
        /// The foreign key has the same shape as PrimaryKey but wraps PollID. It is built by
        /// nn_GetForeignKey and named by type in the PollID setter's UpdateFK call.
        /// </summary>
        public class FK__Poll : Norrinex.ORMapper.Base.ObKey {
            
            private System.Guid f__PollID;
            
            public FK__Poll(Norrinex.ORMapper.Base.OdbDataProvider _provider, System.Guid p__PollID) : 
                    base(_provider) {
                this.f__PollID = p__PollID;
            }
            
            public FK__Poll(Norrinex.ORMapper.Base.ObKey key) : 
                    base(key) {
                object[] keys = key.Keys();
                // The first value of the given key must be a Guid, or the cast throws.
                this.f__PollID = ((System.Guid)(keys[0]));
            }
            
            public FK__Poll(Norrinex.ORMapper.Base.OdbDataProvider _provider, System.DBNull _null) : 
                    base(_provider, _null) {
            }
            
            protected override bool KeysEqual(Norrinex.ORMapper.Base.ObKey key) {
                // The cast requires the argument to be an FK__Poll.
                return (this.f__PollID == ((FK__Poll)(key)).f__PollID);
            }
            
            protected override int KeysHash() {
                return this.f__PollID.GetHashCode();
            }
            
            public override object[] Keys() {
                return new object[] {
                        this.f__PollID};
            }
        }
    }
}

#pragma warning restore 1591
