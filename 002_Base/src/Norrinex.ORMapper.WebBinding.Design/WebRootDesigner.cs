/*
 * Design-time support for WebRoot controls. It follows the query designer but works on a single
 * object. View names come from WebRoot.GetViewForType applied to a freshly created instance: the
 * empty default plus one name per property whose type implements IBindingList. Every requested
 * view is a WebBoundRootView. It builds its field schema with WebQueryDesigner.WebBoundField and
 * makes sample rows with CreateInstance. Only update can be enabled, and only while a transaction
 * is configured.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.Design;
using System.ComponentModel;
using Norrinex.ORMapper.Base;
using System.Collections;
using System.Diagnostics;
using System.Web.UI;

namespace Norrinex.ORMapper.WebBinding.Design
{
    public class WebRootDesigner : DataSourceDesigner
    {
        /// <summary>
        /// The WebRoot being designed, captured in Initialize and passed to each view.
        /// </summary>
        protected WebRoot boundObject;

        public override void Initialize(IComponent component)
        {
            // The cast throws if the component is not a WebRoot.
            boundObject = (WebRoot)component;
            base.Initialize(component);
        }

        public override string[] GetViewNames()
        {
            // Creates an instance on every call. For example, a type with one IBindingList
            // property named Lines gives the names "" and "Lines".
            return WebRoot.GetViewForType(boundObject.CreateInstance().GetType());
        }

        public override DesignerDataSourceView GetView(string viewName)
        {
            // Every name, list property names included, gets the same kind of view. The view
            // ignores viewName when it builds fields, so each view reports the fields of the root
            // type itself.
            return new WebBoundRootView(boundObject, this, viewName);
        }

        #region internal view
        public class WebBoundRootView : DesignerDataSourceView, IDataSourceViewSchema, IDataSourceProvider
        {
            protected WebRoot boundObject;
            protected bool HasTransaction()
            {
                // Here there is no IOdbClass check, only the transaction lookup, which throws if
                // the configured ID matches no control.
                return boundObject.Transaction != null;
            }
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
                    // Insert and delete are always off, the same as WebRootView, which implements
                    // only update.
                    return false;
                }
            }

            public override bool CanDelete
            {
                get
                {
                    return false;
                }
            }

            public WebBoundRootView(WebRoot boundObject, WebRootDesigner owner, string viewName)
                : base(owner, viewName)
            {
                this.boundObject = boundObject;
            }

            public override IDataSourceViewSchema Schema
            {
                get
                {
                    return this;
                }
            }
            /// <summary>
            /// Returns minimumRows new instances as sample data, exactly like the query designer's
            /// view.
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
            /// Gives an empty array when no root is bound or when anything throws; the exception
            /// message is written to trace output.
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
                    foreach (FieldValueAttribute f in FieldValueAttribute.GetValueTypes(key.GetType()))
                    {
                        // Uses the query designer's field adapter, so both designers report the
                        // same column metadata.
                        results.Add(new WebQueryDesigner.WebBoundField(f));
                    }
                    return results.ToArray();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                    return new IDataSourceFieldSchema[0];
                }
            }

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
        #endregion
    }
}
