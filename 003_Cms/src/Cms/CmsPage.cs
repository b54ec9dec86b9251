/*
 * Represents a CMS page stored in the sf_CmsPage table: its flags, its URL list, its template and
 * parent links, its child pages and its permission inheritance. Each persisted value is kept
 * twice, as a current field and as an original field; load, save, undo and commit move values
 * between the two. During verification the first URL is rebuilt from the page's position in the
 * parent chain, and a new page copies its parent's roles if it inherits permissions. Deleting a
 * page cascades, inside the same transaction, to its URLs and its child pages. Foreign keys to the
 * template and to the parent are two-part keys made of a Guid and an application string.
 */
using System;
using Telerik.Security;
using Norrinex.ORMapper.Base;
using System.Collections.Generic;
using Telerik.Cms.Resources;
using System.ComponentModel;

namespace Telerik.Cms
{
  /// <summary>
  /// A persistent page mapped to the sf_CmsPage table. It uses PagePermissions for security and
  /// hooks into the ORM's verify, create and delete events.
  /// </summary>
  [NObject(WebBinder = true, TableName = "sf_CmsPage")]
  public class CmsPage : PageBase, ISecured<PagePermissions>, IOdbEventVerify, IOdbEventCreate, IOdbEventDelete
  {
    /// <summary>
    /// Leaves all setup to the base class for the given application.
    /// </summary>
    public CmsPage(string application) : base(application)
    {
    }

    /// <summary>
    /// The parameterless form runs the ORM helper on this instance before it is used.
    /// </summary>
    public CmsPage()
    {
      OdbClassHelper.ContructClass(this);
    }

    /// <summary>
    /// Returns the URL at DefaultUrlIndex after sorting by Ordinal. If the index is past the end it
    /// falls back to the first URL. For example, with three URLs and DefaultUrlIndex 5, the URL
    /// with the lowest ordinal is returned.
    /// </summary>
    public CmsUrl DefaultUrl
    {
      get
      {
        SortStaticUrls();
        if (DefaultUrlIndex > Urls_static.Count - 1)
          return Urls_static[0];
        return Urls_static[DefaultUrlIndex];
      }
    }

    public CmsUrl AddUrl(string url)
    {
      return AddUrl(url, null);
    }

    public CmsUrl AddUrl(string url, string queryString)
    {
      return AddUrl(url, queryString, true);
    }

    /// <summary>
    /// Creates a URL row for this page inside the page's current transaction and throws if there is
    /// none. The new ordinal is one past the last ordinal in the sorted list: existing ordinals 0,
    /// 1 and 2 give 3, and an empty list gives 0. The sum is cast back to short.
    /// </summary>
    public CmsUrl AddUrl(string url, string queryString, bool active)
    {
      Transaction trans = ((IOdbClass)this).CurrentTransaction;
      if (trans == null)
        throw new InvalidOperationException(Messages.E0003);

      //ensure that static cached Urls_static collection is sorted by Ordinal.
      //we will conly continue working with the static collection, because this will 
      //not change the state of the parent object
      SortStaticUrls();

      // The URL is created under the same application as the page, so both share that part of
      // their keys.
      CmsUrl _url = new CmsUrl(this.Application);
      OdbClass.Create(_url, trans);
      _url.Page = this;
      _url.Url = url;
      _url.QueryString = queryString;
      _url.Active = active;

      //if we have any urls, set the Ordinal
      if (Urls_static.Count > 0)
        _url.Ordinal = (short)(Urls_static[Urls_static.Count - 1].Ordinal + 1);
      else
        _url.Ordinal = 0;
      
      return _url;
    }

    /// <summary>
    /// One static lock shared by every page, so path building is serialized across all instances.
    /// Monitor locks are re-entrant, so the recursive calls below on the same thread do not block.
    /// </summary>
    static object syncRoot = new object();
    /// <summary>
    /// Builds the slash-separated path by walking up the Parent links, putting the ancestors' names
    /// first. With root "Home" and child "Contact Us", the result is "Home/ContactUs". A null page
    /// yields an empty string.
    /// </summary>
    private static string GetPath(CmsPage page)
    {
      lock (syncRoot)
      {
        //if this is the root page, return empty path
        if (page == null)
          return string.Empty;

        if (page.Parent == null)
        {
          //we have root path. return only the page name
          return GetPageName(page);
        }
        else
        {
          //we need to return a concatenation of the parent path + the page name
          return GetPath(page.Parent) + "/" + GetPageName(page);
        }
      }
    }

    /// <summary>
    /// Keeps only hyphens, ASCII digits and ASCII letters, so spaces, dots and accented letters are
    /// dropped. "Contact Us.aspx" becomes "ContactUsaspx". A null or empty name returns an empty
    /// string, but a name with no allowed character throws.
    /// </summary>
    private static string GetPageName(CmsPage page)
    {
      if (string.IsNullOrEmpty(page.Name))
        return string.Empty;

      //we need to scan through the file name and discard illegal characters
      char[] chars = page.Name.ToCharArray();
      System.Text.StringBuilder builder = new System.Text.StringBuilder(chars.Length);
      foreach (char c in chars)
      {
        short i = (short)c;
        // The checks use UTF-16 code values: 45 is '-', 48–57 are digits, 65–90 are upper case and
        // 97–122 are lower case.
        if (i == 45 || //hyphen
        i > 47 && i < 58 || //numbers 0-9
        i > 64 && i < 91 || //capital letters A-Z
        i > 96 && i < 123) //small letters a-z
          builder.Append(c);
      }

      if (builder.Length == 0)
        throw new InvalidOperationException(Messages.OnlyIllegalCharacters);

      return builder.ToString();
    }

    /// <summary>
    /// Sorts the cached URL list ascending by Ordinal. The count is read through Urls, which
    /// refreshes the relation first; a list with one element or none is left as it is.
    /// </summary>
    public void SortStaticUrls()
    {
      //sort the static collection and set loaded to true
      if (Urls.Count > 1)
      {
        Urls_static.Sort("Ordinal", ListSortDirection.Ascending);
        sorted = true;
      }
    }

    private bool sorted;

    #region ISecured Members

    /// <summary>
    /// Changing the flag resets this page's PagePermissions inside the current transaction.
    /// Assigning the value it already has does nothing.
    /// </summary>
    public override bool InheritsPermissions 
    {
      get
      {
        return this.InheritsPermissionsImpl;
      }
      set
      {
        if (InheritsPermissionsImpl != value)
        {
          InheritsPermissionsImpl = value;
          Transaction trans = ((IOdbClass)this).CurrentTransaction;
          SecurityHelper.ResetPermissions<PagePermissions>(this, trans, true);
        }
      }
    }

    /// <summary>
    /// The security parent is the real parent page, or the root page from a new CmsManager when
    /// this page has none, so a top-level page still inherits from the root. The setter needs a
    /// CmsPage; any other ISecured value fails the cast.
    /// </summary>
    [SecuredAttrebute]
    ISecured<PagePermissions> ISecured<PagePermissions>.Parent
    {
      get
      {
        if (Parent != null)
          return Parent;
        else
        {
          CmsManager manager = new CmsManager();
          return manager.GetRootPage();
        }
      }
      set
      {
        Parent = (CmsPage)value;
      }
    }

    /// <summary>
    /// Reading ChildPages.Count refreshes the child relation from the database, so the cached
    /// collection returned here is current.
    /// </summary>
    [SecuredAttrebute]
    public IList<CmsPage> Children
    {
      get
      {
        if (ChildPages.Count > 0)
        {
          return ChildPages_static;
        }
        else
          return ChildPages_static;
      }
    }

    #endregion

    /// <summary>
    /// Passes the grant and deny masks and the roles to SecurityHelper for this page.
    /// </summary>
    public override void SetPermissions(int grant, int deny, params string[] roles)
    {
      SecurityHelper.SetPermissions<PagePermissions>(this, grant, deny, roles);
    }

    #region OdbClass Event overrides

    /// <summary>
    /// Pages start out inheriting permissions from their parent.
    /// </summary>
    public override void CreateObject(OdbDataProvider provider)
    {
      base.CreateObject(provider);
      InheritsPermissionsImpl = true;
    }

    /// <summary>
    /// Runs at verification time. For a page that is not being deleted, it strips a trailing
    /// ".aspx" from Name, in any case, and rewrites the first URL by ordinal as the path plus
    /// ".aspx". It also fills an empty MenuName. For a new page that inherits, it copies the
    /// parent's role names.
    /// </summary>
    public void VerifyObject()
    {
      IOdbClass obj = (IOdbClass)this;
      Transaction trans = obj.CurrentTransaction;

      //first chech if we need to update the default url/path
      //Note: we do not update for deleted objects
      if (obj.CurrentState != OdbObjectStates.Deleted)
      {
        //also update the Name so that it does not end with .aspx
        string tempName = this.Name;
        // Five characters are removed: "Page.ASPX" becomes "Page". This keeps GetPath from folding
        // the extension into the name.
        if (tempName.EndsWith(".aspx", StringComparison.OrdinalIgnoreCase))
          this.Name = tempName.Substring(0, tempName.Length - 5);

        //force a resort in the Urls_static array
        this.SortStaticUrls();

        // Index 0 after sorting is the URL with the lowest ordinal, not the one chosen by
        // DefaultUrlIndex.
        CmsUrl url = this.Urls_static[0];

        // The URL is joined to the page's transaction before it is changed, so the new path is
        // saved with the page.
        trans.Join(url);
        // With parent "Home" and Name "Contact Us", this gives "Home/ContactUs.aspx".
        url.Url = GetPath(this) + ".aspx";

        // Name has already lost ".aspx" here, so the extension call only strips some other
        // trailing extension.
        if (string.IsNullOrEmpty(this.MenuName))
          this.MenuName = System.IO.Path.GetFileNameWithoutExtension(this.Name);
      }

      //if we do not have any permissions applied and we were created, load the permissions from the container
      if (obj.CurrentState == OdbObjectStates.New)
        if (this.InheritsPermissionsImpl)
        {
          // Goes through the ISecured parent, so a top-level page copies from the root page.
          ISecured<PagePermissions> dir = ((ISecured<PagePermissions>)this).Parent;
          if (dir != null && dir.Permissions.Count > 0)
          {
            int i = 0;
            // Collects the role names only; the zero grant and deny masks below leave it to
            // SecurityHelper to decide what those roles receive.
            string[] roles = new string[dir.Permissions.Count];
            foreach (string role in dir.Permissions.Keys)
              roles[i++] = role;

            this.SetPermissions(0, 0, roles);
          }
        }
    }

    /// <summary>
    /// After the base delete, removes every URL and then every child page within the same
    /// transaction. Each object is joined before its Delete call.
    /// </summary>
    public override void DeleteObject()
    {
      base.DeleteObject();
      Transaction trans = ((IOdbClass)this).CurrentTransaction;

      //delete the secondary urls
      if (this.Urls.Count > 0)
      {
        // The loop walks a copy of the cached list, so deletions that change the relation do not
        // disturb the enumeration.
        List<CmsUrl> list = new List<CmsUrl>(this.Urls_static);
        foreach (CmsUrl url in list)
        {
          trans.Join(url);
          url.Delete();
        }
      }

      //delete child pages
      if (this.ChildPages.Count > 0)
      {
        // The child pages are copied in the same way before each one is deleted.
        List<CmsPage> list = new List<CmsPage>(this.ChildPages_static);
        foreach (CmsPage page in list)
        {
          trans.Join(page);
          page.Delete();
        }
      }
    }

    #endregion

    #region Persistent fields

    /// <summary>
    /// Each _fld__ field holds the current value and its _org__ twin holds the last loaded or
    /// committed value; nn_undo and nn_committed copy between the pairs. Relations and links have
    /// no original copy.
    /// </summary>
    private bool _fld__DenyAnonymous;
    private bool _org__DenyAnonymous;
    private bool _fld__RequireSSL;
    private bool _org__RequireSSL;
    private bool _fld__External;
    private bool _org__External;
    private bool _fld__IsGroup;
    private bool _org__IsGroup;
    private short _fld__DefaultUrlIndex;
    private short _org__DefaultUrlIndex;
    private Relation__Urls _fld__Urls;
    private Guid _fld__TemplateID;
    private Guid _org__TemplateID;
    private string _fld__TemplateApp;
    private string _org__TemplateApp;
    private LinkToValue<PageTemplate> _fld__Template;
    private Guid _fld__ParentID;
    private Guid _org__ParentID;
    private string _fld__ParentApp;
    private string _org__ParentApp;
    private LinkToValue<CmsPage> _fld__Parent;
    private Relation__ChildPages _fld__ChildPages;
    private bool _fld__InheritsPermissionsImpl;
    private bool _org__InheritsPermissionsImpl;

    /// <summary>
    /// Like every plain persisted property below, the setter checks the assignment with the ORM,
    /// stores the value and raises a change notification under the property name.
    /// </summary>
    [BooleanValue]
    public virtual bool DenyAnonymous
    {
      get
      {
        return _fld__DenyAnonymous;
      }
      set
      {
        OdbClassHelper.CheckAssign(this, "DenyAnonymous", _fld__DenyAnonymous, value);
        _fld__DenyAnonymous = value;
        FirePropertyChanged("DenyAnonymous");
      }
    }

    [BooleanValue]
    public virtual bool RequireSSL
    {
      get
      {
        return _fld__RequireSSL;
      }
      set
      {
        OdbClassHelper.CheckAssign(this, "RequireSSL", _fld__RequireSSL, value);
        _fld__RequireSSL = value;
        FirePropertyChanged("RequireSSL");
      }
    }

    [BooleanValue]
    public virtual bool External
    {
      get
      {
        return _fld__External;
      }
      set
      {
        OdbClassHelper.CheckAssign(this, "External", _fld__External, value);
        _fld__External = value;
        FirePropertyChanged("External");
      }
    }

    [BooleanValue]
    public virtual bool IsGroup
    {
      get
      {
        return _fld__IsGroup;
      }
      set
      {
        OdbClassHelper.CheckAssign(this, "IsGroup", _fld__IsGroup, value);
        _fld__IsGroup = value;
        FirePropertyChanged("IsGroup");
      }
    }

    /// <summary>
    /// A position in the URL list sorted by Ordinal, read by DefaultUrl.
    /// </summary>
    [ShortValue]
    public virtual short DefaultUrlIndex
    {
      get
      {
        return _fld__DefaultUrlIndex;
      }
      set
      {
        OdbClassHelper.CheckAssign(this, "DefaultUrlIndex", _fld__DefaultUrlIndex, value);
        _fld__DefaultUrlIndex = value;
        FirePropertyChanged("DefaultUrlIndex");
      }
    }

    /// <summary>
    /// Each read refreshes the relation using this page's primary key as the Page foreign key on
    /// CmsUrl. The relation object is created lazily and then reused.
    /// </summary>
    [RelationTo(Transient = true, ChildLinkProperty = "Page")]
    public virtual Relation__Urls Urls
    {
      get
      {
        if (_fld__Urls == null)
          _fld__Urls = new Relation__Urls(this, "Page", false);
        _fld__Urls.DoAutoRefresh(new CmsUrl.FK__Page(((IOdbClass)this).GetPrimaryKey()));
        return _fld__Urls;
      }
    }

    /// <summary>
    /// Returns the same relation object as Urls but skips the refresh, so callers get the cached
    /// contents.
    /// </summary>
    public virtual Relation__Urls Urls_static
    {
      get
      {
        if (_fld__Urls == null)
          _fld__Urls = new Relation__Urls(this, "Page", false);
        return _fld__Urls;
      }
    }

    [GuidValue]
    public virtual Guid TemplateID
    {
      get
      {
        return _fld__TemplateID;
      }
      // Changing either part of the template key drops the cached Template object and recomputes
      // the FK__Template key.
      set
      {
        OdbClassHelper.CheckAssign(this, "TemplateID", _fld__TemplateID, value);
        _fld__TemplateID = value;
        FirePropertyChanged("TemplateID");
        _fld__Template.Unresolve();
        OdbClassHelper.UpdateFK(this, typeof(FK__Template));
      }
    }

    [StringValue(Length = 50)]
    public virtual string TemplateApp
    {
      get
      {
        return _fld__TemplateApp;
      }
      set
      {
        OdbClassHelper.CheckAssign(this, "TemplateApp", _fld__TemplateApp, value);
        _fld__TemplateApp = value;
        FirePropertyChanged("TemplateApp");
        _fld__Template.Unresolve();
        OdbClassHelper.UpdateFK(this, typeof(FK__Template));
      }
    }

    /// <summary>
    /// Resolves through the two-part key (TemplateID, TemplateApp). If either part is empty or null
    /// the link resolves to null and no lookup is made.
    /// </summary>
    [LinkTo(LinkFields = "TemplateID,TemplateApp", Indexed = true, Constraint = ConstraintModes.None)]
    public virtual PageTemplate Template
    {
      get
      {
        if (_fld__TemplateID == Guid.Empty || _fld__TemplateApp == null)
          _fld__Template.ResolveNull();
        else
          _fld__Template.Resolve(new PageBase.PrimaryKey(((IOdbView)this).Provider, _fld__TemplateID, _fld__TemplateApp), this);
        return _fld__Template.Value;
      }
      set
      {
        OdbClassHelper.CheckLinkAssign(this, "Template", _fld__Template, value);
        if (value == null)
        {
          TemplateID = Guid.Empty;
          TemplateApp = null;
        }
        else
        {
          // The linked object's key values are read positionally: index 0 must be the Guid and
          // index 1 the application string.
          object[] keys = ((IOdbClass)value).GetPrimaryKey().Keys();
          TemplateID = (Guid)keys[0];
          TemplateApp = (string)keys[1];
        }
      }
    }

    [GuidValue]
    public virtual Guid ParentID
    {
      get
      {
        return _fld__ParentID;
      }
      // As with the template, editing either part of the parent key drops the resolved Parent and
      // refreshes FK__Parent.
      set
      {
        OdbClassHelper.CheckAssign(this, "ParentID", _fld__ParentID, value);
        _fld__ParentID = value;
        FirePropertyChanged("ParentID");
        _fld__Parent.Unresolve();
        OdbClassHelper.UpdateFK(this, typeof(FK__Parent));
      }
    }

    [StringValue(Length = 50)]
    public virtual string ParentApp
    {
      get
      {
        return _fld__ParentApp;
      }
      set
      {
        OdbClassHelper.CheckAssign(this, "ParentApp", _fld__ParentApp, value);
        _fld__ParentApp = value;
        FirePropertyChanged("ParentApp");
        _fld__Parent.Unresolve();
        OdbClassHelper.UpdateFK(this, typeof(FK__Parent));
      }
    }

    /// <summary>
    /// The parent link resolves through PageBase.PrimaryKey, and a missing ID or application means
    /// a root page with a null Parent.
    /// </summary>
    [LinkTo(LinkFields = "ParentID,ParentApp", Indexed = true, Constraint = ConstraintModes.None)]
    public virtual CmsPage Parent
    {
      get
      {
        if (_fld__ParentID == Guid.Empty || _fld__ParentApp == null)
          _fld__Parent.ResolveNull();
        else
          _fld__Parent.Resolve(new PageBase.PrimaryKey(((IOdbView)this).Provider, _fld__ParentID, _fld__ParentApp), this);
        return _fld__Parent.Value;
      }
      set
      {
        OdbClassHelper.CheckLinkAssign(this, "Parent", _fld__Parent, value);
        // Assigning null clears both key parts, which makes the page a root and shortens GetPath
        // to its own name.
        if (value == null)
        {
          ParentID = Guid.Empty;
          ParentApp = null;
        }
        else
        {
          object[] keys = ((IOdbClass)value).GetPrimaryKey().Keys();
          ParentID = (Guid)keys[0];
          ParentApp = (string)keys[1];
        }
      }
    }

    /// <summary>
    /// Refreshes on every read using this page's key as the Parent foreign key of other pages.
    /// </summary>
    [RelationTo(Transient = true, ChildLinkProperty = "Parent")]
    public virtual Relation__ChildPages ChildPages
    {
      get
      {
        if (_fld__ChildPages == null)
          _fld__ChildPages = new Relation__ChildPages(this, "Parent", false);
        _fld__ChildPages.DoAutoRefresh(new FK__Parent(((IOdbClass)this).GetPrimaryKey()));
        return _fld__ChildPages;
      }
    }

    /// <summary>
    /// Returns the cached child relation without a refresh; DeleteObject copies it and Children
    /// returns it.
    /// </summary>
    public virtual Relation__ChildPages ChildPages_static
    {
      get
      {
        if (_fld__ChildPages == null)
          _fld__ChildPages = new Relation__ChildPages(this, "Parent", false);
        return _fld__ChildPages;
      }
    }

    /// <summary>
    /// Stored in the InheritPermissions column while the ORM assignment check uses the property
    /// name; the load and save code uses the column name.
    /// </summary>
    [BooleanValue(FieldName = "InheritPermissions")]
    private bool InheritsPermissionsImpl
    {
      get
      {
        return _fld__InheritsPermissionsImpl;
      }
      set
      {
        OdbClassHelper.CheckAssign(this, "InheritsPermissionsImpl", _fld__InheritsPermissionsImpl, value);
        _fld__InheritsPermissionsImpl = value;
        FirePropertyChanged("InheritsPermissionsImpl");
      }
    }

    #endregion

    #region Persistence overrides

    /// <summary>
    /// For each column, the value read with false fills the current field and the value read with
    /// true fills the original. The relations are recreated unloaded and the links unresolved, so
    /// objects cached from an earlier state are not reused.
    /// </summary>
    protected override void nn_LoadDSData(OdbSerializationLoad serInfo)
    {
      base.nn_LoadDSData(serInfo);
      _fld__DenyAnonymous = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("DenyAnonymous", false));
      _org__DenyAnonymous = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("DenyAnonymous", true));
      _fld__RequireSSL = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("RequireSSL", false));
      _org__RequireSSL = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("RequireSSL", true));
      _fld__External = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("External", false));
      _org__External = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("External", true));
      _fld__IsGroup = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("IsGroup", false));
      _org__IsGroup = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("IsGroup", true));
      _fld__DefaultUrlIndex = ShortValueAttribute.ValueFromDS(serInfo.GetValue("DefaultUrlIndex", false));
      _org__DefaultUrlIndex = ShortValueAttribute.ValueFromDS(serInfo.GetValue("DefaultUrlIndex", true));
      _fld__Urls = new Relation__Urls(this, "Page", false);
      _fld__TemplateID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("TemplateID", false));
      _org__TemplateID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("TemplateID", true));
      _fld__TemplateApp = (string)serInfo.GetValue("TemplateApp", false);
      _org__TemplateApp = (string)serInfo.GetValue("TemplateApp", true);
      _fld__Template.Unresolve();
      _fld__ParentID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ParentID", false));
      _org__ParentID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ParentID", true));
      _fld__ParentApp = (string)serInfo.GetValue("ParentApp", false);
      _org__ParentApp = (string)serInfo.GetValue("ParentApp", true);
      _fld__Parent.Unresolve();
      _fld__ChildPages = new Relation__ChildPages(this, "Parent", false);
      _fld__InheritsPermissionsImpl = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("InheritPermissions", false));
      _org__InheritsPermissionsImpl = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("InheritPermissions", true));
    }

    /// <summary>
    /// After a group load, fills both relations from the loader by foreign key and preloads the
    /// Template and Parent links when the loader reports a group load.
    /// </summary>
    protected override void nn_LoadedDSData(GroupLoader loader)
    {
      base.nn_LoadedDSData(loader);
      Urls_static.LoadRelation2(loader, new CmsUrl.FK__Page(((IOdbClass)this).GetPrimaryKey()), null);
      if (LinkToAttribute.LoadedInGroup(loader, null))
        LinkToAttribute.PreloadLink(Template);
      if (LinkToAttribute.LoadedInGroup(loader, null))
        LinkToAttribute.PreloadLink(Parent);
      ChildPages_static.LoadRelation2(loader, new FK__Parent(((IOdbClass)this).GetPrimaryKey()), null);
    }

    /// <summary>
    /// Writes each column with both its current and its original value and the column's CLR type;
    /// the relations are not written here.
    /// </summary>
    protected override void nn_SaveDSData(OdbSerializationSave serInfo)
    {
      base.nn_SaveDSData(serInfo);
      serInfo.SetValue("DenyAnonymous", this, BooleanValueAttribute.SaveAsBool(_fld__DenyAnonymous), BooleanValueAttribute.SaveAsBool(_org__DenyAnonymous), typeof(bool));
      serInfo.SetValue("RequireSSL", this, BooleanValueAttribute.SaveAsBool(_fld__RequireSSL), BooleanValueAttribute.SaveAsBool(_org__RequireSSL), typeof(bool));
      serInfo.SetValue("External", this, BooleanValueAttribute.SaveAsBool(_fld__External), BooleanValueAttribute.SaveAsBool(_org__External), typeof(bool));
      serInfo.SetValue("IsGroup", this, BooleanValueAttribute.SaveAsBool(_fld__IsGroup), BooleanValueAttribute.SaveAsBool(_org__IsGroup), typeof(bool));
      serInfo.SetValue("DefaultUrlIndex", this, ShortValueAttribute.ValueToDS(_fld__DefaultUrlIndex), ShortValueAttribute.ValueToDS(_org__DefaultUrlIndex), typeof(short));
      serInfo.SetValue("TemplateID", this, GuidValueAttribute.ValueToDS(_fld__TemplateID), GuidValueAttribute.ValueToDS(_org__TemplateID), typeof(Guid));
      serInfo.SetValue("TemplateApp", this, _fld__TemplateApp, _org__TemplateApp, typeof(string));
      serInfo.SetValue("ParentID", this, GuidValueAttribute.ValueToDS(_fld__ParentID), GuidValueAttribute.ValueToDS(_org__ParentID), typeof(Guid));
      serInfo.SetValue("ParentApp", this, _fld__ParentApp, _org__ParentApp, typeof(string));
      serInfo.SetValue("InheritPermissions", this, BooleanValueAttribute.SaveAsBool(_fld__InheritsPermissionsImpl), BooleanValueAttribute.SaveAsBool(_org__InheritsPermissionsImpl), typeof(bool));
    }

    /// <summary>
    /// Runs the ORM delete checks on the URL and child page relations against this page's key.
    /// </summary>
    protected override void nn_DeleteObject()
    {
      base.nn_DeleteObject();
      Urls.CheckDelete(new CmsUrl.FK__Page(((IOdbClass)this).GetPrimaryKey()), "Page");
      ChildPages.CheckDelete(new FK__Parent(((IOdbClass)this).GetPrimaryKey()), "Parent");
    }

    /// <summary>
    /// The 50-character limits match the StringValue lengths on TemplateApp and ParentApp; a null
    /// value passes.
    /// </summary>
    protected override void nn_verifyData()
    {
      base.nn_verifyData();
      if (TemplateApp != null && TemplateApp.Length > 50)
        throw new LengthException("TemplateApp", 50);
      if (ParentApp != null && ParentApp.Length > 50)
        throw new LengthException("ParentApp", 50);
    }

    /// <summary>
    /// Puts every persisted field back to its original value and unresolves both links so they are
    /// looked up again from the restored keys.
    /// </summary>
    protected override void nn_undo()
    {
      base.nn_undo();
      _fld__DenyAnonymous = _org__DenyAnonymous;
      _fld__RequireSSL = _org__RequireSSL;
      _fld__External = _org__External;
      _fld__IsGroup = _org__IsGroup;
      _fld__DefaultUrlIndex = _org__DefaultUrlIndex;
      _fld__TemplateID = _org__TemplateID;
      _fld__TemplateApp = _org__TemplateApp;
      _fld__Template.Unresolve();
      _fld__ParentID = _org__ParentID;
      _fld__ParentApp = _org__ParentApp;
      _fld__Parent.Unresolve();
      _fld__InheritsPermissionsImpl = _org__InheritsPermissionsImpl;
    }

    /// <summary>
    /// Takes the current values as the new originals, so a later undo returns to this committed
    /// state.
    /// </summary>
    protected override void nn_committed()
    {
      base.nn_committed();
      _org__DenyAnonymous = _fld__DenyAnonymous;
      _org__RequireSSL = _fld__RequireSSL;
      _org__External = _fld__External;
      _org__IsGroup = _fld__IsGroup;
      _org__DefaultUrlIndex = _fld__DefaultUrlIndex;
      _org__TemplateID = _fld__TemplateID;
      _org__TemplateApp = _fld__TemplateApp;
      _org__ParentID = _fld__ParentID;
      _org__ParentApp = _fld__ParentApp;
      _org__InheritsPermissionsImpl = _fld__InheritsPermissionsImpl;
    }

    /// <summary>
    /// Builds a key that stands for a null reference when either part is missing, the same rule the
    /// Template getter follows.
    /// </summary>
    private ObKey CreateTemplateKey()
    {
      if (_fld__TemplateID == Guid.Empty || _fld__TemplateApp == null)
        return new FK__Template(((IOdbView)this).Provider, DBNull.Value);
      return new FK__Template(((IOdbView)this).Provider, _fld__TemplateID, _fld__TemplateApp);
    }

    private ObKey CreateParentKey()
    {
      if (_fld__ParentID == Guid.Empty || _fld__ParentApp == null)
        return new FK__Parent(((IOdbView)this).Provider, DBNull.Value);
      return new FK__Parent(((IOdbView)this).Provider, _fld__ParentID, _fld__ParentApp);
    }

    /// <summary>
    /// Indexes 0 and 1 are this class's template and parent keys. Higher indexes move down by two
    /// into the base class, so index 3 asks the base for its index 1.
    /// </summary>
    protected override ObKey nn_GetForeignKey(int index)
    {
      if (index == 0)
        return CreateTemplateKey();
      if (index == 1)
        return CreateParentKey();
      return base.nn_GetForeignKey(index - 2);
    }

    /// <summary>
    /// Picks the key by its type, and passes any other type to the base class.
    /// </summary>
    protected override ObKey nn_GetForeignKey(Type keyType)
    {
      if (keyType == typeof(FK__Template))
        return CreateTemplateKey();
      if (keyType == typeof(FK__Parent))
        return CreateParentKey();
      return base.nn_GetForeignKey(keyType);
    }

    #endregion

    #region Relations and keys

    /// <summary>
    /// A typed relation for the URLs, tied to the URL's Page link property.
    /// </summary>
    public class Relation__Urls : Relation<CmsUrl>
    {
      public Relation__Urls(IOdbClass parent, string linkProperty, bool fLoaded) : base(parent, linkProperty, fLoaded)
      {
      }
    }

    /// <summary>
    /// A typed relation for the child pages, tied to their Parent link property.
    /// </summary>
    public class Relation__ChildPages : Relation<CmsPage>
    {
      public Relation__ChildPages(IOdbClass parent, string linkProperty, bool fLoaded) : base(parent, linkProperty, fLoaded)
      {
      }
    }

    /// <summary>
    /// The foreign key to PageTemplate. Keys() lists the Guid first and the application second, and
    /// the Template setter and the ObKey constructor both rely on that order.
    /// </summary>
    public class FK__Template : ObKey
    {
      private Guid f__TemplateID;
      private string f__TemplateApp;

      public FK__Template(OdbDataProvider _provider, Guid p__TemplateID, string p__TemplateApp) : base(_provider)
      {
        f__TemplateID = p__TemplateID;
        f__TemplateApp = p__TemplateApp;
      }

      /// <summary>
      /// Copies the values from another key, which must list the Guid at position 0 and the string
      /// at position 1.
      /// </summary>
      public FK__Template(ObKey key) : base(key)
      {
        object[] keys = key.Keys();
        f__TemplateID = (Guid)keys[0];
        f__TemplateApp = (string)keys[1];
      }

      public FK__Template(OdbDataProvider _provider, DBNull _null) : base(_provider, _null)
      {
      }

      /// <summary>
      /// Two keys are equal only when both the Guid and the application string match.
      /// </summary>
      protected override bool KeysEqual(ObKey key)
      {
        FK__Template other = (FK__Template)key;
        return f__TemplateID == other.f__TemplateID && f__TemplateApp == other.f__TemplateApp;
      }

      protected override int KeysHash()
      {
        return ObKey.AddHash(f__TemplateID.GetHashCode(), f__TemplateApp.GetHashCode());
      }

      public override object[] Keys()
      {
        return new object[] { f__TemplateID, f__TemplateApp };
      }
    }

    /// <summary>
    /// The foreign key to the parent page, with the same two-part layout and the same order as
    /// FK__Template.
    /// </summary>
    public class FK__Parent : ObKey
    {
      private Guid f__ParentID;
      private string f__ParentApp;

      public FK__Parent(OdbDataProvider _provider, Guid p__ParentID, string p__ParentApp) : base(_provider)
      {
        f__ParentID = p__ParentID;
        f__ParentApp = p__ParentApp;
      }

      /// <summary>
      /// Reads a Guid then a string from the source key, such as this page's primary key when
      /// ChildPages is refreshed.
      /// </summary>
      public FK__Parent(ObKey key) : base(key)
      {
        object[] keys = key.Keys();
        f__ParentID = (Guid)keys[0];
        f__ParentApp = (string)keys[1];
      }

      public FK__Parent(OdbDataProvider _provider, DBNull _null) : base(_provider, _null)
      {
      }

      /// <summary>
      /// The Guid and the application must both match; pages from another application do not count
      /// as children.
      /// </summary>
      protected override bool KeysEqual(ObKey key)
      {
        FK__Parent other = (FK__Parent)key;
        return f__ParentID == other.f__ParentID && f__ParentApp == other.f__ParentApp;
      }

      protected override int KeysHash()
      {
        return ObKey.AddHash(f__ParentID.GetHashCode(), f__ParentApp.GetHashCode());
      }

      public override object[] Keys()
      {
        return new object[] { f__ParentID, f__ParentApp };
      }
    }

    #endregion
  }
}
