// The persistent class Job of the jobs sample, made with the mapper's own code generator
// (GeneratorBase.GeneratePhase) from the fields that the sample's queries and bindings use.
namespace Telerik.Samples.Jobs.Data
{
	[Norrinex.ORMapper.Base.NObjectAttribute(WebBinder=true, TableName="sf_Jobs_Job")]
	[Norrinex.ORMapper.Base.DataSourceAttribute()]
	public partial class Job : Norrinex.ORMapper.Base.IOdbClass, System.ComponentModel.INotifyPropertyChanged
	{
		
		/// <summary>
		/// The class's own code changes the provider, cache, transaction and state only by passing
		/// them by ref to the helper calls in EndLoadClass, CreateClass, AttachProvider,
		/// JoinTransaction, LeaveTransaction, UndeleteClass and DeleteClass.
		/// </summary>
		private Norrinex.ORMapper.Base.OdbDataProvider nn_provider;
		
		private Norrinex.ORMapper.Base.ObDataCache nn_cache;
		
		private Norrinex.ORMapper.Base.Transaction nn_transaction;
		
		private Norrinex.ORMapper.Base.OdbObjectStates nn_state;
		
		/// <summary>
		/// Each column has two fields: _fld__ holds the current value, and _org__ holds the value
		/// last loaded or committed, which nn_undo restores and nn_SaveDSData passes alongside the
		/// current one.
		/// </summary>
		private long _fld__ID;
		
		private long _org__ID;
		
		private bool _fld__Active;
		
		private bool _org__Active;
		
		private System.DateTime _fld__DatePosted;
		
		private System.DateTime _org__DatePosted;
		
		private long _fld__JobCategory_ID;
		
		private long _org__JobCategory_ID;
		
		/// <summary>
		/// This holds the resolved JobCategory and has no original copy; every path that changes
		/// _fld__JobCategory_ID (the setter, loading and undo) calls Unresolve, so the next read
		/// resolves the link again from the number.
		/// </summary>
		private Norrinex.ORMapper.Base.LinkToValue<Telerik.Samples.Jobs.Data.JobCategory> _fld__JobCategory;
		
		/// <summary>
		/// The fields start at their defaults: ID 0, Active false, DatePosted DateTime.MinValue and
		/// JobCategory_ID 0, which the JobCategory getter treats as having no category.
		/// </summary>
		public Job()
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
		/// For a long identity, 0 stands for no ID yet; Create then takes the next value of the
		/// provider's "ID" counter.
		/// </summary>
		[Norrinex.ORMapper.Base.LongValueAttribute(AutoGenID=true)]
		[Norrinex.ORMapper.Base.NControlPropertyAttribute(Norrinex.ORMapper.Base.NControlPropertyTypes.Identity)]
		public virtual long ID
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
		
		[Norrinex.ORMapper.Base.BooleanValueAttribute()]
		public virtual bool Active
		{
			get
			{
				return this._fld__Active;
			}
			set
			{
				Norrinex.ORMapper.Base.OdbClassHelper.CheckAssign(this, "Active", this._fld__Active, value);
				this._fld__Active = value;
				this.FirePropertyChanged("Active");
			}
		}
		
		[Norrinex.ORMapper.Base.DateValueAttribute()]
		public virtual System.DateTime DatePosted
		{
			get
			{
				return this._fld__DatePosted;
			}
			set
			{
				Norrinex.ORMapper.Base.OdbClassHelper.CheckAssign(this, "DatePosted", this._fld__DatePosted, value);
				this._fld__DatePosted = value;
				this.FirePropertyChanged("DatePosted");
			}
		}
		
		/// <summary>
		/// Setting the number also drops the resolved JobCategory and has the helper update the
		/// FK__JobCategory key, so the next read of JobCategory resolves from the new number; 0
		/// means no category.
		/// </summary>
		[Norrinex.ORMapper.Base.LongValueAttribute()]
		public virtual long JobCategory_ID
		{
			get
			{
				return this._fld__JobCategory_ID;
			}
			set
			{
				Norrinex.ORMapper.Base.OdbClassHelper.CheckAssign(this, "JobCategory_ID", this._fld__JobCategory_ID, value);
				this._fld__JobCategory_ID = value;
				this.FirePropertyChanged("JobCategory_ID");
				this._fld__JobCategory.Unresolve();
				Norrinex.ORMapper.Base.OdbClassHelper.UpdateFK(this, typeof(FK__JobCategory));
			}
		}
		
		/// <summary>
		/// Each read calls ResolveNull when the number is 0, and otherwise calls Resolve with a
		/// JobCategory.PrimaryKey built on this object's provider and the current number, then
		/// returns the link's Value.
		/// </summary>
		[Norrinex.ORMapper.Base.LinkToAttribute(LinkFields="JobCategory_ID", Indexed=true, Constraint=Norrinex.ORMapper.Base.ConstraintModes.Default)]
		public virtual Telerik.Samples.Jobs.Data.JobCategory JobCategory
		{
			get
			{
				if ((this._fld__JobCategory_ID == default(long)))
				{
					this._fld__JobCategory.ResolveNull();
				}
				else
				{
					this._fld__JobCategory.Resolve(new Telerik.Samples.Jobs.Data.JobCategory.PrimaryKey(((Norrinex.ORMapper.Base.IOdbView)(this)).Provider, this._fld__JobCategory_ID), this);
				}
				return this._fld__JobCategory.Value;
			}
			// Assigning a category stores only its primary key (Keys()[0] cast to long) through
			// the JobCategory_ID setter, which resets the link and raises the change for
			// JobCategory_ID; null stores 0. For example, a category whose key is 7 sets
			// JobCategory_ID to 7.
			set
			{
				Norrinex.ORMapper.Base.OdbClassHelper.CheckLinkAssign(this, "JobCategory", this._fld__JobCategory, value);
				if ((value == null))
				{
					this.JobCategory_ID = default(long);
				}
				else
				{
					object[] pkeys = ((Norrinex.ORMapper.Base.IOdbClass)(value)).GetPrimaryKey().Keys();
					this.JobCategory_ID = ((long)(pkeys[0]));
				}
			}
		}
		
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		
		public virtual void FirePropertyChanged(string propertyName)
		{
			Norrinex.ORMapper.Base.OdbClassHelper.PropertyChanged(this.PropertyChanged, this, propertyName);
		}
		
		/// <summary>
		/// An ID of 0 means not created yet, so the key is built on DBNull rather than on 0.
		/// </summary>
		Norrinex.ORMapper.Base.ObKey Norrinex.ORMapper.Base.IOdbClass.GetPrimaryKey()
		{
			if ((this._fld__ID == default(long)))
			{
				return new PrimaryKey(this.nn_provider, System.DBNull.Value);
			}
			else
			{
				return new PrimaryKey(this.nn_provider, this._fld__ID);
			}
		}
		
		/// <summary>
		/// The helper begins loading, nn_LoadDSData copies the columns, and EndLoadClass sets the
		/// provider, cache, state and transaction by ref and supplies the view returned.
		/// </summary>
		Norrinex.ORMapper.Base.IOdbView Norrinex.ORMapper.Base.IOdbView.LoadDSData(Norrinex.ORMapper.Base.OdbSerializationLoad serInfo)
		{
			Norrinex.ORMapper.Base.OdbClassHelper.BeginLoadClass(this, serInfo);
			this.nn_LoadDSData(serInfo);
			return Norrinex.ORMapper.Base.OdbClassHelper.EndLoadClass(this, serInfo, ref this.nn_state, ref this.nn_transaction, ref this.nn_provider, ref this.nn_cache);
		}
		
		/// <summary>
		/// Each column fills its current field from GetValue(name, false) and its original field
		/// from GetValue(name, true); the link is unresolved last because the loaded number may
		/// differ from the one it was resolved for.
		/// </summary>
		protected virtual void nn_LoadDSData(Norrinex.ORMapper.Base.OdbSerializationLoad serInfo)
		{
			this._fld__ID = Norrinex.ORMapper.Base.LongValueAttribute.ValueFromDS(serInfo.GetValue("ID", false));
			this._org__ID = Norrinex.ORMapper.Base.LongValueAttribute.ValueFromDS(serInfo.GetValue("ID", true));
			this._fld__Active = Norrinex.ORMapper.Base.BooleanValueAttribute.ValueFromDS(serInfo.GetValue("Active", false));
			this._org__Active = Norrinex.ORMapper.Base.BooleanValueAttribute.ValueFromDS(serInfo.GetValue("Active", true));
			this._fld__DatePosted = Norrinex.ORMapper.Base.DateValueAttribute.ValueFromDS(serInfo.GetValue("DatePosted", false));
			this._org__DatePosted = Norrinex.ORMapper.Base.DateValueAttribute.ValueFromDS(serInfo.GetValue("DatePosted", true));
			this._fld__JobCategory_ID = Norrinex.ORMapper.Base.LongValueAttribute.ValueFromDS(serInfo.GetValue("JobCategory_ID", false));
			this._org__JobCategory_ID = Norrinex.ORMapper.Base.LongValueAttribute.ValueFromDS(serInfo.GetValue("JobCategory_ID", true));
			this._fld__JobCategory.Unresolve();
		}
		
		void Norrinex.ORMapper.Base.IOdbView.LoadedDSData(Norrinex.ORMapper.Base.GroupLoader loader)
		{
			this.nn_LoadedDSData(loader);
		}
		
		/// <summary>
		/// When LoadedInGroup reports true for this loader, reading JobCategory resolves the link
		/// from the just-loaded number, and PreloadLink receives the result, which is null if
		/// JobCategory_ID is 0.
		/// </summary>
		protected virtual void nn_LoadedDSData(Norrinex.ORMapper.Base.GroupLoader loader)
		{
			if (Norrinex.ORMapper.Base.LinkToAttribute.LoadedInGroup(loader, null))
			{
				Norrinex.ORMapper.Base.LinkToAttribute.PreloadLink(this.JobCategory);
			}
		}
		
		void Norrinex.ORMapper.Base.IOdbView.SaveDSData(Norrinex.ORMapper.Base.OdbSerializationSave serInfo)
		{
			Norrinex.ORMapper.Base.OdbClassHelper.SaveClass(this, serInfo);
			this.nn_SaveDSData(serInfo);
		}
		
		/// <summary>
		/// Every column is passed with its current value, its original value and its type; Active
		/// goes through SaveAsBool instead of ValueToDS, and the link is saved only as
		/// JobCategory_ID.
		/// </summary>
		protected virtual void nn_SaveDSData(Norrinex.ORMapper.Base.OdbSerializationSave serInfo)
		{
			serInfo.SetValue("ID", this, Norrinex.ORMapper.Base.LongValueAttribute.ValueToDS(this._fld__ID), Norrinex.ORMapper.Base.LongValueAttribute.ValueToDS(this._org__ID), typeof(long));
			serInfo.SetValue("Active", this, Norrinex.ORMapper.Base.BooleanValueAttribute.SaveAsBool(this._fld__Active), Norrinex.ORMapper.Base.BooleanValueAttribute.SaveAsBool(this._org__Active), typeof(bool));
			serInfo.SetValue("DatePosted", this, Norrinex.ORMapper.Base.DateValueAttribute.ValueToDS(this._fld__DatePosted), Norrinex.ORMapper.Base.DateValueAttribute.ValueToDS(this._org__DatePosted), typeof(System.DateTime));
			serInfo.SetValue("JobCategory_ID", this, Norrinex.ORMapper.Base.LongValueAttribute.ValueToDS(this._fld__JobCategory_ID), Norrinex.ORMapper.Base.LongValueAttribute.ValueToDS(this._org__JobCategory_ID), typeof(long));
		}
		
		/// <summary>
		/// A preset ID is kept, and an ID of 0 is replaced by the long value of
		/// provider.NextCounterValue("ID", 256); nn_committed then copies the current values,
		/// including that ID, into the originals before the helper registers the object.
		/// </summary>
		public virtual void Create(Norrinex.ORMapper.Base.Transaction tran, Norrinex.ORMapper.Base.OdbDataProvider provider, Norrinex.ORMapper.Base.ObDataCache cache)
		{
			if ((this._fld__ID == default(long)))
			{
				this._fld__ID = ((long)(provider.NextCounterValue("ID", 256)));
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
		/// No column has a length or range to check here, so at BeginCommit only the helper's
		/// VerifyClass does any checking.
		/// </summary>
		protected virtual void nn_verifyData()
		{
		}
		
		void Norrinex.ORMapper.Base.IOdbClass.Join(Norrinex.ORMapper.Base.Transaction tran)
		{
			Norrinex.ORMapper.Base.OdbClassHelper.JoinTransaction(this, tran, ref this.nn_transaction, ref this.nn_state);
		}
		
		/// <summary>
		/// After the helper leaves the transaction, undo restores the originals and unresolves the
		/// link, while commit makes the current values the new originals.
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
		
		/// <summary>
		/// Restoring JobCategory_ID bypasses its setter, so Unresolve must be called here by hand;
		/// without it, the link would keep the category of the undone number.
		/// </summary>
		protected virtual void nn_undo()
		{
			this._fld__ID = this._org__ID;
			this._fld__Active = this._org__Active;
			this._fld__DatePosted = this._org__DatePosted;
			this._fld__JobCategory_ID = this._org__JobCategory_ID;
			this._fld__JobCategory.Unresolve();
		}
		
		/// <summary>
		/// The link is left alone here because committing does not change the number.
		/// </summary>
		protected virtual void nn_committed()
		{
			this._org__ID = this._fld__ID;
			this._org__Active = this._fld__Active;
			this._org__DatePosted = this._fld__DatePosted;
			this._org__JobCategory_ID = this._fld__JobCategory_ID;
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
		/// Index 0 is the only foreign key, and any other index gives null; a JobCategory_ID of 0
		/// yields a key built on DBNull, so a Job without a category has no key value of 0.
		/// </summary>
		protected virtual Norrinex.ORMapper.Base.ObKey nn_GetForeignKey(int index)
		{
			if ((index == 0))
			{
				if ((this._fld__JobCategory_ID == default(long)))
				{
					return new FK__JobCategory(((Norrinex.ORMapper.Base.IOdbView)(this)).Provider, System.DBNull.Value);
				}
				else
				{
					return new FK__JobCategory(((Norrinex.ORMapper.Base.IOdbView)(this)).Provider, this._fld__JobCategory_ID);
				}
			}
			return null;
		}
		
		/// <summary>
		/// This gives the same result as the index form but is chosen by the key type; the
		/// JobCategory_ID setter passes typeof(FK__JobCategory) to UpdateFK.
		/// </summary>
		protected virtual Norrinex.ORMapper.Base.ObKey nn_GetForeignKey(System.Type keyType)
		{
			if ((keyType == typeof(FK__JobCategory)))
			{
				if ((this._fld__JobCategory_ID == default(long)))
				{
					return new FK__JobCategory(((Norrinex.ORMapper.Base.IOdbView)(this)).Provider, System.DBNull.Value);
				}
				else
				{
					return new FK__JobCategory(((Norrinex.ORMapper.Base.IOdbView)(this)).Provider, this._fld__JobCategory_ID);
				}
			}
			return null;
		}
		
		/// <summary>
		/// The key wraps the single long ID, and equality and hash use only that number.
		/// </summary>
		public class PrimaryKey : Norrinex.ORMapper.Base.ObKey
		{
			
			private long f__ID;
			
			public PrimaryKey(Norrinex.ORMapper.Base.OdbDataProvider _provider, long p__ID) : 
					base(_provider)
			{
				this.f__ID = p__ID;
			}
			
			/// <summary>
			/// The copied key's Keys()[0] must be a boxed long; a boxed int fails the unboxing
			/// cast.
			/// </summary>
			public PrimaryKey(Norrinex.ORMapper.Base.ObKey key) : 
					base(key)
			{
				object[] pkeys = key.Keys();
				this.f__ID = ((long)(pkeys[0]));
			}
			
			/// <summary>
			/// GetPrimaryKey uses this form when ID is 0; f__ID keeps its default of 0.
			/// </summary>
			public PrimaryKey(Norrinex.ORMapper.Base.OdbDataProvider _provider, System.DBNull _null) : 
					base(_provider, _null)
			{
			}
			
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
		
		/// <summary>
		/// This has the same shape as PrimaryKey but holds the category number; GetForeignKey
		/// returns it, and UpdateFK is told to refresh it.
		/// </summary>
		public class FK__JobCategory : Norrinex.ORMapper.Base.ObKey
		{
			
			private long f__JobCategory_ID;
			
			public FK__JobCategory(Norrinex.ORMapper.Base.OdbDataProvider _provider, long p__JobCategory_ID) : 
					base(_provider)
			{
				this.f__JobCategory_ID = p__JobCategory_ID;
			}
			
			public FK__JobCategory(Norrinex.ORMapper.Base.ObKey key) : 
					base(key)
			{
				object[] pkeys = key.Keys();
				this.f__JobCategory_ID = ((long)(pkeys[0]));
			}
			
			public FK__JobCategory(Norrinex.ORMapper.Base.OdbDataProvider _provider, System.DBNull _null) : 
					base(_provider, _null)
			{
			}
			
			/// <summary>
			/// The other key is cast to FK__JobCategory, so a key of another type would throw here;
			/// equality and hash use only the category number.
			/// </summary>
			protected override bool KeysEqual(Norrinex.ORMapper.Base.ObKey key)
			{
				return (this.f__JobCategory_ID == ((FK__JobCategory)(key)).f__JobCategory_ID);
			}
			
			protected override int KeysHash()
			{
				return this.f__JobCategory_ID.GetHashCode();
			}
			
			public override object[] Keys()
			{
				return new object[] {
						this.f__JobCategory_ID};
			}
		}
	}
	
}
