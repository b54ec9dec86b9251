using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using Norrinex.ORMapper.Collection;


namespace Norrinex.ORMapper.Base
{
	public class ObThreadSafeDataCache: ObDataCache
	{
 		/// <summary>
		/// Located the collection of loaded classes that has a foreign key. 
		/// </summary>
        public override Collection<IOdbClass> GetByForeignKey(ObKey foreignKey)
        {
            lock (this)
            {
                return base.GetByForeignKey(foreignKey);
            }
        }

        public override IOdbClass GetByPrimaryKey(ObKey key)
        {
            lock (this)
            {
                return base.GetByPrimaryKey(key);
            }
        }


        public override void Sync()
        {
            lock(this)
            {
                base.Sync();
            }
        }

		/// <summary>
		/// Sync a list of objects. This function is called by sync() without arguments, but can be 
		/// called directly if a list of cached objects is known (NCollectionView can do this efficiently
		/// when refreshing)
		/// </summary>
        public override void Sync(IEnumerable<IOdbClass> dbObjects)
        {
            lock (this)
            {
                base.Sync(dbObjects);
            }
        }
        
        public override List<IOdbClass> CacheContent
        {
            get
            {
                lock (this)
                {
                    return base.CacheContent;
                }
            }
        }

        internal override IOdbClass AddToCache(IOdbClass cl)
        {
            lock (this)
            {
                return base.AddToCache(cl);
            }
        }

        internal override void RefreshKey(long objID, ObKey foreignKey)
        {
            lock (this)
            {
                base.RefreshKey(objID, foreignKey);
            }
        }

        internal override void RefreshKey(ObKey pk, ObKey foreignKey)
        {
            lock (this)
            {
                base.RefreshKey(pk, foreignKey);
            }
        }

        internal override void RemoveClass(IOdbClass cl)
        {
            lock (this)
            {
                base.RemoveClass(cl);
            }
        }

        internal override void UpdateCount()
        {
            lock (this)
            {
                base.UpdateCount();
            }
        }

        internal override IOdbClass GetObject(long objID)
        {
            lock (this)
            {
                return base.GetObject(objID);
            }
        }
	}
}
