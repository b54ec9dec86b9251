using System;
using System.Data;
using System.Data.OracleClient;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml;
using Norrinex.ORMapper.Base;

namespace Norrinex.ORMapper.DataProviders
{
	/// <summary>Specific provider for Oracle database servers</summary>
	[SQLProviderGuid("CAEF5E62-B053-4c04-B5FE-672597597527")]
	public class OracleProvider : SQLDataProvider
	{
		#region constructors

		/// <summary>(Important) Default constructor</summary>
		/// <param name="name">Identifying name of the provider</param>
		public OracleProvider(String name)
			: base(name)
		{
		}
		#endregion

		#region properties

		/// <summary>Path of a file which defines upgrade scripts for converting database from one version to another</summary>
		/// <value>A windows filename.</value>
		[Editor(typeof(SqlrulePathEditor), typeof(UITypeEditor)), Category("Upgrade")]
		public String UpgradeRules
		{
			get
			{
				return upgradeRules;
			}
			set
			{
				upgradeRules=value;
			}
		}
		private String upgradeRules;

		/// <summary>
		/// Do not create stored procedures (counter)
		/// </summary>
		/// <remarks>Use this if the database user has insufficient privileges to create stored procedures (value=true).</remarks>
		[Category("Upgrade")]
		public bool NoProcedures
		{
			get
			{
				return(noProcedures);
			}
			set
			{
				noProcedures=value;
			}
		}

		/// <summary>
		/// Create constraints when making the database
		/// </summary>
		/// <remarks>A constraint is a predefined condition which must be met when inserting records in a table.
		/// If constraints are not created, errors may not be signalled when the database is fed with not-valid data;
		/// on the other hand, if they are created incorrectly, they may inhibit updating the database (because
		/// the 'natural' update sequence may be in conflict with the specified constraints).</remarks>
		[Category("Upgrade")]
		public bool Constraints
		{
			get
			{
				return constraints;
			}
			set
			{
				constraints=value;
			}
		}
		private bool noProcedures;
		private bool constraints;
		#endregion
		#region Methods

		protected override void FillTypeMap()
		{
			// The same database type name serves several .NET types. NUMBER covers decimal, bool
			// and the integer sizes, which are told apart by the minimum precision passed in.
			TypeMaps.Add(new SQLTypeMapOracleWithLength("NVARCHAR2", typeof(String), DbType.String, 2000));
			TypeMaps.Add(new SQLTypeMapOracleWithLength("VARCHAR2", typeof(String), DbType.String, 2000));
			TypeMaps.Add(new SQLTypeMapOracleDecimal("NUMBER", typeof(decimal), DbType.Decimal));
			// The precisions cover each type's largest value: 32767 has 5 digits, 2147483647 has
			// 10, and 9223372036854775807 has 19.
			TypeMaps.Add(new SQLTypeMapOracleNumber("NUMBER", typeof(bool), DbType.Boolean, 1));
			TypeMaps.Add(new SQLTypeMapOracleNumber("NUMBER", typeof(Int16), DbType.Int16, 5));
			TypeMaps.Add(new SQLTypeMapOracleNumber("NUMBER", typeof(Int32), DbType.Int32, 10));
			TypeMaps.Add(new SQLTypeMapOracleNumber("NUMBER", typeof(Int64), DbType.Int64, 19));
			// Guids are stored as text. Their default string form is 36 characters, which fits
			// within the 39 required here.
			TypeMaps.Add(new SQLTypeMapOracleGuid("VARCHAR2", typeof(Guid), DbType.String, 39));
			TypeMaps.Add(new SQLTypeMap("FLOAT", typeof(Double), DbType.Double));
			SQLTypeMap dateMap=new SQLTypeMap("DATE", typeof(DateTime), DbType.DateTime);
			// New DATE columns default to the server's current date through SYSDATE.
			dateMap.DefaultValue="SYSDATE";
			TypeMaps.Add(dateMap);
			TypeMaps.Add(new SQLTypeMap("NCLOB", typeof(String), DbType.String));
			TypeMaps.Add(new SQLTypeMapOracleWithLength("RAW", typeof(Byte[]), DbType.Binary, 2000));
			TypeMaps.Add(new SQLTypeMap("BLOB", typeof(Byte[]), DbType.Binary));
			// XML gets stored in a CLOB field
			TypeMaps.Add(new SQLTypeMap("NCLOB", typeof(XmlReader), DbType.String));
		}

		#region functions overridden from base class
		protected override long BeginUpdate(Connection con)
		{
			// The transaction begun here is not ended in this method.
			con.BeginTransaction();
			OracleCommand command=(OracleCommand)con.CreateCommand();
			command.CommandText="NN_NEXTVALUE";
			// Draws one value (cache size 1) from the "VERSION" counter.
			command.Parameters.Add("P_COUNTERID", OracleType.VarChar).Value="VERSION";
			command.Parameters.Add("P_CACHESIZE", OracleType.Number).Value=1;
			command.Parameters.Add("NEXTVALUE", OracleType.Number).Direction=ParameterDirection.Output;
			command.CommandType=CommandType.StoredProcedure;
			command.ExecuteNonQuery();
			// Index 2 is NEXTVALUE, the third parameter added, so this depends on the order of the
			// Add calls above.
			return Convert.ToInt64(command.Parameters[2].Value);
		}


		/// <summary>Creates a database connection</summary>
		/// <param name="connectionString">String to be used for opening the connection</param>
		/// <returns>A Connection</returns>
		protected override Connection newConnection(String connectionString)
		{
			OracleConnection sqlCon=new OracleConnection(connectionString);
			// The connection is opened before being wrapped, so callers receive a ready
			// connection.
			sqlCon.Open();
			Connection retCon=new Oracle10Connection(this, sqlCon);
			return(retCon);
		}

		/// <summary>Creates a builder to describe a SQL query</summary>
		/// <returns>A query description (not the query itself).</returns>
		public override SQLBlockBuilder GetSQLBuilder()
		{
			return new OracleStmtBuilder(this, GetConnection());
		}

		public override object GetResultValue(IDataReader rd, int pos, Type resultType)
		{
			// Reading the provider-specific value keeps the full precision of OracleNumber. Every
			// other type is handled by the base class.
			object result = ((OracleDataReader)rd).GetOracleValue(pos);
			if(result is OracleNumber)
			{
				OracleNumber onResult = (OracleNumber) result;
				// An Oracle null number is returned as DBNull rather than .NET null, so the
				// callers' DBNull handling applies.
				if(onResult.IsNull)
				{
					// Oracle-null is automatically getting .NET null.
					// We chose to entail .NET DBNull SDBNull flags processing.
					return DBNull.Value;
				}
				// The text may use a comma as decimal separator, so it is normalised before
				// invariant parsing: "12,5" becomes "12.5", which gives 12.5m.
				string s = ((OracleNumber)result).ToString().Replace(',', '.');
				try
				{
					// otherwise we can lose precision if to use Decimal.Parse(string)
					return decimal.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
				}
				catch (Exception e)
				{
					// The failing text is kept in the message so the unparsable value can be seen.
					throw new ArgumentException("Failure to convert value: " + s, e);
				}
			}
			else
			{
				return base.GetResultValue (rd, pos, resultType);
			}
		}


		/// <summary>Calls a database function to obtain a series of successive numeric identifiers.</summary>
		/// <param name="counter">Name of counter</param>
		/// <param name="cacheSize">Number of counter values to reserve</param>
		/// <param name="currentValue">(Output) Current counter value</param>
		/// <param name="maxValue">(Output) Maximum counter value allowed by the counter</param>
		/// <remarks>currentValue and maxValue will be set if everything went ok, otherwise this function
		/// will throw an exception</remarks>
		public override void GetCounterValues(String counter, int cacheSize, out long currentValue, out long maxValue)
		{
			Connection con=null;
			try
			{
				con=this.GetConnection();
				con.BeginTransaction();
				OracleCommand command=(OracleCommand)con.CreateCommand();
				command.CommandText="NN_NEXTVALUE";
				command.Parameters.Add("P_COUNTERID", OracleType.VarChar).Value=counter;
				command.Parameters.Add("P_CACHESIZE", OracleType.Number).Value=cacheSize;
				command.Parameters.Add("NEXTVALUE", OracleType.Number).Direction=ParameterDirection.Output;
				command.CommandType=CommandType.StoredProcedure;
				// The -1 sentinels detect a missing NEXTVALUE output. A procedure that really
				// returns -1 is also treated as a failure.
				currentValue=-1;
				maxValue=-1;
				command.ExecuteNonQuery();
				foreach(OracleParameter param in command.Parameters)
				{
					if(param.ParameterName=="NEXTVALUE")
					{
						currentValue=Convert.ToInt64(param.Value);
						// The reserved range ends cacheSize values further on: current 100 with
						// cache size 10 gives a maximum of 110.
						maxValue=currentValue+cacheSize;
						break;
					}
				}
				if(currentValue==-1)
				{
					throw new Exception("Procedure failed");
				}
				// Commit is only marked on success. On an exception the flag stays false, and the
				// connection is still passed to ReleaseConnection.
				con.Commit();
			}
			finally
			{
				ReleaseConnection(con);
			}
		}
		/// <summary>Appends all defined views, procedures, and functions</summary>
		/// <returns>The appended packaged in an ImportDBObject</returns>
		public override ImportDBObject GetImports()
		{
			ImportDBObject rootNode=new ImportDBObject("Oracle imports", false);
			ImportManager manager=new OracleImportManager(this);
			manager.FillRoot(rootNode);
			return(rootNode);
		}

		/// <summary>Evaluates import nodes for their import script</summary>
		/// <param name="importObject">The node defining the imports</param>
		/// <returns>Command lines for the Database tool to execute.</returns>
		public override String[] GetImport(ImportDBObject importObject)
		{
			ImportManager manager=new OracleImportManager(this);
			return(manager.GetLines(importObject));
        }
		#endregion
		#endregion

		#region subclass Oracle10Connection

		/// <summary>
		/// Adds nothing to Connection.
		/// </summary>
		protected class Oracle10Connection : Connection
		{
			public Oracle10Connection(SQLDataProvider provider, System.Data.Common.DbConnection con) : base(provider, con)
			{
			}
		}
		#endregion
	}

	#region SQLTypeMap for Oracle

	/// <summary>Describes a database field type which can contain integral numbers</summary>
	/// <remarks>Different kinds of integral numbers all use the same kind of data type</remarks>
	public class SQLTypeMapOracleNumber : SQLTypeMap
	{
		protected int minLen;
		public SQLTypeMapOracleNumber(string dbTypeName, Type persistType, DbType dbType, int minLength) : base(dbTypeName, persistType, dbType)
		{
			minLen = minLength;
		}

		public override string FieldDefinition(FieldValueAttribute field)
		{
			// Appends the minimum precision, so the Int32 map defines a column ending in "(10)".
			return base.FieldDefinition(field) + "(" + minLen.ToString() + ")";
		}
		public override string ParamDefinition (FieldValueAttribute field)
		{
			// Parameters are declared without the precision suffix that FieldDefinition adds.
			return base.FieldDefinition (field);
		}
		public override bool IsSuitableFor(FieldValueAttribute field, SQLFieldInfo fieldInfo)
		{
			// A column with too few digits is rejected: a precision-5 column does not suit the
			// Int32 map, which needs 10.
			if(fieldInfo.Precision<minLen)
			{
				return(false);
			}
			return(base.IsSuitableFor (field, fieldInfo));
		}
	}
	/// <summary>Describes a database field type which can contain decimal numbers</summary>
	/// <remarks>Different kinds of decimal numbers all use the same kind of data type.
	/// However, Oracle cannot handle them natively.</remarks>
	public class SQLTypeMapOracleDecimal : SQLTypeMapForDecimal
	{
		public SQLTypeMapOracleDecimal(String dbTypeName, Type persistType, DbType dbType) : base(dbTypeName, persistType, dbType)
		{
		}
		public override String ParamDefinition(FieldValueAttribute field)
		{
			// Parameters use the bare type name, without precision or scale.
			return(DbTypeName);
		}
	}

	// XML strings are stored in NCLOB fields
	public class SQLTypeMapOracleXml : SQLTypeMap
	{
		public SQLTypeMapOracleXml(String dbTypeName, Type persistType, DbType dbType) : base(dbTypeName, persistType, dbType)
		{
		}
		public override String ParamDefinition(FieldValueAttribute field)
		{
			// Always NVARCHAR2, whatever type name the map was built with.
			return("NVARCHAR2");
		}

	}

	/// <summary>Describes a database type which can contain a variable-length string</summary>
	/// <remarks>Oracle cannot handle variable-length data types natively, so we need a new subclass.</remarks>
	public class SQLTypeMapOracleWithLength : SQLTypeMapWithLength
	{
		public SQLTypeMapOracleWithLength(String dbTypeName, Type persistType, DbType dbType, int maxLength) : base(dbTypeName, persistType, dbType, maxLength)
		{
		}
		public override String ParamDefinition(FieldValueAttribute field)
		{
			// Parameters use the bare type name, without the length.
			return(DbTypeName);
		}
	}
	/// <summary>Type Map for GUID values</summary>
	public class SQLTypeMapOracleGuid : SQLTypeMap
	{
		protected int minLen;
		public SQLTypeMapOracleGuid(string dbTypeName, Type persistType, DbType dbType, int minLength)
			: base(dbTypeName, persistType, dbType)
		{
			minLen = minLength;
		}

		public override string FieldDefinition(FieldValueAttribute field)
		{
			return base.FieldDefinition(field) + "(" + minLen.ToString() + ")";
		}
		public override string ParamDefinition(FieldValueAttribute field)
		{
			return base.FieldDefinition(field);
		}
		public override bool IsSuitableFor(FieldValueAttribute field, SQLFieldInfo fieldInfo)
		{
			// Checks the column length rather than its precision, because Guids are stored as
			// text.
			if (fieldInfo.Length < minLen)
			{
				return (false);
			}
			return (base.IsSuitableFor(field, fieldInfo));
		}
		public override IDbDataParameter CreateParamFor(IDbCommand command, object paramValue)
		{
			// null and DBNull pass through unchanged. Any other value must be a Guid, or the cast
			// throws InvalidCastException.
			if (paramValue == null || paramValue is System.DBNull)
				return (base.CreateParamFor(command, paramValue));
			Guid guid = (Guid)paramValue;
			// Sent as text in the same 36-character form that is stored.
			return base.CreateParamFor(command, guid.ToString());
		}
	}
	/// <summary>Describes a database type which can contain a variable-length string</summary>
	/// <remarks>Again, variable-length data types cannot be declared, so we need a new class.
	/// In this case, we need a multi-byte-string here.</remarks>
	public class SQLTypeMapOracleString : SQLTypeMapWithLength
	{
		public SQLTypeMapOracleString(String dbTypeName, Type persistType, DbType dbType, int maxLength) : base(dbTypeName, persistType, dbType, maxLength)
		{
		}

		public override String ParamDefinition(FieldValueAttribute field)
		{
			return(DbTypeName);
		}
	}
	#endregion

	internal class OracleImportManager : ImportManager
	{
		internal OracleImportManager(OracleProvider provider) : base(provider)
		{
		}

		protected override void FillTablesQuery(IDbCommand cmd)
		{
			// user_tables lists only the tables owned by the connected user, which is why no
			// schema name is returned.
			cmd.CommandText="SELECT table_name AS \"tableName\", null as \"schemaName\" FROM user_tables";
		}
		protected override String FillViewsQuery(IDbCommand cmd)
		{
			cmd.CommandText="SELECT VIEW_NAME AS \"viewName\", null as \"schemaName\", TEXT as \"definition\" FROM SYS.USER_VIEWS ";
			// The query is set on cmd. The return value is always null.
			return(null);
		}
	}
}
