/*
 * Maps one row of the applications table to an object and adds lookups that scope users, roles and
 * profiles to that application's id. Each column is held twice, as a current value and an original
 * value: loading fills both, saving passes both to the mapper, committing copies current into
 * original, and undoing copies original back into current. The mapper drives the object through
 * the explicit interface members: a two-step load, a check of mandatory columns and lengths before
 * a commit, and joining or leaving a transaction. Provider, cache, transaction and state live in
 * four fields that the helper calls update by reference.
 */
#pragma warning disable 1591

namespace Telerik.DataAccess.AspnetProviders {
    
    /// <summary>
    ///  
    /// Class mapped to table: telerik_Applications
    /// </summary>
    /// <PrimaryKey>
    /// ApplicationId
    ///  
    /// </PrimaryKey>
    [global::Norrinex.ORMapper.Base.NObjectAttribute(TableName="telerik_Applications")]
    [global::Norrinex.ORMapper.Base.DataSourceAttribute()]
    public class Application : global::Norrinex.ORMapper.Base.IOdbClass, global::Norrinex.ORMapper.Base.IOdbView, global::System.ComponentModel.INotifyPropertyChanged {
        /// <summary>
        ///  
        /// Primary key definition for class Application
        /// </summary>
        /// <PrimaryKey>
        /// ApplicationId
        /// </PrimaryKey>
        public class PrimaryKey : global::Norrinex.ORMapper.Base.ObKey {
            /// <summary>
            /// The only key column. Equality and hashing use just this Guid, so two keys match
            /// exactly when their ids match.
            /// </summary>
            private global::System.Guid f__ApplicationId;
            
            /// <summary>
            ///  Creates a new PrimaryKey object.
            /// </summary>
            /// <param link="global::Norrinex.ORMapper.Base.OdbDataProvider">_provider OR data source provider</param>
            /// <param name="p__ApplicationId">Database identifier</param>
            public PrimaryKey(global::Norrinex.ORMapper.Base.OdbDataProvider _provider, global::System.Guid p__ApplicationId) : 
                    base(_provider) {
                this.f__ApplicationId = p__ApplicationId;
            }
            /// <summary>
            ///  Creates a new PrimaryKey object from key.
            /// </summary>
            /// <param link="global::Norrinex.ORMapper.Base.ObKey">key Primary key</param>
            public PrimaryKey(global::Norrinex.ORMapper.Base.ObKey key) : 
                    base(key) {
                // Copies the id out of any key whose first Keys() entry is a boxed Guid. A key
                // with another value type there makes the unboxing cast throw
                // InvalidCastException, and an empty array throws IndexOutOfRangeException.
                object[] keys = key.Keys();
                this.f__ApplicationId = ((global::System.Guid)(keys[0]));
            }
            /// <summary>
            ///  Creates a new NULL PrimaryKey object.
            /// </summary>
            /// <param link="global::Norrinex.ORMapper.Base.OdbDataProvider">_provider OR data source provider</param>
            /// <param link="global::System.DBNull">_null Automatic parameter</param>
            public PrimaryKey(global::Norrinex.ORMapper.Base.OdbDataProvider _provider, global::System.DBNull _null) : 
                    base(_provider, _null) {
            }
            /// <summary>
            ///  Test two keys for equality.
            /// </summary>
            /// <param link="global::Norrinex.ORMapper.Base.ObKey">key Key to test against.</param>
            protected override bool KeysEqual(global::Norrinex.ORMapper.Base.ObKey key) {
                // The cast assumes the other key is also an Application.PrimaryKey. A key of any
                // other type throws InvalidCastException instead of returning false.
                return (this.f__ApplicationId.Equals(((global::Telerik.DataAccess.AspnetProviders.Application.PrimaryKey)(key)).f__ApplicationId));
            }
            /// <summary>
            ///  Hash code for use in hash tables.
            /// </summary>
            protected override int KeysHash() {
                // Matches KeysEqual: equal Guids give equal hashes, so these keys work as hash
                // table entries.
                return (this.f__ApplicationId.GetHashCode());
            }
            /// <summary>
            ///  Gets the value of the primary key.
            /// </summary>
            /// <returns>The value of the primary key.</returns>
            public override object[] Keys() {
                // Builds a new one-element array on each call, in the order the ObKey constructor
                // reads it back: index 0 is the id.
                object[] keys = new object[1];
                keys[0] = this.f__ApplicationId;
                return keys;
            }
        }
        
#region T3D
        /// <summary>
        /// These four fields are assigned only through the ref parameters of the helper calls for
        /// load, create, attach, join, leave, delete and undelete. The explicit properties below
        /// just read them back.
        /// </summary>
        private global::Norrinex.ORMapper.Base.OdbDataProvider nn_provider;
        private global::Norrinex.ORMapper.Base.ObDataCache nn_cache;
        private global::Norrinex.ORMapper.Base.Transaction nn_transaction;
        private global::Norrinex.ORMapper.Base.OdbObjectStates nn_state;
        
        /// <summary>
        ///  
        /// Gets the actual data provider for this object.
        /// </summary>
        global::Norrinex.ORMapper.Base.OdbDataProvider global::Norrinex.ORMapper.Base.IOdbView.Provider {
            get {
                return this.nn_provider;
            }
        }
        
        /// <summary>
        ///  
        /// Gets the actual data cache for this object.
        /// </summary>
        global::Norrinex.ORMapper.Base.ObDataCache global::Norrinex.ORMapper.Base.IOdbView.Cache {
            get {
                return this.nn_cache;
            }
        }
        
        /// <summary>
        ///  
        /// Gets the actual object state of this object.
        /// </summary>
        global::Norrinex.ORMapper.Base.OdbObjectStates global::Norrinex.ORMapper.Base.IOdbClass.CurrentState {
            get {
                return this.nn_state;
            }
        }
        
        /// <summary>
        ///  
        /// Gets the actual transaction of this object.
        /// </summary>
        global::Norrinex.ORMapper.Base.Transaction global::Norrinex.ORMapper.Base.IOdbClass.CurrentTransaction {
            get {
                return this.nn_transaction;
            }
        }
        
#endregion
        
        /// <summary>
        /// Each column has a current field (_fld), which the properties read and write, and an
        /// original field (_org), which holds the last loaded or committed value. nn_undo and
        /// nn_committed move values between the two.
        /// </summary>
        private global::System.Guid _fld__ApplicationId;
        private global::System.Guid _org__ApplicationId;
        private string _fld__ApplicationName;
        private string _org__ApplicationName;
        private string _fld__LoweredApplicationName;
        private string _org__LoweredApplicationName;
        private string _fld__Description;
        private string _org__Description;
        
        /// <summary>
        ///  
        /// Creates a new Application object.
        /// </summary>
        public Application() {
            global::Norrinex.ORMapper.Base.OdbClassHelper.ContructClass(this);
        }
        
        /// <link>_ApplicationId</link>
        /// <summary>
        ///  
        /// Column Norrinex.ORMapper.Base.NControlPropertyAttribute(Norrinex.ORMapper.Base.NControlPropertyTypes.OID)
        /// </summary>
        [global::Norrinex.ORMapper.Base.NControlPropertyAttribute(global::Norrinex.ORMapper.Base.NControlPropertyTypes.OID)]
        [global::Norrinex.ORMapper.Base.GuidValueAttribute()]
        public virtual global::System.Guid ApplicationId {
            get {
                return this._fld__ApplicationId;
            }
            set {
                // The check runs before the field changes, so the helper sees both the old id and
                // the proposed one. The key property uses CheckCPAssign, while ordinary columns
                // use CheckAssign. If the check throws, the field keeps its value and no event is
                // raised.
                global::Norrinex.ORMapper.Base.OdbClassHelper.CheckCPAssign(this, "ApplicationId", this._fld__ApplicationId, value);
                this._fld__ApplicationId = value;
                this.FirePropertyChanged("ApplicationId");
            }
        }
        
        /// <link>_ApplicationName</link>
        /// <summary>
        ///  
        /// Column Norrinex.ORMapper.Base.StringValueAttribute(Length=256, Mandatory=true)
        /// </summary>
        [global::Norrinex.ORMapper.Base.StringValueAttribute(Length=256, Mandatory=true)]
        public virtual string ApplicationName {
            get {
                return this._fld__ApplicationName;
            }
            set {
                // Every setter follows the same order: check the old and new value, store, then
                // raise PropertyChanged. No null or length check happens here; that waits for
                // nn_verifyData at commit.
                global::Norrinex.ORMapper.Base.OdbClassHelper.CheckAssign(this, "ApplicationName", this._fld__ApplicationName, value);
                this._fld__ApplicationName = value;
                this.FirePropertyChanged("ApplicationName");
            }
        }
        
        /// <link>_LoweredApplicationName</link>
        /// <summary>
        ///  
        /// Column Norrinex.ORMapper.Base.IndexAttribute("Name_idx", Unique=true)
        /// </summary>
        [global::Norrinex.ORMapper.Base.IndexAttribute("Name_idx", Unique=true)]
        [global::Norrinex.ORMapper.Base.StringValueAttribute(Length=256, Mandatory=true)]
        private string LoweredApplicationName {
            get {
                return this._fld__LoweredApplicationName;
            }
            set {
                // Private, so only code in this class sets it. GetApplication fills it with the
                // lower-cased name, and GetApplicationQry matches against this column, which
                // carries the unique Name_idx index.
                global::Norrinex.ORMapper.Base.OdbClassHelper.CheckAssign(this, "LoweredApplicationName", this._fld__LoweredApplicationName, value);
                this._fld__LoweredApplicationName = value;
                this.FirePropertyChanged("LoweredApplicationName");
            }
        }
        
        /// <link>_Description</link>
        /// <summary>
        ///  
        /// Column Norrinex.ORMapper.Base.StringValueAttribute(Length=256)
        /// </summary>
        [global::Norrinex.ORMapper.Base.StringValueAttribute(Length=256)]
        public virtual string Description {
            get {
                return this._fld__Description;
            }
            set {
                // Description may be null; nn_verifyData checks its length only when it is set.
                global::Norrinex.ORMapper.Base.OdbClassHelper.CheckAssign(this, "Description", this._fld__Description, value);
                this._fld__Description = value;
                this.FirePropertyChanged("Description");
            }
        }
        
        /// <summary>
        /// Event PropertyChanged - event is raised when a property value of the object is changed.
        /// </summary>
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Method FirePropertyChanged raises the PropertyChanged event.
        /// </summary>
        public virtual void FirePropertyChanged(string propertyName) {
            // The helper receives the event's current delegate, which is null when nothing is
            // subscribed.
            global::Norrinex.ORMapper.Base.OdbClassHelper.PropertyChanged(this.PropertyChanged, this, propertyName);
        }
        
        /// <summary>
        ///  
        /// Constructs the primary key for this class.
        /// </summary>
        global::Norrinex.ORMapper.Base.ObKey global::Norrinex.ORMapper.Base.IOdbClass.GetPrimaryKey() {
            // An id of Guid.Empty counts as unassigned, so a NULL key built from DBNull is
            // returned instead of a key holding the empty Guid. An object from GetApplication's
            // create branch has a fresh Guid and takes the second branch.
            if ((this._fld__ApplicationId == default(System.Guid))) {
                return new global::Telerik.DataAccess.AspnetProviders.Application.PrimaryKey(this.nn_provider, global::System.DBNull.Value);
            }
            else {
                return new global::Telerik.DataAccess.AspnetProviders.Application.PrimaryKey(this.nn_provider, this._fld__ApplicationId);
            }
        }
        
        /// <summary>
        ///  
        /// Loads the basic data - Step One (of the serialization-like operation).
        /// </summary>
        global::Norrinex.ORMapper.Base.IOdbView global::Norrinex.ORMapper.Base.IOdbView.LoadDSData(global::Norrinex.ORMapper.Base.OdbSerializationLoad serInfo) {
            // Step one of loading. The helper brackets nn_LoadDSData, and EndLoadClass sets the
            // four framework fields by ref and supplies the returned view, which need not be this
            // instance.
            global::Norrinex.ORMapper.Base.OdbClassHelper.BeginLoadClass(this, serInfo);
            this.nn_LoadDSData(serInfo);
            return global::Norrinex.ORMapper.Base.OdbClassHelper.EndLoadClass(this, serInfo, ref this.nn_state, ref this.nn_transaction, ref this.nn_provider, ref this.nn_cache);
        }
        
        protected virtual void nn_LoadDSData(global::Norrinex.ORMapper.Base.OdbSerializationLoad serInfo) {
            // Both copies come from serInfo: the false flag gives the current value and true gives
            // the original, so nn_undo has a baseline right after a load. The Guid passes through
            // GuidValueAttribute.ValueFromDS before unboxing, while the strings are cast directly.
            this._fld__ApplicationId = ((global::System.Guid)(global::Norrinex.ORMapper.Base.GuidValueAttribute.ValueFromDS(serInfo.GetValue("ApplicationId", false))));
            this._org__ApplicationId = ((global::System.Guid)(global::Norrinex.ORMapper.Base.GuidValueAttribute.ValueFromDS(serInfo.GetValue("ApplicationId", true))));
            this._fld__ApplicationName = ((string)(serInfo.GetValue("ApplicationName", false)));
            this._org__ApplicationName = ((string)(serInfo.GetValue("ApplicationName", true)));
            this._fld__LoweredApplicationName = ((string)(serInfo.GetValue("LoweredApplicationName", false)));
            this._org__LoweredApplicationName = ((string)(serInfo.GetValue("LoweredApplicationName", true)));
            this._fld__Description = ((string)(serInfo.GetValue("Description", false)));
            this._org__Description = ((string)(serInfo.GetValue("Description", true)));
        }
        
        /// <summary>
        ///  
        /// Loaded Data - Step Two (of the serialization-like operation).
        /// </summary>
        void global::Norrinex.ORMapper.Base.IOdbView.LoadedDSData(global::Norrinex.ORMapper.Base.GroupLoader loader) {
            // Step two receives a GroupLoader after the basic data is in place. nn_LoadedDSData is
            // empty here but can be overridden.
            this.nn_LoadedDSData(loader);
        }
        
        protected virtual void nn_LoadedDSData(global::Norrinex.ORMapper.Base.GroupLoader loader) {
        }
        
        /// <summary>
        ///  
        /// Stores the data - (of the serialization-like operation).
        /// </summary>
        void global::Norrinex.ORMapper.Base.IOdbView.SaveDSData(global::Norrinex.ORMapper.Base.OdbSerializationSave serInfo) {
            // The helper runs first. Then each column is written as a pair of its current and
            // original value.
            global::Norrinex.ORMapper.Base.OdbClassHelper.SaveClass(this, serInfo);
            this.nn_SaveDSData(serInfo);
        }
        
        protected virtual void nn_SaveDSData(global::Norrinex.ORMapper.Base.OdbSerializationSave serInfo) {
            // The Guid goes through ValueToDS, mirroring ValueFromDS on load. The string columns
            // are passed as they are, with their declared type.
            serInfo.SetValue("ApplicationId", this, global::Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(this._fld__ApplicationId), global::Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(this._org__ApplicationId), typeof(System.Guid));
            serInfo.SetValue("ApplicationName", this, this._fld__ApplicationName, this._org__ApplicationName, typeof(string));
            serInfo.SetValue("LoweredApplicationName", this, this._fld__LoweredApplicationName, this._org__LoweredApplicationName, typeof(string));
            serInfo.SetValue("Description", this, this._fld__Description, this._org__Description, typeof(string));
        }
        
        
        /// <summary>
        ///  
        /// Creates an object using a transaction, provider and cache - lets the class decide logic.
        /// </summary>
        public virtual void Create(global::Norrinex.ORMapper.Base.Transaction tran, global::Norrinex.ORMapper.Base.OdbDataProvider provider, global::Norrinex.ORMapper.Base.ObDataCache cache) {
            // Current values become the originals before the helper creates the row. An undo after
            // Create therefore returns to the values the object had when Create was called, not to
            // the defaults.
            this.nn_committed();
            global::Norrinex.ORMapper.Base.OdbClassHelper.CreateClass(this, tran, provider, cache, ref this.nn_state, ref this.nn_provider, ref this.nn_cache);
        }
        
        /// <summary>
        ///  
        /// Undeletes an object that has been deleted.
        /// </summary>
        void global::Norrinex.ORMapper.Base.IOdbClass.Undelete() {
            global::Norrinex.ORMapper.Base.OdbClassHelper.UndeleteClass(this, ref this.nn_state);
        }
        
        /// <summary>
        ///  
        /// Attach a loaded object to a new provider
        /// </summary>
        void global::Norrinex.ORMapper.Base.IOdbView.Attach(global::Norrinex.ORMapper.Base.OdbDataProvider provider, global::Norrinex.ORMapper.Base.ObDataCache cache) {
            global::Norrinex.ORMapper.Base.OdbClassHelper.AttachProvider(this, provider, cache, ref this.nn_state, ref this.nn_provider, ref this.nn_cache);
        }
        
        /// <summary>
        ///  
        /// Deletes an object.
        /// </summary>
        public virtual void Delete() {
            // The empty nn_DeleteObject hook runs before the helper updates the state, so an
            // override still sees the object in its previous state.
            this.nn_DeleteObject();
            global::Norrinex.ORMapper.Base.OdbClassHelper.DeleteClass(this, ref this.nn_state);
        }
        
        protected virtual void nn_DeleteObject() {
        }
        
        void global::Norrinex.ORMapper.Base.IOdbClass.BeginCommit() {
            // Runs before a commit: the generic helper checks come first, then the per-column
            // rules in nn_verifyData. An exception thrown here leaves the field values unchanged.
            global::Norrinex.ORMapper.Base.OdbClassHelper.VerifyClass(this);
            this.nn_verifyData();
        }
        
        
        /// <summary>
        ///  
        /// nn_verifyData - by default this function performs check on Mandatory attributes.
        /// </summary>
        protected virtual void nn_verifyData() {
            // ApplicationName and LoweredApplicationName must be non-null and at most 256
            // characters. Description may be null but is otherwise limited to 256. For example, a
            // 257-character ApplicationName throws LengthException("ApplicationName", 256), while
            // an empty string passes because only null counts as missing.
            if ((this.ApplicationName == null)) {
                throw new global::Norrinex.ORMapper.Base.MandatoryException("ApplicationName");
            }
            if ((this.ApplicationName.Length > 256)) {
                throw new global::Norrinex.ORMapper.Base.LengthException("ApplicationName", 256);
            }
            if ((this.LoweredApplicationName == null)) {
                throw new global::Norrinex.ORMapper.Base.MandatoryException("LoweredApplicationName");
            }
            if ((this.LoweredApplicationName.Length > 256)) {
                throw new global::Norrinex.ORMapper.Base.LengthException("LoweredApplicationName", 256);
            }
            if ((null != this.Description)) {
                if ((this.Description.Length > 256)) {
                    throw new global::Norrinex.ORMapper.Base.LengthException("Description", 256);
                }
            }
        }
                
        void global::Norrinex.ORMapper.Base.IOdbClass.Join(global::Norrinex.ORMapper.Base.Transaction tran) {
            // Join and Leave update the transaction and state fields by ref. Leave then either
            // rolls the fields back or accepts them.
            global::Norrinex.ORMapper.Base.OdbClassHelper.JoinTransaction(this, tran, ref this.nn_transaction, ref this.nn_state);
        }
        
        void global::Norrinex.ORMapper.Base.IOdbClass.Leave(global::Norrinex.ORMapper.Base.Transaction tran, bool undo) {
            global::Norrinex.ORMapper.Base.OdbClassHelper.LeaveTransaction(this, tran, undo, ref this.nn_transaction, ref this.nn_state);
            // Example: ApplicationName is loaded as "a" and then set to "b". Leaving with undo
            // makes the property read "a" again. Leaving without undo makes _org__ApplicationName
            // "b", the new baseline.
            if (undo) {
                this.nn_undo();
            }
            else {
                this.nn_committed();
            }
        }
        
        /// <summary>
        ///  
        /// nn_undo - sets original fields back to fields.
        /// </summary>
        protected virtual void nn_undo() {
            // The id is restored too, so a key changed inside an undone transaction returns to its
            // loaded or committed value.
            this._fld__ApplicationId = this._org__ApplicationId;
            this._fld__ApplicationName = this._org__ApplicationName;
            this._fld__LoweredApplicationName = this._org__LoweredApplicationName;
            this._fld__Description = this._org__Description;
        }
        
        /// <summary>
        ///  
        /// nn_committed - sets the original values to the field values.
        /// </summary>
        protected virtual void nn_committed() {
            this._org__ApplicationId = this._fld__ApplicationId;
            this._org__ApplicationName = this._fld__ApplicationName;
            this._org__LoweredApplicationName = this._fld__LoweredApplicationName;
            this._org__Description = this._fld__Description;
        }
        
        /// <summary>
        /// No foreign keys exist for this class, so both overloads return null for any index or
        /// type, through hooks an override can replace.
        /// </summary>
        global::Norrinex.ORMapper.Base.ObKey global::Norrinex.ORMapper.Base.IOdbClass.GetForeignKey(int index) {
            return this.nn_GetForeignKey(index);
        }
        
        global::Norrinex.ORMapper.Base.ObKey global::Norrinex.ORMapper.Base.IOdbClass.GetForeignKey(global::System.Type keyType) {
            return this.nn_GetForeignKey(keyType);
        }
        
        protected virtual global::Norrinex.ORMapper.Base.ObKey nn_GetForeignKey(int index) {
            return null;
        }
        
        protected virtual global::Norrinex.ORMapper.Base.ObKey nn_GetForeignKey(global::System.Type keyType) {
            return null;
        }
        
#region Custom Code -----------------------------------------------------------
        
        /// <summary>
        /// internal CreateUser begins
        /// </summary>
        internal User CreateUser(string username) {
            // Only constructs the User with this application's id. Unlike CreateRole, no
            // transaction or Create call is made here.
            return new User(this.ApplicationId, username);
        }
        
        /// <summary>
        /// internal CreateRole begins
        /// </summary>
        internal Role CreateRole(string roleName) {
            // The role is registered in a new transaction that is not committed here. The caller
            // persists it by passing the role to CommitChanges, which commits whatever transaction
            // the object is currently in.
            Role role = new Role(this.ApplicationId, roleName);
            global::Norrinex.ORMapper.Base.Transaction tran = new global::Norrinex.ORMapper.Base.Transaction();
            global::Norrinex.ORMapper.Base.OdbClass.Create(role, tran);
            return role;
        }
        
        /// <summary>
        /// internal CommitChanges begins
        /// </summary>
        internal void CommitChanges(global::Norrinex.ORMapper.Base.IOdbClass obj) {
            // When CurrentTransaction is null, the call does nothing.
            global::Norrinex.ORMapper.Base.Transaction tran = obj.CurrentTransaction;
            if ((tran != null)) {
                tran.Commit();
            }
        }
        
        /// <summary>
        /// internal GetUserByName begins
        /// </summary>
        internal User GetUserByName(string userName) {
            // The user name is lower-cased with the current culture before the query, and a null
            // name throws NullReferenceException. Only the first match is returned, or null when
            // there is none.
            global::Telerik.DataAccess.AspnetProviders.GetUserByNameQry query = new global::Telerik.DataAccess.AspnetProviders.GetUserByNameQry();
            query.Application = this.ApplicationId;
            query.UserName = userName.ToLower();
            query.Load();
            if ((query.Count > 0)) {
                return query[0];
            }
            return null;
        }
        
        /// <summary>
        /// internal GetUserByPrimaryKey begins
        /// </summary>
        internal User GetUserByPrimaryKey(System.Guid id) {
            // A throwaway User carrying only the id serves as the key template for
            // LoadByPrimaryKey, and the result is cast back to User.
            User user = new User();
            user.UserId = id;
            return ((User)(global::Norrinex.ORMapper.Base.OdbClass.LoadByPrimaryKey(user)));
        }
        
        /// <summary>
        /// internal GetAllUsers begins
        /// </summary>
        internal System.Collections.Generic.IList<User> GetAllUsers(string sortExpr) {
            // LoadAll fills the query object itself, which is then returned as the list.
            global::Norrinex.ORMapper.Base.Query<User> query = this.GetUsersQuery(sortExpr);
            query.LoadAll();
            return query;
        }
        
        /// <summary>
        /// internal FindUsersByName begins
        /// </summary>
        internal System.Collections.Generic.IList<User> FindUsersByName(string usernameToMatch, string sortExpr) {
            // The pattern goes to LIKE unchanged: it is neither lower-cased nor given wildcards
            // here. For example, "jo%" matches lowered user names that start with jo.
            global::Norrinex.ORMapper.Base.Query<User> query = this.GetUsersQuery(sortExpr);
            query.AndCondition("LoweredUserName", global::Norrinex.ORMapper.Base.QueryCondition.LIKE, usernameToMatch);
            query.LoadAll();
            return query;
        }
        
        /// <summary>
        /// internal FindUsersByEmail begins
        /// </summary>
        internal System.Collections.Generic.IList<User> FindUsersByEmail(string emailToMatch, string sortExpr) {
            global::Norrinex.ORMapper.Base.Query<User> query = this.GetUsersQuery(sortExpr);
            query.AndCondition("LoweredEmail", global::Norrinex.ORMapper.Base.QueryCondition.LIKE, emailToMatch);
            query.LoadAll();
            return query;
        }
        
        /// <summary>
        /// internal GetUsersByActivity begins
        /// </summary>
        internal System.Collections.Generic.IList<User> GetUsersByActivity(System.DateTime activityDate) {
            // Filters by this application and the given date. How the date is compared is decided
            // by the query procedure.
            global::Telerik.DataAccess.AspnetProviders.GetUsersByActivityQry query = new global::Telerik.DataAccess.AspnetProviders.GetUsersByActivityQry();
            query.Application = this.ApplicationId;
            query.ActivityDate = activityDate;
            query.LoadAll();
            return query;
        }
        
        /// <summary>
        /// internal GetRole begins
        /// </summary>
        internal Role GetRole(string roleName) {
            global::Telerik.DataAccess.AspnetProviders.GetRoleByNameQry query = new global::Telerik.DataAccess.AspnetProviders.GetRoleByNameQry();
            query.Application = this.ApplicationId;
            // Same lookup as GetUserByName: the name is lower-cased, and the first match or null
            // is returned.
            query.RoleName = roleName.ToLower();
            query.Load();
            if ((query.Count > 0)) {
                return query[0];
            }
            return null;
        }
        
        /// <summary>
        /// internal GetAllRoles begins
        /// </summary>
        internal System.Collections.Generic.IList<Role> GetAllRoles() {
            // Returns every role row the procedure yields for this application id.
            global::Telerik.DataAccess.AspnetProviders.GetAllRolesQry query = new global::Telerik.DataAccess.AspnetProviders.GetAllRolesQry();
            query.Application = this.ApplicationId;
            query.LoadAll();
            return query;
        }
        
        /// <summary>
        /// internal FindUsersInRole begins
        /// </summary>
        internal System.Collections.Generic.IList<UsersInRole> FindUsersInRole(string usernameToMatch, string roleName) {
            global::Telerik.DataAccess.AspnetProviders.FindUsersInRoleQry query = new global::Telerik.DataAccess.AspnetProviders.FindUsersInRoleQry();
            query.Application = this.ApplicationId;
            // Both the role name and the user name pattern are lower-cased here, unlike in
            // FindUsersByName. Either being null throws NullReferenceException.
            query.RoleName = roleName.ToLower();
            query.Username = usernameToMatch.ToLower();
            query.LoadAll();
            return query;
        }
        
        /// <summary>
        /// internal GetAllProfiles begins
        /// </summary>
        internal System.Collections.Generic.IList<Profile> GetAllProfiles(System.Web.Profile.ProfileAuthenticationOption authenticationOption, int pageIndex, int pageSize, out int totalRecords) {
            // DateTime.MinValue is the value the overload below treats as "no activity date".
            return this.GetAllProfiles(authenticationOption, pageIndex, pageSize, out totalRecords, System.DateTime.MinValue);
        }
        
        /// <summary>
        /// internal GetAllProfiles begins
        /// </summary>
        internal System.Collections.Generic.IList<Profile> GetAllProfiles(System.Web.Profile.ProfileAuthenticationOption authenticationOption, int pageIndex, int pageSize, out int totalRecords, System.DateTime activityDate) {
            global::Telerik.DataAccess.AspnetProviders.GetAllProfilesQry query = new global::Telerik.DataAccess.AspnetProviders.GetAllProfilesQry();
            query.Application = this.ApplicationId;
            // Anonymous sets IsAnonymous to true and Authenticated sets it to false. Any other
            // option, such as All, leaves it unset.
            if ((authenticationOption == System.Web.Profile.ProfileAuthenticationOption.Anonymous)) {
                query.IsAnonymous = true;
            }
            else {
                if ((authenticationOption == System.Web.Profile.ProfileAuthenticationOption.Authenticated)) {
                    query.IsAnonymous = false;
                }
            }
            // The activity date is passed only when it differs from DateTime.MinValue.
            if ((false == activityDate.Equals(System.DateTime.MinValue))) {
                query.ActivityDate = activityDate;
            }
            // The full result is loaded first, so totalRecords counts every match and not just one
            // page.
            query.LoadAll();
            totalRecords = query.Count;
            // A page is reloaded when pageSize is below int.MaxValue or pageIndex is positive. For
            // example, pageIndex 2 and pageSize 10 call Load(10, 20), where 20 is pageIndex *
            // pageSize. With pageIndex 0 and pageSize int.MaxValue, the full load above is
            // returned as is.
            if (((pageSize < int.MaxValue) 
                        || (0 < pageIndex))) {
                query.Load(pageSize, (pageIndex * pageSize));
            }
            return query;
        }
        
        /// <summary>
        /// internal FindProfilesByUserName begins
        /// </summary>
        internal System.Collections.Generic.IList<Profile> FindProfilesByUserName(System.Web.Profile.ProfileAuthenticationOption authenticationOption, string username, int pageIndex, int pageSize, out int totalRecords) {
            return this.FindProfilesByUserName(authenticationOption, username, pageIndex, pageSize, out totalRecords, System.DateTime.MinValue);
        }
        
        /// <summary>
        /// internal FindProfilesByUserName begins
        /// </summary>
        internal System.Collections.Generic.IList<Profile> FindProfilesByUserName(System.Web.Profile.ProfileAuthenticationOption authenticationOption, string username, int pageIndex, int pageSize, out int totalRecords, System.DateTime activityDate) {
            global::Telerik.DataAccess.AspnetProviders.FindProfilesByUserNameQry query = new global::Telerik.DataAccess.AspnetProviders.FindProfilesByUserNameQry();
            query.Application = this.ApplicationId;
            // Same flow as GetAllProfiles, with the lower-cased user name as an extra condition. A
            // null username throws NullReferenceException.
            query.Username = username.ToLower();
            if ((authenticationOption == System.Web.Profile.ProfileAuthenticationOption.Anonymous)) {
                query.IsAnonymous = true;
            }
            else {
                if ((authenticationOption == System.Web.Profile.ProfileAuthenticationOption.Authenticated)) {
                    query.IsAnonymous = false;
                }
            }
            if ((false == activityDate.Equals(System.DateTime.MinValue))) {
                query.ActivityDate = activityDate;
            }
            query.LoadAll();
            // Counted before paging, so it reflects all matches for the name, option and date.
            totalRecords = query.Count;
            if (((pageSize < int.MaxValue) 
                        || (0 < pageIndex))) {
                query.Load(pageSize, (pageIndex * pageSize));
            }
            return query;
        }
        
        /// <summary>
        /// internal GetApplication begins
        /// </summary>
        internal static Application GetApplication(string name) {
            Application app;
            // Finds or creates. The name is lower-cased and matched against
            // LoweredApplicationName. Exactly one match is returned, and any other count creates a
            // new row. For example, "MyApp" looks up "myapp"; if absent, a row is committed with a
            // new Guid, ApplicationName "MyApp" and LoweredApplicationName "myapp".
            global::Telerik.DataAccess.AspnetProviders.GetApplicationQry query = new global::Telerik.DataAccess.AspnetProviders.GetApplicationQry();
            query.Name = name.ToLower();
            query.Load();
            if ((query.Count == 1)) {
                app = query[0];
            }
            else {
                app = new Application();
                // The id is set before Create, so GetPrimaryKey builds a real key instead of the
                // NULL key used for Guid.Empty.
                app.ApplicationId = System.Guid.NewGuid();
                app.ApplicationName = name;
                app.LoweredApplicationName = name.ToLower();
                global::Norrinex.ORMapper.Base.Transaction tran = new global::Norrinex.ORMapper.Base.Transaction();
                // Unlike in CreateRole, this transaction is committed at once, inside this call.
                global::Norrinex.ORMapper.Base.OdbClass.Create(app, tran);
                tran.Commit();
            }
            return app;
        }
        
        /// <summary>
        /// GetUsersQuery begins
        /// </summary>
        private global::Norrinex.ORMapper.Base.Query<User> GetUsersQuery(string sortExps) {
            // Every user list starts here. The ApplicationId condition limits results to this
            // application. A null or empty sort expression falls back to "UserName ASC", and a
            // non-empty one is passed to OrderBy unchanged.
            global::Telerik.DataAccess.AspnetProviders.GetUsersDyn query = new global::Telerik.DataAccess.AspnetProviders.GetUsersDyn();
            query.AndCondition("ApplicationId", global::Norrinex.ORMapper.Base.QueryCondition.EQ, this.ApplicationId);
            if ((false == string.IsNullOrEmpty(sortExps))) {
                query.OrderBy = sortExps;
            }
            else {
                query.OrderBy = "UserName ASC";
            }
            return query;
        }
        
#endregion
    }
}
#pragma warning restore 1591
