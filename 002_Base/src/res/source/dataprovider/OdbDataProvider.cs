using System;
using System.Data;
using Norrinex.ORMapper;
using Norrinex.ORMapper.Collection;
using Norrinex.ORMapper.Exceptions;
using Norrinex.ORMapper.ObjectMapper;
using Norrinex.ORMapper.Recovery;
using Norrinex.ORMapper.QueryLanguage;
using Norrinex.ORMapper.Base.DataProviders;
using Norrinex.ORMapper.DataProviders;
using System.Collections.Generic;
using System.ComponentModel;

namespace Norrinex.ORMapper.Base {
    /// <summary>
    /// This class presents an abstraction of a datasource to the ORMapper. Implementations must know how to execute
    /// C# datasets on a data source.
    /// </summary>
    public abstract class OdbDataProvider {

        [Translatable]
        private const string errCounterName = "Unknown counter {0}";
        private const string VersionCounter = "VERSION";

        public const string ConditionPrefix = "$cond_type{0}";
        public const string AndOrPrefix = "$cond_or{0}";
        public const string ValuePrefix = "p{0}";
        public const string FieldNamePrefix = "$cond_property{0}";
        public const string OrderByPrefix = "$orderBy";
        public const string FieldLinkProperty = "$linkProperty";
        public const string ConditionField = "$condition";
        private string name;
        private string defaultSource = "";
        private bool active;
        private long minCounter;

        private static Map<string, OdbDataProvider> providers = new Map<string, OdbDataProvider>();
        private Map<string, Counters> counters;

        private class Counters {
            public long CurrentValue;
            public long MaxValue;
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="name">Name of the datasource</param>
        public OdbDataProvider( string name ) {
            this.name = name;
            this.counters = new Map<string, Counters>();
            if( name == null )
                return;
            lock ( providers )
                providers.SetAt( name, this );
        }

        /// <summary>
        /// Abstract method for updating a disconnceted database
        /// </summary>
        /// <param name="updateData">The deleted, inserted and update items</param>
        /// <returns>The update data with concurrent updates</returns>
        /// <exception cref="ConcurrentUpdateException">When a
        /// concurrent change (version conflict) is detected</exception>
        public abstract DataSet Update( DataSet updateData );

        /// <summary>
        /// Executes the queries contained in a dataset
        /// </summary>
        /// <param name="queries">The queries to execute</param>
        /// <returns>The query results</returns>
        public abstract DataSet ExecQuery( DataSet queries );

        /// <summary>
        /// Queries items by their primary keys
        /// </summary>
        /// <param name="keys">The primary keys to look up</param>
        /// <returns>The found items</returns>
        public abstract DataSet QueryByPrimaryKey( DataSet keys );

        /// <summary>
        /// Queries items by their foreign keys
        /// </summary>
        /// <param name="keys">The foreign keys to look up</param>
        /// <returns>The found items</returns>
        public abstract DataSet QueryByForeignKey( DataSet keys );

        /// <summary>
        /// Get the name of this provider
        /// </summary>
        [Browsable (false)] 
        public string Name { get { return name; } }

        /// <summary>
        /// Get and set the name of the default source (may be file, database, service)
        /// </summary>
        public string DefaultSource { get { return defaultSource; } set { defaultSource = value; } }
        
        /// <summary>
        /// Returns/sets if this provider is active
        /// </summary>
        public bool Active { get { return active; } set { active = value; } }

        /// <summary>
        /// Closes this provider
        /// </summary>
        public abstract void Close();

        /// <summary>
        /// Opens this provider
        /// </summary>
        public abstract void Open();

        /// <summary>
        /// Provides a short description of this provider
        /// </summary>
        [Browsable (false)] 
        public virtual string Description { get { return this.GetType().Name; } }

        /// <summary>
        /// Verifies if the settings are OK if not thow a RecoverableException
        /// </summary>
        public virtual void VerifySettings() {}

        /// <summary>
        /// Gets the OdbDataProvider with a specific name
        /// </summary>
        /// <param name="name">Name of the provider</param>
        /// <returns>The addressed OdbDataProvider</returns>
        public static OdbDataProvider GetProvider( string name ) {
            lock( providers ) {
                return providers.Lookup( name );
            }
        }

        /// <summary>
        /// Registers a provider under another name, "" for the default provider
        /// </summary>
        public static void SetProvider( string name, OdbDataProvider provider ) {
            lock( providers )
                providers.SetAt( name, provider );
        }

        /// <summary>
        /// Close all providers
        /// </summary>
        /// <param name="clearConfig">parameter indicates if the ConfigProvider is cleared as well</param>
        public static void CloseAll(bool clearConfig) {
            lock( providers ) {
                foreach( OdbDataProvider prov in providers )
                    prov.Close();
                if (clearConfig)
                    providers = new Map<string, OdbDataProvider>();
            }
        }

        /// <summary>
        /// Returns a list of all provider names
        /// </summary>
        public static string[] ProviderNames {
            get {
                string[] ret;
                int i;

                lock( providers ) {
                    providers.Compress(); // remove the "gaps"
                    ret = new string[providers.Count];
                    for( i = 0; i < providers.Count; i++ ) {
                        ret[i] = providers.GetKey( i );
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// Returns the configured default provider
        /// </summary>
        /// <param name="forClass">Class for which the configured default provider, must be returned</param>
        /// <returns>The configured default provider or null when none is configured</returns>
        public static OdbDataProvider DefaultProvider( Type forClass ) {
            if( forClass == null )
                return GetProvider( "" );
            OdbClassManager.OdbClassInfo info = OdbClassManager.GetClassInfo( forClass, true );
            if( info.DataSourceInfo.Provider != null )
                return GetProvider( info.DataSourceInfo.Provider );
            return GetProvider( "" ); 
        }

        /// <summary>
        /// Get a new UNIQUE version number
        /// </summary>
        /// <returns>A version number</returns>
        public long NewVersion() {
            return NextCounterValue( VersionCounter, 0);
        }

        /// <summary>
        /// Get a new UNIQUE counter value
        /// </summary>
        /// <param name="counterID">Id of the counter</param>
        /// <param name="cacheSize">Number of values to reserve at once</param>
        /// <returns>A value</returns>
        public long NextCounterValue( string counterID, int cacheSize ) {
            Counters val;
            long result;

            lock( counters) {
                val = counters.Lookup( counterID );

                if( cacheSize > 0 && val != null && val.CurrentValue < val.MaxValue ) {
                    result = val.CurrentValue++;
                    return result;
                }
                if( val == null ) {
                    val = new Counters();
                    counters.SetAt( counterID, val );
                }
                GetCounterValues( counterID, cacheSize > 0 ? cacheSize : 1 , out val.CurrentValue, out val.MaxValue );
                if( val.CurrentValue == 0 )
                    throw new FendatoException( "errCounterName", errCounterName, counterID );
                result = val.CurrentValue++;
            }
            return result;
        }

        /// <summary>
        /// Gets the current and the maximum reserved value of a counter
        /// </summary>
        /// <param name="counter">The name of the counter</param>
        /// <param name="cacheSize">Number of values to reserve</param>
        /// <param name="currentValue">The first available value, 0 when the counter is unknown</param>
        /// <param name="maxValue">The last reserved value</param>
        public virtual void GetCounterValues( string counter, int cacheSize, out long currentValue, out long maxValue ) {
            if( String.Compare( counter, VersionCounter, true ) == 0 ) {
                currentValue = DateTime.Now.Ticks;
                if(currentValue <= minCounter) {
                    currentValue = ++minCounter;
                }
                else {
                    minCounter = currentValue;
                }
                maxValue = currentValue;
            } else {
                currentValue = 0;
                maxValue = 0;
            }
        }

        /// <summary>
        /// Enumerates all the imports that can be used to build your model
        /// </summary>
        /// <returns>An ImportDBObject struct that specifies the objects you wold like to see inth Import list</returns>
        [Obsolete("Use enum imports")]
        public virtual ImportDBObject GetImports() {
            return null;
        }

        /// <summary>
        /// Enumerates all the imports that can be used to build your model
        /// </summary>
        /// <returns>The list of items that can be imported</returns>
        public virtual List<ImportItem> EnumImports() {
            return new List<ImportItem>();
        }

        /// <summary>
        /// Do the actual import
        /// </summary>
        /// <param name="importObject">The selected objects from the Importables list</param>
        /// <returns>An array of strings detailing the 0..many directives and classes generated</returns>
        [Obsolete( "Use enum imports" )]
        public virtual string[] GetImport( ImportDBObject importObject ) {
            return null;
        }

        /// <summary>
        /// Returns a list of (SQL) schema changes
        /// </summary>
        /// <param name="fRename">When false remove obsolete objects(fields, classes) on DB when true rename them</param>
        /// <returns>A string array of schema change statements, depending on the underlying DB </returns>
        public virtual string [] GetSchemaChanges(bool fRename)  {
            return null;
        }
        public virtual void ExecSchemaChange(string change) {
            throw new SequenceException(Provider_errors2.errNoUpgrade);
        }

        /// <summary>
        /// Upgrade database's objects to current ORModel. May alter tables, drop fields, etc.
        /// </summary>
        public virtual void Upgrade() {
            string [] items = GetSchemaChanges(true);
            if( items != null ) {
                foreach( string sql in items ) {
                    ExecSchemaChange( sql );
                }
            }

            items = GetSchemaChanges(false);
            if( items == null )
                return;
            foreach( string sql in items ) {
                ExecSchemaChange( sql );
            }
        }

        /// <summary>
        /// Process the result of a group query.
        /// </summary>
        /// <returns>The dataset with the group views de-serialized, or the given dataset when no group applies</returns>
        protected internal DataSet ProcessGroupQuery( DataSet ds, OdbClassManager.OdbQueryInfo queryInfo, string group) {
            if( queryInfo.IsProcedureQuery )
                group = queryInfo.QueryGroup;
            if( string.IsNullOrEmpty( group))
                return ds;
            // we need to de-serialize the group views
            GroupSerialize serializer = new GroupSerialize( group );
            GroupLoader loader = new GroupLoader();
            loader.Load( ds );
            int i = 0;
            foreach( IOdbView view in loader ) {
                serializer.Add( "item_" + i.ToString(), view );
                i++;
            }
            return serializer.Data;
        }

        protected virtual List<OdbClassManager.OdbClassInfo> GetTransactionClasses( DataSet dsUpdate ) {
            List<OdbClassManager.OdbClassInfo> list = new List<OdbClassManager.OdbClassInfo>();
            foreach( DataTable tb in dsUpdate.Tables ) {
                list.Add( OdbClassManager.GetClassInfo( tb.TableName, true ) );
            }
            return list;
        }

        protected virtual void SortToInsertOrder( List<OdbClassManager.OdbClassInfo> list ) {
            list.Sort(delegate(OdbClassManager.OdbClassInfo c1, OdbClassManager.OdbClassInfo c2) {
                if( c1.DataSourceInfo.Priority > c2.DataSourceInfo.Priority )
                    return -1;
                if( c1.DataSourceInfo.Priority < c2.DataSourceInfo.Priority )
                    return 1;
                return 0;
            });
        }

        protected virtual void SortToDeleteOrder(List<OdbClassManager.OdbClassInfo> list) {
            list.Reverse();
        }


    }
}
