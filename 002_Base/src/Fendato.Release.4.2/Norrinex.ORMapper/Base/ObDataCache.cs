using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using Norrinex.ORMapper.Collection;
using System.Data;

namespace Norrinex.ORMapper.Base
{
	public class ObDataCache
	{
		#region Resource
		[Translatable]
		private const string errMerge = "Default cache merge can't decide which version of object to keep."+
			"Both versions of objects belong to a transaction. Provide a custom MergeHandler";
		[Translatable]
		private const string errVersionType = "Version field must be int32 or int64, not {0}";
		[Translatable]
		private const string errModifiedType = "Modified field must be datetime not {0}";
		#endregion Resource

		// All objects and their pkeys
		Map<long, WeakReference> objects;
		Map<ObKey, long> primaryKeys;
		// Pointer from foreign key to all classes
		Map<ObKey, Set<long>> foreignKeys;

		// Datacache pr thread, if any
		[ThreadStatic]
		static ObDataCache currentCache;
		// Unique running ID to use as key into objects map
		long objID;

		// Update count that can be used to gauge whether a object list can be used
		// as a cache
		long cacheUpdateCount;

		public ObDataCache()
		{
			objects = new Map<long, WeakReference>();
			primaryKeys = new Map<ObKey, long>();
			foreignKeys = new Map<ObKey, Set<long>>();
			cacheUpdateCount = 1;
		}

		/// <summary>
		/// Called from OdbClass. Will add the class to the data cache. If
		/// the primary key already exists, the merge handler is invoked.
		/// </summary>
		/// <param name="cl"></param>
		/// <returns>The cached object</returns>
		internal virtual IOdbClass AddToCache(IOdbClass cl)
		{
			IOdbClass existing = GetByPrimaryKey(cl.GetPrimaryKey());

			ObKey p;
			long id;
			int i;

			if (existing != null)
			{
				if (MergeHandler(existing, cl) == CacheMergeModes.KeepNew)
				{
					if (existing.CurrentTransaction != null)
						existing.CurrentTransaction.Leave(existing);
					// Copy data from new to old, because many references might exist 
					// to the existing object
					CopyTo(cl, existing);

					id = primaryKeys.Lookup(existing.GetPrimaryKey());
					i = 0;
					while ((p = existing.GetForeignKey(i)) != null)
					{
						RefreshKey(id, p);
						i++;
					}
				}
				return existing;
			}

			id = ++objID;
			objects.SetAt(id, new WeakReference(cl));
			primaryKeys.SetAt(cl.GetPrimaryKey(), id);
			i = 0;
			while ((p = cl.GetForeignKey(i)) != null)
			{
				RefreshKey(id, p);
				i++;
			}
			return cl;
		}

		internal virtual void RemoveClass(IOdbClass cl)
		{
			long id = primaryKeys.Lookup(cl.GetPrimaryKey());
			if (id == 0)
				return;
			primaryKeys.RemoveKey(cl.GetPrimaryKey());
			objects.RemoveKey(id);
			cacheUpdateCount++;
		}

		internal long CacheUpdateCount
		{
			get
			{
				return cacheUpdateCount;
			}
		}

		/// <summary>
		/// Locate a loaded object given its primary key.
		/// </summary>
		public virtual IOdbClass GetByPrimaryKey(ObKey key)
		{
			long objID = primaryKeys.Lookup(key);
			if (objID == 0)
				return null;
			return GetObject(objID);
		}
		/// <summary>
		/// Located the collection of loaded classes that has a foreign key. 
		/// </summary>
		public virtual Collection<IOdbClass> GetByForeignKey(ObKey foreignKey)
		{
			Set<long> objectIDs = foreignKeys.Lookup(foreignKey);
			Collection<IOdbClass> result = new Collection<IOdbClass>();
			if (objectIDs == null)
				return result;
			IOdbClass cl;
			foreach (long objID in objectIDs)
			{
				cl = GetObject(objID);
				if (cl == null)
					objectIDs.Remove(objID);
				else if (cl.CurrentState != OdbObjectStates.Deleted && cl.CurrentState != OdbObjectStates.Created &&
					cl.GetForeignKey(foreignKey.GetType()) == foreignKey)
					result.Add(cl);
			}
			return result;
		}
		// The datacache instance for this thread
		public static ObDataCache Current
		{
			get
			{
				if (currentCache == null)
					currentCache = new ObDataCache();
				return currentCache;
			}
			set
			{
				currentCache = value;
			}
		}
		/// <summary>
		/// Ask the object cache to update itself with the current objects in the
		/// database.
		/// </summary>
		public virtual void Sync()
		{
			List<IOdbClass> list = new List<IOdbClass>();
			IOdbClass cl;
			foreach (WeakReference ob in objects)
			{
				if (ob.IsAlive)
				{
					cl = ob.Target as IOdbClass;
					if (cl != null && cl.Provider != null && cl.CurrentState == OdbObjectStates.Loaded)
					{
						list.Add(cl);
					}
				}
			}
			this.Sync(list);
		}

		/// <summary>
		/// Sync a list of objects. This function is called by sync() without arguments, but can be 
		/// called directly if a list of cached objects is known (NCollectionView can do this efficiently
		/// when refreshing)
		/// </summary>
		public void Sync(params IOdbClass[] objectsToSync)
		{
			Sync((IEnumerable<IOdbClass>)objectsToSync);
		}

		/// <summary>
		/// Sync a list of objects. This function is called by sync() without arguments, but can be 
		/// called directly if a list of cached objects is known (NCollectionView can do this efficiently
		/// when refreshing)
		/// </summary>
		public virtual void Sync(IEnumerable<IOdbClass> dbObjects)
		{
			// Create a group serialize for each provider
			Map<OdbDataProvider,GroupSerialize> map = new Map<OdbDataProvider, GroupSerialize>();
			Set<ObKey> syncedKeys = new Set<ObKey>();
			GroupSerialize gr;

			foreach (IOdbClass cl in dbObjects)
			{
				gr = map.Lookup(cl.Provider);
				if (gr == null)
				{
					gr = new GroupSerialize();
					map.SetAt(cl.Provider, gr);
				}
				gr.Add(cl);
				// Collect keys of objects actually loaded
				syncedKeys.Add(cl.GetPrimaryKey());
			}

			for (int i = 0; i < map.Count; i++)
			{
				GroupLoader load = new GroupLoader(map.GetKey(i), this, null);
				load.Load(map.GetKey(i).QueryByPrimaryKey(map[i].Data));
				foreach (IOdbClass obj in load)
				{
					// This object is loaded from database - must still exist
					syncedKeys.Remove(obj.GetPrimaryKey());
				}
			}
			// Objects still left in syncedKeys was not found in database and 
			// are possibly deleted. Signal this to caller since objects cannot be
			// returned, but cache can be updated
			IOdbClass objToChange;
			foreach (ObKey pkey in syncedKeys)
			{
				objToChange = GetByPrimaryKey(pkey);
				if (objToChange != null && objToChange.CurrentTransaction == null)
					objToChange.Attach(null, null); 
			}
		}

		public virtual List<IOdbClass> CacheContent
		{
			get
			{
				List<IOdbClass> res = new List<IOdbClass>();
				IOdbClass cl;
				foreach (WeakReference ob in objects)
				{
					if (ob.IsAlive)
					{
						cl = ob.Target as IOdbClass;
						res.Add(cl);
					}
				}
				return res;
			}
		}


		/// <summary>
		/// Return collection of objects that match a predicate
		/// </summary>
		public List<T> SelectList<T>(Predicate<T> filter) where T:class, IOdbClass
		{
			List<T> result = new List<T>();

			foreach (object o in CacheContent)
			{
				T item = o as T;
				if (item != null)
				{
					if (filter == null || filter(item))
						result.Add(item);
				}
			}

			return result;
		}

		/// <summary>
		/// This function is called from change notification to an OdbClass and must be called
		/// by any implementation of a data cache
		/// </summary>
		/// <param name="pk"></param>
		/// <param name="foreignKey"></param>
		internal virtual void RefreshKey(ObKey pk, ObKey foreignKey)
		{
			long id = primaryKeys.Lookup(pk);
			if (id == 0)
				throw new ArgumentException("Class not in cache?", "pk");
			RefreshKey(id, foreignKey);
		}

		// Update cache without a primary key, which not all objects possess
		internal virtual void RefreshKey(long objID, ObKey foreignKey)
		{
			cacheUpdateCount++;
			if (foreignKey.KeyIsNull)
				return;
			Set<long> keys = foreignKeys.Lookup(foreignKey);
			if (keys != null)
			{
				if (!keys.Has(objID))
					keys.Add(objID);
				return;
			}
			keys= new Set<long>();
			keys.Add(objID);
			foreignKeys.SetAt(foreignKey, keys);
		}

		/// <summary>
		/// Update count.
		/// </summary>
		internal virtual void UpdateCount()
		{
			cacheUpdateCount++;
		}

		internal virtual IOdbClass GetObject(long objID)
		{
			WeakReference obj = objects.Lookup(objID);
			if (obj == null)
				return null; // Not in collection
			if (obj.IsAlive)
			{
				IOdbClass oc = (IOdbClass)obj.Target;
				return oc;
			}
			objects.RemoveKey(objID);
			return null;
		}

		public static CacheMergeModes DefaultMerge(IOdbClass currentObject, IOdbClass newObject)
		{
			if (currentObject.CurrentTransaction != null)
			{
				if (newObject.CurrentTransaction != null)
				{
					if (currentObject.CurrentTransaction == newObject.CurrentTransaction)
						return CacheMergeModes.KeepCurrent;
					throw new FendatoException("errMerge", errMerge);
				}
				return CacheMergeModes.KeepCurrent;
			}
			else if (newObject.CurrentTransaction != null)
				return CacheMergeModes.KeepNew;

			OdbClassManager.OdbClassInfo info = OdbClassManager.GetClassInfo(newObject.GetType(), true);

			if (info.VersionProperty != null)
			{
				FieldPropertyDescriptor pd = new FieldPropertyDescriptor(info.VersionProperty);
				object ver1 = pd.GetValue(currentObject);
				object ver2 = pd.GetValue(newObject);
				long v1 = 0;
				long v2 = 0;
				if (ver1 is int)
				{
					v1 = (int)ver1;
					v2 = (int)ver2;
				}
				else if (ver1 is long)
				{
					v1 = (long)ver1;
					v2 = (long)ver2;
				}
				else
					throw new FendatoException("errVersionType", errVersionType, ver1.GetType());
				if (v1 == v2)
				{
					if (newObject.CurrentTransaction == null)
						return CacheMergeModes.KeepCurrent;
					return CacheMergeModes.KeepNew;
				}
				else if (v1 > v2)
					return CacheMergeModes.KeepCurrent;
				return CacheMergeModes.KeepNew;
			}
			else if(info.ModifiedProperty != null)
			{
				FieldPropertyDescriptor pd = new FieldPropertyDescriptor(info.ModifiedProperty);
				object dt1 = pd.GetValue(currentObject);
				object dt2 = pd.GetValue(newObject);
				if (dt1 is DateTime)
				{
					if ((DateTime)dt1 == (DateTime)dt2)
					{
						if (newObject.CurrentTransaction == null)
							return CacheMergeModes.KeepCurrent;
						return CacheMergeModes.KeepNew;
					}
					if ((DateTime)dt1 < (DateTime)dt2)
						return CacheMergeModes.KeepNew;
					return CacheMergeModes.KeepCurrent;
				}
				throw new FendatoException("errModifiedType", errModifiedType, dt1.GetType());
			}
			return CacheMergeModes.KeepNew;
		}

		public static CacheMergeDelegate MergeHandler = new CacheMergeDelegate(DefaultMerge);

		// Copy data from one object to another
		static void CopyTo(IOdbClass fromObject, IOdbClass toObject)
		{
			DataSet ds = new DataSet();
			OdbSerializationSaveSingle saver = new OdbSerializationSaveSingle(ds, 0, false);
			fromObject.SaveDSData(saver);
			OdbSerializationCopyLoad loader = new OdbSerializationCopyLoad(saver.GetResult(), fromObject);
			toObject.LoadDSData(loader);
		}
	}
}
