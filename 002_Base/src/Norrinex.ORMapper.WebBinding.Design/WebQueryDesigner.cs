/*
 * Design-time support for WebQuery data source controls. The designer keeps the component it is
 * attached to, reports one unnamed view, and builds a WebBoundDesignerView whenever a view is
 * asked for. That view is its own schema: it builds one WebBoundField for each FieldValueAttribute
 * found on the type that the query's CreateInstance returns. It makes sample rows by calling
 * CreateInstance again. Update, insert and delete are enabled together, only when a transaction is
 * configured and the created instance implements IOdbClass. WebBoundField turns attribute metadata
 * (property type, setter, string length, mandatory flag, identity marker) into the
 * IDataSourceFieldSchema values that designers read.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.Design;
using System.ComponentModel;
using Norrinex.ORMapper.Base;
using System.Diagnostics;
using System.Web.UI;
using System.Collections;

namespace Norrinex.ORMapper.WebBinding.Design
{
    public class WebQueryDesigner:DataSourceDesigner
    {
        /// <summary>
        /// The WebQuery being designed, set in Initialize and handed to every view that GetView
        /// creates.
        /// </summary>
        protected WebQuery boundObject;

        public override void Initialize(IComponent component)
        {
            // The cast throws if the component is not a WebQuery, so this designer works only with
            // WebQuery-derived controls.
            boundObject = (WebQuery)component;
            base.Initialize(component);
        }

        public override string[] GetViewNames()
        {
            // One view whose name is the empty string, the same single name that
            // WebQuery.GetViewNames reports at run time.
            string[] names = new string[1];
            names[0] = "";
            return names;
        }

        public override DesignerDataSourceView GetView(string viewName)
        {
            // Each call creates a new view that holds only the bound query, the owner and the
            // name.
            return new WebBoundDesignerView(boundObject,this,viewName);
        }

        #region internal view
        /// <summary>
        /// The view also serves as its own schema and as an IDataSourceProvider, so field lists and
        /// sample rows come from the same object.
        /// </summary>
        public class WebBoundDesignerView : DesignerDataSourceView, IDataSourceViewSchema, IDataSourceProvider
        {
            protected WebQuery boundObject;

            protected bool HasTransaction()
            {
                // Both conditions must hold. Transaction returns null when no WebTransactionID is
                // set and throws when the ID matches no control. Each check calls CreateInstance,
                // so it creates a new instance every time.
                return (boundObject.Transaction != null)
                    && boundObject.CreateInstance() is IOdbClass;
            }

            /// <summary>
            /// Update, insert and delete all use the same check, so they are always enabled or
            /// disabled together.
            /// </summary>
            public override bool CanUpdate
            {
                get
                {
                    return HasTransaction();
                }
            }

            public override bool CanInsert
            {
                get
                {
                    return HasTransaction();
                }
            }

            public override bool CanDelete
            {
                get
                {
                    return HasTransaction();
                }
            }

            public WebBoundDesignerView(WebQuery boundObject, WebQueryDesigner owner, string viewName)
                : base(owner, viewName)
            {
                this.boundObject = boundObject;
            }

            public override IDataSourceViewSchema Schema
            {
                get
                {
                    // Returning this makes GetFields and GetChildren below the schema for this
                    // view.
                    return this;
                }
            }
            /// <summary>
            /// Adds minimumRows new instances from CreateInstance, so 3 gives three new objects and
            /// zero or a negative count gives an empty list. The rows are always flagged as sample
            /// data.
            /// </summary>
            public override IEnumerable GetDesignTimeData(int minimumRows, out bool isSampleData)
            {
                GetFields();
                ArrayList result = new ArrayList();
                isSampleData = true;
                for (int i = 0; i < minimumRows; i++)
                {
                    result.Add(boundObject.CreateInstance());
                }
                return result;
            }
            public IDataSourceViewSchema[] GetChildren()
            {
                return new IDataSourceViewSchema[0];
            }
            /// <summary>
            /// Returns an empty array when no query is bound or when creating the instance or
            /// reading its attributes throws. The exception message goes to trace output, so a
            /// failing CreateInstance shows up as an empty field list.
            /// </summary>
            public IDataSourceFieldSchema[] GetFields()
            {
                if (boundObject == null)
                {
                    return new IDataSourceFieldSchema[0];
                }
                try
                {
                    IOdbView key = boundObject.CreateInstance();
                    List<IDataSourceFieldSchema> results = new List<IDataSourceFieldSchema>();
                    // One schema entry per FieldValueAttribute of the created instance's runtime
                    // type, in the order GetValueTypes returns them.
                    foreach (FieldValueAttribute f in FieldValueAttribute.GetValueTypes(key.GetType()))
                    {
                        results.Add(new WebBoundField(f));
                    }
                    return results.ToArray();
                }
                catch(Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                    return new IDataSourceFieldSchema[0];
                }
            }

            /// <summary>
            /// Forwards to the view's own Name, which is the name given to the constructor.
            /// </summary>
            string IDataSourceViewSchema.Name
            {
                get
                {
                    return this.Name;
                }
            }

            System.Collections.IEnumerable IDataSourceProvider.GetResolvedSelectedDataSource()
            {
                bool t;
                // Always three sample rows; the sample-data flag is discarded.
                return GetDesignTimeData(3, out t);
            }
            //Since the selected data source is read-only, return the same dataset
            object IDataSourceProvider.GetSelectedDataSource()
            {
                bool t;
                return GetDesignTimeData(3, out t);
            }
        }

        /// <summary>
        /// Wraps one FieldValueAttribute as IDataSourceFieldSchema. Each property reads the
        /// attribute again on every access.
        /// </summary>
        public class WebBoundField : IDataSourceFieldSchema
        {
            private FieldValueAttribute fattr;

            public WebBoundField(FieldValueAttribute fattr)
            {
                this.fattr = fattr;
            }

            public Type DataType
            {
                get
                {
                    return fattr.PropertyType;
                }
            }
            public bool Identity
            {
                get
                {
                    return false;
                }
            }
            public bool IsReadOnly
            {
                get
                {
                    // Read-only when the property has no public setter, because GetSetMethod()
                    // with no arguments does not return non-public setters.
                    return fattr.Property.GetSetMethod() == null;
                }
            }
            public bool IsUnique
            {
                get
                {
                    // Follows Identity, which is always false.
                    return this.Identity;
                }
            }
            public int Length
            {
                get
                {
                    // Only string-valued attributes carry a length; every other kind reports 0.
                    if (fattr is StringValueAttribute)
                    {
                        return ((StringValueAttribute)fattr).Length;
                    }
                    return 0;
                }
            }
            public string Name
            {
                get
                {
                    return fattr.PropertyName;
                }
            }
            public bool Nullable
            {
                get
                {
                    // A field is nullable exactly when its attribute is not mandatory.
                    return ! fattr.IsMandatory;
                }
            }
            public int Precision
            {
                get
                {
                    return 0;
                }
            }
            public bool PrimaryKey
            {
                get
                {
                    // Only attributes declared directly on the property are checked (inherit
                    // false). The field is a primary key when the first NControlPropertyAttribute
                    // has ControlType Identity; with no such attribute it is false.
                    object[] cas = fattr.Property.GetCustomAttributes(typeof(NControlPropertyAttribute), false);
                    return cas.Length > 0 && ((NControlPropertyAttribute)cas[0]).ControlType == NControlPropertyTypes.Identity;
                }
            }
            public int Scale
            {
                get
                {
                    return 0;
                }
            }
        }
        #endregion

    }
}
