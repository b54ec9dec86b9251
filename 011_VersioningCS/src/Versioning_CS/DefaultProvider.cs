using System;
using System.Collections;
using System.Configuration;
using System.Configuration.Provider;
using System.Collections.Specialized;
using System.Data;
using System.Reflection;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.DataProviders;
using Telerik.Versioning.PresistentObjects;
namespace Telerik.Versioning
{
    public class DefaultProvider : VersioningProvider
    {
        private string app;
        private OdbDataProvider odbProvider;
        
        /// <summary>
        /// Gets the Versioning application name.
        /// </summary>
        /// <value>The app.</value>
        public override string Application
        {
            get { return app; }
        }
        
        /// <summary>
        /// Creates the item.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public override IVersionItem CreateItem(Guid id)
        {
            return CreateItem(id, null , false);
        }
        
        /// <summary>
        /// Creates the item.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public override IVersionItem CreateItem(Guid id, IVersionData[] data)
        {
            return CreateItem(id, data, false);
        }
        
        /// <summary>
        /// Creates the item.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="data">The data.</param>
        /// <param name="save">if set to <c>true</c> [save].</param>
        /// <returns></returns>
        public override IVersionItem CreateItem(Guid id, IVersionData[] data, bool save)
        {
            // get the last version of the item to increment it...if not 1
            int version = GetVersion(id); 

            // initialize the transaction
            Transaction t = new Transaction();

            // create the item ...
            VersionItem item = new VersionItem();
            item.Application = this.Application;
            item.ID = id;
            item.Version = version + 1;
            t.Create(item, odbProvider);
            
            // store the data
            item.Data = data;

            // ...then fill in the data
            item.Modifier = Util.GetCurrentUserName();

            // if specified save it in the database
            if (save) t.Commit(false);

            return item;
        }
        
        /// <summary>
        /// Saves the item.
        /// </summary>
        /// <param name="item">The item.</param>
        public override void SaveItem(IVersionItem item)
        {
            if (item == null) 
                throw new ArgumentNullException("item");
            
            IOdbClass obj = (IOdbClass)item;
            
            if (obj.Provider != odbProvider)
                throw new InvalidOperationException(Versioning.Resources.Messages.ItemBelongsToOtherProvider);

            Transaction t = obj.CurrentTransaction;
            if (t == null)
            {
                // first save
                t = new Transaction();
                if (obj.CurrentState == OdbObjectStates.Transient)
                    t.Create(obj, odbProvider);
                else 
                    t.Join(obj);
            }
            t.Commit();
        }
        
        /// <summary>
        /// Rollbacks the item.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="version">The version.</param>
        public override void RollbackItem(Guid id, int version)
        {
            Transaction transaction = new Transaction();

            IList list = this.GetItems(id, version);
            list.RemoveAt(list.Count - 1);
            foreach (IOdbClass item in list)
            {
                if (item.CurrentTransaction != null)
                    item.CurrentTransaction.Leave(item);
                
                transaction.Delete(item);
            }
            
            transaction.Commit();
        }
        
        /// <summary>
        /// Deletes the last version.
        /// </summary>
        /// <param name="id">The id.</param>
        public override void DeleteLastVersion(Guid id)
        {
            IOdbClass item = (IOdbClass)GetItem(id);
            if (item != null)
            {
                item.Delete();
                item.CurrentTransaction.Commit();
            }
        }

        /// <summary>
        /// Deletes the item.
        /// </summary>
        /// <param name="id">The id.</param>
        public override void DeleteItem(Guid id)
        {
            Transaction transaction = new Transaction();

            IList list = this.GetItems(id);
            foreach (IOdbClass item in list)
            {
                if (item.CurrentTransaction != null)
                    item.CurrentTransaction.Leave(item);

                transaction.Delete(item);
            }

            transaction.Commit();
        }

        /// <summary>
        /// Deletes the item.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="version">The version.</param>
        public override void DeleteItem(Guid id, int version)
        {
            Transaction transaction = new Transaction();

            IList list = this.GetItems(id, version);
            foreach (IOdbClass item in list)
            {
                if (item.CurrentTransaction != null)
                    item.CurrentTransaction.Leave(item);

                transaction.Delete(item);
            }

            transaction.Commit();
        }
        
        /// <summary>
        /// Deletes the item.
        /// </summary>
        /// <param name="item">The item.</param>
        public override void DeleteItem(IVersionItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            // get the transaction
            Transaction t = ((IOdbClass)item).CurrentTransaction;
            if (t == null)
                t = new Transaction();

            IList list = GetItems(item.ID , item.Version);
            foreach(VersionItem ti in list)
                t.Delete(ti);

            // commit it
            t.Commit();
        }

        /// <summary>
        /// Gets the item.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public override IVersionItem GetItem(Guid id)
        {
            VersionItems query = new VersionItems();
            query.Provider = odbProvider;
            query.Application = app;
            query.ID = id;
            query.Load(1, 0);

            if (query.Count == 1)
            {
                VersionItem vi = query[0];
                if (((IOdbClass)vi).CurrentTransaction == null) 
                    new Transaction().Join(vi);
                
                return vi;
            }
            else 
                return null;
        }

        /// <summary>
        /// Gets the new version.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public override IVersionItem GetNewVersion(Guid id)
        {
            IVersionItem item = this.GetItem(id);

            if (item == null) 
                throw new ArgumentException(Versioning.Resources.Messages.ItemHasNotBeenCreated);
            
            if (item.Locked) 
                throw new InvalidOperationException(string.Format(Versioning.Resources.Messages.CannotCreateItemLocked, item.GetType().Name));

            // initialize the transaction
            Transaction t = new Transaction();

            // create the item ...
            VersionItem nitem = new VersionItem();
            nitem.Application = this.Application;
            nitem.ID = id;
            nitem.Version = item.Version + 1;
            t.Create(nitem, odbProvider);

            // create data copy and store
            IVersionData[] data = new IVersionData[item.Data.Length];
            for (int i = 0; i < item.Data.Length; i++)
                data[i] = item.Data[i].Copy();
            nitem.Data = data;

            // commit changes
            t.Commit(false);

            return nitem;
        }
        
        /// <summary>
        /// Gets the item.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="version">The version.</param>
        /// <returns></returns>
        public override IVersionItem GetItem(Guid id, int version)
        {
            VersionItem item = new VersionItem();
            item.Application = this.Application;
            item.ID = id;
            item.Version = version;

            return (VersionItem)OdbClass.LoadByPrimaryKey(item, odbProvider, ObDataCache.Current);
        }

        /// <summary>
        /// Gets the items.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public override IList GetItems(Guid id)
        {
            VersionItems items = new VersionItems();
            items.Provider = odbProvider;
            items.Application = this.Application;
            items.ID = id;
            items.LoadAll();
            
            return items;
        }
        
        /// <summary>
        /// Gets the items.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="version">The version.</param>
        /// <returns></returns>
        public override IList GetItems(Guid id, int version)
        {
            VersionsQuery items = new VersionsQuery();
            items.Provider = odbProvider;
            items.AndCondition("Application", QueryCondition.Equal, Application);
            items.AndCondition("ID", QueryCondition.Equal, id);
            items.AndCondition("Version", QueryCondition.GreaterOrEqual, version);
            items.OrderBy = "Version DESC";
            items.LoadAll();

            return items;
        }
        
        /// <summary>
        /// Gets the items.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="from">The from.</param>
        /// <param name="max">The max.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        public override IList GetItems(Guid id, int from, int max, ref int count)
        {
            VersionItems items = new VersionItems();
            items.Provider = odbProvider;
            items.Application = this.Application;
            items.ID = id;
            items.LoadAll();

            // remove the first, because this is the latest version
            if (items.Count > 0) items.RemoveAt(0);

            count = items.Count;
            if (max > 0 || from > 0)
            {
                VersionItems res = new VersionItems();
                res.Provider = odbProvider;
                if (max == 0) max = items.Count;
                for (int i = from; i < from + max && i < items.Count; i++)                
                    res.Add(items[i]);
                
                items = res;
            }

            return items;
        }
        
        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public override int GetVersion(Guid id)
        {
            VersionItems items = new VersionItems();
            items.Provider = odbProvider;
            items.Application = this.Application;
            items.ID = id;
            items.Load(1, 0);

            if (items.Count == 1)
                return items[0].Version;
            else
                return 0;
        }
        
        /// <summary>
        /// Initializes the provider.
        /// </summary>
        /// <param name="name">The friendly name of the provider.</param>
        /// <param name="config">A collection of the name/value pairs representing the provider-specific attributes specified in the configuration for this provider.</param>
        /// <exception cref="T:System.ArgumentNullException">The name of the provider is null.</exception>
        /// <exception cref="T:System.ArgumentException">The name of the provider has a length of zero.</exception>
        /// <exception cref="T:System.InvalidOperationException">An attempt is made to call <see cref="M:System.Configuration.Provider.ProviderBase.Initialize(System.String,System.Collections.Specialized.NameValueCollection)"></see> on a provider after the provider has already been initialized.</exception>
        public override void Initialize(string name, NameValueCollection config)
        {
            // Assign the provider a default name if it doesn't have one
            if (string.IsNullOrEmpty(name))
                name = "DefaultVersionigProvider";

            // Add a default "description" attribute to config if the
            // attribute doesn’t exist or is empty
            if (string.IsNullOrEmpty(config["description"]))
            {
                config.Remove("description");
                config.Add("description", Versioning.Resources.Messages.DefaultProviderDescription);
            }

            Assembly a = Assembly.GetExecutingAssembly();
            DataConnection.Initialize(false, a);

            this.odbProvider = DataAccess.NorrinexHelper.SetConnection(config["connectionStringName"], name);

            // check the schema - fix the old column name of the extended data tables
            if (odbProvider is SqlServer2000Provider || odbProvider is SqlServer2005Provider)
            {
                SQLDataProvider prov = odbProvider as SQLDataProvider;
                Connection con = prov.GetConnection();

                // rename the column [Key] to KeyValue
                IDbCommand cmd = con.CreateCommand();
                cmd.CommandText = "SELECT count(*) FROM INFORMATION_SCHEMA.Columns WHERE table_name='sf_VrsTxtData' AND column_name='Key'";

                int count = (int)cmd.ExecuteScalar();
                if (count > 0)
                {
                    con.BeginTransaction();
                    try
                    {
                        cmd = con.CreateCommand();
                        cmd.CommandText = "sp_rename 'sf_VrsTxtData.[Key]', 'KeyValue'";
                        cmd.ExecuteNonQuery();
                        con.Commit();
                    }
                    finally
                    {
                        con.EndTransaction();
                    }
                }

                // same for the BIN table
                cmd = con.CreateCommand();
                cmd.CommandText = "SELECT count(*) FROM INFORMATION_SCHEMA.Columns WHERE table_name='sf_VrsBinData' AND column_name='Key'";

                count = (int)cmd.ExecuteScalar();
                if (count > 0)
                {
                    con.BeginTransaction();
                    try
                    {
                        cmd = con.CreateCommand();
                        cmd.CommandText = "sp_rename 'sf_VrsBinData.[Key]', 'KeyValue'";
                        cmd.ExecuteNonQuery();
                        con.Commit();
                    }
                    finally
                    {
                        con.EndTransaction();
                    }
                }
            }

            // alter the database
            odbProvider.Upgrade();

            // get the application name
            app = Telerik.ApplicationHelper.GetApplication(config);
            
            // Call the base class's Initialize method
            base.Initialize(name, config);

            config.Remove("name");
            config.Remove("connectionStringName");
        }
    }
}
