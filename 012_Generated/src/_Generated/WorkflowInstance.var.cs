/*
 * Maps WorkflowInstance to the sf_WorkflowInstance table. The composite key is ID plus Type,
 * Status is stored as an int, and a link to PersistedActivity goes through Activity_ID. Every
 * mapped column is held twice: a current value and an original value. Loading fills both copies
 * and saving writes both. Leaving a transaction either copies the originals back (undo) or copies
 * the current values over the originals (commit). The link target is resolved lazily from
 * Activity_ID, so any change to that ID or an undo drops the resolved object. The state,
 * transaction, provider and cache fields are filled only through ref arguments passed to
 * OdbClassHelper during load, create, join and attach.
 */
using System.Runtime.CompilerServices;
using System;
using Norrinex.ORMapper.Base;

namespace Telerik.Workflow {
    [Norrinex.ORMapper.Base.NObjectAttribute(TableName="sf_WorkflowInstance")]
    [Norrinex.ORMapper.Base.DataSourceAttribute()]
    public partial class WorkflowInstance : Norrinex.ORMapper.Base.IOdbClass, Norrinex.ORMapper.Base.IOdbView {
        
        /// <summary>
        /// Paired fields: _fld__ holds the working value that the properties read and write, and
        /// _org__ holds the value last loaded or committed, which nn_undo restores.
        /// </summary>
        private System.Guid _fld__ID;
        private System.Guid _org__ID;
        private string _fld__Type;
        private string _org__Type;
        private WorkflowStatus _fld__StatusImpl;
        private WorkflowStatus _org__StatusImpl;
        private System.Guid _fld__Activity_ID;
        private System.Guid _org__Activity_ID;
        /// <summary>
        /// Holds the resolved PersistedActivity for Activity_ID. The m_activity getter resolves it
        /// on demand, and Unresolve clears it whenever the ID may have changed.
        /// </summary>
        private Norrinex.ORMapper.Base.LinkToValue<Telerik.Workflow.PersistedActivity> _fld__m_activity;
        /// <summary>
        /// These four fields are written only by OdbClassHelper through ref parameters in
        /// LoadDSData, Create, Join, Leave, Delete, Undelete and Attach, and the explicit interface
        /// properties below expose them.
        /// </summary>
        private Norrinex.ORMapper.Base.OdbDataProvider nn_provider;
        private Norrinex.ORMapper.Base.ObDataCache nn_cache;
        private Norrinex.ORMapper.Base.Transaction nn_transaction;
        private Norrinex.ORMapper.Base.OdbObjectStates nn_state;
        
        public WorkflowInstance() {
            Norrinex.ORMapper.Base.OdbClassHelper.ContructClass(this);
        }
        
        [Norrinex.ORMapper.Base.GuidValueAttribute()]
        [Norrinex.ORMapper.Base.NControlPropertyAttribute(Norrinex.ORMapper.Base.NControlPropertyTypes.Identifier)]
        public virtual System.Guid ID {
            get {
                return this._fld__ID;
            }
            set {
                // ID is a key column, so the helper is given the property name and the old and new
                // values before the field is overwritten.
                Norrinex.ORMapper.Base.OdbClassHelper.CheckCPAssign(this, "ID", this._fld__ID, value);
                _fld__ID = value;
            }
        }
        
        /// <summary>
        /// Ordinal 1 makes Type the second part of the identifier. This matches the PrimaryKey
        /// order, where keys[0] is ID and keys[1] is Type.
        /// </summary>
        [Norrinex.ORMapper.Base.NControlPropertyAttribute(Norrinex.ORMapper.Base.NControlPropertyTypes.Identifier, Ordinal=1)]
        [Norrinex.ORMapper.Base.StringValueAttribute(Length=256)]
        public virtual string Type {
            get {
                return this._fld__Type;
            }
            set {
                Norrinex.ORMapper.Base.OdbClassHelper.CheckCPAssign(this, "Type", this._fld__Type, value);
                _fld__Type = value;
            }
        }
        
        [Norrinex.ORMapper.Base.EnumValueAttribute(FieldName="Status")]
        private WorkflowStatus StatusImpl {
            get {
                return this._fld__StatusImpl;
            }
            set {
                Norrinex.ORMapper.Base.OdbClassHelper.CheckAssign(this, "StatusImpl", this._fld__StatusImpl, value);
                _fld__StatusImpl = value;
            }
        }
        
        [Norrinex.ORMapper.Base.GuidValueAttribute()]
        private System.Guid Activity_ID {
            get {
                return this._fld__Activity_ID;
            }
            set {
                Norrinex.ORMapper.Base.OdbClassHelper.CheckAssign(this, "Activity_ID", this._fld__Activity_ID, value);
                _fld__Activity_ID = value;
                // Changing the ID invalidates the cached link, so the next read of m_activity
                // resolves the new target, and the helper refreshes the FK__m_activity foreign
                // key.
                _fld__m_activity.Unresolve();
                Norrinex.ORMapper.Base.OdbClassHelper.UpdateFK(this, typeof(Telerik.Workflow.WorkflowInstance.FK__m_activity));
            }
        }
        
        [Norrinex.ORMapper.Base.LinkToAttribute(LinkFields="Activity_ID", Indexed=true)]
        private Telerik.Workflow.PersistedActivity m_activity {
            get {
                // An empty Guid means no activity is linked. The link then resolves to null
                // without a lookup.
                if ((this._fld__Activity_ID == default(System.Guid))) {
                    this._fld__m_activity.ResolveNull();
                }
                else {
                    // Resolves through PersistedActivity's key, built from this instance's
                    // provider and the stored ID.
                    this._fld__m_activity.Resolve(new Telerik.Workflow.PersistedActivity.PrimaryKey(((Norrinex.ORMapper.Base.IOdbView)this).Provider, this._fld__Activity_ID), this);
                }
                return this._fld__m_activity.Value;
            }
            set {
                Norrinex.ORMapper.Base.OdbClassHelper.CheckLinkAssign(this, "m_activity", this._fld__m_activity, value);
                if ((value == null)) {
                    Activity_ID = default(System.Guid);
                }
                else {
                    // Only the first key element is used, as a Guid. For example, assigning an
                    // activity whose key is {g} sets Activity_ID to g, which also unresolves the
                    // link until the next read.
                    object[] keys__ = ((Norrinex.ORMapper.Base.IOdbClass)value).GetPrimaryKey().Keys();
                    Activity_ID = ((System.Guid)(keys__[0]));
                }
            }
        }
        
        Norrinex.ORMapper.Base.OdbDataProvider Norrinex.ORMapper.Base.IOdbView.Provider {
            get {
                return nn_provider;
            }
        }
        
        Norrinex.ORMapper.Base.ObDataCache Norrinex.ORMapper.Base.IOdbView.Cache {
            get {
                return nn_cache;
            }
        }
        
        Norrinex.ORMapper.Base.OdbObjectStates Norrinex.ORMapper.Base.IOdbClass.CurrentState {
            get {
                return nn_state;
            }
        }
        
        /// <summary>
        /// Stays null until Join assigns it. DeleteActivitiesRecursive in the other part of this
        /// class joins activities to this transaction, so it runs only after a join.
        /// </summary>
        Norrinex.ORMapper.Base.Transaction Norrinex.ORMapper.Base.IOdbClass.CurrentTransaction {
            get {
                return nn_transaction;
            }
        }
        
        Norrinex.ORMapper.Base.IOdbView Norrinex.ORMapper.Base.IOdbView.LoadDSData(Norrinex.ORMapper.Base.OdbSerializationLoad serInfo) {
            // Loading is bracketed: the helper prepares, the fields are filled, and EndLoadClass
            // sets state, transaction, provider and cache and returns the view it produces.
            Norrinex.ORMapper.Base.OdbClassHelper.BeginLoadClass(this, serInfo);
            nn_LoadDSData(serInfo);
            return Norrinex.ORMapper.Base.OdbClassHelper.EndLoadClass(this, serInfo, ref nn_state, ref nn_transaction, ref nn_provider, ref nn_cache);
        }
        
        protected virtual void nn_LoadDSData(Norrinex.ORMapper.Base.OdbSerializationLoad serInfo) {
            // Each column is read twice: with false for the current value and with true for the
            // original. This lets undo and save tell them apart.
            _fld__ID = ((System.Guid)(Norrinex.ORMapper.Base.GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", false))));
            _org__ID = ((System.Guid)(Norrinex.ORMapper.Base.GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", true))));
            _fld__Type = ((string)(serInfo.GetValue("Type", false)));
            _org__Type = ((string)(serInfo.GetValue("Type", true)));
            _fld__StatusImpl = ((Telerik.Workflow.WorkflowStatus)(Norrinex.ORMapper.Base.EnumValueAttribute.ValueFromDS(serInfo.GetValue("Status", false))));
            _org__StatusImpl = ((Telerik.Workflow.WorkflowStatus)(Norrinex.ORMapper.Base.EnumValueAttribute.ValueFromDS(serInfo.GetValue("Status", true))));
            _fld__Activity_ID = ((System.Guid)(Norrinex.ORMapper.Base.GuidValueAttribute.ValueFromDS(serInfo.GetValue("Activity_ID", false))));
            _org__Activity_ID = ((System.Guid)(Norrinex.ORMapper.Base.GuidValueAttribute.ValueFromDS(serInfo.GetValue("Activity_ID", true))));
            // The link is dropped because Activity_ID may now point to a different row.
            _fld__m_activity.Unresolve();
        }
        
        void Norrinex.ORMapper.Base.IOdbView.LoadedDSData(Norrinex.ORMapper.Base.GroupLoader loader) {
            nn_LoadedDSData(loader);
        }
        
        protected virtual void nn_LoadedDSData(Norrinex.ORMapper.Base.GroupLoader loader) {
            // When the loader reports that links load in this group, reading m_activity resolves
            // the link here so the activity arrives with the instance.
            if (Norrinex.ORMapper.Base.LinkToAttribute.LoadedInGroup(loader, null)) {
                Norrinex.ORMapper.Base.LinkToAttribute.PreloadLink(m_activity);
            }
        }
        
        void Norrinex.ORMapper.Base.IOdbView.SaveDSData(Norrinex.ORMapper.Base.OdbSerializationSave serInfo) {
            Norrinex.ORMapper.Base.OdbClassHelper.SaveClass(this, serInfo);
            nn_SaveDSData(serInfo);
        }
        
        protected virtual void nn_SaveDSData(Norrinex.ORMapper.Base.OdbSerializationSave serInfo) {
            serInfo.SetValue("ID", this, Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(_fld__ID), Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(_org__ID), typeof(System.Guid));
            serInfo.SetValue("Type", this, _fld__Type, _org__Type, typeof(string));
            // The enum is written as its int value for both copies, matching the int type given
            // here. Loading converts it back through EnumValueAttribute.
            serInfo.SetValue("Status", this, ((int)(_fld__StatusImpl)), ((int)(_org__StatusImpl)), typeof(int));
            serInfo.SetValue("Activity_ID", this, Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(_fld__Activity_ID), Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(_org__Activity_ID), typeof(System.Guid));
        }
        
        Norrinex.ORMapper.Base.ObKey Norrinex.ORMapper.Base.IOdbClass.GetPrimaryKey() {
            // A key exists only when both parts are set. An empty ID or a null Type, for example a
            // new instance with only ID assigned, yields a DBNull key instead.
            if (_fld__ID == default(System.Guid) || _fld__Type == null) {
                return new WorkflowInstance.PrimaryKey(nn_provider, System.DBNull.Value);
            }
            else {
                return new WorkflowInstance.PrimaryKey(nn_provider, _fld__ID, _fld__Type);
            }
        }
        
        Norrinex.ORMapper.Base.ObKey Norrinex.ORMapper.Base.IOdbClass.GetForeignKey(int index) {
            return nn_GetForeignKey(index);
        }
        
        Norrinex.ORMapper.Base.ObKey Norrinex.ORMapper.Base.IOdbClass.GetForeignKey(System.Type keyType) {
            return nn_GetForeignKey(keyType);
        }
        
        /// <summary>
        /// Index 0 is the only foreign key; any other index returns null. An empty Activity_ID
        /// gives a DBNull key rather than a key holding an empty Guid.
        /// </summary>
        protected virtual Norrinex.ORMapper.Base.ObKey nn_GetForeignKey(int index) {
            if (index == 0) {
                if (_fld__Activity_ID == default(System.Guid)) {
                    return new WorkflowInstance.FK__m_activity(((Norrinex.ORMapper.Base.IOdbView)this).Provider, System.DBNull.Value);
                }
                else {
                    return new WorkflowInstance.FK__m_activity(((Norrinex.ORMapper.Base.IOdbView)this).Provider, _fld__Activity_ID);
                }
            }
            else return null;
        }
        
        /// <summary>
        /// Same key as index 0, selected by type; any other type returns null.
        /// </summary>
        protected virtual Norrinex.ORMapper.Base.ObKey nn_GetForeignKey(System.Type keyType) {
            if (keyType == typeof(Telerik.Workflow.WorkflowInstance.FK__m_activity)) {
                if (_fld__Activity_ID == default(System.Guid)) {
                    return new WorkflowInstance.FK__m_activity(((Norrinex.ORMapper.Base.IOdbView)this).Provider, System.DBNull.Value);
                }
                else {
                    return new WorkflowInstance.FK__m_activity(((Norrinex.ORMapper.Base.IOdbView)this).Provider, _fld__Activity_ID);
                }
            }
            else return null;
        }
        
        void Norrinex.ORMapper.Base.IOdbClass.Join(Norrinex.ORMapper.Base.Transaction tran) {
            Norrinex.ORMapper.Base.OdbClassHelper.JoinTransaction(this, tran, ref nn_transaction, ref nn_state);
        }
        
        void Norrinex.ORMapper.Base.IOdbClass.Leave(Norrinex.ORMapper.Base.Transaction tran, bool undo) {
            Norrinex.ORMapper.Base.OdbClassHelper.LeaveTransaction(this, tran, undo, ref nn_transaction, ref nn_state);
            // undo rolls the working values back to the originals, and otherwise the originals
            // take the committed values.
            if (undo) {
                nn_undo();
            }
            else {
                nn_committed();
            }
        }
        
        protected virtual void nn_undo() {
            // Restores every mapped column. The link is unresolved at the end because Activity_ID
            // may have reverted.
            _fld__ID = _org__ID;
            _fld__Type = _org__Type;
            _fld__StatusImpl = _org__StatusImpl;
            _fld__Activity_ID = _org__Activity_ID;
            _fld__m_activity.Unresolve();
        }
        
        protected virtual void nn_committed() {
            // The link is not touched here because the current Activity_ID does not change.
            _org__ID = _fld__ID;
            _org__Type = _fld__Type;
            _org__StatusImpl = _fld__StatusImpl;
            _org__Activity_ID = _fld__Activity_ID;
        }
        
        void Norrinex.ORMapper.Base.IOdbClass.BeginCommit() {
            // The helper's checks run before the field checks below, so both happen before any
            // commit proceeds.
            Norrinex.ORMapper.Base.OdbClassHelper.VerifyClass(this);
            nn_verifyData();
        }
        
        protected virtual void nn_verifyData() {
            if ((Type != null)) {
                // Enforces the 256-character limit declared on Type. A 300-character Type throws
                // LengthException naming "Type" at commit time rather than on assignment.
                if ((Type.Length > 256)) {
                    throw new Norrinex.ORMapper.Base.LengthException("Type", 256);
                }
            }
        }
        
        public virtual void Create(Norrinex.ORMapper.Base.Transaction tran, Norrinex.ORMapper.Base.OdbDataProvider provider, Norrinex.ORMapper.Base.ObDataCache cache) {
            // The current values are snapshotted as originals first, so an undo after creation
            // returns to the values set before Create.
            nn_committed();
            Norrinex.ORMapper.Base.OdbClassHelper.CreateClass(this, tran, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
        }
        
        public virtual void Delete() {
            // Only the object state is changed through the helper. Delete(bool) in the other part
            // of this class uses this to remove the instance itself, with or without its activity.
            Norrinex.ORMapper.Base.OdbClassHelper.DeleteClass(this, ref nn_state);
        }
        
        void Norrinex.ORMapper.Base.IOdbClass.Undelete() {
            Norrinex.ORMapper.Base.OdbClassHelper.UndeleteClass(this, ref nn_state);
        }
        
        void Norrinex.ORMapper.Base.IOdbView.Attach(Norrinex.ORMapper.Base.OdbDataProvider provider, Norrinex.ORMapper.Base.ObDataCache cache) {
            Norrinex.ORMapper.Base.OdbClassHelper.AttachProvider(this, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
        }
        
        /// <summary>
        /// Foreign key value for the activity link: a single Guid compared and hashed by value.
        /// </summary>
        public class FK__m_activity : Norrinex.ORMapper.Base.ObKey {
            private System.Guid f__Activity_ID;
            public FK__m_activity(Norrinex.ORMapper.Base.OdbDataProvider _provider, System.Guid p__Activity_ID) : 
                    base(_provider) {
                this.f__Activity_ID = p__Activity_ID;
            }
            
            public FK__m_activity(Norrinex.ORMapper.Base.ObKey key) : 
                    base(key) {
                // Rebuilds from any key by taking its first element as the Guid, the same order
                // Keys returns.
                object[] keys = key.Keys();
                this.f__Activity_ID = ((System.Guid)(keys[0]));
            }
            
            /// <summary>
            /// Null key form: f__Activity_ID keeps its default empty Guid.
            /// </summary>
            public FK__m_activity(Norrinex.ORMapper.Base.OdbDataProvider _provider, System.DBNull _null) : 
                    base(_provider, _null) {
            }
            
            protected override bool KeysEqual(Norrinex.ORMapper.Base.ObKey key) {
                // The argument is cast to FK__m_activity, so it compares only with keys of this
                // type.
                return (this.f__Activity_ID == ((Telerik.Workflow.WorkflowInstance.FK__m_activity)(key)).f__Activity_ID);
            }
            
            protected override int KeysHash() {
                return this.f__Activity_ID.GetHashCode();
            }
            
            public override object[] Keys() {
                return new object[] {
                        this.f__Activity_ID};
            }
        }
        
        /// <summary>
        /// Composite identity of an instance: both ID and Type must match for two keys to be equal.
        /// </summary>
        public class PrimaryKey : Norrinex.ORMapper.Base.ObKey {
            private System.Guid f__ID;
            private string f__Type;
            public PrimaryKey(Norrinex.ORMapper.Base.OdbDataProvider _provider, System.Guid p__ID, string p__Type) : 
                    base(_provider) {
                this.f__ID = p__ID;
                this.f__Type = p__Type;
            }
            
            public PrimaryKey(Norrinex.ORMapper.Base.ObKey key) : 
                    base(key) {
                // Element order is ID then Type, as produced by Keys below.
                object[] keys = key.Keys();
                this.f__ID = ((System.Guid)(keys[0]));
                this.f__Type = ((string)(keys[1]));
            }
            
            public PrimaryKey(Norrinex.ORMapper.Base.OdbDataProvider _provider, System.DBNull _null) : 
                    base(_provider, _null) {
            }
            
            protected override bool KeysEqual(Norrinex.ORMapper.Base.ObKey key) {
                // Type is compared with string equality, which is case-sensitive. Keys with the
                // same ID but Type "A" and "a" are different.
                return ((this.f__ID == ((Telerik.Workflow.WorkflowInstance.PrimaryKey)(key)).f__ID) 
                            && (this.f__Type == ((Telerik.Workflow.WorkflowInstance.PrimaryKey)(key)).f__Type));
            }
            
            protected override int KeysHash() {
                // Both parts feed the hash through ObKey.AddHash, so equal keys give equal hashes.
                return Norrinex.ORMapper.Base.ObKey.AddHash(this.f__ID.GetHashCode(), this.f__Type.GetHashCode());
            }
            
            public override object[] Keys() {
                return new object[] {
                        this.f__ID, this.f__Type};
            }
        }
    }
}
