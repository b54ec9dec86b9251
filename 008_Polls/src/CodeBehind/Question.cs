/*
 * Maps a poll question to the sf_Polls_QuestionData table through the ORM, with a current and an
 * original copy of each scalar field. It holds a lazily resolved link to its Poll through PollID,
 * and a one-to-many Answers relation keyed by the question's ID. The ORM drives it through the
 * IOdb interfaces: LoadDSData fills the fields, SaveDSData writes both copies back, Join and Leave
 * attach it to a Transaction, and leaving either undoes edits or accepts them. The event hooks
 * pull each Answer into the question's transaction for edits, deletes and vote resets, and
 * VerifyObject deletes answers with empty text.
 */
namespace Telerik.Polls
{
	using System;
	using Norrinex.ORMapper.Base;

	[DataSource]
	[NObject(TableName = "sf_Polls_QuestionData")]
	public class Question : IOdbEventDelete, IOdbEventEdit, IOdbEventCreate, IOdbEventVerify, IOdbClass, IOdbView
	{
        /// <summary>
        /// Joins every answer to this question's current transaction, so the zeroed VoteCount is
        /// saved when that transaction commits. With no answers nothing happens; if the question is
        /// in no transaction, t is null and the first Join throws.
        /// </summary>
        public void ResetVotes()
        {
            Transaction t = ((IOdbClass)this).CurrentTransaction;
            foreach (Answer answer in this.Answers)
            {
                t.Join(answer);
                answer.VoteCount = 0;
            }
        }

        public void ResetVotes(bool commit)
        {
            // With commit, each answer is written through a fresh transaction instead of the
            // question's one; without it, this falls back to the transaction-bound overload.
            if (commit)
            {
                Transaction t = new Transaction();
                foreach (Answer answer in this.Answers)
                {
                    // The answer leaves its current transaction before joining t and rejoins it
                    // after t commits. That way t writes the zero, and the caller's transaction
                    // still tracks the answer afterwards.
                    Transaction tAns = ((IOdbClass)answer).CurrentTransaction;
                    if (tAns != null)
                        tAns.Leave(answer);
                    t.Join(answer);
                    answer.VoteCount = 0;
                    // The same transaction t is committed once per answer, inside the loop.
                    t.Commit();
                    if (tAns != null)
                        tAns.Join(answer);
                }
            }
            else
            {
                ResetVotes();
            }
        }

        /// <summary>
        /// Pulls each answer into the question's transaction before calling Delete on it, so the
        /// answer deletions go through the same transaction as the question.
        /// </summary>
        public void DeleteObject()
        {
            Transaction t = ((IOdbClass)this).CurrentTransaction;
            foreach (Answer answer in this.Answers)
            {
                t.Join(answer);
                answer.Delete();
            }
        }
        #region IOdbEvents Members

        public void EditObject()
        {
            // Do nothing.
        }

        #endregion

        #region IOdbEventEdit Members

        public void EditingObject(Transaction transaction)
        {
            // Answers.Count refreshes the shared relation on every loop test. The items are read
            // through Answers_static, which returns the same collection without refreshing.
            for (int i = 0; i < this.Answers.Count; ++i)
                transaction.Join(this.Answers_static[i]);
        }

        #endregion

        #region IOdbEventCreate Members

        public void CreateObject(OdbDataProvider provider)
        {
            Transaction t = ((IOdbClass)this).CurrentTransaction;
        }

        #endregion

        #region IOdbEventVerify Members

        public void VerifyObject()
        {
            // Refreshes explicitly, because Answers_static never auto-refreshes, then calls Delete
            // on every answer whose Text is null or empty.
            this.Answers_static.Refresh();
            foreach (Answer answer in this.Answers_static)
            {
                if (string.IsNullOrEmpty(answer.Text))
                {
                    answer.Delete();
                }
            }
        }

        #endregion


        #region Default Constructor
        public Question()
		{
			Norrinex.ORMapper.Base.OdbClassHelper.ContructClass(this);
		}
		#endregion

		#region Protected Fields
		/// <summary>
		/// Each _fld__ field holds the current value and its _org__ twin the last loaded or
		/// committed value. nn_undo copies _org__ into _fld__, nn_committed copies the other way,
		/// and nn_SaveDSData writes both.
		/// </summary>
		System.Guid _fld__ID;
		System.Guid _org__ID;
		string _fld__Text;
		string _org__Text;
		int _fld__SortOrder;
		int _org__SortOrder;
		Telerik.Polls.QuestionLayout _fld__Layout;
		Telerik.Polls.QuestionLayout _org__Layout;
		System.Guid _fld__PollID;
		System.Guid _org__PollID;
		/// <summary>
		/// Cached parent poll; it is unresolved on load, on undo and whenever PollID changes, so
		/// the next Poll read resolves it again.
		/// </summary>
		LinkToValue<Telerik.Polls.Poll> _fld__Poll;
		// One to Many Relations
		Relation__Answers _fld__Answers;
		#endregion

		#region Properties
		[GuidValue(AutoGenGUID = true)]
		[NControlProperty(NControlPropertyTypes.LookupTest)]
		public virtual System.Guid ID
		{
			get { return _fld__ID; }
			set
			{
				OdbClassHelper.CheckCPAssign(this, @"ID", _fld__ID, value);
				_fld__ID = value;
			}
		}
		[StringValue(Length = 200)]
		public virtual string Text
		{
			get { return _fld__Text; }
			set
			{
				OdbClassHelper.CheckAssign(this, @"Text", _fld__Text, value);
				_fld__Text = value;
			}
		}
		[IntegerValue]
		public virtual int SortOrder
		{
			get { return _fld__SortOrder; }
			set
			{
				OdbClassHelper.CheckAssign(this, @"SortOrder", _fld__SortOrder, value);
				_fld__SortOrder = value;
			}
		}
		[EnumValueAttribute]
		public virtual Telerik.Polls.QuestionLayout Layout
		{
			get { return _fld__Layout; }
			set
			{
				OdbClassHelper.CheckAssign(this, @"Layout", _fld__Layout, value);
				_fld__Layout = value;
			}
		}
		[GuidValue]
		public virtual System.Guid PollID
		{
			get { return _fld__PollID; }
			set
			{
				OdbClassHelper.CheckAssign(this, @"PollID", _fld__PollID, value);
				_fld__PollID = value;
				// Dropping the cached Poll makes the next get resolve the new id. UpdateFK then
				// reports that the FK__Poll key changed.
				_fld__Poll.Unresolve(); // Foreign Key property is updated
				OdbClassHelper.UpdateFK(this, typeof(Telerik.Polls.Question.FK__Poll));
			}
		}
		#endregion

		#region Virtual Methods for Properties
		[LinkTo(LinkFields="PollID", Indexed=true)]
		public virtual Telerik.Polls.Poll Poll
		{
			get
			{
				// An empty PollID counts as a null foreign key and is not looked up. Otherwise the
				// poll is resolved by a PrimaryKey built from this object's provider and PollID.
				if (_fld__PollID == System.Guid.Empty)
					_fld__Poll.ResolveNull(); // do not resolve NULL foreign key
				else
					_fld__Poll.Resolve(new Telerik.Polls.Poll.PrimaryKey(((IOdbView)this).Provider, _fld__PollID), this);
				return _fld__Poll.Value;
			}
			set
			{
				OdbClassHelper.CheckLinkAssign(this, @"Poll", _fld__Poll, value);
				// Assigning null clears PollID to Guid.Empty. Otherwise the first value of the
				// poll's primary key, cast to Guid, becomes PollID, so the PollID setter's checks
				// and unresolve also run.
				if (value == null)
					PollID = System.Guid.Empty;
				else
				{
					Object[] __fkValuesPoll = ((IOdbClass)value).GetPrimaryKey().Keys();
					PollID = (System.Guid)__fkValuesPoll[0];
				}
			}
		}
		/// <summary>
		/// Both accessors create the relation lazily and share one object. Answers also
		/// auto-refreshes it against FK__Question built from this question's primary key on every
		/// read.
		/// </summary>
		[RelationTo(Transient=true, ChildLinkProperty="Question")]
		public virtual Relation__Answers Answers
		{
			get
			{
				if (_fld__Answers == null)
					_fld__Answers = new Relation__Answers(this, @"Question", false);
				_fld__Answers.DoAutoRefresh(new Telerik.Polls.Answer.FK__Question(((IOdbClass)this).GetPrimaryKey()));
				return _fld__Answers;
			}
		}
		public virtual Relation__Answers Answers_static
		{
			get
			{
				if (_fld__Answers == null)
					_fld__Answers = new Relation__Answers(this, @"Question", false);
				return _fld__Answers;
			}
		}
		#endregion

		// Exposed Implicit Interface
		#region IOdbView Exposed Properties
		OdbDataProvider IOdbView.Provider { get { return nn_provider; } }
		ObDataCache IOdbView.Cache { get { return nn_cache; } }
		#endregion

		#region IOdbClass Exposed Properties
		OdbObjectStates IOdbClass.CurrentState { get { return nn_state; } }
		Transaction IOdbClass.CurrentTransaction { get { return nn_transaction; } }
		#endregion

		// Implicit Interface
		#region IOdbView Members
		IOdbView IOdbView.LoadDSData(OdbSerializationLoad serInfo)
		{
			// BeginLoadClass runs before the field values are read. EndLoadClass then sets state,
			// transaction, provider and cache through the refs and returns the view.
			OdbClassHelper.BeginLoadClass(this, serInfo);
			nn_LoadDSData(serInfo);
			return OdbClassHelper.EndLoadClass(this, serInfo, ref nn_state, ref nn_transaction, ref nn_provider, ref nn_cache);
		}

		protected virtual void nn_LoadDSData(OdbSerializationLoad serInfo)
		{
			// Each column is read twice: false gives the current value, true the original one.
			_fld__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue(@"ID", false));
			_org__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue(@"ID", true));
			_fld__Text = (string)serInfo.GetValue(@"Text", false);
			_org__Text = (string)serInfo.GetValue(@"Text", true);
			_fld__SortOrder = IntegerValueAttribute.ValueFromDS(serInfo.GetValue(@"SortOrder", false));
			_org__SortOrder = IntegerValueAttribute.ValueFromDS(serInfo.GetValue(@"SortOrder", true));
			_fld__Layout = (Telerik.Polls.QuestionLayout)EnumValueAttribute.ValueFromDS(serInfo.GetValue(@"Layout", false));
			_org__Layout = (Telerik.Polls.QuestionLayout)EnumValueAttribute.ValueFromDS(serInfo.GetValue(@"Layout", true));
			_fld__PollID = GuidValueAttribute.ValueFromDS(serInfo.GetValue(@"PollID", false));
			_org__PollID = GuidValueAttribute.ValueFromDS(serInfo.GetValue(@"PollID", true));
			_fld__Poll.Unresolve();
			// A fresh, not-yet-loaded Answers relation replaces any earlier one, so stale answers
			// are not kept across a reload.
			_fld__Answers = new Relation__Answers(this, @"Question", false);
		}

		void IOdbView.LoadedDSData(GroupLoader loader)
		{
			nn_LoadedDSData(loader);
		}

		/// <summary>
		/// After a group load, the Poll link is preloaded if the loader reports links loaded in the
		/// group. The Answers relation is then filled from the loader by this question's key.
		/// </summary>
		protected virtual void nn_LoadedDSData(GroupLoader loader)
		{
			// Link Properties
			if (LinkToAttribute.LoadedInGroup(loader, null))
			{
				LinkToAttribute.PreloadLink(this.Poll);
			}
			// Relation Properties
			Answers_static.LoadRelation2(loader, new Telerik.Polls.Answer.FK__Question(((IOdbClass)this).GetPrimaryKey()), null);
		}

		void IOdbView.SaveDSData(OdbSerializationSave serInfo)
		{
			OdbClassHelper.SaveClass(this, serInfo);
			nn_SaveDSData(serInfo);
		}

		protected virtual void nn_SaveDSData(OdbSerializationSave serInfo)
		{
			serInfo.SetValue(@"ID", this, GuidValueAttribute.ValueToDS(_fld__ID), GuidValueAttribute.ValueToDS(_org__ID), typeof(System.Guid));
			serInfo.SetValue(@"Text", this, _fld__Text, _org__Text, typeof(string));
			serInfo.SetValue(@"SortOrder", this, IntegerValueAttribute.ValueToDS(_fld__SortOrder), IntegerValueAttribute.ValueToDS(_org__SortOrder), typeof(int));
			// Layout is written as int in both copies, matching the enum cast applied on load.
			serInfo.SetValue(@"Layout", this, (int)_fld__Layout, (int)_org__Layout, typeof(int));
			serInfo.SetValue(@"PollID", this, GuidValueAttribute.ValueToDS(_fld__PollID), GuidValueAttribute.ValueToDS(_org__PollID), typeof(System.Guid));
		}
		#endregion

		#region IOdbClass Members
		ObKey IOdbClass.GetPrimaryKey()
		{
			// An empty ID gives a DBNull key rather than a key for Guid.Empty; Create replaces an
			// empty ID with a new Guid.
			if (_fld__ID == System.Guid.Empty)
				return new PrimaryKey(nn_provider, System.DBNull.Value);
			else
				return new PrimaryKey(nn_provider, _fld__ID);
		}
		ObKey IOdbClass.GetForeignKey(int index) { return nn_GetForeignKey(index); }
		ObKey IOdbClass.GetForeignKey(Type keyType) { return nn_GetForeignKey(keyType); }

		/// <summary>
		/// Only index 0 (FK__Poll) exists; any other index returns null. An empty PollID gives a
		/// DBNull key, as in GetPrimaryKey.
		/// </summary>
		protected virtual ObKey nn_GetForeignKey(int index)
		{
			if (index == 0) return (_fld__PollID == System.Guid.Empty) ? new FK__Poll(((IOdbView)this).Provider, System.DBNull.Value) : new FK__Poll(((IOdbView)this).Provider, _fld__PollID);
			return null;
		}
		protected virtual ObKey nn_GetForeignKey(Type keyType)
		{
			if (keyType == typeof(Question.FK__Poll)) return (_fld__PollID == System.Guid.Empty) ? new FK__Poll(((IOdbView)this).Provider, System.DBNull.Value) : new FK__Poll(((IOdbView)this).Provider, _fld__PollID);
			return null;
		}

		void IOdbClass.Join(Transaction tran)
		{
			OdbClassHelper.JoinTransaction(this, tran, ref nn_transaction, ref nn_state);
		}

		void IOdbClass.Leave(Transaction tran, bool undo)
		{
			OdbClassHelper.LeaveTransaction(this, tran, undo, ref nn_transaction, ref nn_state);
			// After the helper detaches the object, undo restores the originals and no undo
			// accepts the current values as the new originals.
			if (undo)
				nn_undo();
			else
				nn_committed();
		}
		protected virtual void nn_undo()
		{
			_fld__ID = _org__ID;
			_fld__Text = _org__Text;
			_fld__SortOrder = _org__SortOrder;
			_fld__Layout = _org__Layout;
			_fld__PollID = _org__PollID;
			_fld__Poll.Unresolve();
		}
		protected virtual void nn_committed()
		{
			_org__ID = _fld__ID;
			_org__Text = _fld__Text;
			_org__SortOrder = _fld__SortOrder;
			_org__Layout = _fld__Layout;
			_org__PollID = _fld__PollID;
		}

		void IOdbClass.BeginCommit()
		{
			OdbClassHelper.VerifyClass(this);
			nn_verifyData();
		}

		protected virtual void nn_verifyData()
		{
			// Text is the only checked field. A null Text passes, and for example 201 characters
			// throws LengthException("Text", 200), matching StringValue Length = 200.
			if (Text != null)
				if (Text.Length > 200)
					throw new LengthException("Text", 200);
		}

		public virtual void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache)
		{
			// If ID is empty, a new Guid is assigned. nn_committed then makes the originals equal
			// the starting values before CreateClass registers the object.
			if (_fld__ID == System.Guid.Empty) _fld__ID = System.Guid.NewGuid();
			nn_committed();
			OdbClassHelper.CreateClass(this, tran, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
		}

		public virtual void Delete()
		{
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

		#region Private Members
		private OdbDataProvider nn_provider;
		private ObDataCache nn_cache;
		private Transaction nn_transaction;
		private OdbObjectStates nn_state;
		#endregion

		// Other Keys
		#region Foreign Keys
		public class FK__Poll : ObKey
		{
			/// <summary>
			/// Key over the single PollID column; equality and hash use only that Guid.
			/// </summary>
			public FK__Poll(OdbDataProvider _provider, System.Guid p__PollID) : base(_provider) {
				f__PollID = p__PollID;
			}
			public FK__Poll(ObKey key) : base (key) {
				Object[] keyValues = key.Keys();
				this.f__PollID = (System.Guid)keyValues[0];
			}
			public FK__Poll(OdbDataProvider _provider, System.DBNull _null) : base(_provider, _null) { }

			protected override bool KeysEqual(ObKey key)
			{
				// Casts the other key to FK__Poll, so it expects a key of the same type.
				return f__PollID == ((FK__Poll)key).f__PollID;
			}
			protected override int KeysHash() { return f__PollID.GetHashCode(); }
			/// <summary>
			/// Returns a one-element array; the ObKey constructor and the Poll setter read element
			/// 0 as a Guid.
			/// </summary>
			public override Object[] Keys() {
				Object[] _keys = new Object[1];
				_keys[0] = f__PollID;
				return _keys;
			}
			System.Guid f__PollID;
		}
		#endregion

		#region Relation Properties
		public class Relation__Answers : Norrinex.ORMapper.Base.Relation<Telerik.Polls.Answer>
		{
			public Relation__Answers(Norrinex.ORMapper.Base.IOdbClass parent, string linkProperty, bool fLoaded) : base(parent, linkProperty, fLoaded) {}
		}
		#endregion

		#region Primary Key Definition
		/// <summary>
		/// Single-column key over ID, built the same way as FK__Poll; PrimaryKey(ObKey) takes
		/// element 0 of the other key's Keys as a Guid.
		/// </summary>
		public class PrimaryKey : ObKey
		{
			public PrimaryKey(OdbDataProvider _provider, System.Guid p__ID) : base(_provider)
			{
				f__ID = p__ID;
			}
			public PrimaryKey(ObKey key) : base(key)
			{
				Object[] keyValues = key.Keys();
				this.f__ID = (System.Guid)keyValues[0];
			}
			public PrimaryKey(OdbDataProvider _provider, System.DBNull _null) : base(_provider, _null) { }
			protected override bool KeysEqual(ObKey key)
			{
				PrimaryKey _key = (PrimaryKey)key;
				return (f__ID == _key.f__ID);
			}
			protected override int KeysHash() { return f__ID.GetHashCode(); }
			public override Object[] Keys()
			{
				Object[] _keys = new Object[1];
				_keys[0] = f__ID;
				return _keys;
			}
			System.Guid f__ID;
		}
		#endregion

	}
}
