/*
 * Supplies design-time and mapping support for an object-relational mapper: a toolbox item that
 * turns a stored query type name into a designer component, the attribute base that binds a
 * persisted field to a property and writes its XML schema entry, a binary-field attribute, and a
 * phased code-generation base. FieldValueAttribute instances are found by reflection, bound to
 * their PropertyInfo through Init, and cached in two static maps so each property keeps one
 * initialized attribute instance. WriteAttribute filters a property through transient,
 * control-type, declaring-class and removal checks before emitting a Property element, then lets
 * subclasses and IXmlAttribute attributes add to it. GeneratorBase runs each phase as initialize,
 * child generators, finalize, with an event before each step, and then recurses into any follow-up
 * phases it reports.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Norrinex.ORMapper.Collection;
using System.Xml;
using System.Xml.Serialization;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Base.Design;
using System.Collections;

namespace Norrinex.ORMapper.Base.Designer
{
    #region QueryToolBoxItem

    /// <summary>
    /// Toolbox item that remembers a Query subclass by full type name and, when dropped on a
    /// designer, creates a component of the type that query resolves to.
    /// </summary>
    [Serializable]
    public class QueryToolBoxItem : ToolboxItem
    {
        /// <summary>
        /// Key under which the query type name is stored; Serialize and Deserialize must use the
        /// same key for a round trip.
        /// </summary>
        const string SQueryType = "QueryType";

        /// <summary>
        /// Full name of the Query type, kept as a string so it survives serialization and is
        /// resolved again through the host at creation time.
        /// </summary>
        string tQuery;

        public QueryToolBoxItem(string text)
        {
        }

        /// <summary>
        /// The item's query name becomes the given type's FullName, for example "Ns.CustomerQuery".
        /// </summary>
        public QueryToolBoxItem(Type type) : base(type)
        {
            this.tQuery = type.FullName;
            MakeDisplayName();
        }

        public QueryToolBoxItem(Type type, Bitmap bmp) : base(type)
        {
            this.tQuery = type.FullName;
            MakeDisplayName();
        }

        /// <summary>
        /// Serialization constructor; all state is restored through Deserialize.
        /// </summary>
        public QueryToolBoxItem(SerializationInfo info, StreamingContext context)
        {
            Deserialize(info, context);
        }

        protected override void Deserialize(SerializationInfo info, StreamingContext context)
        {
            // Base state is restored before the query name so the base item is complete before
            // MakeDisplayName runs.
            base.Deserialize(info, context);
            tQuery = info.GetString(SQueryType);
            MakeDisplayName();
        }

        protected override void Serialize(SerializationInfo info, StreamingContext context)
        {
            // Base data is written first, then the query name under SQueryType.
            base.Serialize(info, context);
            info.AddValue(SQueryType, tQuery);
        }

        /// <summary>
        /// Resolves the stored name through the host's type-resolution service, builds the query
        /// with its parameterless constructor and asks it for ActualType; if that is null the user
        /// picks a type in the form. Returns one created component, or an empty array when no type
        /// results.
        /// </summary>
        protected override IComponent[] CreateComponentsCore(IDesignerHost host)
        {
            // The using block disposes the form on every path, including when the wrapped
            // exception is thrown.
            using (TypeEditorForm tef = new TypeEditorForm())
            {
                Type type = null;
                // Any failure here (no resolution service, unknown type name, no parameterless
                // constructor, a throwing ActualType) is caught and rethrown as FendatoException
                // carrying the form's errQueryType text and the stored name.
                try
                {
                    ITypeResolutionService tr = host.GetService(typeof(ITypeResolutionService)) as ITypeResolutionService;
                    Type qt = tr.GetType(tQuery);
                    Query q = (Query)qt.GetConstructor(Type.EmptyTypes).Invoke(null);
                    type = q.ActualType();
                }
                catch (Exception e)
                {
                    throw new FendatoException(e, tef.errQueryType, tQuery);
                }
                // A null ActualType means the query does not fix a component type, so the choice
                // falls to the picker.
                if (type == null)
                {
                    type = tef.Pick(host);
                }
                if (type != null)
                {
                    // The host creates and sites the component, so it appears on the design
                    // surface.
                    IComponent comp = host.CreateComponent(type);
                    return new IComponent[] { comp };
                }
                return new IComponent[0];
            }
        }

        private void MakeDisplayName()
        {
        }
    }

    #endregion
}

namespace Norrinex.ORMapper.Base
{
    /// <summary>
    /// Base for ValueType attributes.
    /// </summary>
    public abstract class FieldValueAttribute : Attribute, IVerifyPropertyAttribute
    {
        public string ReadAccess;
        public string UpdateAccess;

        /// <summary>
        /// Specify field name -- required if property name is a keyword.
        /// </summary>
        public string FieldName;

        /// <summary>
        /// If specified, the attribute will be readonly, and will not be updated.
        /// </summary>
        public bool Readonly;

        /// <summary>
        /// When true, GetBindablePropertyDescriptors adds a BoundEnabledPropertyDescriptor;
        /// AvailableBinder below does the same for availability.
        /// </summary>
        public bool EnabledBinder;
        public bool AvailableBinder;
        public string DependancyProperties;

        /// <summary>
        /// Set only by Init; PropertyType, DeclaringType, PropertyName, Property and everything
        /// built on them require Init to have run first.
        /// </summary>
        PropertyInfo _propertyInfo;
        bool          fTransient;

        /// <summary>
        /// Per-class cache of all field attributes in the hierarchy; accessed only inside the lock
        /// in GetValueTypes.
        /// </summary>
        static Map<Type, FieldValueAttribute[]> valTypeCache = new Map<Type, FieldValueAttribute[]>();

        #region Editor Support

        public abstract Type GetPersistType();

        #endregion

        public FieldValueAttribute()
        {
        }
      
        /// <summary>
        /// GetValueType and GetValueTypesForClass call this once per property before caching the
        /// instance in _vtMap.
        /// </summary>
        public virtual void Init(PropertyInfo bindToProperty)
        {
            _propertyInfo = bindToProperty;
        }

        public virtual void VerifyValue(object parent, object valueToVerify)
        {
        }

        public virtual Exception Validate()
        {
            return null;
        }

        public virtual bool Linkable()
        {
            return false;
        }

        /// <summary>
        /// Default descriptor that binds the property value itself; an override may return null,
        /// and the caller then adds no value descriptor.
        /// </summary>
        public virtual PropertyDescriptor BindablePropertyDescriptor(IBindingSupport bs)
        {
            return new BoundValueFieldDescriptor(bs, this);
        }

        /// <summary>
        /// Descriptors are added in a fixed order: value, then enabled, then available.
        /// </summary>
        public virtual void GetBindablePropertyDescriptors(IBindingSupport bs,
                                                           PropertyDescriptorCollection pdc)
        {
            PropertyDescriptor pd = BindablePropertyDescriptor(bs);
            if (pd != null)
            {
                pdc.Add(pd);
            }
            if (EnabledBinder)
            {
                pdc.Add(new BoundEnabledPropertyDescriptor(this));
            }
            if (AvailableBinder)
            {
                pdc.Add(new BoundAvailablePropertyDescriptor(this));
            }
        }

        public bool Transient
        {
            get
            {
                return fTransient;
            }
            set
            {
                fTransient = value;
            }
        }
        public abstract Generator.PropertyGenerator PropertyGenerator();
        /// <summary>
        /// Base attributes are never mandatory; WriteAttribute writes this value only for
        /// properties without a control-property attribute.
        /// </summary>
        public virtual bool IsMandatory
        {
            get
            {
                return false;
            }
        }
        
        /// <summary>
        /// Returns the value type which the attribute is bound.
        /// </summary>
        public Type PropertyType
        {
            get
            {
                return _propertyInfo.PropertyType;
            }
        }
        
        /// <summary>
        /// Column name used in the XML schema: FieldName when set, otherwise the property name, so
        /// FieldName null on property "Order" gives "Order".
        /// </summary>
        public string EffectiveFieldName
        {
            get
            {
                if (FieldName != null)
                {
                    return FieldName;
                }
                return PropertyName;
            }
        }
        
        /// <summary>
        /// Declaring type
        /// </summary>
        public Type DeclaringType
        {
            get
            {
                return _propertyInfo.DeclaringType;
            }
        }

        public string PropertyName
        {
            get
            {
                return _propertyInfo.Name;
            }
        }

        /// <summary>
        /// Returns the property to which the attribute is bound.
        /// </summary>
        [XmlIgnore]
        public PropertyInfo Property
        {
            get
            {
                return _propertyInfo;
            }
        }

        /// <summary>
        /// Converter
        /// </summary>
        [XmlIgnore]
        public virtual TypeConverter Converter
        {
            get
            {
                // Converter for the property's declared type as registered with TypeDescriptor.
                return TypeDescriptor.GetConverter(Property.PropertyType);
            }
        }

        /// <summary>
        /// Defaults to Converter; subclasses can override it to use a different converter for
        /// serialization.
        /// </summary>
        [XmlIgnore]
        public virtual TypeConverter SerializeConverter
        {
            get
            {
                return Converter;
            }
        }
        
        /// <summary>
        /// Comparer
        /// </summary>
        [XmlIgnore]
        public virtual IComparer Comparer
        {
            get
            {
                return new PropertyComparer(this);
            }
        } 

        /// <summary>
        /// Check attribute
        /// </summary>
        public bool HasAttribute<T>() where T : Attribute
        {
            // inherit is false, so only attributes placed directly on this property count.
            return Property.GetCustomAttributes(typeof(T), false).Length > 0;
        }
 
        /// <summary>
        /// Locate attribute
        /// </summary>
        public T LocateAttribute<T>() where T : Attribute
        {
            // Returns the first matching attribute, or null when there is none.
            object []attrs = Property.GetCustomAttributes(typeof(T), false);
            if (attrs.Length > 0)
            {
                return (T)attrs[0];
            }
            return null;
        }
 
        /// <summary>
        /// Locate attribute
        /// </summary>
        public T[] LocateAttributes<T>() where T : Attribute
        {
            // Each matching attribute is copied into a typed array; the result is empty rather
            // than null when none match.
            List<T> list = new List<T>();
            object []attrs = Property.GetCustomAttributes(typeof(T), false);
            foreach (T t in attrs)
            {
                list.Add(t);
            }
            return list.ToArray();
        }
 
        /// <summary>
        /// Query value
        /// </summary>
        public virtual object GetQueryValue(object value)
        {
            return value;
        }
 
        /// <summary>
        /// Finds the nearest class in the hierarchy that declares the property with a field
        /// attribute, then returns the cached initialized instance for that PropertyInfo, creating
        /// and caching it on first use; returns null when no such property exists.
        /// </summary>
        public static FieldValueAttribute GetValueType(Type classType, string property)
        {
            PropertyInfo p = GetBaseProperty(classType, property);
            if (p == null)
            {
                return null;
            }
            // Reflection yields new attribute objects on each query, so the map keeps one bound
            // instance per property and callers see the same object every time.
            FieldValueAttribute vt = _vtMap.Lookup(p);
            if (vt == null)
            {
                object[] attrs = p.GetCustomAttributes(typeof(FieldValueAttribute), true);
                if (attrs.Length > 0)
                {
                    vt = (FieldValueAttribute)attrs[0];
                    vt.Init(p);
                    _vtMap.SetAt(p, vt);
                }
                else
                {
                    return null;
                }
            }
            return vt;
        }

        /// <summary>
        /// Returns every field attribute of the class and its base classes, computing the array
        /// once per class under the cache lock.
        /// </summary>
        public static FieldValueAttribute[] GetValueTypes(Type classType)
        {
            lock (valTypeCache)
            {
                FieldValueAttribute[] atts = valTypeCache.Lookup(classType);
                if (atts == null)
                {
                    List<FieldValueAttribute> valueList = new List<FieldValueAttribute>();
                    // Derived-class properties come first, then each base class's, in hierarchy
                    // order.
                    GetValueTypesForClass(classType, valueList);
                    atts = valueList.ToArray();
                    valTypeCache.SetAt(classType, atts);
                }
                return atts;
            }
        }

        /// <summary>
        /// DeclaredOnly makes each level contribute only its own properties, so the upward
        /// recursion collects every inherited property once; for Customer : Entity with Name on
        /// Customer and Id on Entity the list is [Name, Id].
        /// </summary>
        private static void GetValueTypesForClass(Type classType, List<FieldValueAttribute> list)
        {
            PropertyInfo[] props = classType.GetProperties(BindingFlags.Public |
                        BindingFlags.NonPublic |
                        BindingFlags.Instance |
                        BindingFlags.DeclaredOnly);
            foreach (PropertyInfo p in props)
            {
                object[] attrs = p.GetCustomAttributes(typeof(FieldValueAttribute), false);
                if (attrs.Length > 0)
                {
                    // Shares _vtMap with GetValueType, so both paths hand out the same instance
                    // for a property.
                    FieldValueAttribute fa = _vtMap.Lookup(p);
                    if (fa == null)
                    {
                        fa = (FieldValueAttribute)attrs[0];
                        fa.Init(p);
                        _vtMap.SetAt(p, fa);
                    }
                    list.Add(fa);
                }
            }
            if (classType.BaseType != null)
            {
                GetValueTypesForClass(classType.BaseType, list);
            }
        }

        /// <summary>
        /// Walks from classType toward object and returns the first declared property with this
        /// name that carries a field attribute; a same-named property without one does not stop the
        /// search. Returns null once the hierarchy is exhausted.
        /// </summary>
        public static PropertyInfo GetBaseProperty(Type classType, string propertyName)
        {
            PropertyInfo info = classType.GetProperty(propertyName,
                           BindingFlags.Public |
                           BindingFlags.NonPublic |
                           BindingFlags.Instance |
                           BindingFlags.DeclaredOnly);
            if (info != null)
            {
                if (info.GetCustomAttributes(typeof(FieldValueAttribute), false).Length > 0)
                {
                    return info;
                }
            }
            if (classType.BaseType != null)
            {
                return GetBaseProperty(classType.BaseType, propertyName);
            }
            return null;
        }

        public virtual void VerifyAttribute(PropertyInfo boundToProperty, IVerifyReport report)
        {
            // A non-null exception from Validate becomes one error entry for the property, using
            // its message.
            Exception e = Validate();
            if (e != null)
            {
                report.ReportError(boundToProperty, e.Message);
            }
        }

        /// <summary>
        /// Writes this property's schema entry under classElement; fBaseClass writes inherited
        /// properties as well, and fHistory selects the history-table variant.
        /// </summary>
        internal void WriteAttribute(XmlElement classElement, Type boundToClass, FieldValueAttribute boundToProperty, bool fBaseClass, bool fHistory)
        {
            // Transient properties are never persisted, so they get no schema entry.
            if (Transient)
            {
                return;
            }

            object[] cpAttrs = boundToProperty.Property.GetCustomAttributes(typeof(NControlPropertyAttribute), true);
            NControlPropertyAttribute cpa = null;
            if (cpAttrs.Length > 0)
            {
                cpa = (NControlPropertyAttribute)cpAttrs[0];
                // Delete-flag control properties appear only in the history schema.
                if (cpa.ControlType == NControlPropertyTypes.DeleteFlag
                    && fHistory == false)
                {
                    return;
                }
            }
            // In the history schema a version column is written as an identity control property
            // with ordinal 100.
            if (fHistory && cpa != null && cpa.ControlType == NControlPropertyTypes.Version)
            {
                cpa = new NControlPropertyAttribute(NControlPropertyTypes.Identity);
                cpa.Ordinal = 100;
            }
            // For a non-base write, only properties declared on boundToClass itself are written,
            // except identity control properties, which every class writes.
            if (!fBaseClass)
            {
                if (cpa == null || cpa.ControlType != NControlPropertyTypes.Identity)
                {
                    if (boundToProperty.Property.DeclaringType != boundToClass)
                    {
                        return;
                    }
                }
            }
            // A property marked with RemoveAttribute yields only a RemovedProperty element naming
            // its column, and nothing else.
            if (boundToProperty.Property.GetCustomAttributes(typeof(RemoveAttribute), false).Length > 0)
            {
                XmlElement remove = WriteXmlStruct.CreateElement(classElement, "RemovedProperty");
                WriteXmlStruct.CreateAttribute(remove, "FieldName", EffectiveFieldName);
                return;
            }
            XmlElement propertyElement = null;
            // A persist type of void produces no Property element; propertyElement then stays null
            // for the extra and other writers.
            if (GetPersistType() != typeof(void))
            {
                propertyElement = WriteXmlStruct.CreateElement(classElement, "Property");
                WriteXmlStruct.CreateAttribute(propertyElement, "DBType", GetPersistType().FullName);
                WriteXmlStruct.CreateAttribute(propertyElement, "FieldName", EffectiveFieldName);
                if (cpa != null)
                {
                    // Control properties are always written as mandatory, together with their
                    // control type name and ordinal.
                    WriteXmlStruct.CreateAttribute(propertyElement, "IsMandatory", "1");
                    WriteXmlStruct.CreateAttribute(propertyElement, "ControlType", NControlPropertyNames.Name(cpa.ControlType));
                    WriteXmlStruct.CreateAttribute(propertyElement, "ControlOrdinal", cpa.Ordinal.ToString());
                }
                else
                {
                    WriteXmlStruct.CreateAttribute(propertyElement, "IsMandatory", IsMandatory ? "1" : "0");
                }
                WriteXmlStruct.CreateAttribute(propertyElement, "Readonly", Readonly ? "1" : "0");
            }
            // Subclass-specific attributes are written before those contributed by IXmlAttribute
            // attributes on the property.
            WriteExtraAttributes(classElement, propertyElement, boundToClass, boundToProperty, fHistory);
            WriteOtherAttributes(classElement, propertyElement, boundToClass, boundToProperty, fHistory);
        }

        /// <summary>
        /// Hook for subclasses to add attributes; propertyElement can be null when the persist type
        /// is void.
        /// </summary>
        protected virtual void WriteExtraAttributes(XmlElement classElement, XmlElement propertyElement, Type boundToClass, FieldValueAttribute boundToProperty, bool fHistory)
        {
        }

        void WriteOtherAttributes(XmlElement classElement, XmlElement propertyElement, Type boundToClass, FieldValueAttribute boundToProperty, bool fHistory)
        {
            // Every attribute on the property that implements IXmlAttribute writes its own part;
            // inherited attributes are not included.
            foreach (Attribute a in boundToProperty.Property.GetCustomAttributes(false))
            {
                if (a is IXmlAttribute)
                {
                    ((IXmlAttribute)a).WriteAttribute(classElement, propertyElement, boundToClass, boundToProperty, fHistory);
                }
            }
        }

        /// <summary>
        /// Shared cache from PropertyInfo to its bound attribute, filled by GetValueType and
        /// GetValueTypesForClass.
        /// </summary>
        static Map<PropertyInfo, FieldValueAttribute> _vtMap = new Map<PropertyInfo, FieldValueAttribute>();
    }

    /// <summary>
    /// Attribute for Binary types.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class BinaryValueAttribute: FieldValueAttribute
    {
        public int      Length;
        /// <summary>
        /// Feeds IsMandatory, which WriteAttribute uses when the property has no control-property
        /// attribute.
        /// </summary>
        public bool     Mandatory;

        #region Editor Support

        /// <summary>
        /// Binary fields persist as byte[], so the DBType written is "System.Byte[]".
        /// </summary>
        public override Type GetPersistType()
        {
            return typeof(byte []);
        }

        #endregion

        public BinaryValueAttribute()
        {
        }

        public override bool IsMandatory
        {
            get
            {
                return Mandatory;
            }
        }

        public override Generator.PropertyGenerator PropertyGenerator()
        {
            return new BinaryGenerator(this);
        }

        #region BinaryGenerator

        /// <summary>
        /// Generator whose generated property type reference is byte[].
        /// </summary>
        protected class BinaryGenerator : Generator.PropertyGenerator
        {
            protected BinaryValueAttribute bvAttr;

            public BinaryGenerator(BinaryValueAttribute bvAttr)
                : base(bvAttr)
            {
                this.bvAttr = bvAttr;
                this.propertyType2 = new System.CodeDom.CodeTypeReference(typeof(byte []));
            }

        }

        #endregion
        protected override void WriteExtraAttributes(XmlElement classElement, XmlElement propertyElement, 
            Type boundToClass, FieldValueAttribute boundToProperty, bool fHistory)
        {
            // Adds the Length attribute to the Property element.
            WriteXmlStruct.CreateAttribute(propertyElement, "Length", Length);
        }
    }
}

namespace Norrinex.ORMapper.Base.Generator
{
    /// <summary>
    /// Base for generators run phase by phase over a tree of child generators, with events that can
    /// intercept each step.
    /// </summary>
    public abstract class GeneratorBase
    {
        /// <summary>
        /// Backing delegates for the three events; the accessors below lock the instance while
        /// adding or removing handlers.
        /// </summary>
        GeneratePhaseHandler beforeInitPhase;
        GeneratePhaseHandler beforeFinalizePhase;
        GeneratePhaseHandler beforeChildPhases;

        public event GeneratePhaseHandler BeforeInitializePhase
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                beforeInitPhase += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                beforeInitPhase -= value;
            }
        }

        public event GeneratePhaseHandler BeforeFinalizePhase
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                beforeFinalizePhase += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                beforeFinalizePhase -= value;
            }
        }

        public event GeneratePhaseHandler BeforeChildPhases
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                beforeChildPhases += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                beforeChildPhases -= value;
            }
        }

        /// <summary>
        /// Children run within each phase, between this generator's initialize and finalize steps.
        /// </summary>
        GeneratorList childGenerators;

        public GeneratorBase()
        {
            childGenerators = new GeneratorList();
        }

        #region Overrides

        public virtual void InitializePhase(GeneratorPhase phase, IGenerateReport report)
        {
        }

        public virtual void FinalizePhase(GeneratorPhase phase, IGenerateReport report)
        {
        }

        /// <summary>
        /// Phases to run after the given one; the default returns none, so a phase ends with its
        /// own three steps.
        /// </summary>
        public virtual List<GeneratorPhase> ChildGenerationPhases(GeneratorPhase phase, IGenerateReport report)
        {
            return new List<GeneratorPhase>();
        }

        #endregion 
        #region Generation

        /// <summary>
        /// Runs the phase for this generator and its subtree, then each follow-up phase depth
        /// first, so phase A returning [B, C] runs A, then B and B's own follow-ups, then C.
        /// </summary>
        public void GeneratePhase(GeneratorPhase phase, IGenerateReport report)
        {
            GenerateSubPhase(phase, report);
            foreach (GeneratorPhase gp in ChildGenerationPhases(phase, report))
            {
                GeneratePhase(gp, report);
            }
        }

        /// <summary>
        /// Each of the three steps is preceded by its event and skipped when a handler leaves
        /// IsCompleted set; fresh args per step confine that effect to the one step.
        /// </summary>
        void GenerateSubPhase(GeneratorPhase phase, IGenerateReport report)
        {
            GeneratePhaseArgs gpa = new GeneratePhaseArgs(phase, report);
            if (beforeInitPhase != null)
            {
                beforeInitPhase(this, gpa);
            }
            if (!gpa.IsCompleted)
            {
                InitializePhase(phase, report);
            }
            gpa = new GeneratePhaseArgs(phase, report);
            if (beforeChildPhases != null)
            {
                beforeChildPhases(this, gpa);
            }
            if (!gpa.IsCompleted)
            {
                // Each child runs the full GeneratePhase with the same phase and report, including
                // its own follow-up phases.
                foreach(GeneratorBase gen in childGenerators)
                {
                    gen.GeneratePhase(phase, report);
                }
            }
            gpa = new GeneratePhaseArgs(phase, report);
            if (beforeFinalizePhase != null)
            {
                beforeFinalizePhase(this, gpa);
            }
            if (!gpa.IsCompleted)
            {
                FinalizePhase(phase, report);
            }
        }

        #endregion
        #region Accessors

        /// <summary>
        /// Returns the live list, so generators added here take part in later phases.
        /// </summary>
        public GeneratorList ChildGenerators
        {
            get
            {
                return childGenerators;
            }
        }

        #endregion 
    }
}
