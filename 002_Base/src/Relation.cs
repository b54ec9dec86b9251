/*
 * A bindable list of child objects of type T that belong to one parent object through a link
 * property and a foreign key. It loads once from the parent's provider with a ForeignKeyQuery.
 * Each later Refresh reconciles the contents with the parent cache's entries for the same key, and
 * skips the work when the cache update counter has not changed. Sorting goes through BindingList
 * overrides that reorder items in place and remember the sort property, so added items trigger a
 * re-sort. CheckDelete enforces the link constraint when a referenced object is deleted.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using Norrinex.ORMapper.Base.Generator;
using Norrinex.ORMapper.WebBinding;
using System.Collections;
using System.Collections.Generic;
using Norrinex.ORMapper.Collection;

namespace Norrinex.ORMapper.Base
{
    public class Relation<T> : BindingList<T>, ITypedList where T : IOdbClass
	{
    [Translatable] private const string errParentState = "The parent object must be joined to a data provider before the relation is accessed.";
    [Translatable] private const string errSortProperty = "The class has no property {0} suitable for sorting";

		#region Public Methods
		// Attributes
		private bool autoRefresh;
	    /// <summary>
	    /// Query results that are not of type T are kept here instead of in the list; stays null
	    /// until Load gets past its state check.
	    /// </summary>
	    private List<IOdbView> groupedObjects;
        
        private PropertyDescriptor sortProperty;
        private ListSortDirection sortDirection;


		// Query fields
		IOdbClass parent;
		OdbDataProvider provider;
		string linkProperty;
		IBindingSupport bs;
		bool fLoaded;
   		/// <summary>
   		/// The parent's key, used both for the ForeignKeyQuery and the cache lookup; DoAutoRefresh,
   		/// Refresh(ObKey) or LoadRelation2 must set it before Refresh.
   		/// </summary>
   		ObKey foreignKey;
		/// <summary>
		/// The parent cache's CacheUpdateCount as of the last reconciliation; it starts at zero.
		/// </summary>
		long cacheUpdateCount;


		/// <summary>
		/// New relations start with AutoRefresh on. Passing fLoaded as true skips the initial
		/// provider load, so only cache reconciliation happens.
		/// </summary>
		protected Relation(IOdbClass parent, string linkProperty, bool fLoaded)
		{
			this.parent = parent;
			this.linkProperty = linkProperty;
			this.fLoaded = fLoaded;
			this.autoRefresh = true;
		}
	
		/// <summary>
		/// The key is always stored; with AutoRefresh off, it is used only at the next explicit
		/// Refresh.
		/// </summary>
		public void DoAutoRefresh(ObKey foreignKey)
		{
			this.foreignKey = foreignKey;
			if(this.autoRefresh)
			{
				Refresh();
			}
        }

		/// <summary>
		/// Does nothing while the parent has no provider or cache. Otherwise it snapshots the
		/// current items into a set. Each cache item already present is struck from the snapshot,
		/// and each missing one is added; whatever is left in the snapshot is no longer cached and
		/// is removed. Example: list {A,B}, cache {B,C}: B is struck, C is added, A is removed,
		/// giving {B,C} and newCount 1.
		/// </summary>
		public virtual void Refresh()
		{
			if(this.parent.Provider == null || this.parent.Cache == null)
			{
				return;
			}
			int count = 0;
			if(!fLoaded)
			{
				count ++;
				Load();
				// Set even when Load returned early because the parent was neither Loaded nor
				// Modified, so the provider query is not tried again on later calls.
				fLoaded = true;
			}
			if(this.cacheUpdateCount == this.parent.Cache.CacheUpdateCount)
			{
				return;
			}

			ICollection cacheData = parent.Cache.GetByForeignKey(foreignKey);
			int newCount = 0;
    		Set<T> thisData = new Set<T>();
    		foreach(T obj in this)
    		{
    			thisData.Add(obj);
    		}
			foreach(IOdbClass item in cacheData)
			{
    			// The cast throws InvalidCastException if the cache returns an object that is not
    			// a T.
    			T tItem = (T) item;
    			if(thisData.Has(tItem))
    			{
    				thisData.Remove(tItem);
    				continue;
    			}	

				this.Add(tItem);
				newCount ++;
			}

    		foreach(T obj in thisData)
    		{
    			this.Remove(obj);
    		}
			cacheUpdateCount = parent.Cache.CacheUpdateCount;
			// Only additions trigger a re-sort, using the property and direction stored by
			// ApplySortCore; removals leave the remaining order intact.
			if(newCount > 0 && this.sortProperty != null)
			{
				this.Sort(this.sortProperty.Name, this.sortDirection);
			}
		}
		
		/// <summary>
		/// Called by QueryClone.nn_DeleteObj for each class with that contains a relation to the deleted object.
		/// </summary>
		public void CheckDelete(ObKey foreignKey, string childLinkName)
		{
            if (this.Parent == null) return; // No relation then...
			// The child link is looked up on T; a reference without a LinkToAttribute needs no
			// constraint check.
			LinkToAttribute lta = (LinkToAttribute) FieldValueAttribute.GetValueType(typeof(T), childLinkName);
		
			if(lta == null)
			{
				//this reference is not a link..
				return;
			}
			// No constraint, or AutoCascade, needs no action here.
			if(lta.Constraint == 0 || lta.Constraint == ConstraintModes.AutoCascade)
			{
				return;
			}
			// Reloads the children for the deleted object's key so that Count reflects them.
			// Restrict then throws if any exist; any other constraint deletes each child through
			// the parent's current transaction.
			this.Refresh(foreignKey);
			if(this.Count > 0)
			{
				if(lta.Constraint ==  ConstraintModes.Restrict)
				{
					// Restrict
					throw new Norrinex.ORMapper.Base.Exceptions.ConstraintException(NNError2.errDeleteContrains);
				}
				else
				{
					// Cascade
					IOdbClass item;
					// Iterates a copy, so the loop is not disturbed if a deletion changes this
					// list.
					foreach(T child in this.ToArray())
					{
						item = (IOdbClass) child;
						parent.CurrentTransaction.Delete(item);
					}
				}
			}
		}

		public void Refresh(ObKey foreignKey)
		{
			this.foreignKey = foreignKey;
			Refresh();
		}
	
		/// <summary>
		/// Runs only when the parent is Loaded or Modified; otherwise the list stays empty. Results
		/// of type T join the list, and anything else goes to groupedObjects.
		/// </summary>
		protected virtual void Load()
		{
			if(parent.CurrentState != OdbObjectStates.Loaded && parent.CurrentState != OdbObjectStates.Modified)
			{
				return;
			}
			this.groupedObjects = new List<IOdbView>();
			ForeignKeyQuery q = new ForeignKeyQuery(typeof(T), this.linkProperty, parent.Provider, parent.Cache);
			q.AddFk(foreignKey.Keys());
			q.LoadFKQuery();
            foreach(IOdbView o in q)
			{
				if(o is T)
				{
					this.Add((T)o);
				}
				else
				{
					this.groupedObjects.Add(o);
				}
			}
		}

		public bool Loaded
		{
			get
			{
				return this.fLoaded;
			}
			set
			{
				this.fLoaded = value;
			}
		}

		public bool AutoRefresh
		{
			get
			{
				return this.autoRefresh;
			}
			set
			{
				this.autoRefresh = value;
			}
		}


		#endregion


		#region Query Methods
		/// <summary>
		/// Only stores the provider; serInfo is not read. This stored value is what Provider
		/// returns, and it is separate from parent.Provider, which Load and Refresh use.
		/// </summary>
		public void GetQueryData(OdbSerializationSave serInfo, OdbDataProvider provider)
		{
			this.provider = provider;	
		}

		#endregion


		public OdbDataProvider Provider
		{
			get{return provider;}
		}

		public IOdbClass Parent
		{
			get
			{
				return parent;
			}
		}
        #region Sorting & searching


        /// <summary>
        /// Alternating ICollection.SetItem and IList.Add we have to determain ascending and descending sorting.
        /// </summary>
        /// <param name="comparer"></param>
        /// <param name="dir"></param>
        public void Sort(IComparer comparer, ListSortDirection dir)
        {
            // Copies the items, sorts them ascending, and writes them back with SetItem. For
            // Descending, item i goes to Count-1-i: sorted [a,b,c] becomes [c,b,a]. Each SetItem
            // raises a BindingList change notification.
            ArrayList list = new ArrayList();
            list.AddRange(this);
            list.Sort(comparer);
            for (int i = 0; i < list.Count; i++)
            {
                if (dir == ListSortDirection.Descending)
                {
                    this.SetItem(list.Count - i - 1, (T)list[i]);
                }
                else
                {
                    this.SetItem(i, (T)list[i]);
                }
            }
        }

        /// <summary>
        /// Same write-back as the IComparer overload; the ascending order comes from
        /// AsOrderedArray.
        /// </summary>
        public void Sort(Comparison<T> comparer, ListSortDirection dir)
        {
            List<T> list = this.AsOrderedArray(comparer, ListSortDirection.Ascending);
            for (int i = 0; i < list.Count; i++)
            {
                if (dir == ListSortDirection.Descending)
                {
                    this.SetItem(list.Count - i - 1, (T)list[i]);
                }
                else
                {
                    this.SetItem(i, (T)list[i]);
                }
            }
        }

		/// <summary>
		/// Resolves the class from the relation's own runtime type through
		/// OdbClassManager.QueryType, not from typeof(T). Throws ArgumentException when the type
		/// cannot be resolved or the property has no field attribute. ApplySortCore sorts through
		/// here.
		/// </summary>
		public void Sort(string propertyName, ListSortDirection dir)
		{
			Type type = OdbClassManager.QueryType(this.GetType());
			if (type == null)
			{
				throw new ArgumentException("Not a strongly typed query");
			}
			FieldValueAttribute fvtype = FieldValueAttribute.GetValueType(type, propertyName);
			if (fvtype == null) throw new ArgumentException("Invalid property name", "propertyName");
            this.Sort(fvtype.Comparer, dir);
		}


        /// <summary>
        /// Looks the property up on T and throws FendatoException with errSortProperty formatted
        /// with the property name when it is unknown.
        /// </summary>
        public T[] AsOrderedArray(string propertyName, ListSortDirection dir)
        {
            FieldValueAttribute fvtype = FieldValueAttribute.GetValueType(typeof(T), propertyName);
            if (fvtype == null)
            {
                throw new FendatoException("errSortProperty", errSortProperty, propertyName);
            }
            return this.AsOrderedArray(fvtype.Comparer, dir);
        }
        
        /// <summary>
        /// Returns a new array and leaves the list order unchanged; Descending is the ascending
        /// sort reversed.
        /// </summary>
        public T[] AsOrderedArray(IComparer comp, ListSortDirection dir)
        {
            ArrayList list = new ArrayList();
            foreach (T item in this) list.Add(item);
            list.Sort(comp);
            if (dir == ListSortDirection.Descending) list.Reverse();
            return (T[])list.ToArray(typeof(T));
        }

        public List<T> AsOrderedArray(Comparison<T> comparison, ListSortDirection dir)
        {
            List<T> list = new List<T>();
            foreach (T item in this) list.Add(item);
            list.Sort(comparison);
            if (dir == ListSortDirection.Descending) list.Reverse();
            return list;
        }
        #endregion Sorting & searching

        /// <summary>
        /// A null filter keeps every item; results follow the list's current order.
        /// </summary>
        public List<S> SelectList<S>(Selector<S, T> selector, Predicate<T> filter)
        {
            List<S> result = new List<S>();
            foreach(T obj in this)
            {
                if (filter != null && !filter(obj)) continue;
                result.Add(selector(obj));
            }
            return result;
        }

        public void ForEach(Action<T> action)
        {
            foreach(T obj in this) action(obj);
        }
        
        /// <summary>
        /// Appends matches to target without clearing it first.
        /// </summary>
        public void Filter(Predicate<T> filter, IList<T> target)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (filter(this[i])) target.Add(this[i]);
            }
        }

        public T[] ToArray()
        {
            List<T> list = new List<T>();
            foreach (T obj in this) list.Add(obj);
            return list.ToArray();
        }

        [Browsable(false)]
        public List<IOdbView> GroupedObjects
        {
            get { return this.groupedObjects; }
        }

        #region BindingList overrides
        /// <summary>
        /// Stores the property and direction before sorting, so Refresh can reapply them after
        /// adding items.
        /// </summary>
        protected override void ApplySortCore(PropertyDescriptor property, ListSortDirection direction)
        {
            this.sortProperty = property;
            this.sortDirection = direction;
            this.Sort(sortProperty.Name, direction);
        }

        /// <summary>
        /// Only forgets the sort property; the current item order is kept.
        /// </summary>
        protected override void RemoveSortCore()
        {
            this.sortProperty = null;
        }


        protected override bool SupportsSearchingCore
        {
            get { return false; }
        }

        protected override bool SupportsSortingCore
        {
            get { return true; }
        }


        protected override bool IsSortedCore
        {
            get
            {
                return this.sortProperty != null;
            }
        }

        protected override PropertyDescriptor SortPropertyCore
        {
            get
            {
                return this.sortProperty;
            }
        }
        #endregion BindingList overrides

        #region ITypedList Members

        /// <summary>
        /// Item properties describe T itself, whatever list accessors are passed.
        /// </summary>
        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            return QueryBase<T>.TGetItemProperties(typeof(T), this.bs, listAccessors);
        }

        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            return QueryBase<T>.TGetListName(typeof(T), listAccessors);
        }

        #endregion

		/// <summary>
		/// Obsolete XG+ Serialization loader
		/// </summary>
		/// <param name="serInfo"></param>
		/// <param name="groups"></param>
		/// <returns></returns>
        [Obsolete("Regenerate dbclass (save file or use \"Run Custom Tool\" command..")]
		public static bool LoadRelation(OdbSerializationLoad serInfo, string groups) 
        { 
            // Returns true only when the loader, its group name and groups are all present and the
            // loader's group is among groups.
            if (serInfo.Loader == null || serInfo.Loader.GroupName == null || groups == null) return false;
            GroupList groupList = new GroupList(); groupList.Groups = groups;
            if (!groupList.HasGroup(serInfo.Loader.GroupName)) return false;
            return true;
		}		

		/// <summary>
		/// Does nothing when the loader's group is not among groups. Otherwise it stores the key
		/// and marks the relation loaded, so Refresh skips the provider query and fills the list
		/// from the parent's cache.
		/// </summary>
		public void LoadRelation2(GroupLoader loader, ObKey foreignKey, string groups) 
        { 
            if (loader.GroupName == null || groups == null) return;
            GroupList groupList = new GroupList(); groupList.Groups = groups;
            if (!groupList.HasGroup(loader.GroupName)) return;
            this.foreignKey = foreignKey;
            this.fLoaded = true;
            this.Refresh();
		}

	}
}
