/*
 * Maps one row of the sf_Polls_AnswerData table to an object that keeps each column twice: a
 * current value and a copy of the last committed value. Loading fills both copies through
 * LoadDSData, then EndLoadClass supplies the returned view. Saving passes both copies for every
 * column. Leaving a transaction either restores the committed copies or makes the current values
 * the new committed copies. The Question link is resolved lazily from QuestionID and is cleared
 * whenever that ID changes, is reloaded or is undone.
 */
using System;
using Norrinex.ORMapper.Base;

namespace Telerik.Polls
{
	#region Telerik.Polls.Answer
	/// <summary>
	/// Represents an Answer object in the Polls database.
	/// </summary>
	[DataSource()]
	[NObject(TableName="sf_Polls_AnswerData")]	
	public class Answer: IOdbClass, IOdbView
	{
		public Answer()
		{
			OdbClassHelper.ContructClass(this);
		}

		// attributes
		
		private Guid _fld__ID;
		/// <summary>
		/// Each _fld__ field holds the current value and its _org__ partner holds the committed
		/// one: nn_committed copies current into original, and nn_undo copies original back into
		/// current.
		/// </summary>
		private Guid _org__ID;
		/// <summary>
		/// Gets or sets the value of the Id column of the sf_Polls_AnswerData table of the Polls database.
		/// </summary>
		#region ID
		[NControlProperty(NControlPropertyTypes.ObjectID)]
		[GuidValue(AutoGenGUID=true)]
        public virtual Guid ID
        {
            get { return _fld__ID; }
            set
            {
				// ID is checked with CheckCPAssign, unlike the CheckAssign used by the other
				// columns, because it is the ObjectID property that GetPrimaryKey reads.
				OdbClassHelper.CheckCPAssign(this, "ID", _fld__ID, value);
                _fld__ID = value;
            }
        }
		#endregion
		private string _fld__Text;
		private string _org__Text;
		/// <summary>
		/// Gets or sets the value of the Text column of the sf_Polls_AnswerData table of the Polls database.
		/// </summary>
		#region Text
		[StringValue(Length=200)]
        public virtual string Text
        {
            get { return _fld__Text; }
            set
            {
				// Length is not checked here; nn_verifyData enforces the 200-character limit at
				// BeginCommit, so a longer value is held until commit throws LengthException.
				OdbClassHelper.CheckAssign(this, "Text", _fld__Text, value);
                _fld__Text = value;
            }
        }
		#endregion
		private int _fld__SortOrder;
		private int _org__SortOrder;
		/// <summary>
		/// Gets or sets the value of the SortOrder column of the sf_Polls_AnswerData table of the Polls database.
		/// </summary>
		#region SortOrder
		[IntegerValue()]
        public virtual int SortOrder
        {
            get { return _fld__SortOrder; }
            set
            {
				OdbClassHelper.CheckAssign(this, "SortOrder", _fld__SortOrder, value);
                _fld__SortOrder = value;
            }
        }
		#endregion
		private int _fld__VoteCount;
		private int _org__VoteCount;
		/// <summary>
		/// Gets or sets the value of the VoteCount column of the sf_Polls_AnswerData table of the Polls database.
		/// </summary>
		#region VoteCount
		[IntegerValue()]
        public virtual int VoteCount
        {
            get { return _fld__VoteCount; }
            set
            {
				OdbClassHelper.CheckAssign(this, "VoteCount", _fld__VoteCount, value);
                _fld__VoteCount = value;
            }
        }
		#endregion
		private int _fld__ChartColor;
		private int _org__ChartColor;
		/// <summary>
		/// Gets or sets the value of the ChartColor column of the sf_Polls_AnswerData table of the Polls database.
		/// </summary>
		#region ChartColor
		[IntegerValue()]
        public virtual int ChartColor
        {
            get { return _fld__ChartColor; }
            set
            {
				OdbClassHelper.CheckAssign(this, "ChartColor", _fld__ChartColor, value);
                _fld__ChartColor = value;
            }
        }
		#endregion
		private Guid _fld__QuestionID;
		private Guid _org__QuestionID;
		/// <summary>
		/// Gets or sets the value of the QuestionID column of the sf_Polls_AnswerData table of the Polls database.
		/// </summary>
		#region QuestionID
		[GuidValue()]
        public virtual Guid QuestionID
        {
            get { return _fld__QuestionID; }
            set
            {
				OdbClassHelper.CheckAssign(this, "QuestionID", _fld__QuestionID, value);
                _fld__QuestionID = value;
				// Clears the cached Question so the next get resolves against the new ID instead
				// of returning the old object; UpdateFK is then given the FK__Question key type.
				_fld__Question.Unresolve();
				OdbClassHelper.UpdateFK(this, typeof(FK__Question));
            }
        }
		#endregion
		private LinkToValue<Question> _fld__Question;
		/// <summary>
		/// Gets or sets the Question object linked through the QuestionID column.
		/// </summary>
		#region Question
		[LinkTo(LinkFields="QuestionID",Indexed=true)]
		public virtual Question Question
		{
			get
			{
				// An empty Guid means no linked question, so ResolveNull is used and no key is
				// built; for example, QuestionID == Guid.Empty never reaches Question.PrimaryKey.
				if (_fld__QuestionID == default(Guid))
				{
					_fld__Question.ResolveNull();

				}
				else
				{
					// The key is built from this object's provider and the current QuestionID, so
					// the lookup goes through the same provider this answer was loaded or created
					// with.
					_fld__Question.Resolve(new Question.PrimaryKey(((IOdbView)this).Provider, _fld__QuestionID), this);
				}
				return _fld__Question.Value;
			}
			set
			{
				// Assigning Question goes through the QuestionID setter, so the link is cleared
				// and the FK updated the same way as a direct ID assignment; null sets QuestionID
				// to Guid.Empty.
				OdbClassHelper.CheckLinkAssign(this, "Question", _fld__Question, value);
				if (value == null)
				{
					QuestionID = default(Guid);
				}
				else
				{
					// Takes only the first key value and casts it to Guid, so the assigned
					// object's primary key must have a Guid as its first value.
					object[] keys = ((IOdbClass)value).GetPrimaryKey().Keys();
					QuestionID = (Guid)keys[0];
				}
			}
		}
		#endregion
		
		#region IOdbView Members
		
		OdbDataProvider IOdbView.Provider { get {return nn_provider;}	}
		
		ObDataCache IOdbView.Cache { get {return nn_cache;}	}
		
		OdbObjectStates IOdbClass.CurrentState { get {return nn_state;}	}
		
		Transaction IOdbClass.CurrentTransaction { get {return nn_transaction;}	}
		
		/// <summary>
		/// Within this class these four fields are assigned only through ref arguments to
		/// OdbClassHelper, during load, create, attach, join, leave, delete and undelete.
		/// </summary>
		OdbDataProvider	nn_provider;
		ObDataCache nn_cache;
		Transaction nn_transaction;			
		OdbObjectStates	nn_state;			
		
		/// <summary>
		/// The returned view comes from EndLoadClass rather than being this object directly, so
		/// callers must use the return value.
		/// </summary>
		IOdbView IOdbView.LoadDSData(OdbSerializationLoad serInfo)
		{
			OdbClassHelper.BeginLoadClass(this, serInfo);
			
			nn_LoadDSData(serInfo);

			return OdbClassHelper.EndLoadClass(this, serInfo, ref nn_state, ref nn_transaction, ref nn_provider, ref nn_cache);
		}
		
		protected virtual void nn_LoadDSData(OdbSerializationLoad serInfo)
		{
			// Each column is read twice: the false read fills the current field and the true read
			// fills the committed copy, so a loaded object keeps pending changes apart from the
			// stored state.
			_fld__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", false));
			_org__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", true));
			_fld__Text = (string)serInfo.GetValue("Text", false);
			_org__Text = (string)serInfo.GetValue("Text", true);
			_fld__SortOrder = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("SortOrder", false));
			_org__SortOrder = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("SortOrder", true));
			_fld__VoteCount = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("VoteCount", false));
			_org__VoteCount = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("VoteCount", true));
			_fld__ChartColor = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("ChartColor", false));
			_org__ChartColor = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("ChartColor", true));
			_fld__QuestionID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("QuestionID", false));
			_org__QuestionID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("QuestionID", true));
			// Forgets any Question resolved before the reload so the link follows the freshly
			// loaded QuestionID.
			_fld__Question.Unresolve();
		}
		
		void IOdbView.LoadedDSData(GroupLoader loader)
		{
			nn_LoadedDSData(loader);
		}
		
		protected virtual void nn_LoadedDSData(GroupLoader loader)
		{
			// Preloads the Question only when the group loader reports a group load, which avoids
			// one lookup per answer later.
			if (LinkToAttribute.LoadedInGroup(loader, null)) 
			{ 
				LinkToAttribute.PreloadLink(this.Question);
			}
		}
		
		void IOdbView.SaveDSData(OdbSerializationSave serInfo)
		{
			OdbClassHelper.SaveClass(this, serInfo);

			// Each SetValue receives both the current and the committed value, so the save side
			// can compare them.
			nn_SaveDSData(serInfo);
		}
		
		protected virtual void nn_SaveDSData(OdbSerializationSave serInfo)
		{
			serInfo.SetValue("ID", this, GuidValueAttribute.ValueToDS(_fld__ID), GuidValueAttribute.ValueToDS(_org__ID), typeof(Guid));
			serInfo.SetValue("Text", this, _fld__Text, _org__Text, typeof(string));
			serInfo.SetValue("SortOrder", this, IntegerValueAttribute.ValueToDS(_fld__SortOrder), IntegerValueAttribute.ValueToDS(_org__SortOrder), typeof(int));
			serInfo.SetValue("VoteCount", this, IntegerValueAttribute.ValueToDS(_fld__VoteCount), IntegerValueAttribute.ValueToDS(_org__VoteCount), typeof(int));
			serInfo.SetValue("ChartColor", this, IntegerValueAttribute.ValueToDS(_fld__ChartColor), IntegerValueAttribute.ValueToDS(_org__ChartColor), typeof(int));
			serInfo.SetValue("QuestionID", this, GuidValueAttribute.ValueToDS(_fld__QuestionID), GuidValueAttribute.ValueToDS(_org__QuestionID), typeof(Guid));
		}
		
		ObKey IOdbClass.GetPrimaryKey()
		{
			// A new object has an empty ID until Create assigns one, so its key is built with
			// DBNull instead of Guid.Empty.
			if (_fld__ID == default(Guid))
			{
				return new PrimaryKey(nn_provider, DBNull.Value);
			}
			else
			{
				return new PrimaryKey(nn_provider, _fld__ID);
			}
		}
		
		ObKey IOdbClass.GetForeignKey(int index)
		{
			return nn_GetForeignKey(index);
		}
		
		ObKey IOdbClass.GetForeignKey(System.Type keyType)
		{
			return nn_GetForeignKey(keyType);
		}
		
		protected virtual ObKey nn_GetForeignKey(int index)
		{
			// Index 0 is the only foreign key this class has; any other index returns null.
			if (index == 0) // Question FK
			{
				if (_fld__QuestionID == default(Guid))
				{
					return new FK__Question(((IOdbView)this).Provider, DBNull.Value);
				}
				else
				{
					return new FK__Question(((IOdbView)this).Provider, _fld__QuestionID);
				}
			}
			return null;
		}
		
		protected virtual ObKey nn_GetForeignKey(System.Type keyType)
		{
			// Same lookup as the index overload, keyed by type; any type other than FK__Question
			// returns null.
			if (keyType == typeof(FK__Question))
			{
				if (_fld__QuestionID == default(Guid))
				{
					return new FK__Question(((IOdbView)this).Provider, DBNull.Value);
				}
				else
				{
					return new FK__Question(((IOdbView)this).Provider, _fld__QuestionID);
				}
			}
			return null;
		}
		
		void IOdbClass.Join(Transaction tran)
		{
			OdbClassHelper.JoinTransaction(this, tran, ref nn_transaction, ref nn_state);
		}

		void IOdbClass.Leave(Transaction tran, bool undo)
		{
			// The helper updates transaction and state first; then the fields are either rolled
			// back or snapshotted.
			OdbClassHelper.LeaveTransaction(this, tran, undo, ref nn_transaction, ref nn_state);
   
			if (undo)
			{
				// Backup Undo
				nn_undo();
			}
			else
			{
				// Backup committed
				nn_committed();
			}
		}
		
		/// <summary>
		/// For example, Text committed as "A" and then set to "B" becomes "A" again after Leave
		/// with undo; Question is cleared because QuestionID may have changed.
		/// </summary>
		protected virtual void nn_undo()
		{
			_fld__ID = _org__ID;
			_fld__Text = _org__Text;
			_fld__SortOrder = _org__SortOrder;
			_fld__VoteCount = _org__VoteCount;
			_fld__ChartColor = _org__ChartColor;
			_fld__QuestionID = _org__QuestionID;
			_fld__Question.Unresolve();
		}
		
		protected virtual void nn_committed()
		{
			_org__ID = _fld__ID;
			_org__Text = _fld__Text;
			_org__SortOrder = _fld__SortOrder;
			_org__VoteCount = _fld__VoteCount;
			_org__ChartColor = _fld__ChartColor;
			_org__QuestionID = _fld__QuestionID;
		}
		
		void IOdbClass.BeginCommit()
		{
			OdbClassHelper.VerifyClass(this);

			nn_verifyData();
		}
		
		protected virtual void nn_verifyData()
		{
			// A null Text passes; a length of 200 passes, and 201 throws LengthException("Text",
			// 200).
			if (Text != null)
			{
				if (Text.Length > 200)
					throw new LengthException("Text", 200);
			}
		}
		
		public virtual void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache)
		{

			// Keeps an ID the caller set and only generates one when it is still empty.
			if (_fld__ID == default(Guid))
			{
				_fld__ID = Guid.NewGuid();
			}
			// Snapshots the initial values as committed before registration, so a later undo
			// returns to them rather than to empty fields.
			nn_committed();
			
			OdbClassHelper.CreateClass(this, tran, provider, cache, ref nn_state, 
			                          ref nn_provider, ref nn_cache);

		}
		
		public virtual void Delete()
		{
			// Only the object state changes here; no field values are touched.
			OdbClassHelper.DeleteClass(this, ref nn_state);
		}
		
		void IOdbClass.Undelete()
		{
			OdbClassHelper.UndeleteClass(this, ref nn_state);
		}
		
		void IOdbView.Attach(OdbDataProvider provider, ObDataCache cache)
		{
			OdbClassHelper.AttachProvider(this, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
		}
		#endregion
		
		/// <summary>
		/// Foreign-key value for QuestionID; equality and hash depend only on that Guid, and
		/// KeysEqual expects the other key to be an FK__Question.
		/// </summary>
		public class FK__Question: ObKey
		{
			private Guid f__QuestionID;

			/// <summary>Constructor for constructing keys by providing column values</summary>
			public FK__Question(OdbDataProvider _provider, Guid p__QuestionID) : base(_provider)
			{
				f__QuestionID = p__QuestionID;
			}
			
			/// <summary>Copy constructor required when comparing two keys</summary>
			public FK__Question(ObKey key) : base(key)
			{
				Object [] values = key.Keys();
				// Takes only the first value of the source key, matching the single column this
				// key holds.
				f__QuestionID = (Guid)values[0];
			}
			
			/// <summary>Constructor required for building a null object in case of input parameter of query building</summary>
			public FK__Question(OdbDataProvider _provider, DBNull _null):base(_provider, _null)
			{
			}

			protected override bool KeysEqual(ObKey key)
			{
				return f__QuestionID == ((FK__Question)key).f__QuestionID;
			}
	  
			protected override int KeysHash()
			{
				return f__QuestionID.GetHashCode();
			}

			public override Object [] Keys()
			{
				Object [] values = new Object [1];
				values[0] = f__QuestionID;
				return values;
			}
		}
		
		/// <summary>
		/// Primary-key value for ID, built the same way as FK__Question but over the ID column;
		/// KeysEqual expects another PrimaryKey.
		/// </summary>
		public class PrimaryKey : ObKey
		{
			private Guid f__ID;

			/// <summary>Constructor for constructing keys by providing column values</summary>
			public PrimaryKey(OdbDataProvider _provider, Guid p__ID) : base(_provider)
			{
				f__ID = p__ID;
			}

			/// <summary>Copy constructor required when comparing two keys</summary>
			public PrimaryKey(ObKey key) : base(key)
			{
				Object [] values = key.Keys();
				f__ID = (Guid)values[0];
			}
			
			/// <summary>Constructor required for building a null object in case of input parameter of query building</summary>
			public PrimaryKey(OdbDataProvider _provider, DBNull _null):base(_provider, _null)
			{
			}

			protected override bool KeysEqual(ObKey key)
			{
				return f__ID == ((PrimaryKey)key).f__ID;
			}
	  
			protected override int KeysHash()
			{
				return f__ID.GetHashCode();
			}

			public override Object [] Keys()
			{
				Object [] values = new Object [1];
				values[0] = f__ID;
				return values;
			}
		}
	}
	#endregion
}
