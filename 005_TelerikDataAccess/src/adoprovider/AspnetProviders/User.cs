/*
 * Maps one row of the telerik_Users table to an object that holds a user's membership data: names,
 * password fields, lock and failure counters, and a set of dates. Each column is kept twice. A
 * working _fld__ value is changed by the property setters, and an _org__ value is filled from it
 * by nn_committed and copied back into it by nn_undo, so one transaction's changes can be rolled
 * back field by field. The data layer drives the object through the explicit IOdbView and
 * IOdbClass members: LoadDSData fills both copies from a data segment, SaveDSData writes both out,
 * BeginCommit checks lengths and mandatory columns, and Join and Leave tie the object to a
 * Transaction. The Application and Profile links are resolved lazily from the ApplicationId and
 * UserId keys, and the Roles relation lists UsersInRole children. The helpers at the end build a
 * MembershipUser and update password, question and role data.
 */
using System;
using System.Collections;
using System.Configuration.Provider;
using System.Data;
using System.Web.Security;
using Norrinex.ORMapper.Base;
using System.ComponentModel;


namespace Telerik.DataAccess.AspnetProviders
{
	/// <summary>
	/// O/R Backend for user objects.
	/// </summary>
	[NObject(TableName="telerik_Users")]
	[DataSource] 
	public class User : IOdbClass, IOdbView, INotifyPropertyChanged, IOdbEventCreate, IOdbEventVerify, IOdbEventDelete
	{
		/// <summary>
		/// Create an empty object
		/// </summary>
		public User() 
       {
            // Passes the new object to OdbClassHelper.ContructClass before any property is set.
            // The two-argument constructor chains to this one, so its setters run only after this
            // call.
            OdbClassHelper.ContructClass(this);
       }

        /// <summary>
		/// get reference to data provider
		/// </summary>
        OdbDataProvider IOdbView.Provider
        {
            // Stays null until the object is created, attached or loaded, because nn_provider is
            // assigned only through the ref arguments of CreateClass, AttachProvider and
            // EndLoadClass.
            get { return nn_provider; }
        }

        /// <summary>
		/// get reference to data cache
		/// </summary>
        ObDataCache IOdbView.Cache
        {
            // Set the same way as the provider, through the ref arguments of CreateClass,
            // AttachProvider and EndLoadClass, and never assigned directly in this class.
            get { return nn_cache; }
        }

        /// <summary>
		/// get current state
		/// </summary>
        OdbObjectStates IOdbClass.CurrentState
        {
            // SetPassword reads this to leave LastPasswordChangedDate untouched while the object
            // is still New. The value is written only by helper calls that take nn_state by ref.
            get { return nn_state; }
        }

        /// <summary>
		/// get current transaction
		/// </summary>
        Transaction IOdbClass.CurrentTransaction
        {
            // DeleteObject reads this so that role links and the profile are deleted inside the
            // same transaction as the user.
            get { return nn_transaction; }
        }
        
        /// <summary>
        /// Framework state for this object. None of these four fields is assigned directly here;
        /// each changes only through the ref parameters passed to OdbClassHelper methods.
        /// </summary>
        private OdbDataProvider nn_provider;
        private ObDataCache nn_cache;
        private Transaction nn_transaction;
        private OdbObjectStates nn_state;
        /// <summary>
        /// Each column has a _fld__ working value, which its property reads and writes, and an
        /// _org__ value with the last committed state. nn_committed copies working to original, and
        /// nn_undo copies original back to working.
        /// </summary>
        private Guid _fld__UserId;
        private Guid _org__UserId;
        private Guid _fld__ApplicationId;
        private Guid _org__ApplicationId;
        /// <summary>
        /// Cached Application for ApplicationId. The ApplicationId setter, nn_LoadDSData and
        /// nn_undo call Unresolve on it, so the next read of Application resolves again from the
        /// current key.
        /// </summary>
        private LinkToValue<Application> _fld__Application = new LinkToValue<Application>();
        private string _fld__UserName;
        private string _org__UserName;
        private string _fld__LoweredUserName;
        private string _org__LoweredUserName;
        private string _fld__MobileAlias;
        private string _org__MobileAlias;
        private bool _fld__IsAnonymous;
        private bool _org__IsAnonymous;
        private DateTime _fld__LastActivityDate;
        private DateTime _org__LastActivityDate;
        private string _fld__Password;
        private string _org__Password;
        private MembershipPasswordFormat _fld__PasswordFormat;
        private MembershipPasswordFormat _org__PasswordFormat;
        private string _fld__PasswordSalt;
        private string _org__PasswordSalt;
        private string _fld__MobilePIN;
        private string _org__MobilePIN;
        private string _fld__Email;
        private string _org__Email;
        private string _fld__LoweredEmail;
        private string _org__LoweredEmail;
        private string _fld__PasswordQuestion;
        private string _org__PasswordQuestion;
        private string _fld__PasswordAnswer;
        private string _org__PasswordAnswer;
        private bool _fld__IsApproved;
        private bool _org__IsApproved;
        private bool _fld__IsLockedOut;
        private bool _org__IsLockedOut;
        private DateTime _fld__CreationDate;
        private DateTime _org__CreationDate;
        private DateTime _fld__LastLoginDate;
        private DateTime _org__LastLoginDate;
        private DateTime _fld__LastPasswordChangedDate;
        private DateTime _org__LastPasswordChangedDate;
        private DateTime _fld__LastLockoutDate;
        private DateTime _org__LastLockoutDate;
        private int _fld__FailedPasswordAttemptCount;
        private int _org__FailedPasswordAttemptCount;
        private DateTime _fld__FailedPasswordAttemptWindowStart;
        private DateTime _org__FailedPasswordAttemptWindowStart;
        private int _fld__FailedPasswordAnswerAttemptCount;
        private int _org__FailedPasswordAnswerAttemptCount;
        private DateTime _fld__FailedPasswordAnswerAttemptWindowStart;
        private DateTime _org__FailedPasswordAnswerAttemptWindowStart;
        private string _fld__Comment;
        private string _org__Comment;
        /// <summary>
        /// UserId is the primary key and is also the link field of Profile, so its setter clears
        /// the cached Profile and refreshes FK__Profile. Unlike the other setters, it goes through
        /// CheckCPAssign instead of CheckAssign.
        /// </summary>
        [NControlProperty(NControlPropertyTypes.Assigned)]
        [GuidValue]
		public virtual Guid UserId
        {
            get
            {
                return _fld__UserId;
            }
            set
            {
                // The check receives both the old and the new value before the field is
                // overwritten, so it sees the value as it stood.
                OdbClassHelper.CheckCPAssign(this, "UserId", _fld__UserId, value);
                _fld__UserId = value;
                FirePropertyChanged("UserId");
                // After the key changes, the cached Profile may belong to the old id. Unresolving
                // it and updating FK__Profile keeps the Profile getter and GetForeignKey in step
                // with the new UserId.
                _fld__Profile.Unresolve();
                OdbClassHelper.UpdateFK(this, typeof(FK__Profile));
            }
        }
        /// <summary>
        /// Shares the index name User_idx with LoweredUserName (Order = 1), and both are marked
        /// Unique. Together they declare one unique index, so a lowered user name can occur only
        /// once per application id.
        /// </summary>
        [GuidValue]
        [Index("User_idx", Unique = true)]
		public virtual Guid ApplicationId
        {
            get
            {
                return _fld__ApplicationId;
            }
            set
            {
                OdbClassHelper.CheckAssign(this, "ApplicationId", _fld__ApplicationId, value);
                _fld__ApplicationId = value;
                FirePropertyChanged("ApplicationId");
                // A new id makes the cached Application stale, so it is dropped and
                // FK__Application is refreshed before the next read.
                _fld__Application.Unresolve();
                OdbClassHelper.UpdateFK(this, typeof(FK__Application));
            }
        }

        /// <summary>
        /// Navigation property with no column of its own; it reads and writes ApplicationId, the
        /// field named in LinkFields.
        /// </summary>
        [LinkTo(LinkFields="ApplicationId", Indexed = true, Constraint=ConstraintModes.OnNoConstraint)]
        public virtual Application Application
        {
            get
            {
                // An empty Guid means no application. The link then resolves to null instead of
                // looking up a row keyed by Guid.Empty.
                if ( _fld__ApplicationId == default(Guid) )
                    _fld__Application.ResolveNull();
                else
                    _fld__Application.Resolve(new Application.PrimaryKey(((IOdbView)this).Provider, _fld__ApplicationId), this);
                // Returns whatever the last ResolveNull or Resolve call left in the cache.
                return _fld__Application.Value;
            }
            set
            {
                // Assigning an Application stores only its key. Null clears ApplicationId to
                // Guid.Empty; otherwise the first part of its primary key becomes ApplicationId.
                // That setter then unresolves the cache, so the getter later resolves by id.
                OdbClassHelper.CheckLinkAssign(this, "Application", _fld__Application, value);
                if ( value == null )
                    ApplicationId = default(Guid);
                else
                {
					// The cast to IOdbClass reaches the explicitly implemented GetPrimaryKey.
					// keys[0] is cast to Guid, so the linked Application's key must start with a
					// single Guid part, or the cast throws.
					object[] keys = ((IOdbClass)value).GetPrimaryKey().Keys();
                    ApplicationId = (Guid)keys[0];
                }
            }
        }
        /// <summary>
        /// Mandatory, with a length limit of 256. nn_verifyData enforces both during BeginCommit.
        /// </summary>
        [StringValue(Length = 256, Mandatory = true)]
		public virtual string UserName
        {
            get
            {
                return _fld__UserName;
            }
            set
            {
                OdbClassHelper.CheckAssign(this, "UserName", _fld__UserName, value);
                _fld__UserName = value;
                FirePropertyChanged("UserName");
            }
        }
        /// <summary>
        /// VerifyObject fills this from UserName. It holds the lowercase form that takes part in
        /// the unique User_idx index.
        /// </summary>
        [StringValue(Length = 256, Mandatory = true)]
        [Index("User_idx", Order = 1, Unique = true)]
		public virtual string LoweredUserName
        {
            get
            {
                return _fld__LoweredUserName;
            }
            set
            {
                OdbClassHelper.CheckAssign(this, "LoweredUserName", _fld__LoweredUserName, value);
                _fld__LoweredUserName = value;
                FirePropertyChanged("LoweredUserName");
            }
        }
        /// <summary>
        /// Optional: null is accepted, and only a non-null value longer than 16 characters fails
        /// nn_verifyData.
        /// </summary>
        [StringValue(Length = 16)]
		public virtual string MobileAlias
        {
            get
            {
                return _fld__MobileAlias;
            }
            set
            {
                OdbClassHelper.CheckAssign(this, "MobileAlias", _fld__MobileAlias, value);
                _fld__MobileAlias = value;
                FirePropertyChanged("MobileAlias");
            }
        }
        /// <summary>
        /// Written through BooleanValueAttribute.SaveAsBool and read back with
        /// BooleanValueAttribute.ValueFromDS, as are the other boolean columns.
        /// </summary>
        [BooleanValue]
		public virtual bool IsAnonymous
        {
            get
            {
                return _fld__IsAnonymous;
            }
            set
            {
                OdbClassHelper.CheckAssign(this, "IsAnonymous", _fld__IsAnonymous, value);
                _fld__IsAnonymous = value;
                FirePropertyChanged("IsAnonymous");
            }
        }
        /// <summary>
        /// Converted with DateValueAttribute on load and save. VerifyObject replaces values from
        /// before year 1753 with DateTime.MinValue.
        /// </summary>
        [DateValue]
		public virtual DateTime LastActivityDate
        {
            get
            {
                return _fld__LastActivityDate;
            }
            set
            {
                OdbClassHelper.CheckAssign(this, "LastActivityDate", _fld__LastActivityDate, value);
                _fld__LastActivityDate = value;
                FirePropertyChanged("LastActivityDate");
            }
        }
        /// <summary>
        /// Holds the password exactly as SetPassword was given it, together with PasswordSalt and
        /// PasswordFormat. Mandatory, at most 128 characters.
        /// </summary>
        [StringValue(Length = 128, Mandatory = true)]
		public virtual string Password
        {
            get
            {
                return _fld__Password;
            }
            set
            {
                OdbClassHelper.CheckAssign(this, "Password", _fld__Password, value);
                _fld__Password = value;
                FirePropertyChanged("Password");
            }
        }
        /// <summary>
        /// nn_SaveDSData saves this as its int value, and the value comes back cast from
        /// EnumValueAttribute.ValueFromDS, so the column holds the numeric values of
        /// MembershipPasswordFormat.
        /// </summary>
        [EnumValue]
		public virtual MembershipPasswordFormat PasswordFormat
        {
            get
            {
                return _fld__PasswordFormat;
            }
            set
            {
                OdbClassHelper.CheckAssign(this, "PasswordFormat", _fld__PasswordFormat, value);
                _fld__PasswordFormat = value;
                FirePropertyChanged("PasswordFormat");
            }
        }
        /// <summary>
        /// Mandatory like Password, so when no salt is used it must be an empty string rather than
        /// null, or nn_verifyData throws MandatoryException.
        /// </summary>
        [StringValue(Length = 128, Mandatory = true)]
		public virtual string PasswordSalt
        {
            get
            {
                return _fld__PasswordSalt;
            }
            set
            {
                OdbClassHelper.CheckAssign(this, "PasswordSalt", _fld__PasswordSalt, value);
                _fld__PasswordSalt = value;
                FirePropertyChanged("PasswordSalt");
            }
        }
        /// <summary>
        /// Optional, limited to 16 characters by nn_verifyData when it is not null.
        /// </summary>
        [StringValue(Length = 16)] 
		public virtual string MobilePIN
        {
            get
            {
                return _fld__MobilePIN;
            }
            set
            {
                OdbClassHelper.CheckAssign(this, "MobilePIN", _fld__MobilePIN, value);
                _fld__MobilePIN = value;
                FirePropertyChanged("MobilePIN");
            }
        }
        /// <summary>
        /// Optional. VerifyObject copies its lowercase form into LoweredEmail, and sets
        /// LoweredEmail to null when Email is null.
        /// </summary>
        [StringValue(Length = 256)]
		public virtual string Email
        {
            get
            {
                return _fld__Email;
            }
            set
            {
                OdbClassHelper.CheckAssign(this, "Email", _fld__Email, value);
                _fld__Email = value;
                FirePropertyChanged("Email");
            }
        }
        /// <summary>
        /// Derived from Email by VerifyObject, so a value set here is overwritten on the next
        /// verification.
        /// </summary>
        [StringValue(Length = 256)]
		public virtual string LoweredEmail
        {
            get
            {
                return _fld__LoweredEmail;
            }
            set
            {
                OdbClassHelper.CheckAssign(this, "LoweredEmail", _fld__LoweredEmail, value);
                _fld__LoweredEmail = value;
                FirePropertyChanged("LoweredEmail");
            }
        }
        /// <summary>
        /// SetPasswordQuestion sets this together with PasswordAnswer. The question may be up to
        /// 256 characters, the answer only 128.
        /// </summary>
        [StringValue(Length = 256)]
		public virtual string PasswordQuestion
        {
            get
            {
                return _fld__PasswordQuestion;
            }
            set
            {
                OdbClassHelper.CheckAssign(this, "PasswordQuestion", _fld__PasswordQuestion, value);
                _fld__PasswordQuestion = value;
                FirePropertyChanged("PasswordQuestion");
            }
        }
        /// <summary>
        /// Not included in GetMembershipUser; it stays inside this object and its column.
        /// </summary>
        [StringValue(Length = 128)]
		public virtual string PasswordAnswer
        {
            get
            {
                return _fld__PasswordAnswer;
            }
            set
            {
                OdbClassHelper.CheckAssign(this, "PasswordAnswer", _fld__PasswordAnswer, value);
                _fld__PasswordAnswer = value;
                FirePropertyChanged("PasswordAnswer");
            }
        }
        /// <summary>
        /// GetMembershipUser passes this straight to MembershipUser, together with IsLockedOut.
        /// </summary>
        [BooleanValue]
		public virtual bool IsApproved
        {
            get
            {
                return _fld__IsApproved;
            }
            set
            {
                OdbClassHelper.CheckAssign(this, "IsApproved", _fld__IsApproved, value);
                _fld__IsApproved = value;
                FirePropertyChanged("IsApproved");
            }
        }
        [BooleanValue]
		public virtual bool IsLockedOut
        {
            get
            {
                return _fld__IsLockedOut;
            }
            set
            {
                OdbClassHelper.CheckAssign(this, "IsLockedOut", _fld__IsLockedOut, value);
                _fld__IsLockedOut = value;
                FirePropertyChanged("IsLockedOut");
            }
        }
        /// <summary>
        /// CreateObject stamps this with local DateTime.Now.
        /// </summary>
        [DateValue]
		public virtual DateTime CreationDate
        {
            get
            {
                return _fld__CreationDate;
            }
            set
            {
                OdbClassHelper.CheckAssign(this, "CreationDate", _fld__CreationDate, value);
                _fld__CreationDate = value;
                FirePropertyChanged("CreationDate");
            }
        }
        [DateValue]
		public virtual DateTime LastLoginDate
        {
            get
            {
                return _fld__LastLoginDate;
            }
            set
            {
                OdbClassHelper.CheckAssign(this, "LastLoginDate", _fld__LastLoginDate, value);
                _fld__LastLoginDate = value;
                FirePropertyChanged("LastLoginDate");
            }
        }
        /// <summary>
        /// SetPassword updates this only for objects that are not in the New state.
        /// </summary>
        [DateValue]
		public virtual DateTime LastPasswordChangedDate
        {
            get
            {
                return _fld__LastPasswordChangedDate;
            }
            set
            {
                OdbClassHelper.CheckAssign(this, "LastPasswordChangedDate", _fld__LastPasswordChangedDate, value);
                _fld__LastPasswordChangedDate = value;
                FirePropertyChanged("LastPasswordChangedDate");
            }
        }
        [DateValue]
		public virtual DateTime LastLockoutDate
        {
            get
            {
                return _fld__LastLockoutDate;
            }
            set
            {
                OdbClassHelper.CheckAssign(this, "LastLockoutDate", _fld__LastLockoutDate, value);
                _fld__LastLockoutDate = value;
                FirePropertyChanged("LastLockoutDate");
            }
        }
        /// <summary>
        /// FieldName maps this property to the shorter column FailedPassAttemptCount. nn_LoadDSData
        /// and nn_SaveDSData use that column name, not the property name.
        /// </summary>
        [IntegerValue(FieldName = "FailedPassAttemptCount")] 
		public virtual int FailedPasswordAttemptCount
        {
            get
            {
                return _fld__FailedPasswordAttemptCount;
            }
            set
            {
                OdbClassHelper.CheckAssign(this, "FailedPasswordAttemptCount", _fld__FailedPasswordAttemptCount, value);
                _fld__FailedPasswordAttemptCount = value;
                FirePropertyChanged("FailedPasswordAttemptCount");
            }
        }
        /// <summary>
        /// Stored in the column FailedPassAttemptWndStart and subject to the same pre-1753 reset in
        /// VerifyObject as the other dates.
        /// </summary>
        [DateValue(FieldName = "FailedPassAttemptWndStart")]
		public virtual DateTime FailedPasswordAttemptWindowStart
        {
            get
            {
                return _fld__FailedPasswordAttemptWindowStart;
            }
            set
            {
                OdbClassHelper.CheckAssign(this, "FailedPasswordAttemptWindowStart", _fld__FailedPasswordAttemptWindowStart, value);
                _fld__FailedPasswordAttemptWindowStart = value;
                FirePropertyChanged("FailedPasswordAttemptWindowStart");
            }
        }
        /// <summary>
        /// Stored in the column FailedPassAnsAttemptCount; the load and save code must use that
        /// exact name.
        /// </summary>
        [IntegerValue(FieldName = "FailedPassAnsAttemptCount")]
		public virtual int FailedPasswordAnswerAttemptCount
        {
            get
            {
                return _fld__FailedPasswordAnswerAttemptCount;
            }
            set
            {
                OdbClassHelper.CheckAssign(this, "FailedPasswordAnswerAttemptCount", _fld__FailedPasswordAnswerAttemptCount, value);
                _fld__FailedPasswordAnswerAttemptCount = value;
                FirePropertyChanged("FailedPasswordAnswerAttemptCount");
            }
        }
		/// <summary>
		/// Stored in the column FailedPassAnsAttemptWndStart.
		/// </summary>
		[DateValue(FieldName="FailedPassAnsAttemptWndStart")]
        public virtual DateTime FailedPasswordAnswerAttemptWindowStart
        {
            get
            {
                return _fld__FailedPasswordAnswerAttemptWindowStart;
            }
            set
            {
                OdbClassHelper.CheckAssign(this, "FailedPasswordAnswerAttemptWindowStart", _fld__FailedPasswordAnswerAttemptWindowStart, value);
                _fld__FailedPasswordAnswerAttemptWindowStart = value;
                FirePropertyChanged("FailedPasswordAnswerAttemptWindowStart");
            }
        }
        /// <summary>
        /// StringValue without a Length, so nn_verifyData applies no limit to it.
        /// </summary>
        [StringValue] 
		public virtual string Comment
        {
            get
            {
                return _fld__Comment;
            }
            set
            {
                OdbClassHelper.CheckAssign(this, "Comment", _fld__Comment, value);
                _fld__Comment = value;
                FirePropertyChanged("Comment");
            }
        }
        /// <summary>
        /// Created lazily by Roles or Roles_static and replaced on every load. Both properties
        /// return this single shared instance.
        /// </summary>
        private Relation__Roles _fld__Roles;

		/// <summary>
		/// Transient relation of the UsersInRole rows whose User_lnk points at this user. Every
		/// read refreshes it with a key built from this user's primary key.
		/// </summary>
		[RelationTo(ChildLinkProperty = "User_lnk", Transient = true)]
        public virtual Relation__Roles Roles
        {
            get
            {
                if ( _fld__Roles == null )
                    _fld__Roles = new Relation__Roles(this, "User_lnk", false);
                // The refresh runs on every get, not only the first, so code that reads Roles
                // several times refreshes each time.
                _fld__Roles.DoAutoRefresh(new UsersInRole.FK__User_lnk(((IOdbClass)this).GetPrimaryKey()));    
                return _fld__Roles;
            }
        }

		/// <summary>
		/// Returns the same instance as Roles but without the refresh. nn_LoadedDSData and
		/// DeleteObject read items through it.
		/// </summary>
		public virtual Relation__Roles Roles_static
        {
            get
            {
                if ( _fld__Roles == null )
                    _fld__Roles = new Relation__Roles(this, "User_lnk", false);
                return _fld__Roles;
            }
        }

        /// <summary>
        /// Cached Profile, keyed by this user's own UserId. The UserId setter, nn_LoadDSData and
        /// nn_undo unresolve it.
        /// </summary>
        private LinkToValue<Profile> _fld__Profile = new LinkToValue<Profile>();

        /// <summary>
        /// The profile of a user.
        /// </summary>
        [LinkTo(LinkFields="UserId", Constraint=ConstraintModes.OnNoConstraint, Indexed = false)]
        public virtual Profile Profile
        {
            get
            {
				// The Profile uses the user's UserId as its key, so an unset id gives a null
				// Profile without any lookup.
				if ( _fld__UserId == default(Guid) )
					_fld__Profile.ResolveNull();
				else
					_fld__Profile.Resolve(new Profile.PrimaryKey(((IOdbView)this).Provider, _fld__UserId), this);
                return _fld__Profile.Value;
            }
            set
            {
				// Assigning a Profile rewrites this user's UserId with the profile's key, and
				// assigning null sets UserId to Guid.Empty. Either way, the user's own primary key
				// changes.
				OdbClassHelper.CheckLinkAssign(this, "Profile", _fld__Profile, value);
				if ( value == null )
					UserId = default(Guid);
				else
				{
					object[] keys = ((IOdbClass)value).GetPrimaryKey().Keys();
					UserId = (Guid)keys[0];
				}
            }
        }
        /// <summary>
        /// Delegate behind PropertyChanged. Add and remove are synchronized on the instance, and
        /// FirePropertyChanged hands the delegate to the helper; it is null when there are no
        /// subscribers.
        /// </summary>
        private PropertyChangedEventHandler d;

        /// <summary>
        /// PropertyChanged handling
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { d += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { d -= value; }
        }

        /// <summary>
        /// trigger property changed event
        /// </summary>
        public virtual void FirePropertyChanged(string propertyName)
        {
            // Every setter calls this after writing its field, so handlers see the new value.
            // nn_undo and nn_LoadDSData assign fields directly and raise no events.
            OdbClassHelper.PropertyChanged(d, this, propertyName);
        }

        /// <summary>
        /// create primary key reference for object
        /// </summary>
        ObKey IOdbClass.GetPrimaryKey()
        {
            // Example: a user never given an id has UserId Guid.Empty and gets a key built from
            // DBNull.Value, not a key holding Guid.Empty.
            if (_fld__UserId == default(Guid))
                return new PrimaryKey(nn_provider, DBNull.Value);
            else
                return new PrimaryKey(nn_provider, _fld__UserId);

        }

        #region Public PrimaryKey Class

        /// <summary>
        /// Primary key definition for class User
        /// </summary>
        public class PrimaryKey : ObKey
        {
        	
            /// <summary>
            /// Single-column key. Keys, KeysEqual and KeysHash all read only this Guid.
            /// </summary>
            private Guid f__UserId;
            
            /// <summary>
            /// construct ObKey for class User
            /// </summary>
            /// <param name="_provider"></param>
            /// <param name="p__UserId"></param>
        	
            public PrimaryKey(OdbDataProvider _provider, Guid p__UserId)
                : base(_provider)
            {
                f__UserId = p__UserId;
            }

	        /// <summary>
    	    /// construct ObKey for class User from generic key
	        /// </summary>
            /// <param name="key"></param>
            public PrimaryKey(ObKey key)
                : base(key)
            {
                // Copies from any ObKey whose first key part is a Guid; any other type in that
                // position makes the cast throw.
                object[] keys = key.Keys();
                f__UserId = (Guid)keys[0];
            }
	 
        
        	
            /// <summary>
            /// construct ObKey for class User
            /// </summary>
            /// <param name="_provider"></param>
            /// <param name="_null"></param>
            public PrimaryKey(OdbDataProvider _provider, DBNull _null)
                : base(_provider, _null)
            {
            }
            
            /// <summary>
            /// Casts the argument to PrimaryKey, so it expects to be compared only with keys of the
            /// same type.
            /// </summary>
            protected override bool KeysEqual(ObKey key)
            {
                return f__UserId == ((PrimaryKey)key).f__UserId;
            }
            
            protected override int KeysHash()
            {
                return f__UserId.GetHashCode();
            }
	
            /// <summary>
            /// Builds a new one-element array on each call; readers such as the ObKey constructors
            /// take element 0.
            /// </summary>
            public override object[] Keys()
            {
                object[] keys = new object[1];
            	
                keys[0] = f__UserId;
                return keys;
            }

        }
        #endregion

        #region Public FK__Application Class

        /// <summary>
        /// Foreign key definition for automatic foreign object resolution.
        /// </summary>
        public class FK__Application : ObKey
        {
            /// <summary>
            /// Holds the ApplicationId this user points at. nn_GetForeignKey builds it for index 0
            /// or for the type FK__Application.
            /// </summary>
            private Guid f__ApplicationId;
            
            /// <summary>
            /// construct ObKey for class User
            /// </summary>
            /// <param name="_provider"></param>
            /// <param name="p__ApplicationId"></param>
            public FK__Application(OdbDataProvider _provider, Guid p__ApplicationId)
                : base(_provider)
            {
                f__ApplicationId = p__ApplicationId;
            }

	        /// <summary>
    	    /// construct ObKey for class User from generic key
	        /// </summary>
            /// <param name="key"></param>
            
            public FK__Application(ObKey key)
                : base(key)
            {
                // Takes element 0 of the source key as a Guid, the same rule as PrimaryKey(ObKey).
                object[] keys = key.Keys();
                f__ApplicationId = (Guid)keys[0];
            }

            /// <summary>
            /// construct ObKey for class User
            /// </summary>
            /// <param name="_provider"></param>
            /// <param name="_null"></param>
            public FK__Application(OdbDataProvider _provider, DBNull _null)
                : base(_provider, _null)
            {
            }

            /// <summary>
            /// Assumes the other key is also an FK__Application, because it is cast without a
            /// check.
            /// </summary>
            protected override bool KeysEqual(ObKey key)
            {
                return f__ApplicationId == ((FK__Application)key).f__ApplicationId;
            }
            
            protected override int KeysHash()
            {
                return f__ApplicationId.GetHashCode();
            }
	
            public override object[] Keys()
            {
                object[] keys = new object[1];
            	
                keys[0] = f__ApplicationId;
                return keys;
            }
        }

        #endregion
		
        #region Public Relation__Roles class

        /// <summary>
        /// Relation for resolution of child objects.
        /// </summary>
        public class Relation__Roles : Relation<UsersInRole>
        {
            /// <summary>
            /// Relation for resolution of child objects.
            /// </summary>
            /// <param name="parent"></param>
            /// <param name="linkProperty"></param>
            /// <param name="fLoaded"></param>                    
            public Relation__Roles(IOdbClass parent, string linkProperty, bool fLoaded)
                : base(parent, linkProperty, fLoaded)
            {
            }
        }
        #endregion
        #region Public FK__Profile Class

        /// <summary>
        /// Foreign key definition for automatic foreign object resolution.
        /// </summary>
        public class FK__Profile : ObKey
        {
            /// <summary>
            /// Holds the UserId used to link the Profile. nn_GetForeignKey builds it for index 1 or
            /// for the type FK__Profile.
            /// </summary>
            private Guid f__UserId;
            
            /// <summary>
            /// construct ObKey for class User
            /// </summary>
            /// <param name="_provider"></param>
            /// <param name="p__UserId"></param>
            public FK__Profile(OdbDataProvider _provider, Guid p__UserId)
                : base(_provider)
            {
                f__UserId = p__UserId;
            }

	        /// <summary>
    	    /// construct ObKey for class User from generic key
	        /// </summary>
            /// <param name="key"></param>
            
            public FK__Profile(ObKey key)
                : base(key)
            {
                // Takes element 0 of the source key as a Guid.
                object[] keys = key.Keys();
                f__UserId = (Guid)keys[0];
            }

            /// <summary>
            /// construct ObKey for class User
            /// </summary>
            /// <param name="_provider"></param>
            /// <param name="_null"></param>
            public FK__Profile(OdbDataProvider _provider, DBNull _null)
                : base(_provider, _null)
            {
            }

            /// <summary>
            /// Assumes the other key is an FK__Profile, because it is cast without a check.
            /// </summary>
            protected override bool KeysEqual(ObKey key)
            {
                return f__UserId == ((FK__Profile)key).f__UserId;
            }
            
            protected override int KeysHash()
            {
                return f__UserId.GetHashCode();
            }
	
            public override object[] Keys()
            {
                object[] keys = new object[1];
            	
                keys[0] = f__UserId;
                return keys;
            }
        }

        #endregion

        /// <summary>
        /// Load object from data segment
        /// </summary>
        IOdbView IOdbView.LoadDSData(OdbSerializationLoad serInfo)
        {
            // Loading runs in three steps: BeginLoadClass, then nn_LoadDSData to fill the fields,
            // then EndLoadClass. EndLoadClass receives the four framework fields by ref and
            // returns the IOdbView that the caller gets.
            OdbClassHelper.BeginLoadClass(this, serInfo);
            nn_LoadDSData(serInfo);
            return OdbClassHelper.EndLoadClass(this, serInfo, ref nn_state, ref nn_transaction, ref nn_provider, ref nn_cache);
        }

        /// <summary>
        /// Reads each column twice from serInfo, with false for the working value and true for the
        /// original. The column names must match those in nn_SaveDSData, including the shortened
        /// FailedPass names.
        /// </summary>
        protected virtual void nn_LoadDSData(OdbSerializationLoad serInfo)
        {
            _fld__UserId = GuidValueAttribute.ValueFromDS(serInfo.GetValue("UserId", false));
            _org__UserId = GuidValueAttribute.ValueFromDS(serInfo.GetValue("UserId", true));
            _fld__ApplicationId = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ApplicationId", false));
            _org__ApplicationId = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ApplicationId", true));
            // The link is reset because ApplicationId has just been overwritten underneath it.
            _fld__Application.Unresolve();
            _fld__UserName = (string)serInfo.GetValue("UserName", false);
            _org__UserName = (string)serInfo.GetValue("UserName", true);
            _fld__LoweredUserName = (string)serInfo.GetValue("LoweredUserName", false);
            _org__LoweredUserName = (string)serInfo.GetValue("LoweredUserName", true);
            _fld__MobileAlias = (string)serInfo.GetValue("MobileAlias", false);
            _org__MobileAlias = (string)serInfo.GetValue("MobileAlias", true);
            _fld__IsAnonymous = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("IsAnonymous", false));
            _org__IsAnonymous = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("IsAnonymous", true));
            _fld__LastActivityDate = DateValueAttribute.ValueFromDS(serInfo.GetValue("LastActivityDate", false));
            _org__LastActivityDate = DateValueAttribute.ValueFromDS(serInfo.GetValue("LastActivityDate", true));
            _fld__Password = (string)serInfo.GetValue("Password", false);
            _org__Password = (string)serInfo.GetValue("Password", true);
            // PasswordFormat comes back through EnumValueAttribute and is cast to
            // MembershipPasswordFormat.
            _fld__PasswordFormat = (MembershipPasswordFormat)EnumValueAttribute.ValueFromDS(serInfo.GetValue("PasswordFormat", false));
            _org__PasswordFormat = (MembershipPasswordFormat)EnumValueAttribute.ValueFromDS(serInfo.GetValue("PasswordFormat", true));
            _fld__PasswordSalt = (string)serInfo.GetValue("PasswordSalt", false);
            _org__PasswordSalt = (string)serInfo.GetValue("PasswordSalt", true);
            _fld__MobilePIN = (string)serInfo.GetValue("MobilePIN", false);
            _org__MobilePIN = (string)serInfo.GetValue("MobilePIN", true);
            _fld__Email = (string)serInfo.GetValue("Email", false);
            _org__Email = (string)serInfo.GetValue("Email", true);
            _fld__LoweredEmail = (string)serInfo.GetValue("LoweredEmail", false);
            _org__LoweredEmail = (string)serInfo.GetValue("LoweredEmail", true);
            _fld__PasswordQuestion = (string)serInfo.GetValue("PasswordQuestion", false);
            _org__PasswordQuestion = (string)serInfo.GetValue("PasswordQuestion", true);
            _fld__PasswordAnswer = (string)serInfo.GetValue("PasswordAnswer", false);
            _org__PasswordAnswer = (string)serInfo.GetValue("PasswordAnswer", true);
            _fld__IsApproved = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("IsApproved", false));
            _org__IsApproved = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("IsApproved", true));
            _fld__IsLockedOut = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("IsLockedOut", false));
            _org__IsLockedOut = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("IsLockedOut", true));
            _fld__CreationDate = DateValueAttribute.ValueFromDS(serInfo.GetValue("CreationDate", false));
            _org__CreationDate = DateValueAttribute.ValueFromDS(serInfo.GetValue("CreationDate", true));
            _fld__LastLoginDate = DateValueAttribute.ValueFromDS(serInfo.GetValue("LastLoginDate", false));
            _org__LastLoginDate = DateValueAttribute.ValueFromDS(serInfo.GetValue("LastLoginDate", true));
            _fld__LastPasswordChangedDate = DateValueAttribute.ValueFromDS(serInfo.GetValue("LastPasswordChangedDate", false));
            _org__LastPasswordChangedDate = DateValueAttribute.ValueFromDS(serInfo.GetValue("LastPasswordChangedDate", true));
            _fld__LastLockoutDate = DateValueAttribute.ValueFromDS(serInfo.GetValue("LastLockoutDate", false));
            _org__LastLockoutDate = DateValueAttribute.ValueFromDS(serInfo.GetValue("LastLockoutDate", true));
            // Uses the column name FailedPassAttemptCount from the property's FieldName, not the
            // property name.
            _fld__FailedPasswordAttemptCount = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("FailedPassAttemptCount", false));
            _org__FailedPasswordAttemptCount = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("FailedPassAttemptCount", true));
            _fld__FailedPasswordAttemptWindowStart = DateValueAttribute.ValueFromDS(serInfo.GetValue("FailedPassAttemptWndStart", false));
            _org__FailedPasswordAttemptWindowStart = DateValueAttribute.ValueFromDS(serInfo.GetValue("FailedPassAttemptWndStart", true));
            _fld__FailedPasswordAnswerAttemptCount = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("FailedPassAnsAttemptCount", false));
            _org__FailedPasswordAnswerAttemptCount = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("FailedPassAnsAttemptCount", true));
            _fld__FailedPasswordAnswerAttemptWindowStart = DateValueAttribute.ValueFromDS(serInfo.GetValue("FailedPassAnsAttemptWndStart", false));
            _org__FailedPasswordAnswerAttemptWindowStart = DateValueAttribute.ValueFromDS(serInfo.GetValue("FailedPassAnsAttemptWndStart", true));
            _fld__Comment = (string)serInfo.GetValue("Comment", false);
            _org__Comment = (string)serInfo.GetValue("Comment", true);
            // A new relation instance replaces any earlier one, so role lists held from before the
            // load are discarded.
            _fld__Roles = new Relation__Roles(this, "User_lnk", false);
            _fld__Profile.Unresolve();
        }

        /// <summary>
        /// opportunity to resolve class associations after object has been loaded
        /// </summary>
        void IOdbView.LoadedDSData(GroupLoader loader)
        {
            // Called after LoadDSData, once the loader holds the group; it delegates to the
            // overridable nn_LoadedDSData.
            nn_LoadedDSData(loader);
        }

        protected virtual void nn_LoadedDSData(GroupLoader loader)
        {
            // Application is touched only when LinkToAttribute.LoadedInGroup returns true for this
            // loader. Reading the property is what resolves the link before PreloadLink receives
            // it.
            if ( LinkToAttribute.LoadedInGroup(loader, null) )
	                        LinkToAttribute.PreloadLink(Application);
             // Uses Roles_static, so the relation is filled from the group loader with this user's
             // UsersInRole key and does not go through the refresh in the Roles getter.
             Roles_static.LoadRelation2(loader, new UsersInRole.FK__User_lnk(((IOdbClass)this).GetPrimaryKey()), null);
            if ( LinkToAttribute.LoadedInGroup(loader, null) )
	                        LinkToAttribute.PreloadLink(Profile);
        }

        /// <summary>
        /// save object to data segment
        /// </summary>
        void IOdbView.SaveDSData(OdbSerializationSave serInfo)
        {
            // SaveClass runs before the columns are written.
            OdbClassHelper.SaveClass(this, serInfo);
            nn_SaveDSData(serInfo);
        }

        /// <summary>
        /// Each column is written with its current value, its original value and its CLR type.
        /// PasswordFormat goes out as int, and the booleans go through SaveAsBool.
        /// </summary>
        protected virtual void nn_SaveDSData(OdbSerializationSave serInfo)
        {
            serInfo.SetValue("UserId", this, GuidValueAttribute.ValueToDS(_fld__UserId), GuidValueAttribute.ValueToDS(_org__UserId), typeof(Guid));
            serInfo.SetValue("ApplicationId", this, GuidValueAttribute.ValueToDS(_fld__ApplicationId), GuidValueAttribute.ValueToDS(_org__ApplicationId), typeof(Guid));
            serInfo.SetValue("UserName", this, _fld__UserName, _org__UserName, typeof(string));
            serInfo.SetValue("LoweredUserName", this, _fld__LoweredUserName, _org__LoweredUserName, typeof(string));
            serInfo.SetValue("MobileAlias", this, _fld__MobileAlias, _org__MobileAlias, typeof(string));
            serInfo.SetValue("IsAnonymous", this, BooleanValueAttribute.SaveAsBool(_fld__IsAnonymous), BooleanValueAttribute.SaveAsBool(_org__IsAnonymous), typeof(bool));
            serInfo.SetValue("LastActivityDate", this, DateValueAttribute.ValueToDS(_fld__LastActivityDate), DateValueAttribute.ValueToDS(_org__LastActivityDate), typeof(DateTime));
            serInfo.SetValue("Password", this, _fld__Password, _org__Password, typeof(string));
            serInfo.SetValue("PasswordFormat", this, (int)_fld__PasswordFormat, (int)_org__PasswordFormat, typeof(int));
            serInfo.SetValue("PasswordSalt", this, _fld__PasswordSalt, _org__PasswordSalt, typeof(string));
            serInfo.SetValue("MobilePIN", this, _fld__MobilePIN, _org__MobilePIN, typeof(string));
            serInfo.SetValue("Email", this, _fld__Email, _org__Email, typeof(string));
            serInfo.SetValue("LoweredEmail", this, _fld__LoweredEmail, _org__LoweredEmail, typeof(string));
            serInfo.SetValue("PasswordQuestion", this, _fld__PasswordQuestion, _org__PasswordQuestion, typeof(string));
            serInfo.SetValue("PasswordAnswer", this, _fld__PasswordAnswer, _org__PasswordAnswer, typeof(string));
            serInfo.SetValue("IsApproved", this, BooleanValueAttribute.SaveAsBool(_fld__IsApproved), BooleanValueAttribute.SaveAsBool(_org__IsApproved), typeof(bool));
            serInfo.SetValue("IsLockedOut", this, BooleanValueAttribute.SaveAsBool(_fld__IsLockedOut), BooleanValueAttribute.SaveAsBool(_org__IsLockedOut), typeof(bool));
            serInfo.SetValue("CreationDate", this, DateValueAttribute.ValueToDS(_fld__CreationDate), DateValueAttribute.ValueToDS(_org__CreationDate), typeof(DateTime));
            serInfo.SetValue("LastLoginDate", this, DateValueAttribute.ValueToDS(_fld__LastLoginDate), DateValueAttribute.ValueToDS(_org__LastLoginDate), typeof(DateTime));
            serInfo.SetValue("LastPasswordChangedDate", this, DateValueAttribute.ValueToDS(_fld__LastPasswordChangedDate), DateValueAttribute.ValueToDS(_org__LastPasswordChangedDate), typeof(DateTime));
            serInfo.SetValue("LastLockoutDate", this, DateValueAttribute.ValueToDS(_fld__LastLockoutDate), DateValueAttribute.ValueToDS(_org__LastLockoutDate), typeof(DateTime));
            serInfo.SetValue("FailedPassAttemptCount", this, IntegerValueAttribute.ValueToDS(_fld__FailedPasswordAttemptCount), IntegerValueAttribute.ValueToDS(_org__FailedPasswordAttemptCount), typeof(int));
            serInfo.SetValue("FailedPassAttemptWndStart", this, DateValueAttribute.ValueToDS(_fld__FailedPasswordAttemptWindowStart), DateValueAttribute.ValueToDS(_org__FailedPasswordAttemptWindowStart), typeof(DateTime));
            serInfo.SetValue("FailedPassAnsAttemptCount", this, IntegerValueAttribute.ValueToDS(_fld__FailedPasswordAnswerAttemptCount), IntegerValueAttribute.ValueToDS(_org__FailedPasswordAnswerAttemptCount), typeof(int));
            serInfo.SetValue("FailedPassAnsAttemptWndStart", this, DateValueAttribute.ValueToDS(_fld__FailedPasswordAnswerAttemptWindowStart), DateValueAttribute.ValueToDS(_org__FailedPasswordAnswerAttemptWindowStart), typeof(DateTime));
            serInfo.SetValue("Comment", this, _fld__Comment, _org__Comment, typeof(string));
        }

        /// <summary>
        /// create from provider.
        /// </summary>
        public virtual void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache)
        {
            // Snapshots the current values as the originals first, so a later undo returns to the
            // values at creation rather than to defaults.
            nn_committed();
            OdbClassHelper.CreateClass(this, tran, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
        }
        
        /// <summary>
		/// undelete the object
		/// </summary>
		void IOdbClass.Undelete()
        {
            // State changes go through the helper's ref parameter; no field values are restored
            // here.
            OdbClassHelper.UndeleteClass(this, ref nn_state);
        }

        /// <summary>
		/// attach to another provider
		/// </summary>
		void IOdbView.Attach(OdbDataProvider provider, ObDataCache cache)
        {
            // Moves the object to another provider and cache. The helper may change the state
            // along with the provider and cache references.
            OdbClassHelper.AttachProvider(this, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
        }

        /// <summary>
        ///  delete from provider.
		/// </summary>
		public virtual void Delete()
        {
            // Role links are checked before the helper changes the state to deleted.
            nn_DeleteObject();
            OdbClassHelper.DeleteClass(this, ref nn_state);
        }
        
        protected virtual void nn_DeleteObject()
        {
             // Passes this user's key, as a UsersInRole.FK__User_lnk, to the relation's delete
             // check for the User_lnk property.
             Roles.CheckDelete(new UsersInRole.FK__User_lnk(((IOdbClass)this).GetPrimaryKey()), "User_lnk");
        }

        /// <summary>
		/// verify attribute values of object
		/// </summary>
		void IOdbClass.BeginCommit()
        {
            // VerifyClass runs first, then the checks in nn_verifyData. The first failure throws
            // and stops the rest.
            OdbClassHelper.VerifyClass(this);
            nn_verifyData();
        }

        /// <summary>
        /// UserName, LoweredUserName, Password and PasswordSalt must be non-null, or
        /// MandatoryException is thrown. The other strings may be null, but any non-null value over
        /// its limit throws LengthException. Example: a 17-character MobilePIN fails its limit of
        /// 16, while a null one passes.
        /// </summary>
        protected virtual void nn_verifyData()
        {
            // UserName
            if (UserName != null)
            {
                // The length is counted in UTF-16 chars, as string.Length counts them, so a
                // 256-character name passes and one of 257 fails.
                if (UserName.Length > 256)
                    throw (new LengthException("UserName", 256));
            }
            else
                throw (new MandatoryException("UserName"));
            // LoweredUserName
            if (LoweredUserName != null)
            {
                if (LoweredUserName.Length > 256)
                    throw (new LengthException("LoweredUserName", 256));
            }
            else
                throw (new MandatoryException("LoweredUserName"));
            // MobileAlias
            if (MobileAlias != null)
            {
                // Only checked when the value is non-null, so there is no MandatoryException
                // branch.
                if (MobileAlias.Length > 16)
                    throw (new LengthException("MobileAlias", 16));
            }
            // Password
            if (Password != null)
            {
                // The limit matches the 128 in the StringValue attribute on Password.
                if (Password.Length > 128)
                    throw (new LengthException("Password", 128));
            }
            else
                throw (new MandatoryException("Password"));
            // PasswordSalt
            if (PasswordSalt != null)
            {
                // Same rules as Password: mandatory, with a 128-character limit.
                if (PasswordSalt.Length > 128)
                    throw (new LengthException("PasswordSalt", 128));
            }
            else
                throw (new MandatoryException("PasswordSalt"));
            // MobilePIN
            if (MobilePIN != null)
            {
                if (MobilePIN.Length > 16)
                    throw (new LengthException("MobilePIN", 16));
            }
            // Email
            if (Email != null)
            {
                // Email and LoweredEmail share the 256 limit. LoweredEmail is derived from Email,
                // so both normally have the same length.
                if (Email.Length > 256)
                    throw (new LengthException("Email", 256));
            }
            // LoweredEmail
            if (LoweredEmail != null)
            {
                if (LoweredEmail.Length > 256)
                    throw (new LengthException("LoweredEmail", 256));
            }
            // PasswordQuestion
            if (PasswordQuestion != null)
            {
                if (PasswordQuestion.Length > 256)
                    throw (new LengthException("PasswordQuestion", 256));
            }
            // PasswordAnswer
            if (PasswordAnswer != null)
            {
                // The answer's limit is 128, half the question's 256.
                if (PasswordAnswer.Length > 128)
                    throw (new LengthException("PasswordAnswer", 128));
            }
            // Comment
            if (Comment != null)
            {
            }
        }
		
        /// <summary>
		/// join transaction
		/// </summary>
		/// <param name="tran"></param>
		void IOdbClass.Join(Transaction tran)
        {
            // The helper stores the transaction and updates the state through its ref parameters.
            OdbClassHelper.JoinTransaction(this, tran, ref nn_transaction, ref nn_state);
        }

        /// <summary>
		/// signal leaving a transaction
		/// </summary>
		/// <param name="tran"></param>
		/// <param name="undo"></param>
		void IOdbClass.Leave(Transaction tran, bool undo)
        {
            // The helper updates the transaction and state first. Then the field copies are synced
            // in the direction the undo flag selects: back to the originals, or forward to a new
            // baseline.
            OdbClassHelper.LeaveTransaction(this, tran, undo, ref nn_transaction, ref nn_state);
            if ( undo )
                nn_undo();
            else
                nn_committed();
        }

        /// <summary>
        /// Restores every working field from its original and unresolves both links. No
        /// PropertyChanged events are raised, and the Roles relation is left as it is.
        /// </summary>
        protected virtual void nn_undo()
        {
            _fld__UserId = _org__UserId;
            _fld__ApplicationId = _org__ApplicationId;
            _fld__Application.Unresolve();
            _fld__UserName = _org__UserName;
            _fld__LoweredUserName = _org__LoweredUserName;
            _fld__MobileAlias = _org__MobileAlias;
            _fld__IsAnonymous = _org__IsAnonymous;
            _fld__LastActivityDate = _org__LastActivityDate;
            _fld__Password = _org__Password;
            _fld__PasswordFormat = _org__PasswordFormat;
            _fld__PasswordSalt = _org__PasswordSalt;
            _fld__MobilePIN = _org__MobilePIN;
            _fld__Email = _org__Email;
            _fld__LoweredEmail = _org__LoweredEmail;
            _fld__PasswordQuestion = _org__PasswordQuestion;
            _fld__PasswordAnswer = _org__PasswordAnswer;
            _fld__IsApproved = _org__IsApproved;
            _fld__IsLockedOut = _org__IsLockedOut;
            _fld__CreationDate = _org__CreationDate;
            _fld__LastLoginDate = _org__LastLoginDate;
            _fld__LastPasswordChangedDate = _org__LastPasswordChangedDate;
            _fld__LastLockoutDate = _org__LastLockoutDate;
            _fld__FailedPasswordAttemptCount = _org__FailedPasswordAttemptCount;
            _fld__FailedPasswordAttemptWindowStart = _org__FailedPasswordAttemptWindowStart;
            _fld__FailedPasswordAnswerAttemptCount = _org__FailedPasswordAnswerAttemptCount;
            _fld__FailedPasswordAnswerAttemptWindowStart = _org__FailedPasswordAnswerAttemptWindowStart;
            _fld__Comment = _org__Comment;
            _fld__Profile.Unresolve();
        }

        /// <summary>
        /// Makes the current values the new baseline. The links are not touched, because the keys
        /// they depend on keep their values.
        /// </summary>
        protected virtual void nn_committed()
        {
            _org__UserId = _fld__UserId;
            _org__ApplicationId = _fld__ApplicationId;
            _org__UserName = _fld__UserName;
            _org__LoweredUserName = _fld__LoweredUserName;
            _org__MobileAlias = _fld__MobileAlias;
            _org__IsAnonymous = _fld__IsAnonymous;
            _org__LastActivityDate = _fld__LastActivityDate;
            _org__Password = _fld__Password;
            _org__PasswordFormat = _fld__PasswordFormat;
            _org__PasswordSalt = _fld__PasswordSalt;
            _org__MobilePIN = _fld__MobilePIN;
            _org__Email = _fld__Email;
            _org__LoweredEmail = _fld__LoweredEmail;
            _org__PasswordQuestion = _fld__PasswordQuestion;
            _org__PasswordAnswer = _fld__PasswordAnswer;
            _org__IsApproved = _fld__IsApproved;
            _org__IsLockedOut = _fld__IsLockedOut;
            _org__CreationDate = _fld__CreationDate;
            _org__LastLoginDate = _fld__LastLoginDate;
            _org__LastPasswordChangedDate = _fld__LastPasswordChangedDate;
            _org__LastLockoutDate = _fld__LastLockoutDate;
            _org__FailedPasswordAttemptCount = _fld__FailedPasswordAttemptCount;
            _org__FailedPasswordAttemptWindowStart = _fld__FailedPasswordAttemptWindowStart;
            _org__FailedPasswordAnswerAttemptCount = _fld__FailedPasswordAnswerAttemptCount;
            _org__FailedPasswordAnswerAttemptWindowStart = _fld__FailedPasswordAnswerAttemptWindowStart;
            _org__Comment = _fld__Comment;
        }

        ObKey IOdbClass.GetForeignKey(int index)
        {
            // Delegates to the overridable index variant.
            return nn_GetForeignKey(index);
        }

        ObKey IOdbClass.GetForeignKey(Type keyType)
        {
            // Delegates to the overridable type variant.
            return nn_GetForeignKey(keyType);
        }

        /// <summary>
        /// Index 0 means Application and index 1 means Profile, matching the type overload; any
        /// other index returns null. An unset key becomes a DBNull key, as in GetPrimaryKey.
        /// </summary>
        protected virtual ObKey nn_GetForeignKey(int index)
        {
            if (index == 0)
            {
                if (_fld__ApplicationId == default(Guid))
                    return new FK__Application(((IOdbView)this).Provider, DBNull.Value);
                else
                    return new FK__Application(((IOdbView)this).Provider, _fld__ApplicationId);
            }
            if (index == 1)
            {
                if (_fld__UserId == default(Guid))
                    return new FK__Profile(((IOdbView)this).Provider, DBNull.Value);
                else
                    return new FK__Profile(((IOdbView)this).Provider, _fld__UserId);
            }

            return null;
        }

        /// <summary>
        /// Any type other than FK__Application or FK__Profile returns null. Both branches build
        /// their key the same way as the index variant.
        /// </summary>
        protected virtual ObKey nn_GetForeignKey(Type keyType)
        {
            if (keyType == typeof(FK__Application))
            {
                if (_fld__ApplicationId == default(Guid))
                    return new FK__Application(((IOdbView)this).Provider, DBNull.Value);
                else
                    return new FK__Application(((IOdbView)this).Provider, _fld__ApplicationId);
            }
            if (keyType == typeof(FK__Profile))
            {
                if (_fld__UserId == default(Guid))
                    return new FK__Profile(((IOdbView)this).Provider, DBNull.Value);
                else
                    return new FK__Profile(((IOdbView)this).Provider, _fld__UserId);
            }

            return null;
        }
        /// <summary>
        /// create from application and username
        /// </summary>
        public User(Guid applicationId, string username)
            : this()
        {
            // Assigns a fresh Guid as UserId, so every user built this way gets a new primary key.
            // Each of these setters runs its check and raises PropertyChanged.
            UserId = Guid.NewGuid();
            ApplicationId = applicationId;
            UserName = username;
        }

        /// <summary>
        /// return a list of roles
		/// </summary>
        public string[] GetRoles()
        {
            // Iterates Roles, which refreshes the relation, and takes each role's name through the
            // UsersInRole's Role_lnk. With no links, the result is an empty array.
            ArrayList list = new ArrayList();
            foreach ( UsersInRole role in Roles )
                list.Add(role.Role_lnk.RoleName);
            
            return (string[])list.ToArray(typeof(string));
        }
        /// <summary>
		/// add a role.
		/// </summary>
		public void AddRole(Role roles, Transaction trans)
        {
			// Only a UsersInRole row is created in trans; nothing is added to _fld__Roles here, so
			// the link appears in Roles through that getter's refresh.
			UsersInRole link = new UsersInRole();
            link.UserId = UserId;
            link.RoleId = roles.RoleId;
			trans.Create(link);
        }
 
        /// <summary>
        /// set the user's password
        /// </summary>
        internal void SetPassword(string password, string passwordSalt, MembershipPasswordFormat passwordFormat)
        {
            // Stores the three password values through their setters, so each one is checked and
            // raises PropertyChanged.
            Password = password;
            PasswordSalt = passwordSalt;
            PasswordFormat = passwordFormat;
			// A brand-new user keeps the LastPasswordChangedDate it already had. Any other user
			// gets the current local time.
			if ( ((IOdbClass)this).CurrentState != OdbObjectStates.New )
		    	LastPasswordChangedDate = DateTime.Now;
        }
        /// <summary>
		/// Set the current password question/answer.
		/// </summary>
		/// <param name="passwordQuestion"></param>
		/// <param name="passwordAnswer"></param>
		internal void SetPasswordQuestion(string passwordQuestion, string passwordAnswer)
        {
			// Both values pass through their setters unchanged; the length limits are applied only
			// later, in nn_verifyData.
			PasswordQuestion = passwordQuestion;
            PasswordAnswer = passwordAnswer;
        }
        /// <summary>
		/// Get a corresponding membership user object
		/// </summary>
		/// <param name="providerName"></param>
		/// <returns></returns>
		internal MembershipUser GetMembershipUser(string providerName)
        {
            // UserId is passed as the provider user key. Password, salt, answer and the lowered
            // names are not part of the MembershipUser.
            return new MembershipUser(
				providerName,
				UserName,
				UserId,
				Email,
				PasswordQuestion,
				Comment,
				IsApproved,
				IsLockedOut,
				CreationDate,
				LastLoginDate,
				LastActivityDate,
				LastPasswordChangedDate,
				LastLockoutDate);
        }

		public void CreateObject(OdbDataProvider provider)
        {
            // Records the creation time in local time, the same clock SetPassword uses for
            // LastPasswordChangedDate.
            CreationDate = DateTime.Now;
        }
 
		public void VerifyObject()
        {
            // Recomputes the lowered copies from UserName and Email using the current culture's
            // ToLower. UserName must be non-null here, because ToLower is called on it directly.
            LoweredUserName = UserName.ToLower();
            LoweredEmail = Email == null ? null : Email.ToLower();

            // this is for the specific Microsoft SqlDateTime range problem

            if ((LastActivityDate.Year < 1753)  && (LastActivityDate > DateTime.MinValue)) LastActivityDate = DateTime.MinValue;
            // Example: a CreationDate in year 1600 is replaced by DateTime.MinValue.
            // DateTime.MinValue itself is left alone because the second test fails, and any date
            // from year 1753 on is kept.
            if ((CreationDate.Year < 1753) && (CreationDate > DateTime.MinValue)) CreationDate = DateTime.MinValue;
            if ((LastLoginDate.Year < 1753) && (LastLoginDate > DateTime.MinValue)) LastLoginDate = DateTime.MinValue;
            if ((LastPasswordChangedDate.Year < 1753) && (LastPasswordChangedDate > DateTime.MinValue)) LastPasswordChangedDate = DateTime.MinValue;
            if ((LastLockoutDate.Year < 1753) && (LastLockoutDate > DateTime.MinValue)) LastLockoutDate = DateTime.MinValue;
            if ((FailedPasswordAttemptWindowStart.Year < 1753) && (FailedPasswordAttemptWindowStart > DateTime.MinValue))
                FailedPasswordAttemptWindowStart = DateTime.MinValue;
            if ((FailedPasswordAnswerAttemptWindowStart.Year < 1753) && (FailedPasswordAnswerAttemptWindowStart > DateTime.MinValue))
                FailedPasswordAnswerAttemptWindowStart = DateTime.MinValue; 

        }

        public void DeleteObject()
        {
            // The deletes are queued on the user's current transaction, which must be set when
            // this runs.
            Transaction tran = ((IOdbClass)this).CurrentTransaction;

            // Count is read through Roles, which refreshes the relation on each pass, while the
            // items come from Roles_static without a refresh.
            for (int i = 0; i < Roles.Count; i++)
				tran.Delete(Roles_static[i]);
            // Profile is read twice, and each read resolves it from UserId; an unset UserId gives
            // null and skips the delete.
            if (this.Profile != null)
				tran.Delete(this.Profile);
            
        }

	}
}
