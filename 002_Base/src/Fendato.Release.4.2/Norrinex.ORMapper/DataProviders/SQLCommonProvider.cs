/*
 * Provides a SQL data provider that works through any ADO.NET DbProviderFactory. The factory comes
 * from FactoryName, from an explicit Open overload, or from a named connection string, and it must
 * be set before Open succeeds, because newConnection creates every connection through it. SQL is
 * generated by PostgreSqlStmtBuilder, and its type mappings are layered over the base provider's.
 * Counter ranges other than VERSION are reserved in the NN_Counters table inside a short
 * transaction. FactoryNameEditor is a design-time drop-down that lists the registered factory
 * invariant names for the FactoryName property.
 */
using System;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Loading;
using System.Data;
using System.Data.Common;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using Norrinex.ORMapper.Collection;
using System.Web;
using System.Configuration;

namespace Norrinex.ORMapper.DataProviders
{
    public class SQLCommonProvider : SQLDataProvider
    {
#region Resources
		[Translatable]
		private const string errNoFactory = "The DbProviderFactory must be provided or else you must use the OpenFromConfig functionality";
#endregion
        string factoryName;
        string paramNameFormat;
        string quoteFormat;

        DbProviderFactory factory;
        DbCommandBuilder cmdBuilder;

        public SQLCommonProvider(string name)
            : base(name)
        {
            paramNameFormat = "@{0}";
            quoteFormat = "{0}";
        }

        public override void Open()
        {
            // The factory is resolved from FactoryName only when none is set yet, so a factory
            // supplied by the Open overload or by OpenFromConfig is kept.
            if (factory == null && factoryName != null)
                factory = DbProviderFactories.GetFactory(factoryName);
            if (factory == null)
                throw new FendatoException("errNoFactory", errNoFactory);
            // The command builder is recreated from the current factory on every Open.
            cmdBuilder = factory.CreateCommandBuilder();
            base.Open();
        }

        /// <summary>
        /// This sets the factory and connection string, then runs the parameterless Open, which
        /// keeps this factory and rebuilds the command builder.
        /// </summary>
        public void Open(System.Data.Common.DbProviderFactory providerFactory, string connectionString)
        {
            factory = providerFactory;
            cmdBuilder = factory.CreateCommandBuilder();
            ConnectionString = connectionString;
            Open();
        }

        [EditorAttribute(typeof(FactoryNameEditor),
            typeof(System.Drawing.Design.UITypeEditor))]
        public string FactoryName
        {
            get
            {
                return factoryName;
            }
            set
            {
                factoryName = value;
            }
        }

        public string ParamNameFormat
        {
            get
            {
                return paramNameFormat;
            }
            set
            {
                paramNameFormat = value;
            }
        }

        public string QuoteFormat
        {
            get
            {
                return quoteFormat;
            }
            set
            {
                quoteFormat = value;
            }
        }

        #region SQLDataProvider Members

        public override void OpenFromConfig(string configName)
        {
            ConnectionStringSettings cs = ConfigurationManager.ConnectionStrings[configName];

            // The connection string entry's ProviderName selects the factory, so FactoryName is
            // not consulted on this path.
            factory = DbProviderFactories.GetFactory(cs.ProviderName);
            cmdBuilder = factory.CreateCommandBuilder();

            ConnectionString = cs.ConnectionString;
            Open();
        }

        public override SQLBlockBuilder GetSQLBuilder()
        {
            // Statements are always built by PostgreSqlStmtBuilder, over a connection obtained
            // from GetConnection.
            return new PostgreSqlStmtBuilder(this, GetConnection());
        }

        protected override void FillTypeMap()
        {
            base.FillTypeMap();
            // The base mappings are filled first, so PostgreSqlStmtBuilder entries are added on
            // top of them.
            PostgreSqlStmtBuilder.FillTypeMap(TypeMaps);
        }

        #endregion


        protected override Connection newConnection(string connectionString)
        {
            // The connection is opened right away and wrapped for the provider.
            DbConnection con = factory.CreateConnection();
            con.ConnectionString = connectionString;
            con.Open();
            return new Connection(this, con);
        }

        /// <summary>
        /// Reserves cacheSize values of a counter of the NN_Counters table (the one that AutoGenID keys use);
        /// the VERSION counter comes from the clock, as in the base provider. 0 for an unknown counter.
        /// </summary>
        public override void GetCounterValues(string counter, int cacheSize, out long currentValue, out long maxValue)
        {
            // The comparison ignores case, so "version" is also handed to the base provider.
            if (String.Compare(counter, "VERSION", true) == 0)
            {
                base.GetCounterValues(counter, cacheSize, out currentValue, out maxValue);
                return;
            }
            // Both outputs stay 0 when no row matches the counter, which is the unknown-counter
            // result.
            currentValue = 0;
            maxValue = 0;
            Connection con = GetConnection();
            try
            {
                con.BeginTransaction();
                IDbCommand cmd = con.CreateCommand();
                IDbDataParameter id = cmd.CreateParameter();
                // One parameter, formatted with ParamNameFormat, is shared by the UPDATE and the
                // SELECT.
                id.ParameterName = string.Format(paramNameFormat, "id");
                id.DbType = DbType.String;
                id.Value = counter;
                cmd.Parameters.Add(id);
                // Both statements run in one transaction, so the SELECT reads the value this
                // UPDATE wrote. For example, a stored 100 with cacheSize 10 becomes 110, giving
                // maxValue 109 and currentValue 100. The reserved block is 100 to 109, and the
                // stored value is the next unreserved number.
                cmd.CommandText = "UPDATE " + SQLBlockBuilder.NNCounterTable + " SET CounterValue = CounterValue + " + cacheSize +
                    " WHERE CounterID = " + id.ParameterName;
                if (cmd.ExecuteNonQuery() == 1)
                {
                    cmd.CommandText = "SELECT CounterValue FROM " + SQLBlockBuilder.NNCounterTable + " WHERE CounterID = " + id.ParameterName;
                    maxValue = Convert.ToInt64(cmd.ExecuteScalar()) - 1;
                    currentValue = maxValue - cacheSize + 1;
                }
                // Commit is reached only if no statement throws. The finally block ends the
                // transaction and releases the connection in every case.
                con.Commit();
            }
            finally
            {
                con.EndTransaction();
                ReleaseConnection(con);
            }
        }

        protected override long BeginUpdate(Connection con)
        {
            {
                // The transaction is opened on con before the VERSION value is taken, and that
                // value is returned for the update.
                con.BeginTransaction();
                // Allocate a new version of the database, not used in SQL-Server
                return NextCounterValue("VERSION", 1);
            }
        }
    }

	public class FactoryNameEditor : System.Drawing.Design.UITypeEditor
	{
		/// <summary>
		/// The editor service, list box and selection are kept in fields so the selection handler
		/// can reach them.
		/// </summary>
		IWindowsFormsEditorService edSvc;
		ListBox lb;
		string selection;
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// The incoming value is kept, so closing the drop-down without a choice returns it
			// unchanged.
			selection = value as string;

			//  uses the IWindowsFormsEditorService to display a 
			//  drop-down UI in the Properties window.
			edSvc = (IWindowsFormsEditorService)
			   provider.GetService(typeof(IWindowsFormsEditorService));
			// Without the editor service no drop-down can be shown, so null is returned.
			if (edSvc == null) {
				return null;
			}

			//  creates a new ListBox to act as the UI for this editor.
			lb = new ListBox();
			// Add DbProvider factories
			DataTable dt = DbProviderFactories.GetFactoryClasses();
			foreach (DataRow row in dt.Rows)
			{
				// Invariant names are the strings that DbProviderFactories.GetFactory accepts in
				// Open.
				lb.Items.Add((string)row["InvariantName"]);
			}

			//  adds an event handler to be notified when the 
			//  value of the ListBox changes.
			lb.SelectedIndexChanged += new EventHandler(lb_SelectedIndexChanged);

			// drops down the ListBox.
			edSvc.DropDownControl(lb);

			return selection;
		}

		//  stores the selected provider name and closes the drop-down.
		private void lb_SelectedIndexChanged(object sender, EventArgs e)
		{
			// An index of -1 keeps the previous selection, but the drop-down still closes.
			if (lb.SelectedIndex >= 0)
			{
				selection = lb.SelectedItem as string;
			}
			edSvc.CloseDropDown();
		}
	}

}
