using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using Norrinex.ORMapper.Collection;

namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// Base of all queries: a bindable list of the objects of type T that the query returns.
	/// The query is sent to the provider as one row of a DataSet table named after the query,
	/// holding the system columns ($maxElements, $fromElement, $orderBy, $group) and the
	/// values the derived class saves in nn_SaveQueryData.
	/// </summary>
	[Query]
	public abstract class QueryBase<T> : BindingList<T>, ITypedList, IOdbQuery
	{
		[Translatable] private const string errNoProvider = "The query {0} has no data provider.";
		[Translatable] private const string errSortProperty = "The class has no property {0} suitable for sorting";

		public const string MaxElementsColumn = "$maxElements";
		public const string FromElementColumn = "$fromElement";
		public const string GroupColumn = "$group";
		private const string ItemRoot = "item_";

		private OdbDataProvider provider;
		private ObDataCache cache;
		private string orderBy;
		private string group;

		protected QueryBase()
		{
		}

		/// <summary>
		/// The provider the query runs on; the default provider of T unless set.
		/// </summary>
		public OdbDataProvider Provider
		{
			get
			{
				if (provider == null)
					provider = OdbDataProvider.DefaultProvider(typeof(T));
				return provider;
			}
			set { provider = value; }
		}

		/// <summary>
		/// The cache the results are merged into; the current cache unless set.
		/// </summary>
		[Browsable(false)]
		public ObDataCache Cache
		{
			get { return cache != null ? cache : ObDataCache.Current; }
			set { cache = value; }
		}

		/// <summary>
		/// ORDER BY expression of a dynamic query ("UserName ASC")
		/// </summary>
		public string OrderBy
		{
			get { return orderBy; }
			set { orderBy = value; }
		}

		/// <summary>
		/// Group whose linked objects are loaded with the results
		/// </summary>
		public string Group
		{
			get { return group; }
			set { group = value; }
		}

		/// <summary>
		/// Loads all rows (a declared query still applies its MaxRows).
		/// </summary>
		public void LoadAll()
		{
			Load(0, 0);
		}

		public void Load()
		{
			Load(0, 0);
		}

		/// <summary>
		/// Runs the query and replaces the contents of the list with maxRows results, skipping the
		/// first fromRow; maxRows 0 loads all.
		/// </summary>
		public void Load(int maxRows, int fromRow)
		{
			OdbDataProvider prov = Provider;
			if (prov == null)
				throw new FendatoException("errNoProvider", errNoProvider, GetType().Name);
			OdbClassManager.OdbQueryInfo info = OdbClassManager.GetQueryInfo(GetType(), true);

			DataSet query = new DataSet();
			DataTable table = query.Tables.Add(info.EffectiveQueryName);
			OdbQuerySerialization serInfo = new OdbQuerySerialization(table);
			serInfo.SetValue(MaxElementsColumn, this, maxRows, typeof(int));
			serInfo.SetValue(FromElementColumn, this, fromRow, typeof(int));
			serInfo.SetValue(OdbDataProvider.OrderByPrefix, this, orderBy != null ? orderBy : String.Empty, typeof(string));
			if (group != null)
				serInfo.SetValue(GroupColumn, this, group, typeof(string));
			nn_SaveQueryData(serInfo);
			table.Rows.Add(serInfo.GetResult());

			DataSet result = prov.ExecQuery(query);
			if (!result.Tables.Contains(GroupSerialize.RootTable))
				AddRoots(result);
			GroupLoader loader = new GroupLoader(prov, Cache, this);
			loader.Load(result);

			RaiseListChangedEvents = false;
			try
			{
				ClearItems();
				object item;
				for (int i = 0; (item = loader.GetRoot(ItemRoot + i.ToString())) != null; i++)
				{
					if (item is T)
						Add((T)item);
				}
			}
			finally
			{
				RaiseListChangedEvents = true;
			}
			ResetBindings();
		}

		/// <summary>
		/// Numbers the result rows and lists them as roots item_0, item_1, ... in the order the
		/// provider returned them, so that the loader hands them back in that order.
		/// </summary>
		private static void AddRoots(DataSet result)
		{
			DataTable roots = new DataTable(GroupSerialize.RootTable);
			roots.Columns.Add("$id", typeof(long));
			roots.Columns.Add("$root", typeof(string));
			roots.Columns.Add("$index", typeof(int));
			roots.Columns.Add("$type", typeof(string));
			long id = 0;
			foreach (DataTable dt in result.Tables)
			{
				DataColumn idColumn = dt.Columns.Contains("$id") ? dt.Columns["$id"] : dt.Columns.Add("$id", typeof(long));
				foreach (DataRow row in dt.Rows)
				{
					bool unchanged = row.RowState == DataRowState.Unchanged;
					row[idColumn] = ++id;
					if (unchanged)
						row.AcceptChanges();
					roots.Rows.Add(id, ItemRoot + (id - 1).ToString(), 0, DBNull.Value);
				}
			}
			result.Tables.Add(roots);
		}

		/// <summary>
		/// Saves the parameters of the query; generated queries add their conditions.
		/// </summary>
		protected virtual void nn_SaveQueryData(OdbQuerySerialization serInfo)
		{
		}

		#region IOdbQuery Members

		public void GetQueryData(OdbSerializationSave serInfo, OdbDataProvider provider)
		{
			this.provider = provider;
		}

		public void AddLoadedClass(IOdbClass cl)
		{
			if (cl is T)
				Add((T)(object)cl);
		}

		#endregion

		#region List helpers

		public void AddRange(IEnumerable items)
		{
			foreach (T item in items)
				Add(item);
		}

		public void ForEach(Action<T> action)
		{
			foreach (T item in this)
				action(item);
		}

		/// <summary>
		/// Keeps only the items the filter accepts.
		/// </summary>
		public void Filter(Predicate<T> filter)
		{
			for (int i = Count - 1; i >= 0; i--)
			{
				if (!filter(this[i]))
					RemoveAt(i);
			}
		}

		public T[] ToArray()
		{
			T[] result = new T[Count];
			CopyTo(result, 0);
			return result;
		}

		public void Sort(string propertyName, ListSortDirection dir)
		{
			FieldValueAttribute fvtype = FieldValueAttribute.GetValueType(typeof(T), propertyName);
			if (fvtype == null)
				throw new FendatoException("errSortProperty", errSortProperty, propertyName);
			IComparer comparer = fvtype.Comparer;
			Sort(delegate(T x, T y) { return comparer.Compare(x, y); }, dir);
		}

		public void Sort(Comparison<T> comparison, ListSortDirection dir)
		{
			List<T> list = new List<T>(this);
			list.Sort(comparison);
			if (dir == ListSortDirection.Descending)
				list.Reverse();
			for (int i = 0; i < list.Count; i++)
				SetItem(i, list[i]);
		}

		#endregion

		#region ITypedList Members

		public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
		{
			return TGetItemProperties(typeof(T), null, listAccessors);
		}

		public string GetListName(PropertyDescriptor[] listAccessors)
		{
			return TGetListName(typeof(T), listAccessors);
		}

		/// <summary>
		/// The bindable properties of the item type, or of the type a list accessor leads to
		/// (the item type of a relation, or the class of a link).
		/// </summary>
		public static PropertyDescriptorCollection TGetItemProperties(Type itemType, IBindingSupport bs, PropertyDescriptor[] listAccessors)
		{
			Type type = ItemType(itemType, listAccessors);
			PropertyDescriptorCollection pdc = new PropertyDescriptorCollection(null);
			foreach (FieldValueAttribute fva in FieldValueAttribute.GetValueTypes(type))
				fva.GetBindablePropertyDescriptors(bs, pdc);
			return pdc;
		}

		public static string TGetListName(Type itemType, PropertyDescriptor[] listAccessors)
		{
			return ItemType(itemType, listAccessors).Name;
		}

		private static Type ItemType(Type itemType, PropertyDescriptor[] listAccessors)
		{
			if (listAccessors == null || listAccessors.Length == 0)
				return itemType;
			Type t = listAccessors[listAccessors.Length - 1].PropertyType;
			return OdbClassManager.IsTypedList(t) ? OdbClassManager.QueryType(t) : t;
		}

		#endregion
	}
}
