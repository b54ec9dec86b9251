namespace Telerik.Workflow
{
	using System;
	using System.CodeDom.Compiler;
	using Norrinex.ORMapper.Base;


	[NObject(TableName = "sf_Activity")]
	[DataSource()]
	public class PersistedActivity: IOdbClass, IOdbView
	{

		private Guid _fld__ID;
		private Guid _org__ID;
		private Guid _fld__Parent_ID;
		private Guid _org__Parent_ID;
		private LinkToValue<PersistedActivity> _fld__Parent;

		private PersistedActivity.Relation__Activities _fld__Activities;

		private String _fld__Name;
		private String _org__Name;
		private String _fld__Type;
		private String _org__Type;
		private byte[] _fld__Properties;
		private byte[] _org__Properties;
		private ActivityExecutionStatus _fld__StatusImpl;
		private ActivityExecutionStatus _org__StatusImpl;
		private Int16 _fld__Ordinal;
		private Int16 _org__Ordinal;
		
		private OdbDataProvider nn_provider;
		private ObDataCache nn_cache;
		private Transaction nn_transaction;
		private OdbObjectStates nn_state;

        public ActivityExecutionStatus Status
        {
            get { return StatusImpl; }
            set
            {
                if (((IOdbClass)this).CurrentTransaction == null)
                {
                    Transaction tran = new Transaction();
                    tran.Join(this);
                    StatusImpl = value;
                    tran.Commit();
                }
                else
                    StatusImpl = value;
            }
        }

        // Constructor
		[GeneratedCode("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		public PersistedActivity()
		{
			OdbClassHelper.ContructClass(this);
		}

		// ID - (PK)
		[NControlProperty(NControlPropertyTypes.Key)]
		[GuidValue(AutoGenGUID = true)]
		public virtual Guid ID
		{
			get
			{
				return _fld__ID;
			}
			set
			{
				OdbClassHelper.CheckCPAssign(this, "ID", _fld__ID, value);
				_fld__ID = value;
			}
		}

		[GuidValue]
		public virtual Guid Parent_ID
		{
			get
			{
				return _fld__Parent_ID;
			}
			set
			{
				OdbClassHelper.CheckAssign(this, "Parent_ID", _fld__Parent_ID, value);
				_fld__Parent_ID = value;
				_fld__Parent.Unresolve();
				OdbClassHelper.UpdateFK(this, typeof(FK__Parent));
			}
		}

		// Parent - A lazy-loaded link to the parent
		[LinkTo(LinkFields = "Parent_ID", Indexed = true)]
		public virtual PersistedActivity Parent
		{
			get
			{
				if (_fld__Parent_ID == new Guid())
				{
					_fld__Parent.ResolveNull();
				}
				else
				{
					_fld__Parent.Resolve(new PrimaryKey(((IOdbView)this).Provider, _fld__Parent_ID),this);
				}
				return _fld__Parent.Value;
			}
			set
			{
				OdbClassHelper.CheckLinkAssign(this, "Parent", _fld__Parent, value);
				if (value == null)
				{
					Parent_ID = new Guid();
				}
				else
				{
					object[] nn_key = ((IOdbClass)value).GetPrimaryKey().Keys();
					Parent_ID = (Guid)nn_key[0];
				}
			}

		}

		// Activities - Transient = True
		[RelationTo(Transient=true, ChildLinkProperty="Parent")]
		public virtual PersistedActivity.Relation__Activities Activities
		{
			get
			{
				if (_fld__Activities == null)
				{
					_fld__Activities =  new Relation__Activities(this, "Parent", false);
				}
				_fld__Activities.DoAutoRefresh(new FK__Parent(((IOdbClass)this).GetPrimaryKey()));
				return _fld__Activities;
			}
		}

		[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		public virtual PersistedActivity.Relation__Activities Activities_static
		{
			get
			{
				if (_fld__Activities == null)
				{
					_fld__Activities =  new Relation__Activities(this, "Parent", false);
				}
				return _fld__Activities;
			}
		}

		[StringValue(Length = 50)]
		public virtual String Name
		{
			get
			{
				return _fld__Name;
			}
			set
			{
				OdbClassHelper.CheckAssign(this, "Name", _fld__Name, value);
				_fld__Name = value;
			}
		}

		[Index("Activity_Type_idx")]
		[StringValue(Length = 256)]
		public virtual String Type
		{
			get
			{
				return _fld__Type;
			}
			set
			{
				OdbClassHelper.CheckAssign(this, "Type", _fld__Type, value);
				_fld__Type = value;
			}
		}

		[BinaryValue()]
		public virtual byte[] Properties
		{
			get
			{
				return _fld__Properties;
			}
			set
			{
				OdbClassHelper.CheckAssign(this, "Properties", _fld__Properties, value);
				_fld__Properties = value;
			}
		}

		[EnumValue(FieldName="Status")]
		private ActivityExecutionStatus StatusImpl
		{
			get
			{
				return _fld__StatusImpl;
			}
			set
			{
				OdbClassHelper.CheckAssign(this, "StatusImpl", _fld__StatusImpl, value);
				_fld__StatusImpl = value;
			}
		}

		[ShortValue()]
		public virtual Int16 Ordinal
		{
			get
			{
				return _fld__Ordinal;
			}
			set
			{
				OdbClassHelper.CheckAssign(this, "Ordinal", _fld__Ordinal, value);
				_fld__Ordinal = value;
			}
		}

		[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		OdbDataProvider IOdbView.Provider
		{
			get
			{
				return nn_provider;
			}
		}

		[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		ObDataCache IOdbView.Cache
		{
			get
			{
				return nn_cache;
			}
		}

		[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		OdbObjectStates IOdbClass.CurrentState
		{
			get
			{
				return nn_state;
			}
		}

		[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		Transaction IOdbClass.CurrentTransaction
		{
			get
			{
				return nn_transaction;
			}
		}

		[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		IOdbView IOdbView.LoadDSData(OdbSerializationLoad serInfo)
		{
			OdbClassHelper.BeginLoadClass(this, serInfo);
			nn_LoadDSData(serInfo);
			return OdbClassHelper.EndLoadClass(this, serInfo, ref nn_state, ref nn_transaction, ref nn_provider, ref nn_cache);
		}

		[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		protected virtual void nn_LoadDSData(OdbSerializationLoad serInfo)
		{
			_fld__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", false));
			_org__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", true));
			_fld__Parent_ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("Parent_ID", false));
			_org__Parent_ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("Parent_ID", true));
			_fld__Parent.Unresolve();
			_fld__Activities = new Relation__Activities(this, "Parent", false);
			_fld__Name = (String)serInfo.GetValue("Name", false);
			_org__Name = (String)serInfo.GetValue("Name", true);
			_fld__Type = (String)serInfo.GetValue("Type", false);
			_org__Type = (String)serInfo.GetValue("Type", true);
			_fld__Properties = (byte[])serInfo.GetValue("Properties", false);
			_org__Properties = (byte[])serInfo.GetValue("Properties", true);
			_fld__StatusImpl = (ActivityExecutionStatus)(byte)EnumValueAttribute.ValueFromDS(serInfo.GetValue("Status", false));
			_org__StatusImpl = (ActivityExecutionStatus)(byte)EnumValueAttribute.ValueFromDS(serInfo.GetValue("Status", true));
			_fld__Ordinal = ShortValueAttribute.ValueFromDS(serInfo.GetValue("Ordinal", false));
			_org__Ordinal = ShortValueAttribute.ValueFromDS(serInfo.GetValue("Ordinal", true));
		}

		[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		void IOdbView.LoadedDSData(GroupLoader loader)
		{
			nn_LoadedDSData(loader);
		}

		[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		protected virtual void nn_LoadedDSData(GroupLoader loader)
		{
			if (LinkToAttribute.LoadedInGroup(loader, null))
			{
				LinkToAttribute.PreloadLink(Parent);
			}
			Activities_static.LoadRelation2(loader, new FK__Parent(((IOdbClass)this).GetPrimaryKey()), null);
		}

		[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		void IOdbView.SaveDSData(OdbSerializationSave serInfo)
		{
			OdbClassHelper.SaveClass(this, serInfo);
			nn_SaveDSData(serInfo);
		}

		[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		protected virtual void nn_SaveDSData(OdbSerializationSave serInfo)
		{
			serInfo.SetValue("ID", this, GuidValueAttribute.ValueToDS(_fld__ID), GuidValueAttribute.ValueToDS(_org__ID), typeof(Guid));
			serInfo.SetValue("Parent_ID", this, GuidValueAttribute.ValueToDS(_fld__Parent_ID), GuidValueAttribute.ValueToDS(_org__Parent_ID), typeof(Guid));
			serInfo.SetValue("Name", this, _fld__Name, _org__Name, typeof(String));
			serInfo.SetValue("Type", this, _fld__Type, _org__Type, typeof(String));
			serInfo.SetValue("Properties", this, _fld__Properties, _org__Properties, typeof(byte[]));
			serInfo.SetValue("Status", this, (int)(byte)_fld__StatusImpl, (int)(byte)_org__StatusImpl, typeof(int));
			serInfo.SetValue("Ordinal", this, ShortValueAttribute.ValueToDS(_fld__Ordinal), ShortValueAttribute.ValueToDS(_org__Ordinal), typeof(Int16));
		}

		[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		ObKey IOdbClass.GetPrimaryKey()
		{
			if (_fld__ID == new Guid())
			{
				return new PrimaryKey(nn_provider, DBNull.Value);
			}
			return new PrimaryKey(nn_provider, _fld__ID);
		}

		[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		ObKey IOdbClass.GetForeignKey(int index)
		{
			return nn_GetForeignKey(index);
		}

		[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		ObKey IOdbClass.GetForeignKey(Type keyType)
		{
			return nn_GetForeignKey(keyType);
		}

		[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		protected virtual ObKey nn_GetForeignKey(int index)
		{
			if (index == 0)
			{
				if (_fld__Parent_ID == new Guid())
				{
					return new FK__Parent(((IOdbView)this).Provider, DBNull.Value);
				}
				return new FK__Parent(((IOdbView)this).Provider, _fld__Parent_ID);
			}
			return null;
		}

		[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		protected virtual ObKey nn_GetForeignKey(Type keyType)
		{
			if (keyType == typeof(FK__Parent))
			{
				if (_fld__Parent_ID == new Guid())
				{
					return new FK__Parent(((IOdbView)this).Provider, DBNull.Value);
				}
				return new FK__Parent(((IOdbView)this).Provider, _fld__Parent_ID);
			}
			return null;
		}

		[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		void IOdbClass.Join(Transaction tran)
		{
			OdbClassHelper.JoinTransaction(this, tran, ref nn_transaction, ref nn_state);
		}

		[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		void IOdbClass.Leave(Transaction tran, Boolean undo)
		{
			OdbClassHelper.LeaveTransaction(this, tran, undo, ref nn_transaction, ref nn_state);
			if (undo)
			{
				nn_undo();
			}
			else
			{
				nn_committed();
			}
		}

		[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		protected virtual void nn_undo()
		{
			_fld__ID = _org__ID;
			_fld__Parent_ID = _org__Parent_ID;
			_fld__Parent.Unresolve();
			_fld__Name = _org__Name;
			_fld__Type = _org__Type;
			_fld__Properties = _org__Properties;
			_fld__StatusImpl = _org__StatusImpl;
			_fld__Ordinal = _org__Ordinal;
		}

		[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		protected virtual void nn_committed()
		{
			_org__ID = _fld__ID;
			_org__Parent_ID = _fld__Parent_ID;
			_org__Name = _fld__Name;
			_org__Type = _fld__Type;
			_org__Properties = _fld__Properties;
			_org__StatusImpl = _fld__StatusImpl;
			_org__Ordinal = _fld__Ordinal;
		}

		[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		void IOdbClass.BeginCommit()
		{
			OdbClassHelper.VerifyClass(this);
			nn_verifyData();
		}

		[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		protected virtual void nn_verifyData()
		{
			if (Name != null)
			{
				if (Name.Length>50)
				{
					throw new LengthException("Name", 50);
				}
			}
			if (Type != null)
			{
				if (Type.Length>256)
				{
					throw new LengthException("Type", 256);
				}
			}
		}

		[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		public virtual void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache)
		{
			if (_fld__ID == new Guid())
			{
				_fld__ID = Guid.NewGuid();
			}
			nn_committed();
			OdbClassHelper.CreateClass(this, tran, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
		}

		[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		public virtual void Delete()
		{
			OdbClassHelper.DeleteClass(this, ref nn_state);
		}

		[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		void IOdbClass.Undelete()
		{
			OdbClassHelper.UndeleteClass(this, ref nn_state);
		}

		[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		void IOdbView.Attach(OdbDataProvider provider, ObDataCache cache)
		{
			OdbClassHelper.AttachProvider(this, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
		}

		[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		public class FK__Parent: ObKey
		{
			private Guid f__Parent_ID;
			[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
			public FK__Parent(OdbDataProvider _provider, Guid p__Parent_ID): 
					base(_provider)
			{
				f__Parent_ID = p__Parent_ID;
			}

			[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
			public FK__Parent(ObKey key): 
					base(key)
			{
				object[] nn_key = key.Keys();
				f__Parent_ID = (Guid)nn_key[0];
			}

			[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
			public FK__Parent(OdbDataProvider _provider, DBNull _null): 
					base(_provider, _null)
			{
			}

			[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
			protected override bool KeysEqual(ObKey key)
			{
				return f__Parent_ID==((FK__Parent)key).f__Parent_ID;
			}

			[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
			protected override int KeysHash()
			{
				return f__Parent_ID.GetHashCode();
			}

			[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
			public override object[] Keys()
			{
				return new object[] {f__Parent_ID};
			}
		}

		[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		public class Relation__Activities : Relation<PersistedActivity>
        {
            [GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
			public Relation__Activities(IOdbClass parent, String linkProperty, Boolean fLoaded): 
					base(parent, linkProperty, fLoaded)
			{
			}

        }

		[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
		public class PrimaryKey: ObKey
		{
			private Guid f__ID;
			[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
			public PrimaryKey(OdbDataProvider _provider, Guid p__ID): 
					base(_provider)
			{
				f__ID = p__ID;
			}

			[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
			public PrimaryKey(ObKey key): 
					base(key)
			{
				object[] nn_key = key.Keys();
				f__ID = (Guid)nn_key[0];
			}

			[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
			public PrimaryKey(OdbDataProvider _provider, DBNull _null): 
					base(_provider, _null)
			{
			}

			[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
			protected override bool KeysEqual(ObKey key)
			{
				return f__ID==((PrimaryKey)key).f__ID;
			}

			[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
			protected override int KeysHash()
			{
				return f__ID.GetHashCode();
			}

			[GeneratedCodeAttribute("Norrinex.ORMapper Object Modeling Tool", "3.1.0213.43")]
			public override object[] Keys()
			{
				return new object[] {f__ID};
			}
		}

	}

}
