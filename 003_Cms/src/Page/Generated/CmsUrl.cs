/*
 * Maps one row of the sf_CmsUrl table to an object holding a URL and query string for a page. The
 * object is keyed by ID plus Application and linked to a CmsPage through PageID plus PageApp. Each
 * column is kept twice: a current _fld__ value that setters change and announce through
 * PropertyChanged, and an _org__ snapshot. Loading fills both, saving hands both to the
 * serializer, nn_committed copies current into the snapshot, and nn_undo copies the snapshot back.
 * Create, attach, delete, transaction join and leave go to OdbClassHelper with the private state
 * fields passed by ref.
 */
using System;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Base.Special;
using Norrinex.ORMapper.Application;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Telerik.Cms
{
	/// <summary>
	/// Application (Order=1) and Url both name the unique index IX_CmsUrl_Url, so one Application
	/// and Url pair can appear on one row only.
	/// </summary>
	[DataSource()]
	[Norrinex.ORMapper.Base.NObject(TableName = "sf_CmsUrl")]
	public class CmsUrl : IOdbClass, IOdbView, System.ComponentModel.INotifyPropertyChanged
	{
		#region " ORCore internal fields "

		/// <summary>
		/// Provider, cache, transaction and state change only inside OdbClassHelper calls that take
		/// them by ref (CreateClass, AttachProvider, EndLoadClass, JoinTransaction,
		/// LeaveTransaction, DeleteClass, UndeleteClass); the interface properties below only
		/// return them.
		/// </summary>
		private Norrinex.ORMapper.Base.OdbDataProvider nn_provider;

		private Norrinex.ORMapper.Base.ObDataCache nn_cache;

		private Norrinex.ORMapper.Base.Transaction nn_transaction;

		private Norrinex.ORMapper.Base.OdbObjectStates nn_state;

		#endregion

		#region " Public Properties "

		Norrinex.ORMapper.Base.OdbDataProvider IOdbView.Provider
		{
			get
			{
				return nn_provider;
			}
		}

		Norrinex.ORMapper.Base.ObDataCache IOdbView.Cache
		{
			get
			{
				return nn_cache;
			}
		}

		Norrinex.ORMapper.Base.OdbObjectStates IOdbClass.CurrentState
		{
			get
			{
				return nn_state;
			}
		}

		Norrinex.ORMapper.Base.Transaction IOdbClass.CurrentTransaction
		{
			get
			{
				return nn_transaction;
			}
		}

		#endregion

		#region " Constructors "

		/// <summary>
		/// Assigns Application through its property, so the setter's CheckCPAssign call and change
		/// notification run for the given value.
		/// </summary>
		public CmsUrl(string application): base()
		{
			this.Application = application;
		}

		/// <summary>
		/// Passes the new instance to OdbClassHelper.ContructClass so the helper can set it up.
		/// </summary>
		public CmsUrl() : base()
		{
			Norrinex.ORMapper.Base.OdbClassHelper.ContructClass(this);
		}

		#endregion

		#region " Database fields "

		/// <summary>
		/// For every column, _fld__ is the current value and _org__ the value as last loaded or
		/// committed; nn_undo copies the second back into the first.
		/// </summary>
		private System.Guid _fld__ID;
		private System.Guid _org__ID;
		/// <summary>
		/// AutoGenGUID marks ID as generated; Create also assigns Guid.NewGuid() when ID is still
		/// Guid.Empty.
		/// </summary>
		[GuidValue(AutoGenGUID=true)]
		[NControlProperty(NControlPropertyTypes.String)]
		public virtual System.Guid ID
		{
			get
			{
				return _fld__ID;
			}
			set
			{
				// ID and Application form the primary key and use CheckCPAssign, while the other
				// columns use CheckAssign; the helper gets the old and new value before the field
				// changes.
				Norrinex.ORMapper.Base.OdbClassHelper.CheckCPAssign(this, "ID", _fld__ID, value);
				_fld__ID = value;
				FirePropertyChanged("ID");
			}
		}
		private string _fld__Application;
		private string _org__Application;
		/// <summary>
		/// Application is limited to 50 characters, and nn_verifyData enforces this at commit.
		/// </summary>
		[Index("IX_CmsUrl_Url", Unique=true, Order=1)]
		[NControlProperty(NControlPropertyTypes.String, Ordinal = 1)]
		[StringValue(Length = 50)]
		public virtual string Application
		{
			get
			{
				return _fld__Application;
			}
			set
			{
				Norrinex.ORMapper.Base.OdbClassHelper.CheckCPAssign(this, "Application", _fld__Application, value);
				_fld__Application = value;
				FirePropertyChanged("Application");
			}
		}
		private System.Guid _fld__PageID;
		private System.Guid _org__PageID;
		[GuidValue]
		public virtual System.Guid PageID
		{
			get
			{
				return _fld__PageID;
			}
			set
			{
				Norrinex.ORMapper.Base.OdbClassHelper.CheckAssign(this, "PageID", _fld__PageID, value);
				_fld__PageID = value;
				FirePropertyChanged("PageID");
				// Changing either link column drops the cached Page so the next get resolves it
				// again with the new key, then UpdateFK reports that the FK__Page key changed.
				_fld__Page.Unresolve();
				Norrinex.ORMapper.Base.OdbClassHelper.UpdateFK(this, typeof(FK__Page));
			}
		}
		private string _fld__PageApp;
		private string _org__PageApp;
		[StringValue(Length = 50)]
		public virtual string PageApp
		{
			get
			{
				return _fld__PageApp;
			}
			set
			{
				Norrinex.ORMapper.Base.OdbClassHelper.CheckAssign(this, "PageApp", _fld__PageApp, value);
				_fld__PageApp = value;
				FirePropertyChanged("PageApp");
				_fld__Page.Unresolve();
				Norrinex.ORMapper.Base.OdbClassHelper.UpdateFK(this, typeof(FK__Page));
			}
		}
		private Norrinex.ORMapper.Base.LinkToValue<Telerik.Cms.CmsPage> _fld__Page;
		/// <summary>
		/// LinkFields names, in order, the two columns that form the page key.
		/// </summary>
		[LinkTo(LinkFields = "PageID,PageApp", Indexed = true, Constraint = ConstraintModes.NoConstraint)]
		public virtual Telerik.Cms.CmsPage Page
		{
			get
			{
				// A link counts as absent when PageID is Guid.Empty or PageApp is null, and
				// ResolveNull is used instead of a lookup; otherwise the key is built through
				// PageBase.PrimaryKey with this object's provider.
				if ( _fld__PageID == default(System.Guid) || _fld__PageApp == null  ) 
				{
					_fld__Page.ResolveNull();
				}
				else
				{
		            _fld__Page.Resolve(new Telerik.Cms.PageBase.PrimaryKey(((IOdbView)this).Provider, _fld__PageID, _fld__PageApp), this);
				}
	            return _fld__Page.Value;
			}
			set
			{
				// Setting Page writes only the two link columns, whose setters unresolve the link
				// and update the foreign key; null clears both, for example PageID becomes
				// Guid.Empty and PageApp null, which the getter then treats as no page.
				Norrinex.ORMapper.Base.OdbClassHelper.CheckLinkAssign(this, "Page", _fld__Page, value);
	            if (value == null)
				{
	                this.PageID = default(System.Guid);
	                this.PageApp = null;
	            }
				else
				{
					// Relies on the page's primary key listing its Guid first and its application
					// string second, as the casts below expect.
					object[] keys = ((IOdbClass)value).GetPrimaryKey().Keys();
	                this.PageID = (System.Guid)keys[0];
	                this.PageApp = (string)keys[1];
	            }
			}
		}
		private string _fld__Url;
		private string _org__Url;
		/// <summary>
		/// Url is limited to 256 characters and is the second column of the unique index shared
		/// with Application.
		/// </summary>
		[Index("IX_CmsUrl_Url", Unique=true)]
		[StringValue(Length = 256)]
		public virtual string Url
		{
			get
			{
				return _fld__Url;
			}
			set
			{
				Norrinex.ORMapper.Base.OdbClassHelper.CheckAssign(this, "Url", _fld__Url, value);
				_fld__Url = value;
				FirePropertyChanged("Url");
			}
		}
		private string _fld__QueryString;
		private string _org__QueryString;
		/// <summary>
		/// No length is given, and nn_verifyData applies no limit to QueryString.
		/// </summary>
		[StringValue]
		public virtual string QueryString
		{
			get
			{
				return _fld__QueryString;
			}
			set
			{
				Norrinex.ORMapper.Base.OdbClassHelper.CheckAssign(this, "QueryString", _fld__QueryString, value);
				_fld__QueryString = value;
				FirePropertyChanged("QueryString");
			}
		}
		private bool _fld__Active;
		private bool _org__Active;
		[BooleanValue]
		public virtual bool Active
		{
			get
			{
				return _fld__Active;
			}
			set
			{
				Norrinex.ORMapper.Base.OdbClassHelper.CheckAssign(this, "Active", _fld__Active, value);
				_fld__Active = value;
				FirePropertyChanged("Active");
			}
		}
		private short _fld__Ordinal;
		private short _org__Ordinal;
		[ShortValue]
		public virtual short Ordinal
		{
			get
			{
				return _fld__Ordinal;
			}
			set
			{
				Norrinex.ORMapper.Base.OdbClassHelper.CheckAssign(this, "Ordinal", _fld__Ordinal, value);
				_fld__Ordinal = value;
				FirePropertyChanged("Ordinal");
			}
		}

		#endregion

		#region " Event delegates "

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Every setter calls this after storing the new value; the helper raises PropertyChanged
		/// for the named property.
		/// </summary>
		public virtual void FirePropertyChanged(string propertyName)
		{
			Norrinex.ORMapper.Base.OdbClassHelper.PropertyChanged(PropertyChanged, this, propertyName);
		}

		#endregion

		#region " Class Methods "

		/// <summary>
		/// Returns a DBNull key when either part is missing, for example before Create assigns an
		/// ID; otherwise ID comes first and Application second, the order that PrimaryKey.Keys
		/// returns.
		/// </summary>
		ObKey IOdbClass.GetPrimaryKey()
		{
			if (_fld__ID == default(System.Guid)|| _fld__Application == null ) 
			{
				return new CmsUrl.PrimaryKey(this.nn_provider, System.DBNull.Value);
			}
			else 
			{
				return new CmsUrl.PrimaryKey(this.nn_provider, _fld__ID, _fld__Application);
			}
		}

        /// <summary>
        /// BeginLoadClass runs first, then the column values are read, then EndLoadClass sets
        /// state, transaction, provider and cache through the ref arguments and returns the view to
        /// use.
        /// </summary>
        IOdbView IOdbView.LoadDSData(Norrinex.ORMapper.Base.OdbSerializationLoad serInfo)
		{
			Norrinex.ORMapper.Base.OdbClassHelper.BeginLoadClass(this, serInfo);
            nn_LoadDSData(serInfo);
            return Norrinex.ORMapper.Base.OdbClassHelper.EndLoadClass(this, serInfo, ref nn_state, ref nn_transaction, ref nn_provider, ref nn_cache);
        }

        protected virtual void nn_LoadDSData(Norrinex.ORMapper.Base.OdbSerializationLoad serInfo)
        {
            // Each column is read twice: false gives the current value for _fld__, true the
            // original for _org__; Guid, bool and short values go through their attribute
            // converters.
            _fld__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID",false));
            _org__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID",true));
            _fld__Application = (string)serInfo.GetValue("Application",false);
            _org__Application = (string)serInfo.GetValue("Application",true);
            _fld__PageID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("PageID",false));
            _org__PageID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("PageID",true));
            _fld__PageApp = (string)serInfo.GetValue("PageApp",false);
            _org__PageApp = (string)serInfo.GetValue("PageApp",true);
            // The link is unresolved after PageID and PageApp are replaced, so Page resolves again
            // from the loaded key.
            _fld__Page.Unresolve();
            _fld__Url = (string)serInfo.GetValue("Url",false);
            _org__Url = (string)serInfo.GetValue("Url",true);
            _fld__QueryString = (string)serInfo.GetValue("QueryString",false);
            _org__QueryString = (string)serInfo.GetValue("QueryString",true);
            _fld__Active = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("Active",false));
            _org__Active = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("Active",true));
            _fld__Ordinal = ShortValueAttribute.ValueFromDS(serInfo.GetValue("Ordinal",false));
            _org__Ordinal = ShortValueAttribute.ValueFromDS(serInfo.GetValue("Ordinal",true));
        }

        void IOdbView.LoadedDSData(Norrinex.ORMapper.Base.GroupLoader loader)
        {
            nn_LoadedDSData(loader);
        }

        protected virtual void nn_LoadedDSData(Norrinex.ORMapper.Base.GroupLoader loader)
        {
			// When the helper reports a group load, reading Page resolves the link and PreloadLink
			// receives the page.
			if (LinkToAttribute.LoadedInGroup(loader,null))
			{
				LinkToAttribute.PreloadLink(this.Page);
			}
        }

        void IOdbView.SaveDSData(Norrinex.ORMapper.Base.OdbSerializationSave serInfo)
        {
			// SaveClass runs first, then every column is written with both its current and its
			// original value.
			Norrinex.ORMapper.Base.OdbClassHelper.SaveClass(this,serInfo);
            nn_SaveDSData(serInfo);
        }

		protected virtual void nn_SaveDSData(Norrinex.ORMapper.Base.OdbSerializationSave serInfo)
		{
            serInfo.SetValue("ID",this,GuidValueAttribute.ValueToDS(_fld__ID),GuidValueAttribute.ValueToDS(_org__ID), typeof(System.Guid));
            serInfo.SetValue("Application",this,_fld__Application,_org__Application, typeof(string));
            serInfo.SetValue("PageID",this,GuidValueAttribute.ValueToDS(_fld__PageID),GuidValueAttribute.ValueToDS(_org__PageID), typeof(System.Guid));
            serInfo.SetValue("PageApp",this,_fld__PageApp,_org__PageApp, typeof(string));
            serInfo.SetValue("Url",this,_fld__Url,_org__Url, typeof(string));
            serInfo.SetValue("QueryString",this,_fld__QueryString,_org__QueryString, typeof(string));
            // Active is written with SaveAsBool, while the other converted columns use ValueToDS.
            serInfo.SetValue("Active",this,BooleanValueAttribute.SaveAsBool(_fld__Active),BooleanValueAttribute.SaveAsBool(_org__Active), typeof(bool));
            serInfo.SetValue("Ordinal",this,ShortValueAttribute.ValueToDS(_fld__Ordinal),ShortValueAttribute.ValueToDS(_org__Ordinal), typeof(short));
        }

		/// <summary>
		/// An ID that is already set is kept; nn_committed then makes the originals equal the
		/// current values before CreateClass registers the object with the transaction, provider
		/// and cache.
		/// </summary>
		public virtual void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache)
		{
			if (_fld__ID == default(System.Guid))
			{
				this._fld__ID = System.Guid.NewGuid();
			}
			nn_committed();
			Norrinex.ORMapper.Base.OdbClassHelper.CreateClass(this, tran, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
		}

        /// <summary>
        /// Changes only the state, through the helper; column values stay as they are.
        /// </summary>
        void IOdbClass.Undelete()
        {
			Norrinex.ORMapper.Base.OdbClassHelper.UndeleteClass(this, ref nn_state);
        }

		/// <summary>
		/// Sets provider, cache and state through the helper without reading or writing column
		/// values.
		/// </summary>
		void IOdbView.Attach(OdbDataProvider provider, ObDataCache cache)
		{
			Norrinex.ORMapper.Base.OdbClassHelper.AttachProvider(this, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
		}

		/// <summary>
		/// nn_DeleteObject runs before DeleteClass changes the state; it is empty here and can be
		/// overridden.
		/// </summary>
		public virtual void Delete()
		{
			nn_DeleteObject();
			Norrinex.ORMapper.Base.OdbClassHelper.DeleteClass(this, ref nn_state);
		}

		protected virtual void nn_DeleteObject()
		{
		}

        /// <summary>
        /// Runs the helper's verification first, then the length limits; a LengthException thrown
        /// here leaves BeginCommit.
        /// </summary>
        void IOdbClass.BeginCommit()
        {
            Norrinex.ORMapper.Base.OdbClassHelper.VerifyClass(this);
			nn_verifyData();
        }

		protected virtual void nn_verifyData()
		{
			// Null passes; a 51-character Application throws LengthException with the column name
			// and 50. PageApp has the same limit of 50, and Url has 256.
			if (this.Application != null) 
			{
				if( this.Application.Length > 50 ) {
					throw new Norrinex.ORMapper.Base.LengthException("Application", 50);
				}
			}

			if (this.PageApp != null) 
			{
				if( this.PageApp.Length > 50 ) {
					throw new Norrinex.ORMapper.Base.LengthException("PageApp", 50);
				}
			}

			if (this.Url != null) 
			{
				if( this.Url.Length > 256 ) {
					throw new Norrinex.ORMapper.Base.LengthException("Url", 256);
				}
			}

			if (this.QueryString != null) 
			{
			}

		}

        /// <summary>
        /// The helper sets nn_transaction and nn_state for the joined transaction.
        /// </summary>
        void IOdbClass.Join(Transaction tran)
        {
            Norrinex.ORMapper.Base.OdbClassHelper.JoinTransaction(this, tran, ref nn_transaction, ref nn_state);
        }

        /// <summary>
        /// LeaveTransaction runs first; with undo, the current values go back to the originals,
        /// otherwise the current values become the new originals.
        /// </summary>
        void IOdbClass.Leave(Transaction tran, bool undo)
        {
            Norrinex.ORMapper.Base.OdbClassHelper.LeaveTransaction(this, tran, undo, ref nn_transaction, ref nn_state);
            if (undo)
            {
                nn_undo();
            }
            else
            {
                nn_committed();
            }
        }

        protected virtual void nn_undo()
        {
            _fld__ID = _org__ID;
            _fld__Application = _org__Application;
            _fld__PageID = _org__PageID;
            _fld__PageApp = _org__PageApp;
            // Unresolving here keeps Page from returning a page for the discarded key.
            this._fld__Page.Unresolve();
            _fld__Url = _org__Url;
            _fld__QueryString = _org__QueryString;
            _fld__Active = _org__Active;
            _fld__Ordinal = _org__Ordinal;
		}

        protected virtual void nn_committed()
        {
            _org__ID = _fld__ID;
            _org__Application = _fld__Application;
            _org__PageID = _fld__PageID;
            _org__PageApp = _fld__PageApp;
            _org__Url = _fld__Url;
            _org__QueryString = _fld__QueryString;
            _org__Active = _fld__Active;
            _org__Ordinal = _fld__Ordinal;
		}

        /// <summary>
        /// Index 0 and type FK__Page both give the single page foreign key, and any other input
        /// returns null; a missing PageID or PageApp gives a DBNull key, as in GetPrimaryKey.
        /// </summary>
        ObKey IOdbClass.GetForeignKey(int index)
        {
            return nn_GetForeignKey(index);
        }

        ObKey IOdbClass.GetForeignKey(Type keyType)
        {
            return nn_GetForeignKey(keyType);
        }

        protected virtual ObKey nn_GetForeignKey(int index)
        {
            if (index == 0)
            {
                if (_fld__PageID == default(System.Guid)|| _fld__PageApp == null ) 
                {
                    return new CmsUrl.FK__Page(this.nn_provider, System.DBNull.Value);
                }
                else 
                {
                    return new CmsUrl.FK__Page(this.nn_provider, _fld__PageID, _fld__PageApp);
                }
            }
            return null;
        }

        protected virtual ObKey nn_GetForeignKey(Type keyType)
        {
            if (keyType == typeof(FK__Page))
            {
                if (_fld__PageID == default(System.Guid)|| _fld__PageApp == null ) 
                {
                    return new CmsUrl.FK__Page(this.nn_provider, System.DBNull.Value);
                }
                else 
                {
                    return new CmsUrl.FK__Page(this.nn_provider, _fld__PageID, _fld__PageApp);
                }
            }
            return null;
        }

		#endregion

		#region " Primary Key "

		/// <summary>
		/// Key made of ID and Application: equality compares both parts, the hash combines their
		/// hashes with AddHash, and Keys returns them in that order.
		/// </summary>
		public class PrimaryKey : Norrinex.ORMapper.Base.ObKey
		{
			private System.Guid f__ID;
			private string f__Application;
			public PrimaryKey(Norrinex.ORMapper.Base.OdbDataProvider _provider, System.Guid p__ID, string p__Application) : base(_provider)
			{
				f__ID = p__ID;
				f__Application = p__Application;
			}
			/// <summary>
			/// Copies from another key whose Keys() holds a Guid followed by a string.
			/// </summary>
			public PrimaryKey(Norrinex.ORMapper.Base.ObKey key) : base(key)
			{
				object[] keys = key.Keys();
				f__ID = (System.Guid)keys[0];
				f__Application = (string)keys[1];
			}
			/// <summary>
			/// Null key, used when a key part is missing.
			/// </summary>
			public PrimaryKey(Norrinex.ORMapper.Base.OdbDataProvider _provider, System.DBNull _null) : base(_provider, _null)
			{
			}
			protected override bool KeysEqual(Norrinex.ORMapper.Base.ObKey key)
			{
				// Application is compared with string ==, which is ordinal and case-sensitive.
				return (this.f__ID == ((CmsUrl.PrimaryKey)key).f__ID && this.f__Application == ((CmsUrl.PrimaryKey)key).f__Application);
			}
			protected override int KeysHash()
			{
				return Norrinex.ORMapper.Base.ObKey.AddHash(this.f__ID.GetHashCode(), this.f__Application.GetHashCode());
			}
			public override object[] Keys()
			{
				return new object[] {f__ID,f__Application};
			}
		}

		#endregion

		#region " Foreign Keys "

		/// <summary>
		/// Foreign key to the linked page, built from PageID and PageApp with the same shape and
		/// comparison rules as PrimaryKey.
		/// </summary>
		public class FK__Page : Norrinex.ORMapper.Base.ObKey
		{
			private System.Guid f__PageID;
			private string f__PageApp;
			public FK__Page(Norrinex.ORMapper.Base.OdbDataProvider _provider, System.Guid p__PageID, string p__PageApp) : base(_provider)
			{
				f__PageID = p__PageID;
				f__PageApp = p__PageApp;
			}
			public FK__Page(Norrinex.ORMapper.Base.ObKey key) : base(key)
			{
				object[] keys = key.Keys();
				f__PageID = (System.Guid)keys[0];
				f__PageApp = (string)keys[1];
			}
			public FK__Page(Norrinex.ORMapper.Base.OdbDataProvider _provider, System.DBNull _null) : base(_provider, _null)
			{
			}
			protected override bool KeysEqual(Norrinex.ORMapper.Base.ObKey key)
			{
				return (this.f__PageID == ((CmsUrl.FK__Page)key).f__PageID && this.f__PageApp == ((CmsUrl.FK__Page)key).f__PageApp);
			}
			protected override int KeysHash()
			{
				return Norrinex.ORMapper.Base.ObKey.AddHash(this.f__PageID.GetHashCode(), this.f__PageApp.GetHashCode());
			}
			public override object[] Keys()
			{
				return new object[] {f__PageID,f__PageApp};
			}
		}
		#endregion
	}
}
