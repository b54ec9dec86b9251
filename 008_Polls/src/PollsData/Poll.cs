/*
 * Poll is a persisted poll record, mapped to the sf_Polls_PollData table, that owns child
 * questions and recorded IP addresses. Each mapped value is held twice: a current `_fld__` copy
 * that setters change and an original `_org__` copy. `nn_committed` copies current into original,
 * and `nn_undo` copies it back when a transaction leaves with undo. Loading fills both copies plus
 * fresh, empty relations, and saving hands both copies to the serializer. Lifecycle hooks stamp
 * dates and the owner, join questions to the edit transaction, drop questions without text and
 * delete children, while vote resets either join the poll's current transaction or commit
 * transactions of their own.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.WebBinding;

namespace Telerik.Polls
{
	[ DataSource]
	[NObject( WebBinder = true, TableName="sf_Polls_PollData")]
	public class Poll :   IOdbEventDelete, IOdbEventCreate, IOdbEventEdit,  IOdbEventVerify, IOdbClass, IOdbView, System.ComponentModel.INotifyPropertyChanged
  {
		/// <summary>
		/// Provider, cache, transaction and state are written only by OdbClassHelper through `ref`
		/// arguments during create, attach, load, join and leave. The explicit interface properties
		/// below expose them read-only.
		/// </summary>
		private OdbDataProvider nn_provider;
		private ObDataCache nn_cache;
		private Transaction nn_transaction;
		private OdbObjectStates nn_state;
		/// <summary>
		/// Each `_fld__` field holds the live value and its `_org__` twin holds the value as of the
		/// last load or commit; every mapped property follows this pairing.
		/// </summary>
		private Guid _fld__ID;
		private Guid _org__ID;
		private string _fld__Title;
		private string _org__Title;
		private int _fld__VoterNumber;
		private int _org__VoterNumber;
		private int _fld__ResultsBoxDisplayCounter;
		private int _org__ResultsBoxDisplayCounter;
		private DateTime _fld__CreationDate;
		private DateTime _org__CreationDate;
		private DateTime _fld__LastModified;
		private DateTime _org__LastModified;
		private bool _fld__Archive;
		private bool _org__Archive;
		private bool _fld__Activated;
		private bool _org__Activated;
		private Telerik.WebControls.ChartSeriesType _fld__chartLayout;
		private Telerik.WebControls.ChartSeriesType _org__chartLayout;
		private string _fld__Owner;
		private string _org__Owner;
		/// <summary>
		/// The relations have no original copies, so `nn_undo` does not restore them; they are
		/// built lazily by the getters or replaced during load.
		/// </summary>
		private Relation__Questions _fld__Questions;
		private Relation__Ips _fld__Ips;
		
	/// <summary>
	/// Every question is joined to the poll's current transaction before being deleted, so the
	/// deletions commit or roll back together with the poll. The poll must already be in a
	/// transaction when questions exist, otherwise `transaction` is null at the `Join` call.
	/// </summary>
	public void DeleteObject()
		{
			
          Transaction transaction = ((IOdbClass)this).CurrentTransaction;
			foreach ( Question oItem in Questions )
			{
				transaction.Join( oItem );
				oItem.Delete();
				
			}


		
		
		}
		/// <summary>
		/// Sums `VoteCount` over every answer of every question; for example, questions with
		/// answers of 3 and 2 votes and of 4 votes give 9. The total is recomputed on each read
		/// through the refreshing `Questions` getter and is 0 for a poll with no questions.
		/// </summary>
		public int Votes
		{
			get
			{
				int number = 0;
				foreach (Question oItem in Questions)
				{
					foreach (Answer oAnswer in oItem.Answers)
					{
						number += oAnswer.VoteCount;

					}
				}
				return number;
			}
		}

		/// <summary>
		/// Works entirely inside the poll's current transaction and commits nothing itself: it
		/// resets each question, deletes every recorded IpAddress and zeroes VoterNumber.
		/// </summary>
		public void ResetVotes()
		{
			
          Transaction transaction = ((IOdbClass)this).CurrentTransaction;
			foreach ( Question oItem in Questions )
			{
				transaction.Join( oItem );
				oItem.ResetVotes();
				
			}


			foreach ( IpAddress oItem in Ips )
			{
				transaction.Join( oItem );
				oItem.Delete();
				
			}
			
			VoterNumber=0;
		}

		/// <summary>
		/// Uses a transaction of its own that is committed at the end, independent of any
		/// transaction the poll is in. The poll itself is not joined, so only the IP records
		/// change.
		/// </summary>
		public void DeleteIPAddresses()
		{
			Transaction transaction = new Transaction();


			foreach ( IpAddress oItem in Ips )
			{
				transaction.Join( oItem );
				oItem.Delete();
				
			}
			
			transaction.Commit();
		}

		/// <summary>
		/// With `commit` true, each question commits its own reset first, and then a separate
		/// transaction removes the IP records and zeroes the counter. The two steps are therefore
		/// not atomic. With `commit` false, the work falls back to the parameterless overload in
		/// the current transaction.
		/// </summary>
		public void ResetVotes( bool commit)
        {
            if (commit)
            {
                foreach (Question oItem in Questions)
                  oItem.ResetVotes(true);
               


                
                Transaction transaction = new Transaction();
                
                foreach (IpAddress oItem in Ips)
                {
                    transaction.Join(oItem);
                    oItem.Delete();
                    
                }

                // The poll joins before VoterNumber is assigned so that the change is tracked by
                // this transaction and written by its commit.
                transaction.Join(this);
                VoterNumber = 0;

                transaction.Commit();
            }
            else
                ResetVotes();
            
		}


         /// <summary>
         /// Called when a new poll is created. Both timestamps take local time from separate
         /// `DateTime.Now` reads, and Owner is the name of the user making the request.
         /// </summary>
         public  void CreateObject( OdbDataProvider provider)
        {
            CreationDate = System.DateTime.Now;
            LastModified = System.DateTime.Now;
            Owner = Telerik.Security.SecurityHelper.GetCurrentUserName();
        }


         

        public  void EditObject()
        {
        }

       
        

        /// <summary>
        /// Joins each question to the edit transaction so that later changes to them, including
        /// deletions made by VerifyObject, commit or roll back with the poll. `Count` goes through
        /// the refreshing getter on each pass, while items are read from the same relation object
        /// without a refresh.
        /// </summary>
        public  void EditingObject(Transaction transaction)
        {
            for (int i = 0; i < Questions.Count;i++ )
            transaction.Join(Questions_static[i]);
           
        }

        /// <summary>
        /// Runs before the poll is saved. It refreshes the relation explicitly and then deletes
        /// every question whose Text is null or empty, so a poll saved with a blank question keeps
        /// only the filled ones.
        /// </summary>
        public  void VerifyObject()
        {
         
            LastModified = System.DateTime.Now;
            //Delete empty questions
            Questions_static.Refresh();
            foreach (Question question in Questions_static)
            {
                if (!string.IsNullOrEmpty(question.Text)) continue;
                question.Delete(); 
            }

           
        }

		public Poll()
		{
			// All construction-time setup of the entity is delegated to the ORM helper.
			OdbClassHelper.ContructClass(this);
		}

		OdbDataProvider IOdbView.Provider
		{
			get { return nn_provider; }
		}

		ObDataCache IOdbView.Cache
		{
			get { return nn_cache; }
		}

		OdbObjectStates IOdbClass.CurrentState
		{
			get { return nn_state; }
		}

		Transaction IOdbClass.CurrentTransaction
		{
			get { return nn_transaction; }
		}

		/// <summary>
		/// The GUID is generated automatically when empty, and `Create` does the same. The setter
		/// checks through `CheckCPAssign`, unlike the other properties, which use `CheckAssign`.
		/// </summary>
		[NControlProperty(NControlPropertyTypes.PrimaryKey)]
		[GuidValue(AutoGenGUID = true)]
		public virtual Guid ID
		{
			get { return _fld__ID; }
			set
			{
				OdbClassHelper.CheckCPAssign(this, "ID", _fld__ID, value);
				_fld__ID = value;
				FirePropertyChanged("ID");
			}
		}

		/// <summary>
		/// The 200-character limit is checked again at commit by `nn_verifyData`.
		/// </summary>
		[StringValue(Length = 200)]
		public virtual string Title
		{
			get { return _fld__Title; }
			set
			{
				OdbClassHelper.CheckAssign(this, "Title", _fld__Title, value);
				_fld__Title = value;
				FirePropertyChanged("Title");
			}
		}

		[IntegerValue]
		public virtual int VoterNumber
		{
			get { return _fld__VoterNumber; }
			set
			{
				OdbClassHelper.CheckAssign(this, "VoterNumber", _fld__VoterNumber, value);
				_fld__VoterNumber = value;
				FirePropertyChanged("VoterNumber");
			}
		}

		[IntegerValue]
		public virtual int ResultsBoxDisplayCounter
		{
			get { return _fld__ResultsBoxDisplayCounter; }
			set
			{
				OdbClassHelper.CheckAssign(this, "ResultsBoxDisplayCounter", _fld__ResultsBoxDisplayCounter, value);
				_fld__ResultsBoxDisplayCounter = value;
				FirePropertyChanged("ResultsBoxDisplayCounter");
			}
		}

		[Telerik.DataAccess.CustomTypes.UtcDateTimeValue]
		public virtual DateTime CreationDate
		{
			get { return _fld__CreationDate; }
			set
			{
				OdbClassHelper.CheckAssign(this, "CreationDate", _fld__CreationDate, value);
				_fld__CreationDate = value;
				FirePropertyChanged("CreationDate");
			}
		}

		[Telerik.DataAccess.CustomTypes.UtcDateTimeValue]
		public virtual DateTime LastModified
		{
			get { return _fld__LastModified; }
			set
			{
				OdbClassHelper.CheckAssign(this, "LastModified", _fld__LastModified, value);
				_fld__LastModified = value;
				FirePropertyChanged("LastModified");
			}
		}

		[BooleanValue]
		public virtual bool Archive
		{
			get { return _fld__Archive; }
			set
			{
				OdbClassHelper.CheckAssign(this, "Archive", _fld__Archive, value);
				_fld__Archive = value;
				FirePropertyChanged("Archive");
			}
		}

		[BooleanValue]
		public virtual bool Activated
		{
			get { return _fld__Activated; }
			set
			{
				OdbClassHelper.CheckAssign(this, "Activated", _fld__Activated, value);
				_fld__Activated = value;
				FirePropertyChanged("Activated");
			}
		}

		[EnumValue]
		public virtual Telerik.WebControls.ChartSeriesType chartLayout
		{
			get { return _fld__chartLayout; }
			set
			{
				OdbClassHelper.CheckAssign(this, "chartLayout", _fld__chartLayout, value);
				_fld__chartLayout = value;
				FirePropertyChanged("chartLayout");
			}
		}

		[StringValue]
		public virtual string Owner
		{
			get { return _fld__Owner; }
			set
			{
				OdbClassHelper.CheckAssign(this, "Owner", _fld__Owner, value);
				_fld__Owner = value;
				FirePropertyChanged("Owner");
			}
		}

		/// <summary>
		/// The relation is created on first use. Every read then calls `DoAutoRefresh` with a
		/// foreign key built from this poll's primary key, and `Questions_static` returns the same
		/// instance without that refresh.
		/// </summary>
		[RelationTo(Transient = true, ChildLinkProperty = "Poll")]
		public virtual Relation__Questions Questions
		{
			get
			{
				if (_fld__Questions == null)
					_fld__Questions = new Relation__Questions(this, "Poll", false);
				_fld__Questions.DoAutoRefresh(new Question.FK__Poll(((IOdbClass)this).GetPrimaryKey()));
				return _fld__Questions;
			}
		}

		public virtual Relation__Questions Questions_static
		{
			get
			{
				if (_fld__Questions == null)
					_fld__Questions = new Relation__Questions(this, "Poll", false);
				return _fld__Questions;
			}
		}

		/// <summary>
		/// Follows the same pattern as Questions: lazy creation, then an auto-refresh keyed by this
		/// poll on each read, while `Ips_static` skips the refresh.
		/// </summary>
		[RelationTo(Transient = true, ChildLinkProperty = "Poll")]
		public virtual Relation__Ips Ips
		{
			get
			{
				if (_fld__Ips == null)
					_fld__Ips = new Relation__Ips(this, "Poll", false);
				_fld__Ips.DoAutoRefresh(new IpAddress.FK__Poll(((IOdbClass)this).GetPrimaryKey()));
				return _fld__Ips;
			}
		}

		public virtual Relation__Ips Ips_static
		{
			get
			{
				if (_fld__Ips == null)
					_fld__Ips = new Relation__Ips(this, "Poll", false);
				return _fld__Ips;
			}
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		public virtual void FirePropertyChanged(string propertyName)
		{
			OdbClassHelper.PropertyChanged(PropertyChanged, this, propertyName);
		}

		/// <summary>
		/// While ID is still `Guid.Empty` (before `Create` or a load assigns one), the key is built
		/// from DBNull rather than from the Guid.
		/// </summary>
		ObKey IOdbClass.GetPrimaryKey()
		{
			if (_fld__ID == Guid.Empty)
				return new PrimaryKey(nn_provider, DBNull.Value);
			return new PrimaryKey(nn_provider, _fld__ID);
		}

		/// <summary>
		/// The order matters: begin the load, fill the fields, then let `EndLoadClass` set state,
		/// transaction, provider and cache by reference and return the view to use.
		/// </summary>
		IOdbView IOdbView.LoadDSData(OdbSerializationLoad serInfo)
		{
			OdbClassHelper.BeginLoadClass(this, serInfo);
			nn_LoadDSData(serInfo);
			return OdbClassHelper.EndLoadClass(this, serInfo, ref nn_state, ref nn_transaction, ref nn_provider, ref nn_cache);
		}

		/// <summary>
		/// A second argument of false reads the current value and true reads the original, filling
		/// `_fld__` and `_org__` respectively. Both relations are replaced with new, unloaded
		/// instances, and `nn_LoadedDSData` fills them afterwards.
		/// </summary>
		protected virtual void nn_LoadDSData(OdbSerializationLoad serInfo)
		{
			_fld__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", false));
			_org__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", true));
			_fld__Title = (string)serInfo.GetValue("Title", false);
			_org__Title = (string)serInfo.GetValue("Title", true);
			_fld__VoterNumber = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("VoterNumber", false));
			_org__VoterNumber = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("VoterNumber", true));
			_fld__ResultsBoxDisplayCounter = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("ResultsBoxDisplayCounter", false));
			_org__ResultsBoxDisplayCounter = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("ResultsBoxDisplayCounter", true));
			_fld__CreationDate = Telerik.DataAccess.CustomTypes.UtcDateTimeValueAttribute.ValueFromDS(serInfo.GetValue("CreationDate", false));
			_org__CreationDate = Telerik.DataAccess.CustomTypes.UtcDateTimeValueAttribute.ValueFromDS(serInfo.GetValue("CreationDate", true));
			_fld__LastModified = Telerik.DataAccess.CustomTypes.UtcDateTimeValueAttribute.ValueFromDS(serInfo.GetValue("LastModified", false));
			_org__LastModified = Telerik.DataAccess.CustomTypes.UtcDateTimeValueAttribute.ValueFromDS(serInfo.GetValue("LastModified", true));
			_fld__Archive = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("Archive", false));
			_org__Archive = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("Archive", true));
			_fld__Activated = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("Activated", false));
			_org__Activated = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("Activated", true));
			_fld__chartLayout = (Telerik.WebControls.ChartSeriesType)EnumValueAttribute.ValueFromDS(serInfo.GetValue("chartLayout", false));
			_org__chartLayout = (Telerik.WebControls.ChartSeriesType)EnumValueAttribute.ValueFromDS(serInfo.GetValue("chartLayout", true));
			_fld__Owner = (string)serInfo.GetValue("Owner", false);
			_org__Owner = (string)serInfo.GetValue("Owner", true);
			_fld__Questions = new Relation__Questions(this, "Poll", false);
			_fld__Ips = new Relation__Ips(this, "Poll", false);
		}

		void IOdbView.LoadedDSData(GroupLoader loader)
		{
			nn_LoadedDSData(loader);
		}

		/// <summary>
		/// Fills both relations from the group loader with keys built from this poll's ID. It uses
		/// the `_static` getters so that no auto-refresh query fires during loading.
		/// </summary>
		protected virtual void nn_LoadedDSData(GroupLoader loader)
		{
			Questions_static.LoadRelation2(loader, new Question.FK__Poll(((IOdbClass)this).GetPrimaryKey()), null);
			Ips_static.LoadRelation2(loader, new IpAddress.FK__Poll(((IOdbClass)this).GetPrimaryKey()), null);
		}

		void IOdbView.SaveDSData(OdbSerializationSave serInfo)
		{
			OdbClassHelper.SaveClass(this, serInfo);
			nn_SaveDSData(serInfo);
		}

		/// <summary>
		/// Every column is passed with its current and original value. Booleans go through
		/// `SaveAsBool` and the enum is written as an int.
		/// </summary>
		protected virtual void nn_SaveDSData(OdbSerializationSave serInfo)
		{
			serInfo.SetValue("ID", this, GuidValueAttribute.ValueToDS(_fld__ID), GuidValueAttribute.ValueToDS(_org__ID), typeof(Guid));
			serInfo.SetValue("Title", this, _fld__Title, _org__Title, typeof(string));
			serInfo.SetValue("VoterNumber", this, IntegerValueAttribute.ValueToDS(_fld__VoterNumber), IntegerValueAttribute.ValueToDS(_org__VoterNumber), typeof(int));
			serInfo.SetValue("ResultsBoxDisplayCounter", this, IntegerValueAttribute.ValueToDS(_fld__ResultsBoxDisplayCounter), IntegerValueAttribute.ValueToDS(_org__ResultsBoxDisplayCounter), typeof(int));
			serInfo.SetValue("CreationDate", this, Telerik.DataAccess.CustomTypes.UtcDateTimeValueAttribute.ValueToDS(_fld__CreationDate), Telerik.DataAccess.CustomTypes.UtcDateTimeValueAttribute.ValueToDS(_org__CreationDate), typeof(DateTime));
			serInfo.SetValue("LastModified", this, Telerik.DataAccess.CustomTypes.UtcDateTimeValueAttribute.ValueToDS(_fld__LastModified), Telerik.DataAccess.CustomTypes.UtcDateTimeValueAttribute.ValueToDS(_org__LastModified), typeof(DateTime));
			serInfo.SetValue("Archive", this, BooleanValueAttribute.SaveAsBool(_fld__Archive), BooleanValueAttribute.SaveAsBool(_org__Archive), typeof(bool));
			serInfo.SetValue("Activated", this, BooleanValueAttribute.SaveAsBool(_fld__Activated), BooleanValueAttribute.SaveAsBool(_org__Activated), typeof(bool));
			serInfo.SetValue("chartLayout", this, (int)_fld__chartLayout, (int)_org__chartLayout, typeof(int));
			serInfo.SetValue("chartLayout", this, _fld__chartLayout, _org__chartLayout, typeof(int));
			serInfo.SetValue("Owner", this, _fld__Owner, _org__Owner, typeof(string));
		}

		/// <summary>
		/// New IDs are assigned here when missing. `nn_committed` then makes the originals equal
		/// the new values, so a later undo returns to the created state rather than to defaults.
		/// </summary>
		public virtual void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache)
		{
			if (_fld__ID == Guid.Empty)
				_fld__ID = Guid.NewGuid();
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

		/// <summary>
		/// The child relations are checked against this poll's key before the helper marks the poll
		/// deleted.
		/// </summary>
		public virtual void Delete()
		{
			nn_DeleteObject();
			OdbClassHelper.DeleteClass(this, ref nn_state);
		}

		protected virtual void nn_DeleteObject()
		{
			Questions.CheckDelete(new Question.FK__Poll(((IOdbClass)this).GetPrimaryKey()), "Poll");
			Ips.CheckDelete(new IpAddress.FK__Poll(((IOdbClass)this).GetPrimaryKey()), "Poll");
		}

		/// <summary>
		/// After the helper's verification, a Title over 200 characters, for example 201, throws
		/// `LengthException`; a null Title passes.
		/// </summary>
		void IOdbClass.BeginCommit()
		{
			OdbClassHelper.VerifyClass(this);
			nn_verifyData();
		}

		protected virtual void nn_verifyData()
		{
			if (Title != null && Title.Length > 200)
				throw new LengthException("Title", 200);
		}

		void IOdbClass.Join(Transaction tran)
		{
			OdbClassHelper.JoinTransaction(this, tran, ref nn_transaction, ref nn_state);
		}

		/// <summary>
		/// The helper updates transaction and state first. On undo the originals are restored,
		/// otherwise they take the current values. For example, if Title is committed as "A" and
		/// then set to "B", a rollback returns it to "A", while a commit makes "B" the new
		/// original.
		/// </summary>
		void IOdbClass.Leave(Transaction tran, bool undo)
		{
			OdbClassHelper.LeaveTransaction(this, tran, undo, ref nn_transaction, ref nn_state);
			if (undo)
				nn_undo();
			else
				nn_committed();
		}

		protected virtual void nn_undo()
		{
			_fld__ID = _org__ID;
			_fld__Title = _org__Title;
			_fld__VoterNumber = _org__VoterNumber;
			_fld__ResultsBoxDisplayCounter = _org__ResultsBoxDisplayCounter;
			_fld__CreationDate = _org__CreationDate;
			_fld__LastModified = _org__LastModified;
			_fld__Archive = _org__Archive;
			_fld__Activated = _org__Activated;
			_fld__chartLayout = _org__chartLayout;
			_fld__Owner = _org__Owner;
		}

		protected virtual void nn_committed()
		{
			_org__ID = _fld__ID;
			_org__Title = _fld__Title;
			_org__VoterNumber = _fld__VoterNumber;
			_org__ResultsBoxDisplayCounter = _fld__ResultsBoxDisplayCounter;
			_org__CreationDate = _fld__CreationDate;
			_org__LastModified = _fld__LastModified;
			_org__Archive = _fld__Archive;
			_org__Activated = _fld__Activated;
			_org__chartLayout = _fld__chartLayout;
			_org__Owner = _fld__Owner;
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
		/// Both overloads return null for every index and type.
		/// </summary>
		protected virtual ObKey nn_GetForeignKey(int index)
		{
			return null;
		}

		protected virtual ObKey nn_GetForeignKey(Type keyType)
		{
			return null;
		}

		/// <summary>
		/// The key wraps a single Guid, and equality and hashing use only that Guid.
		/// </summary>
		public class PrimaryKey : ObKey
		{
			private Guid f__ID;

			public PrimaryKey(OdbDataProvider _provider, Guid p__ID) : base(_provider)
			{
				f__ID = p__ID;
			}

			/// <summary>
			/// Copies the first element of the other key's `Keys()`. The cast throws
			/// `InvalidCastException` if that element is not a Guid.
			/// </summary>
			public PrimaryKey(ObKey key) : base(key)
			{
				object[] keys = key.Keys();
				f__ID = (Guid)keys[0];
			}

			/// <summary>
			/// For the DBNull form, `f__ID` keeps its default value.
			/// </summary>
			public PrimaryKey(OdbDataProvider _provider, DBNull _null) : base(_provider, _null)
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

			public override object[] Keys()
			{
				return new object[] { f__ID };
			}
		}

		/// <summary>
		/// These typed subclasses only fix the element type of the generic relation for questions
		/// and IP addresses.
		/// </summary>
		public class Relation__Questions : Relation<Question>
		{
			public Relation__Questions(IOdbClass parent, string linkProperty, bool fLoaded) : base(parent, linkProperty, fLoaded)
			{
			}
		}

		public class Relation__Ips : Relation<IpAddress>
		{
			public Relation__Ips(IOdbClass parent, string linkProperty, bool fLoaded) : base(parent, linkProperty, fLoaded)
			{
			}
		}
	}
}
