/*
 * Tracks a set of mapped objects, keyed by primary key, that are edited together, and either
 * writes them to their data providers or returns them to their cached state. Join adds an object
 * and fires BeginTransaction for the first one. Commit groups members by provider, sends each
 * group in one Update call, makes every member leave, then loads the returned data back into the
 * cache. Rollback and Dispose go through cleanup, which makes every member leave and fires the
 * rollback events; Rollback then resyncs modified or deleted objects from the cache. Member
 * objects raise state and property events back through the Fire methods.
 */
namespace Norrinex.ORMapper.Base
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Data;
    using Norrinex.ORMapper.Odb;
    using Norrinex.ORMapper.Collection;

    /// <summary>
    /// Implementing IComponent gives it a Site and a Disposed event, and enumerating it yields the
    /// member objects.
    /// </summary>
    [Serializable]
    public class Transaction: IComponent,  IEnumerable<IOdbClass>
    {
        public Transaction()
        {
            members = new Map<ObKey, IOdbClass>();
        }
        /// <summary>
        /// The finalizer calls cleanup(false). Members still leave, and BeginRollback fires if any
        /// remain, but EndRollback does not; the map is then dropped.
        /// </summary>
        ~Transaction()
        {
            cleanup(false);
            members = null;
        }
        /// <summary>
        /// Makes every member leave and fires the rollback events before Disposed. The map is then
        /// set to null, so Count, Join and the other members throw on a disposed transaction. The
        /// finalizer is suppressed because cleanup has already run.
        /// </summary>
        public virtual void Dispose()
        {
            cleanup(true);
            if (Disposed != null)
                Disposed(this, EventArgs.Empty);
            members = null;
            System.GC.SuppressFinalize(this);
        }
        [Browsable(false)]
        public int Count
        {
            get
            {
                return members.GetSize();
            }
        }
        [Browsable(false)]
        public bool IsActive
        {
            get
            {
                // True once at least one object has joined. Commit(true) and a Rollback with
                // members both reset it to false by replacing the map.
                return members.GetSize() > 0;
            }
        }
        [Obsolete("Method has been renamed to Rollback")]
        public void UndoAll()
        {
            Rollback();
        }
        /// <summary>
        /// Members whose cache is set and whose state is Modified or Deleted are collected before
        /// cleanup, because cleanup makes them leave and replaces the map. With three members, two
        /// modified and one in another state, only the two modified ones are passed to Sync.
        /// </summary>
        public void Rollback()
        {
            List<IOdbClass> l = new List<IOdbClass>();
            ObDataCache cache = null;
            foreach (IOdbClass o in members)
            {
                if (o != null && o.Cache != null)
                {
                    if (o.CurrentState==OdbObjectStates.Modified || o.CurrentState==OdbObjectStates.Deleted)
                    {
                        cache = o.Cache;
                        l.Add(o);
                    }
                }
            }
            cleanup(true);

            // cache is non-null here because it is assigned whenever an object is added to l, so
            // it holds the cache of the last matching object.
            if (l.Count > 0)
                cache.Sync(l);
        }
        /// <summary>
        /// Returns false and changes nothing for null or for an object whose primary key is already
        /// present, so joining twice has no further effect.
        /// </summary>
        public bool Join(IOdbClass mem)
        {
            if (mem==null)
                return false;
            if (members.Lookup(mem.GetPrimaryKey())!=null)
                return false;
            // BeginTransaction fires while the map is still empty, before the first object is told
            // to join.
            if (members.Count == 0)
            {
                OnBeginTransaction();
            }
            // The object is told about the transaction before it is stored under its key;
            // TransactionChanged then reports the join.
            mem.Join(this);
            members.SetAt(mem.GetPrimaryKey(), mem);
            OnTransactionChanged(mem, true);
            return true;
        }
        public void Create(IOdbClass mem)
        {
            OdbClass.Create(mem, this);
        }
        public void Create(IOdbClass mem, OdbDataProvider provider)
        {
            mem.Create(this, provider, ObDataCache.Current);
        }
        /// <summary>
        /// The result of Join is ignored, so an object that is already a member is deleted in place
        /// within this transaction.
        /// </summary>
        public void Delete(IOdbClass mem)
        {
            Join(mem);
            mem.Delete();
        }
        /// <summary>
        /// Mirrors Join. The key is removed before the object is told to leave with true, and
        /// TransactionChanged then reports false. Null or unknown objects return false.
        /// </summary>
        public bool Leave(IOdbClass mem)
        {
            if (mem==null || members.Lookup(mem.GetPrimaryKey())==null)
                return false;
            members.RemoveKey(mem.GetPrimaryKey());
            mem.Leave(this,true);
            OnTransactionChanged(mem, false);
            return true;
        }
        /// <summary>
        /// Unlike Join and Leave, this method does not check for null, so a null argument throws
        /// when its primary key is read.
        /// </summary>
        public bool Contains(IOdbClass mem)
        {
            return (members.Lookup(mem.GetPrimaryKey()) != null);
        }
        /// <summary>
        /// Puts an object back into the map without calling its Join or raising BeginTransaction or
        /// TransactionChanged.
        /// </summary>
        internal void Resume(IOdbClass member)
        {
            members.SetAt(member.GetPrimaryKey(), member);
        }
        /// <summary>
        /// Reads by position in the map rather than by key, the same way Commit and cleanup iterate
        /// members.
        /// </summary>
        public IOdbClass this[int index]
        {
            get
            {
                return members[index];
            }
        }
        /// <summary>
        /// Runs in three phases: each member's BeginCommit and grouping by provider, one Update
        /// call per provider, then loading the returned data. Only the first two phases are inside
        /// the try. A failure there raises AbortCommit and rethrows while the members stay joined.
        /// </summary>
        public void Commit(bool fCleanIfSuccess)
        {
            OnBeginCommit();
        
            members.Compress();
            int i=0;
            List<UpdateInfo> updates = new List<UpdateInfo>();
            try
            {
                // Holds one UpdateList per distinct provider. With four members on provider A and
                // one on provider B, two Update calls are made.
                Map<OdbDataProvider, List<IOdbClass>> allUpdates = new Map<OdbDataProvider, List<IOdbClass>>();

                for (i = 0; i < Count; ++i)
                {
                    members[i].BeginCommit();
                    // Lookup yields the stored list cast back to UpdateList, or null for a
                    // provider not seen yet.
                    UpdateList l = allUpdates.Lookup(members[i].Provider) as UpdateList;
                    if (l == null)
                    {
                        l = new UpdateList();
                        l.Provider = members[i].Provider;
                        allUpdates.SetAt(members[i].Provider, l);
                    }
                    l.Add(members[i]);
                }
                // ReadyToCommit fires after every member has run BeginCommit and before any data
                // reaches a provider.
                OnReadyToCommit();
                foreach (UpdateList l in allUpdates)
                {
                    GroupSerialize gs = new GroupSerialize();
                    foreach (IOdbView v in l)
                    {
                        gs.Add(v);
                    }
                    UpdateInfo i2 = new UpdateInfo();
                    i2.Provider = l.Provider;
                    i2.Updates = l.Provider.Update(gs.Data);
                    // Every provider's result is paired with the cache of members[0].
                    i2.Cache = members[0].Cache;
                    updates.Add(i2);
                }
            }
            catch (Exception)
            {
                OnAbortCommit();
                throw;
            }
            // Members leave with false only after all Update calls succeed. The returned data is
            // then loaded through GroupLoader into the recorded cache.
            for (i = 0; i < Count; ++i)
            {
                members[i].Leave(this, false);
            }
            foreach(UpdateInfo i2 in updates)
            {
                GroupLoader gl = new GroupLoader(i2.Provider, i2.Cache,null);
                gl.Load(i2.Updates);
            }
           

            OnEndCommit();
            // When fCleanIfSuccess is false, the same objects are joined again into a fresh map,
            // so the transaction stays active after the commit. No BeginTransaction or
            // TransactionChanged events fire during the re-join. An object whose re-join throws is
            // silently left out.
            if (!fCleanIfSuccess)
            {
                Map<ObKey, IOdbClass> oldMembers = members;
                members = new Map<ObKey,IOdbClass>(oldMembers.GetSize()+1);
                for (i = 0; i < oldMembers.GetSize(); ++i)
                {
                    IOdbClass mem = (IOdbClass)oldMembers[i];
                    try
                    {
                        if (mem != null)
                        {
                            mem.Join(this);
                            members.SetAt(mem.GetPrimaryKey(), mem);
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
                return;
            }
            // By default the map is replaced with an empty one, so Count drops to zero without
            // members being told to leave a second time.
            members = new Map<ObKey, IOdbClass>();
        }
        public void Commit()
        {
            Commit(true);
        }
        protected virtual void OnBeginTransaction()
        {
            if (BeginTransaction!=null)
                BeginTransaction(this, EventArgs.Empty);
        }
        protected virtual void OnBeginCommit()
        {
            if (BeginCommit != null)
                BeginCommit(this, EventArgs.Empty);
        }
        protected virtual void OnReadyToCommit()
        {
            if (ReadyToCommit != null)
                ReadyToCommit(this, EventArgs.Empty);
        }
        protected virtual void OnEndCommit()
        {
            if (EndCommit != null)
                EndCommit(this, EventArgs.Empty);
        }
        protected virtual void OnAbortCommit()
        {
            if (AbortCommit != null)
                AbortCommit(this, EventArgs.Empty);
        }

        
        /// <summary>
        /// Raises BeginRollback, then the obsolete BeginUndo, each with empty args.
        /// </summary>
        protected virtual void OnBeginRollback()
        {
            if (BeginRollback != null)
                BeginRollback(this, EventArgs.Empty);
            if (BeginUndo != null)
                BeginUndo(this, EventArgs.Empty);
        }
        protected virtual void OnEndRollback()
        {
            if (EndRollback != null)
                EndRollback(this, EventArgs.Empty);
            if (EndUndo!=null)
                EndUndo(this, EventArgs.Empty);
        }
        /// <summary>
        /// Called by Join with true and by Leave with false, after the map has been updated.
        /// </summary>
        protected virtual void OnTransactionChanged(IOdbClass dbclass, bool fJoin)
        {
            if (TransactionChanged != null)
                TransactionChanged(this, new TransactionChangedArgs(dbclass,fJoin));
        }

        [Category("Transaction")]
        [Description("Called at the beginning of a new transaction")]
        public event System.EventHandler BeginTransaction;


        
        [Category("Transaction"), 
        Description("Called at beginning of commit")]
        public event System.EventHandler BeginCommit;


        [Category("Transaction"),
        Description("Called before changes are sent to data source")]
        public event System.EventHandler ReadyToCommit;


        [Category("Transaction"),
        Description("Called at the end of commit")]
        public event System.EventHandler EndCommit;


        /// <summary>
        /// Raised from Commit's catch block, just before the exception is rethrown.
        /// </summary>
        [Category("Transaction"),
        Description("Called at end of commit")]
        public event System.EventHandler AbortCommit;

        [Obsolete("Use BeginRollback")]
        [Category("Transaction"),
        Description("Called at the beginning of undo")]
        public event System.EventHandler BeginUndo;
        
        [Category("Transaction"),
        Description("Called at the beginning of undo")]
        public event System.EventHandler BeginRollback;


        [Obsolete("Use EndRollback")]
        [Category("Transaction"),
        Description("Called at the end of undo")]
        public event System.EventHandler EndUndo;


        [Category("Transaction"),
        Description("Called at the end of undo")]
        public event System.EventHandler EndRollback;



        /// <summary>
        /// Despite its description, this is raised on every successful Join (true) and Leave
        /// (false) with the affected object.
        /// </summary>
        [Category("Transaction"),
        Description("Called at the end of undo")]
        public event TransactionChangedHandler TransactionChanged;



        [Category("Transaction"),
        Description("Called before object state is changed (created, modified,deleted)")]
        public event TransactionObjectStateChangeHandler ObjectStateChanging;

        [Category("Transaction"),
        Description("Called after object state is changed (created, modified,deleted)")]
        public event TransactionObjectStateChangeHandler ObjectStateChanged;

        [Category("Transaction"),
        Description("Called before property value is changed")]
        public event TransactionPropertyChangeHandler PropertyChanging;

        /// <summary>
        /// Lets a member raise ObjectStateChanging through this transaction. Handlers see the
        /// transaction as sender and the object and state change in the args.
        /// </summary>
        public void FireObjectStateChanging(IOdbClass dbObject, OdbStateChange state)
        {
            TransactionObjectStateChangeArgs args = new TransactionObjectStateChangeArgs(dbObject, state);
            OnObjectStateChanging(args);
        }
        protected virtual void OnObjectStateChanging(TransactionObjectStateChangeArgs args)
        {
            if (ObjectStateChanging == null)
                return;
            ObjectStateChanging(this, args);
        }
        public void FireObjectStateChanged(IOdbClass dbObject, OdbStateChange state)
        {
            TransactionObjectStateChangeArgs args = new TransactionObjectStateChangeArgs(dbObject, state);
            OnObjectStateChanged(args);
        }
        protected virtual void OnObjectStateChanged(TransactionObjectStateChangeArgs args)
        {
            if (ObjectStateChanged == null)
                return;
            ObjectStateChanged(this, args);
        }

        /// <summary>
        /// Packs the property name and the old and new values into the args passed to
        /// PropertyChanging.
        /// </summary>
        public void FirePropertyChanging(IOdbClass dbObject, string propertyName, object oldValue, object newValue)
        {
            TransactionPropertyChangeArgs args = new TransactionPropertyChangeArgs(dbObject, propertyName, oldValue, newValue);
            OnPropertyChanging(args);        
        }
        protected virtual void OnPropertyChanging(TransactionPropertyChangeArgs args)
        {
            if (PropertyChanging != null)
                PropertyChanging(this, args);
        }
        #region COMPONENTS SUPPORT
        public event System.EventHandler Disposed;
        [Browsable(false)]
        public ISite Site
        {
            get
            {
                return mySite;
            }
            set
            {
                mySite = value;
            }
        }
        #endregion
        #region Private methods
        /// <summary>
        /// Shared by Rollback, Dispose and the finalizer. fAnyMembers is read first so the rollback
        /// events fire only when something was joined. Members are told to leave directly rather
        /// than through Leave, so the map is not modified while it is indexed and no
        /// TransactionChanged events fire.
        /// </summary>
        private void cleanup(bool fFireUndo)
        {
            bool fAnyMembers = members.Count > 0;
            if (fAnyMembers)
            {
                OnBeginRollback();
            }
            members.Compress();
            for (int i = 0; i < members.GetSize(); ++i)
            {
                if (members[i] != null)
                    members[i].Leave(this, true);
            }
            if (fAnyMembers)
            {
                // Only when fFireUndo is true is the map replaced and EndRollback raised. The
                // finalizer passes false and discards the map itself.
                if (fFireUndo)
                {
                    members = new Map<ObKey, IOdbClass>();
                    OnEndRollback();
                }
            }
        }
        #endregion
        #region IEnumerable
        IEnumerator<IOdbClass> IEnumerable<IOdbClass>.GetEnumerator()
        {
            return ((IEnumerable<IOdbClass>)members).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return members.GetEnumerator();
        }
        #endregion
        #region Private members
        private System.ComponentModel.ISite mySite;
        private Map<ObKey, IOdbClass> members;
        /// <summary>
        /// Holds the result of one provider's Update call and the cache that the result is loaded
        /// into after members leave.
        /// </summary>
        private class UpdateInfo
        {
            public OdbDataProvider Provider;
            public DataSet Updates;
            public ObDataCache Cache;
        }
        /// <summary>
        /// Groups the members that share one provider for a single Update call.
        /// </summary>
        private class UpdateList : List<IOdbClass>
        {
            public OdbDataProvider Provider;
        }
        #endregion
    }
}
