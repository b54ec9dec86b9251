/*
 * Maps one row of sf_CmsWebControlLink, tying a page (keyed by PageID plus PageApp) to a web
 * control (keyed by ControlID), with a ContainerID and an Ordinal. Each column keeps a current
 * _fld__ value and an _org__ value; setters check the assignment, store it, raise PropertyChanged
 * and, for key columns, drop the cached linked object and refresh the foreign key. Loading fills
 * both copies, saving hands both to the mapper, and leaving a transaction either restores _org__
 * into _fld__ or promotes _fld__ into _org__. The nested key classes carry composite values for
 * identity and link lookup.
 */
#pragma warning disable 1591

namespace Telerik.Cms {


/// <summary>
/// Summary description for CmsWebControlLink.
/// </summary>
[Norrinex.ORMapper.Base.DataSource()]
[Norrinex.ORMapper.Base.NObject(TableName="sf_CmsWebControlLink")]
public  class CmsWebControlLink : Norrinex.ORMapper.Base.IOdbClass
, Norrinex.ORMapper.Base.IOdbView
, System.ComponentModel.INotifyPropertyChanged
{
	/// <summary>
	/// These four fields are assigned only through ref arguments passed to OdbClassHelper
	/// (EndLoadClass, CreateClass, AttachProvider, JoinTransaction, LeaveTransaction), never
	/// directly in this class after initialisation.
	/// </summary>
	private Norrinex.ORMapper.Base.OdbDataProvider nn_provider = null;
	private Norrinex.ORMapper.Base.ObDataCache nn_cache = null;
	private Norrinex.ORMapper.Base.Transaction nn_transaction = null;
	/// <summary>
	/// A fresh instance starts as osNew; every later state change happens inside the helper calls
	/// that receive nn_state by ref.
	/// </summary>
	private Norrinex.ORMapper.Base.OdbObjectStates nn_state = Norrinex.ORMapper.Base.OdbObjectStates.osNew;

   public CmsWebControlLink()
   {
      // Construction-time setup is handed to OdbClassHelper.ContructClass with the new instance.
      Norrinex.ORMapper.Base.OdbClassHelper.ContructClass(this);
   }

#region Connection, State
	/// <summary>
	/// Read-only explicit implementations expose the mapper-managed fields; callers cannot set them
	/// through these properties.
	/// </summary>
	Norrinex.ORMapper.Base.OdbDataProvider Norrinex.ORMapper.Base.IOdbView.Provider
	{
		get {return nn_provider;}
	}

	Norrinex.ORMapper.Base.ObDataCache Norrinex.ORMapper.Base.IOdbView.Cache
	{
		get {return nn_cache;}
	}

	Norrinex.ORMapper.Base.OdbObjectStates Norrinex.ORMapper.Base.IOdbClass.CurrentState
	{
		get {return nn_state;}
	}

	Norrinex.ORMapper.Base.Transaction Norrinex.ORMapper.Base.IOdbClass.CurrentTransaction
	{
		get {return nn_transaction;}
	}
#endregion

#region Properties

	// PageID
	[Norrinex.ORMapper.Base.NControlProperty(Norrinex.ORMapper.Base.NControlPropertyTypes.IsPrimaryKey)]
	[Norrinex.ORMapper.Base.GuidValue()]
	public virtual System.Guid PageID
	{
		get {return _fld__PageID;}
		// Primary key parts go through CheckCPAssign, while ordinary columns use CheckAssign. The
		// order is check, store, notify, then unresolve Page so the next read fetches the page for
		// the new key, then UpdateFK for FK__Page.
		set {Norrinex.ORMapper.Base.OdbClassHelper.CheckCPAssign(this, "PageID", _fld__PageID, value);
			_fld__PageID = value; FirePropertyChanged("PageID");
			_fld__Page.Unresolve();
			Norrinex.ORMapper.Base.OdbClassHelper.UpdateFK(this, typeof(FK__Page));
		}
	}
	/// <summary>
	/// _fld__ is the working value and _org__ the baseline from the last load, create or commit;
	/// nn_undo and nn_committed copy between the pair, and save passes both.
	/// </summary>
	System.Guid _fld__PageID; System.Guid _org__PageID;

	// ControlID
	[Norrinex.ORMapper.Base.GuidValue()]
	[Norrinex.ORMapper.Base.NControlProperty(Norrinex.ORMapper.Base.NControlPropertyTypes.IsPrimaryKey, Ordinal=1)]
	public virtual System.Guid ControlID
	{
		get {return _fld__ControlID;}
		set {Norrinex.ORMapper.Base.OdbClassHelper.CheckCPAssign(this, "ControlID", _fld__ControlID, value);
			_fld__ControlID = value; FirePropertyChanged("ControlID");
			// ControlID is both the second primary key part and the Control link field, so
			// changing it discards the cached control and updates FK__Control.
			_fld__Control.Unresolve();
			Norrinex.ORMapper.Base.OdbClassHelper.UpdateFK(this, typeof(FK__Control));
		}
	}
	System.Guid _fld__ControlID; System.Guid _org__ControlID;

	// PageApp
	[Norrinex.ORMapper.Base.StringValue(Length=50)]
	public virtual string PageApp
	{
		get {return _fld__PageApp;}
		set {Norrinex.ORMapper.Base.OdbClassHelper.CheckAssign(this, "PageApp", _fld__PageApp, value);
			_fld__PageApp = value; FirePropertyChanged("PageApp");
			// PageApp is the second half of the Page link key, so it also invalidates Page and
			// updates FK__Page, even though it is not part of this row's primary key.
			_fld__Page.Unresolve();
			Norrinex.ORMapper.Base.OdbClassHelper.UpdateFK(this, typeof(FK__Page));
		}
	}
	string _fld__PageApp; string _org__PageApp;

	// Page
	[Norrinex.ORMapper.Base.LinkTo(LinkFields="PageID,PageApp", Indexed=true, 
	Constraint=Norrinex.ORMapper.Base.ConstraintModes.Ignore)]
	public virtual PageBase Page
	{
		get
		{
			// Either an empty Guid or a null PageApp counts as no page. For example, PageID =
			// Guid.Empty with PageApp set still takes the ResolveNull branch.
			if (_fld__PageID == new System.Guid() || _fld__PageApp == null)
			{
				_fld__Page.ResolveNull();
				return _fld__Page.Value;
			}
			// Otherwise a PageBase.PrimaryKey is built from the provider and both link values and
			// resolved with this object as owner. Repeated reads go through the same LinkToValue
			// holder.
			_fld__Page.Resolve(new PageBase.PrimaryKey(((Norrinex.ORMapper.Base.IOdbView)this).Provider, _fld__PageID, _fld__PageApp), this);
            return _fld__Page.Value;
		}
		set {Norrinex.ORMapper.Base.OdbClassHelper.CheckLinkAssign(this, "Page", _fld__Page, value);
			// Assigning through the PageID and PageApp setters, not the fields, gives each its own
			// check, event and FK update. Keys() of the page is cast as Guid at index 0 and string
			// at index 1, so a key of another shape throws InvalidCastException.
			if (value == null) {PageID = new System.Guid(); PageApp = null;}
			else {object[] k = ((Norrinex.ORMapper.Base.IOdbClass)value).GetPrimaryKey().Keys();
				PageID = (System.Guid)k[0]; PageApp = (string)k[1];}
		}
	}
	Norrinex.ORMapper.Base.LinkToValue<PageBase> _fld__Page = new Norrinex.ORMapper.Base.LinkToValue<PageBase>();

	// Control
	[Norrinex.ORMapper.Base.LinkTo(LinkFields="ControlID", Indexed=true, 
	Constraint=Norrinex.ORMapper.Base.ConstraintModes.Ignore)]
	public virtual CmsWebControl Control
	{
		get
		{
			// Only ControlID decides here; Guid.Empty means no control.
			if (_fld__ControlID == new System.Guid())
			{
				_fld__Control.ResolveNull();
				return _fld__Control.Value;
			}
			// The lookup key is WebControlBase.PrimaryKey with a single Guid, although the
			// property is typed CmsWebControl.
			_fld__Control.Resolve(new WebControlBase.PrimaryKey(((Norrinex.ORMapper.Base.IOdbView)this).Provider, _fld__ControlID), this);
            return _fld__Control.Value;
		}
		set {Norrinex.ORMapper.Base.OdbClassHelper.CheckLinkAssign(this, "Control", _fld__Control, value);
			// Clearing to Guid.Empty runs the ControlID setter, which unresolves Control and
			// updates FK__Control.
			if (value == null) {ControlID = new System.Guid();}
			else {object[] k = ((Norrinex.ORMapper.Base.IOdbClass)value).GetPrimaryKey().Keys();
				ControlID = (System.Guid)k[0];}
		}
	}
	Norrinex.ORMapper.Base.LinkToValue<CmsWebControl> _fld__Control = new Norrinex.ORMapper.Base.LinkToValue<CmsWebControl>();

	// ContainerID
	[Norrinex.ORMapper.Base.StringValue(Length=50)]
	public virtual string ContainerID
	{
		get {return _fld__ContainerID;}
		set {Norrinex.ORMapper.Base.OdbClassHelper.CheckAssign(this, "ContainerID", _fld__ContainerID, value);
			// ContainerID and Ordinal are plain columns with no link, so their setters only check,
			// store and notify.
			_fld__ContainerID = value; FirePropertyChanged("ContainerID");
		}
	}
	string _fld__ContainerID; string _org__ContainerID;

	// Ordinal
	[Norrinex.ORMapper.Base.IntegerValue()]
	public virtual int Ordinal
	{
		get {return _fld__Ordinal;}
		set {Norrinex.ORMapper.Base.OdbClassHelper.CheckAssign(this, "Ordinal", _fld__Ordinal, value);
			_fld__Ordinal = value; FirePropertyChanged("Ordinal");
		}
	}
	int _fld__Ordinal; int _org__Ordinal;
#endregion

#region IOdbClass Members
	/// <summary>
	/// Backing delegate for PropertyChanged.
	/// </summary>
	event System.ComponentModel.PropertyChangedEventHandler propertyChangedHandler;
	public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
	{
		// MethodImplOptions.Synchronized makes add and remove lock on this instance, so concurrent
		// subscribers do not lose updates to the delegate.
		[System.Runtime.CompilerServices.MethodImpl(
           System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		add{propertyChangedHandler += value;}
		[System.Runtime.CompilerServices.MethodImpl(
           System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		remove{propertyChangedHandler -= value;}
	}
	public virtual void FirePropertyChanged(string propertyName)
	{
		// The handler may be null when nobody subscribed; it is passed as-is to
		// OdbClassHelper.PropertyChanged.
		Norrinex.ORMapper.Base.OdbClassHelper.PropertyChanged(propertyChangedHandler,(Norrinex.ORMapper.Base.IOdbClass)this, propertyName);
	}

	Norrinex.ORMapper.Base.ObKey Norrinex.ORMapper.Base.IOdbClass.GetPrimaryKey()
	{
		// If either part is Guid.Empty the key is the DBNull form. For example, a link with PageID
		// set and ControlID still empty has no identity yet. PageApp is not part of the primary
		// key.
		if (_fld__PageID == new System.Guid() || _fld__ControlID == new System.Guid())
			return new PrimaryKey(nn_provider, System.DBNull.Value);
		else
   			return new PrimaryKey(nn_provider, _fld__PageID, _fld__ControlID);
	}
#endregion

#region IOdbView Members
	Norrinex.ORMapper.Base.IOdbView Norrinex.ORMapper.Base.IOdbView.LoadDSData(Norrinex.ORMapper.Base.OdbSerializationLoad serInfo)
	{
		// BeginLoadClass runs before the fields are filled, and EndLoadClass afterwards assigns
		// state, transaction, provider and cache by ref. The IOdbView it returns is what this
		// method returns.
		Norrinex.ORMapper.Base.OdbClassHelper.BeginLoadClass(this, serInfo);
		nn_LoadDSData(serInfo);
		return Norrinex.ORMapper.Base.OdbClassHelper.EndLoadClass(this, serInfo, ref nn_state, ref nn_transaction, ref nn_provider, ref nn_cache);
	}

   protected virtual void nn_LoadDSData(Norrinex.ORMapper.Base.OdbSerializationLoad serInfo)
	{
		// The call with false fills the _fld__ copy and the call with true fills the _org__ copy;
		// Guid and int columns pass through ValueFromDS converters, while strings are cast
		// directly.
		_fld__PageID = Norrinex.ORMapper.Base.GuidValueAttribute.ValueFromDS(serInfo.GetValue("PageID", false));
		_org__PageID = Norrinex.ORMapper.Base.GuidValueAttribute.ValueFromDS(serInfo.GetValue("PageID", true));
		_fld__ControlID = Norrinex.ORMapper.Base.GuidValueAttribute.ValueFromDS(serInfo.GetValue("ControlID", false));
		_org__ControlID = Norrinex.ORMapper.Base.GuidValueAttribute.ValueFromDS(serInfo.GetValue("ControlID", true));
		_fld__PageApp = (string)serInfo.GetValue("PageApp", false);
		_org__PageApp = (string)serInfo.GetValue("PageApp", true);
		// Cached linked objects are discarded so that values from before the load are not returned
		// for the new keys.
		_fld__Page.Unresolve();
		_fld__Control.Unresolve();
		_fld__ContainerID = (string)serInfo.GetValue("ContainerID", false);
		_org__ContainerID = (string)serInfo.GetValue("ContainerID", true);
		_fld__Ordinal = Norrinex.ORMapper.Base.IntegerValueAttribute.ValueFromDS(serInfo.GetValue("Ordinal", false));
		_org__Ordinal = Norrinex.ORMapper.Base.IntegerValueAttribute.ValueFromDS(serInfo.GetValue("Ordinal", true));
	}

   void Norrinex.ORMapper.Base.IOdbView.LoadedDSData(Norrinex.ORMapper.Base.GroupLoader loader)
	{
		nn_LoadedDSData(loader);
	}

   protected virtual void nn_LoadedDSData(Norrinex.ORMapper.Base.GroupLoader loader)
	{
		// Both checks pass null as the group argument. Where a check holds, reading this.Page or
		// this.Control runs the getter, which resolves the link before it is handed to
		// PreloadLink.
		if (Norrinex.ORMapper.Base.LinkToAttribute.LoadedInGroup(loader, null))
			Norrinex.ORMapper.Base.LinkToAttribute.PreloadLink(this.Page);
		if (Norrinex.ORMapper.Base.LinkToAttribute.LoadedInGroup(loader, null))
			Norrinex.ORMapper.Base.LinkToAttribute.PreloadLink(this.Control);
	}

   void Norrinex.ORMapper.Base.IOdbView.SaveDSData(Norrinex.ORMapper.Base.OdbSerializationSave serInfo)
	{
		// SaveClass runs before the column values are written.
		Norrinex.ORMapper.Base.OdbClassHelper.SaveClass(this, serInfo);
		nn_SaveDSData(serInfo);
	}

   protected virtual void nn_SaveDSData(Norrinex.ORMapper.Base.OdbSerializationSave serInfo)
	{
		// Each column is passed with its current value, original value and CLR type; Guid and int
		// go through ValueToDS, while strings pass unchanged.
		serInfo.SetValue("PageID", (Norrinex.ORMapper.Base.IOdbView)this, Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(_fld__PageID), Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(_org__PageID), typeof(System.Guid));
		serInfo.SetValue("ControlID", (Norrinex.ORMapper.Base.IOdbView)this, Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(_fld__ControlID), Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(_org__ControlID), typeof(System.Guid));
		serInfo.SetValue("PageApp", (Norrinex.ORMapper.Base.IOdbView)this, _fld__PageApp, _org__PageApp, typeof(string));
		serInfo.SetValue("ContainerID", (Norrinex.ORMapper.Base.IOdbView)this, _fld__ContainerID, _org__ContainerID, typeof(string));
		serInfo.SetValue("Ordinal", (Norrinex.ORMapper.Base.IOdbView)this, Norrinex.ORMapper.Base.IntegerValueAttribute.ValueToDS(_fld__Ordinal), Norrinex.ORMapper.Base.IntegerValueAttribute.ValueToDS(_org__Ordinal), typeof(int));
	}
 
   public virtual void Create(Norrinex.ORMapper.Base.Transaction tran, 
           Norrinex.ORMapper.Base.OdbDataProvider provider, Norrinex.ORMapper.Base.ObDataCache cache)
	{
		// nn_committed runs first, so the baseline becomes whatever was set before creation;
		// CreateClass then assigns state, provider and cache.
		nn_committed();
		Norrinex.ORMapper.Base.OdbClassHelper.CreateClass(this, 
		tran, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
	}

	void Norrinex.ORMapper.Base.IOdbClass.Undelete()
	{
		Norrinex.ORMapper.Base.OdbClassHelper.UndeleteClass(this, ref nn_state);
	}

	void Norrinex.ORMapper.Base.IOdbView.Attach(Norrinex.ORMapper.Base.OdbDataProvider provider, Norrinex.ORMapper.Base.ObDataCache cache)
	{
		Norrinex.ORMapper.Base.OdbClassHelper.AttachProvider(this, 
			provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
	}

	public virtual void Delete()
	{
      // The nn_DeleteObject hook runs before DeleteClass changes the state; it is empty here and
      // can be overridden.
      nn_DeleteObject();
		Norrinex.ORMapper.Base.OdbClassHelper.DeleteClass(this, ref nn_state);
	}

   protected virtual void nn_DeleteObject()
  	{
      
	}

	void Norrinex.ORMapper.Base.IOdbClass.BeginCommit()
	{
		// Helper verification runs first, then the length checks: a 50-character PageApp passes
		// and 51 characters throws LengthException.
		Norrinex.ORMapper.Base.OdbClassHelper.VerifyClass(this);
		nn_verifyData();
	}
	
	protected virtual void nn_verifyData()
	{
		// PageApp is Length StringValue
		if (PageApp != null)
			if (PageApp.Length > 50)
				throw new Norrinex.ORMapper.Base.LengthException("PageApp", 50);
		// ContainerID is Length StringValue
		if (ContainerID != null)
			if (ContainerID.Length > 50)
				throw new Norrinex.ORMapper.Base.LengthException("ContainerID", 50);
	}
	
	void Norrinex.ORMapper.Base.IOdbClass.Join(Norrinex.ORMapper.Base.Transaction tran)
	{
		// JoinTransaction records the transaction and updates the state through the ref fields.
		Norrinex.ORMapper.Base.OdbClassHelper.JoinTransaction(this, tran, ref nn_transaction, ref nn_state);
	}

	void Norrinex.ORMapper.Base.IOdbClass.Leave(Norrinex.ORMapper.Base.Transaction tran, bool undo)
	{
		// LeaveTransaction runs before the field copy, so the helper sees the values as they stood
		// inside the transaction.
		Norrinex.ORMapper.Base.OdbClassHelper.LeaveTransaction(this, tran, undo, ref nn_transaction, ref nn_state);
		if (undo)
			nn_undo();
		else
			nn_committed();
	}
	
	/// <summary>
	/// Restoring writes fields directly, so no PropertyChanged is raised and no UpdateFK runs; both
	/// links are unresolved so they reload from the restored keys.
	/// </summary>
	protected virtual void nn_undo()
	{
		// Restore properties
		_fld__PageID = _org__PageID;
		_fld__ControlID = _org__ControlID;
		_fld__PageApp = _org__PageApp;
		_fld__Page.Unresolve();
		_fld__Control.Unresolve();
		_fld__ContainerID = _org__ContainerID;
		_fld__Ordinal = _org__Ordinal;
	}
	
	protected virtual void nn_committed()
	{
		// Links are left resolved here because the current key values do not change.
		_org__PageID = _fld__PageID;
		_org__ControlID = _fld__ControlID;
		_org__PageApp = _fld__PageApp;
		_org__ContainerID = _fld__ContainerID;
		_org__Ordinal = _fld__Ordinal;
	}

	Norrinex.ORMapper.Base.ObKey Norrinex.ORMapper.Base.IOdbClass.GetForeignKey(int index)
	{
		return nn_GetForeignKey(index);
	}
	
	Norrinex.ORMapper.Base.ObKey Norrinex.ORMapper.Base.IOdbClass.GetForeignKey(System.Type keyType)
	{
		return nn_GetForeignKey(keyType);
	}
	
	/// <summary>
	/// Index 0 gives FK__Page, index 1 gives FK__Control, and any other index gives null. The
	/// empty-value rules match the Page and Control getters.
	/// </summary>
	protected virtual Norrinex.ORMapper.Base.ObKey nn_GetForeignKey(int index)
	{
		if (index == 0)
		{
			if (_fld__PageID == new System.Guid() || _fld__PageApp == null)
				return new FK__Page(((Norrinex.ORMapper.Base.IOdbView)this).Provider, System.DBNull.Value);
			else
				return new FK__Page(((Norrinex.ORMapper.Base.IOdbView)this).Provider, _fld__PageID, _fld__PageApp);
		}
		else if (index == 1)
		{
			if (_fld__ControlID == new System.Guid())
				return new FK__Control(((Norrinex.ORMapper.Base.IOdbView)this).Provider, System.DBNull.Value);
			else
				return new FK__Control(((Norrinex.ORMapper.Base.IOdbView)this).Provider, _fld__ControlID);
		}
		return null;
	}
	
	/// <summary>
	/// Type-based lookup with the same results as the index form; any type other than the two key
	/// classes gives null.
	/// </summary>
	protected virtual Norrinex.ORMapper.Base.ObKey nn_GetForeignKey(System.Type keyType)
	{
		if (keyType == typeof(FK__Page))
		{
			if (_fld__PageID == new System.Guid() || _fld__PageApp == null)
				return new FK__Page(((Norrinex.ORMapper.Base.IOdbView)this).Provider, System.DBNull.Value);
			else
				return new FK__Page(((Norrinex.ORMapper.Base.IOdbView)this).Provider, _fld__PageID, _fld__PageApp);
		}
		else if (keyType == typeof(FK__Control))
		{
			if (_fld__ControlID == new System.Guid())
				return new FK__Control(((Norrinex.ORMapper.Base.IOdbView)this).Provider, System.DBNull.Value);
			else
				return new FK__Control(((Norrinex.ORMapper.Base.IOdbView)this).Provider, _fld__ControlID);
		}
		return null;
	}
#endregion

#region PrimaryKey, ForeignKeys

/// <summary>
/// Identity key of a link row, holding PageID and ControlID; equality needs both Guids equal, and
/// the hash combines both.
/// </summary>
public class PrimaryKey : Norrinex.ORMapper.Base.ObKey
{
	private System.Guid f__PageID;
	private System.Guid f__ControlID;
	public PrimaryKey(Norrinex.ORMapper.Base.OdbDataProvider _provider, System.Guid p__PageID, System.Guid p__ControlID)
		: base(_provider)
	{
		f__PageID = p__PageID;
		f__ControlID = p__ControlID;
	}
   /// <summary>
   /// Copies from another key, whose Keys() must give two Guids in PageID, ControlID order.
   /// </summary>
   public PrimaryKey(Norrinex.ORMapper.Base.ObKey key)
      : base(key)
   {
      object[] keys = key.Keys();
		f__PageID = (System.Guid)keys[0];
		f__ControlID = (System.Guid)keys[1];
   }
	/// <summary>
	/// DBNull form used when either identity part is empty.
	/// </summary>
	public PrimaryKey(Norrinex.ORMapper.Base.OdbDataProvider _provider, System.DBNull _null)
		: base(_provider, _null) {}
	protected override bool KeysEqual(Norrinex.ORMapper.Base.ObKey key) 
	{
		// The argument is cast to PrimaryKey, so comparing against another key class throws
		// InvalidCastException.
		return f__PageID == ((PrimaryKey)key).f__PageID
			&& f__ControlID == ((PrimaryKey)key).f__ControlID;
	}
	protected override int KeysHash() 
	{
		return AddHash(f__PageID.GetHashCode(), f__ControlID.GetHashCode());
	}
	public override object[] Keys() {return new object[]{f__PageID, f__ControlID};}

} // class PrimaryKey

/// <summary>
/// Foreign key for the Page link, in the same PageID, PageApp order as the LinkTo LinkFields.
/// </summary>
public class FK__Page : Norrinex.ORMapper.Base.ObKey
{
	private System.Guid f__PageID;
	private string f__PageApp;
	public FK__Page(Norrinex.ORMapper.Base.OdbDataProvider _provider, System.Guid p__PageID, string p__PageApp)
		: base(_provider)
	{
		f__PageID = p__PageID;
		f__PageApp = p__PageApp;
	}
   public FK__Page(Norrinex.ORMapper.Base.ObKey key)
      : base(key)
   {
      object[] keys = key.Keys();
		f__PageID = (System.Guid)keys[0];
		f__PageApp = (string)keys[1];
   }
	public FK__Page(Norrinex.ORMapper.Base.OdbDataProvider _provider, System.DBNull _null)
		: base(_provider, _null) {}
	protected override bool KeysEqual(Norrinex.ORMapper.Base.ObKey key) 
	{
		// String == compares PageApp by value, case-sensitively.
		return f__PageID == ((FK__Page)key).f__PageID
			&& f__PageApp == ((FK__Page)key).f__PageApp;
	}
	protected override int KeysHash() 
	{
		return AddHash(f__PageID.GetHashCode(), f__PageApp.GetHashCode());
	}
	public override object[] Keys() {return new object[]{f__PageID, f__PageApp};}

} // class FK__Page

/// <summary>
/// Foreign key for the Control link, holding one Guid; its hash is the Guid's own hash.
/// </summary>
public class FK__Control : Norrinex.ORMapper.Base.ObKey
{
	private System.Guid f__ControlID;
	public FK__Control(Norrinex.ORMapper.Base.OdbDataProvider _provider, System.Guid p__ControlID)
		: base(_provider)
	{
		f__ControlID = p__ControlID;
	}
   public FK__Control(Norrinex.ORMapper.Base.ObKey key)
      : base(key)
   {
      object[] keys = key.Keys();
		f__ControlID = (System.Guid)keys[0];
   }
	public FK__Control(Norrinex.ORMapper.Base.OdbDataProvider _provider, System.DBNull _null)
		: base(_provider, _null) {}
	protected override bool KeysEqual(Norrinex.ORMapper.Base.ObKey key) 
	{
		return f__ControlID == ((FK__Control)key).f__ControlID;
	}
	protected override int KeysHash() 
	{
		return f__ControlID.GetHashCode();
	}
	public override object[] Keys() {return new object[]{f__ControlID};}

} // class FK__Control
#endregion
} // class CmsWebControlLink
} // namespace Telerik.Cms

#pragma warning restore 1591
