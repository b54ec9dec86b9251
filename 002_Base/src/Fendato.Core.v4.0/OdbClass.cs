using Norrinex.ORMapper.Base;

namespace Norrinex.ORMapper.Base
{
    public static class OdbClass
    {
#region Resources
		[Translatable]
		private const string errCopyState = "Target object must be initialized so that data can be copied into it";
#endregion

		/// <summary>
        /// Create an object
		/// </summary>
		public static void Create(IOdbClass cl, Transaction tran)
		{
			cl.Create(tran, OdbDataProvider.DefaultProvider(cl.GetType()), ObDataCache.Current);
		}

        /// <summary>
        /// Set the state so that it will be possible to edit this object. If it was loaded or
        /// is new, a Join is performed.
        /// These editable states are allowed:
        /// * The object is already in the state we want, we return this value
        /// * The object is loaded, and we can join the transaction
        /// * The object is currently new, we can create it
        /// </summary>
        /// <param name="cl"></param>
        /// <param name="tran"></param>
        /// <returns></returns>
        public static bool EditObject(IOdbClass cl, Transaction tran)
        {
            if (cl.CurrentTransaction == tran)
                return true;
            if (cl.CurrentTransaction != null)
                return false;
            if (cl.CurrentState == OdbObjectStates.Loaded)
            {
                tran.Join(cl); 
                return true;
            }
            else if (cl.CurrentState == OdbObjectStates.Created)
            {
                Create(cl, tran);
                return true;
            }
            else if (cl.CurrentState == OdbObjectStates.History)
            {
                throw new FendatoException(NNErrors.SR.errEditHistory);
            }
            return false;
        }

        /// <summary>
        /// Load the object whose primary key matches the primary key of the supplied
        /// object, using the default provider and the current data cache.
        /// </summary>
        /// <param name="primaryKey"></param>
        /// <returns></returns>
        public static IOdbClass LoadByPrimaryKey(IOdbClass primaryKey)
        {
            return LoadByPrimaryKey(primaryKey, OdbDataProvider.DefaultProvider(primaryKey.GetType()), ObDataCache.Current);
        }

        /// <summary>
        /// Load the object whose primary key matches the primary key of the supplied
        /// object. Returns null unless exactly one object is found.
        /// </summary>
        /// <param name="primaryKey"></param>
        /// <param name="provider"></param>
        /// <param name="cache"></param>
        /// <returns></returns>
        public static IOdbClass LoadByPrimaryKey(IOdbClass primaryKey, OdbDataProvider provider, ObDataCache cache)
        {
            PrimeryKeyQuery pkQ = new PrimeryKeyQuery(primaryKey.GetType(), provider, cache);
            pkQ.AddPk(primaryKey.GetPrimaryKey().Keys());
            if (pkQ.LoadPKQuery() == 1)
                return pkQ[0];
            return null;
        }
    }
}
