/*
 * Maps rows of a roles table to objects tracked by the mapper library. Each column keeps a current
 * value and a last-committed value, so a transaction can either roll back or accept its changes.
 * Loading fills both copies, saving writes both, BeginCommit checks the mandatory and length
 * rules, and Leave either restores the committed values or accepts the current ones. The
 * Application link resolves lazily from ApplicationId and is cleared whenever that id changes, and
 * Users exposes the role's UsersInRole rows. Two query classes fetch roles of one application
 * through named procedures, one of them also filtering by lowered name.
 */
#pragma warning disable 1591

namespace Telerik.DataAccess.AspnetProviders
{
	using System;
	using Norrinex.ORMapper.Base;
	using System.ComponentModel;
	using System.Collections.Generic;
	using System.Collections;
	using System.Data;
	
	/// <summary>
	/// The table name maps the class to its storage. The interfaces give the mapper its hooks for
	/// loading, saving, transactions, verification and delete events.
	/// </summary>
	[NObjectAttribute(TableName="telerik_Roles")]
	[DataSourceAttribute()]
	public class Role: IOdbClass, IOdbView, INotifyPropertyChanged, IOdbEventVerify, IOdbEventDelete
	{
		// construct class methods
		public Role() { OdbClassHelper.ContructClass(this); }
		// data source access methods
		private OdbDataProvider nn_provider;
		/// <summary>
		/// These four fields are written only by helper calls that take them by ref (load, create,
		/// attach, delete, join, leave). The explicit interface getters make them reachable only
		/// through an IOdbView or IOdbClass cast.
		/// </summary>
		OdbDataProvider IOdbView.Provider { get { return nn_provider; } }
	
		private ObDataCache nn_cache;
		ObDataCache IOdbView.Cache { get { return nn_cache; } }
	
		private OdbObjectStates nn_state;
		OdbObjectStates IOdbClass.CurrentState { get { return nn_state; } }
	
		private Transaction nn_transaction;
		Transaction IOdbClass.CurrentTransaction	{ get { return nn_transaction; } }
	
		// properties
		
		
		
		private Guid _fld__RoleId;
		
		/// <summary>
		/// Each _org__ field holds the last committed value. Loading and nn_committed set it,
		/// nn_undo copies it back into the _fld__ field, and saving passes it next to the current
		/// value.
		/// </summary>
		private Guid _org__RoleId;
		
		
		[GuidValueAttribute()]
		[NControlPropertyAttribute(Norrinex.ORMapper.Base.NControlPropertyTypes.PrimaryKey)]
		public virtual Guid RoleId 
		{
			get { return _fld__RoleId; }
			set 
			{
				// Only the primary key goes through CheckCPAssign; every other column setter uses
				// CheckAssign.
				OdbClassHelper.CheckCPAssign(this, "RoleId", _fld__RoleId, value);
				_fld__RoleId=value;
				FirePropertyChanged("RoleId");
				
			}
		}
		private Guid _fld__ApplicationId;
		
		private Guid _org__ApplicationId;
		
		
		[IndexAttribute("Role_idx", Unique = true)]
		[GuidValueAttribute()]
		public virtual Guid ApplicationId 
		{
			get { return _fld__ApplicationId; }
			set 
			{
				OdbClassHelper.CheckAssign(this, "ApplicationId", _fld__ApplicationId, value);
				_fld__ApplicationId=value;
				FirePropertyChanged("ApplicationId");
				// The cached Application object is dropped so the next read resolves it from the
				// new id, and the foreign key held by the mapper is then refreshed.
				_fld__Application.Unresolve();
				// link property
				OdbClassHelper.UpdateFK(this, typeof(FK__Application));
				
			}
		}
		private LinkToValue<Application> _fld__Application;
		
		
		[LinkToAttribute(LinkFields = "ApplicationId", Constraint = ConstraintModes.Default, Indexed = true)]
		public virtual Application Application 
		{
			get 
			{
				// An all-zero Guid means no application, so the link resolves to null instead of
				// being looked up.
				if(_fld__ApplicationId.Equals(new Guid()))
				{
					
					_fld__Application.ResolveNull();
				}
				else _fld__Application.Resolve(new Application.PrimaryKey(((IOdbView)this).Provider, _fld__ApplicationId), this);
				return _fld__Application.Value;
			}
			set 
			{
				OdbClassHelper.CheckLinkAssign(this, "Application", _fld__Application, value);
				// Assigning through the ApplicationId setter also clears the link cache and
				// updates the foreign key. A null value stores the empty Guid; otherwise the first
				// element of the target's primary key is cast to Guid.
				if (value == null) ApplicationId = new System.Guid();
				else { object[] l = ((IOdbClass)value).GetPrimaryKey().Keys(); ApplicationId = (Guid)l[0]; }
			}
		}
		
		private string _fld__RoleName;
		
		private string _org__RoleName;
		
		
		[StringValueAttribute(Mandatory = true, Length = 256)]
		public virtual string RoleName 
		{
			get { return _fld__RoleName; }
			set 
			{
				OdbClassHelper.CheckAssign(this, "RoleName", _fld__RoleName, value);
				_fld__RoleName=value;
				FirePropertyChanged("RoleName");
				
			}
		}
		private string _fld__LoweredRoleName;
		
		private string _org__LoweredRoleName;
		
		
		[IndexAttribute("Role_idx", Unique = true, Order = 1)]
		[StringValueAttribute(Mandatory = true, Length = 256)]
		public virtual string LoweredRoleName 
		{
			get { return _fld__LoweredRoleName; }
			set 
			{
				OdbClassHelper.CheckAssign(this, "LoweredRoleName", _fld__LoweredRoleName, value);
				_fld__LoweredRoleName=value;
				FirePropertyChanged("LoweredRoleName");
				
			}
		}
		private string _fld__Description;
		
		private string _org__Description;
		
		
		[StringValueAttribute(Mandatory = false, Length = 256)]
		public virtual string Description 
		{
			get { return _fld__Description; }
			set 
			{
				OdbClassHelper.CheckAssign(this, "Description", _fld__Description, value);
				_fld__Description=value;
				FirePropertyChanged("Description");
				
			}
		}
		private Relation__Users _fld__Users;
		
		
		[RelationToAttribute(ChildLinkProperty = "Role_lnk", MemberLink = "User_lnk", MemberType = "User", Transient = true)]
		public virtual Relation__Users Users 
		{
			get 
			{
				// The relation object is built once, but every read of Users refreshes it with a
				// key built from this role's primary key. Users_static returns the same instance
				// without that refresh.
				if(_fld__Users == null) _fld__Users = new Relation__Users(this, "Role_lnk", false);
				_fld__Users.DoAutoRefresh(new UsersInRole.FK__Role_lnk(((IOdbClass)this).GetPrimaryKey()));
				return _fld__Users;
			}
		}
		public virtual Relation__Users Users_static
		{
			get 
			{
				if(_fld__Users == null) _fld__Users = new Relation__Users(this, "Role_lnk", false);
				return _fld__Users;
			}
		}
		
		
		// propertychanged make EventHandler
		private PropertyChangedEventHandler nn_propertyChanged;
		public event PropertyChangedEventHandler PropertyChanged 
		{
			// Synchronized add and remove serialize handler changes on this instance.
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { nn_propertyChanged = (PropertyChangedEventHandler)System.Delegate.Combine(nn_propertyChanged, value); }
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { nn_propertyChanged = (PropertyChangedEventHandler)System.Delegate.Remove(nn_propertyChanged, value); }
		}
		public virtual void FirePropertyChanged(string propertyName) 
		{
			OdbClassHelper.PropertyChanged(nn_propertyChanged, this, propertyName);
		}
		
		// get the primary key of the class
		ObKey IOdbClass.GetPrimaryKey() 
		{
			// A role whose RoleId is still the empty Guid reports a DBNull-valued key rather than
			// a zero Guid.
			if (_fld__RoleId.Equals(new Guid()))
			{
				return new Role.PrimaryKey(nn_provider, System.DBNull.Value);
			}
			else
			{
				return new Role.PrimaryKey(nn_provider, _fld__RoleId);
			}
		}
		
		
		// load data from ds
		IOdbView IOdbView.LoadDSData(OdbSerializationLoad serInfo) 
		{
			// Fields are read between BeginLoadClass and EndLoadClass; the end call is what fills
			// state, transaction, provider and cache through its ref parameters.
			OdbClassHelper.BeginLoadClass(this, serInfo);
			nn_LoadDSData(serInfo);
			return OdbClassHelper.EndLoadClass(this, serInfo, ref nn_state, ref nn_transaction, ref nn_provider, ref nn_cache);
		}
		
		protected virtual void nn_LoadDSData(OdbSerializationLoad serInfo) 
		{
			// The second GetValue argument selects the value: false gives the current one and true
			// the original.
			_fld__RoleId = GuidValueAttribute.ValueFromDS(serInfo.GetValue("RoleId", false));
			_org__RoleId = GuidValueAttribute.ValueFromDS(serInfo.GetValue("RoleId", true));
			_fld__ApplicationId = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ApplicationId", false));
			_org__ApplicationId = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ApplicationId", true));
			// The id may have changed, so any previously resolved Application is discarded. A
			// fresh relation likewise drops previously loaded members.
			_fld__Application.Unresolve();
			_fld__RoleName = (string)serInfo.GetValue("RoleName", false);
			_org__RoleName = (string)serInfo.GetValue("RoleName", true);
			_fld__LoweredRoleName = (string)serInfo.GetValue("LoweredRoleName", false);
			_org__LoweredRoleName = (string)serInfo.GetValue("LoweredRoleName", true);
			_fld__Description = (string)serInfo.GetValue("Description", false);
			_org__Description = (string)serInfo.GetValue("Description", true);
			_fld__Users = new Relation__Users(this, "Role_lnk", false);
		}
		
		void IOdbView.LoadedDSData(GroupLoader loader) 
		{
			nn_LoadedDSData(loader);
		}
		
		protected virtual void nn_LoadedDSData(GroupLoader loader) 
		{
			// The link is preloaded only when LoadedInGroup reports true. Link rows for this role
			// are always loaded through the group loader.
			if(LinkToAttribute.LoadedInGroup(loader, null)) LinkToAttribute.PreloadLink(this.Application);
			Users_static.LoadRelation2(loader, new UsersInRole.FK__Role_lnk(((IOdbClass)this).GetPrimaryKey()), null);
		}
		
		// save data to ds
		void IOdbView.SaveDSData(OdbSerializationSave serInfo) 
		{
			OdbClassHelper.SaveClass(this, serInfo);
			nn_SaveDSData(serInfo);
		}
		
		protected virtual void nn_SaveDSData(OdbSerializationSave serInfo) 
		{
			// Each column is written with its current value, its original value and its CLR type;
			// Guids are converted through ValueToDS.
			serInfo.SetValue("RoleId", this, GuidValueAttribute.ValueToDS(_fld__RoleId), GuidValueAttribute.ValueToDS(_org__RoleId), typeof(Guid));
			serInfo.SetValue("ApplicationId", this, GuidValueAttribute.ValueToDS(_fld__ApplicationId), GuidValueAttribute.ValueToDS(_org__ApplicationId), typeof(Guid));
			serInfo.SetValue("RoleName", this, _fld__RoleName, _org__RoleName, typeof(string));
			serInfo.SetValue("LoweredRoleName", this, _fld__LoweredRoleName, _org__LoweredRoleName, typeof(string));
			serInfo.SetValue("Description", this, _fld__Description, _org__Description, typeof(string));
		}
		
		// create object in ds
		public virtual void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache) 
		{ 
			// Calling nn_committed first makes the creation values the originals, so a later undo
			// returns to them rather than to earlier values.
			nn_committed();
			OdbClassHelper.CreateClass(this, tran, provider, cache,
				ref nn_state, ref nn_provider, ref nn_cache);
		}
		
		// undelete object in ds
		void IOdbClass.Undelete() 
		{
			OdbClassHelper.UndeleteClass(this, ref nn_state);
		}
		
		// attach object in ds
		void IOdbView.Attach(OdbDataProvider provider, ObDataCache cache) 
		{
			OdbClassHelper.AttachProvider(this, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
		}
		
		// delete object in ds
		public virtual void Delete() 
		{
			// The Users check runs before DeleteClass changes the object's state.
			nn_DeleteObject();
			OdbClassHelper.DeleteClass(this, ref nn_state);
		}
		
		protected virtual void nn_DeleteObject() 
		{
			
			// implement attribute checkdelete
			Users.CheckDelete(new UsersInRole.FK__Role_lnk(((IOdbClass)this).GetPrimaryKey()), "Role_lnk");
		}
		
		
		// start commit
		void IOdbClass.BeginCommit() 
		{
			// The helper's own verification runs first, then this class's column rules.
			OdbClassHelper.VerifyClass(this);
			nn_verifyData();
		}
		
		protected virtual void nn_verifyData()
		{
			// Null fails the mandatory check for RoleName and LoweredRoleName. Lengths up to 256
			// pass, so a 257-character name throws LengthException. Description may be null.
			if(RoleName == null) throw new MandatoryException("RoleName");
			if (RoleName != null && RoleName.Length > 256) throw new LengthException("RoleName", 256);
			if(LoweredRoleName == null) throw new MandatoryException("LoweredRoleName");
			if (LoweredRoleName != null && LoweredRoleName.Length > 256) throw new LengthException("LoweredRoleName", 256);
			if (Description != null && Description.Length > 256) throw new LengthException("Description", 256);
		}
		
		// join transaction
		void IOdbClass.Join(Transaction tran) 
		{
			OdbClassHelper.JoinTransaction(this, tran, ref nn_transaction, ref nn_state);
		}
		
		// leave transaction
		void IOdbClass.Leave(Transaction tran, bool undo) 
		{
			OdbClassHelper.LeaveTransaction(this, tran, undo, ref nn_transaction, ref nn_state);
			// Undo copies originals back into the current fields; otherwise the current values
			// become the new originals.
			if(undo) nn_undo(); else nn_committed();
		}
		
		protected virtual void nn_undo() 
		{
			_fld__RoleId = _org__RoleId;
			_fld__ApplicationId = _org__ApplicationId;
			// ApplicationId may revert here, so the resolved link must be dropped.
			_fld__Application.Unresolve();
			_fld__RoleName = _org__RoleName;
			_fld__LoweredRoleName = _org__LoweredRoleName;
			_fld__Description = _org__Description;
		}
		
		protected virtual void nn_committed() 
		{
			_org__RoleId = _fld__RoleId;
			_org__ApplicationId = _fld__ApplicationId;
			_org__RoleName = _fld__RoleName;
			_org__LoweredRoleName = _fld__LoweredRoleName;
			_org__Description = _fld__Description;
		}
		
		// get foreign keys
		ObKey IOdbClass.GetForeignKey(int index) { return nn_GetForeignKey(index); }
		ObKey IOdbClass.GetForeignKey(Type keyType) { return nn_GetForeignKey(keyType); }
		
		protected virtual ObKey nn_GetForeignKey(int index) 
		{
			// Only index 0 and FK__Application are known; any other index or type returns null. An
			// empty ApplicationId yields a DBNull-valued key.
			if(index == 0)
			{
				if(_fld__ApplicationId.Equals(new Guid())) return new FK__Application(((IOdbView)this).Provider, DBNull.Value);
				return new FK__Application(((IOdbView)this).Provider, _fld__ApplicationId);
			}
			return null;
		}
		
		protected virtual ObKey nn_GetForeignKey(Type keyType) 
		{
			if(keyType == typeof(FK__Application))
			{
				if(_fld__ApplicationId.Equals(new Guid())) return new FK__Application(((IOdbView)this).Provider, DBNull.Value);
				return new FK__Application(((IOdbView)this).Provider, _fld__ApplicationId);
			}
			return null;
		}
		
		/// <summary>
		/// Values go through the setters, so assignment checks and change notifications run.
		/// LoweredRoleName stays unset until VerifyObject derives it.
		/// </summary>
		public Role(Guid applicationId, string roleName) : this()
		{
			RoleId = Guid.NewGuid();
			ApplicationId = applicationId;
			RoleName = roleName;
		}
		
		/// <summary>
		/// Reading Users refreshes the relation, then the UserName of each linked User is
		/// collected. An empty relation returns an empty array.
		/// </summary>
		public string[] GetUsers()
		{
			ArrayList l = new ArrayList();
			foreach(UsersInRole r in Users)
			{
				l.Add(r.User_lnk.UserName);
			}
			return (string[])l.ToArray(typeof(string));
		}
		
		/// <summary>
		/// Only the two ids are copied into the link row. AddMember below sets the link objects
		/// instead.
		/// </summary>
		public void AddUser(User user, Transaction tran)
		{
			UsersInRole r = new UsersInRole();
			r.RoleId = RoleId;
			r.UserId = user.UserId;
			tran.Create(r);
		}
		
		public void VerifyObject()
		{
			// ToLower is called on RoleName directly, so RoleName must be non-null here. For
			// example, "Admins" becomes "admins". The unique index Role_idx spans ApplicationId
			// and LoweredRoleName, so lowered names must be distinct within one application.
			LoweredRoleName = RoleName.ToLower();
		}
		
		public void DeleteObject()
		{
			// Each UsersInRole row is deleted inside the role's current transaction. Count is read
			// through Users, which refreshes on every access, while items come from Users_static,
			// the same instance without a refresh.
			Transaction tran = ((IOdbClass)this).CurrentTransaction;
			for(int i = 0; i < Users.Count; i++)
			{
				tran.Delete(Users_static[i]);
			}
		}
		
		// primary key class
		public class PrimaryKey : ObKey
		{
			/// <summary>
			/// The key wraps a single Guid. The DBNull constructor leaves it empty and hands the
			/// null marker to the base class.
			/// </summary>
			private Guid f__RoleId;
			
			public PrimaryKey(OdbDataProvider _provider, Guid p__RoleId) : base (_provider)
			{
				f__RoleId = p__RoleId;
			}
			public PrimaryKey(ObKey key) : base(key)
			{
				// Copies from any key whose first Keys element is a Guid; a different type there
				// fails the cast.
				object[] l = key.Keys(); 
				f__RoleId = (Guid)l[0];
			}
			
			public PrimaryKey(OdbDataProvider _provider, System.DBNull _null) : base(_provider, _null)
			{
			}
			
			protected override bool KeysEqual(ObKey key)
			{
				// Equality and hashing use only the Guid; the other key is cast to PrimaryKey.
				return f__RoleId == ((PrimaryKey)key).f__RoleId;
			}
			
			protected override int KeysHash()
			{
				return f__RoleId.GetHashCode();
			}
			
			public override object[] Keys()
			{
				object[] l = new object[1];
				l[0] = f__RoleId;
				return l;
			}
		}
		
		// foreign key classes
		public class FK__Application : ObKey
		{
			/// <summary>
			/// Same one-Guid layout as PrimaryKey, but it carries ApplicationId for the link to
			/// Application.
			/// </summary>
			private Guid f__ApplicationId;
			public FK__Application(OdbDataProvider _provider, Guid p__ApplicationId) : base (_provider)
			{
				f__ApplicationId = p__ApplicationId;
			}
			public FK__Application(ObKey key) : base(key)
			{
				object[] l = key.Keys(); 
				f__ApplicationId = (Guid)l[0];
			}
			
			public FK__Application(OdbDataProvider _provider, System.DBNull _null) : base(_provider, _null)
			{
			}
			
			protected override bool KeysEqual(ObKey key)
			{
				return f__ApplicationId == ((FK__Application)key).f__ApplicationId;
			}
			
			protected override int KeysHash()
			{
				return f__ApplicationId.GetHashCode();
			}
			
			public override object[] Keys()
			{
				object[] l = new object[1];
				l[0] = f__ApplicationId;
				return l;
			}
		}
		
		// relation classes
		public class Relation__Users: Relation<UsersInRole>
		{
			public Relation__Users(IOdbClass parent, string linkProperty, bool fLoaded) : base(parent, linkProperty, fLoaded) {}
			/// <summary>
			/// A new list is built on each read, holding one User per link row in relation order.
			/// </summary>
			public virtual List<User> Members
			{
				get 
				{
					List<User> l = new List<User>();	
					for(int i = 0; i < this.Count; i++)
					{
						l.Add(this[i].User_lnk);
					}
					return l;				
				}
			}
			
			public virtual void AddMember(User member, Transaction tran)
			{
				UsersInRole r = new UsersInRole();	
				// The link row receives the parent role and the member objects rather than raw
				// ids.
				r.Role_lnk = (Role)Parent;
				r.User_lnk = member;
				tran.Create(r);
			}
			
			public virtual void RemoveMember(User member, Transaction tran)
			{
				for(int i = 0; i < this.Count; i++)
				{
					// Every row whose User_lnk compares equal with == is deleted, so duplicate
					// links are all removed.
					if(this[i].User_lnk == member) tran.Delete(this[i]);
				}
			}
		}
			
		
	}
	
	/// <summary>
	/// At most one row is returned.
	/// </summary>
	[QueryProcedureAttribute("GetRoleByNameQry", ProcedureName = "telerik_GetRoleByName", MaxRows = 1)]
	[ToolboxItem(false)]
	public class GetRoleByNameQry: QueryProcedure<Role>
	{
		public GetRoleByNameQry() {}
		protected override void nn_SaveQueryData(OdbQuerySerialization serInfo)
		{
			base.nn_SaveQueryData(serInfo);
			// The query condition is passed as both the current and the original value.
			serInfo.SetValue("Application", this, GuidValueAttribute.ValueToDS(this._fld__Application), GuidValueAttribute.ValueToDS(this._fld__Application), typeof(Guid));
			serInfo.SetValue("RoleName", this, this._fld__RoleName, this._fld__RoleName, typeof(string));
		}
		private Guid _fld__Application;
		
		
		[GuidValueAttribute()]
		[QueryConditionAttribute(Norrinex.ORMapper.Base.QueryCondition.EqualTo, ConditionField = "ApplicationId")]
		public virtual Guid Application 
		{
			get { return _fld__Application; }
			set 
			{
				_fld__Application=value;
				
			}
		}
		private string _fld__RoleName;
		
		
		[StringValueAttribute(Length = 256)]
		[QueryConditionAttribute(Norrinex.ORMapper.Base.QueryCondition.EqualTo, ConditionField = "LoweredRoleName")]
		public virtual string RoleName 
		{
			get { return _fld__RoleName; }
			set 
			{
				_fld__RoleName=value;
				
			}
		}
		public static GetRoleByNameQry GetResults(Guid p__Application, string p__RoleName) 
		{
			GetRoleByNameQry r = new GetRoleByNameQry();
			r.Application = p__Application;
			r.RoleName = p__RoleName;
			// LoadAll runs only after both conditions are set, so the returned object already
			// holds its results.
			r.LoadAll();
			return r;
		}
	}
	
	
	// make a Toolbox item for GetRoleByNameQry
	[System.ComponentModel.ToolboxItem(typeof(Norrinex.ORMapper.Base.Designer.QueryToolBoxItem))]
	public class GetRoleByNameQry_TB: Norrinex.ORMapper.Base.Designer.Query
	{
		public override Type ActualType()
		{
			// Tells the designer toolbox item which query type it stands for.
			return typeof(GetRoleByNameQry);
		}
	}
	
	/// <summary>
	/// Returns every role of one application, sorted by lowered name.
	/// </summary>
	[QueryProcedureAttribute("GetAllRolesQry", ProcedureName = "telerik_GetAllRoles", OrderBy = "LoweredRoleName")]
	[ToolboxItem(false)]
	public class GetAllRolesQry: QueryProcedure<Role>
	{
		public GetAllRolesQry() {}
		protected override void nn_SaveQueryData(OdbQuerySerialization serInfo)
		{
			base.nn_SaveQueryData(serInfo);
			serInfo.SetValue("Application", this, GuidValueAttribute.ValueToDS(this._fld__Application), GuidValueAttribute.ValueToDS(this._fld__Application), typeof(Guid));
		}
		private Guid _fld__Application;
		
		
		[GuidValueAttribute()]
		[QueryConditionAttribute(Norrinex.ORMapper.Base.QueryCondition.EqualTo, ConditionField = "ApplicationId")]
		public virtual Guid Application 
		{
			get { return _fld__Application; }
			set 
			{
				_fld__Application=value;
				
			}
		}
		/// <summary>
		/// Sets the application condition, then loads all matching rows before returning.
		/// </summary>
		public static GetAllRolesQry GetResults(Guid p__Application) 
		{
			GetAllRolesQry r = new GetAllRolesQry();
			r.Application = p__Application;
			r.LoadAll();
			return r;
		}
	}
	
	
	// make a Toolbox item for GetAllRolesQry
	[System.ComponentModel.ToolboxItem(typeof(Norrinex.ORMapper.Base.Designer.QueryToolBoxItem))]
	public class GetAllRolesQry_TB: Norrinex.ORMapper.Base.Designer.Query
	{
		public override Type ActualType()
		{
			// Same toolbox role as GetRoleByNameQry_TB, for the all-roles query.
			return typeof(GetAllRolesQry);
		}
	}
	
}	

#pragma warning restore 1591
