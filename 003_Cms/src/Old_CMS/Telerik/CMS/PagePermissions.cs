using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Norrinex.ORMapper.Base;
using Telerik.Security;
using System.Web.UI;

namespace Telerik.Cms
{
	/// <summary>
	///		Defines data and behaviour for objets of type PagePermissions.
	///		Note that we use indirection via a "non-multi" language, C#.
	///	</summary>
	[NObject( TableName = "sf_PagePermissions" )]
	[DataSource]
	public class PagePermissions: Norrinex.ORMapper.Base.IOdbClass, Norrinex.ORMapper.Base.IOdbView, IAccessPermission, System.ComponentModel.INotifyPropertyChanged
	{

		/// <summary>
		///		The data provider instance.
		/// </summary>
		private OdbDataProvider nn_provider;

		/// <summary>
		///		The data cache instance.
		/// </summary>
		private ObDataCache nn_cache;

		/// <summary>
		///		The transaction in which we live.
		/// </summary>
		private Transaction nn_transaction;

		/// <summary>
		///		The object's state (new, changed, unchanged)
		/// </summary>
		private OdbObjectStates nn_state;

		// declare instance fields

		/// <summary>
		///		Original value of PageID.
		///		Current value of PageID.
		/// </summary>
		private System.Guid _org__PageID, _fld__PageID;

		/// <summary>
		///		Original value of Role.
		///		Current value of Role.
		/// </summary>
		private System.String _org__Role, _fld__Role;

		/// <summary>
		///		Original value of Application.
		///		Current value of Application.
		/// </summary>
		private System.String _org__Application, _fld__Application;

		/// <summary>
		///		Object pointed to by PageID
		///		and Application.
		/// </summary>
		private LinkToValue<PageBase> _fld__Page;

		/// <summary>
		///		Original value of Grant.
		///		Current value of Grant.
		/// </summary>
		private System.Int32 _org__Grant, _fld__Grant;

		/// <summary>
		///		Original value of Deny.
		///		Current value of Deny.
		/// </summary>
		private System.Int32 _org__Deny, _fld__Deny;

		/// <summary>
		///		The PropertyChanged event
		/// </summary>
		private System.ComponentModel.PropertyChangedEventHandler propertyChangedHandler;

		#region IAccessPermission Members

		public ISecured Parent
		{
			get { return this.Page; }
			set { this.Page = (PageBase)value; }
		}
		#endregion

		/// <summary>
		///		Constructor for class PagePermissions.
		/// </summary>
		public PagePermissions()
		{
			OdbClassHelper.ContructClass(this);
		}

		/// <summary>
		///		Implement interface IOdbClass.
		/// </summary>
		OdbDataProvider IOdbView.Provider
		{
			get
			{
				return this.nn_provider;
			}
		}

		/// <summary>
		///		Implement interface IOdbClass.
		/// </summary>
		ObDataCache IOdbView.Cache
		{
			get
			{
				return this.nn_cache;
			}
		}

		/// <summary>
		///		Implement interface IOdbClass.
		/// </summary>
		OdbObjectStates IOdbClass.CurrentState
		{
			get
			{
				return this.nn_state;
			}
		}

		/// <summary>
		///		Implement interface IOdbClass.
		/// </summary>
		Transaction IOdbClass.CurrentTransaction
		{
			get
			{
				return this.nn_transaction;
			}
		}

		/// <summary>
		///		Accessor (get/set) for property PageID.
		/// </summary>
		[Norrinex.ORMapper.Base.GuidValue]
		[Norrinex.ORMapper.Base.NControlPropertyAttribute(Norrinex.ORMapper.Base.NControlPropertyTypes.Mandatory)]
		public virtual System.Guid PageID
		{
			get
			{
				return this._fld__PageID;
			}
			set
			{
				OdbClassHelper.CheckCPAssign(this, "PageID", this._fld__PageID, (System.Guid)value);
				this._fld__PageID = value;

				// Additional update after assignment.
				this.FirePropertyChanged("PageID");
				this._fld__Page.Unresolve();
				OdbClassHelper.UpdateFK(this, typeof(PagePermissions.FK__Page));
			}
		}

		/// <summary>
		///		Accessor (get/set) for property Role.
		/// </summary>
		[Norrinex.ORMapper.Base.StringValue(Length=50)]
		[Norrinex.ORMapper.Base.NControlPropertyAttribute(Norrinex.ORMapper.Base.NControlPropertyTypes.Mandatory, Ordinal = 1)]
		public virtual System.String Role
		{
			get
			{
				return this._fld__Role;
			}
			set
			{
				OdbClassHelper.CheckCPAssign(this, "Role", this._fld__Role, value);
				this._fld__Role = value;

				// Additional update after assignment.
				this.FirePropertyChanged("Role");
			}
		}

		/// <summary>
		///		Accessor (get/set) for property Application.
		/// </summary>
		[Norrinex.ORMapper.Base.StringValue(Length=50)]
		public virtual System.String Application
		{
			get
			{
				return this._fld__Application;
			}
			set
			{
				OdbClassHelper.CheckAssign(this, "Application", this._fld__Application, value);
				this._fld__Application = value;

				// Additional update after assignment.
				this.FirePropertyChanged("Application");
				this._fld__Page.Unresolve();
				OdbClassHelper.UpdateFK(this, typeof(PagePermissions.FK__Page));
			}
		}

		/// <summary>
		///		Accessor (get/set) for property Page.
		/// </summary>
		[Norrinex.ORMapper.Base.LinkToAttribute( LinkFields="PageID,Application", Indexed = true, Constraint = ConstraintModes.None )]
		public virtual PageBase Page
		{
			get
			{
				if ( this._fld__PageID != new System.Guid() && this._fld__Application != null )
				{
					// Link is not null ==> resolve.
					this._fld__Page.Resolve(new PageBase.PrimaryKey(((IOdbView)this).Provider, this._fld__PageID, this._fld__Application), this);
				}
				else
				{
					this._fld__Page.ResolveNull();
				}

				return this._fld__Page.Value;
			}
			set
			{
				OdbClassHelper.CheckLinkAssign(this, "Page", this._fld__Page, value);
				if (value == null)
				{
					this.PageID = new System.Guid();
					this.Application = null;
				}
				else
				{
					Object[] fld_values = ((IOdbClass)value).GetPrimaryKey().Keys();
					this.PageID = (System.Guid)fld_values[0];
					this.Application = (System.String)fld_values[1];
				}
			}
		}

		/// <summary>
		///		Accessor (get/set) for property Grant.
		/// </summary>
		[Norrinex.ORMapper.Base.IntegerValue]
		public virtual System.Int32 Grant
		{
			get
			{
				return this._fld__Grant;
			}
			set
			{
				OdbClassHelper.CheckAssign(this, "Grant", this._fld__Grant, value);
				this._fld__Grant = value;

				// Additional update after assignment.
				this.FirePropertyChanged("Grant");
			}
		}

		/// <summary>
		///		Accessor (get/set) for property Deny.
		/// </summary>
		[Norrinex.ORMapper.Base.IntegerValue]
		public virtual System.Int32 Deny
		{
			get
			{
				return this._fld__Deny;
			}
			set
			{
				OdbClassHelper.CheckAssign(this, "Deny", this._fld__Deny, value);
				this._fld__Deny = value;

				// Additional update after assignment.
				this.FirePropertyChanged("Deny");
			}
		}

		/// <summary>
		///		Event for property change.
		/// </summary>
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.propertyChangedHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.propertyChangedHandler -= value;
			}
		}

		/// <summary>
		///		Virtually inflate the change event to interested objects.
		/// </summary>
		public virtual void FirePropertyChanged(System.String propertyName)
		{
			OdbClassHelper.PropertyChanged(this.propertyChangedHandler, this, propertyName);
		}

		/// <summary>
		///		Implement interface IOdbClass.
		/// </summary>
		ObKey IOdbClass.GetPrimaryKey()
		{
			// If any key property is NULL, return the PrimaryKey indicating
			// this NULL. Some operations like autosave use this opportunity.

			if ( this._fld__PageID == new System.Guid() || this._fld__Role == null )
			{
				return new PagePermissions.PrimaryKey(this.nn_provider, System.DBNull.Value);
			}
			else
			{
				return new PagePermissions.PrimaryKey(this.nn_provider, this._fld__PageID, this._fld__Role);
			}
		}

		/// <summary>
		///		Implement interface IOdbClass.
		/// </summary>
		IOdbView IOdbView.LoadDSData(OdbSerializationLoad serInfo)
		{
			OdbClassHelper.BeginLoadClass(this, serInfo);
			this.nn_LoadDSData(serInfo);
			return OdbClassHelper.EndLoadClass(this, serInfo, ref this.nn_state, ref this.nn_transaction, ref this.nn_provider, ref this.nn_cache);
		}

		/// <summary>
		///		Virtually load data from dataset.
		/// </summary>
		protected virtual void nn_LoadDSData(Norrinex.ORMapper.Base.OdbSerializationLoad serInfo)
		{
			this._fld__PageID = Norrinex.ORMapper.Base.GuidValueAttribute.ValueFromDS(serInfo.GetValue("PageID", false));
			this._org__PageID = Norrinex.ORMapper.Base.GuidValueAttribute.ValueFromDS(serInfo.GetValue("PageID", true));
			this._fld__Role = (System.String)serInfo.GetValue("Role", false);
			this._org__Role = (System.String)serInfo.GetValue("Role", true);
			this._fld__Application = (System.String)serInfo.GetValue("Application", false);
			this._org__Application = (System.String)serInfo.GetValue("Application", true);
			this._fld__Page.Unresolve();	// Link partly lost resp. must be reloaded
			this._fld__Grant = Norrinex.ORMapper.Base.IntegerValueAttribute.ValueFromDS(serInfo.GetValue("Grant", false));
			this._org__Grant = Norrinex.ORMapper.Base.IntegerValueAttribute.ValueFromDS(serInfo.GetValue("Grant", true));
			this._fld__Deny = Norrinex.ORMapper.Base.IntegerValueAttribute.ValueFromDS(serInfo.GetValue("Deny", false));
			this._org__Deny = Norrinex.ORMapper.Base.IntegerValueAttribute.ValueFromDS(serInfo.GetValue("Deny", true));
		}

		/// <summary>
		///		Implement interface IOdbClass.
		/// </summary>
		void IOdbView.LoadedDSData(Norrinex.ORMapper.Base.GroupLoader loader)
		{
			this.nn_LoadedDSData(loader);
		}

		/// <summary>
		///		Virtually called when all references to foreign objects are up to date.
		/// </summary>
		protected virtual void nn_LoadedDSData(GroupLoader loader)
		{
			// Preload Page only if whole group has been loaded.
			if (LinkToAttribute.LoadedInGroup(loader, null))
			{
				LinkToAttribute.PreloadLink(this.Page);
			}
		}

		/// <summary>
		///		Implement interface IOdbClass.
		/// </summary>
		void IOdbView.SaveDSData(OdbSerializationSave serInfo)
		{
			OdbClassHelper.SaveClass(this, serInfo);
			this.nn_SaveDSData(serInfo);
		}

		/// <summary>
		///		Virtually save data to dataset.
		/// </summary>
		protected virtual void nn_SaveDSData(Norrinex.ORMapper.Base.OdbSerializationSave serInfo)
		{
			serInfo.SetValue("PageID", this, Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(this._fld__PageID), Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(this._org__PageID), typeof(System.Guid));
			serInfo.SetValue("Role", this, this._fld__Role, this._org__Role, typeof(System.String));
			serInfo.SetValue("Application", this, this._fld__Application, this._org__Application, typeof(System.String));
			serInfo.SetValue("Grant", this, Norrinex.ORMapper.Base.IntegerValueAttribute.ValueToDS(this._fld__Grant), Norrinex.ORMapper.Base.IntegerValueAttribute.ValueToDS(this._org__Grant), typeof(System.Int32));
			serInfo.SetValue("Deny", this, Norrinex.ORMapper.Base.IntegerValueAttribute.ValueToDS(this._fld__Deny), Norrinex.ORMapper.Base.IntegerValueAttribute.ValueToDS(this._org__Deny), typeof(System.Int32));
		}

		/// <summary>
		///		Create a newly constructed instance in a specified transaction.
		/// </summary>
		/// <param Name="tran">The transaction in which this instance lives.</param>
		/// <param Name="provider">The data provider for this instance.</param>
		/// <param Name="cache">The data cache used for this instance.</param>
		public virtual void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache)
		{
			this.nn_committed();
			OdbClassHelper.CreateClass(this, tran, provider, cache, ref this.nn_state, ref this.nn_provider, ref this.nn_cache);
		}

		/// <summary>
		///		Reinstantiate object marked as deleted.
		/// </summary>
		void IOdbClass.Undelete()
		{
			OdbClassHelper.UndeleteClass(this, ref this.nn_state);
		}

		/// <summary>
		///		Implement interface IOdbView.
		/// </summary>
		void IOdbView.Attach(OdbDataProvider provider, ObDataCache cache)
		{
			OdbClassHelper.AttachProvider(this, provider, cache, ref this.nn_state, ref this.nn_provider, ref this.nn_cache);
		}

		/// <summary>
		///		Delete this object.
		///		The object may not be usable after this operation.
		/// </summary>
		public virtual void Delete()
		{
			this.nn_DeleteObject();
			OdbClassHelper.DeleteClass(this, ref this.nn_state);
		}

		/// <summary>
		///		Virtual hook for delete handling.
		///		Successors are expected to override this as needed.
		/// </summary>
		protected virtual void nn_DeleteObject()
		{
		}

		/// <summary>
		///		Implement interface IOdbClass.
		/// </summary>
		void IOdbClass.BeginCommit()
		{
			OdbClassHelper.VerifyClass(this);
			this.nn_verifyData();
		}

		/// <summary>
		///		Virtually verify data.
		/// </summary>
		protected virtual void nn_verifyData()
		{
			// Verify integrity of property Role.
			if (this.Role != null)
			{
				if (this.Role.Length > 50)
				{
					throw new LengthException("Role", 50);
				}
			}
			// Verify integrity of property Application.
			if (this.Application != null)
			{
				if (this.Application.Length > 50)
				{
					throw new LengthException("Application", 50);
				}
			}
		}

		/// <summary>
		///		Implement interface IOdbClass.
		/// </summary>
		void IOdbClass.Join(Transaction tran)
		{
			OdbClassHelper.JoinTransaction(this, tran, ref this.nn_transaction, ref this.nn_state);
		}

		/// <summary>
		///		Implement interface IOdbClass.
		/// </summary>
		void IOdbClass.Leave(Transaction tran, bool undo)
		{
			OdbClassHelper.LeaveTransaction(this, tran, undo, ref this.nn_transaction, ref this.nn_state);
			if ( undo )
			{
				this.nn_undo();
			}
			else
			{
				this.nn_committed();
			}
		}

		/// <summary>
		///		Virtually recover last committed state.
		///		Also discard table lookup results.
		/// </summary>
		protected virtual void nn_undo()
		{
			// Undo modifications for each member.
			this._fld__PageID = this._org__PageID;
			this._fld__Role = this._org__Role;
			this._fld__Application = this._org__Application;
			this._fld__Page.Unresolve();
			this._fld__Grant = this._org__Grant;
			this._fld__Deny = this._org__Deny;
		}

		/// <summary>
		///		Virtually commit all data.
		/// </summary>
		protected virtual void nn_committed()
		{
			// Commit modifications for each member.
			this._org__PageID = this._fld__PageID;
			this._org__Role = this._fld__Role;
			this._org__Application = this._fld__Application;
			this._org__Grant = this._fld__Grant;
			this._org__Deny = this._fld__Deny;
		}

		/// <summary>
		///		Implement interface IOdbClass.
		/// </summary>
		ObKey IOdbClass.GetForeignKey(int index)
		{
			return nn_GetForeignKey(index);
		}

		/// <summary>
		///		Implement interface IOdbClass.
		/// </summary>
		ObKey IOdbClass.GetForeignKey(System.Type keyType)
		{
			return nn_GetForeignKey(keyType);
		}

		/// <summary>
		///		Virtually retrieve foreign keys of links declared in this class.
		/// </summary>
		protected virtual ObKey nn_GetForeignKey(int index)
		{
			switch(index)
			{
				case 0:
					//	Page
					if ( this._fld__PageID == new System.Guid() || this._fld__Application == null )
					{
						return new PagePermissions.FK__Page(((IOdbView)this).Provider, System.DBNull.Value);
					}
					else
					{
						return new PagePermissions.FK__Page(((IOdbView)this).Provider, this._fld__PageID, this._fld__Application);
					}
				default: return null;
			}
		}

		/// <summary>
		///		Virtually retrieve foreign keys of links declared in this class.
		/// </summary>
		protected virtual ObKey nn_GetForeignKey(System.Type keyType)
		{
			if (keyType == typeof(PagePermissions.FK__Page))
			{
				if ( this._fld__PageID == new System.Guid() || this._fld__Application == null )
				{
					return new PagePermissions.FK__Page(((IOdbView)this).Provider, System.DBNull.Value);
				}
				else
				{
					return new PagePermissions.FK__Page(((IOdbView)this).Provider, this._fld__PageID, this._fld__Application);
				}
			}
			return null;
		}


		/// <summary>
		///		The primary key of objects of type "PagePermissions".
		///	</summary>
		public class PrimaryKey: ObKey
		{
			/// <summary>
			///		Field "PageID" of primary key.
			///	</summary>
			private System.Guid f__PageID;
			/// <summary>
			///		Field "Role" of primary key.
			///	</summary>
			private System.String f__Role;

			/// <summary>
			///		Constructor for a complete key.
			///	</summary>
			public PrimaryKey(OdbDataProvider _provider, System.Guid p__PageID, System.String p__Role) : base( _provider )
			{
				this.f__PageID = p__PageID;
				this.f__Role = p__Role;
			}

			/// <summary>
			///		Copy Constructor.
			///	</summary>
			public PrimaryKey(ObKey key) : base(key)
			{
				Object[] key_fields = key.Keys();
				this.f__PageID = (System.Guid)key_fields[0];
				this.f__Role = (System.String)key_fields[1];
			}

			/// <summary>
			///		Constructor for a null key.
			///	</summary>
			public PrimaryKey(OdbDataProvider _provider, DBNull _null) : base( _provider, _null )
			{
			}

			/// <summary>
			///		Virtually test if two keys are the same.
			///	</summary>
			protected override bool KeysEqual(ObKey key)
			{
				return 
					(this.f__PageID == ((PrimaryKey)key).f__PageID) &&
					(this.f__Role == ((PrimaryKey)key).f__Role);
			}

			/// <summary>
			///		Virtually get a hashcode for this key.
			///	</summary>
			protected override int KeysHash()
			{
				return ObKey.AddHash(this.f__PageID.GetHashCode(), this.f__Role.GetHashCode());
			}

			/// <summary>
			///		Get the primary key's constituents.
			///	</summary>
			public override object[] Keys()
			{
				return new object[] { this.f__PageID, this.f__Role };
			}
		}

		/// <summary>
		///		Link "Page".
		///	</summary>
		public class FK__Page: ObKey
		{
			/// <summary>
			///		Field "PageID" of this foreign key.
			///	</summary>
			private System.Guid f__PageID;
			/// <summary>
			///		Field "Application" of this foreign key.
			///	</summary>
			private System.String f__Application;

			/// <summary>
			///		Constructor for a complete key for link Page.
			///	</summary>
			public FK__Page(OdbDataProvider _provider, System.Guid p__PageID, System.String p__Application) : base( _provider )
			{
				this.f__PageID = p__PageID;
				this.f__Application = p__Application;
			}

			/// <summary>
			///		Copy Constructor.
			///	</summary>
			public FK__Page(ObKey key) : base(key)
			{
				Object[] key_fields = key.Keys();
				this.f__PageID = (System.Guid)key_fields[0];
				this.f__Application = (System.String)key_fields[1];
			}


			/// <summary>
			///		Constructor for a null key for link Page.
			///	</summary>
			public FK__Page(OdbDataProvider _provider, DBNull _null) : base( _provider, _null )
			{
			}

			/// <summary>
			///		Virtually test if two keys are the same.
			///	</summary>
			protected override bool KeysEqual(ObKey key)
			{
				return 
					(this.f__PageID == ((FK__Page)key).f__PageID) &&
					(this.f__Application == ((FK__Page)key).f__Application);
			}

			/// <summary>
			///		Virtually get a hashcode for this key.
			///	</summary>
			protected override int KeysHash()
			{
				return ObKey.AddHash(this.f__PageID.GetHashCode(), this.f__Application.GetHashCode());
			}

			/// <summary>
			///		Get the foreign key's constituents.
			///	</summary>
			public override object[] Keys()
			{
				return new object[] { this.f__PageID, this.f__Application };
			}
		}
	}

	/// <summary>
	///		Defines data and behaviour for collections of objets of type PagePermissions.
	///		Note that we use indirection via a "non-multi" language, C#.
	///	</summary>
	[ToolboxItem(false)]
	[QueryProcedure("PagePermissionsQuery", WebBinder=true)]
	public class PagePermissionsQuery: QueryProcedure<PagePermissions>
	{
		/// <summary>
		///		Constructor for class PagePermissionsQuery.
		/// </summary>
		public PagePermissionsQuery()
		{
		}

		/// <summary>
		///		Virtual helper to save condition and result data.
		/// </summary>
		protected override void nn_SaveQueryData(Norrinex.ORMapper.Base.OdbQuerySerialization serInfo)
		{
			base.nn_SaveQueryData(serInfo);
		}

		/// <summary>
		///		Get results of PagePermissionsQuery.
		/// </summary>
		public static PagePermissionsQuery GetResults()
		{
			PagePermissionsQuery query = new PagePermissionsQuery();
			query.LoadAll();		// Execute query.
			return query;
		}
	}
	/// <summary>
	///		Toolbox item for class PagePermissionsQuery.
	/// </summary>
	[ToolboxItem(typeof(Norrinex.ORMapper.Base.Designer.QueryToolBoxItem))]
	public class PagePermissionsQuery_TB: Norrinex.ORMapper.Base.Designer.Query
	{

		/// <summary>
		///		Return query class.
		/// </summary>
		public override Type ActualType()
		{
			return typeof(PagePermissionsQuery);
		}
	}

	/// <summary>
	///		The database binding for collections of objets of type PagePermissions.
	///	</summary>
	[ToolboxData("<{0}:PagePermissionsQuery_WB runat=server></{0}:PagePermissionsQuery_WB>")]
	[Designer(typeof(Norrinex.ORMapper.WebBinding.Design.WebQueryDesigner), typeof(System.ComponentModel.Design.IDesigner))]
	public class PagePermissionsQuery_WB: Norrinex.ORMapper.WebBinding.WebQuery
	{
		/// <summary>
		///		The PagePermissionsQuery object I'm bound to.
		///	</summary>
		[Browsable( false )]
		public new PagePermissionsQuery Query
		{
			get
			{
				return (PagePermissionsQuery)base.BaseQuery;
			}
			set
			{
				base.BaseQuery = value;
			}
		}

		/// <summary>
		///		Create a new instance of this type of object.
		/// </summary>
		protected override IOdbView CreateInstance()
		{
			return new PagePermissions();
		}
	}
}
