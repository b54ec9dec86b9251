/*
 * Maps a content record with a composite key of ID and Application to the sf_CmsContent table, and
 * links it to child CmsContentLink rows through the Controls relation. Each column is kept twice,
 * as a current value and an original value. Loading fills both copies. Create and a committed
 * Leave copy the current values over the originals, and an undone Leave copies the originals back.
 * BeginCommit checks string lengths before a commit, and Delete or DeleteObject deal with the
 * linked CmsContentLink rows before the object itself is deleted.
 */
namespace Telerik.Cms
{ 
 using System;
 using System.Collections.Generic;
 using System.ComponentModel;
 using System.Data;
 using System.Runtime.CompilerServices;
 using Norrinex.ORMapper.Base;

 [DataSource()]
 [NObject(TableName="sf_CmsContent")]
 public class CmsContent : IOdbEventDelete, IOdbClass, IOdbView, INotifyPropertyChanged
 {
  #region OdbObject Data

  /// <summary>
  /// These four fields are written only by OdbClassHelper through ref arguments, in EndLoadClass,
  /// CreateClass, AttachProvider, JoinTransaction, LeaveTransaction, DeleteClass and UndeleteClass,
  /// and are read back through the explicit interface properties near the end of the class.
  /// </summary>
  private OdbDataProvider nn_provider;
  private ObDataCache nn_cache;
  private Transaction nn_transaction;
  private OdbObjectStates nn_state;
  #endregion

  public CmsContent()
  {
   OdbClassHelper.ContructClass(this);
  }

  /// <summary>
  /// Reads Controls.Count through the refreshing getter, then iterates Controls_static, which
  /// returns that same refreshed relation object. The loop walks a list copy rather than the live
  /// relation while each link is deleted, and each link joins this object's current transaction
  /// first.
  /// </summary>
  public void DeleteObject()
  {
   Transaction transaction = ((IOdbClass)this).CurrentTransaction;
   if (Controls.Count > 0)
   {
    List<CmsContentLink> links = new List<CmsContentLink>(Controls_static);
    foreach (CmsContentLink link in links)
    {
     transaction.Join(link);
     link.Delete();
    }
   }
  }

  #region Column Properties

  /// <summary>
  /// Every column has a _fld__ field holding the current value and an _org__ field holding the
  /// value from the last load or commit; nn_undo restores from the _org__ fields, and nn_SaveDSData
  /// passes both.
  /// </summary>
  private Guid _fld__ID;
  private Guid _org__ID;
  private String _fld__Application;
  private String _org__Application;
  private String _fld__Name;
  private String _org__Name;
  private String _fld__Description;
  private String _org__Description;
  private string _fld__Text;
  private string _org__Text;

  /// <summary>
  /// ID and Application together form the primary key built in GetPrimaryKey, and their setters go
  /// through CheckCPAssign, while the other columns use CheckAssign.
  /// </summary>
  [NControlProperty(NControlPropertyTypes.NoChange)]
  [GuidValue(AutoGenGUID=true)]
  public virtual Guid ID
  {
   get {
    return _fld__ID;
   }
   set {
    OdbClassHelper.CheckCPAssign(this, "ID", _fld__ID, value);
    _fld__ID = value;
    FirePropertyChanged("ID");
   }
  }

  [NControlProperty(NControlPropertyTypes.NoChange, Ordinal=1)]
  [StringValue(Length=50)]
  public virtual String Application
  {
   get {
    return _fld__Application;
   }
   set {
    OdbClassHelper.CheckCPAssign(this, "Application", _fld__Application, value);
    _fld__Application = value;
    FirePropertyChanged("Application");
   }
  }

  [StringValue(Length=50)]
  public virtual String Name
  {
   get {
    return _fld__Name;
   }
   set {
    OdbClassHelper.CheckAssign(this, "Name", _fld__Name, value);
    _fld__Name = value;
    FirePropertyChanged("Name");
   }
  }

  [StringValue(Length=256)]
  public virtual String Description
  {
   get {
    return _fld__Description;
   }
   set {
    OdbClassHelper.CheckAssign(this, "Description", _fld__Description, value);
    _fld__Description = value;
    FirePropertyChanged("Description");
   }
  }

  /// <summary>
  /// The property is named Text, but it is stored under the field name TextData, and load and save
  /// use TextData.
  /// </summary>
  [StringValue(FieldName="TextData")]
  public virtual string Text
  {
   get {
    return _fld__Text;
   }
   set {
    OdbClassHelper.CheckAssign(this, "Text", _fld__Text, value);
    _fld__Text = value;
    FirePropertyChanged("Text");
   }
  }
  #endregion

  #region Relations

  private Relation__Controls _fld__Controls;

  /// <summary>
  /// Creates the relation on first use, then refreshes it on every get with a foreign key built
  /// from this object's primary key, so each read of Controls repeats that refresh.
  /// </summary>
  [RelationTo(Transient=true, ChildLinkProperty="Content")]
  public virtual Relation__Controls Controls
  {
   get {
    if (_fld__Controls == null)
    {
     _fld__Controls = new Relation__Controls(this, "Content", false);
    }
    _fld__Controls.DoAutoRefresh(new CmsContentLink.FK__Content(((IOdbClass)this).GetPrimaryKey()));
    return _fld__Controls;
   }
  }

  /// <summary>
  /// <para>Returns the related controls without refreshing them
  /// from the database.</para>
  /// </summary>
  public virtual Relation__Controls Controls_static
  {
   get {
    if (_fld__Controls == null)
    {
     _fld__Controls = new Relation__Controls(this, "Content", false);
    }
    return _fld__Controls;
   }
  }
  #endregion
  #region INotifyPropertyChanged Members

  /// <summary>
  /// This event must be fired by all properties in all class when
  /// one of their values was changed.
  /// </summary>
  public event PropertyChangedEventHandler PropertyChanged;

  /// <summary>
  /// Raises the PropertyChanged event.
  /// </summary>
  /// <param name="propertyName">Name of the property.</param>
  public virtual void FirePropertyChanged(String propertyName)
  {
   OdbClassHelper.PropertyChanged(PropertyChanged, this, propertyName);
  }

  #endregion
  /// <summary>
  /// Returns a DBNull key while the object has no usable identity. For example, a new object whose
  /// ID is still Guid.Empty, or whose Application is null, gets the null key until Create assigns a
  /// Guid.
  /// </summary>
  ObKey IOdbClass.GetPrimaryKey()
  {
   if (_fld__ID == Guid.Empty || _fld__Application == null)
   {
    return new PrimaryKey(nn_provider, DBNull.Value);
   }
   else
   {
    return new PrimaryKey(nn_provider, _fld__ID, _fld__Application);
   }
  }
  /// <summary>
  /// Order matters here: BeginLoadClass runs first, the fields are filled next, and EndLoadClass
  /// then sets the state, transaction, provider and cache fields by ref and supplies the returned
  /// view.
  /// </summary>
  IOdbView IOdbView.LoadDSData(OdbSerializationLoad serInfo)
  {
   OdbClassHelper.BeginLoadClass(this, serInfo);
   nn_LoadDSData(serInfo);
   return OdbClassHelper.EndLoadClass(this, serInfo,ref nn_state,ref nn_transaction,ref nn_provider,ref nn_cache);
  }

  protected virtual void nn_LoadDSData(OdbSerializationLoad serInfo)
  {
   // Each column is read twice from serInfo, and the boolean decides whether the value goes into
   // the _fld__ copy or the _org__ copy.
   _fld__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", false));
   _org__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", true));
   _fld__Application = (String) serInfo.GetValue("Application", false);
   _org__Application = (String) serInfo.GetValue("Application", true);
   _fld__Name = (String) serInfo.GetValue("Name", false);
   _org__Name = (String) serInfo.GetValue("Name", true);
   _fld__Description = (String) serInfo.GetValue("Description", false);
   _org__Description = (String) serInfo.GetValue("Description", true);
   _fld__Text = (string) serInfo.GetValue("TextData", false);
   _org__Text = (string) serInfo.GetValue("TextData", true);
   // Replaces any earlier relation with a fresh one, so links from a previous load are dropped
   // until nn_LoadedDSData fills it again.
   _fld__Controls = new Relation__Controls(this, "Content", false);
  }
  void IOdbView.LoadedDSData(GroupLoader loader)
  {
   nn_LoadedDSData(loader);
  }

  protected virtual void nn_LoadedDSData(GroupLoader loader)
  {
   // Uses Controls_static so the relation is filled from the group loader instead of triggering
   // the database refresh that the Controls getter performs.
   Controls_static.LoadRelation2(loader, new CmsContentLink.FK__Content(((IOdbClass)this).GetPrimaryKey()), null);
  }
  void IOdbView.SaveDSData(OdbSerializationSave serInfo)
  {
   OdbClassHelper.SaveClass(this, serInfo);
   nn_SaveDSData(serInfo);
  }

  protected virtual void nn_SaveDSData(OdbSerializationSave serInfo)
  {
   // Each column is passed with its current value and its original value, and the Guid is
   // converted with GuidValueAttribute.ValueToDS, the counterpart of ValueFromDS in nn_LoadDSData.
   serInfo.SetValue("ID", this, GuidValueAttribute.ValueToDS(_fld__ID), GuidValueAttribute.ValueToDS(_org__ID), typeof(Guid));
   serInfo.SetValue("Application", this, _fld__Application, _org__Application, typeof(String));
   serInfo.SetValue("Name", this, _fld__Name, _org__Name, typeof(String));
   serInfo.SetValue("Description", this, _fld__Description, _org__Description, typeof(String));
   serInfo.SetValue("TextData", this, _fld__Text, _org__Text, typeof(String));
  }
  /// <summary>
  /// Assigns a new Guid only when ID is still empty, then marks the current values as originals
  /// before CreateClass runs, so a later undo returns to these initial values rather than to empty
  /// fields.
  /// </summary>
  public virtual void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache)
  {
   if (_fld__ID == Guid.Empty)
   {
    _fld__ID = Guid.NewGuid();
   }
   nn_committed();
   OdbClassHelper.CreateClass(this, tran, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
  }
  void IOdbClass.Undelete()
  {
   OdbClassHelper.UndeleteClass(this,ref nn_state);
  }
  void IOdbView.Attach(OdbDataProvider provider, ObDataCache cache)
  {
   OdbClassHelper.AttachProvider(this, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
  }
  /// <summary>
  /// CheckDelete on the child links runs before DeleteClass updates nn_state, so the link check
  /// sees the object before it is marked deleted.
  /// </summary>
  public virtual void Delete()
  {
   nn_DeleteObject();
   OdbClassHelper.DeleteClass(this,ref nn_state);
  }

  protected virtual void nn_DeleteObject()
  {
   Controls.CheckDelete(new CmsContentLink.FK__Content(((IOdbClass)this).GetPrimaryKey()), "Content");
  }
  /// <summary>
  /// VerifyClass runs first, then the length checks in nn_verifyData; an exception from either one
  /// stops the commit.
  /// </summary>
  void IOdbClass.BeginCommit()
  {
   OdbClassHelper.VerifyClass(this);
   nn_verifyData();
  }

  /// <summary>
  /// The limits match the StringValue lengths: 50 for Application, 50 for Name and 256 for
  /// Description. A null value passes, and a 51-character Name throws LengthException("Name", 50).
  /// Text is not checked.
  /// </summary>
  protected virtual void nn_verifyData()
  {
   if (this.Application != null)
   {
    if (Application.Length > 50)
    {
     throw new LengthException("Application", 50);
    }
   }
   if (this.Name != null)
   {
    if (Name.Length > 50)
    {
     throw new LengthException("Name", 50);
    }
   }
   if (this.Description != null)
   {
    if (Description.Length > 256)
    {
     throw new LengthException("Description", 256);
    }
   }
  }
  void IOdbClass.Join(Transaction tran)
  {
   OdbClassHelper.JoinTransaction(this, tran, ref nn_transaction, ref nn_state);
  }
  /// <summary>
  /// After LeaveTransaction, an undo copies the originals back into the current fields, and a
  /// commit makes the current values the new originals.
  /// </summary>
  void IOdbClass.Leave(Transaction tran, bool undo)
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

  protected virtual void nn_undo()
  {
   _fld__ID = _org__ID;
   _fld__Application = _org__Application;
   _fld__Name = _org__Name;
   _fld__Description = _org__Description;
   _fld__Text = _org__Text;
  }

  protected virtual void nn_committed()
  {
   _org__ID = _fld__ID;
   _org__Application = _fld__Application;
   _org__Name = _fld__Name;
   _org__Description = _fld__Description;
   _org__Text = _fld__Text;
  }
  #region OdbObject Initialization

  ObKey IOdbClass.GetForeignKey(Int32 index)
  {
   return nn_GetForeignKey(index);
  }
  ObKey IOdbClass.GetForeignKey(Type keyType)
  {
   return nn_GetForeignKey(keyType);
  }

  /// <summary>
  /// The object has no foreign keys of its own, so both overloads return null for every index or
  /// key type.
  /// </summary>
  protected virtual ObKey nn_GetForeignKey(Int32 index)
  {
   return null;
  }

  protected virtual ObKey nn_GetForeignKey(Type keyType)
  {
   return null;
  }
  #endregion

  #region OdbObject Properties

  Transaction IOdbClass.CurrentTransaction
  {
   get{
    return nn_transaction;
   }
  }
  OdbDataProvider IOdbView.Provider
  {
   get{
    return nn_provider;
   }
  }

  OdbObjectStates IOdbClass.CurrentState
  {
   get{
    return nn_state;
   }
  }

  ObDataCache IOdbView.Cache
  {
   get{
    return nn_cache;
   }
  }
  #endregion
  #region OdbObject PrimaryKey Object

  /// <summary>
  /// Holds the key values in the order ID, then Application. Keys() returns them in that order, and
  /// the ObKey constructor reads them back by position, so any key passed in must put a Guid at
  /// index 0 and a String at index 1.
  /// </summary>
  public class PrimaryKey : ObKey
  {
   #region Primary Key Properties

   private Guid f__ID;
   private String f__Application;

   #endregion

   #region New PrimaryKey Constructors

   public PrimaryKey(OdbDataProvider _provider, Guid p__ID, String p__Application) : base(_provider)
   {
    f__ID = p__ID;
    f__Application = p__Application;

   }
   #endregion

   #region PrimaryKey Constructors

   public PrimaryKey(ObKey key) : base(key)
   {
    Object[] v = key.Keys();
    f__ID = (Guid) v[0];
    f__Application = (String) v[1];

   }

   /// <summary>
   /// Builds the null key that GetPrimaryKey returns for an object with no ID or Application yet.
   /// </summary>
   public PrimaryKey(OdbDataProvider _provider, DBNull _null) : base(_provider, _null)
   {
   }
   #endregion

   #region Comparision Functions

   protected override Boolean KeysEqual(ObKey key)
   {
    return f__ID == ((PrimaryKey)key).f__ID && f__Application == ((PrimaryKey)key).f__Application;
   }

   protected override Int32 KeysHash()
   {
    // Calls GetHashCode on f__Application, so a key hashed through this method must have a
    // non-null Application.
    return AddHash(f__ID.GetHashCode(), f__Application.GetHashCode());
   }

   public override object[] Keys()
   {
    return new object[] {f__ID, f__Application};
   }
   #endregion
  }
  #endregion

  #region OdbObject Relation Objects

  /// <summary>
  /// A typed relation whose children are CmsContentLink rows, linked back through their Content
  /// property as the Controls getters set up.
  /// </summary>
  public class Relation__Controls : Relation<CmsContentLink>
  {
   public Relation__Controls(IOdbClass parent, String linkProperty, bool fLoaded) : base(parent, linkProperty, fLoaded)
   {
   }
  }
  #endregion
 }
}
