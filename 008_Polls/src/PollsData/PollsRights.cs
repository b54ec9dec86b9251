// The persistent class PollsRights of the polls, made with the mapper's own code generator
// (GeneratorBase.GeneratePhase) from the one field that the query GetRights uses (Application); nothing
// else reads it. Its table name is not known from the code: sf_Polls_Rights.
namespace Telerik.Polls
{
	
	
	[Norrinex.ORMapper.Base.NObjectAttribute(TableName="sf_Polls_Rights")]
	[Norrinex.ORMapper.Base.DataSourceAttribute()]
	public partial class PollsRights : Norrinex.ORMapper.Base.IOdbClass, System.ComponentModel.INotifyPropertyChanged
	{
		
		/// <summary>
		/// The class's own code changes the provider, cache, transaction and state only by passing
		/// them by ref to the helper calls in EndLoadClass, CreateClass, AttachProvider,
		/// JoinTransaction, LeaveTransaction, UndeleteClass and DeleteClass; the explicit interface
		/// properties below only read them back.
		/// </summary>
		private Norrinex.ORMapper.Base.OdbDataProvider nn_provider;
		
		private Norrinex.ORMapper.Base.ObDataCache nn_cache;
		
		private Norrinex.ORMapper.Base.Transaction nn_transaction;
		
		private Norrinex.ORMapper.Base.OdbObjectStates nn_state;
		
		/// <summary>
		/// Each column has two fields: _fld__ holds the current value that the property reads and
		/// writes, and _org__ holds the value last loaded or committed, which nn_undo copies back
		/// and nn_SaveDSData passes alongside the current one.
		/// </summary>
		private System.Guid _fld__ID;
		
		private System.Guid _org__ID;
		
		private string _fld__Application;
		
		private string _org__Application;
		
		/// <summary>
		/// The fields start at their defaults, so ID stays Guid.Empty until it is assigned or until
		/// Create draws a new Guid.
		/// </summary>
		public PollsRights()
		{
			Norrinex.ORMapper.Base.OdbClassHelper.ContructClass(this);
		}
		
		Norrinex.ORMapper.Base.OdbDataProvider Norrinex.ORMapper.Base.IOdbView.Provider
		{
			get
			{
				return this.nn_provider;
			}
		}
		
		Norrinex.ORMapper.Base.ObDataCache Norrinex.ORMapper.Base.IOdbView.Cache
		{
			get
			{
				return this.nn_cache;
			}
		}
		
		Norrinex.ORMapper.Base.OdbObjectStates Norrinex.ORMapper.Base.IOdbClass.CurrentState
		{
			get
			{
				return this.nn_state;
			}
		}
		
		Norrinex.ORMapper.Base.Transaction Norrinex.ORMapper.Base.IOdbClass.CurrentTransaction
		{
			get
			{
				return this.nn_transaction;
			}
		}
		
		/// <summary>
		/// ID goes through CheckCPAssign rather than the CheckAssign used by Application, and the
		/// helper gets the old and new values before the field is overwritten; FirePropertyChanged
		/// is called on every assignment, whether or not the value differs.
		/// </summary>
		[Norrinex.ORMapper.Base.GuidValueAttribute(AutoGenGUID=true)]
		[Norrinex.ORMapper.Base.NControlPropertyAttribute(Norrinex.ORMapper.Base.NControlPropertyTypes.Identity)]
		public virtual System.Guid ID
		{
			get
			{
				return this._fld__ID;
			}
			set
			{
				Norrinex.ORMapper.Base.OdbClassHelper.CheckCPAssign(this, "ID", this._fld__ID, value);
				this._fld__ID = value;
				this.FirePropertyChanged("ID");
			}
		}
		
		/// <summary>
		/// The setter's own code does no length check; the limit of 50 is enforced by nn_verifyData
		/// at BeginCommit.
		/// </summary>
		[Norrinex.ORMapper.Base.StringValueAttribute(Length=50)]
		public virtual string Application
		{
			get
			{
				return this._fld__Application;
			}
			set
			{
				Norrinex.ORMapper.Base.OdbClassHelper.CheckAssign(this, "Application", this._fld__Application, value);
				this._fld__Application = value;
				this.FirePropertyChanged("Application");
			}
		}
		
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		
		public virtual void FirePropertyChanged(string propertyName)
		{
			Norrinex.ORMapper.Base.OdbClassHelper.PropertyChanged(this.PropertyChanged, this, propertyName);
		}
		
		/// <summary>
		/// An empty Guid means the object has no identity yet, so the key is built on DBNull rather
		/// than on Guid.Empty; after Create, the key carries the generated Guid.
		/// </summary>
		Norrinex.ORMapper.Base.ObKey Norrinex.ORMapper.Base.IOdbClass.GetPrimaryKey()
		{
			if ((this._fld__ID == default(System.Guid)))
			{
				return new PrimaryKey(this.nn_provider, System.DBNull.Value);
			}
			else
			{
				return new PrimaryKey(this.nn_provider, this._fld__ID);
			}
		}
		
		/// <summary>
		/// Loading takes three steps: the helper begins, nn_LoadDSData copies the columns, and
		/// EndLoadClass sets the provider, cache, state and transaction by ref; the method returns
		/// whatever view EndLoadClass gives back.
		/// </summary>
		Norrinex.ORMapper.Base.IOdbView Norrinex.ORMapper.Base.IOdbView.LoadDSData(Norrinex.ORMapper.Base.OdbSerializationLoad serInfo)
		{
			Norrinex.ORMapper.Base.OdbClassHelper.BeginLoadClass(this, serInfo);
			this.nn_LoadDSData(serInfo);
			return Norrinex.ORMapper.Base.OdbClassHelper.EndLoadClass(this, serInfo, ref this.nn_state, ref this.nn_transaction, ref this.nn_provider, ref this.nn_cache);
		}
		
		/// <summary>
		/// Each column is read twice, with false filling the current field and true the original
		/// one, so a freshly loaded object has both copies set from the data source.
		/// </summary>
		protected virtual void nn_LoadDSData(Norrinex.ORMapper.Base.OdbSerializationLoad serInfo)
		{
			this._fld__ID = Norrinex.ORMapper.Base.GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", false));
			this._org__ID = Norrinex.ORMapper.Base.GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", true));
			this._fld__Application = ((string)(serInfo.GetValue("Application", false)));
			this._org__Application = ((string)(serInfo.GetValue("Application", true)));
		}
		
		void Norrinex.ORMapper.Base.IOdbView.LoadedDSData(Norrinex.ORMapper.Base.GroupLoader loader)
		{
			this.nn_LoadedDSData(loader);
		}
		
		protected virtual void nn_LoadedDSData(Norrinex.ORMapper.Base.GroupLoader loader)
		{
		}
		
		void Norrinex.ORMapper.Base.IOdbView.SaveDSData(Norrinex.ORMapper.Base.OdbSerializationSave serInfo)
		{
			Norrinex.ORMapper.Base.OdbClassHelper.SaveClass(this, serInfo);
			this.nn_SaveDSData(serInfo);
		}
		
		/// <summary>
		/// Both the current and original value of each column are handed over with the column's
		/// type; ID is converted through GuidValueAttribute.ValueToDS, while Application is passed
		/// as it is.
		/// </summary>
		protected virtual void nn_SaveDSData(Norrinex.ORMapper.Base.OdbSerializationSave serInfo)
		{
			serInfo.SetValue("ID", this, Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(this._fld__ID), Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(this._org__ID), typeof(System.Guid));
			serInfo.SetValue("Application", this, this._fld__Application, this._org__Application, typeof(string));
		}
		
		/// <summary>
		/// A preset ID is kept, and a new Guid is drawn only when it is empty; nn_committed then
		/// makes the originals equal the current values before the helper registers the object, so
		/// a later undo returns to the created values rather than to empty fields.
		/// </summary>
		public virtual void Create(Norrinex.ORMapper.Base.Transaction tran, Norrinex.ORMapper.Base.OdbDataProvider provider, Norrinex.ORMapper.Base.ObDataCache cache)
		{
			if ((this._fld__ID == default(System.Guid)))
			{
				this._fld__ID = System.Guid.NewGuid();
			}
			this.nn_committed();
			Norrinex.ORMapper.Base.OdbClassHelper.CreateClass(this, tran, provider, cache, ref this.nn_state, ref this.nn_provider, ref this.nn_cache);
		}
		
		void Norrinex.ORMapper.Base.IOdbClass.Undelete()
		{
			Norrinex.ORMapper.Base.OdbClassHelper.UndeleteClass(this, ref this.nn_state);
		}
		
		void Norrinex.ORMapper.Base.IOdbView.Attach(Norrinex.ORMapper.Base.OdbDataProvider provider, Norrinex.ORMapper.Base.ObDataCache cache)
		{
			Norrinex.ORMapper.Base.OdbClassHelper.AttachProvider(this, provider, cache, ref this.nn_state, ref this.nn_provider, ref this.nn_cache);
		}
		
		/// <summary>
		/// The nn_DeleteObject hook runs before the helper changes the state; here it does nothing.
		/// </summary>
		public virtual void Delete()
		{
			this.nn_DeleteObject();
			Norrinex.ORMapper.Base.OdbClassHelper.DeleteClass(this, ref this.nn_state);
		}
		
		protected virtual void nn_DeleteObject()
		{
		}
		
		void Norrinex.ORMapper.Base.IOdbClass.BeginCommit()
		{
			Norrinex.ORMapper.Base.OdbClassHelper.VerifyClass(this);
			this.nn_verifyData();
		}
		
		/// <summary>
		/// A null Application passes; a string of 51 characters throws LengthException naming the
		/// column and the limit of 50.
		/// </summary>
		protected virtual void nn_verifyData()
		{
			if ((this.Application != null))
			{
				if ((this.Application.Length > 50))
				{
					throw new Norrinex.ORMapper.Base.LengthException("Application", 50);
				}
			}
		}
		
		void Norrinex.ORMapper.Base.IOdbClass.Join(Norrinex.ORMapper.Base.Transaction tran)
		{
			Norrinex.ORMapper.Base.OdbClassHelper.JoinTransaction(this, tran, ref this.nn_transaction, ref this.nn_state);
		}
		
		/// <summary>
		/// After the helper leaves the transaction, undo set to true copies the originals back into
		/// the current fields, and undo set to false makes the current values the new originals, so
		/// a later undo goes back only to this point.
		/// </summary>
		void Norrinex.ORMapper.Base.IOdbClass.Leave(Norrinex.ORMapper.Base.Transaction tran, bool undo)
		{
			Norrinex.ORMapper.Base.OdbClassHelper.LeaveTransaction(this, tran, undo, ref this.nn_transaction, ref this.nn_state);
			if (undo)
			{
				this.nn_undo();
			}
			else
			{
				this.nn_committed();
			}
		}
		
		protected virtual void nn_undo()
		{
			this._fld__ID = this._org__ID;
			this._fld__Application = this._org__Application;
		}
		
		protected virtual void nn_committed()
		{
			this._org__ID = this._fld__ID;
			this._org__Application = this._fld__Application;
		}
		
		Norrinex.ORMapper.Base.ObKey Norrinex.ORMapper.Base.IOdbClass.GetForeignKey(int index)
		{
			return this.nn_GetForeignKey(index);
		}
		
		Norrinex.ORMapper.Base.ObKey Norrinex.ORMapper.Base.IOdbClass.GetForeignKey(System.Type keyType)
		{
			return this.nn_GetForeignKey(keyType);
		}
		
		/// <summary>
		/// The class has no links, so both forms of GetForeignKey return null for any index or key
		/// type.
		/// </summary>
		protected virtual Norrinex.ORMapper.Base.ObKey nn_GetForeignKey(int index)
		{
			return null;
		}
		
		protected virtual Norrinex.ORMapper.Base.ObKey nn_GetForeignKey(System.Type keyType)
		{
			return null;
		}
		
		/// <summary>
		/// The key wraps the single Guid of ID, and equality and hash use only that Guid; the
		/// provider is passed on to the base.
		/// </summary>
		public class PrimaryKey : Norrinex.ORMapper.Base.ObKey
		{
			
			private System.Guid f__ID;
			
			public PrimaryKey(Norrinex.ORMapper.Base.OdbDataProvider _provider, System.Guid p__ID) : 
					base(_provider)
			{
				this.f__ID = p__ID;
			}
			
			/// <summary>
			/// The copied key's Keys() array must hold a Guid at index 0, or the cast throws.
			/// </summary>
			public PrimaryKey(Norrinex.ORMapper.Base.ObKey key) : 
					base(key)
			{
				object[] pkeys = key.Keys();
				this.f__ID = ((System.Guid)(pkeys[0]));
			}
			
			/// <summary>
			/// GetPrimaryKey uses this form for an object whose ID is still empty; f__ID stays
			/// Guid.Empty.
			/// </summary>
			public PrimaryKey(Norrinex.ORMapper.Base.OdbDataProvider _provider, System.DBNull _null) : 
					base(_provider, _null)
			{
			}
			
			/// <summary>
			/// The other key is cast to PrimaryKey, so a key of another type would throw here.
			/// </summary>
			protected override bool KeysEqual(Norrinex.ORMapper.Base.ObKey key)
			{
				return (this.f__ID == ((PrimaryKey)(key)).f__ID);
			}
			
			protected override int KeysHash()
			{
				return this.f__ID.GetHashCode();
			}
			
			public override object[] Keys()
			{
				return new object[] {
						this.f__ID};
			}
		}
	}
}
