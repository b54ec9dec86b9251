/*
 * Abstract data source that shows one mapped object, BaseItem, to data-bound controls. Subclasses
 * implement CreateInstance. Its runtime type decides the view names: the empty default plus one
 * per mapped property whose type implements IBindingList. GetView accepts only the default name.
 * Control state is saved and restored through the WebTransaction named by WebTransactionID, as in
 * WebQuery. The view selects zero or one row and supports only update.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Collections;
using Norrinex.ORMapper.Base;
using System.ComponentModel.Design;
using System.Reflection;
using Norrinex.ORMapper.WebBinding.Design;
using System.Linq;

namespace Norrinex.ORMapper.WebBinding
{
    [ToolboxData(@"<{0}:WebRoot runat=server></{0}:WebRoot>")]
    [PersistChildren(false)]
    [ParseChildren(true)]
    [System.ComponentModel.Designer(typeof(WebRootDesigner), typeof(IDesigner))]
    public abstract class WebRoot:DataSourceControl
    {
        /// <summary>
        /// The single object shown. LoadControlState writes this field directly, so restoring it
        /// raises no change event.
        /// </summary>
        private IOdbView item;

        protected internal abstract IOdbView CreateInstance();

        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            Browsable(false)
        ]
        protected IOdbView BaseItem
        {
            // Every assignment raises DataSourceChanged, even when the same object is assigned
            // again.
            set
            {
                item = value;
                RaiseDataSourceChangedEvent(EventArgs.Empty);
            }
            get
            {
                return item;
            }
        }


        protected override DataSourceView GetView(string viewName)
        {
            // Only a null or empty name is accepted, and a new view is created on each call. Any
            // other name throws ArgumentException.
            if (viewName == null || viewName == "")
            {
                return new WebRootView(this, String.Empty);
            }
            else
            {
                throw new ArgumentException("Invalid view name " + viewName);
            }
        }

        protected override ICollection GetViewNames()
        {
            // Creates an instance on every call to read its runtime type.
            return GetViewForType(CreateInstance().GetType());
        }

        internal static string[] GetViewForType(Type t)
        {
            List<string> result = new List<string>();
            // The default empty name always comes first, followed by the list property names in
            // attribute order.
            result.Add("");
            foreach (FieldValueAttribute v in FieldValueAttribute.GetValueTypes(t))
            {
                // Checks the declared property type, not the current value.
                if (IsBoundList(v.Property.PropertyType))
                {
                    result.Add(v.PropertyName);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// True when IBindingList is among the interfaces that t implements. GetInterfaces on an
        /// interface type lists only the interfaces it extends, so a property declared as
        /// IBindingList itself does not match.
        /// </summary>
        private static bool IsBoundList(Type t)
        {
            foreach (Type i in t.GetInterfaces())
            {
                if (i == typeof(IBindingList))
                {
                    return true;
                }
            }
            return false;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Page.RegisterRequiresControlState(this);
        }

        protected override object SaveControlState()
        {
            // As in WebQuery, nothing is saved without a transaction, and loading then skips
            // restoring.
            if (Transaction == null)
            {
                return null;
            }
            return WebTransaction.SerializeState(item, Transaction);
        }

        protected override void LoadControlState(object savedState)
        {
            if (Transaction == null)
            {
                return;
            }
            GroupLoader gl = WebTransaction.DeserializeState(savedState, Transaction);
            // If the restored root is not an IOdbView, the cast leaves the item null.
            item = gl.GetRoot("root") as IOdbView;
        }

        private object loadContext;

        public object LoadContext
        {
            get
            {
                return loadContext;
            }
            set
            {
                loadContext = value;
            }
        }

        string currWebTransactionID = "";

        [
            EditorBrowsable(EditorBrowsableState.Always),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            Browsable(false),
        ]
        public WebTransaction Transaction
        {
            get
            {
                // Same lookup rules as WebQuery: an empty ID gives null, and an unmatched ID
                // throws.
                if (currWebTransactionID.Length > 0)
                {
                    WebTransaction t = WebTransaction.FindWebTransactionCtrl(Page.Controls, currWebTransactionID);
                    if (t == null)
                    {
                        throw new FendatoException(WebBinder_errors.SR.errNoTransaction,
                            currWebTransactionID);
                    }
                    return t;
                }
                return null;
            }
        }
        [
            TypeConverter(typeof(TransCtrlConverter)),
            Browsable(true),
            Category("Norrinex"),
            Description("Transaction for this item"),
            DefaultValue("")
        ]
        public string WebTransactionID
        {
            set
            {
                currWebTransactionID = value;
            }
            get
            {
                return currWebTransactionID;
            }
        }

        #region internal views
        public class WebRootView : DataSourceView
        {
            public WebRootView(WebRoot owner, string name)
                : base(owner, name)
            {
                ParentSource = owner;
            }

            public static string DefaultViewName = "";

            protected WebRoot ParentSource;

            /// <summary>
            /// Returns BaseItem as the only row, or no rows when it is null. Sort and paging
            /// arguments are ignored, in line with CanSort and CanPage being false.
            /// </summary>
            protected override IEnumerable ExecuteSelect(DataSourceSelectArguments arguments)
            {
                ArrayList l = new ArrayList();
                if (ParentSource.BaseItem != null)
                {
                    l.Add(ParentSource.BaseItem);
                }
                return l;
            }

            private Transaction GetActiveTransaction()
            {
                if (ParentSource.Transaction == null)
                {
                    throw new FendatoException(WebBinder_errors.SR.errNoTransactionSet,
                        ParentSource.ID);
                }
                return ParentSource.Transaction.Transaction;
            }

            protected override int ExecuteUpdate(IDictionary keys, IDictionary values, IDictionary oldValues)
            {
                Transaction t = GetActiveTransaction();
                // Updates BaseItem whatever keys are given; the cast throws if it does not
                // implement IOdbClass.
                IOdbClass item = (IOdbClass)ParentSource.BaseItem;
                t.Join(item);
                FieldPropertyDescriptor p;
                // String values go through SetString and other values through SetValue, as in
                // WebQuery's update.
                foreach (string fld in values.Keys)
                {
                    p = FieldPropertyDescriptor.GetProperty(item.GetType(), fld);
                    if (values[fld] is string)
                    {
                        p.SetString(item, (string)values[fld]);
                    }
                    else
                    {
                        p.SetValue(item, values[fld]);
                    }
                }
                return 1;
            }

            /// <summary>
            /// Delete, insert, paging and sorting are always off; update is available only while a
            /// transaction resolves.
            /// </summary>
            public override bool CanDelete
            {
                get
                {
                    return false;
                }
            }

            public override bool CanUpdate
            {
                get
                {
                    return (ParentSource.Transaction != null);
                }
            }

            public override bool CanInsert
            {
                get
                {
                    return false;
                }
            }
            public override bool CanPage
            {
                get
                {
                    return false;
                }
            }

            public override bool CanSort
            {
                get
                {
                    return false;
                }
            }
        }

        #endregion
    }
}
