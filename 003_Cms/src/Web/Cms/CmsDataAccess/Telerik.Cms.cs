#pragma warning disable 1591

namespace Telerik.Cms {
    
    
    /// <summary>
    /// RootPage implements the data properties and serialization methods for n:Object RootPage.
    /// </summary>
    [Norrinex.ORMapper.Base.NObjectAttribute(WebBinder=true, TableName="sf_CmsRootPage")]
    public class RootPage : PageBase, Telerik.Security.ISecured<PagePermissions>, Telerik.Security.ISecured {
        
        /// <summary>
        /// Each read builds a new CmsManager and returns its GetPages result for Guid.Empty, so
        /// nothing is cached on the entity and every access makes the call again.
        /// </summary>
        [Telerik.Security.SecuredAttrebute()]
        public System.Collections.Generic.IList<Telerik.Cms.CmsPage> Children {
            get {
                CmsManager manager = new CmsManager();
                return manager.GetPages(System.Guid.Empty);
            }
        }

        /// <summary>
        /// Forwards the grant value, the deny value and the role names unchanged to SecurityHelper,
        /// typed with PagePermissions.
        /// </summary>
        public override void SetPermissions(System.Int32 grant, System.Int32 deny, params string[] roles) {
            Telerik.Security.SecurityHelper.SetPermissions<PagePermissions>(this, grant, deny, roles);
        }
        
        /// <summary>
        /// The getter always returns null and the setter discards the value, so a RootPage never
        /// reports a secured parent.
        /// </summary>
        public Telerik.Security.ISecured<PagePermissions> Parent {
            get {
                return null;
            }
            set {
            }
        }
        
        /// <summary>
        /// Hands the new instance to OdbClassHelper.ContructClass before any other use, as the
        /// mapper expects of every entity it builds.
        /// </summary>
        public RootPage() {
            Norrinex.ORMapper.Base.OdbClassHelper.ContructClass(this);
        }
        
        /// <summary>
        /// This override and the ones below add nothing to PageBase; any RootPage-specific load,
        /// save, verify or transaction step belongs in them and should keep the base call.
        /// </summary>
        protected override void nn_LoadDSData(Norrinex.ORMapper.Base.OdbSerializationLoad serInfo) {
            base.nn_LoadDSData(serInfo);
        }
        
        protected override void nn_LoadedDSData(Norrinex.ORMapper.Base.GroupLoader loader) {
            base.nn_LoadedDSData(loader);
        }
        
        protected override void nn_SaveDSData(Norrinex.ORMapper.Base.OdbSerializationSave serInfo) {
            base.nn_SaveDSData(serInfo);
        }
        
        protected override void nn_DeleteObject() {
            base.nn_DeleteObject();
        }
        
        protected override void nn_verifyData() {
            base.nn_verifyData();
        }
        
        protected override void nn_undo() {
            base.nn_undo();
        }
        
        protected override void nn_committed() {
            base.nn_committed();
        }
        
        protected override Norrinex.ORMapper.Base.ObKey nn_GetForeignKey(System.Int32 index) {
            return base.nn_GetForeignKey(index);
        }
        
        protected override Norrinex.ORMapper.Base.ObKey nn_GetForeignKey(System.Type keyType) {
            return base.nn_GetForeignKey(keyType);
        }
    }

    /// <summary>
    /// RootPage_WB implements the Web Control properties and methods for O:RootPage.
    /// </summary>
    [System.Web.UI.ToolboxDataAttribute("<{0}:RootPage_WB runat=server></{0}:RootPage_WB>")]
    [System.ComponentModel.DesignerAttribute(typeof(Norrinex.ORMapper.WebBinding.Design.WebRootDesigner), typeof(System.ComponentModel.Design.IDesigner))]
    public class RootPage_WB : Norrinex.ORMapper.WebBinding.WebRoot {
        
        /// <summary>
        /// Hidden from the designer property grid; the cast throws InvalidCastException if BaseItem
        /// holds something other than a RootPage.
        /// </summary>
        [System.ComponentModel.BrowsableAttribute(false)]
        public Telerik.Cms.RootPage Root {
            get {
                return ((Telerik.Cms.RootPage)(this.BaseItem));
            }
            set {
                this.BaseItem = value;
            }
        }
        
        /// <summary>
        /// Gives the web root a fresh RootPage whenever it needs a new item to bind.
        /// </summary>
        protected override Norrinex.ORMapper.Base.IOdbView CreateInstance() {
            return new RootPage();
        }
    }

    /// <summary>
    /// Query implementation for stored procedure RootPageQuery.
    /// </summary>
    [System.ComponentModel.ToolboxItem(false)]
    [Norrinex.ORMapper.Base.QueryProcedureAttribute("RootPageQuery", ProcedureName="sf_GetRootPage")]
    public class RootPageQuery : Norrinex.ORMapper.Base.QueryProcedure<RootPage> {
        
        /// <summary>
        /// Backing field for the optional Application filter sent to sf_GetRootPage.
        /// </summary>
        private System.String _fld__Application;
        
        public RootPageQuery() {
        }
        
        /// <summary>
        /// Optional equality condition on the Application column, declared as at most 50
        /// characters.
        /// </summary>
        [Norrinex.ORMapper.Base.StringValueAttribute(Length=50)]
        [Norrinex.ORMapper.Base.QueryConditionAttribute(Norrinex.ORMapper.Base.QueryCondition.Equal, ConditionField="Application", Optional=true)]
        public virtual System.String Application {
            get {
                return _fld__Application;
            }
            set {
                _fld__Application = value;
            }
        }
        
        /// <summary>
        /// A query has no separate original value, so the same field is passed as both the current
        /// and the original value after the base data is written.
        /// </summary>
        protected override void nn_SaveQueryData(Norrinex.ORMapper.Base.OdbQuerySerialization serInfo) {
            base.nn_SaveQueryData(serInfo);
            
            // Application: string(50) ==> string
            serInfo.SetValue("Application", this, _fld__Application, _fld__Application, typeof(System.String));
        }
        
        /// <summary>
        /// Creates the query, sets the filter, runs LoadAll through the QueryBase&lt;RootPage&gt;
        /// view and returns the loaded query object itself, not a separate list.
        /// </summary>
        public static Telerik.Cms.RootPageQuery GetResults(System.String p__Application) {
            RootPageQuery q = new RootPageQuery();
            q.Application = p__Application;
            ((Norrinex.ORMapper.Base.QueryBase<RootPage>)(q)).LoadAll();
            return q;
        }
    }

    // datasource query toolbox class
    [System.ComponentModel.ToolboxItem(typeof(Norrinex.ORMapper.Base.Designer.QueryToolBoxItem))]
    public class RootPageQuery_TB : Norrinex.ORMapper.Base.Designer.Query {
        /// <summary>
        /// Tells the designer toolbox which query type this item stands for.
        /// </summary>
        public override System.Type ActualType() {
            return typeof(RootPageQuery);
        }
    }

    /// <summary>
    ///  StagedControlLink implements the data properties and serialization methods for n:Object StagedControlLink.
    /// </summary>
    [Norrinex.ORMapper.Base.NObjectAttribute(TableName="sf_StagedControlLink")]
    [Norrinex.ORMapper.Base.DataSourceAttribute()]
    public class StagedControlLink : Norrinex.ORMapper.Base.IOdbClass, Norrinex.ORMapper.Base.IOdbView, System.ComponentModel.INotifyPropertyChanged {
        /// <summary>
        /// Provider, cache, transaction and state are set only by the mapper helpers through ref
        /// arguments in Create, Attach, load and transaction calls.
        /// </summary>
        private Norrinex.ORMapper.Base.OdbDataProvider nn_provider;
        
        private Norrinex.ORMapper.Base.ObDataCache nn_cache;
                
        private Norrinex.ORMapper.Base.Transaction nn_transaction;
        
        private Norrinex.ORMapper.Base.OdbObjectStates nn_state;
        
        /// <summary>
        /// Each column has a _fld__ current value and an _org__ value; the originals are filled on
        /// load, copied from the current values on commit and copied back on undo.
        /// </summary>
        private System.Guid _fld__PageID;
        
        private System.Guid _org__PageID;
        
        private System.Guid _fld__ControlID;
        
        private System.Guid _org__ControlID;
        
        private System.Int32 _fld__Version;
        
        private System.Int32 _org__Version;
        
        /// <summary>
        /// Cached resolution of the StagedPage that PageID and Version point to; it is cleared
        /// whenever either of those columns changes.
        /// </summary>
        private Norrinex.ORMapper.Base.LinkToValue<Telerik.Cms.StagedPage> _fld__Page;
        
        /// <summary>
        /// Cached resolution of the CmsWebControl that ControlID points to; it is cleared whenever
        /// ControlID changes.
        /// </summary>
        private Norrinex.ORMapper.Base.LinkToValue<Telerik.Cms.CmsWebControl> _fld__Control;
        
        private System.String _fld__ContainerID;
        
        private System.String _org__ContainerID;
        
        private System.Int32 _fld__Ordinal;
        
        private System.Int32 _org__Ordinal;
        
        public StagedControlLink() {
            Norrinex.ORMapper.Base.OdbClassHelper.ContructClass(this);
        }
        
        /// <summary>
        /// These explicit interface members expose the mapper state only to code that works through
        /// IOdbView or IOdbClass.
        /// </summary>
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
        
        Norrinex.ORMapper.Base.Transaction Norrinex.ORMapper.Base.IOdbClass.CurrentTransaction {
            get {
                return nn_transaction;
            }
        }
        
        /// <summary>
        /// Setter order: CheckCPAssign validates the change first, then the field is written,
        /// PropertyChanged is raised, the cached Page is dropped and UpdateFK reads the new key, so
        /// UpdateFK must stay after the write.
        /// </summary>
        [Norrinex.ORMapper.Base.NControlPropertyAttribute(Norrinex.ORMapper.Base.NControlPropertyTypes.VerifyAssign)]
        [Norrinex.ORMapper.Base.GuidValueAttribute()]
        public virtual System.Guid PageID {
            get {
                return _fld__PageID;
            }
            set {
                Norrinex.ORMapper.Base.OdbClassHelper.CheckCPAssign(this, "PageID", _fld__PageID, value);
                _fld__PageID = value;
                this.FirePropertyChanged("PageID");
                _fld__Page.Unresolve();
                Norrinex.ORMapper.Base.OdbClassHelper.UpdateFK(this, typeof(Telerik.Cms.StagedControlLink.FK__Page));
            }
        }
        
        /// <summary>
        /// Second control property (Ordinal=1); the setter follows the same steps as PageID but
        /// drops the Control link and updates FK__Control.
        /// </summary>
        [Norrinex.ORMapper.Base.NControlPropertyAttribute(Norrinex.ORMapper.Base.NControlPropertyTypes.VerifyAssign, Ordinal=1)]
        [Norrinex.ORMapper.Base.GuidValueAttribute()]
        public virtual System.Guid ControlID {
            get {
                return _fld__ControlID;
            }
            set {
                Norrinex.ORMapper.Base.OdbClassHelper.CheckCPAssign(this, "ControlID", _fld__ControlID, value);
                _fld__ControlID = value;
                this.FirePropertyChanged("ControlID");
                _fld__Control.Unresolve();
                Norrinex.ORMapper.Base.OdbClassHelper.UpdateFK(this, typeof(Telerik.Cms.StagedControlLink.FK__Control));
            }
        }
        
        /// <summary>
        /// Version is the second half of the Page link (PageID,Version), so changing it drops the
        /// cached Page and refreshes FK__Page, not the Control link.
        /// </summary>
        [Norrinex.ORMapper.Base.IntegerValueAttribute()]
        public virtual System.Int32 Version {
            get {
                return _fld__Version;
            }
            set {
                Norrinex.ORMapper.Base.OdbClassHelper.CheckAssign(this, "Version", _fld__Version, value);
                _fld__Version = value;
                this.FirePropertyChanged("Version");
                _fld__Page.Unresolve();
                Norrinex.ORMapper.Base.OdbClassHelper.UpdateFK(this, typeof(Telerik.Cms.StagedControlLink.FK__Page));
            }
        }
        
        /// <summary>
        /// The getter resolves to null when either part of the key is unset, for example a valid
        /// PageID with Version 0; otherwise it resolves a StagedPage.PrimaryKey built from PageID
        /// and Version.
        /// </summary>
        [Norrinex.ORMapper.Base.LinkToAttribute(LinkFields="PageID,Version", Indexed=true, Constraint=Norrinex.ORMapper.Base.ConstraintModes.Restrict)]
        public virtual Telerik.Cms.StagedPage Page {
            get {
                if (((_fld__PageID == default(System.Guid)) 
                            || (_fld__Version == 0))) {
                    _fld__Page.ResolveNull();
                }
                else {
                    _fld__Page.Resolve(new Telerik.Cms.StagedPage.PrimaryKey(((Norrinex.ORMapper.Base.IOdbView)(this)).Provider, _fld__PageID, _fld__Version), this);
                }
                return _fld__Page.Value;
            }
            set {
                // Null clears both key columns; otherwise the target's key is read as [0] Guid
                // PageID and [1] Int32 Version. Both assignments go through the property setters,
                // so each raises its own event and FK update.
                Norrinex.ORMapper.Base.OdbClassHelper.CheckLinkAssign(this, "Page", _fld__Page, value);
                if ((value == null)) {
                    this.PageID = default(System.Guid);
                    this.Version = 0;
                }
                else {
                    object[] mrkeys = ((Norrinex.ORMapper.Base.IOdbClass)(value)).GetPrimaryKey().Keys();
                    this.PageID = ((System.Guid)(mrkeys[0]));
                    this.Version = ((System.Int32)(mrkeys[1]));
                }
            }
        }
        
        /// <summary>
        /// Null when ControlID is Guid.Empty; otherwise resolved through WebControlBase.PrimaryKey
        /// built from ControlID alone.
        /// </summary>
        [Norrinex.ORMapper.Base.LinkToAttribute(LinkFields="ControlID", Indexed=true, Constraint=Norrinex.ORMapper.Base.ConstraintModes.Restrict)]
        public virtual Telerik.Cms.CmsWebControl Control {
            get {
                if ((_fld__ControlID == default(System.Guid))) {
                    _fld__Control.ResolveNull();
                }
                else {
                    _fld__Control.Resolve(new Telerik.Cms.WebControlBase.PrimaryKey(((Norrinex.ORMapper.Base.IOdbView)(this)).Provider, _fld__ControlID), this);
                }
                return _fld__Control.Value;
            }
            set {
                // Null clears ControlID; otherwise the first key value of the target is cast to
                // Guid and assigned through the ControlID setter.
                Norrinex.ORMapper.Base.OdbClassHelper.CheckLinkAssign(this, "Control", _fld__Control, value);
                if ((value == null)) {
                    this.ControlID = default(System.Guid);
                }
                else {
                    object[] mrkeys = ((Norrinex.ORMapper.Base.IOdbClass)(value)).GetPrimaryKey().Keys();
                    this.ControlID = ((System.Guid)(mrkeys[0]));
                }
            }
        }
        
        /// <summary>
        /// The 50-character limit is enforced at commit by nn_verifyData, so a longer value is
        /// accepted here and rejected only later.
        /// </summary>
        [Norrinex.ORMapper.Base.StringValueAttribute(Length=50)]
        public virtual System.String ContainerID {
            get {
                return _fld__ContainerID;
            }
            set {
                Norrinex.ORMapper.Base.OdbClassHelper.CheckAssign(this, "ContainerID", _fld__ContainerID, value);
                _fld__ContainerID = value;
                this.FirePropertyChanged("ContainerID");
            }
        }
        
        /// <summary>
        /// Position value stored as is; nothing here keeps ordinals unique or contiguous.
        /// </summary>
        [Norrinex.ORMapper.Base.IntegerValueAttribute()]
        public virtual System.Int32 Ordinal {
            get {
                return _fld__Ordinal;
            }
            set {
                Norrinex.ORMapper.Base.OdbClassHelper.CheckAssign(this, "Ordinal", _fld__Ordinal, value);
                _fld__Ordinal = value;
                this.FirePropertyChanged("Ordinal");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Every setter calls this after writing its field; it is virtual, so a subclass can add
        /// work on each change.
        /// </summary>
        public virtual void FirePropertyChanged(string propertyName) {
            Norrinex.ORMapper.Base.OdbClassHelper.PropertyChanged(this.PropertyChanged, this, propertyName);
        }
        
        /// <summary>
        /// Built from PageID and ControlID only; if either is Guid.Empty the key is the DBNull key
        /// instead, which is how an unsaved or incomplete link is represented.
        /// </summary>
        Norrinex.ORMapper.Base.ObKey Norrinex.ORMapper.Base.IOdbClass.GetPrimaryKey() {
            if (((_fld__PageID != default(System.Guid)) 
                        && (_fld__ControlID != default(System.Guid)))) {
                return new Telerik.Cms.StagedControlLink.PrimaryKey(this.nn_provider, _fld__PageID, _fld__ControlID);
            }
            else {
                return new Telerik.Cms.StagedControlLink.PrimaryKey(this.nn_provider, System.DBNull.Value);
            }
        }
        
        /// <summary>
        /// BeginLoadClass must run before the columns are read and EndLoadClass after, since the
        /// latter sets state, transaction, provider and cache by ref and returns the view the
        /// caller should use.
        /// </summary>
        Norrinex.ORMapper.Base.IOdbView Norrinex.ORMapper.Base.IOdbView.LoadDSData(Norrinex.ORMapper.Base.OdbSerializationLoad serInfo) {
            Norrinex.ORMapper.Base.OdbClassHelper.BeginLoadClass(this, serInfo);
            nn_LoadDSData(serInfo);
            return Norrinex.ORMapper.Base.OdbClassHelper.EndLoadClass(this, serInfo, ref this.nn_state, ref this.nn_transaction, ref this.nn_provider, ref this.nn_cache);
        }

        /// <summary>
        /// Each column is read twice, false for the current value and true for the original; the
        /// link caches are dropped because the key columns may have changed.
        /// </summary>
        protected virtual void nn_LoadDSData(Norrinex.ORMapper.Base.OdbSerializationLoad serInfo) {
            _fld__PageID = ((System.Guid)(Norrinex.ORMapper.Base.GuidValueAttribute.ValueFromDS(serInfo.GetValue("PageID", false))));
            _org__PageID = ((System.Guid)(Norrinex.ORMapper.Base.GuidValueAttribute.ValueFromDS(serInfo.GetValue("PageID", true))));
            _fld__ControlID = ((System.Guid)(Norrinex.ORMapper.Base.GuidValueAttribute.ValueFromDS(serInfo.GetValue("ControlID", false))));
            _org__ControlID = ((System.Guid)(Norrinex.ORMapper.Base.GuidValueAttribute.ValueFromDS(serInfo.GetValue("ControlID", true))));
            _fld__Version = ((System.Int32)(Norrinex.ORMapper.Base.IntegerValueAttribute.ValueFromDS(serInfo.GetValue("Version", false))));
            _org__Version = ((System.Int32)(Norrinex.ORMapper.Base.IntegerValueAttribute.ValueFromDS(serInfo.GetValue("Version", true))));
            _fld__Page.Unresolve();
            _fld__Control.Unresolve();
            _fld__ContainerID = ((System.String)(serInfo.GetValue("ContainerID", false)));
            _org__ContainerID = ((System.String)(serInfo.GetValue("ContainerID", true)));
            _fld__Ordinal = ((System.Int32)(Norrinex.ORMapper.Base.IntegerValueAttribute.ValueFromDS(serInfo.GetValue("Ordinal", false))));
            _org__Ordinal = ((System.Int32)(Norrinex.ORMapper.Base.IntegerValueAttribute.ValueFromDS(serInfo.GetValue("Ordinal", true))));
        }
        
        /// <summary>
        /// Called after a group load finishes so links can be preloaded in bulk.
        /// </summary>
        void Norrinex.ORMapper.Base.IOdbView.LoadedDSData(Norrinex.ORMapper.Base.GroupLoader loader) {
            nn_LoadedDSData(loader);
        }

        /// <summary>
        /// When LoadedInGroup reports true, reading Page and Control here resolves them through
        /// their getters before PreloadLink is called.
        /// </summary>
        protected virtual void nn_LoadedDSData(Norrinex.ORMapper.Base.GroupLoader loader) {
            if (Norrinex.ORMapper.Base.LinkToAttribute.LoadedInGroup(loader, null)) {
                Norrinex.ORMapper.Base.LinkToAttribute.PreloadLink(this.Page);
            }
            if (Norrinex.ORMapper.Base.LinkToAttribute.LoadedInGroup(loader, null)) {
                Norrinex.ORMapper.Base.LinkToAttribute.PreloadLink(this.Control);
            }
        }

        /// <summary>
        /// SaveClass runs before the column values are written.
        /// </summary>
        void Norrinex.ORMapper.Base.IOdbView.SaveDSData(Norrinex.ORMapper.Base.OdbSerializationSave serInfo) {
            Norrinex.ORMapper.Base.OdbClassHelper.SaveClass(this, serInfo);
            nn_SaveDSData(serInfo);
        }

        /// <summary>
        /// Each column is written with both its current and original value, the Guid and integer
        /// values converted through ValueToDS.
        /// </summary>
        protected virtual void nn_SaveDSData(Norrinex.ORMapper.Base.OdbSerializationSave serInfo) {            
            // PageID: System.Guid ==> System.Guid
            serInfo.SetValue("PageID", this, Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(_fld__PageID), Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(_org__PageID), typeof(System.Guid));
            
            // ControlID: System.Guid ==> System.Guid
            serInfo.SetValue("ControlID", this, Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(_fld__ControlID), Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(_org__ControlID), typeof(System.Guid));
            
            // Version: int ==> System.Int32
            serInfo.SetValue("Version", this, Norrinex.ORMapper.Base.IntegerValueAttribute.ValueToDS(_fld__Version), Norrinex.ORMapper.Base.IntegerValueAttribute.ValueToDS(_org__Version), typeof(System.Int32));
            
            // ContainerID: string(50) ==> string
            serInfo.SetValue("ContainerID", this, _fld__ContainerID, _org__ContainerID, typeof(System.String));
            
            // Ordinal: int ==> System.Int32
            serInfo.SetValue("Ordinal", this, Norrinex.ORMapper.Base.IntegerValueAttribute.ValueToDS(_fld__Ordinal), Norrinex.ORMapper.Base.IntegerValueAttribute.ValueToDS(_org__Ordinal), typeof(System.Int32));
        }
        
        /// <summary>
        /// nn_committed runs first so the original values equal the initial ones before CreateClass
        /// registers the object with the transaction, provider and cache.
        /// </summary>
        public virtual void Create(Norrinex.ORMapper.Base.Transaction tran, Norrinex.ORMapper.Base.OdbDataProvider provider, Norrinex.ORMapper.Base.ObDataCache cache) {
            this.nn_committed();
            Norrinex.ORMapper.Base.OdbClassHelper.CreateClass(this, tran, provider, cache, ref this.nn_state, ref this.nn_provider, ref this.nn_cache);
        }
        
        /// <summary>
        /// Only the object state changes here; field values are left as they are.
        /// </summary>
        void Norrinex.ORMapper.Base.IOdbClass.Undelete() {
            Norrinex.ORMapper.Base.OdbClassHelper.UndeleteClass(this, ref this.nn_state);
        }
        
        /// <summary>
        /// Binds the object to a provider and cache without a load, updating state through ref.
        /// </summary>
        void Norrinex.ORMapper.Base.IOdbView.Attach(Norrinex.ORMapper.Base.OdbDataProvider provider, Norrinex.ORMapper.Base.ObDataCache cache) {
            Norrinex.ORMapper.Base.OdbClassHelper.AttachProvider(this, provider, cache, ref this.nn_state, ref this.nn_provider, ref this.nn_cache);
        }
        
        /// <summary>
        /// The nn_DeleteObject hook runs before DeleteClass changes the state.
        /// </summary>
        public virtual void Delete() {
            nn_DeleteObject();
            Norrinex.ORMapper.Base.OdbClassHelper.DeleteClass(this, ref this.nn_state);
        }
        
        /// <summary>
        /// Empty hook for subclasses; returning from it lets deletion go ahead.
        /// </summary>
        protected virtual void nn_DeleteObject() {
        }
        
        /// <summary>
        /// OdbClassHelper.VerifyClass runs before this class's own checks in nn_verifyData.
        /// </summary>
        void Norrinex.ORMapper.Base.IOdbClass.BeginCommit() {
            Norrinex.ORMapper.Base.OdbClassHelper.VerifyClass(this);
            nn_verifyData();
        }
        
        /// <summary>
        /// A null ContainerID passes; a 51-character value throws LengthException("ContainerID",
        /// 50), while exactly 50 passes.
        /// </summary>
        protected virtual void nn_verifyData() {
            if ((this.ContainerID != null)) {
                if ((this.ContainerID.Length > 50)) {
                    throw new Norrinex.ORMapper.Base.LengthException("ContainerID", 50);
                }
            }
        }
        
        /// <summary>
        /// Records the transaction and state through ref; values are untouched until Leave.
        /// </summary>
        void Norrinex.ORMapper.Base.IOdbClass.Join(Norrinex.ORMapper.Base.Transaction tran) {
            Norrinex.ORMapper.Base.OdbClassHelper.JoinTransaction(this, tran, ref this.nn_transaction, ref this.nn_state);
        }
        
        /// <summary>
        /// The helper updates transaction and state first; then undo restores the originals and
        /// commit makes the current values the new originals.
        /// </summary>
        void Norrinex.ORMapper.Base.IOdbClass.Leave(Norrinex.ORMapper.Base.Transaction tran, System.Boolean undo) {
            Norrinex.ORMapper.Base.OdbClassHelper.LeaveTransaction(this, tran, undo, ref this.nn_transaction, ref this.nn_state);
            if (undo) {
                nn_undo();
            }
            else {
                nn_committed();
            }
        }
        
        /// <summary>
        /// Every column returns to its original value; both links are dropped because their key
        /// columns may have changed.
        /// </summary>
        protected virtual void nn_undo() {
            _fld__PageID = this._org__PageID;
            _fld__ControlID = this._org__ControlID;
            _fld__Version = this._org__Version;
            _fld__Page.Unresolve();
            _fld__Control.Unresolve();
            _fld__ContainerID = this._org__ContainerID;
            _fld__Ordinal = this._org__Ordinal;
        }
        
        /// <summary>
        /// The link caches need no copy because they are derived from the key columns.
        /// </summary>
        protected virtual void nn_committed() {
            _org__PageID = _fld__PageID;
            _org__ControlID = _fld__ControlID;
            _org__Version = _fld__Version;
            _org__ContainerID = _fld__ContainerID;
            _org__Ordinal = _fld__Ordinal;
        }
        
        Norrinex.ORMapper.Base.ObKey Norrinex.ORMapper.Base.IOdbClass.GetForeignKey(System.Int32 index) {
            return this.nn_GetForeignKey(index);
        }
        
        Norrinex.ORMapper.Base.ObKey Norrinex.ORMapper.Base.IOdbClass.GetForeignKey(System.Type keyType) {
            return this.nn_GetForeignKey(keyType);
        }
        
        /// <summary>
        /// Index 0 is FK__Page and index 1 is FK__Control; any other index returns null. A key part
        /// at its default gives the DBNull form, the same test the link getters use.
        /// </summary>
        protected virtual Norrinex.ORMapper.Base.ObKey nn_GetForeignKey(System.Int32 index) {
            if ((index == 0)) {
                if (((_fld__PageID == default(System.Guid)) 
                            || (_fld__Version == 0))) {
                    return new Telerik.Cms.StagedControlLink.FK__Page(((Norrinex.ORMapper.Base.IOdbView)(this)).Provider, System.DBNull.Value);
                }
                else {
                    return new Telerik.Cms.StagedControlLink.FK__Page(((Norrinex.ORMapper.Base.IOdbView)(this)).Provider, _fld__PageID, _fld__Version);
                }
            }
            if ((index == 1)) {
                if ((_fld__ControlID == default(System.Guid))) {
                    return new Telerik.Cms.StagedControlLink.FK__Control(((Norrinex.ORMapper.Base.IOdbView)(this)).Provider, System.DBNull.Value);
                }
                else {
                    return new Telerik.Cms.StagedControlLink.FK__Control(((Norrinex.ORMapper.Base.IOdbView)(this)).Provider, _fld__ControlID);
                }
            }
            return null;
        }
        
        /// <summary>
        /// Same result as the index form, chosen by key type; an unknown type returns null.
        /// </summary>
        protected virtual Norrinex.ORMapper.Base.ObKey nn_GetForeignKey(System.Type keyType) {
            if ((keyType == typeof(Telerik.Cms.StagedControlLink.FK__Page))) {
                if (((_fld__PageID == default(System.Guid)) 
                            || (_fld__Version == 0))) {
                    return new Telerik.Cms.StagedControlLink.FK__Page(((Norrinex.ORMapper.Base.IOdbView)(this)).Provider, System.DBNull.Value);
                }
                else {
                    return new Telerik.Cms.StagedControlLink.FK__Page(((Norrinex.ORMapper.Base.IOdbView)(this)).Provider, _fld__PageID, _fld__Version);
                }
            }
            if ((keyType == typeof(Telerik.Cms.StagedControlLink.FK__Control))) {
                if ((_fld__ControlID == default(System.Guid))) {
                    return new Telerik.Cms.StagedControlLink.FK__Control(((Norrinex.ORMapper.Base.IOdbView)(this)).Provider, System.DBNull.Value);
                }
                else {
                    return new Telerik.Cms.StagedControlLink.FK__Control(((Norrinex.ORMapper.Base.IOdbView)(this)).Provider, _fld__ControlID);
                }
            }
            return null;
        }
        
        /// <summary>
        /// Identity of a link row: PageID and ControlID, in that order.
        /// </summary>
        public class PrimaryKey : Norrinex.ORMapper.Base.ObKey {
            
            private System.Guid f__PageID;
            
            private System.Guid f__ControlID;
            
            public PrimaryKey(Norrinex.ORMapper.Base.OdbDataProvider _provider, System.Guid p__PageID, System.Guid p__ControlID) : 
                    base(_provider) {
                this.f__PageID = p__PageID;
                this.f__ControlID = p__ControlID;
            }
            
            /// <summary>
            /// Copies from any key whose Keys() returns two Guids in PageID, ControlID order; other
            /// shapes fail the casts.
            /// </summary>
            public PrimaryKey(Norrinex.ORMapper.Base.ObKey key) : 
                    base(key) {
                object[] keys = key.Keys();
                this.f__PageID = ((System.Guid)(keys[0]));
                this.f__ControlID = ((System.Guid)(keys[1]));
            }
            
            /// <summary>
            /// The DBNull form leaves both Guid fields at their defaults.
            /// </summary>
            public PrimaryKey(Norrinex.ORMapper.Base.OdbDataProvider _provider, System.DBNull _null) : 
                    base(_provider, _null) {
            }
            
            /// <summary>
            /// The argument is cast to PrimaryKey, so it must be of this type; both Guids must
            /// match.
            /// </summary>
            protected override bool KeysEqual(Norrinex.ORMapper.Base.ObKey key) {
                return (((this.f__PageID == ((Telerik.Cms.StagedControlLink.PrimaryKey)(key)).f__PageID) 
                            && (this.f__ControlID == ((Telerik.Cms.StagedControlLink.PrimaryKey)(key)).f__ControlID)) 
                            || false);
            }
            
            /// <summary>
            /// Combines both hashes through AddHash, so keys that compare equal hash alike.
            /// </summary>
            protected override int KeysHash() {
                return Norrinex.ORMapper.Base.ObKey.AddHash(f__PageID.GetHashCode(), f__ControlID.GetHashCode());
            }
            
            /// <summary>
            /// Order must match what the ObKey constructor reads: PageID first, ControlID second.
            /// </summary>
            public override object[] Keys() {
                return new object[] {
                        this.f__PageID,
                        this.f__ControlID};
            }
        }
        
        /// <summary>
        /// Foreign key to StagedPage over (PageID, Version); Keys() returns them in that order,
        /// matching what the Page setter reads from a StagedPage key.
        /// </summary>
        public class FK__Page : Norrinex.ORMapper.Base.ObKey {
            
            private System.Guid f__PageID;
            
            private System.Int32 f__Version;
            
            public FK__Page(Norrinex.ORMapper.Base.OdbDataProvider _provider, System.Guid p__PageID, System.Int32 p__Version) : 
                    base(_provider) {
                this.f__PageID = p__PageID;
                this.f__Version = p__Version;
            }
            
            public FK__Page(Norrinex.ORMapper.Base.ObKey key) : 
                    base(key) {
                object[] keys = key.Keys();
                this.f__PageID = ((System.Guid)(keys[0]));
                this.f__Version = ((System.Int32)(keys[1]));
            }
            
            public FK__Page(Norrinex.ORMapper.Base.OdbDataProvider _provider, System.DBNull _null) : 
                    base(_provider, _null) {
            }
            
            protected override bool KeysEqual(Norrinex.ORMapper.Base.ObKey key) {
                return (((this.f__PageID == ((Telerik.Cms.StagedControlLink.FK__Page)(key)).f__PageID) 
                            && (this.f__Version == ((Telerik.Cms.StagedControlLink.FK__Page)(key)).f__Version)) 
                            || false);
            }
            
            protected override int KeysHash() {
                return Norrinex.ORMapper.Base.ObKey.AddHash(f__PageID.GetHashCode(), f__Version.GetHashCode());
            }
            
            public override object[] Keys() {
                return new object[] {
                        this.f__PageID,
                        this.f__Version};
            }
        }
        
        /// <summary>
        /// Foreign key to CmsWebControl over ControlID alone; its hash is the Guid's own hash.
        /// </summary>
        public class FK__Control : Norrinex.ORMapper.Base.ObKey {
            
            private System.Guid f__ControlID;
            
            public FK__Control(Norrinex.ORMapper.Base.OdbDataProvider _provider, System.Guid p__ControlID) : 
                    base(_provider) {
                this.f__ControlID = p__ControlID;
            }
            
            public FK__Control(Norrinex.ORMapper.Base.ObKey key) : 
                    base(key) {
                object[] keys = key.Keys();
                this.f__ControlID = ((System.Guid)(keys[0]));
            }
            
            public FK__Control(Norrinex.ORMapper.Base.OdbDataProvider _provider, System.DBNull _null) : 
                    base(_provider, _null) {
            }
            
            protected override bool KeysEqual(Norrinex.ORMapper.Base.ObKey key) {
                return (((this.f__ControlID == ((Telerik.Cms.StagedControlLink.FK__Control)(key)).f__ControlID)) 
                            || false);
            }
            
            protected override int KeysHash() {
                return f__ControlID.GetHashCode();
            }
            
            public override object[] Keys() {
                return new object[] {
                        this.f__ControlID};
            }
        }
    }
}

#pragma warning restore 1591
