/*
 * Maps a content item to a row of the object mapper. Each stored column is kept twice: the working
 * value and the value as last loaded or committed. Leave copies the originals back on undo, and
 * copies the working values over them on commit. The item's key is the pair ID and Application;
 * GetPrimaryKey builds it, and the MetaData relation uses it to find the item's meta rows.
 * GetMetaData and SetMetaData scan that relation, and SetMetaData creates or joins rows in the
 * item's own transaction, so the item must be in one. ContentQuery lists the items of an
 * application.
 */
using System;
using System.ComponentModel;
using Norrinex.ORMapper.Base;

namespace Telerik.Cms.Engine.PersistentObjects 
{
	#region CmsContentBase class

	/// <summary>
	/// The base of the content items of the DefaultContentProvider (table sf_CmsContentBase): the item's ID in its
	/// application, its MIME type and its meta data (sf_CmsContentMetaData). The ClassName column names the class of
	/// the item, so that an item loaded as CmsContentBase comes back as the class that made it (TextContent).
	/// </summary>
	[DataSource()]  
	[NObjectAttribute(TableName="sf_CmsContentBase")]  
	public class CmsContentBase: IContent, IOdbEventCreate, IOdbClass, IOdbView, System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// The relation of the item's MetaData child rows, linked through their Parent property.
		/// </summary>
		public class Relation__MetaData : Relation<MetaData>
		{
			public Relation__MetaData(IOdbClass parent, string linkProperty, bool fLoaded) : base(parent, linkProperty, fLoaded)
			{
			}
		}

		// Connectivity support
		private OdbDataProvider nn_provider;
		/// <summary>
		/// These fields, and nn_provider, are set only by OdbClassHelper through ref arguments in
		/// LoadDSData, Create, Attach, Join and Leave; the rest of the class only reads them.
		/// </summary>
		private ObDataCache nn_cache;
		private Transaction nn_transaction;
		private OdbObjectStates nn_state;
		/// <summary>
		/// Each _fld__ field holds the working value and its _org__ twin the loaded or committed
		/// one: nn_undo copies _org__ into _fld__, and nn_committed copies _fld__ into _org__.
		/// </summary>
		private Guid _fld__ID;
		private Guid _org__ID;
		private string _fld__Application;
		private string _org__Application;
		private string _fld__ClassName;
		private string _org__ClassName;
		private string _fld__MimeType;
		private string _org__MimeType;
		/// <summary>
		/// Made lazily by the MetaData getter, and made again, unloaded, by nn_LoadDSData.
		/// </summary>
		private Relation__MetaData _fld__MetaData;
    
		public CmsContentBase()
		{
			OdbClassHelper.ContructClass(this);
		}
    
		// Implementation of IOdbView
		OdbDataProvider IOdbView.Provider 
		{
			get 
			{
				return nn_provider;
			}
		}
    
		ObDataCache IOdbView.Cache 
		{
			get 
			{
				return nn_cache;
			}
		}
    
		OdbObjectStates IOdbClass.CurrentState 
		{
			get 
			{
				return nn_state;
			}
		}
    
		Transaction IOdbClass.CurrentTransaction 
		{
			get 
			{
				return nn_transaction;
			}
		}

		/// <summary>
		/// The state of the item in the mapper (DefaultContentProvider joins loaded items to a transaction).
		/// </summary>
		public OdbObjectStates CurrentState
		{
			get
			{
				return nn_state;
			}
		}
    
		[GuidValue, NControlPropertyAttribute(NControlPropertyTypes.Primary)]  
		public virtual Guid ID
		{
			get 
			{
				return _fld__ID;
			}
			set 
			{
				// The key columns ID and Application go through CheckCPAssign, while MimeType goes
				// through CheckAssign; every setter then raises PropertyChanged with the
				// property's name.
				OdbClassHelper.CheckCPAssign(this, "ID", _fld__ID, value);
				_fld__ID = value;
				FirePropertyChanged(@"ID");
			}
		}
    
		[StringValueAttribute(Length=50), NControlPropertyAttribute(NControlPropertyTypes.Primary, Ordinal=1)]  
		public virtual string Application
		{
			get 
			{
				return _fld__Application;
			}
			set 
			{
				OdbClassHelper.CheckCPAssign(this, "Application", _fld__Application, value);
				_fld__Application = value;
				FirePropertyChanged(@"Application");
			}
		}

		/// <summary>
		/// There is no setter: the value comes only from the loaded row in nn_LoadDSData, and
		/// nn_undo restores it.
		/// </summary>
		[StringValueAttribute(Length=100), NControlPropertyAttribute(NControlPropertyTypes.ClassType)]  
		public virtual string ClassName
		{
			get 
			{
				return _fld__ClassName;
			}
		}
    
		[StringValueAttribute(Length=50)]  
		public virtual string MimeType
		{
			get 
			{
				return _fld__MimeType;
			}
			set 
			{
				OdbClassHelper.CheckAssign(this, "MimeType", _fld__MimeType, value);
				_fld__MimeType = value;
				FirePropertyChanged(@"MimeType");
			}
		}

		[RelationTo(Transient=true, ChildLinkProperty="Parent")]
		public virtual Relation__MetaData MetaData
		{
			get 
			{
				if (_fld__MetaData == null)
					_fld__MetaData = new Relation__MetaData(this, "Parent", false);
				// Every read refreshes the relation with a foreign key built from the item's
				// current primary key, so a changed ID or Application is picked up; an item
				// lacking either gets the null key.
				_fld__MetaData.DoAutoRefresh(new MetaData.FK__Parent(((IOdbClass)this).GetPrimaryKey()));
				return _fld__MetaData;
			}
		}

		/// <summary>
		/// The content of the item; the classes of the content types keep it in their own fields.
		/// </summary>
		protected virtual object Value
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		/// <summary>
		/// IContent.Content is routed to the virtual Value, which here returns null and drops sets
		/// unless a content class overrides it.
		/// </summary>
		object IContent.Content
		{
			get
			{
				return Value;
			}
			set
			{
				Value = value;
			}
		}

		/// <summary>
		/// The content provider of the item: the first one of its application (the mapper provider is named
		/// after the connection, not after the content provider).
		/// </summary>
		public string ProviderName
		{
			get
			{
				// A linear scan of the providers: when two providers share an application, the
				// first one enumerated wins; null when none matches.
				foreach (ContentProviderBase provider in ContentManager.Providers.Values)
					if (provider.Application == _fld__Application)
						return provider.Name;
				return null;
			}
		}

		/// <summary>
		/// The value of a meta field of the item, or null when it has none.
		/// </summary>
		public object GetMetaData(string key)
		{
			MetaData md = FindMetaData(key);
			return md != null ? md.Value : null;
		}

		/// <summary>
		/// Sets a meta field of the item (a field of the provider's MetaKeys) in the item's transaction.
		/// </summary>
		public void SetMetaData(string key, object value)
		{
			MetaData md = FindMetaData(key);
			if (md == null)
			{
				md = new MetaData();
				md.Parent = this;
				md.Key = key;
				// The value type comes from the provider's MetaKeys entry, so the key must be one
				// of that provider's meta keys.
				md.ValueType = ContentManager.Providers[ProviderName].MetaKeys[key].ValueType;
				// The new row is created in the item's transaction, through the item's mapper
				// provider.
				nn_transaction.Create(md, nn_provider);
			}
			else if (((IOdbClass)md).CurrentTransaction == null)
			{
				// A row loaded outside a transaction is joined to the item's, so that its new
				// Value is saved along with the item.
				nn_transaction.Join(md);
			}
			md.Value = value;
		}

		private MetaData FindMetaData(string key)
		{
			// An uninitialized item has no stored rows to find, so this returns null without
			// touching the relation, and SetMetaData then makes a new row.
			if (nn_state == OdbObjectStates.Uninitialized)
				return null;
			Relation__MetaData list = MetaData;
			// Keys are compared case-sensitively, and the first matching row is returned.
			for (int i = 0; i < list.Count; i++)
				if (list[i].Key == key)
					return list[i];
			return null;
		}

		/// <summary>
		/// A new item without an ID gets one.
		/// </summary>
		void IOdbEventCreate.CreateObject(OdbDataProvider provider)
		{
			// A new item gets a fresh Guid only when its ID is still empty, so an ID set before
			// creation is kept.
			if (_fld__ID == Guid.Empty)
				ID = Guid.NewGuid();
		}
    
		public class PrimaryKey : ObKey
		{
			private Guid f__ID;
			private string f__Application;
      
			public PrimaryKey(OdbDataProvider _provider, Guid p__ID, string p__Application) : base(_provider) 
			{
				this.f__ID = p__ID; this.f__Application = p__Application;
			} 
			/// <summary>
			/// This expects Keys() to hold the ID first and the Application second, the same order
			/// that Keys() below returns.
			/// </summary>
			public PrimaryKey(ObKey key) : base(key)
			{
				object[] keys = key.Keys();
				this.f__ID = (Guid)keys[0]; this.f__Application = (string)keys[1];
			}
			public PrimaryKey(OdbDataProvider _provider, DBNull _null) : base(_provider, _null)
			{ }
      
			protected override bool KeysEqual(ObKey key)
			{ 
				// Two keys are equal only when both the ID and the Application match, with ordinal
				// string equality.
				return f__ID == ((PrimaryKey)key).f__ID && f__Application == ((PrimaryKey)key).f__Application;
			}
			protected override int KeysHash()
			{
				return AddHash(f__ID.GetHashCode(), f__Application.GetHashCode());
			}
			public override object[] Keys()
			{ 
				return new object[] { 
					f__ID, f__Application
				};
			}
		}
    
		ObKey IOdbClass.GetPrimaryKey()
		{
			// Without both key parts the item has no identity yet; for example, a new item before
			// CreateObject has Guid.Empty and gets the null key.
			if (_fld__ID == Guid.Empty || _fld__Application == null) {
				return new PrimaryKey(nn_provider, DBNull.Value);
			}
			else {
				return new PrimaryKey(nn_provider, _fld__ID, _fld__Application);
			}
		}
    
		IOdbView IOdbView.LoadDSData(Norrinex.ORMapper.Base.OdbSerializationLoad serInfo)
		{
			// The helper brackets the load: it begins, the fields are read, and EndLoadClass then
			// sets the state, transaction, provider and cache through ref.
			OdbClassHelper.BeginLoadClass(this, serInfo);
			nn_LoadDSData(serInfo);
			return OdbClassHelper.EndLoadClass(this, serInfo, ref nn_state, ref nn_transaction, ref nn_provider, ref nn_cache);
		}
    
		protected virtual void nn_LoadDSData(Norrinex.ORMapper.Base.OdbSerializationLoad serInfo)
		{
			// GetValue with false fills the working field and with true fills the original, so a
			// loaded item starts out unchanged.
			_fld__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", false));
			_org__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", true));
			_fld__Application = (string)serInfo.GetValue("Application", false);
			_org__Application = (string)serInfo.GetValue("Application", true);
			_fld__ClassName = (string)serInfo.GetValue("ClassName", false);
			_org__ClassName = (string)serInfo.GetValue("ClassName", true);
			_fld__MimeType = (string)serInfo.GetValue("MimeType", false);
			_org__MimeType = (string)serInfo.GetValue("MimeType", true);
			// The relation is left unloaded here; LoadedDSData fills it once the row is in.
			_fld__MetaData = new Relation__MetaData(this, "Parent", false);
		}
    
		void IOdbView.LoadedDSData(GroupLoader loader)
		{
			nn_LoadedDSData(loader);
		}
    
		protected virtual void nn_LoadedDSData(GroupLoader loader)
		{
			// The meta rows are filled from the group loader, keyed by this item's primary key.
			MetaData.LoadRelation2(loader, new MetaData.FK__Parent(((IOdbClass)this).GetPrimaryKey()), null);
		}

		void Norrinex.ORMapper.Base.IOdbView.SaveDSData(Norrinex.ORMapper.Base.OdbSerializationSave serInfo)
		{
			OdbClassHelper.SaveClass(this, serInfo);
			nn_SaveDSData(serInfo);
		}
    
		protected virtual void nn_SaveDSData(OdbSerializationSave serInfo)
		{
			// Both the working and the original values are handed over, so the mapper can compare
			// them.
			serInfo.SetValue("ID", this, GuidValueAttribute.ValueToDS(_fld__ID), GuidValueAttribute.ValueToDS(_org__ID), typeof(Guid));
			serInfo.SetValue("Application", this, _fld__Application, _org__Application, typeof(System.String));
			serInfo.SetValue("MimeType", this, _fld__MimeType, _org__MimeType, typeof(System.String));
		}
    
		public virtual void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache)
		{
			// The originals are made equal to the current values before the helper creates the
			// item, so a later undo returns to these values.
			nn_committed();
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
			// The meta rows are deleted before the item itself.
			nn_DeleteObject();
			OdbClassHelper.DeleteClass(this, ref nn_state);
		}
    
		/// <summary>
		/// The meta data of the item goes with it.
		/// </summary>
		protected virtual void nn_DeleteObject()
		{
			Relation__MetaData list = MetaData;
			for (int i = 0; i < list.Count; i++)
			{
				// A row outside any transaction is joined first, so that its deletion is part of
				// the item's transaction.
				if (((IOdbClass)list[i]).CurrentTransaction == null)
					nn_transaction.Join(list[i]);
				list[i].Delete();
			}
		}
    
		void IOdbClass.BeginCommit()
		{
			OdbClassHelper.VerifyClass(this);
			nn_verifyData();
		}
    
		protected virtual void nn_verifyData()
		{
			// The limits match the StringValueAttribute lengths of 50 and are checked at
			// BeginCommit; a longer value throws a LengthException naming the column.
			if (Application != null && Application.Length > 50)
				throw new LengthException("Application", 50);
			if (MimeType != null && MimeType.Length > 50)
				throw new LengthException("MimeType", 50);
		}
    
		void IOdbClass.Join(Norrinex.ORMapper.Base.Transaction tran)
		{
			OdbClassHelper.JoinTransaction(this, tran, ref nn_transaction, ref nn_state);
		}
    
		void IOdbClass.Leave(Norrinex.ORMapper.Base.Transaction tran, bool undo)
		{
			OdbClassHelper.LeaveTransaction(this, tran, undo, ref nn_transaction, ref nn_state);
			// On undo the working values go back to the originals; on commit the originals take
			// the working values.
			if (undo)
				nn_undo();
			else
				nn_committed();
		}
    
		protected virtual void nn_undo()
		{
			_fld__ID = _org__ID;
			_fld__Application = _org__Application;
			_fld__ClassName = _org__ClassName;
			_fld__MimeType = _org__MimeType;
		}
    
		protected virtual void nn_committed()
		{
			_org__ID = _fld__ID;
			_org__Application = _fld__Application;
			_org__ClassName = _fld__ClassName;
			_org__MimeType = _fld__MimeType;
		}
    
		ObKey IOdbClass.GetForeignKey(int index)
		{
			return nn_GetForeignKey(index);
		}
    
		ObKey IOdbClass.GetForeignKey(Type keyType)
		{
			return nn_GetForeignKey(keyType);
		}
    
		/// <summary>
		/// The base item has no foreign keys and returns null for any index or type; content
		/// classes can override this.
		/// </summary>
		protected virtual ObKey nn_GetForeignKey(int index)
		{
			return null;
		}
    
		protected virtual ObKey nn_GetForeignKey(Type keyType)
		{
			return null;
		}
    
		public event PropertyChangedEventHandler PropertyChanged;
    
		public virtual void FirePropertyChanged(string propertyName)
		{
			OdbClassHelper.PropertyChanged(PropertyChanged, this, propertyName);
		}
	}
    
	#endregion  

	/// <summary>
	/// The content items of an application (all classes of content), as DefaultContentProvider lists them.
	/// </summary>
	[ToolboxItem(false)]
	[QueryProcedure("ContentQuery", ProcedureName="sf_CmsContentQueryAll")]
	public class ContentQuery : QueryProcedure<CmsContentBase>
	{
		private string _fld__Application;

		public ContentQuery()
		{
		}

		/// <summary>
		/// The condition compares this value with the Application column of the procedure.
		/// </summary>
		[StringValue(Length=50)]
		[QueryCondition(QueryCondition.EqualTo, Optional=true, ConditionField="Application")]
		public virtual string Application
		{
			get 
			{
				return _fld__Application;
			}
			set 
			{
				_fld__Application = value;
			}
		}

		protected override void nn_SaveQueryData(OdbQuerySerialization serInfo)
		{
			base.nn_SaveQueryData(serInfo);
			// The same value is passed as both working and original, since a query keeps no
			// original.
			serInfo.SetValue("Application", this, _fld__Application, _fld__Application, typeof(String));
		}
	}

	/// <summary>
	/// The meta data rows that match the conditions added to the query (DefaultContentProvider's search).
	/// </summary>
	public class MetaDataQuery : Query<MetaData>
	{
	}
}
