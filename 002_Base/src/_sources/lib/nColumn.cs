/*
 * Declares attributes that map a class and its properties to database tables, views, procedures
 * and indexes, and writes that mapping into an XML class element. NViewAttribute and its
 * subclasses resolve table, history and view names through fallbacks and choose a generator via
 * ClassGenerator. NObjectAttribute adds procedures and history tables, and DataSourceAttribute
 * adds provider and schema version; both check their class in VerifyAttribute and report problems
 * rather than throw. IndexAttribute merges properties sharing an index name into one Index
 * element. DoubleValueAttribute binds double properties, converting values for storage, text and
 * sorting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Norrinex.ORMapper.Collection;
using Norrinex.ORMapper.Exceptions;
using Norrinex.ORMapper.Base.Generator;

namespace Norrinex.ORMapper.Base
{
    /// <summary>
    /// Attribute that declares properties in a class that maps to a 
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class NViewAttribute : Attribute
    {
        /// <summary>
        /// Specify SQL expression - either a single value or a comma-separated
        /// list of roles enabling READ ACCESS to a view (as GRANT statement)..
        /// </summary>
        public String ReadAccess;

        /// <summary>
        /// Name of resulting database view
        /// </summary>
        public String ViewName;

        /// <summary>
        /// Specifies view persistence name. This allows multipe objects to share/create one view
        /// </summary>
        public String ClassName;

        private bool webBinder;
        public bool WebBinder
        {
            get { return webBinder; }
            set { webBinder = value; }
        }

        /// <summary>
        /// ClassName when set, otherwise the bare type name without its namespace.
        /// </summary>
        public string EffectiveClassName(Type classType)
        {
            if (ClassName != null) return ClassName;
            return classType.Name;
        }

        /// <summary>
        /// Writes a ViewName attribute that falls back to the resolved table name, and writes
        /// ReadAccess only when it is set; the history flag is not used here.
        /// </summary>
        protected internal virtual void WriteAttributes(XmlElement classElement, Type boundToClass, bool fHistory)
        {
            String tableName = GetTableName(boundToClass);

            if(ViewName == null)
                WriteXmlStruct.CreateAttribute(classElement, "ViewName", tableName);
            else
                WriteXmlStruct.CreateAttribute(classElement, "ViewName", ViewName);

            if (ReadAccess != null)
                WriteXmlStruct.CreateAttribute(classElement, "ReadAccess", ReadAccess);
        }

        /// <summary>
        /// Resolution order is an NObjectAttribute's TableName, then ClassName, then the type name.
        /// Example: a class Order marked with ClassName "Sale" and no TableName maps to "Sale".
        /// </summary>
        public String GetTableName(Type boundToClass)
        {
            NObjectAttribute nx = this as NObjectAttribute;

            if (nx != null && nx.TableName != null) return nx.TableName;

            if (ClassName != null) return ClassName;
            return boundToClass.Name;
        }

        /// <summary>
        /// Uses HistoryTableName when it is set on an NObjectAttribute, otherwise the table name
        /// plus "_h", so the example above gives "Sale_h".
        /// </summary>
        public String GetHistoryTableName(Type boundToClass)
        {
            NObjectAttribute nx = this as NObjectAttribute;

            if (nx != null && nx.HistoryTableName != null) return nx.HistoryTableName;
            return GetTableName(boundToClass) + "_h";
        }

        /// <summary>
        /// Factory method; each subclass overrides it to return its own generator type built around
        /// this attribute.
        /// </summary>
        public virtual ViewGenBase ClassGenerator()
        {
            return new ViewGenBase(this);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class NDbViewAttribute : NViewAttribute
    {
        /// <summary>
        /// Specifies that view definition is taken from database. Some operations require
        /// building the XDO view
        /// </summary>
        /// <remarks>
        /// <para>
        /// This attribute has no effect if <see cref="XdoFrame.ViewKind"/> is set to
        /// <see cref="XViewKind.ShowClasses"/>
        /// </para>
        /// <para>
        /// Inserted, updated or deleted objects in virtual classes are backes by
        /// <see cref="NObjectAttribute"/> sample
        /// </para>
        /// </remarks>
        public bool Virtual;

        /// <summary>
        /// View definitions read from the database use their own generator.
        /// </summary>
        public override ViewGenBase ClassGenerator()
        {
            return new DBViewGenBase(this);
        }
    }

    /// <summary>
    /// Declared table name, used in conjunction with ClassType.PropertyValue
    /// attribute to specify parameters instead of ClassType attribute nColumn
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class NObjectAttribute : NViewAttribute, IVerifyClassAttribute
    {
        /// <summary>
        /// Used for history classes only: specifies the view name providing 
        /// resulting history information.
        /// </summary>
        public String HistoryTableName;

        /// <summary>
        /// Name for the history View element; when null or empty, the history table name plus
        /// "_view" is used instead.
        /// </summary>
        public String HistoryViewName;

        /// <summary>
        /// Specifies explicit table name for a class. If a TableName property
        /// is absentm the "Virtual" view have the same name
        /// </summary>
        public String TableName;
        /// <summary>
        /// Specify SQL expression - either a single value or a comma-separated
        /// list of roles enabling UPDATE/DELETE/INSERT access to a view.
        /// </summary>
        public String UpdateAccess;
        /// <summary>
        /// Procedure names. Each one that is null or empty falls back to the table name with _ins,
        /// _upd, _del or _pkq appended.
        /// </summary>
        public String InsertProcedure;
        public String UpdateProcedure;
        public String DeleteProcedure;
        public String PrimaryKeyQueryProcedure;

        /// <summary>
        /// Suppresses every Procedure and View element that WriteAttributes would otherwise add.
        /// </summary>
        public bool NoProcedures;

        /// <summary>
        /// Replaces the base output entirely: it writes ClassName and TableName attributes plus
        /// View and Procedure child elements, and never a ViewName attribute. The history pass
        /// writes only the history table and its view, with no UpdateAccess and no procedures.
        /// Example: TableName "Orders" with no InsertProcedure gives a Procedure named "Orders_ins"
        /// of type insert.
        /// </summary>
        protected internal override void WriteAttributes(XmlElement classElement, Type boundToClass, bool fHistory)
        {
            WriteXmlStruct.CreateAttribute(classElement, "ClassName", ClassName != null? ClassName : boundToClass.Name);

            if (ReadAccess != null)
            {
                WriteXmlStruct.CreateAttribute(classElement, "ReadAccess", ReadAccess);
            }

            if (fHistory)
            {
                WriteXmlStruct.CreateAttribute(classElement, "TableName", GetHistoryTableName(boundToClass));

                if (!NoProcedures)
                    WriteViewName(classElement, HistoryViewName, GetHistoryTableName(boundToClass) + "_view");
            }
            else
            {
                WriteXmlStruct.CreateAttribute(classElement, "TableName", GetTableName(boundToClass));

                if (UpdateAccess != null)
                {
                    WriteXmlStruct.CreateAttribute(classElement, "UpdateAccess", UpdateAccess);
                }

                if (!NoProcedures)
                {
                    WriteProcedureName(classElement, InsertProcedure, GetTableName(boundToClass) + "_ins", "insert" );
                    WriteProcedureName(classElement, UpdateProcedure, GetTableName(boundToClass) + "_upd", "update");
                    WriteProcedureName(classElement, DeleteProcedure, GetTableName(boundToClass) + "_del", "delete");
                    WriteProcedureName(classElement, PrimaryKeyQueryProcedure, GetTableName(boundToClass) + "_pkq", "primaryKeyQuery");
                    WriteViewName(classElement, ViewName, GetTableName(boundToClass) + "_view");
                }
            }

        }

        protected void WriteProcedureName(XmlElement classElement, String givenName, String generatedName, String procedureType)
        {
            XmlElement x = WriteXmlStruct.CreateElement(classElement, "Procedure");

            // An empty string counts as unset here, unlike the null-only checks used when
            // resolving the table name.
            WriteXmlStruct.CreateAttribute(x, "name", givenName != null && givenName.Length > 0 ? givenName : generatedName);
            WriteXmlStruct.CreateAttribute(x, "type", procedureType);
        }

        protected void WriteViewName(XmlElement classElement, string givenName, string generatedName)
        {
            XmlElement xview = WriteXmlStruct.CreateElement(classElement, "View");
            WriteXmlStruct.CreateAttribute(xview, "name", (givenName != null && givenName.Length > 0) ? givenName : generatedName);            
        }

        public override ViewGenBase ClassGenerator()
        {
            return new ClassGenBase(this);
        }

        #region IVerifyClassAttribute Members

        /// <summary>
        /// Applies only to classes that carry no DataSourceAttribute of their own, since inherited
        /// attributes are not looked at. Such a class needs exactly one property marked as the
        /// ClassType control property; otherwise an error naming the class's full name is reported.
        /// </summary>
        public void VerifyAttribute(Type boundToClass, IVerifyReport report)
        {
            if(boundToClass.GetCustomAttributes(typeof(DataSourceAttribute), false).Length == 0)
                if(NControlPropertyAttribute.CountControlProperties(
                    NControlPropertyTypes.ClassType, boundToClass) != 1)
                    report.ReportError(boundToClass, string.Format(NNErrors.SR.errNoClassType.Text, boundToClass.FullName));
        }

        #endregion
    }

    /// <summary>
    /// Class-level data source settings; the provider name and the history flag are checked by
    /// VerifyAttribute.
    /// </summary>
    [AttributeUsage(System.AttributeTargets.Class)]
    public class DataSourceAttribute
        : Attribute, IVerifyClassAttribute
    {
        /// <summary>
        /// Specifies name of the provider connecting to this class
        /// </summary>
        public string Provider;

        /// <summary>
        /// Alias that reads and writes Provider.
        /// </summary>
        [Obsolete("Use Provider")]
        public string Connection { get { return Provider; } set { Provider = value; } }

        /// <summary>
        /// Specifies that persistence mechanizm is custom developed and 
        /// cannot upgrade data tables by itself. In this case upgrade
        /// methods have to be called by developer
        /// </summary>
        public bool ManualUpgrade;

        /// <summary>
        /// Specifies that objects of this class cannot be backed up and
        /// are used locally for operations on non-transient objects
        /// </summary>
        [Obsolete("Use transient data provides instead")]
        public bool Transient;

        /// <summary>
        /// Version of the object structure persisted in datastore
        /// </summary>
        public int SchemaVersion;

        /// <summary>
        /// Marks the source as keeping history; VerifyAttribute then requires a Version control
        /// property on the class.
        /// </summary>
        public bool History;

        /// <summary>
        /// Data sources are prioritized with priority greater 
        /// or equal to zero. Data source with the highest priority
        /// will be upgraded to latest structure.
        /// </summary>
        public double Priority;

        #region IAttributeType Members

        /// <summary>
        /// Only the schema version reaches the XML element.
        /// </summary>
        internal void WriteAttributes(XmlElement classElement, Type boundToClass)
        {
            WriteXmlStruct.CreateAttribute(classElement, "SchemaVersion", SchemaVersion.ToString());
        }
        
        #endregion

        #region IVerifyClassAttributeType Members

        /// <summary>
        /// A history data source without a Version control property is reported as an error rather
        /// than thrown.
        /// </summary>
        public void VerifyAttribute(Type boundToClass, IVerifyReport report)
        {
            if(History && !LocateVersionField(boundToClass))
                report.ReportError(this, 
                    new MetadataException(NNError2.errNoVersion
                        , boundToClass.Name).Message);
        }

        #endregion

        /// <summary>
        /// Searches each mapped property's NControlPropertyAttribute list for the Version control
        /// type and stops at the first match.
        /// </summary>
        private bool LocateVersionField(Type boundToClass)
        {
            foreach (FieldValueAttribute fa in FieldValueAttribute.GetValueTypes(boundToClass))
            {
                foreach (NControlPropertyAttribute cp in fa.Property
                    .GetCustomAttributes(typeof(NControlPropertyAttribute), false))
                {
                    if (cp.ControlType == NControlPropertyTypes.Version)
                        return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Declarative properties can now have constraints for uniqueness and
    /// multiple ordered indexes. If multiple properties have the same group
    /// name integer orders will determine the position of the property.
    /// Otherwise they are sorted by the order of their declaration in the
    /// assembly and cannot be guaranteed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple=true)]
    public class IndexAttribute
        : System.Attribute, IXmlAttribute
    {
        /// <summary>
        /// Position of this property within the named index. A positive value leaves writing the
        /// index to the member whose Order is zero or less.
        /// </summary>
        public int Order;
        /// <summary>
        /// Tells the persister that combination of all 
        /// </summary>
        public Boolean Unique;

        public bool History;

        #region class implementation

        /// <summary>
        /// Index name shared by all properties that form one index.
        /// </summary>
        private string index;

        public IndexAttribute(string index)
        {
          this.index = index;
        }

        public string Index
        {
          get
          {
            return index;
          }
        }
        #endregion

        #region IAttributeWriteStream Members

        /// <summary>
        /// Writes only in the pass matching the History flag, and only from a member whose Order is
        /// not positive, so the other members of the index do not each add their own Index element.
        /// It collects every property of the class that carries an index with the same name and
        /// sorts them by ascending Order. OrderBy is stable, so equal orders keep the order
        /// GetValueTypes returned. Example: LastName with Order 0 and FirstName with Order 1, both
        /// in "ixName", give the fields LastName, FirstName.
        /// </summary>
        void IXmlAttribute.WriteAttribute(XmlElement classElement, XmlElement propertyElement, Type boundToClass, FieldValueAttribute boundToProperty, bool fHistory)
        {
            if (fHistory != History)
                return;

            if(Order > 0) 
                return;

            List<KeyValuePair<int, FieldValueAttribute>> primes = 
                new List<KeyValuePair<int, FieldValueAttribute>>();

            foreach (FieldValueAttribute value in FieldValueAttribute.GetValueTypes(boundToClass))
            {
                foreach (IndexAttribute oIndex in value.Property.GetCustomAttributes(typeof(IndexAttribute), false))
                {
                    if (oIndex.Index == this.Index)
                    {
                        primes.Add(new KeyValuePair<int, FieldValueAttribute>(oIndex.Order, value));
                    }
                }
            }

            List<FieldValueAttribute> l = new List<FieldValueAttribute>();

            l.AddRange(primes.OrderBy(p => p.Key).Select(p => p.Value));

            WriteIndex(classElement, Index, Unique, l.ToArray());
        }
        #endregion

        /// <summary>
        /// Field positions are renumbered from zero in array order, whatever Order values the
        /// attributes declared, and each field is named by its EffectiveFieldName.
        /// </summary>
        public static void WriteIndex(XmlElement classElement, String indexName, bool fUnique, params FieldValueAttribute[] fields)
        {
            XmlElement xIndex = WriteXmlStruct.CreateElement(classElement, "Index");
            WriteXmlStruct.CreateAttribute(xIndex, "name", indexName);
            WriteXmlStruct.CreateAttribute(xIndex, "Unique", fUnique);

            int orderix = 0;

            foreach (FieldValueAttribute value in fields)
            {
                XmlElement xField = WriteXmlStruct.CreateElement(xIndex, "IndexField");   
                WriteXmlStruct.CreateAttribute(xField, "Order", orderix++);
                WriteXmlStruct.CreateAttribute(xField, "FieldName", value.EffectiveFieldName);
            }
        }
    }

    /// <summary>
    /// Maps a double or double? property to a double column.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DoubleValueAttribute
        : FieldValueAttribute
    {        
        #region translatable strings

        [Translatable]
        private const string errDoubleType = "The double property {0}.{1} can be bound only to double fields";

        #endregion
        /// <summary>
        /// Number of digits after the decimal point that the converter uses when formatting values
        /// as text.
        /// </summary>
        public int Scale;
        public Boolean Nullable;

        public DoubleValueAttribute()
        {
        }

        /// <summary>
        /// A non-nullable double is a required value.
        /// </summary>
        public override bool IsMandatory
        {
            get
            {
                return ! Nullable;                
            }
        }

        public override Type GetPersistType()
        {
            return typeof(double);
        }

        #region code verification

        /// <summary>
        /// Returns an error, rather than throwing it, when the property is neither double nor
        /// double?; a null result means the binding is valid.
        /// </summary>
        public override Exception Validate()
        {
            Type normalType = typeof(double);
            Type nullableType = typeof(double?);

            if (PropertyType != normalType && PropertyType != nullableType)
            {
                return new FendatoException("errDoubleType", errDoubleType, this.GetType().Name, PropertyName);
            }

            return null;
        }
        #endregion

        public override System.ComponentModel.PropertyDescriptor BindablePropertyDescriptor(IBindingSupport bs)
        {
            return base.BindablePropertyDescriptor(bs);
        }
        
        public override System.ComponentModel.TypeConverter Converter
        {
            get 
            {
                return new DoubleFieldConverter(this); 
            }
        }

        public override System.Collections.IComparer Comparer
        {
            get { return new DoubleComparer(this); }
        }

        public override PropertyGenerator PropertyGenerator()
        {
            // Passes the nullable flag on to the property generator together with the double type.
            return new PropertyGenVT(this, typeof(double), Nullable);
        }

        /// <summary>
        /// A missing value becomes null for the data store; a present value is boxed as a double.
        /// </summary>
        public static object ValueToDS(double? val)
        {
            return val ?? (object)null;
        }

        public static object ValueToDS(double val)
        {
            return val;
        }

        /// <summary>
        /// Null reads as 0, and decimal and float values are converted. Any other value is unboxed
        /// as double, which requires an exact boxed double, so a boxed int would throw
        /// InvalidCastException.
        /// </summary>
        public static double ValueFromDS(object val)
        {
            if (val == null) return 0;
            if (val is decimal) return (double)(decimal)val;
            if (val is float) return (float)val;

            return (double)val;
        }

        /// <summary>
        /// Keeps null as null, instead of the 0 that ValueFromDS would return.
        /// </summary>
        public static double? NullableValueFromDS(object val)
        {
            if (val == null) return null;
            return ValueFromDS(val);
        }

        /// <summary>
        /// Converts between the property's values and their text form. It reads Scale and Nullable
        /// from the attribute on every call.
        /// </summary>
        public class DoubleFieldConverter : System.ComponentModel.DoubleConverter
        {

            private DoubleValueAttribute dvAttr;

            public DoubleFieldConverter(DoubleValueAttribute attribute)
            {
                dvAttr = attribute;
            }


            #region TypeConverter Members

            /// <summary>
            /// Formats with a fixed-point pattern of Scale digits, using the given culture's number
            /// format or otherwise the current culture. Example: Scale 2 turns 3.14159 into "3.14",
            /// and the default Scale of 0 turns 3.7 into "4". A null value of a nullable property
            /// becomes an empty string.
            /// </summary>
            public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object convValue, Type destinationType)
            {
                if (destinationType == typeof(string))
                {
                    double doubleVal = 0;

                    if (dvAttr.Nullable)
                    {
                        double? doubVal = (double?)convValue;
                        if (!doubVal.HasValue) return "";
                        doubleVal = doubVal.Value;
                    }
                    else
                    {
                        doubleVal = (double)convValue;
                    }

                    if (culture != null)
                    {
                        return doubleVal.ToString(String.Format("F{0}", dvAttr.Scale), culture.NumberFormat);
                    }
                    else
                    {
                        return doubleVal.ToString(String.Format("F{0}", dvAttr.Scale));
                    }
                }

                return base.ConvertTo(context, culture, convValue, destinationType);
            }

            /// <summary>
            /// Trims the text, then parses it with the given culture, or with the current culture
            /// when none is given. Blank text becomes null for nullable attributes; for
            /// non-nullable ones it reaches Double.Parse, which throws FormatException.
            /// </summary>
            public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object convValue)
            {
                if (convValue is String)
                {
                    if (dvAttr.Nullable)
                    {
                        if (((String)convValue).Trim().Length == 0) return new double?();
                        return new double?(culture != null
                            ? Double.Parse(((String)convValue).Trim(), culture.NumberFormat)
                            : Double.Parse(((String)convValue).Trim()));
                    }
                    else
                    {
                        if (culture != null)
                        {
                            return Double.Parse(((String)convValue).Trim(), culture.NumberFormat);
                        }
                        else
                        {
                            return Double.Parse(((String)convValue).Trim());
                        }
                    }
                }

                return base.ConvertFrom(context, culture, convValue);
            }
            #endregion
        }

        /// <summary>
        /// Sort comparer for the bound double property; the nullable flag is captured once when it
        /// is constructed.
        /// </summary>
        public class DoubleComparer
            : PropertyComparer
        {
            bool fNullable;

            public DoubleComparer(DoubleValueAttribute attr)
                : base(attr)
            {
                fNullable = attr.Nullable;
            }

            /// <summary>
            /// Reads both values through the base class's property descriptor. For nullable
            /// properties a missing value sorts before any number: null against 5 gives -1, 5
            /// against null gives 1, and two nulls give 0. All other pairs are compared numerically
            /// and return -1, 0 or 1.
            /// </summary>
            public override int Compare(object x, object y)
            {
                double? xx;
                double? yy;

                double sx = 0;
                double sy = 0;

                if (fNullable)
                {
                    xx = (double?)Descriptor.GetValue(x);
                    yy = (double?)Descriptor.GetValue(y);
                    if (!xx.HasValue || !yy.HasValue)
                        return xx.HasValue ? 1 : (yy.HasValue ? -1 : 0);
                    sx = xx.Value;
                    sy = yy.Value;
                }
                else
                {
                    sx = (double)Descriptor.GetValue(x);
                    sy = (double)Descriptor.GetValue(y);
                }

                if (sx < sy)
                    return -1;
                else
                    if (sx == sy)
                        return 0;
                    else
                        return 1;
            }
        }
    }    
}
