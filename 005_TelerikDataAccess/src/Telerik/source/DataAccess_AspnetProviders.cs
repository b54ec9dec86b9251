/*
 * Maps rows of the telerik_Profile table to Profile objects for the Norrinex ORM layer, plus two
 * stored-procedure queries that return lists of Profile. Profile keeps each column twice: the
 * current value and the value last loaded or committed. Both copies are read and written through
 * the serialization info, and leaving a transaction either restores the originals or takes the
 * current values as new originals. UserId is both the primary key and the link to a User, so
 * changing it drops the resolved User and refreshes the foreign key. The MetaData relation holds
 * the UserMetaInfo children whose Parent points at this profile, and the delete paths go through
 * those children. The query classes turn their properties into conditions on the linked User, and
 * the toolbox types expose each query to a designer.
 */
using System.ComponentModel;
using System;
using System.Data;

using Norrinex.ORMapper.Base;


namespace Telerik.DataAccess.AspnetProviders
{
using System;
using Norrinex.ORMapper.Base;
using System.ComponentModel;


[DataSource()]
[NObject(TableName="telerik_Profile")]
public class Profile : IOdbClass, IOdbView, INotifyPropertyChanged, IOdbEventDelete, IOdbEventVerify
{
	//Members

	OdbDataProvider nn_provider = null;
	/// <summary>
	/// Lifecycle state of the object. OdbClassHelper receives this field, nn_transaction,
	/// nn_provider and nn_cache by ref and updates them during create, attach, load, delete and
	/// transaction calls.
	/// </summary>
	OdbObjectStates nn_state;

	#region Implementation of IOdbView

	OdbDataProvider IOdbView.Provider { get { return nn_provider; } }
	#region Cache support
	ObDataCache nn_cache = null;
	ObDataCache IOdbView.Cache { get { return nn_cache; } }
	#endregion
	#endregion

	#region Implementation of IOdbClass
	OdbObjectStates IOdbClass.CurrentState { get { return nn_state; } }
	#region Transaction support
	Transaction nn_transaction = null;
	Transaction IOdbClass.CurrentTransaction { get { return nn_transaction; } }
	#endregion
	#endregion

	//Properties
	#region Property UserId

	#region Delegates and backup fields

	System.Guid _fld__UserId;
	/// <summary>
	/// The _org__ fields hold each column's value as last loaded or committed. nn_undo copies them
	/// back into the _fld__ fields, nn_committed overwrites them, and nn_SaveDSData writes both
	/// copies.
	/// </summary>
	System.Guid _org__UserId;

	#endregion


	[NControlPropertyAttribute(NControlPropertyTypes.PrimaryKey)]
	[GuidValue()]
	public virtual System.Guid UserId
	{
		get
		{
			return _fld__UserId;
		}
		set
		{
			// The primary key goes through CheckCPAssign; the other scalar properties use
			// CheckAssign.
			OdbClassHelper.CheckCPAssign(this,"UserId",_fld__UserId,value);
			_fld__UserId = value;


			FirePropertyChanged("UserId");
			// A new key makes the cached User stale, so the link is unresolved and the next
			// User_lnk read looks the user up again. UpdateFK then refreshes the FK__User_lnk key
			// for the new id.
			this._fld__User_lnk.Unresolve();
			OdbClassHelper.UpdateFK(this, typeof(Profile.FK__User_lnk));
		}
		
	}

	#endregion UserId property

	#region Property PropertyNames

	#region Delegates and backup fields

	string _fld__PropertyNames;
	string _org__PropertyNames;

	#endregion


	[StringValue()]
	public virtual string PropertyNames
	{
		get
		{
			return _fld__PropertyNames;
		}
		set
		{
			OdbClassHelper.CheckAssign(this,"PropertyNames",_fld__PropertyNames,value);
			_fld__PropertyNames = value;


			FirePropertyChanged("PropertyNames");
		}
		
	}

	#endregion PropertyNames property

	#region Property PropertyValuesString

	#region Delegates and backup fields

	string _fld__PropertyValuesString;
	string _org__PropertyValuesString;

	#endregion


	[StringValue()]
	public virtual string PropertyValuesString
	{
		get
		{
			return _fld__PropertyValuesString;
		}
		set
		{
			OdbClassHelper.CheckAssign(this,"PropertyValuesString",_fld__PropertyValuesString,value);
			_fld__PropertyValuesString = value;


			FirePropertyChanged("PropertyValuesString");
		}
		
	}

	#endregion PropertyValuesString property

	#region Property PropertyValuesBinary

	#region Delegates and backup fields

	byte[] _fld__PropertyValuesBinary;
	byte[] _org__PropertyValuesBinary;

	#endregion


	[BinaryValue()]
	public virtual byte[] PropertyValuesBinary
	{
		get
		{
			return _fld__PropertyValuesBinary;
		}
		set
		{
			OdbClassHelper.CheckAssign(this,"PropertyValuesBinary",_fld__PropertyValuesBinary,value);
			_fld__PropertyValuesBinary = value;


			FirePropertyChanged("PropertyValuesBinary");
		}
		
	}

	#endregion PropertyValuesBinary property

	#region Property LastUpdatedDate

	#region Delegates and backup fields

	System.DateTime _fld__LastUpdatedDate;
	System.DateTime _org__LastUpdatedDate;

	#endregion


	[DateValue()]
	public virtual System.DateTime LastUpdatedDate
	{
		get
		{
			return _fld__LastUpdatedDate;
		}
		set
		{
			OdbClassHelper.CheckAssign(this,"LastUpdatedDate",_fld__LastUpdatedDate,value);
			_fld__LastUpdatedDate = value;


			FirePropertyChanged("LastUpdatedDate");
		}
		
	}

	#endregion LastUpdatedDate property

	#region Property User_lnk

	#region Delegates and backup fields

	/// <summary>
	/// Holds the User resolved from UserId; it is unresolved whenever UserId changes or values are
	/// reloaded or undone.
	/// </summary>
	LinkToValue<User> _fld__User_lnk;

	#endregion


	[LinkToAttribute(NonLazy=true ,Indexed=false ,Constraint=ConstraintModes.None ,LinkFields="UserId")]
	public virtual User User_lnk
	{
		get
		{
			// A default Guid means no user, so the link resolves to null without a lookup.
			// Otherwise it resolves through a User.PrimaryKey built from UserId.
			if( _fld__UserId == default(System.Guid) )
				_fld__User_lnk.ResolveNull();
			else
				_fld__User_lnk.Resolve(new User.PrimaryKey (((IOdbView)this).Provider, _fld__UserId), this);

			return _fld__User_lnk.Value;
		}
		set
		{
			// The setter never stores the User directly. It writes UserId, so the key, the foreign
			// key and the link stay in step through the UserId setter.
			OdbClassHelper.CheckLinkAssign(this,"User_lnk",_fld__User_lnk,value);

			if (value == null)
				UserId = default(System.Guid);
			else
			{
				// The first element of the User's primary key is taken as the Guid; a key whose
				// first value is not a Guid makes the cast throw InvalidCastException.
				object[] keys = (value as IOdbClass).GetPrimaryKey().Keys();
				UserId = (System.Guid)keys[0];
			}

		}
		
	}

	#endregion User_lnk property

	#region Property MetaData

	#region Delegates and backup fields

	Relation__MetaData _fld__MetaData;

	#endregion


	[RelationToAttribute(ChildLinkProperty="Parent", Transient=true)]
	public virtual Relation__MetaData MetaData
	{
		get
		{
			if (_fld__MetaData == null)
				_fld__MetaData = new Profile.Relation__MetaData(this ,"Parent" ,false);
			// Every read refreshes the collection against an FK__Parent key built from this
			// profile's primary key. MetaData_static returns the same collection without that
			// refresh.
			_fld__MetaData.DoAutoRefresh(new UserMetaInfo.FK__Parent (((IOdbClass)this).GetPrimaryKey()) );
			return _fld__MetaData;
		}
		
	}

	/// <summary>
	/// Used by loading and by DeleteObject to reach the children without triggering another
	/// refresh.
	/// </summary>
	public virtual Relation__MetaData MetaData_static
	{
		get
		{
			if (_fld__MetaData == null)
				_fld__MetaData = new Profile.Relation__MetaData(this, "Parent", false);
			return _fld__MetaData;
		}

	}

	

	#endregion MetaData

	//Events, delegates and callers

	public event PropertyChangedEventHandler PropertyChanged;
	public virtual void FirePropertyChanged(string propertyName)
	{
		OdbClassHelper.PropertyChanged(PropertyChanged, this, propertyName);
	}

	ObKey IOdbClass.GetPrimaryKey()
	{
		// A default Guid is turned into a key built from DBNull, so an empty id is treated as a
		// null key and not as a real Guid value.
		if( _fld__UserId == default(System.Guid) )
			return new PrimaryKey (nn_provider, System.DBNull.Value);
		else
			return new PrimaryKey (nn_provider, _fld__UserId);
	}

	#region Serializing to and from Dataset

	IOdbView IOdbView.LoadDSData(OdbSerializationLoad serInfo)
	{
		// BeginLoadClass and EndLoadClass bracket the raw field copy. EndLoadClass sets state,
		// transaction, provider and cache by ref and returns the view handed back to the caller.
		OdbClassHelper.BeginLoadClass(this, serInfo);


		nn_LoadDSData(serInfo);
		
		return OdbClassHelper.EndLoadClass(this, serInfo, ref nn_state, ref nn_transaction, ref nn_provider, ref nn_cache);
	}

	protected virtual void nn_LoadDSData(OdbSerializationLoad serInfo)
	{


		// The second argument of GetValue picks the original copy (true) or the current one
		// (false), filling each _fld__/_org__ pair.
		_fld__UserId = GuidValueAttribute.ValueFromDS(serInfo.GetValue("UserId",false) );
		_org__UserId = GuidValueAttribute.ValueFromDS(serInfo.GetValue("UserId", true));
		_fld__PropertyNames = (string)serInfo.GetValue("PropertyNames",false);
		_org__PropertyNames = (string)serInfo.GetValue("PropertyNames", true);
		_fld__PropertyValuesString = (string)serInfo.GetValue("PropertyValuesString",false);
		_org__PropertyValuesString = (string)serInfo.GetValue("PropertyValuesString", true);
		_fld__PropertyValuesBinary = (byte[])serInfo.GetValue("PropertyValuesBinary",false);
		_org__PropertyValuesBinary = (byte[])serInfo.GetValue("PropertyValuesBinary", true);
		_fld__LastUpdatedDate = DateValueAttribute.ValueFromDS(serInfo.GetValue("LastUpdatedDate",false) );
		_org__LastUpdatedDate = DateValueAttribute.ValueFromDS(serInfo.GetValue("LastUpdatedDate", true));


		// After a reload the resolved User and any loaded children may not match the new values,
		// so the link is unresolved and MetaData is replaced with a fresh collection.
		this._fld__User_lnk.Unresolve();
		_fld__MetaData = new Profile.Relation__MetaData(this, "Parent", false);
	}

	void IOdbView.LoadedDSData(GroupLoader loader)
	{
		nn_LoadedDSData(loader);
	}

	protected virtual void nn_LoadedDSData(GroupLoader loader)
	{
		// The User is preloaded only when the group loader reports the link as loaded in the
		// group.
		if (LinkToAttribute.LoadedInGroup(loader, null))
			LinkToAttribute.PreloadLink(User_lnk);


		// MetaData_static is used so that loading the relation from the group does not also run
		// the auto-refresh in MetaData.
		MetaData_static.LoadRelation2(loader, new UserMetaInfo.FK__Parent (((IOdbClass)this).GetPrimaryKey()), null);


	}

	void IOdbView.SaveDSData(OdbSerializationSave serInfo)
	{
		OdbClassHelper.SaveClass(this,serInfo);

		nn_SaveDSData(serInfo);
	}

	protected virtual void nn_SaveDSData(OdbSerializationSave serInfo)
	{
		// Each column is written with its current value, its original value and its CLR type. Guid
		// and DateTime values pass through ValueToDS first.
		serInfo.SetValue("UserId",this,GuidValueAttribute.ValueToDS(_fld__UserId),GuidValueAttribute.ValueToDS(_org__UserId), typeof(System.Guid));
		serInfo.SetValue("PropertyNames",this,_fld__PropertyNames,_org__PropertyNames, typeof(string));
		serInfo.SetValue("PropertyValuesString",this,_fld__PropertyValuesString,_org__PropertyValuesString, typeof(string));
		serInfo.SetValue("PropertyValuesBinary",this,_fld__PropertyValuesBinary,_org__PropertyValuesBinary, typeof(byte[]));
		serInfo.SetValue("LastUpdatedDate",this,DateValueAttribute.ValueToDS(_fld__LastUpdatedDate),DateValueAttribute.ValueToDS(_org__LastUpdatedDate), typeof(System.DateTime));


	}

	#endregion

//ObjectLifetime
	#region CUD
	public virtual void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache)
	{
		// Current values become the originals before creation, so a later undo falls back to the
		// state at creation.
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
		// The MetaData delete check runs before DeleteClass changes the object's state.
		nn_DeleteObject();
		OdbClassHelper.DeleteClass(this, ref nn_state);

	}

	protected virtual void nn_DeleteObject()
	{

		this.MetaData.CheckDelete(new UserMetaInfo.FK__Parent (((IOdbClass)this).GetPrimaryKey()), "Parent");


	}

	#endregion
//TransactionSupport
	#region Transaction support

	void IOdbClass.BeginCommit() 
	{
		// The helper's verification runs first, then nn_verifyData, which is an empty hook here
		// that subclasses may override.
		OdbClassHelper.VerifyClass(this);


		nn_verifyData();
	}

	protected virtual void nn_verifyData()
	{
	}	

	void IOdbClass.Join(Transaction tran)
	{
		OdbClassHelper.JoinTransaction(this, tran, ref nn_transaction, ref nn_state);


	}

	void IOdbClass.Leave(Transaction tran, bool undo)
	{
		OdbClassHelper.LeaveTransaction(this, tran, undo, ref nn_transaction, ref nn_state);
		// The helper updates transaction and state first. Undo then restores the originals; a
		// commit makes the current values the new originals.
		if( undo )
			nn_undo();
		else
			nn_committed();

	}

	protected virtual void nn_undo()
	{
		_fld__UserId = _org__UserId;
		_fld__PropertyNames = _org__PropertyNames;
		_fld__PropertyValuesString = _org__PropertyValuesString;
		_fld__PropertyValuesBinary = _org__PropertyValuesBinary;
		_fld__LastUpdatedDate = _org__LastUpdatedDate;

		// UserId may have reverted, so the resolved User is dropped and resolved again on the next
		// read.
		this._fld__User_lnk.Unresolve();

	}

	protected virtual void nn_committed()
	{
		_org__UserId = _fld__UserId;
		_org__PropertyNames = _fld__PropertyNames;
		_org__PropertyValuesString = _fld__PropertyValuesString;
		_org__PropertyValuesBinary = _fld__PropertyValuesBinary;
		_org__LastUpdatedDate = _fld__LastUpdatedDate;

	}

	#endregion

	#region Semi public interface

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
		// Only index 0 exists, for the User link; any other index returns null. As with the
		// primary key, a default Guid becomes a DBNull key.
		if (index == 0)
			if( _fld__UserId == default(System.Guid) )
				return new Profile.FK__User_lnk (((IOdbView)this).Provider, System.DBNull.Value);
			else
				return new Profile.FK__User_lnk (((IOdbView)this).Provider, _fld__UserId);
		else return null;
	}

	protected virtual ObKey nn_GetForeignKey(Type keyType)
	{
		// Only FK__User_lnk is recognised; any other key type returns null.
		if (keyType == typeof(FK__User_lnk))
			if( _fld__UserId == default(System.Guid) )
				return new Profile.FK__User_lnk (((IOdbView)this).Provider, System.DBNull.Value);
			else
				return new Profile.FK__User_lnk (((IOdbView)this).Provider, _fld__UserId);
		else return null;
	}

	#endregion Semi public interface

	#region Constructors

	public Profile()
	{
		OdbClassHelper.ContructClass(this);
	}

	/// <summary>
	/// The id is set through the property, so the key assignment check and the foreign key update
	/// run even during construction.
	/// </summary>
	public Profile(System.Guid userId) : this()
	{
		this.UserId=userId;

	}

	#endregion

	#region Object events

	public void DeleteObject()
	{
		// Count is read from MetaData, which refreshes the collection. The items come from
		// MetaData_static, which returns the same _fld__MetaData instance. Each child is deleted
		// in this object's current transaction.
		Transaction tran = ((IOdbClass)this).CurrentTransaction;
		for (int i = 0; i < MetaData.Count; i++)
			tran.Delete(MetaData_static[i]);
	}

	public void VerifyObject()
	{
		// Dates with a year below 1753, other than MinValue itself, are replaced by MinValue. For
		// example, 1700-06-01 becomes DateTime.MinValue, while 1753-01-01 and MinValue are kept.
		if (LastUpdatedDate.Year < 1753 && LastUpdatedDate > System.DateTime.MinValue)
			LastUpdatedDate = System.DateTime.MinValue;
	}

	#endregion

	#region Primary key cass

	[System.ComponentModel.DesignerCategory("Code")]
	public class PrimaryKey : ObKey
	{


		/// <summary>
		/// Key value for a profile: the single Guid UserId.
		/// </summary>
		System.Guid f__UserId;


		public PrimaryKey(OdbDataProvider _provider

			, System.Guid p__UserId) : base(_provider)
		{

		f__UserId = p__UserId;

		}
		/// <summary>
		/// Copies the first value of another key; that value must be a Guid or the cast throws.
		/// </summary>
		public PrimaryKey(ObKey key) : base(key)
		{

		object[] keys = key.Keys();
		f__UserId = (System.Guid)keys[0];

		}
		/// <summary>
		/// The DBNull form leaves f__UserId at its default and passes the null marker to the base
		/// key.
		/// </summary>
		public PrimaryKey(OdbDataProvider _provider, System.DBNull _null) : base(_provider, _null)
		{
		}

		/// <summary>
		/// The other key must be a Profile.PrimaryKey or the cast throws; equality and hash both
		/// use only the Guid.
		/// </summary>
		protected override bool KeysEqual(ObKey key)
		{
			return

			  this.f__UserId == ((Profile.PrimaryKey)key ).f__UserId

			  ;
		}
		protected override int KeysHash()
		{
			return

			 this.f__UserId.GetHashCode()

			 ;
		}
		/// <summary>
		/// Returns a one-element array; the User_lnk setter and the copy constructors read element
		/// 0.
		/// </summary>
		public override object[] Keys()
		{
			object[] keys = new object [1];
			keys[0] =

			  this.f__UserId

			  ;
			return keys;
		}

		#region User defined functions
		#endregion
	}
	

	#endregion

	#region ObKey classes

	/// <summary>
	/// Same shape as PrimaryKey, but a separate type, so nn_GetForeignKey and UpdateFK can tell the
	/// User foreign key apart by its type.
	/// </summary>
	[System.ComponentModel.DesignerCategory("Code")]
	public class FK__User_lnk : ObKey
	{


		System.Guid f__UserId;


		public FK__User_lnk(OdbDataProvider _provider

			, System.Guid p__UserId) : base(_provider)
		{

		f__UserId = p__UserId;

		}
		public FK__User_lnk(ObKey key) : base(key)
		{

		object[] keys = key.Keys();
		f__UserId = (System.Guid)keys[0];

		}
		public FK__User_lnk(OdbDataProvider _provider, System.DBNull _null) : base(_provider, _null)
		{
		}

		/// <summary>
		/// The argument must be a Profile.FK__User_lnk or the cast throws.
		/// </summary>
		protected override bool KeysEqual(ObKey key)
		{
			return

			  this.f__UserId == ((Profile.FK__User_lnk)key ).f__UserId

			  ;
		}
		protected override int KeysHash()
		{
			return

			 this.f__UserId.GetHashCode()

			 ;
		}
		public override object[] Keys()
		{
			object[] keys = new object [1];
			keys[0] =

			  this.f__UserId

			  ;
			return keys;
		}

		#region User defined functions
		#endregion
	}
	

	#endregion

	#region Relation Collections

	/// <summary>
	/// Typed collection of UserMetaInfo children linked to this profile through their Parent
	/// property.
	/// </summary>
	public class Relation__MetaData : Relation<Telerik.DataAccess.AspnetProviders.UserMetaInfo>
	{
		public Relation__MetaData(IOdbClass parent, string linkProperty, bool fLoaded) : base(parent, linkProperty, fLoaded)
		{
		}
	}
	#endregion


}






}//namespace

namespace Telerik.DataAccess.AspnetProviders
{
using System;
using Norrinex.ORMapper.Base;
using System.ComponentModel;

/// <summary>
/// Binds the query to the stored procedure telerik_GetAllProfiles; each property below becomes a
/// condition on the linked User.
/// </summary>
[QueryProcedureAttribute("GetAllProfilesQry", ProcedureName="telerik_GetAllProfiles")]
[System.ComponentModel.ToolboxItem(false)]
public class GetAllProfilesQry : QueryProcedure<Profile>
{
//Data fields

	#region Parameter Application

	System.Guid _fld__Application;

	[GuidValue()]
	[QueryConditionAttribute(QueryCondition=Norrinex.ORMapper.Base.QueryCondition.Exact ,ConditionField="User_lnk.ApplicationId")]

	public virtual System.Guid Application
	{
		get
		{
			return _fld__Application;
		}
		set
		{
		    _fld__Application = (System.Guid)value;

		}
	}
	#endregion

	#region Parameter IsAnonymous

	bool? _fld__IsAnonymous;

	[BooleanValue()]
	[QueryConditionAttribute(QueryCondition=Norrinex.ORMapper.Base.QueryCondition.Exact ,ConditionField="User_lnk.IsAnonymous" ,Optional=true)]

	public virtual bool? IsAnonymous
	{
		get
		{
			return _fld__IsAnonymous;
		}
		set
		{
		    _fld__IsAnonymous = (bool?)value;

		}
	}
	#endregion

	#region Parameter ActivityDate

	System.DateTime _fld__ActivityDate;

	[DateValue()]
	[QueryConditionAttribute(QueryCondition=Norrinex.ORMapper.Base.QueryCondition.LessThanOrEqual ,ConditionField="User_lnk.LastActivityDate" ,Optional=true)]

	public virtual System.DateTime ActivityDate
	{
		get
		{
			return _fld__ActivityDate;
		}
		set
		{
		    _fld__ActivityDate = (System.DateTime)value;

		}
	}
	#endregion

//Constructors
	#region Constructor
	public GetAllProfilesQry() : base()
	{
	}

	#endregion Constructor

	#region Private members
	#endregion Private members

	#region Serializing to Dataset

	protected override void nn_SaveQueryData(OdbQuerySerialization serInfo)
	{
		base.nn_SaveQueryData(serInfo);

		
		// Query parameters have no original copy, so the same value is passed for both the current
		// and the original argument.
		serInfo.SetValue("Application",this,GuidValueAttribute.ValueToDS(_fld__Application),GuidValueAttribute.ValueToDS(_fld__Application), typeof(System.Guid));
		// SaveAsBool converts the nullable flag before it is written.
		serInfo.SetValue("IsAnonymous",this,BooleanValueAttribute.SaveAsBool(_fld__IsAnonymous),BooleanValueAttribute.SaveAsBool(_fld__IsAnonymous), typeof(bool));
		serInfo.SetValue("ActivityDate",this,DateValueAttribute.ValueToDS(_fld__ActivityDate),DateValueAttribute.ValueToDS(_fld__ActivityDate), typeof(System.DateTime));
	}

	#endregion

	#region Public GetResults
	/// <summary>
	/// The bool argument is not nullable, so this helper always sets IsAnonymous. LoadAll runs the
	/// procedure before the query object is returned.
	/// </summary>
	public static GetAllProfilesQry GetResults(System.Guid p__Application, bool p__IsAnonymous, System.DateTime p__ActivityDate)
	{
		GetAllProfilesQry ret = new GetAllProfilesQry ();
		ret.Application = p__Application;
		ret.IsAnonymous = p__IsAnonymous;
		ret.ActivityDate = p__ActivityDate;

		ret.LoadAll();
				
		return ret;
	}
	#endregion

}	
	
[System.ComponentModel.ToolboxItem(typeof(Norrinex.ORMapper.Base.Designer.QueryToolBoxItem))]
public class GetAllProfilesQry_TB : Norrinex.ORMapper.Base.Designer.Query
{
	/// <summary>
	/// Lets the designer toolbox create the real query type.
	/// </summary>
	public override Type ActualType() { return typeof( GetAllProfilesQry ); }
}






/// <summary>
/// Binds the query to telerik_FindProfilesByUserName; it adds a user-name condition to the same
/// parameters as GetAllProfilesQry.
/// </summary>
[QueryProcedureAttribute("FindProfilesByUserNameQry", ProcedureName="telerik_FindProfilesByUserName")]
[System.ComponentModel.ToolboxItem(false)]
public class FindProfilesByUserNameQry : QueryProcedure<Profile>
{
//Data fields

	#region Parameter Application

	System.Guid _fld__Application;

	[GuidValue()]
	[QueryConditionAttribute(QueryCondition=Norrinex.ORMapper.Base.QueryCondition.Exact ,ConditionField="User_lnk.ApplicationId")]

	public virtual System.Guid Application
	{
		get
		{
			return _fld__Application;
		}
		set
		{
		    _fld__Application = (System.Guid)value;

		}
	}
	#endregion

	#region Parameter Username

	string _fld__Username;

	[StringValue(Length=256)]
	[QueryConditionAttribute(QueryCondition=Norrinex.ORMapper.Base.QueryCondition.Like ,ConditionField="User_lnk.LoweredUserName")]

	public virtual string Username
	{
		get
		{
			return _fld__Username;
		}
		set
		{
		    _fld__Username = (string)value;

		}
	}
	#endregion

	#region Parameter IsAnonymous

	bool? _fld__IsAnonymous;

	[BooleanValue()]
	[QueryConditionAttribute(QueryCondition=Norrinex.ORMapper.Base.QueryCondition.Exact ,ConditionField="User_lnk.IsAnonymous" ,Optional=true)]

	public virtual bool? IsAnonymous
	{
		get
		{
			return _fld__IsAnonymous;
		}
		set
		{
		    _fld__IsAnonymous = (bool?)value;

		}
	}
	#endregion

	#region Parameter ActivityDate

	System.DateTime _fld__ActivityDate;

	[DateValue()]
	[QueryConditionAttribute(QueryCondition=Norrinex.ORMapper.Base.QueryCondition.LessThanOrEqual ,ConditionField="User_lnk.LastActivityDate" ,Optional=true)]

	public virtual System.DateTime ActivityDate
	{
		get
		{
			return _fld__ActivityDate;
		}
		set
		{
		    _fld__ActivityDate = (System.DateTime)value;

		}
	}
	#endregion

//Constructors
	#region Constructor
	public FindProfilesByUserNameQry() : base()
	{
	}

	#endregion Constructor

	#region Private members
	#endregion Private members

	#region Serializing to Dataset

	protected override void nn_SaveQueryData(OdbQuerySerialization serInfo)
	{
		base.nn_SaveQueryData(serInfo);

		
		serInfo.SetValue("Application",this,GuidValueAttribute.ValueToDS(_fld__Application),GuidValueAttribute.ValueToDS(_fld__Application), typeof(System.Guid));
		// The user name is written as-is, with no conversion, unlike the Guid, bool and date
		// parameters.
		serInfo.SetValue("Username",this,_fld__Username,_fld__Username, typeof(string));
		serInfo.SetValue("IsAnonymous",this,BooleanValueAttribute.SaveAsBool(_fld__IsAnonymous),BooleanValueAttribute.SaveAsBool(_fld__IsAnonymous), typeof(bool));
		serInfo.SetValue("ActivityDate",this,DateValueAttribute.ValueToDS(_fld__ActivityDate),DateValueAttribute.ValueToDS(_fld__ActivityDate), typeof(System.DateTime));
	}

	#endregion

	#region Public GetResults
	public static FindProfilesByUserNameQry GetResults(System.Guid p__Application, string p__Username, bool p__IsAnonymous, System.DateTime p__ActivityDate)
	{
		FindProfilesByUserNameQry ret = new FindProfilesByUserNameQry ();
		ret.Application = p__Application;
		ret.Username = p__Username;
		ret.IsAnonymous = p__IsAnonymous;
		ret.ActivityDate = p__ActivityDate;

		// All four parameters are set before LoadAll runs the procedure.
		ret.LoadAll();
				
		return ret;
	}
	#endregion

}	
	
[System.ComponentModel.ToolboxItem(typeof(Norrinex.ORMapper.Base.Designer.QueryToolBoxItem))]
public class FindProfilesByUserNameQry_TB : Norrinex.ORMapper.Base.Designer.Query
{
	/// <summary>
	/// Lets the designer toolbox create the real query type.
	/// </summary>
	public override Type ActualType() { return typeof( FindProfilesByUserNameQry ); }
}







}//namespace
