using System;
using System.ComponentModel;
using Norrinex.ORMapper.Base.Exceptions;
using Sq = Norrinex.ORMapper.Exceptions;
using Norrinex.ORMapper.Exceptions;

namespace Norrinex.ORMapper.Base
{
	/// <summary>Helper class for every OdbClass</summary>
	public static class OdbClassHelper
	{
	#region Errors	
		[Norrinex.ORMapper.Base.Exceptions.Translatable] private const string errObjectCacheProvider = 
					"The object cache or provider is missing";
		[Norrinex.ORMapper.Base.Exceptions.Translatable] private const string errAllreadyInTransaction = 
					"The object belongs already into a different transaction";
		[Norrinex.ORMapper.Base.Exceptions.Translatable] private const string errNoPrimaryKey = 
					"Primary key cannot be null.";
		[Norrinex.ORMapper.Base.Exceptions.Translatable] private const string errObjectExists = 
					"An object with the same primary key already exists in the cache.";
		[Norrinex.ORMapper.Base.Exceptions.Translatable] private const string errObjectState1 = 
					"The object must be uninitialized so it can be created.";	
		[Norrinex.ORMapper.Base.Exceptions.Translatable] private const string errObjectState2 = 
					"Only new or loaded objects can be removed.";	
		[Norrinex.ORMapper.Base.Exceptions.Translatable] private const string errObjectState3 = 
					"Only new or loaded objects can be joined into a transaction.";
		[Norrinex.ORMapper.Base.Exceptions.Translatable] private const string errObjectState4 ="Trying to load data into an already initialized object.";
		[Norrinex.ORMapper.Base.Exceptions.Translatable] private const string errNoTransaction2 =
					"An object can be removed only if it is a part of a transaction";
		[Translatable] private const string errDetach = 
					"You cannot detach an object that is a part of an transaction.";	
		[Translatable] private const string errAttach = 
					"The object has already been joined into a data provider";
		[Translatable] private const string errNoTransaction = "You cannot change a value of an object that is not in transaction.";
		[Translatable] private const string errPrimaryKeyChange = "You cannot changed the control fields after the object has been created in the cache.";
	#endregion
	#region Assign/Link
		/// <summary>Check an assignment to a property</summary>
		public static void CheckAssign(this IOdbView clView, string propertyName, 
																	object oldValue, object newValue)
		{
			// An object held by a cache may be changed only inside a transaction. An object
			// without a cache can be changed freely, and no event is fired for it.
			IOdbClass cl = clView as IOdbClass;
			if (cl != null && cl.Cache != null && cl.CurrentTransaction == null)
				throw new FendatoException("errNoTransaction", errNoTransaction);
			if (cl == null || cl.CurrentTransaction == null) return;
			// The transaction's listeners receive both the old and the new value of the property.
			cl.CurrentTransaction.FirePropertyChanging(cl, propertyName, oldValue, newValue);
		}

		/// <summary>Check a assignment to a foreign key/reference</summary>
		public static void CheckLinkAssign(this IOdbView clView, string propertyName, 
																		object oldValue, object newValue)
		{
		}

		/// <summary>Check an assignment to a ContainerPrimaryKey</summary>
		public static void CheckCPAssign(this IOdbView clView, string propertyName, 
																	object oldValue, object newValue)
		{
			// Unlike CheckAssign, this refuses the change for any cached object, even one inside a
			// transaction.
			IOdbClass cl = clView as IOdbClass;
			if (cl != null && cl.Cache != null)
				throw new FendatoException("errPrimaryKeyChange", errPrimaryKeyChange);
			if (cl == null || cl.CurrentTransaction == null) return;
			cl.CurrentTransaction.FirePropertyChanging(cl, propertyName, oldValue, newValue);
		}

		/// <summary>Do the necessary actions after assignment to the foreign key</summary>
		public static void UpdateFK(this IOdbView clView, Type fkType)
		{
			// RefreshKey is given the primary key together with the current value of the foreign
			// key of fkType. Views and uncached objects are skipped.
			IOdbClass c = clView as IOdbClass;
			/// No cache, no refresh.
			if (c == null || c.Cache == null) return;
			/// Get current foreign key
			ObKey fk = c.GetForeignKey(fkType);
			/// Refresh it
			c.Cache.RefreshKey(c.GetPrimaryKey(), fk);
		}

	#endregion
	#region Leave/Join Transaction
		/// <summary>Join a transaction</summary>
		public static void JoinTransaction(this IOdbClass cl, Transaction tran, ref Transaction curTransaction,
				                ref OdbObjectStates state)
		{
			/// Already existing transaction? Good, bye
			if (curTransaction == tran) { return; }
			/// Different transaction?
			if (curTransaction != null)	{ throw new FendatoException("errAllreadyInTransaction", errAllreadyInTransaction); }
			/// Cannot join
			if (cl.CurrentState != OdbObjectStates.New && cl.CurrentState != OdbObjectStates.Loaded)
				throw new FendatoException("errObjectState3", errObjectState3);
			/// Need cache and provider
			if (cl.Cache == null || cl.Provider == null)
				throw new FendatoException("errObjectCacheProvider", errObjectCacheProvider);

			// Only a Loaded object becomes Modified and raises the Modify events. A New object
			// just takes the transaction and keeps its state.
			bool fRecord = cl.CurrentState == OdbObjectStates.Loaded;
			/// Default version?
			IOdbEventEdit ee = fRecord ? cl as IOdbEventEdit : null;
			// EditingObject and the Changing event run before curTransaction is set. If either
			// throws, the object stays outside the transaction.
			if (ee != null)
				ee.EditingObject(tran);
			/// Handle event
			if (fRecord) tran.FireObjectStateChanging(cl, OdbStateChange.Modify);
			/// Set the transaction
			curTransaction = tran;
			if (cl.CurrentState == OdbObjectStates.Loaded)
				state = OdbObjectStates.Modified;
			/// Alert finished
			if (ee != null)	ee.EditObject();
			if (fRecord) tran.FireObjectStateChanged(cl, OdbStateChange.Modify);
		}

		/// <summary>Leave the transaction, undo if needed</summary>
		public static void LeaveTransaction(this IOdbClass cl, Transaction tran, bool undo, ref Transaction curTransaction,
				                ref OdbObjectStates state)
		{
			/// No transaction
			curTransaction = null;
			/// If an object is an orphan, remove it from the cache
			if (cl.Cache != null) cl.Cache.UpdateCount();
			// The transaction and the cache count are cleared first, so every path below leaves
			// the object without a transaction. An Uninitialized object is detached whether or not
			// undo is set.
			if (state == OdbObjectStates.Uninitialized)
			{
				cl.Attach(null, null);
				return;
			}
			/// Undo?
			if (undo)
			{
				/// New?
				if (state == OdbObjectStates.New)
				{
					// Undoing a New object drops it, because it never existed outside the
					// transaction.
					state = OdbObjectStates.Uninitialized;
					cl.Attach(null, null);
					return;
				}
				/// Deleted or modified?
				if (state == OdbObjectStates.Deleted || state == OdbObjectStates.Modified) 
				{ 	 
					// Only the state goes back to Loaded. No field values are reset here.
					state = OdbObjectStates.Loaded; 
					return;
				}
			}
			else
			{
				/// New or modified?
				if (state == OdbObjectStates.New || state == OdbObjectStates.Modified)
				{
					// On commit, New and Modified objects both end up Loaded.
					state = OdbObjectStates.Loaded;
					return;
				}
				/// Remove?
				if (state == OdbObjectStates.Deleted) 
				{
					// A committed delete detaches the object. States not handled above, such as
					// Loaded or History, are left as they are.
					state = OdbObjectStates.Uninitialized;
					cl.Attach(null, null);
				}
			}
		}
	#endregion
	#region Verify Class
		/// <summary>Verifies the contents of the class</summary>
		/// <param name="cl">Class.</param>
		/// <remarks>Verification must be inside the class</remarks>
		public static void VerifyClass(this IOdbClass cl)
		{
			// Verification is optional. A class without IOdbEventVerify always passes.
			if (cl is IOdbEventVerify)
				((IOdbEventVerify)cl).VerifyObject();
		}
	#endregion
	#region Construct Class
		/// <summary>Constructor helper for every OdbClass class constructor.</summary>
		/// <param name="cl">Class.</param>
		/// <remarks>It is needed to run wit the proper constructor, it cannot be called from a constructors of an OdbClass</remarks>
		public static void ContructClass(this IOdbView cl)
		{
			Norrinex.ORMapper.Base.ObEnlist.Enlist(cl);
		}
		/// <summary>Constructor helper for every OdbClass class constructor to load data.</summary>
		/// <param name="cl">Class.</param>
		/// <param name="serInfo">Serialization. </param>
		/// <remarks>It is needed to run wit the proper constructor, it cannot be called from a constructors of an OdbClass</remarks>
		public static void BeginLoadClass(this IOdbClass cl, OdbSerializationLoad serInfo)
		{
			/// The object should be unintialized. Otherwise, a previous instance got lost.
			if (cl.CurrentState != OdbObjectStates.Uninitialized  && !(serInfo is OdbSerializationCopyLoad))
				throw new FendatoException("errObjectState4", errObjectState4);
		}
		/// <summary>Constructor helper for every OdbClass class constructor to load data.</summary>
		/// <param name="cl">Class.</param>
		/// <param name="serInfo">Serialization. </param>
		/// <param name="state">State to assign.</param>
		/// <param name="curTransaction">Current transaction to assign.</param>
		/// <param name="curProvider">Current Provider to assign.</param>
		/// <param name="curCache">Current cache to assign.</param>
		/// <returns>Final object to assign (or null to skip the result)</returns>
		/// <remarks>You need this helper unless you work in the base class.</remarks>
		public static IOdbView EndLoadClass(this IOdbClass cl, OdbSerializationLoad serInfo, ref OdbObjectStates state, 
				ref Transaction curTransaction, ref OdbDataProvider curProvider, ref ObDataCache curCache)
		{
			/// OC: Special loading
			OdbSerializationCopyLoad serCL;
			// A copy-load takes its state and transaction from the source object. It skips
			// LoadedObject and cache registration and leaves curProvider and curCache untouched.
			if (serInfo is OdbSerializationCopyLoad)
			{
				serCL = (OdbSerializationCopyLoad)serInfo;
				curTransaction = serCL.FromObject.CurrentTransaction;
				state = serCL.FromObject.CurrentState;
				/// Register the object into the transaction
				if (curTransaction != null) curTransaction.Resume(cl);
				return cl;
			}

			/// OC: Loading factory

			/// Transaction prefetch
			LoadModes lsCreate = LoadModes.Normal;
			// The provider is set before LoadedObject runs, and it stays set even when Skip is
			// returned.
			curProvider = serInfo.Loader.ToProvider;
			/// Call the event
			if (cl is IOdbEventPersist)
				lsCreate = ((IOdbEventPersist)cl).LoadedObject(serInfo, serInfo.Loader.LoadContext);
			/// No object should be created
			if (lsCreate == LoadModes.Skip) { 
				// On Skip the caller gets null, and curTransaction and curCache keep their
				// incoming values.
				state = OdbObjectStates.Uninitialized;
				return null;
			}
			// New ignores the stored state: the object joins the loader's transaction as New.
			if (lsCreate == LoadModes.New) { 
				curTransaction = serInfo.Loader.ToTransaction;
				state = OdbObjectStates.New;
			} else if (lsCreate == LoadModes.NoTransaction) {
				// Any live stored state becomes Loaded without a transaction. Deleted, History or
				// Uninitialized become Uninitialized. curTransaction is not touched in this
				// branch.
				if (serInfo.GetState() == OdbObjectStates.Modified || serInfo.GetState() == OdbObjectStates.Loaded
				    || serInfo.GetState() == OdbObjectStates.New)
					state = OdbObjectStates.Loaded;
				else
					state = OdbObjectStates.Uninitialized;
			} else { 
				// The stored state is kept. Every state except Loaded, including Uninitialized and
				// History, is bound to the loader's transaction.
				state = serInfo.GetState();
				if (state != OdbObjectStates.Loaded)
					curTransaction = serInfo.Loader.ToTransaction; 
			}

			/// OC: Load data

			/// Refresh cache
			IOdbView result = null;

			/// Skip from the cache?
			if (state == OdbObjectStates.History) {
				// A History object gets the cache reference, but it is neither added to the cache
				// nor resumed in the transaction.
				curCache = serInfo.Loader.ToCache;
				return cl;
			}
			
			// An Uninitialized object is not cached, so result stays null and the else branch
			// below clears provider, cache and transaction.
			if (state != OdbObjectStates.Uninitialized)
			{
				/// No primary key value is set
				if (cl.GetPrimaryKey().KeyIsNull) { 
					// The key is checked before AddToCache so that keyless objects never reach the
					// cache.
					throw new Sq.SequenceException(NNError2.errNullPK);
				}
				result = serInfo.Loader.ToCache.AddToCache(cl);
			}
			/// Is the new object in the cache
			if (result == cl) {
				/// Assign the cache/provider
				curCache = serInfo.Loader.ToCache;
				/// Register the object into the transaction
				if (curTransaction != null) curTransaction.Resume(cl);
			}	else {
				/// The object exists in the data cache
				state = OdbObjectStates.Uninitialized;
				// When the cache already holds an object with this key, the freshly loaded
				// instance is fully reset and the cached one is returned instead.
				curProvider = null;
				curCache = null;
				curTransaction = null;
			}
			/// Return the object
			return result;
		}
		/// <summary>End loading from non-class sources.</summary>
		public static IOdbView EndLoadClass(IOdbView clView, OdbSerializationLoad serInfo, ref OdbDataProvider curProvider, 
				ref ObDataCache curCache)
		{
			// Views have no state or transaction, and the LoadModes returned by LoadedObject is
			// ignored here.
			curProvider = serInfo.Loader.ToProvider;
			curCache = serInfo.Loader.ToCache;
			if (clView is IOdbEventPersist)
				((IOdbEventPersist)clView).LoadedObject(serInfo, serInfo.Loader.LoadContext);
			return clView;
		}
		/// <summary>Constructor helper for every OdbClass class constructor to save data.</summary>
		/// <param name="clView">Class.</param>
		/// <param name="serInfo">Serialization.</param>
		public static void SaveClass(this IOdbView clView, OdbSerializationSave serInfo)
		{
			// PersistObject runs before the state is written. A view that is not a class is always
			// saved as Loaded.
			if (clView is IOdbEventPersist)
				((IOdbEventPersist)clView).PersistObject(serInfo);
			if (clView is IOdbClass)
				serInfo.SetState(((IOdbClass)clView).CurrentState);
			else
				serInfo.SetState(OdbObjectStates.Loaded);
		}
	#endregion
	#region Create/Delete
		/// <summary>Create a new instance</summary>
		/// <param name="cl">Class.</param>
		/// <param name="tran">Transaction to enlist the object.</param>
		/// <param name="cache">Cache to enlist the object</param>
		/// <param name="provider">Provider to enlist the object</param>
		/// <remarks>Must be run in the class</remarks>
		public static void CreateClass(this IOdbClass cl, Transaction tran, OdbDataProvider provider, ObDataCache cache,
				ref OdbObjectStates state, ref OdbDataProvider curProvider, ref ObDataCache curCache)
		{
			/// No object has been created
			if (state != OdbObjectStates.Uninitialized) throw new FendatoException("errObjectState1", errObjectState1);
			if (provider == null) throw new ArgumentException("Provider cannot be null", "provider");
			if (cache == null) throw new ArgumentException("Cache cannot be null", "cache");
			// The Changing event fires before CreateObject, and the key is checked only after the
			// factory, so the factory may produce it.
			tran.FireObjectStateChanging(cl, OdbStateChange.New);
			IOdbEventCreate e = cl as IOdbEventCreate;
			if (e != null) {
				///Runs the factory
				e.CreateObject(provider);
			}
			/// No primary key value is set
			if (cl.GetPrimaryKey().KeyIsNull) { throw new FendatoException("errNoPrimaryKey", errNoPrimaryKey); }
			/// Saves the object reference
			curProvider = provider;
			/// Register the class
			if (cache.GetByPrimaryKey(cl.GetPrimaryKey()) != null) { throw new FendatoException("errObjectExists", errObjectExists);	}
			if (cache.AddToCache(cl) != cl) curProvider = null;
			/// Register the class
			curCache = cache;

			// The state is New before Join and the Changed event, so both see the created object.
			state = OdbObjectStates.New;
			tran.Join(cl);
			tran.FireObjectStateChanged(cl, OdbStateChange.New);
		}

		/// <summary>Marks a class as changed</summary>
		/// <param name="pch">Handler to run.</param>
		/// <param name="sender">Class to handle.</param>
		/// <param name="propertyName">Property that changes.</param>
		public static void PropertyChanged(PropertyChangedEventHandler pch, IOdbClass sender, string propertyName)
		{
			if (pch != null)
				pch(sender, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>Mark a class as removed from the transaction</summary>
		/// <param name="cl">Class.</param>
		public static void DeleteClass(this IOdbClass cl, ref OdbObjectStates state)
		{
			if (cl.CurrentTransaction == null) { throw new FendatoException("errNoTransaction2", errNoTransaction2); }
			if (state != OdbObjectStates.New && state != OdbObjectStates.Loaded && state != OdbObjectStates.Modified) 
				throw new FendatoException("errObjectState2", errObjectState2);
			// DeleteObject runs before any event or state change, so throwing there cancels the
			// delete with nothing altered.
			if (cl is IOdbEventDelete)
				((IOdbEventDelete)cl).DeleteObject();
			cl.CurrentTransaction.FireObjectStateChanging(cl, OdbStateChange.Delete);
			/// Changing it back
			if (state == OdbObjectStates.New) {
				// A New object skips Deleted and drops straight to Uninitialized. LeaveTransaction
				// then detaches it even on undo, unless it is undeleted first.
				state = OdbObjectStates.Uninitialized;
				if (cl.Cache != null) cl.Cache.UpdateCount(); 
				cl.CurrentTransaction.FireObjectStateChanged(cl, OdbStateChange.Delete);
				return;
			}
			state = OdbObjectStates.Deleted;
			if (cl.Cache != null) cl.Cache.UpdateCount();
			cl.CurrentTransaction.FireObjectStateChanged(cl, OdbStateChange.Delete);
		}

		/// <summary>Mark a class as valid after removal from the transaction</summary>
		/// <param name="cl">Class.</param>
		public static void UndeleteClass(this IOdbClass cl, ref OdbObjectStates state)
		{
			if (cl.CurrentTransaction == null) { throw new FendatoException(NNErrors.SR.errState2); }
			// Uninitialized is accepted here as the deleted form of a New object and comes back as
			// New.
			if (state != OdbObjectStates.Uninitialized && state != OdbObjectStates.Deleted) 
				throw new FendatoException(NNErrors.SR.errNotDeleted);
			cl.CurrentTransaction.FireObjectStateChanging(cl, OdbStateChange.Undelete);
			/// Changing it back
			if (state == OdbObjectStates.Deleted) {
				// A Deleted object returns as Modified rather than Loaded, so it stays changed
				// within the transaction.
				state = OdbObjectStates.Modified;
				if (cl.Cache != null) cl.Cache.UpdateCount();
				cl.CurrentTransaction.FireObjectStateChanged(cl, OdbStateChange.Undelete);
				return;
			}
			state = OdbObjectStates.New;
			if (cl.Cache != null) cl.Cache.UpdateCount();
			cl.CurrentTransaction.FireObjectStateChanged(cl, OdbStateChange.Undelete);
		}
	#endregion
	#region provider
		/// <summary>Attach/detach a provider</summary>
		/// <param name="cl">Class.</param>
		/// <param name="provider">Provider</param>
		public static void AttachProvider(this IOdbClass cl, OdbDataProvider provider, ObDataCache cache, 
					ref OdbObjectStates state, ref OdbDataProvider curProvider, ref ObDataCache curCache)
		{
			/// No provider detached.
			if (curProvider == provider && curCache == cache) return;
			// Detaching is refused only for an object that is initialized and inside a
			// transaction.
			if (provider == null) {
				/// Can't do without a transaction
				if (state != OdbObjectStates.Uninitialized && cl.CurrentTransaction != null)
					throw new FendatoException("errDetach", errDetach);
				curCache.RemoveClass(cl);
				state = OdbObjectStates.Uninitialized;
				curProvider = null;
				curCache = null;
			} else {
				/// Already attached?
				if (curProvider != null)
					throw new FendatoException("errAttach", errAttach);
				// When the cache hands back a different instance, the call returns silently and
				// nothing is attached.
				if (cache.AddToCache(cl) != cl) return;
				curProvider = provider;
				curCache = cache;
				state = OdbObjectStates.Loaded;
			}
		}

		/// <summary>Attach/detach a provider</summary>
		/// <param name="cl">Class.</param>
		/// <param name="provider">Provider</param>
		public static void AttachProvider(IOdbView cl, OdbDataProvider provider, ObDataCache cache, 
					ref OdbDataProvider curProvider, ref ObDataCache curCache)
		{
			// Views keep no state, so only the references are replaced.
			curProvider = provider;
			curCache = cache;
		}
	#endregion
	#region CurrentState
		/// <summary>Returns if the class is actually stored in the cache</summary>
		/// <param name="cl">Class.</param>
		public static bool IsAlive(IOdbClass cl)
		{
			// Deleted, History and Uninitialized objects are not alive.
			return (cl.CurrentState == OdbObjectStates.Loaded || 
			        cl.CurrentState == OdbObjectStates.Modified	|| 
			        cl.CurrentState == OdbObjectStates.New);	
		}
	#endregion
	}
}
