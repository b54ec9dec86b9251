/*
 * Implements the SQL Server variant of the SQL data provider. It opens SqlConnection objects for
 * the pool, builds SqlServer2005StmtBuilder instances and registers extra type mappings. The
 * NN_NextValue stored procedure supplies both counter ranges and update version numbers. Import
 * browsing goes to a new SqlServer2005ImportManager on each call, and the boolean and string
 * properties are plain settings grouped as Upgrade or Runtime.
 */
using System;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Base.DataProviders;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data;


namespace Norrinex.ORMapper.DataProviders
{
	[SQLProviderGuid("91510608-8809-4020-8897-fba057e22d54")]
	public class SqlServer2005Provider : SQLDataProvider
	{
		public SqlServer2005Provider(string name) : base(name)
		{
		}

		string	upgradeRules;
		[System.ComponentModel.Category("Upgrade")]
		[System.ComponentModel.Editor(typeof(SqlrulePathEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string UpgradeRules
		{
			get
			{
				return upgradeRules;
			}
			set
			{
				upgradeRules = value;
			}
		}

		bool grantRoles;
		[System.ComponentModel.Category("Upgrade")]
		public bool GrantRoles
		{
			get
			{
				return grantRoles;
			}
			set
			{
				grantRoles = value;
			}
		}

		bool noProcedures;
		[System.ComponentModel.Category("Upgrade")]
		public bool NoProcedures
		{
			get
			{
				return noProcedures;
			}
			set
			{
				noProcedures = value;
			}
		}


		bool constraints;
		[System.ComponentModel.Category("Upgrade")]
		public bool Constraints
		{
			get
			{
				return constraints;
			}
			set
			{
				constraints = value;
			}
		}

		bool useRowCount;
		[System.ComponentModel.Category("Runtime")]
		public bool UseRowCount
		{
			get
			{
				return useRowCount;
			}
			set
			{
				useRowCount = value;
			}
		}

		#region implementation of SQLDataProvider
		/// <summary>
		/// Connections are opened before wrapping, so the pool only ever holds live connections.
		/// </summary>
		protected override Connection newConnection(string connectionString)
		{
			SqlConnection con = new SqlConnection(connectionString);
			con.Open();
			return new Connection(this, con);
		}
		/// <summary>
		/// Each builder takes its own connection from the pool.
		/// </summary>
		public override SQLBlockBuilder GetSQLBuilder()
		{
			return new SqlServer2005StmtBuilder(this, GetConnection());
		}
		/// <summary>
		/// Runs from the base constructor. Version-specific types are added first, then bigint and
		/// uniqueidentifier, then the base list.
		/// </summary>
		protected override void FillTypeMap()
		{
			FillVersionSpecificTypes();
			TypeMaps.Add(new SQLTypeMap("bigint", typeof(Int64), DbType.Int64));
			// for 2k5, has built-in support for GUIDs
			SQLTypeMap typeGuid = new SQLTypeMap("uniqueidentifier", typeof(Guid), DbType.Guid);
			typeGuid.DefaultValue = "newid()";
			TypeMaps.Add(typeGuid);
			base.FillTypeMap();
		}
		/// <summary>
		/// Strings and binaries longer than 2000, or with no length, become (max). The xml mapping
		/// gets an empty default.
		/// </summary>
		protected virtual void FillVersionSpecificTypes()
		{
			TypeMaps.Add(new SQLTypeMapWithVarLength("nvarchar", typeof(string), DbType.String, 2000));
			TypeMaps.Add(new SQLTypeMapWithVarLength("varbinary", typeof(byte[]), DbType.Binary, 2000));
			SQLTypeMap typeXml = new SQLTypeMap("xml", typeof(System.Xml.XmlReader), DbType.Xml);
			typeXml.DefaultValue = "";
			TypeMaps.Add(typeXml);
		}
		/// <summary>
		/// Reserves cacheSize values of the named counter in its own transaction and returns the
		/// first two bigint columns. Both outputs are 0 if the procedure returns no row. The
		/// connection is released even on failure.
		/// </summary>
		public override void GetCounterValues(string counter, int cacheSize, out long currentValue, out long maxValue)
		{
			Connection con = null;
			try
			{
				con = GetConnection();
				con.BeginTransaction();
				SqlCommand cmd = (SqlCommand)con.CreateCommand();
				cmd.CommandText = "NN_NextValue";
				cmd.Parameters.Add("@CounterID", SqlDbType.NVarChar).Value = counter;
				cmd.Parameters.Add("@CacheSize", SqlDbType.Int).Value = cacheSize;
				cmd.CommandType = CommandType.StoredProcedure;
				SqlDataReader rd = cmd.ExecuteReader();
				if (rd.Read())
				{
					currentValue = rd.GetInt64(0);
					maxValue = rd.GetInt64(1);
				}
				else
				{
					currentValue= 0; 
					maxValue = 0;
				}
				rd.Dispose();
				con.Commit();
			}
			finally
			{
				ReleaseConnection(con);
			}
		}
		/// <summary>
		/// Begins a transaction that stays open on the connection for Update to commit. It then
		/// reserves one value of the VERSION counter, and throws errNoVersion if no row comes back.
		/// </summary>
		protected override long BeginUpdate(Connection con)
		{
			con.BeginTransaction();
			SqlCommand cmd = (SqlCommand)con.CreateCommand();
			cmd.CommandText = "NN_NextValue";
			cmd.Parameters.Add("@CounterID", SqlDbType.NVarChar).Value = "VERSION";
			cmd.Parameters.Add("@CacheSize", SqlDbType.Int).Value = 1;
			cmd.CommandType = CommandType.StoredProcedure;
			using (SqlDataReader rd = cmd.ExecuteReader())
			{
				if (rd.Read())
				{
					return rd.GetInt64(0);
				}
				throw new FendatoException(Provider_errors.SR.errNoVersion); 
			}
		}
		public override string[] GetImport(ImportDBObject importObject)
		{
			ImportManager manager = new SqlServer2005ImportManager(this);
			return manager.GetLines(importObject);
		}

		public override ImportDBObject GetImports()
		{
			ImportDBObject obj = new ImportDBObject("SQL Server 2005 imports", false);
			ImportManager manager = new SqlServer2005ImportManager(this);
			manager.FillRoot(obj);
			return obj;
		}
		#endregion
	}
}
