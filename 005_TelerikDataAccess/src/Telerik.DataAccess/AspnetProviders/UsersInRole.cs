/*
 * Maps one row of telerik_UsersInRoles, which pairs a user with a role, onto an object whose
 * primary key is made of both UserId and RoleId. Every Guid column is held twice: the working
 * value in a _fld field and the last committed value in an _org field. nn_committed copies working
 * values into the _org fields, and nn_undo copies them back when a transaction is left with undo.
 * Two link properties turn the Ids into User and Role objects through LinkToValue fields, which
 * are unresolved whenever an Id changes. Provider, cache, state and transaction are filled in only
 * through ref arguments handed to OdbClassHelper.
 */
namespace Telerik.DataAccess.AspnetProviders
{
	using System;
	using System.ComponentModel;
	using Norrinex.ORMapper.Base;
	using Norrinex.ORMapper.Base.Join;


	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1806:DoNotIgnoreMethodResults", MessageId = "Norrinex.ORMapper.Base.OdbClassHelper.ContructClass(Norrinex.ORMapper.Base.IOdbView,System.Data.Common.DbTransaction)")]
	[NObject(TableName="telerik_UsersInRoles")]
	[DataSource]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix")]
	public class UsersInRole : IOdbClass, IOdbView, INotifyPropertyChanged
	{
		/// <summary>
		/// Working value; _org__UserId keeps the value from the last load or commit, so an undo can
		/// restore it.
		/// </summary>
		private Guid _fld__UserId;
		private Guid _org__UserId;
		private Guid _fld__RoleId;
		private Guid _org__RoleId;
		/// <summary>
		/// Holds the User resolved for _fld__UserId; it must be unresolved whenever that Id
		/// changes, or the link goes on returning the old user.
		/// </summary>
		private LinkToValue<User> _fld__User_lnk;
		private LinkToValue<Role> _fld__Role_lnk;

		public UsersInRole()
		{
            // The result of this call is ignored, as the CA1806 suppression on the class records.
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
		
		[NControlPropertyAttribute(NControlPropertyTypes.PrimaryKey)]
		[GuidValueAttribute()]
		public virtual Guid UserId
		{
			get { return this._fld__UserId; }
			set {

				// Order matters: the assignment is checked first, the event fires, and then the
				// cached User is dropped and the foreign key is updated through FK__User_lnk, so
				// later reads resolve the new Id.
				OdbClassHelper.CheckCPAssign(this, "UserId", this._fld__UserId, value);
				this._fld__UserId = value;
				FirePropertyChanged("UserId");
						this._fld__User_lnk.Unresolve();
						OdbClassHelper.UpdateFK(this, typeof(FK__User_lnk));

			}
		}
		
		[NControlPropertyAttribute(NControlPropertyTypes.PrimaryKey, Ordinal = 1)]
		[GuidValueAttribute()]
		public virtual Guid RoleId
		{
			get { return this._fld__RoleId; }
			set {

				// Follows the same sequence as UserId but refreshes the Role link and FK__Role_lnk
				// instead.
				OdbClassHelper.CheckCPAssign(this, "RoleId", this._fld__RoleId, value);
				this._fld__RoleId = value;
				FirePropertyChanged("RoleId");
						this._fld__Role_lnk.Unresolve();
						OdbClassHelper.UpdateFK(this, typeof(FK__Role_lnk));

			}
		}
		
		[LinkToAttribute(LinkFields="UserId", Indexed=true)]
		public virtual User User_lnk
		{
			get { 
								// Guid.Empty means there is no user; the link is resolved to null
								// instead of being looked up with an empty key.
								if (this._fld__UserId == default(Guid)) {
									this._fld__User_lnk.ResolveNull();
								} 
								else {
									// Looks the User up by a User.PrimaryKey built from this
									// object's provider and the current UserId.
									this._fld__User_lnk.Resolve(new User.PrimaryKey(((IOdbView) this).Provider, this._fld__UserId), this);
								}
								return this._fld__User_lnk.Value;
							}
			set 
			{
				OdbClassHelper.CheckLinkAssign(this, "User_lnk", this._fld__User_lnk, value);
				// Both branches go through the UserId setter, so the checks, change event, link
				// reset and foreign-key update all run; assigning null stores Guid.Empty.
				if (value == null) {
					UserId = default(Guid);
				} else {
					// Uses only the first part of the assigned user's primary key as the UserId.
					object[] ok = ((IOdbClass)value).GetPrimaryKey().Keys();
					UserId = (Guid)(ok[0]);
				}
				
			}
		}
		
		[LinkToAttribute(LinkFields="RoleId", Indexed=true)]
		public virtual Role Role_lnk
		{
			get { 
								// Same rule as User_lnk: an empty RoleId resolves to null, and any
								// other value is looked up through Role.PrimaryKey.
								if (this._fld__RoleId == default(Guid)) {
									this._fld__Role_lnk.ResolveNull();
								} 
								else {
									this._fld__Role_lnk.Resolve(new Role.PrimaryKey(((IOdbView) this).Provider, this._fld__RoleId), this);
								}
								return this._fld__Role_lnk.Value;
							}
			set 
			{
				OdbClassHelper.CheckLinkAssign(this, "Role_lnk", this._fld__Role_lnk, value);
				// Assigning null stores Guid.Empty in RoleId; otherwise the role's first key part
				// is used. Either way the RoleId setter runs.
				if (value == null) {
					RoleId = default(Guid);
				} else {
					object[] ok = ((IOdbClass)value).GetPrimaryKey().Keys();
					RoleId = (Guid)(ok[0]);
				}
				
			}
		}

		/// <summary>
		/// Subscribers are stored here, and FirePropertyChanged hands this delegate to
		/// OdbClassHelper.PropertyChanged.
		/// </summary>
		private PropertyChangedEventHandler _notificationEvent;
		public event PropertyChangedEventHandler PropertyChanged
		{
				[System.Diagnostics.CodeAnalysis.SuppressMessage ("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
			add
			{
				this._notificationEvent += value;
			}		
				[System.Diagnostics.CodeAnalysis.SuppressMessage ("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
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
			// If either half is empty, the row counts as having no key and gets a DBNull key. For
			// example, a set UserId with an empty RoleId still gives the DBNull key.
			if (this._fld__UserId == default(Guid) || this._fld__RoleId == default(Guid)) {
				return new PrimaryKey(this.nn_provider, DBNull.Value);
			} else {
				// The order UserId then RoleId must match PrimaryKey.Keys and the
				// PrimaryKey(ObKey) constructor.
				return new PrimaryKey(this.nn_provider, this._fld__UserId, this._fld__RoleId);
			}
		}

		IOdbView IOdbView.LoadDSData(OdbSerializationLoad serInfo)
		{
			// The helper calls wrap the column reads; EndLoadClass gets ref access to state,
			// transaction, provider and cache and supplies the return value.
			OdbClassHelper.BeginLoadClass(this, serInfo);
			this.nn_LoadDSData(serInfo);
			return OdbClassHelper.EndLoadClass(this, serInfo, ref nn_state, ref nn_transaction, ref nn_provider, ref nn_cache);
		}
		protected virtual void nn_LoadDSData(OdbSerializationLoad serInfo)
		{
			// The false flag reads the current column value and true reads the original, so both
			// the _fld and _org copies come from the stored data.
			this._fld__UserId = GuidValueAttribute.ValueFromDS(serInfo.GetValue("UserId", false));
			this._org__UserId = GuidValueAttribute.ValueFromDS(serInfo.GetValue("UserId", true));
			this._fld__RoleId = GuidValueAttribute.ValueFromDS(serInfo.GetValue("RoleId", false));
			this._org__RoleId = GuidValueAttribute.ValueFromDS(serInfo.GetValue("RoleId", true));
			// The Ids were just replaced, so both cached links are dropped and will be resolved
			// again on next access.
			this._fld__User_lnk.Unresolve();
			this._fld__Role_lnk.Unresolve();
		}


		void IOdbView.LoadedDSData(GroupLoader loader)
		{
			nn_LoadedDSData(loader);
		}
		/// <summary>
		/// Reading User_lnk or Role_lnk runs its getter, which resolves the link before PreloadLink
		/// receives it.
		/// </summary>
		protected virtual void nn_LoadedDSData(GroupLoader loader)
		{
			{ if (LinkToAttribute.LoadedInGroup(loader, (string)null)) {LinkToAttribute.PreloadLink(this.User_lnk);}; }
			{ if (LinkToAttribute.LoadedInGroup(loader, (string)null)) {LinkToAttribute.PreloadLink(this.Role_lnk);}; }
		}

		void IOdbView.SaveDSData(OdbSerializationSave serInfo)
		{
			OdbClassHelper.SaveClass(this, serInfo);
			this.nn_SaveDSData(serInfo);
		}
		/// <summary>
		/// The current and original values are both written, so the save step has each pair to work
		/// with.
		/// </summary>
		protected virtual void nn_SaveDSData(OdbSerializationSave serInfo)
		{
			serInfo.SetValue("UserId", this, GuidValueAttribute.ValueToDS(this._fld__UserId), GuidValueAttribute.ValueToDS(this._org__UserId), typeof(Guid));
			serInfo.SetValue("RoleId", this, GuidValueAttribute.ValueToDS(this._fld__RoleId), GuidValueAttribute.ValueToDS(this._org__RoleId), typeof(Guid));
		}

		public virtual void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache)
		{
			// Marks the current Ids as the originals before CreateClass, so a later undo does not
			// go back to values from before creation.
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

		/// <summary>
		/// nn_DeleteObject is an empty hook that runs before DeleteClass changes the state.
		/// </summary>
		public virtual void Delete()
		{
			this.nn_DeleteObject();
			OdbClassHelper.DeleteClass (this, ref nn_state);
		}
		protected virtual void nn_DeleteObject()
		{
		}
		void IOdbClass.BeginCommit()
		{
			// VerifyClass runs first, then nn_verifyData, an empty hook for extra checks before
			// commit.
			OdbClassHelper.VerifyClass(this);
			this.nn_verifyData();
		}
		protected virtual void nn_verifyData()
		{
		}
		void IOdbClass.Join(Transaction tran)
		{
			OdbClassHelper.JoinTransaction(this, tran, ref nn_transaction, ref nn_state);
		}
		void IOdbClass.Leave(Transaction tran, bool undo)
		{
			OdbClassHelper.LeaveTransaction(this, tran, undo, ref nn_transaction, ref nn_state);
			// After LeaveTransaction, undo rolls the Ids back to their originals; otherwise the
			// current Ids become the new originals.
			if(undo) {
				this.nn_undo();
			} else {
				this.nn_committed();
			}
		}
		protected virtual void nn_undo()
		{
			this._fld__UserId = this._org__UserId;
			this._fld__RoleId = this._org__RoleId;
			// The links are unresolved because the restored Ids may differ from the ones they were
			// resolved for.
			this._fld__User_lnk.Unresolve();
			this._fld__Role_lnk.Unresolve();
		}
		protected virtual void nn_committed()
		{
			this._org__UserId = this._fld__UserId;
			this._org__RoleId = this._fld__RoleId;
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
			// Index 0 is the User key and index 1 is the Role key; any other index returns null.
			// An empty Id gives a DBNull key, the same as in GetPrimaryKey.
			if (index == 0) {
				if (this._fld__UserId == default(Guid)) {
					return new FK__User_lnk(((IOdbView) this).Provider, DBNull.Value);
				}
				return new FK__User_lnk(((IOdbView) this).Provider, this._fld__UserId);
			}
			if (index == 1) {
				if (this._fld__RoleId == default(Guid)) {
					return new FK__Role_lnk(((IOdbView) this).Provider, DBNull.Value);
				}
				return new FK__Role_lnk(((IOdbView) this).Provider, this._fld__RoleId);
			}
			return null;
		}
		/// <summary>
		/// Does the same as the index overload but selects by key type; an unknown type returns
		/// null.
		/// </summary>
		protected virtual ObKey nn_GetForeignKey(Type keyType)
		{
			if ((keyType == typeof(FK__User_lnk))) {
				if (this._fld__UserId == default(Guid)) {
					return new FK__User_lnk(((IOdbView) this).Provider, DBNull.Value);
				}
				return new FK__User_lnk(((IOdbView) this).Provider, this._fld__UserId);
			}
			if ((keyType == typeof(FK__Role_lnk))) {
				if (this._fld__RoleId == default(Guid)) {
					return new FK__Role_lnk(((IOdbView) this).Provider, DBNull.Value);
				}
				return new FK__Role_lnk(((IOdbView) this).Provider, this._fld__RoleId);
			}
			return null;
		}
		#endregion
		/// <summary>
		/// The composite key (UserId, RoleId). Equality and hash use both parts, and Keys returns
		/// them in that order.
		/// </summary>
		public class PrimaryKey : ObKey
		{
			[System.Diagnostics.CodeAnalysis.SuppressMessage ("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId="UserId")]
			[System.Diagnostics.CodeAnalysis.SuppressMessage ("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId="Guid")]
			private Guid f__UserId;
			[System.Diagnostics.CodeAnalysis.SuppressMessage ("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId="RoleId")]
			[System.Diagnostics.CodeAnalysis.SuppressMessage ("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId="Guid")]
			private Guid f__RoleId;
			[System.Diagnostics.CodeAnalysis.SuppressMessage ("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId="Guid")]
			public PrimaryKey(OdbDataProvider _provider, Guid p__UserId, Guid p__RoleId) : base(_provider)
			{
				this.f__UserId = p__UserId;
				this.f__RoleId = p__RoleId;
			}
			public PrimaryKey(ObKey key) : base(key)
			{
				// Expects the source key to list UserId first and RoleId second, both as Guids.
				object[] keys = key.Keys();
				this.f__UserId = (System.Guid) keys[0];
				this.f__RoleId = (System.Guid) keys[1];
			}
			[System.Diagnostics.CodeAnalysis.SuppressMessage ("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId="Guid")]
			public PrimaryKey(OdbDataProvider _provider, System.DBNull _null) : base(_provider, _null)
			{
			}
			/// <summary>
			/// Casts the argument to PrimaryKey, so it must be a key of this type.
			/// </summary>
			protected override bool KeysEqual(ObKey key) {
				return this.f__UserId == ((PrimaryKey)key).f__UserId &&
				 this.f__RoleId == ((PrimaryKey)key).f__RoleId;
			}
			protected override int KeysHash() {
				// Combines the two part hashes through the base class AddHash.
				return AddHash(
				 this.f__UserId.GetHashCode(),
				 this.f__RoleId.GetHashCode());
			}
			public override object[] Keys() {
				return new object[] {this.f__UserId,this.f__RoleId};
			}
		}
		/// <summary>
		/// A single-part key holding UserId, built by GetForeignKey and named in UpdateFK calls for
		/// the User link.
		/// </summary>
		public class FK__User_lnk : ObKey
		{
			[System.Diagnostics.CodeAnalysis.SuppressMessage ("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId="UserId")]
			[System.Diagnostics.CodeAnalysis.SuppressMessage ("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId="Guid")]
			private Guid f__UserId;
			[System.Diagnostics.CodeAnalysis.SuppressMessage ("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId="Guid")]
			public FK__User_lnk(OdbDataProvider _provider, Guid p__UserId) : base(_provider)
			{
				this.f__UserId = p__UserId;
			}
			public FK__User_lnk(ObKey key) : base(key)
			{
				// Reads only the first entry of the source key as the UserId.
				object[] keys = key.Keys();
				this.f__UserId = (System.Guid) keys[0];
			}
			[System.Diagnostics.CodeAnalysis.SuppressMessage ("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId="Guid")]
			public FK__User_lnk(OdbDataProvider _provider, System.DBNull _null) : base(_provider, _null)
			{
			}
			protected override bool KeysEqual(ObKey key) {
				return this.f__UserId == ((FK__User_lnk)key).f__UserId;
			}
			protected override int KeysHash() {
				return this.f__UserId.GetHashCode();
			}
			public override object[] Keys() {
				return new object[] {this.f__UserId};
			}
		}
		/// <summary>
		/// A single-part key holding RoleId, used in the same way for the Role link.
		/// </summary>
		public class FK__Role_lnk : ObKey
		{
			[System.Diagnostics.CodeAnalysis.SuppressMessage ("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId="RoleId")]
			[System.Diagnostics.CodeAnalysis.SuppressMessage ("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId="Guid")]
			private Guid f__RoleId;
			[System.Diagnostics.CodeAnalysis.SuppressMessage ("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId="Guid")]
			public FK__Role_lnk(OdbDataProvider _provider, Guid p__RoleId) : base(_provider)
			{
				this.f__RoleId = p__RoleId;
			}
			public FK__Role_lnk(ObKey key) : base(key)
			{
				object[] keys = key.Keys();
				// Reads only the first entry of the source key as the RoleId.
				this.f__RoleId = (System.Guid) keys[0];
			}
			[System.Diagnostics.CodeAnalysis.SuppressMessage ("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId="Guid")]
			public FK__Role_lnk(OdbDataProvider _provider, System.DBNull _null) : base(_provider, _null)
			{
			}
			protected override bool KeysEqual(ObKey key) {
				return this.f__RoleId == ((FK__Role_lnk)key).f__RoleId;
			}
			protected override int KeysHash() {
				return this.f__RoleId.GetHashCode();
			}
			public override object[] Keys() {
				return new object[] {this.f__RoleId};
			}
		}
	}
}
