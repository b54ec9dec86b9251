/*
 * Persists an ASP.NET control's setup as a mapped record: a type name, or a user-control path when
 * IsAscx is set, plus child property rows and HTML attribute rows. Saving compares each chosen
 * property of a live control with a freshly built default instance and stores only values that
 * differ, recursing into converter-expandable objects. Loading rebuilds the control by type or
 * path and writes the stored strings back through type converters, then adds the attributes.
 * VerifyObject triggers the save from the control attached through a constructor or SetControl.
 * Each mapped field has a current and an original copy, which Leave restores on undo or advances
 * on commit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Collections;
using System.Runtime.CompilerServices;
using Telerik.Cms.Web.UI;
using Telerik.Utilities;
using System.Xml.XPath;
using System.IO;

#region ORMapper attributes
using Norrinex.ORMapper.Base;
using Norrinex.Global.GlobalProperties;
using Norrinex.ORMapper.QueryClasses.Conditions2;
using Norrinex.ORMapper.QueryClasses;
using Norrinex.Engine;
using Norrinex.ORMapper.QueryClasses.Conditions;
#endregion

namespace Telerik.Cms
{
    /// <summary>
    /// The mapper interfaces are implemented by hand: each explicit IOdbClass/IOdbView member
    /// forwards to OdbClassHelper and passes the nn_ state fields by reference, so the helper sets
    /// provider, cache, transaction and state.
    /// </summary>
    [NObject(TableName = "sf_WebControlBase")]
    [DataSource]
    public class WebControlBase : IOdbEventVerify, IOdbEventDelete, IPropertiesContainer, IOdbClass, IOdbView, INotifyPropertyChanged
    {
        /// <summary>
        /// Live control instance. VerifyObject saves its state, and LoadControl(TemplateControl)
        /// returns it as is once it is set, creating a new one only while it is null.
        /// </summary>
        protected Control control;
        
        /// <summary>
        /// Names of properties to save even when they are not browsable; SaveControlState treats
        /// null the same as an empty list.
        /// </summary>
        List<string> propsToPersist;

        /// <summary>
        /// Provider, cache, transaction and state are written only by OdbClassHelper through the
        /// ref arguments in Attach, Create, Join, Leave and EndLoadClass.
        /// </summary>
        private OdbDataProvider nn_provider;
        private ObDataCache nn_cache;
        private Transaction nn_transaction;
        private OdbObjectStates nn_state;
        /// <summary>
        /// Each _fld__ field holds the current value and its _org__ twin the last loaded or
        /// committed one; nn_undo copies original to current, nn_committed copies current to
        /// original.
        /// </summary>
        private Guid _fld__ID;
        private Guid _org__ID;
        private string _fld__TypeName;
        private string _org__TypeName;
        /// <summary>
        /// Relation objects are created lazily by the property getters and replaced with fresh ones
        /// in nn_LoadDSData.
        /// </summary>
        private Relation__Properties _fld__Properties;
        private Relation__Attributes _fld__Attributes;
        private string _fld__ItemType;
        private string _org__ItemType;
        private bool _fld__IsAscx;
        private bool _org__IsAscx;

        /// <summary>
        /// Goes through the ControlType setter, so TypeName becomes the assembly-qualified name;
        /// IsAscx is still false here, so the setter does not clear it.
        /// </summary>
        public WebControlBase(Type type)
        {
            if (type == null)
                throw new ArgumentNullException("type");
            this.ControlType = type;
        }
        /// <summary>
        /// Keeps the instance so VerifyObject can save its state without a later SetControl call.
        /// </summary>
        public WebControlBase(System.Web.UI.Control control)
        {
            if (control == null)
                throw new ArgumentNullException("control");
            this.ControlType = control.GetType();
            this.control = control;
        }
        /// <summary>
        /// For a user control TypeName holds the path later passed to TemplateControl.LoadControl;
        /// an empty string is rejected the same as null.
        /// </summary>
        public WebControlBase(string url)
        {
            if (string.IsNullOrEmpty(url))
                throw new ArgumentNullException("url");
            this.TypeName = url;
            IsAscx = true;
        }
        /// <summary>
        /// Resolves TypeName only for compiled controls; a user-control record or one with no type
        /// name yields null.
        /// </summary>
        public Type ControlType
        {
            get
            {
                if (!string.IsNullOrEmpty(TypeName) && !IsAscx)
                    return TypeResolutionService.ResolveType(TypeName);
                else
                    return null;
            }
            // Stores the type's FullName, a comma and a space, then the assembly's full name;
            // assigning null, or any type while IsAscx is true, sets TypeName to null.
            set
            {
                if (value != null && !IsAscx)
                    TypeName = value.FullName + ", " + value.Assembly.FullName;
                else
                    TypeName = null;
            }
        }
        /// <summary>
        /// Created on first access so callers can add names before VerifyObject runs.
        /// </summary>
        public List<string> PropertiesToPersist
        {
            get
            {
                if (propsToPersist == null)
                    propsToPersist = new List<string>();
                return propsToPersist;
            }
        }
        /// <summary>
        /// A record marked for deletion is not saved, since saving would create or join property
        /// and attribute rows for it; with no control attached SaveControlState does nothing.
        /// </summary>
        public void VerifyObject()
        {
            if (((IOdbClass)this).CurrentState != OdbObjectStates.dsdpDel)
                SaveControlState(control);
        }
        /// <summary>
        /// A user-control record accepts any UserControl; a compiled record needs the exact runtime
        /// type, so an instance of a subclass is rejected because GetType is compared for equality.
        /// </summary>
        public void SetControl(Control ctrl)
        {
            if (ctrl == null)
                throw new ArgumentNullException("ctrl");
            if ((IsAscx && ctrl is UserControl) || this.ControlType == ctrl.GetType())
                this.control = ctrl;
            else
                throw new InvalidOperationException(Telerik.Cms.Resources.Messages.ControlMustBeTheSameType);
        }
        /// <summary>
        /// User controls can only be built from a path through a TemplateControl, so this overload
        /// refuses them; compiled types go on with a null template and are created with Activator.
        /// </summary>
        public virtual Control LoadControl()
        {
            if (IsAscx)
                throw new InvalidOperationException(Telerik.Cms.Resources.Messages.CannotBeUsedWithUserControl);
            return LoadControl((TemplateControl)null);
        }
        /// <summary>
        /// Any exception while building or configuring the control is turned into an
        /// ExceptionControl that is returned in its place.
        /// </summary>
        public virtual Control LoadControl(TemplateControl template)
        {
            if (this.control == null)
            {
                try
                {
                    LoadControl(template, out control);
                }
                catch (Exception e)
                {
                    return new Telerik.Cms.Web.UI.ExceptionControl(e);
                }
            }
            return this.control;
        }
        /// <summary>
        /// A template, when given, builds a compiled type through TemplateControl.LoadControl with
        /// null constructor arguments; otherwise the public parameterless constructor is used.
        /// Stored properties are applied before attributes.
        /// </summary>
        protected virtual void LoadControl(TemplateControl template, out Control control)
        {
            if (IsAscx)
            {
                if (template == null)
                    throw new System.ArgumentNullException("template");
                control = template.LoadControl(this.TypeName);
            }
            else
            {
                Type type = TypeResolutionService.ResolveType(TypeName, true);
                if(template != null)
                    control = template.LoadControl(type, null);
                else
                    control = (Control)Activator.CreateInstance(type);
            }
            // Descriptors are taken from the instance, so a custom type descriptor on the control
            // decides which properties can be found.
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(control);
            this.LoadControl(control, properties);
            LoadControlAttributes(control);            
        }
        /// <summary>
        /// Attributes.Count refreshes the relation once; the loop then reads the cached list. A
        /// control with no public Attributes property gets none of them.
        /// </summary>
        protected virtual void LoadControlAttributes(Control control)
        {
            if(Attributes.Count > 0)
            {
                System.Web.UI.AttributeCollection attrs = GetAttributesCollection(control);
                if (attrs != null)
                {
                    foreach (HtmlAttribute a in Attributes_static)
                    {
                        attrs.Add(a.Name, a.Value);
                    }
                }
            }
        }
        /// <summary>
        /// Stored names are matched case-sensitively to the control's descriptors, and names the
        /// type no longer has are skipped. Strings are parsed with the invariant culture, so "1.5"
        /// reads the same under any current culture. Objects whose converter exposes sub-properties
        /// are filled in place on the instance returned by GetValue.
        /// </summary>
        protected virtual void LoadControl(Control control, PropertyDescriptorCollection properties)
        {
            for (int i = 0; i < Properties.Count; i++)
            {
                CmsControlProperty p = Properties_static[i];
                PropertyDescriptor dscr = properties.Find(p.Name, false);
                if (dscr == null)
                    continue;
                //choose the way converter handles the property conversion
                if (dscr.Converter.CanConvertFrom(typeof(string)))
                    dscr.SetValue(control, dscr.Converter.ConvertFromInvariantString(p.Value));
                else if (dscr.Converter.GetPropertiesSupported())
                    LoadPropertiesRecursive(p, dscr.GetValue(control));                
            }
        }
        /// <summary>
        /// Child rows mirror the object graph: a row named Font with a child Bold = "True" sets
        /// control.Font.Bold. A row with a null Value is not given to the string converter and
        /// falls through to the expandable branch.
        /// </summary>
        private void LoadPropertiesRecursive(CmsControlProperty parentProperty, object obj)
        {
            PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(obj);
            for (int i = 0; i < parentProperty.Properties.Count; i++)
            {
                CmsControlProperty p = parentProperty.Properties_static[i];
                PropertyDescriptor dscr = pdc.Find(p.Name, false);
                if (dscr == null)
                    continue;
                if (dscr.Converter.CanConvertFrom(typeof(string)) && p.Value != null)
                    dscr.SetValue(obj, dscr.Converter.ConvertFromInvariantString(p.Value));
                else if (dscr.Converter.GetPropertiesSupported())
                {
                    LoadPropertiesRecursive(p, dscr.GetValue(obj));
                }
            }
        }
        /// <summary>
        /// The default instance is built the same way the control was. For a user control it is
        /// loaded again through the control's Page, so a control not yet on a page is not saved at
        /// all. The state is saved in order: properties, then attributes.
        /// </summary>
        protected virtual void SaveControlState(Control control)
        {
            if (control != null)
            {
                Control defCtrl;
                if (IsAscx)
                {
                    if (control.Page == null)
                        return;
                    defCtrl = control.Page.LoadControl(this.TypeName);
                }
                else
                {
                    // Rewrites TypeName from the instance's runtime type before building the
                    // default.
                    this.ControlType = control.GetType();
                    defCtrl = (Control)Activator.CreateInstance(this.ControlType);
                }

                PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(control);
                // Attribute keys are copied one by one into attribute rows; keys no longer on the
                // control are left as they are in storage.
                SaveControlState(control, defCtrl, properties);
                System.Web.UI.AttributeCollection attrs = GetAttributesCollection(control);
                if (attrs != null)
                {
                    foreach (string key in attrs.Keys)
                    {
                        this.SetAttribute(key, attrs[key]);
                    }
                }
            }
        }
        /// <summary>
        /// The loop keeps a property if it is browsable, if it is Content on an IContentContainer,
        /// or if it is listed in PropertiesToPersist. A DefaultValueAttribute wins over the default
        /// instance's value: with [DefaultValue(true)] a current value of true stores nothing,
        /// while false stores the row "False".
        /// </summary>
        protected virtual void SaveControlState(Control control, Control defCtrl, PropertyDescriptorCollection properties)
        {
            //we use the default control to be able to identify
            //custom changed columns properties, comparing with the default ones
            foreach (PropertyDescriptor dscr in properties)
            {
                if ((!dscr.IsBrowsable && !(control is IContentContainer && dscr.Name.Equals("Content"))) && (propsToPersist == null || !propsToPersist.Contains(dscr.Name)))
                    continue;
                object def = null;
                DefaultValueAttribute atr = (DefaultValueAttribute)dscr.Attributes[typeof(DefaultValueAttribute)];
                if (atr != null)
                    def = atr.Value;
                else
                    def = dscr.GetValue(defCtrl);
                //choose the way converter handles the property conversion
                if (dscr.Converter.CanConvertFrom(typeof(string)))
                {                    
                    SetProperty(this, dscr.Name,dscr.GetValue(control), def, dscr.Converter);
                }
                else if (dscr.Converter.GetPropertiesSupported())
                {
                    SavePropertyRecursive(this, dscr.Name, dscr.GetValue(control), dscr.GetValue(defCtrl));                    
                }
            }
        }
        /// <summary>
        /// Finds or creates a row for the object and joins an existing one to the transaction. It
        /// then walks only its browsable sub-properties, comparing each with the matching value on
        /// the default object. When the row's child list is empty afterwards, the row is deleted,
        /// so an object left at its defaults leaves no row.
        /// </summary>
        private void SavePropertyRecursive(IPropertiesContainer parent, string name, object obj, object defObj)
        {
            CmsControlProperty prop = FindProperty(parent, name);
            Transaction t =((IOdbClass)this).CurrentTransaction;
            if (prop == null)
            {
                prop = parent.CreateNewProperty();
                prop.Name = name;
                t.Create(prop);
            }
            else
            {
                t.Join(prop);
            }
            PropertyDescriptorCollection col = TypeDescriptor.GetProperties(obj);
            foreach (PropertyDescriptor dscr in col)
            {
                if (dscr.IsBrowsable)
                {
                    if (dscr.Converter.CanConvertFrom(typeof(string)))
                    {
                        object def = null;
                        DefaultValueAttribute atr = (DefaultValueAttribute)dscr.Attributes[typeof(DefaultValueAttribute)];
                        if (atr != null)
                            def = atr.Value;
                        else
                            def = dscr.GetValue(defObj);
                        SetProperty(prop, dscr.Name, dscr.GetValue(obj), def, dscr.Converter);
                    }
                    else if (dscr.Converter.GetPropertiesSupported())
                    {
                        SavePropertyRecursive(prop, dscr.Name, dscr.GetValue(obj), dscr.GetValue(defObj));
                    }
                }
            }
            if (prop.Properties.Count == 0)
                prop.Delete();
        }
        /// <summary>
        /// Looks up a public property named Attributes by reflection and returns null when there is
        /// none or it is null. A property of that name with another type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        private System.Web.UI.AttributeCollection GetAttributesCollection(Control control)
        {
            Type st = control.GetType();            
            PropertyInfo pinfo = st.GetProperty("Attributes");
            if (pinfo != null)
            {
                System.Web.UI.AttributeCollection accs = (System.Web.UI.AttributeCollection)pinfo.GetValue(control, null);
                if (accs != null)
                    return accs;                
            }
            return null;
        }
        /// <summary>
        /// Equality is object.Equals of the current and default values. With 10 and 10 and no row,
        /// nothing happens; with 10 and 10 and an existing row, the row is joined and deleted, so a
        /// value put back to its default is removed from storage. Otherwise the row's Value becomes
        /// the invariant string form.
        /// </summary>
        private void SetProperty(IPropertiesContainer parent, string name, object curVal, object defVal, TypeConverter converter)
        {
            CmsControlProperty prop = FindProperty(parent, name);
            bool assigned = object.Equals(curVal, defVal);
            if (assigned && prop == null)
                return;
            Transaction t = ((IOdbClass)this).CurrentTransaction;
            if (prop == null)
            {
                prop = parent.CreateNewProperty();
                prop.Name = name;                
                t.Create(prop);
            }
            else
            {
                t.Join(prop);
            }
            if (assigned)
                prop.Delete();
            else
                prop.Value = converter.ConvertToInvariantString(curVal);
        }
        /// <summary>
        /// Linear scan with ordinal, case-sensitive String.Equals; the loop condition reads
        /// Properties.Count, which refreshes the relation on each test, while items come from the
        /// cached list.
        /// </summary>
        private CmsControlProperty FindProperty(IPropertiesContainer parent, string name)
        {
            for (int i = 0; i < parent.Properties.Count; i++)
            {
                CmsControlProperty p = parent.Properties_static[i];
                if (p.Name.Equals(name))
                {
                    return p;
                }
            }
            return null;            
        }
        /// <summary>
        /// A new row is linked through ControlID to the current ID; an existing one is joined to
        /// the transaction before its value changes.
        /// </summary>
        protected void SetAttribute(string name, string newVal)
        {            
            HtmlAttribute atr = FindAttribute(name);
            Transaction t = ((IOdbClass)this).CurrentTransaction;
            if (atr == null)
            {
                atr = new HtmlAttribute();
                atr.ControlID = ID;
                atr.Name = name;
                t.Create(atr);
            }
            else
            {
                t.Join(atr);
            }
            atr.Value = newVal;            
        }
        /// <summary>
        /// The count is read once, so the relation refreshes a single time for the whole search.
        /// </summary>
        protected HtmlAttribute FindAttribute(string name)
        {
            for (int i = 0, cnt = Attributes.Count; i < cnt; i++)
            {
                HtmlAttribute a = Attributes_static[i];
                if (a.Name.Equals(name))
                {
                    return a;
                }
            }
            return null;
        }
        /// <summary>
        /// Properties are first copied to a separate list, so deleting rows does not change the
        /// collection being walked. Delete calls this before its relation check.
        /// </summary>
        public virtual void DeleteObject()
        {
            Transaction t = ((IOdbClass)this).CurrentTransaction;
            if (Properties.Count > 0)
            {
                List<CmsControlProperty> cloned = new List<CmsControlProperty>(Properties_static);
                foreach (CmsControlProperty p in cloned)
                {
                    t.Join(p);
                    p.Delete();
                }
            }
            if (Attributes.Count > 0)
            {
                foreach (HtmlAttribute p in Attributes_static)
                {
                    t.Join(p);
                    p.Delete();
                }
            }
        }

        /// <summary>
        /// Static lock, so Copy calls run one at a time across all instances in the process.
        /// </summary>
        private static object syncRoot = new object();
        /// <summary>
        /// Copies TypeName and IsAscx but not ID or ItemType. Each property row copies itself into
        /// the target through its own Copy with the target's transaction. Attribute copies are
        /// pointed at the target through Control and are registered only when the target has a
        /// transaction.
        /// </summary>
        public static void Copy(WebControlBase source, WebControlBase target)
        {
            lock (syncRoot)
            {
                Transaction t = ((IOdbClass)target).CurrentTransaction;
                target.TypeName = source.TypeName;
                target.IsAscx = source.IsAscx;
                for (int i = 0; i < source.Properties.Count; i++)
                    source.Properties_static[i].Copy(target, t);
                for (int i = 0; i < source.Attributes.Count; i++)
                {
                    HtmlAttribute nAttr = source.Attributes_static[i].Copy();
                    nAttr.Control = target;
                    if (t != null)
                        t.Create(nAttr);
                }
            }
        }

        /// <summary>
        /// The explicit IPropertiesContainer members hand out the same relation objects as the
        /// public properties, so recursive saving treats this record and nested property rows
        /// alike.
        /// </summary>
        IList<CmsControlProperty> IPropertiesContainer.Properties
        {
            get { return Properties; }
        }
        IList<CmsControlProperty> IPropertiesContainer.Properties_static
        {
            get { return Properties_static; }
        }
        Guid IPropertiesContainer.ID
        {
            get { return ID; }
        }
        /// <summary>
        /// Top-level property rows link to this record through ControlID; nested rows come from the
        /// parent property's own CreateNewProperty when reached through IPropertiesContainer.
        /// </summary>
        public CmsControlProperty CreateNewProperty()
        {
            CmsControlProperty prop = new CmsControlProperty();
            prop.ControlID = ID;
            return prop;
        }

        /// <summary>
        /// Only this constructor calls OdbClassHelper.ContructClass.
        /// </summary>
        public WebControlBase()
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
        /// ID and ItemType, the two NControlProperty members, are checked with CheckCPAssign; the
        /// other setters use CheckAssign. Each setter raises PropertyChanged after storing the
        /// value.
        /// </summary>
        [GuidValue(AutoGenGUID = true)]
        [NControlProperty(NControlPropertyTypes.ObjectId)]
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
        /// Stored in the Type column; the length limit and mandatory rule are enforced in
        /// nn_verifyData at commit.
        /// </summary>
        [StringValue(Length = 256, Mandatory = true, FieldName = "Type")]
        public virtual string TypeName
        {
            get { return _fld__TypeName; }
            set
            {
                OdbClassHelper.CheckAssign(this, "TypeName", _fld__TypeName, value);
                _fld__TypeName = value;
                FirePropertyChanged("TypeName");
            }
        }
        /// <summary>
        /// Every read reruns DoAutoRefresh with a foreign key built from this record's primary key;
        /// Properties_static returns the same list without refreshing.
        /// </summary>
        [RelationTo(Transient = true, ChildLinkProperty = "Parent")]
        public virtual Relation__Properties Properties
        {
            get
            {
                if (_fld__Properties == null)
                    _fld__Properties = new Relation__Properties(this, "Parent", false);
                _fld__Properties.DoAutoRefresh(new CmsControlProperty.FK__Parent(((IOdbClass)this).GetPrimaryKey()));
                return _fld__Properties;
            }
        }
        public virtual Relation__Properties Properties_static
        {
            get
            {
                if (_fld__Properties == null)
                    _fld__Properties = new Relation__Properties(this, "Parent", false);
                return _fld__Properties;
            }
        }
        /// <summary>
        /// Refreshes on each read like Properties; Attributes_static gives the cached list.
        /// </summary>
        [RelationTo(Transient = true, ChildLinkProperty = "Control")]
        public virtual Relation__Attributes Attributes
        {
            get
            {
                if (_fld__Attributes == null)
                    _fld__Attributes = new Relation__Attributes(this, "Control", false);
                _fld__Attributes.DoAutoRefresh(new HtmlAttribute.FK__Control(((IOdbClass)this).GetPrimaryKey()));
                return _fld__Attributes;
            }
        }
        public virtual Relation__Attributes Attributes_static
        {
            get
            {
                if (_fld__Attributes == null)
                    _fld__Attributes = new Relation__Attributes(this, "Control", false);
                return _fld__Attributes;
            }
        }
        [NControlProperty(NControlPropertyTypes.ClassType)]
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
        [BooleanValue]
        public virtual bool IsAscx
        {
            get { return _fld__IsAscx; }
            set
            {
                OdbClassHelper.CheckAssign(this, "IsAscx", _fld__IsAscx, value);
                _fld__IsAscx = value;
                FirePropertyChanged("IsAscx");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void FirePropertyChanged(string propertyName)
        {
            OdbClassHelper.PropertyChanged(PropertyChanged, this, propertyName);
        }

        /// <summary>
        /// An unset ID gives a key holding DBNull rather than one holding Guid.Empty.
        /// </summary>
        ObKey IOdbClass.GetPrimaryKey()
        {
            if (_fld__ID == Guid.Empty)
                return new PrimaryKey(nn_provider, DBNull.Value);
            else
                return new PrimaryKey(nn_provider, _fld__ID);
        }

        /// <summary>
        /// Loading runs in a fixed order: the helper starts the load, the fields are read, and
        /// EndLoadClass sets the state fields through ref and returns the view.
        /// </summary>
        IOdbView IOdbView.LoadDSData(OdbSerializationLoad serInfo)
        {
            OdbClassHelper.BeginLoadClass(this, serInfo);
            nn_LoadDSData(serInfo);
            return OdbClassHelper.EndLoadClass(this, serInfo, ref nn_state, ref nn_transaction, ref nn_provider, ref nn_cache);
        }
        /// <summary>
        /// Reads both current (false) and original (true) column values; TypeName comes from the
        /// Type column. Relations are replaced with new unloaded objects that LoadedDSData later
        /// fills.
        /// </summary>
        protected virtual void nn_LoadDSData(OdbSerializationLoad serInfo)
        {
            _fld__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", false));
            _org__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", true));
            _fld__TypeName = (string)serInfo.GetValue("Type", false);
            _org__TypeName = (string)serInfo.GetValue("Type", true);
            _fld__Properties = new Relation__Properties(this, "Parent", false);
            _fld__Attributes = new Relation__Attributes(this, "Control", false);
            _fld__ItemType = (string)serInfo.GetValue("ItemType", false);
            _org__ItemType = (string)serInfo.GetValue("ItemType", true);
            _fld__IsAscx = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("IsAscx", false));
            _org__IsAscx = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("IsAscx", true));
        }
        void IOdbView.LoadedDSData(GroupLoader loader)
        {
            nn_LoadedDSData(loader);
        }
        /// <summary>
        /// Both child relations are filled through the group loader, using foreign keys from this
        /// record's primary key.
        /// </summary>
        protected virtual void nn_LoadedDSData(GroupLoader loader)
        {
            Properties_static.LoadRelation2(loader, new CmsControlProperty.FK__Parent(((IOdbClass)this).GetPrimaryKey()), null);
            Attributes_static.LoadRelation2(loader, new HtmlAttribute.FK__Control(((IOdbClass)this).GetPrimaryKey()), null);
        }
        void IOdbView.SaveDSData(OdbSerializationSave serInfo)
        {
            OdbClassHelper.SaveClass(this, serInfo);
            nn_SaveDSData(serInfo);
        }
        /// <summary>
        /// Each column is written with both its current and its original value.
        /// </summary>
        protected virtual void nn_SaveDSData(OdbSerializationSave serInfo)
        {
            serInfo.SetValue("ID", this, GuidValueAttribute.ValueToDS(_fld__ID), GuidValueAttribute.ValueToDS(_org__ID), typeof(Guid));
            serInfo.SetValue("Type", this, _fld__TypeName, _org__TypeName, typeof(string));
            serInfo.SetValue("ItemType", this, _fld__ItemType, _org__ItemType, typeof(string));
            serInfo.SetValue("IsAscx", this, BooleanValueAttribute.SaveAsBool(_fld__IsAscx), BooleanValueAttribute.SaveAsBool(_org__IsAscx), typeof(bool));
        }
        /// <summary>
        /// Gives the record a new Guid if it has none, then makes the current values the originals
        /// before the helper registers it, so a later undo returns to the values at creation.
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
        public virtual void Delete()
        {
            // the links to the pages and versions go first: the check below refuses a control that still has them
            DeleteObject();
            // CheckDelete runs on relations that DeleteObject has just emptied of property and
            // attribute rows; the state is marked deleted only after that.
            nn_DeleteObject();
            OdbClassHelper.DeleteClass(this, ref nn_state);
        }
        protected virtual void nn_DeleteObject()
        {
            Properties.CheckDelete(new CmsControlProperty.FK__Parent(((IOdbClass)this).GetPrimaryKey()), "Parent");
            Attributes.CheckDelete(new HtmlAttribute.FK__Control(((IOdbClass)this).GetPrimaryKey()), "Control");
        }
        /// <summary>
        /// The helper checks run before the field limits in nn_verifyData.
        /// </summary>
        void IOdbClass.BeginCommit()
        {
            OdbClassHelper.VerifyClass(this);
            nn_verifyData();
        }
        /// <summary>
        /// A TypeName of 300 characters throws LengthException("TypeName", 256), and null throws
        /// MandatoryException; ItemType may be null, and an empty string passes both checks.
        /// </summary>
        protected virtual void nn_verifyData()
        {
            if (TypeName != null)
            {
                if (TypeName.Length > 256)
                    throw new LengthException("TypeName", 256);
            }
            else
            {
                throw new MandatoryException("TypeName");
            }
            if (ItemType != null)
            {
                if (ItemType.Length > 64)
                    throw new LengthException("ItemType", 64);
            }
        }
        void IOdbClass.Join(Transaction tran)
        {
            OdbClassHelper.JoinTransaction(this, tran, ref nn_transaction, ref nn_state);
        }
        /// <summary>
        /// The helper updates transaction and state first; then undo restores the original field
        /// values, or commit makes the current ones original.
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
            _fld__TypeName = _org__TypeName;
            _fld__ItemType = _org__ItemType;
            _fld__IsAscx = _org__IsAscx;
        }
        protected virtual void nn_committed()
        {
            _org__ID = _fld__ID;
            _org__TypeName = _fld__TypeName;
            _org__ItemType = _fld__ItemType;
            _org__IsAscx = _fld__IsAscx;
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
        /// This record declares no foreign keys: both lookups return null for any index or type
        /// unless a subclass overrides them.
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
        /// Single-column key on the Guid ID; equality and hash use only that value. The ObKey
        /// constructor unboxes the first key element as a Guid, so a key holding DBNull throws
        /// InvalidCastException there.
        /// </summary>
        public class PrimaryKey : ObKey
        {
            private Guid f__ID;

            public PrimaryKey(OdbDataProvider _provider, Guid p__ID)
                : base(_provider)
            {
                f__ID = p__ID;
            }
            public PrimaryKey(ObKey key)
                : base(key)
            {
                object[] keys = key.Keys();
                f__ID = (Guid)keys[0];
            }
            public PrimaryKey(OdbDataProvider _provider, DBNull _null)
                : base(_provider, _null)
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
        /// Typed relation wrappers; the link property name tells the base class which child member
        /// points back to this record.
        /// </summary>
        public class Relation__Properties : Relation<CmsControlProperty>
        {
            public Relation__Properties(IOdbClass parent, string linkProperty, bool fLoaded)
                : base(parent, linkProperty, fLoaded)
            {
            }
        }

        public class Relation__Attributes : Relation<HtmlAttribute>
        {
            public Relation__Attributes(IOdbClass parent, string linkProperty, bool fLoaded)
                : base(parent, linkProperty, fLoaded)
            {
            }
        }
    }
}
