/*
 * Defines a persisted CMS page record with its editable fields, its staged versions, its header
 * and content control links, and its per-role permissions. Each mapped field is kept twice, as a
 * current value and as the value last loaded or committed; joining and leaving a transaction
 * copies one set onto the other to commit or roll back. Relation properties come in two forms: one
 * refreshes from storage by this page's primary key, and one `_static` form reads whatever is
 * already cached. Deleting a page removes its staged versions, header controls and control links,
 * and may also remove linked controls and an unused master page file.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web;
using System.IO;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Telerik.Security;

using Norrinex.ORMapper.Base;
using Telerik.DataAccess;
using Telerik.DataAccess.CustomTypes;
using Telerik.FileManager;
using Telerik.Utilities;
using Telerik.Web;
using Telerik.Cms.Resources;

namespace Telerik.Cms
{
    /// <summary>
    /// Mapped to the sf_CmsPageBase table. The composite primary key is ID plus Application, and
    /// ItemType holds the concrete class name, so derived page kinds such as "PageTemplate" share
    /// this mapping.
    /// </summary>
    [NObject(TableName = "sf_CmsPageBase")]
    [DataSource]
    public class PageBase : ISecured, IOdbEventDelete, IOdbEventCreate, IOdbClass, IOdbView, INotifyPropertyChanged
    {
        /// <summary>
        /// Sets only the key part Application; ID stays empty until Create assigns a new Guid.
        /// </summary>
        public PageBase(String application)
        {
            Application = application;
        }

        /// <summary>
        /// Builds a fresh list on each read, so adding to or removing from the returned list does
        /// not change the page's links.
        /// </summary>
        public List<CmsWebControl> Controls
        {
            get
            {
                // Reading CmsControls.Count goes through the refreshing getter, which reloads the
                // relation by primary key; the loop then reads the same cached relation through
                // the `_static` form without refreshing it a second time.
                List<CmsWebControl> controlsList = new List<CmsWebControl>(CmsControls.Count);

                foreach (CmsWebControlLink link in CmsControls_static)
                    controlsList.Add(link.Control);

                return controlsList;
            }
        }

        /// <summary>
        /// Chooses the working version of the page. With no history rows it builds a new StagedPage
        /// from this page. A page still in the New state returns its first history entry. Otherwise
        /// it loads the version whose number equals the history count, so three history rows load
        /// version 3.
        /// </summary>
        public StagedPage Staged
        {
            get
            {
                if (History.Count == 0)
                {
                    StagedPage s;

                    // StagedPage construction needs the page to be in a transaction. When there is
                    // none, a short-lived transaction is opened, joined and committed around the
                    // construction.
                    if (((IOdbClass)this).CurrentTransaction == null)
                    {
                        Transaction tran = new Transaction();
                        tran.Join(this);
                        s = new StagedPage(this);
                        tran.Commit();
                    }
                    else
                        s = new StagedPage(this);

                    return s;
                }
                else if (((IOdbClass)this).CurrentState == OdbObjectStates.New)
                    return History[0];
                else
                    return GetVersion(History.Count);
            }
        }

        /// <summary>
        /// Exposes the ordinal as it was last loaded or committed, before any uncommitted change to
        /// Ordinal.
        /// </summary>
        protected int OriginalOrdinal { get { return _org__Ordinal; } }

        /// <summary>
        /// The lookup key is a StagedPage with only ID and Version set; the loaded object is cast
        /// back to StagedPage.
        /// </summary>
        public StagedPage GetVersion(int version)
        {
            return (StagedPage)OdbClass.LoadByPrimaryKey(new StagedPage { ID = ID, Version = version });
        }

        /// <summary>
        /// Needs a non-null control and requires the page to be in a transaction already. Without
        /// one it throws InvalidOperationException and creates nothing.
        /// </summary>
        public void AddHeaderControl(Control control)
        {
            if (control == null)
                throw new ArgumentNullException("control");

            Transaction tran = ((IOdbClass)this).CurrentTransaction;
            if (tran == null)
                throw new InvalidOperationException(Messages.E0003);

            HeaderControl relControl = new HeaderControl(control);
            // The new header control goes at the end: with two existing header controls it gets
            // ordinal 2.
            relControl.Ordinal = HeaderControls.Count;
            tran.Create(relControl);

            // The back-reference to the page is set only after the link has been created in the
            // transaction.
            relControl.Page = this;
        }

        #region ISecured Members

        /// <summary>
        /// Gets the permission for the content item of particular roles.
        /// </summary>
        /// <param name="roles">The roles.</param>
        public virtual AccessPermission GetPermission(params string[] roles)
        {
            // The page takes part in the same permission lookup as other secured content, handing
            // itself and the roles to the shared helper.
            return SecurityHelper.GetPermission(this, roles);
        }

        /// <summary>
        /// Sets the permissions for the content item base for select roles.
        /// </summary>
        /// <param name="roles">The roles.</param>
        public virtual void SetPermissions(int grant, int deny, params string[] roles)
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether object inherits parent's permissions.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [inherits permissions]; otherwise, <c>false</c>.
        /// </value>
        public virtual bool InheritsPermissions
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// Caches the role-to-permission map after the first read. Later reads return the same
        /// dictionary and do not reload PagePermissions.
        /// </summary>
        IDictionary<string, AccessPermission> permissions;
        /// <summary>
        /// Gets the permissions for all roles.
        /// </summary>
        public IDictionary<string, AccessPermission> Permissions
        {
            get
            {
                if (permissions == null)
                {
                    // Role names are compared without regard to case, so "Editors" and "editors"
                    // map to one key. Two permission rows whose roles differ only in case make Add
                    // throw ArgumentException.
                    permissions = new Dictionary<string, AccessPermission>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < PagePermissions.Count; i++)
                    {
                        PagePermissions entry = PagePermissions_static[i];
                        permissions.Add(entry.Role, new AccessPermission(entry));
                    }
                }
                return permissions;
            }
        }
        #endregion

        /// <summary>
        /// Gets the history.
        /// </summary>
        /// <param name="from">The zero-based starting position of the history.</param>
        /// <param name="maxRows">The maximum number of rows to return.</param>
        public IList<StagedPage> GetHistory(int from, int maxRows, out int totalRows)
        {
            // Sorting by descending Version puts the newest version at index 0, so paging starts
            // from the latest version.
            this.History.Sort("Version", ListSortDirection.Descending);
            totalRows = History_static.Count;
            // A negative maxRows means "all rows from `from` on". Otherwise the end is clamped to
            // the count. With 12 rows, from = 10 and maxRows = 5, `to` is 12 and versions at
            // indexes 10 and 11 are returned, with totalRows set to 12.
            int to = maxRows < 0 ? History_static.Count : Math.Min(History_static.Count, from + maxRows);
            IList<StagedPage> list = new List<StagedPage>();

            for (int i = from; i < to; i++)
            {
                list.Add(History_static[i]);
            }

            return list;
        }

        /// <summary>
        /// Removes everything that hangs off the page inside the page's current transaction. It
        /// handles header controls, control links, staged history and, for page templates, a master
        /// page file that nothing else uses. Each dependent object joins the transaction before it
        /// is deleted.
        /// </summary>
        public virtual void DeleteObject()
        {
            Transaction tran = ((IOdbClass)this).CurrentTransaction;

            if (HeaderControls.Count > 0)
            {
                // The loop runs over a copy of the relation, so deletions that change the relation
                // do not disturb it.
                List<HeaderControl> headerControls = new List<HeaderControl>(HeaderControls_static);
                foreach (HeaderControl link in headerControls)
                {
                    tran.Join(link);
                    link.Delete();
                }
            }

            if (CmsControls.Count > 0)
            {
                List<CmsWebControlLink> cmsControls = new List<CmsWebControlLink>(CmsControls_static);
                foreach (CmsWebControlLink link in cmsControls)
                {
                    // A control whose only page link is this one and which has no staged links is
                    // deleted outright. A control that is also used elsewhere keeps existing, and
                    // only this page's link to it is removed.
                    if (link.Control.PageLinks.Count < 2 && link.Control.StagedLinks.Count == 0)
                    {
                        tran.Join(link.Control);
                        link.Control.Delete();
                    }
                    else
                    {
                        tran.Join(link);
                        link.Delete();
                    }
                }
            }

            // All staged versions of the page are deleted, whatever their status.
            if (History.Count > 0)
            {
                List<StagedPage> stagedPages = new List<StagedPage>(History_static);
                foreach (StagedPage stagedPage in stagedPages)
                {
                    tran.Join(stagedPage);
                    stagedPage.Delete();
                }
            }

            // For page templates, the master page file is deleted from disk only when no other
            // loaded template refers to the same MasterPage.
            if (ItemType == "PageTemplate")
            {
                PageTemplates ptSet = new PageTemplates();
                ptSet.LoadAll();

                int counter = 0;
                foreach (PageTemplate pt in ptSet)
                {
                    // Compares references so that this template is not counted against itself.
                    if ((object)pt != (object)this && pt.MasterPage == MasterPage)
                        counter++;
                }
                // An empty or null MasterPage skips the file deletion. The path is resolved under
                // ~/App_Master through the current HTTP context.
                if (counter == 0 && !String.IsNullOrEmpty(MasterPage))
                {
                    Telerik.FileManager.FileManager fm = new Telerik.FileManager.FileManager();
                    fm.DeleteFile(new FileInfo(HttpContext.Current.Server.MapPath("~/App_Master/" + MasterPage)));
                }
            }
        }

        /// <summary>
        /// Returns the service type declared by the first linked control type that carries a
        /// UrlRewriterServiceAttribute. Live controls are checked first, then the controls of the
        /// staged version. When the page has no live control links, the result is null and the
        /// staged controls are not checked.
        /// </summary>
        public Type GetRewriterService()
        {
            if (CmsControls.Count > 0)
            {
                foreach (CmsWebControlLink link in CmsControls_static)
                {
                    UrlRewriterServiceAttribute attribute = GetRewriterService(link.Control.ControlType);
                    if (attribute != null) return TypeResolutionService.ResolveType(attribute.ServiceType);
                }

                // Reading Staged can build or load a StagedPage, and with no history it may open
                // and commit its own transaction.
                foreach (StagedControlLink link in Staged.CmsControls_static)
                {
                    UrlRewriterServiceAttribute attribute = GetRewriterService(link.Control.ControlType);
                    if (attribute != null) return TypeResolutionService.ResolveType(attribute.ServiceType);
                }
            }
            return null;
        }

        /// <summary>
        /// Reads attributes through TypeDescriptor, which also sees attributes added through type
        /// descriptors, and returns the first UrlRewriterServiceAttribute found, or null.
        /// </summary>
        private UrlRewriterServiceAttribute GetRewriterService(Type type)
        {
            System.ComponentModel.AttributeCollection attributes = TypeDescriptor.GetAttributes(type);

            foreach (Attribute attribute in attributes)
                if (attribute is UrlRewriterServiceAttribute) return (UrlRewriterServiceAttribute)attribute;

            return null;
        }

        /// <summary>
        /// Called when a page is first created: the creation time is stamped from DateTime.Now and
        /// the status starts as New.
        /// </summary>
        public virtual void CreateObject(OdbDataProvider provider)
        {
            DateCreated = DateTime.Now;
            Status = PageStatus.New;
        }

        #region Persistence

        /// <summary>
        /// Persistence state filled in by the helper when loading, attaching, creating or joining:
        /// the data provider, the cache, the active transaction and the object state.
        /// </summary>
        private OdbDataProvider nn_provider;
        private ObDataCache nn_cache;
        private Transaction nn_transaction;
        private OdbObjectStates nn_state;

        /// <summary>
        /// Each mapped property has a `_fld__` current value and an `_org__` value from the last
        /// load or commit. nn_undo copies `_org__` back into `_fld__`, and nn_committed copies the
        /// other way.
        /// </summary>
        private Guid _fld__ID;
        private Guid _org__ID;
        private string _fld__Application;
        private string _org__Application;
        private string _fld__MasterPage;
        private string _org__MasterPage;
        private string _fld__Name;
        private string _org__Name;
        private string _fld__MenuName;
        private string _org__MenuName;
        private string _fld__Title;
        private string _org__Title;
        private string _fld__Description;
        private string _org__Description;
        private string _fld__Keywords;
        private string _org__Keywords;
        private string _fld__Theme;
        private string _org__Theme;
        private bool _fld__Navigable;
        private bool _org__Navigable;
        private Relation__History _fld__History;
        private Relation__HeaderControls _fld__HeaderControls;
        private Relation__CmsControls _fld__CmsControls;
        private Relation__PagePermissions _fld__PagePermissions;
        private string _fld__ItemType;
        private string _org__ItemType;
        private int _fld__Ordinal;
        private int _org__Ordinal;
        private DateTime _fld__DateCreated;
        private DateTime _org__DateCreated;
        private DateTime _fld__DateModified;
        private DateTime _org__DateModified;
        private DateTime _fld__Stamp;
        private DateTime _org__Stamp;
        private PageStatus _fld__Status;
        private PageStatus _org__Status;
        private int _fld__Version;
        private int _org__Version;
        private bool _fld__ContainesUrlSrvc;
        private bool _org__ContainesUrlSrvc;

        /// <summary>
        /// Backing delegate for PropertyChanged, changed only through the synchronized add and
        /// remove accessors.
        /// </summary>
        private PropertyChangedEventHandler propertyChangedHandler;

        /// <summary>
        /// The parameterless constructor hands construction to the mapping helper; the other
        /// constructor sets only Application.
        /// </summary>
        public PageBase()
        {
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
        /// Key setters such as this one, and the ItemType setter, check the new value through
        /// CheckCPAssign. The other setters use CheckAssign. Every setter stores the value and then
        /// raises PropertyChanged with its own name.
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

        [NControlProperty(NControlPropertyTypes.PrimaryKey, Ordinal = 1)]
        [StringValue(Length = 50)]
        public virtual string Application
        {
            get { return _fld__Application; }
            set
            {
                OdbClassHelper.CheckCPAssign(this, "Application", _fld__Application, value);
                _fld__Application = value;
                FirePropertyChanged("Application");
            }
        }

        [StringValue(Length = 256)]
        public virtual string MasterPage
        {
            get { return _fld__MasterPage; }
            set
            {
                OdbClassHelper.CheckAssign(this, "MasterPage", _fld__MasterPage, value);
                _fld__MasterPage = value;
                FirePropertyChanged("MasterPage");
            }
        }

        /// <summary>
        /// Name is the one mandatory column; nn_verifyData rejects a null Name when a commit
        /// begins.
        /// </summary>
        [StringValue(Length = 50, Mandatory = true)]
        [Index("IX_PageBase_Name")]
        public virtual string Name
        {
            get { return _fld__Name; }
            set
            {
                OdbClassHelper.CheckAssign(this, "Name", _fld__Name, value);
                _fld__Name = value;
                FirePropertyChanged("Name");
            }
        }

        [StringValue(Length = 50)]
        public virtual string MenuName
        {
            get { return _fld__MenuName; }
            set
            {
                OdbClassHelper.CheckAssign(this, "MenuName", _fld__MenuName, value);
                _fld__MenuName = value;
                FirePropertyChanged("MenuName");
            }
        }

        [StringValue(Length = 125)]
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

        [StringValue(Length = 500)]
        public virtual string Description
        {
            get { return _fld__Description; }
            set
            {
                OdbClassHelper.CheckAssign(this, "Description", _fld__Description, value);
                _fld__Description = value;
                FirePropertyChanged("Description");
            }
        }

        [StringValue(Length = 500)]
        public virtual string Keywords
        {
            get { return _fld__Keywords; }
            set
            {
                OdbClassHelper.CheckAssign(this, "Keywords", _fld__Keywords, value);
                _fld__Keywords = value;
                FirePropertyChanged("Keywords");
            }
        }

        [StringValue(Length = 50)]
        public virtual string Theme
        {
            get { return _fld__Theme; }
            set
            {
                OdbClassHelper.CheckAssign(this, "Theme", _fld__Theme, value);
                _fld__Theme = value;
                FirePropertyChanged("Theme");
            }
        }

        /// <summary>
        /// Stored as an integer column; nn_SaveDSData writes it with SaveAsInt32.
        /// </summary>
        [BooleanValue(AsInteger = true)]
        public virtual bool Navigable
        {
            get { return _fld__Navigable; }
            set
            {
                OdbClassHelper.CheckAssign(this, "Navigable", _fld__Navigable, value);
                _fld__Navigable = value;
                FirePropertyChanged("Navigable");
            }
        }

        /// <summary>
        /// Each read refreshes the staged versions from storage by this page's primary key. Use
        /// History_static to read the cached list without triggering a refresh.
        /// </summary>
        [RelationTo(Transient = true, ChildLinkProperty = "Parent")]
        public virtual Relation__History History
        {
            get
            {
                if (_fld__History == null)
                    _fld__History = new Relation__History(this, "Parent", false);
                _fld__History.DoAutoRefresh(new StagedPage.FK__Parent(((IOdbClass)this).GetPrimaryKey()));
                return _fld__History;
            }
        }

        /// <summary>
        /// Creates the relation lazily but never refreshes it, so it reflects only the last load or
        /// refresh.
        /// </summary>
        public virtual Relation__History History_static
        {
            get
            {
                if (_fld__History == null)
                    _fld__History = new Relation__History(this, "Parent", false);
                return _fld__History;
            }
        }

        [RelationTo(Transient = true, ChildLinkProperty = "Page")]
        public virtual Relation__HeaderControls HeaderControls
        {
            get
            {
                if (_fld__HeaderControls == null)
                    _fld__HeaderControls = new Relation__HeaderControls(this, "Page", false);
                _fld__HeaderControls.DoAutoRefresh(new HeaderControl.FK__Page(((IOdbClass)this).GetPrimaryKey()));
                return _fld__HeaderControls;
            }
        }

        public virtual Relation__HeaderControls HeaderControls_static
        {
            get
            {
                if (_fld__HeaderControls == null)
                    _fld__HeaderControls = new Relation__HeaderControls(this, "Page", false);
                return _fld__HeaderControls;
            }
        }

        [RelationTo(Transient = true, ChildLinkProperty = "Page")]
        public virtual Relation__CmsControls CmsControls
        {
            get
            {
                if (_fld__CmsControls == null)
                    _fld__CmsControls = new Relation__CmsControls(this, "Page", false);
                _fld__CmsControls.DoAutoRefresh(new CmsWebControlLink.FK__Page(((IOdbClass)this).GetPrimaryKey()));
                return _fld__CmsControls;
            }
        }

        public virtual Relation__CmsControls CmsControls_static
        {
            get
            {
                if (_fld__CmsControls == null)
                    _fld__CmsControls = new Relation__CmsControls(this, "Page", false);
                return _fld__CmsControls;
            }
        }

        [RelationTo(Transient = true, ChildLinkProperty = "Page")]
        public virtual Relation__PagePermissions PagePermissions
        {
            get
            {
                if (_fld__PagePermissions == null)
                    _fld__PagePermissions = new Relation__PagePermissions(this, "Page", false);
                _fld__PagePermissions.DoAutoRefresh(new Telerik.Cms.PagePermissions.FK__Page(((IOdbClass)this).GetPrimaryKey()));
                return _fld__PagePermissions;
            }
        }

        public virtual Relation__PagePermissions PagePermissions_static
        {
            get
            {
                if (_fld__PagePermissions == null)
                    _fld__PagePermissions = new Relation__PagePermissions(this, "Page", false);
                return _fld__PagePermissions;
            }
        }

        /// <summary>
        /// Marked as the class-name column, which distinguishes derived page kinds stored in the
        /// same table; DeleteObject tests it against "PageTemplate".
        /// </summary>
        [NControlProperty(NControlPropertyTypes.ClassName)]
        [StringValue(Length = 64)]
        public virtual string ItemType
        {
            get { return _fld__ItemType; }
            set
            {
                OdbClassHelper.CheckCPAssign(this, "ItemType", _fld__ItemType, value);
                _fld__ItemType = value;
                FirePropertyChanged("ItemType");
            }
        }

        [IntegerValue]
        public virtual int Ordinal
        {
            get { return _fld__Ordinal; }
            set
            {
                OdbClassHelper.CheckAssign(this, "Ordinal", _fld__Ordinal, value);
                _fld__Ordinal = value;
                FirePropertyChanged("Ordinal");
            }
        }

        [UtcDateTimeValue]
        public virtual DateTime DateCreated
        {
            get { return _fld__DateCreated; }
            set
            {
                OdbClassHelper.CheckAssign(this, "DateCreated", _fld__DateCreated, value);
                _fld__DateCreated = value;
                FirePropertyChanged("DateCreated");
            }
        }

        [UtcDateTimeValue]
        public virtual DateTime DateModified
        {
            get { return _fld__DateModified; }
            set
            {
                OdbClassHelper.CheckAssign(this, "DateModified", _fld__DateModified, value);
                _fld__DateModified = value;
                FirePropertyChanged("DateModified");
            }
        }

        /// <summary>
        /// Marked as a modification timestamp, unlike DateModified, which is a plain UTC date
        /// column.
        /// </summary>
        [UtcModifiedValue]
        public virtual DateTime Stamp
        {
            get { return _fld__Stamp; }
            set
            {
                OdbClassHelper.CheckAssign(this, "Stamp", _fld__Stamp, value);
                _fld__Stamp = value;
                FirePropertyChanged("Stamp");
            }
        }

        [EnumValue]
        public virtual PageStatus Status
        {
            get { return _fld__Status; }
            set
            {
                OdbClassHelper.CheckAssign(this, "Status", _fld__Status, value);
                _fld__Status = value;
                FirePropertyChanged("Status");
            }
        }

        [IntegerValue]
        public virtual int Version
        {
            get { return _fld__Version; }
            set
            {
                OdbClassHelper.CheckAssign(this, "Version", _fld__Version, value);
                _fld__Version = value;
                FirePropertyChanged("Version");
            }
        }

        [BooleanValue]
        public virtual bool ContainesUrlSrvc
        {
            get { return _fld__ContainesUrlSrvc; }
            set
            {
                OdbClassHelper.CheckAssign(this, "ContainesUrlSrvc", _fld__ContainesUrlSrvc, value);
                _fld__ContainesUrlSrvc = value;
                FirePropertyChanged("ContainesUrlSrvc");
            }
        }

        /// <summary>
        /// The add and remove accessors are synchronized on the instance, so concurrent
        /// subscriptions do not lose handlers.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { propertyChangedHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { propertyChangedHandler -= value; }
        }

        /// <summary>
        /// Raising the event goes through the mapping helper, which receives the handler chain,
        /// this page and the property name.
        /// </summary>
        public virtual void FirePropertyChanged(string propertyName)
        {
            OdbClassHelper.PropertyChanged(propertyChangedHandler, this, propertyName);
        }

        /// <summary>
        /// An empty ID or a null Application produces a key built from DBNull instead of a two-part
        /// key. This is the case for a page that has not been created yet and so has no Guid.
        /// </summary>
        ObKey IOdbClass.GetPrimaryKey()
        {
            if (_fld__ID == default(Guid) || _fld__Application == null)
                return new PrimaryKey(nn_provider, DBNull.Value);
            else
                return new PrimaryKey(nn_provider, _fld__ID, _fld__Application);
        }

        /// <summary>
        /// Loading runs in three steps. BeginLoadClass runs first, then the field values are
        /// copied, and EndLoadClass returns the view and sets state, transaction, provider and
        /// cache through the ref arguments.
        /// </summary>
        IOdbView IOdbView.LoadDSData(OdbSerializationLoad serInfo)
        {
            OdbClassHelper.BeginLoadClass(this, serInfo);
            nn_LoadDSData(serInfo);
            return OdbClassHelper.EndLoadClass(this, serInfo, ref nn_state, ref nn_transaction, ref nn_provider, ref nn_cache);
        }

        protected virtual void nn_LoadDSData(OdbSerializationLoad serInfo)
        {
            // Each column is read twice: with false for the current value and with true for the
            // original value. Both sets are kept, so change tracking survives the load.
            _fld__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", false));
            _org__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", true));
            _fld__Application = (string)serInfo.GetValue("Application", false);
            _org__Application = (string)serInfo.GetValue("Application", true);
            _fld__MasterPage = (string)serInfo.GetValue("MasterPage", false);
            _org__MasterPage = (string)serInfo.GetValue("MasterPage", true);
            _fld__Name = (string)serInfo.GetValue("Name", false);
            _org__Name = (string)serInfo.GetValue("Name", true);
            _fld__MenuName = (string)serInfo.GetValue("MenuName", false);
            _org__MenuName = (string)serInfo.GetValue("MenuName", true);
            _fld__Title = (string)serInfo.GetValue("Title", false);
            _org__Title = (string)serInfo.GetValue("Title", true);
            _fld__Description = (string)serInfo.GetValue("Description", false);
            _org__Description = (string)serInfo.GetValue("Description", true);
            _fld__Keywords = (string)serInfo.GetValue("Keywords", false);
            _org__Keywords = (string)serInfo.GetValue("Keywords", true);
            _fld__Theme = (string)serInfo.GetValue("Theme", false);
            _org__Theme = (string)serInfo.GetValue("Theme", true);
            _fld__Navigable = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("Navigable", false));
            _org__Navigable = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("Navigable", true));
            // Relations are recreated as not loaded; nn_LoadedDSData fills them afterwards from
            // the group loader.
            _fld__History = new Relation__History(this, "Parent", false);
            _fld__HeaderControls = new Relation__HeaderControls(this, "Page", false);
            _fld__CmsControls = new Relation__CmsControls(this, "Page", false);
            _fld__PagePermissions = new Relation__PagePermissions(this, "Page", false);
            _fld__ItemType = (string)serInfo.GetValue("ItemType", false);
            _org__ItemType = (string)serInfo.GetValue("ItemType", true);
            _fld__Ordinal = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("Ordinal", false));
            _org__Ordinal = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("Ordinal", true));
            _fld__DateCreated = UtcDateTimeValueAttribute.ValueFromDS(serInfo.GetValue("DateCreated", false));
            _org__DateCreated = UtcDateTimeValueAttribute.ValueFromDS(serInfo.GetValue("DateCreated", true));
            _fld__DateModified = UtcDateTimeValueAttribute.ValueFromDS(serInfo.GetValue("DateModified", false));
            _org__DateModified = UtcDateTimeValueAttribute.ValueFromDS(serInfo.GetValue("DateModified", true));
            _fld__Stamp = UtcModifiedValueAttribute.ValueFromDS(serInfo.GetValue("Stamp", false));
            _org__Stamp = UtcModifiedValueAttribute.ValueFromDS(serInfo.GetValue("Stamp", true));
            _fld__Status = (PageStatus)EnumValueAttribute.ValueFromDS(serInfo.GetValue("Status", false));
            _org__Status = (PageStatus)EnumValueAttribute.ValueFromDS(serInfo.GetValue("Status", true));
            _fld__Version = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("Version", false));
            _org__Version = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("Version", true));
            _fld__ContainesUrlSrvc = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("ContainesUrlSrvc", false));
            _org__ContainesUrlSrvc = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("ContainesUrlSrvc", true));
        }

        void IOdbView.LoadedDSData(GroupLoader loader)
        {
            nn_LoadedDSData(loader);
        }

        /// <summary>
        /// Loads all four child relations in one pass, keyed by this page's primary key, once the
        /// page's own columns have been read.
        /// </summary>
        protected virtual void nn_LoadedDSData(GroupLoader loader)
        {
            History_static.LoadRelation2(loader, new StagedPage.FK__Parent(((IOdbClass)this).GetPrimaryKey()), null);
            HeaderControls_static.LoadRelation2(loader, new HeaderControl.FK__Page(((IOdbClass)this).GetPrimaryKey()), null);
            CmsControls_static.LoadRelation2(loader, new CmsWebControlLink.FK__Page(((IOdbClass)this).GetPrimaryKey()), null);
            PagePermissions_static.LoadRelation2(loader, new Telerik.Cms.PagePermissions.FK__Page(((IOdbClass)this).GetPrimaryKey()), null);
        }

        void IOdbView.SaveDSData(OdbSerializationSave serInfo)
        {
            OdbClassHelper.SaveClass(this, serInfo);
            nn_SaveDSData(serInfo);
        }

        /// <summary>
        /// Writes every mapped column as a current and original pair with its column type. Child
        /// relations are not written here.
        /// </summary>
        protected virtual void nn_SaveDSData(OdbSerializationSave serInfo)
        {
            serInfo.SetValue("ID", this, GuidValueAttribute.ValueToDS(_fld__ID), GuidValueAttribute.ValueToDS(_org__ID), typeof(Guid));
            serInfo.SetValue("Application", this, _fld__Application, _org__Application, typeof(string));
            serInfo.SetValue("MasterPage", this, _fld__MasterPage, _org__MasterPage, typeof(string));
            serInfo.SetValue("Name", this, _fld__Name, _org__Name, typeof(string));
            serInfo.SetValue("MenuName", this, _fld__MenuName, _org__MenuName, typeof(string));
            serInfo.SetValue("Title", this, _fld__Title, _org__Title, typeof(string));
            serInfo.SetValue("Description", this, _fld__Description, _org__Description, typeof(string));
            serInfo.SetValue("Keywords", this, _fld__Keywords, _org__Keywords, typeof(string));
            serInfo.SetValue("Theme", this, _fld__Theme, _org__Theme, typeof(string));
            // Navigable goes to storage as an integer, matching its AsInteger mapping;
            // ContainesUrlSrvc below goes as a plain boolean.
            serInfo.SetValue("Navigable", this, BooleanValueAttribute.SaveAsInt32(_fld__Navigable), BooleanValueAttribute.SaveAsInt32(_org__Navigable), typeof(int));
            serInfo.SetValue("ItemType", this, _fld__ItemType, _org__ItemType, typeof(string));
            serInfo.SetValue("Ordinal", this, IntegerValueAttribute.ValueToDS(_fld__Ordinal), IntegerValueAttribute.ValueToDS(_org__Ordinal), typeof(int));
            serInfo.SetValue("DateCreated", this, UtcDateTimeValueAttribute.ValueToDS(_fld__DateCreated), UtcDateTimeValueAttribute.ValueToDS(_org__DateCreated), typeof(DateTime));
            serInfo.SetValue("DateModified", this, UtcDateTimeValueAttribute.ValueToDS(_fld__DateModified), UtcDateTimeValueAttribute.ValueToDS(_org__DateModified), typeof(DateTime));
            serInfo.SetValue("Stamp", this, UtcModifiedValueAttribute.ValueToDS(_fld__Stamp), UtcModifiedValueAttribute.ValueToDS(_org__Stamp), typeof(DateTime));
            // The status enum is stored as its integer value, and nn_LoadDSData casts it back to
            // PageStatus.
            serInfo.SetValue("Status", this, (int)_fld__Status, (int)_org__Status, typeof(int));
            serInfo.SetValue("Version", this, IntegerValueAttribute.ValueToDS(_fld__Version), IntegerValueAttribute.ValueToDS(_org__Version), typeof(int));
            serInfo.SetValue("ContainesUrlSrvc", this, BooleanValueAttribute.SaveAsBool(_fld__ContainesUrlSrvc), BooleanValueAttribute.SaveAsBool(_org__ContainesUrlSrvc), typeof(bool));
        }

        /// <summary>
        /// Creating the page registers it with the transaction, provider and cache through the
        /// helper.
        /// </summary>
        public virtual void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache)
        {
            // Keeps an ID that is already set and generates one only when the ID is still empty.
            if (_fld__ID == default(Guid))
                _fld__ID = Guid.NewGuid();
            // Copies current values into the originals before registration, so a new object starts
            // with no pending differences.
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
        /// Checks the child relations first and then marks the page deleted.
        /// </summary>
        public virtual void Delete()
        {
            nn_DeleteObject();
            OdbClassHelper.DeleteClass(this, ref nn_state);
        }

        /// <summary>
        /// Each child relation is checked against this page's key and the link property that points
        /// back to it.
        /// </summary>
        protected virtual void nn_DeleteObject()
        {
            History.CheckDelete(new StagedPage.FK__Parent(((IOdbClass)this).GetPrimaryKey()), "Parent");
            HeaderControls.CheckDelete(new HeaderControl.FK__Page(((IOdbClass)this).GetPrimaryKey()), "Page");
            CmsControls.CheckDelete(new CmsWebControlLink.FK__Page(((IOdbClass)this).GetPrimaryKey()), "Page");
            PagePermissions.CheckDelete(new Telerik.Cms.PagePermissions.FK__Page(((IOdbClass)this).GetPrimaryKey()), "Page");
        }

        /// <summary>
        /// Runs when a commit begins: helper-level checks first, then the column length and
        /// mandatory checks below.
        /// </summary>
        void IOdbClass.BeginCommit()
        {
            OdbClassHelper.VerifyClass(this);
            nn_verifyData();
        }

        /// <summary>
        /// The limits mirror the StringValue lengths. A 126-character Title throws
        /// LengthException("Title", 125). A null value is accepted for every column except Name,
        /// which throws MandatoryException, while an empty Name passes.
        /// </summary>
        protected virtual void nn_verifyData()
        {
            if (Application != null)
            {
                if (Application.Length > 50)
                    throw new LengthException("Application", 50);
            }
            if (MasterPage != null)
            {
                if (MasterPage.Length > 256)
                    throw new LengthException("MasterPage", 256);
            }
            if (Name != null)
            {
                if (Name.Length > 50)
                    throw new LengthException("Name", 50);
            }
            else
            {
                throw new MandatoryException("Name");
            }
            if (MenuName != null)
            {
                if (MenuName.Length > 50)
                    throw new LengthException("MenuName", 50);
            }
            if (Title != null)
            {
                if (Title.Length > 125)
                    throw new LengthException("Title", 125);
            }
            if (Description != null)
            {
                if (Description.Length > 500)
                    throw new LengthException("Description", 500);
            }
            if (Keywords != null)
            {
                if (Keywords.Length > 500)
                    throw new LengthException("Keywords", 500);
            }
            if (Theme != null)
            {
                if (Theme.Length > 50)
                    throw new LengthException("Theme", 50);
            }
            if (ItemType != null)
            {
                if (ItemType.Length > 64)
                    throw new LengthException("ItemType", 64);
            }
        }

        /// <summary>
        /// Joining a transaction records it and updates the object state through the helper.
        /// </summary>
        void IOdbClass.Join(Transaction tran)
        {
            OdbClassHelper.JoinTransaction(this, tran, ref nn_transaction, ref nn_state);
        }

        /// <summary>
        /// After the helper detaches the page, undo restores the original values, and a commit
        /// makes the current values the new originals.
        /// </summary>
        void IOdbClass.Leave(Transaction tran, bool undo)
        {
            OdbClassHelper.LeaveTransaction(this, tran, undo, ref nn_transaction, ref nn_state);
            if (undo)
                nn_undo();
            else
                nn_committed();
        }

        /// <summary>
        /// Restores every mapped column to its last loaded or committed value. Relation contents
        /// and the permission cache are left as they are.
        /// </summary>
        protected virtual void nn_undo()
        {
            _fld__ID = _org__ID;
            _fld__Application = _org__Application;
            _fld__MasterPage = _org__MasterPage;
            _fld__Name = _org__Name;
            _fld__MenuName = _org__MenuName;
            _fld__Title = _org__Title;
            _fld__Description = _org__Description;
            _fld__Keywords = _org__Keywords;
            _fld__Theme = _org__Theme;
            _fld__Navigable = _org__Navigable;
            _fld__ItemType = _org__ItemType;
            _fld__Ordinal = _org__Ordinal;
            _fld__DateCreated = _org__DateCreated;
            _fld__DateModified = _org__DateModified;
            _fld__Stamp = _org__Stamp;
            _fld__Status = _org__Status;
            _fld__Version = _org__Version;
            _fld__ContainesUrlSrvc = _org__ContainesUrlSrvc;
        }

        /// <summary>
        /// Marks the current values as the baseline for the next undo and for the original values
        /// passed to nn_SaveDSData.
        /// </summary>
        protected virtual void nn_committed()
        {
            _org__ID = _fld__ID;
            _org__Application = _fld__Application;
            _org__MasterPage = _fld__MasterPage;
            _org__Name = _fld__Name;
            _org__MenuName = _fld__MenuName;
            _org__Title = _fld__Title;
            _org__Description = _fld__Description;
            _org__Keywords = _fld__Keywords;
            _org__Theme = _fld__Theme;
            _org__Navigable = _fld__Navigable;
            _org__ItemType = _fld__ItemType;
            _org__Ordinal = _fld__Ordinal;
            _org__DateCreated = _fld__DateCreated;
            _org__DateModified = _fld__DateModified;
            _org__Stamp = _fld__Stamp;
            _org__Status = _fld__Status;
            _org__Version = _fld__Version;
            _org__ContainesUrlSrvc = _fld__ContainesUrlSrvc;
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
        /// The page's key has no foreign key parts, so both lookups return null unless a derived
        /// class overrides them.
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
        /// The two-part key of a page: the ID Guid followed by the Application string, in that
        /// order.
        /// </summary>
        public class PrimaryKey : ObKey
        {
            private Guid f__ID;
            private string f__Application;

            public PrimaryKey(OdbDataProvider _provider, Guid p__ID, string p__Application)
                : base(_provider)
            {
                f__ID = p__ID;
                f__Application = p__Application;
            }

            /// <summary>
            /// Rebuilds the key from another key, taking element 0 as the Guid and element 1 as the
            /// application name.
            /// </summary>
            public PrimaryKey(ObKey key)
                : base(key)
            {
                object[] keys = key.Keys();
                f__ID = (Guid)keys[0];
                f__Application = (string)keys[1];
            }

            /// <summary>
            /// Used by GetPrimaryKey when ID or Application is still unset; no key parts are
            /// stored.
            /// </summary>
            public PrimaryKey(OdbDataProvider _provider, DBNull _null)
                : base(_provider, _null)
            {
            }

            /// <summary>
            /// Both parts must match. The Application strings are compared with ==, which is
            /// ordinal and case-sensitive.
            /// </summary>
            protected override bool KeysEqual(ObKey key)
            {
                PrimaryKey other = (PrimaryKey)key;
                return f__ID == other.f__ID && f__Application == other.f__Application;
            }

            /// <summary>
            /// Combines the hash codes of both parts, in the same order Keys() uses.
            /// </summary>
            protected override int KeysHash()
            {
                return ObKey.AddHash(f__ID.GetHashCode(), f__Application.GetHashCode());
            }

            public override object[] Keys()
            {
                return new object[] { f__ID, f__Application };
            }
        }

        /// <summary>
        /// Typed relation collections, one per child kind: staged versions, header controls,
        /// control links and permissions. Each is tied to the parent page and to the link property
        /// through which the child refers back to it.
        /// </summary>
        public class Relation__History : Relation<StagedPage>
        {
            public Relation__History(IOdbClass parent, string linkProperty, bool fLoaded)
                : base(parent, linkProperty, fLoaded)
            {
            }
        }

        public class Relation__HeaderControls : Relation<HeaderControl>
        {
            public Relation__HeaderControls(IOdbClass parent, string linkProperty, bool fLoaded)
                : base(parent, linkProperty, fLoaded)
            {
            }
        }

        public class Relation__CmsControls : Relation<CmsWebControlLink>
        {
            public Relation__CmsControls(IOdbClass parent, string linkProperty, bool fLoaded)
                : base(parent, linkProperty, fLoaded)
            {
            }
        }

        public class Relation__PagePermissions : Relation<PagePermissions>
        {
            public Relation__PagePermissions(IOdbClass parent, string linkProperty, bool fLoaded)
                : base(parent, linkProperty, fLoaded)
            {
            }
        }

        #endregion
    }
}
