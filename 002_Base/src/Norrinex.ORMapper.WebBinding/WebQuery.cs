/*
 * Abstract ASP.NET data source that shows an IBindingList of mapped objects to data-bound controls
 * through one unnamed WebQueryView. Subclasses supply CreateInstance and assign the list through
 * BaseQuery, which moves the ListChanged subscription to the new list and raises
 * DataSourceChanged. The view uses CreateInstance for inserts and key lookups, and the designer
 * uses it to read the schema. Across postbacks the list is kept in control state through the
 * WebTransaction named by WebTransactionID and restored from the "root" entry of the group loader.
 * The view sorts and pages the list in memory; for update, insert and delete it works through the
 * transaction's Transaction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using Norrinex.ORMapper.Base;
using System.Web.UI.WebControls;
using System.ComponentModel.Design;
using Norrinex.ORMapper.WebBinding.Design;
using System.Collections;
using System.Reflection;
namespace Norrinex.ORMapper.WebBinding
{
    [ToolboxData(@"<{0}:WebQuery runat=server></{0}:WebQuery>")]
    [PersistChildren(false)]
    [ParseChildren(true)]
    [System.ComponentModel.Designer(typeof(WebQueryDesigner), typeof(IDesigner))]
    public abstract class WebQuery:DataSourceControl
    {
        /// <summary>
        /// The current list. Only BaseQuery's setter assigns it, which keeps the ListChanged
        /// handler attached to just this list.
        /// </summary>
        private System.ComponentModel.IBindingList query;

        /// <summary>
        /// Must return a new object of the mapped type; the view casts it to IOdbClass for inserts
        /// and key lookups.
        /// </summary>
        protected internal abstract IOdbView CreateInstance();

        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            Browsable(false)
        ]
        protected IBindingList BaseQuery
        {
            set 
            {
                // Assigning the same list again does nothing, so no duplicate handler is attached
                // and no change event is raised.
                if (query == value)
                {
                    return;
                }
                if (query != null)
                {
                    // Detaching from the old list first stops its later changes from raising
                    // events for this control.
                    query.ListChanged -= new ListChangedEventHandler(query_ListChanged);
                }
                query = value;
                if (query != null)
                {
                    query.ListChanged += new ListChangedEventHandler(query_ListChanged);
                }
                // Raised for every real change, including setting the list to null.
                RaiseDataSourceChangedEvent(EventArgs.Empty);
            }
            get
            {
                return query;
            }
        }

        void query_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Any change inside the list is forwarded as a data source change, so bound controls
            // rebind.
            RaiseDataSourceChangedEvent(EventArgs.Empty);
        }

        protected override DataSourceView GetView(string viewName)
        {
            // Creates one view on first use and returns it for every name; viewName is ignored.
            if (MyView == null)
            {
                MyView = new WebQueryView(this,String.Empty);
            }
            return MyView;
        }

        protected WebQueryView MyView;

        protected override ICollection GetViewNames()
        {
            ArrayList l = new ArrayList();
            l.Add("");
            return l;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Registering during init makes the page call SaveControlState and LoadControlState
            // for this control.
            Page.RegisterRequiresControlState(this);
        }

        protected override object SaveControlState()
        {
            // Without a transaction nothing is saved. LoadControlState then returns early, so the
            // list is not restored on postback.
            if (Transaction == null)
            {
                return null;
            }
            return WebTransaction.SerializeState(query,Transaction);
        }

        protected override void LoadControlState(object savedState)
        {
            if (Transaction == null)
            {
                return;
            }
            GroupLoader gl = WebTransaction.DeserializeState(savedState, Transaction);
            // The restored root goes through BaseQuery so the handler is attached and the change
            // is raised. If the root is not an IBindingList, the cast gives null.
            BaseQuery = gl.GetRoot("root") as IBindingList;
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
                // An empty ID means no transaction. A non-empty ID that matches no WebTransaction
                // among the page's controls throws instead of returning null. Every read searches
                // the page again.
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
            Description("Transaction for this query"),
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
        /// <summary>
        /// Selects and edits against the owner's BaseQuery; every operation here expects that list
        /// to be set.
        /// </summary>
        public class WebQueryView : DataSourceView
        {
            public WebQueryView(WebQuery owner, string name)
                : base(owner, name)
            {
                ParentSource = owner;
            }

            public static string DefaultViewName = "";

            protected WebQuery ParentSource;

            protected override IEnumerable ExecuteSelect(DataSourceSelectArguments arguments)
            {
                if (arguments.RetrieveTotalRowCount)
                {
                    // When the total row count is requested, MaximumRows becomes the full count,
                    // so the paging step returns every row from StartRowIndex on.
                    arguments.MaximumRows = ParentSource.BaseQuery.Count;
                }
                if (!String.IsNullOrEmpty(arguments.SortExpression) && ParentSource.BaseQuery.Count > 0)
                {
                    ListSortDirection dir = ListSortDirection.Ascending;
                    string field = arguments.SortExpression;
                    // The sort expression is a field name, optionally followed by " DESC". For
                    // example, "Name DESC" becomes field "Name", descending; anything else sorts
                    // ascending.
                    if (field.EndsWith(" DESC"))
                    {
                        field = field.Substring(0, field.Length - 5);
                        dir = ListSortDirection.Descending;
                    }
                    // The field is looked up on the first item's runtime type, so sorting happens
                    // only when there is at least one row. An unknown name throws with the full
                    // original expression.
                    FieldValueAttribute fva = FieldValueAttribute.GetValueType(ParentSource.BaseQuery[0].GetType(), field);
                    if (fva == null)
                    {
                        throw new FendatoException(WebBinder_errors.SR.errInvalidSort, arguments.SortExpression);
                    }
                    // Sorts the list itself, so the new order stays for later selects.
                    ParentSource.BaseQuery.ApplySort(new FieldPropertyDescriptor(fva), dir);
                }
                // Pages only when StartRowIndex or MaximumRows is positive; otherwise the whole
                // list is returned as it is.
                if (arguments.StartRowIndex > 0 || arguments.MaximumRows > 0)
                {
                    ArrayList result = new ArrayList();
                    // Copies rows from StartRowIndex up to the end of the list or the page limit.
                    // For example, start 10, maximum 5 and 12 items give rows 10 and 11. A
                    // MaximumRows of zero or less sets no upper limit.
                    for (int i = arguments.StartRowIndex; i < ParentSource.BaseQuery.Count && (arguments.MaximumRows <= 0 || i < arguments.StartRowIndex + arguments.MaximumRows); i++)
                    {
                        result.Add(ParentSource.BaseQuery[i]);
                    }
                    return result;
                }
                return ParentSource.BaseQuery;
            }

            private Transaction GetActiveTransaction()
            {
                // Editing needs a configured transaction; otherwise this throws with the control's
                // ID.
                if (ParentSource.Transaction == null)
                {
                    throw new FendatoException(WebBinder_errors.SR.errNoTransactionSet,
                        ParentSource.ID);
                }
                // Returns the Transaction held by the WebTransaction control.
                return ParentSource.Transaction.Transaction;
            }

            protected override int ExecuteDelete(IDictionary keys, IDictionary oldValues)
            {
                IOdbClass item = LocateItem(keys);
                if (item == null)
                {
                    throw new ApplicationException(String.Format("Invalid identity {0} for deletion",keys));
                }
                Transaction t = GetActiveTransaction();
                // The item is joined to the transaction before Delete, then removed from the list.
                // One row is always reported.
                t.Join(item);
                item.Delete();
                ParentSource.BaseQuery.Remove(item);
                return 1;
                
            }

            protected override int ExecuteUpdate(IDictionary keys, IDictionary values, IDictionary oldValues)
            {
                IOdbClass item = LocateItem(keys);
                if (item == null)
                {
                    throw new ApplicationException(String.Format("Invalid identity {0} for update", keys["id"]));
                }
                Transaction t = GetActiveTransaction();
                t.Join(item);
                FieldPropertyDescriptor p;
                // Only the fields present in values are written. String values go through
                // SetString; all others go through SetValue unchanged.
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

            protected override int ExecuteInsert(IDictionary values)
            {
                // A new object from CreateInstance gets its fields set, is passed with the
                // transaction to OdbClass.Create, and is then added to the list.
                IOdbClass item = (ParentSource.CreateInstance()) as IOdbClass;
                Transaction t = GetActiveTransaction();
                FieldPropertyDescriptor p;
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
                OdbClass.Create(item, t);
                ParentSource.BaseQuery.Add(item);
                return 1;
            }

            /// <summary>
            /// All three edit flags depend on the transaction lookup, so reading them throws when
            /// the configured ID matches no control.
            /// </summary>
            public override bool CanDelete
            {
                get
                {
                    //all queries support removal unless transaction is unavailable
                    return (ParentSource.Transaction != null);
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
                    return (ParentSource.Transaction != null);
                }
            }

            /// <summary>
            /// Paging and sorting are always reported as supported; ExecuteSelect performs both in
            /// memory.
            /// </summary>
            public override bool CanPage
            {
                get
                {
                    return true;
                }
            }

            public override bool CanSort
            {
                get
                {
                    return true;
                }
            }

            /// <summary>
            /// Builds a probe object from CreateInstance and copies each key value into the
            /// property of the same name. It then compares the probe's primary key with each list
            /// item's key. The last match is returned, or null if none matches.
            /// </summary>
            private IOdbClass LocateItem(IDictionary keys)
            {
                IOdbClass result = null;
                IOdbClass key = (IOdbClass)ParentSource.CreateInstance();
                FieldPropertyDescriptor p;
                foreach (DictionaryEntry de in keys)
                {
                    p = FieldPropertyDescriptor.GetProperty(key.GetType(), (string)de.Key);
                    p.SetValue(key, de.Value);
                }
                ObKey okey;
                foreach (IOdbClass item in ParentSource.BaseQuery)
                {
                    okey = key.GetPrimaryKey();
                    if (item.GetPrimaryKey().AreKeysEqual(okey))
                    {
                        result = item;
                    }
                }
                return result;
            }
        }

        #endregion
    }
}
