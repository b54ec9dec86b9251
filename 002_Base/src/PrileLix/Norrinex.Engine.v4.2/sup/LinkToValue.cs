/*
 * Holds the lazily resolved target object of a link, together with a flag that records whether
 * resolution has already happened. Resolve looks in the owner's cache first and then falls back to
 * a primary-key query. ResolveFromCache only looks in the cache and is skipped when the cache has
 * not changed since its last try. Value throws until one of the resolve paths, or a direct
 * assignment, has set the flag, and Unresolve clears it again so the next read resolves anew.
 */
using Norrinex.ORMapper.Exceptions;
using Norrinex.ORMapper.Base.FieldValueTypes;

namespace Norrinex.ORMapper.Base
{
    /// <summary>
    /// A struct: the generated code calls its methods on the owner's field directly, so state
    /// changes land in that field rather than in a copy.
    /// </summary>
    public struct LinkToValue<P>
      where P: IOdbClass
    {
        [Translatable] private const string errUnresolved = "The parent has not been retrieved yet";
        private P parent;
        /// <summary>
        /// True once parent holds the final answer, which may be null; all resolve calls return
        /// early while it is set.
        /// </summary>
        private bool fResolved;
        /// <summary>
        /// The cache's CacheUpdateCount as of the last cache-only lookup that did not find the
        /// target.
        /// </summary>
        private long cacheVersion;

        public void ResolveNull()
        {
            parent = default(P);
            fResolved = true;
        }

        /// <summary>
        /// Tries in order: a null key gives a null parent, then a lookup in the owner's cache, then
        /// a query by primary key. The query's result is used only when it returns exactly one row.
        /// In every case except a missing cache the link ends up resolved, even when no row is
        /// found and parent stays null.
        /// </summary>
        public void Resolve(ObKey key, IOdbView fromClass)
        {
            if (fResolved)
                return;
            if (key.KeyIsNull)
            {
                parent = default(P);
                fResolved = true;
                return;
            }
            if (fromClass.Cache == null)
                throw new SequenceException(FV_Errors.errLinkCache);
            parent = (P)(object)fromClass.Cache.GetByPrimaryKey(key);
            if (parent != null)
            {
                fResolved = true;
                return;
            }
            PrimeryKeyQuery pq = new PrimeryKeyQuery(typeof(P), fromClass.Provider, fromClass.Cache);
            pq.AddPk(key.Keys());
            if (pq.LoadPKQuery() == 1)
                parent = (P)(object)pq[0];
            fResolved = true;
        }

        /// <summary>
        /// Returns true once the link is resolved, including resolution to null. It returns false
        /// when the cache misses, and also when the cache's update count equals the last one seen,
        /// which avoids repeating a lookup that failed against an unchanged cache.
        /// </summary>
        public bool ResolveFromCache(ObKey key, IOdbView fromClass)
        {
            if (fResolved)
                return true;
            if (key.KeyIsNull)
            {
                parent = default(P);
                fResolved = true;
                return true;
            }
            if (fromClass.Cache == null)
                throw new SequenceException(FV_Errors.errLinkCache);
            if (cacheVersion == fromClass.Cache.CacheUpdateCount)
                return false;
            cacheVersion = fromClass.Cache.CacheUpdateCount;
            parent = (P)(object)fromClass.Cache.GetByPrimaryKey(key);
            if (parent != null)
            {
                fResolved = true;
                return true;
            }
            return false;
        }

        public bool NeedResolve
        {
            get { return !fResolved; }
        }

        public bool Resolved
        {
            get { return fResolved; }
        }

        public bool IsNotNull
        {
            get { return parent != null; }
        }

        /// <summary>
        /// Reading before resolution throws. Setting a value marks the link resolved without any
        /// lookup.
        /// </summary>
        public P Value
        {
            get 
            {
                if (!fResolved)
                    throw new FendatoException("errUnresolved", errUnresolved);
                return parent;
            }
            set
            {
                parent = value;
                fResolved = true;
            }
        }

        public void Unresolve()
        {
            parent = default(P);
            fResolved = false;
        }
    }
}
