/*
 * Implements an SQL-backed data provider on top of a connection pool, a list of SQL type mappings
 * and a statement builder that derived classes supply through GetSQLBuilder. Open creates the pool
 * lists and checks one connection. GetConnection and ReleaseConnection then share the pool and
 * freePool lists under a lock on freePool, and Close succeeds only when every pooled connection
 * has been returned. Schema generation, queries, key lookups and updates all run through a
 * builder. Query readers return flat rows whose string header columns name the class and fields
 * that follow; ParseResult turns these into one DataTable per class. Update runs inserts, then
 * updates, then deletes on the builder's connection and commits it once at the end.
 */
using System;
using System.Data;
using System.Text;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Base.DataProviders;
using System.Xml;
using System.Collections.Generic;
using System.Configuration;
namespace Norrinex.ORMapper.DataProviders
{
	public abstract class SQLDataProvider : OdbDataProvider 
	{
		[Translatable]
		const string	errNoConnectionString	="You must specify a connection string.";
		[Translatable]
		const string	errBusy		= "The database connection cannot be closed right now";
		[Translatable]
		const string	errOpen		= "Database connection already open";

		bool			connectionsPooled;
		SQLTypeMapCollection typeMaps;
		/// <summary>
		/// Pooling is on by default. FillTypeMap is virtual and runs here, so a derived override
		/// executes before the derived constructor body and cannot rely on fields that body sets.
		/// </summary>
		protected SQLDataProvider(string name) : base(name) 
		{
			connectionsPooled = true;
			typeMaps = new SQLTypeMapCollection();
			FillTypeMap();
		}
		/// <summary>
		/// Base mappings shared by all SQL providers; derived overrides may add their own entries
		/// before or after calling this.
		/// </summary>
		protected virtual void FillTypeMap()
		{
			typeMaps.Add(new SQLTypeMap("bit", typeof(bool), DbType.Boolean));
			typeMaps.Add(new SQLTypeMap("smallint", typeof(Int16), DbType.Int16));
			typeMaps.Add(new SQLTypeMap("int", typeof(int), DbType.Int32));
			typeMaps.Add(new SQLTypeMap("float", typeof(double), DbType.Double));
			typeMaps.Add(new SQLTypeMap("datetime", typeof(DateTime), DbType.DateTime));
			typeMaps.Add(new SQLTypeMapForDecimal("decimal", typeof(decimal), DbType.Decimal));
		}
		[System.ComponentModel.Category("Runtime")]
		public bool UseConnectionsPooling
		{
			get
			{
				return connectionsPooled;
			}
			set
			{
				connectionsPooled = value;
			}
		}

		public override string Description
		{
			get
			{
				return this.connectionString;
			}
		}

		/// <summary>
		/// Only null or zero-length strings are rejected; a whitespace-only string passes.
		/// </summary>
		public override void VerifySettings()
		{
			if (connectionString == null || connectionString.Length ==0)
				throw new FendatoException("errNoConnectionString", errNoConnectionString);
		}


		[System.ComponentModel.Browsable(false)]
		public SQLTypeMapCollection TypeMaps
		{
			get
			{
				return typeMaps;
			}
		}

		/// <summary>
		/// Returns null under ManualUpgrade. Otherwise it opens the provider if it is closed
		/// (freePool is null only when closed). With fRename it emits only the Rename phase.
		/// Without it, it emits the schema and then four phases, each running over all classes and
		/// then all queries, so every base table comes before any history table, view or procedure.
		/// </summary>
		public override string[] GetSchemaChanges(bool fRename)
		{
			if (ManualUpgrade)
				return null;
			if (freePool == null)
				Open();
			string[] retVal;
			using (SQLBlockBuilder builder = GetSQLBuilder())
			{
				if (fRename)
				{
					foreach(OdbClassManager.OdbClassInfo clInfo in OdbClassManager.AllClasses)
					{
							builder.DefineClass(clInfo, EmitPhases.Rename);
					}
					foreach(OdbClassManager.OdbQueryInfo queryInfo in OdbClassManager.AllQueries)
					{
						builder.DefineQueryProcedure(queryInfo, EmitPhases.Rename);
					}
					retVal= builder.Statements;
				}
				else
				{
					builder.DefineSchema();
					foreach(EmitPhases phase in new EmitPhases[]{
						EmitPhases.TableBase, EmitPhases.TableHistory, EmitPhases.Views, EmitPhases.Procedures})
					{
							foreach(OdbClassManager.OdbClassInfo clInfo in OdbClassManager.AllClasses)
							{
								builder.DefineClass(clInfo, phase);
							}
							foreach(OdbClassManager.OdbQueryInfo queryInfo in OdbClassManager.AllQueries)
							{
								builder.DefineQueryProcedure(queryInfo, phase);
							}
					}
					retVal= builder.Statements;
				}
			}
			return retVal;

		}

		/// <summary>
		/// Static, so handlers see commands from every provider instance.
		/// </summary>
		public static event SQLCommandEventHandler BeforeExecuteCommand;
		public static event SQLCommandEventHandler AfterExecuteCommand;
		public abstract SQLBlockBuilder GetSQLBuilder();

		string	connectionString;

		[System.ComponentModel.Editor(typeof(ConnectionStringEditor),typeof(System.Drawing.Design.UITypeEditor))]
		public string ConnectionString
		{
			get
			{
				return connectionString;
			}
			set
			{
				connectionString = value;
			}
		}
		private bool manualUpgrade;

		[System.ComponentModel.Category("Upgrade")]
		public bool ManualUpgrade
		{
			get
			{
				return manualUpgrade;
			}
			set
			{
				manualUpgrade = value;
			}
		}

		private bool threadUser;
		[System.ComponentModel.Category("Upgrade")]
		public bool ThreadUser
		{
			get
			{
				return threadUser;
			}
			set
			{
				threadUser = value;
			}
		}

		/// <summary>
		/// pool tracks every pooled connection created since Open, and freePool holds the idle
		/// ones. A null freePool means closed, and the freePool list object is also the lock for
		/// both lists.
		/// </summary>
		List<Connection>	pool;
		List<Connection> freePool;
		/// <summary>
		/// Refuses to close while any connection is checked out (counts differ). Errors from
		/// closing individual connections are swallowed, and both lists are reset so Open can run
		/// again.
		/// </summary>
		public override void Close() 
		{
			if (freePool == null)
				return;
			lock(freePool)
			{
				if (freePool.Count != pool.Count)
					throw new FendatoException("errBusy", errBusy);
				foreach(Connection con in pool)
				{
					try
					{
						con.Close();
					}
					catch(Exception)	// we ignore exceptions raised here.
					{
					}
				}
				pool = null;
				freePool = null; 
			}
		}

		/// <summary>
		/// Borrowing one connection here proves the connection string works. If it fails, the lists
		/// are cleared so the provider stays closed. On success the connection goes to the free
		/// pool, or is closed at once when pooling is off.
		/// </summary>
		public override void Open() 
		{
			if (freePool != null)
				throw new FendatoException("errOpen", errOpen);

			pool = new List<Connection>();
			freePool = new List<Connection>();
			Connection initialConnection = null;
			try
			{
				initialConnection = GetConnection();
			}
			catch(Exception ex)
			{
				pool = null;
				freePool = null;
				throw ex;
			}
			ReleaseConnection(initialConnection);
		}

		public virtual void OpenFromConfig(string configName)
		{
			// The indexer returns null for an unknown name, so the next statement then throws
			// NullReferenceException instead of a provider error.
			ConnectionStringSettings css = ConfigurationManager.ConnectionStrings[configName];
			ConnectionString = css.ConnectionString;
			Open();
		}

		/// <summary>
		/// Without pooling, each call opens a fresh untracked connection. With pooling, it reuses
		/// an idle connection or creates one and adds it to pool.
		/// </summary>
		public virtual Connection GetConnection()
		{
			if (freePool == null)
				throw new FendatoException(Provider_errors.SR.errNoConnection);
			if (!connectionsPooled)
				return newConnection(connectionString);
			lock(freePool)
			{
				if (freePool.Count == 0)
				{
					try
					{
						Connection con = newConnection(connectionString);
						pool.Add(con);
						return con;
					}
					catch(Exception)
					{
						throw;
					}
				}
				// Takes from the end, so the most recently released connection is reused first and
				// RemoveAt shifts nothing.
				Connection retVal = freePool[freePool.Count-1];
				freePool.RemoveAt(freePool.Count-1);
				return retVal;
			}
		}
		protected abstract Connection newConnection(string connectionString);
		/// <summary>
		/// A null argument is ignored, so finally blocks can call this even when GetConnection
		/// threw. Any open transaction is ended before the connection returns to the free pool. If
		/// that fails, the connection is dropped from pool and closed, the error is rethrown, and
		/// pool shrinks so Close's count check still balances.
		/// </summary>
		public virtual void ReleaseConnection(Connection con)
		{
			if (con == null)
				return;
			if (!connectionsPooled)
			{
				con.EndTransaction();
				con.Close();
				return;
			}
			lock(freePool)
			{
				try
				{
					con.EndTransaction();
				}
				catch(Exception ex)
				{
					pool.Remove(con);
					try
					{
						con.Close();
					}
					catch(Exception)
					{}
					throw ex;
				}
				freePool.Add(con);
			}
		}
		internal void ReleaseSQLBuilder(SQLBlockBuilder builder)
		{
			ReleaseConnection(builder.CurrentConnection);
		}
		/// <summary>
		/// Runs one statement on a pooled connection and commits it; the connection is returned
		/// even if execution fails.
		/// </summary>
		public override void ExecSchemaChange(string change)
		{
			Connection con = null;
			try
			{
			con = GetConnection();
			IDbCommand cmd = con.CreateCommand();
			cmd.CommandText = change;
			cmd.ExecuteNonQuery();
			con.Commit();
			}
			finally
			{
				ReleaseConnection(con);
			}
		}
		/// <summary>
		/// Borrows and returns one connection; doThrow chooses between rethrowing the failure and
		/// returning false.
		/// </summary>
		public bool TestConnection(bool doThrow)
		{
			try
			{
				ReleaseConnection(GetConnection());
			}
			catch(Exception)
			{
				if (doThrow)
					throw;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Each table in queries names a query, and each row is one request carrying $maxElements,
		/// $fromElement and an optional $group. groupExpr carries over from earlier rows when a
		/// table lacks $group.
		/// </summary>
		public override DataSet ExecQuery(DataSet queries) 
		{

			using (SQLBlockBuilder builder = GetSQLBuilder())
			{
				DataSet dsRetVal = new DataSet();
				OdbClassManager.OdbQueryInfo enforcedQueryInfo = null;
				bool mixedQueries = false;
				string	groupExpr = null;
				foreach (DataTable tbl in queries.Tables)
				{
					OdbClassManager.OdbQueryInfo queryInfo= OdbClassManager.GetQueryInfo(tbl.TableName, true);
					// Tracks whether all tables use one query. Tables A, A leave enforcedQueryInfo
					// as A. Tables A, B set it to null and mixedQueries to true, which stays set
					// for the rest of the loop.
					if (enforcedQueryInfo == null && !mixedQueries)
						enforcedQueryInfo = queryInfo;
					else if (enforcedQueryInfo != queryInfo)
					{
						enforcedQueryInfo = null;
						mixedQueries = true;
					}
					foreach (DataRow queryRow in tbl.Rows)
					{
						int maxElements = (int)queryRow["$maxElements"];
						int fromElement = (int)queryRow["$fromElement"];
						if (tbl.Columns.Contains("$group"))
							groupExpr = (string)queryRow["$group"];
						
						try
						{
							ParseResult(fromElement, maxElements, dsRetVal, 
								builder.ExecuteQuery(new SQLBlockBuilder.StmtContext(queryInfo), queryRow, maxElements, groupExpr));
						}
						finally
						{
							// Called after every row, even if parsing throws.
							builder.RelaseCommand();
						}
					}
				}
				// Group processing runs only when every table used the same query.
				if (enforcedQueryInfo != null)
				{
					return ProcessGroupQuery(dsRetVal, enforcedQueryInfo, groupExpr);
				}
				return dsRetVal;
			}
		}

		/// <summary>
		/// Lists tables first, then views, from the builder's catalog queries.
		/// </summary>
		public override List<ImportItem> EnumImports()
		{
			List<ImportItem> retVal = new List<ImportItem>();
			using (SQLBlockBuilder builder = GetSQLBuilder())
			{
				foreach(SQLBlockBuilder.ObjectName name in builder.GetTables())
				{
					retVal.Add(CreateTableImport(name));
				}
				foreach(SQLBlockBuilder.ObjectName name in builder.GetViews())
				{
					retVal.Add(CreateViewImport(name));
				}
			}
			return retVal;
		}

		protected virtual ImportItem CreateTableImport(SQLBlockBuilder.ObjectName tableName)
		{
			return new SQLTableItem(tableName);
		}

		protected virtual ImportItem CreateViewImport(SQLBlockBuilder.ObjectName viewName)
		{
			return new SQLViewItem(viewName);
		}


		
		/// <summary>
		/// Each reader row is a sequence of segments. A segment starts with a string header that is
		/// split on ';', and it spans parts.Length-1 columns: the header, then fields named
		/// parts[1]..parts[Length-2]. For example, "DOrder;Id;Total;" gives four parts, fields at
		/// header+1 and header+2, and the next header at header+3. For a 'B' header, the column
		/// after it holds the joined class name, or NULL when nothing was joined, in which case the
		/// segment is skipped.
		/// </summary>
		protected virtual void ParseResult(int fromRow, int maxRows, DataSet dsResult, System.Data.IDataReader rd)
		{
			OdbClassManager.OdbClassInfo enumInfo = null;
			DataTable dtSource = null;
			// Now iterate through
			while(rd.Read())
			{
				DataRow currRow = null;
				// skip rows
				if (fromRow--<=0)
				{
					for(int ctr=0; ctr<rd.FieldCount; ) 
					{
						string[] parts = rd.GetString(ctr).Split(';');
						int currBase = ctr;
						ctr++;
						if (parts[0][0] == 'D')	// Default .. no join
						{
							// The previous segment's row is finished when the next header starts.
							if (currRow != null)
								AcceptRow(dtSource, currRow, enumInfo);
							enumInfo = OdbClassManager.GetClassInfo(parts[0].Substring(1), true);
							dtSource = ParseAddTable(dsResult, enumInfo);
							currRow = dtSource.NewRow();
						}
						if (parts[0][0] == 'B')	// join
						{
							if (currRow != null)
								AcceptRow(dtSource, currRow, enumInfo);
							if (rd.IsDBNull(ctr))
							{
								enumInfo = null;
								currRow = null;
								ctr = currBase + parts.Length - 1;
								continue;
							}
							else
							{
								enumInfo = OdbClassManager.GetClassInfo(rd.GetString(ctr), true);
								dtSource = ParseAddTable(dsResult, enumInfo);
								currRow = dtSource.NewRow();
							}
						}
						if (enumInfo != null)
						{
							while(ctr-currBase < parts.Length-1)
							{
								DataColumn colTarget = dtSource.Columns[parts[ctr-currBase]];
								if (!rd.IsDBNull(ctr))
								{
									currRow[colTarget] = GetResultValue(rd, ctr, colTarget.DataType);
								}
								ctr++;
							}
						}
						else
							ctr = currBase + parts.Length - 1;
					}
					// Accepts the last segment of the reader row.
					if (enumInfo != null)
						AcceptRow(dtSource, currRow, enumInfo);
					// is this the last row to be transferred?
					if((--maxRows) == 0)
						break;
				}
			}
			// The reader is closed by this method, not by the caller.
			rd.Close();
		}

		/// <summary>
		/// Drops rows the caller may not read and, for non-views, rows with a null primary key,
		/// such as an empty outer-join side. Added rows are marked Unchanged.
		/// </summary>
		protected virtual bool AcceptRow(DataTable dt, DataRow row, OdbClassManager.OdbClassInfo clInfo)
		{
			// verify the read rights
			if (!clInfo.HasReadRights())
			{
				return false;
			}
			// verify if we have valid key(s)
			if (!clInfo.IsView)
			{
			foreach(FieldValueAttribute attr in clInfo.PrimaryKeyProperties)
			{
				if (row[attr.EffectiveFieldName] == DBNull.Value)
					return false;
				}
			}
			dt.Rows.Add(row);
			row.AcceptChanges();
			return true;
		}
		/// <summary>
		/// Creates one table per class on its first appearance, with a column per persisted field.
		/// Void-typed fields are skipped and XmlReader fields are stored as strings.
		/// </summary>
		private DataTable ParseAddTable(DataSet dsResult, OdbClassManager.OdbClassInfo clInfo)
		{
			DataTable dt= null;
			// verify if the result already contains the table
			if (dsResult.Tables.Contains(clInfo.EffectiveClassName))
				dt = dsResult.Tables[clInfo.EffectiveClassName];
			else
			{
				dt = dsResult.Tables.Add(clInfo.EffectiveClassName);
				// create the parts of this table
				foreach(FieldValueAttribute attr in clInfo.AllFields)
				{
					if (attr.GetPersistType() == typeof(void))
						continue;
					// support for result mapping of XML fields
					if (attr.GetPersistType() == typeof(XmlReader))
						dt.Columns.Add(attr.EffectiveFieldName, typeof (string));
					else
						dt.Columns.Add(attr.EffectiveFieldName, attr.GetPersistType());
				}
			}
			return dt;
		}
		public override DataSet QueryByForeignKey(DataSet keys)
		{
			return ExecuteKeyQuery(keys, false);
		}
		/// <summary>
		/// Each table names a class and each row is one key. Passing 0 as maxRows reads every
		/// matching row.
		/// </summary>
		private DataSet ExecuteKeyQuery(DataSet queries, bool fPrimaryKey) 
		{
			using (SQLBlockBuilder builder = GetSQLBuilder())
			{
				DataSet dsRetVal = new DataSet();
				foreach (DataTable tbl in queries.Tables)
				{
					OdbClassManager.OdbClassInfo clInfo= OdbClassManager.GetClassInfo(tbl.TableName, true);
					foreach (DataRow r in tbl.Rows)
					{
						try
						{
							ParseResult(0, 0, dsRetVal, fPrimaryKey ? 
								builder.ExecutePKQuery(clInfo, r) 
								: builder.ExecuteFKQuery(clInfo, r));
						}
						finally
						{
							builder.RelaseCommand();
						}
					}
				}
				return dsRetVal;
			}
		}

		public override DataSet QueryByPrimaryKey(DataSet keys) 
		{
			return ExecuteKeyQuery(keys, true);
		}

		/// <summary>
		/// Takes the version from BeginUpdate on the builder's connection, then applies changes in
		/// three passes. AcceptChanges after each insert or update resets the row state, so later
		/// passes do not touch that row again. Inserted and updated rows are read back by primary
		/// key into the result. Deleted rows return nothing.
		/// </summary>
		public override DataSet Update(DataSet updateData)
		{
			using (SQLBlockBuilder builder = GetSQLBuilder())
			{
				builder.CurrentVersion = BeginUpdate( builder.CurrentConnection );
				DataSet retVal = new DataSet();
				List<OdbClassManager.OdbClassInfo> updates = GetTransactionClasses(updateData);
				SortToInsertOrder(updates);
				// add entities in the proper order
				foreach (OdbClassManager.OdbClassInfo clInfo in updates)
				{
					DataTable dt = updateData.Tables[clInfo.EffectiveClassName];
					foreach(DataRow r in dt.Rows)
					{
						// Insert, query back the set inserted
						if (r.RowState == DataRowState.Added)
						{
							builder.ExecuteCommand(new SQLBlockBuilder.StmtContext(clInfo, SQLBlockBuilder.SQLCrudOperations.Insert), r);
							r.AcceptChanges();
							try
							{
								ParseResult(0, 0, retVal, builder.ExecutePKQuery(clInfo, r));
							}
							finally
							{
								builder.RelaseCommand();
							}
						}
					}
				}
				// update entities
				foreach (OdbClassManager.OdbClassInfo clInfo in updates)
				{
					DataTable dt = updateData.Tables[clInfo.EffectiveClassName];
					foreach(DataRow r in dt.Rows)
					{
						// Update, query back the set updated
						if (r.RowState == DataRowState.Modified)
						{
							builder.ExecuteCommand(new SQLBlockBuilder.StmtContext(clInfo, SQLBlockBuilder.SQLCrudOperations.Update), r);
							r.AcceptChanges();
							try
							{
								ParseResult(0, 0, retVal, builder.ExecutePKQuery(clInfo, r));
							}
							finally
							{
								builder.RelaseCommand();
							}
						}
					}
				}
				// Reorders the same class list for the delete pass.
				SortToDeleteOrder(updates);
				// remove entities
				foreach (OdbClassManager.OdbClassInfo clInfo in updates)
				{
					DataTable dt = updateData.Tables[clInfo.EffectiveClassName];
					foreach(DataRow r in dt.Rows)
					{
						if (r.RowState == DataRowState.Deleted)
						{
							builder.ExecuteCommand(new SQLBlockBuilder.StmtContext(clInfo, SQLBlockBuilder.SQLCrudOperations.Delete), r);
							// nothing returned for this operation
						}
					}
				}
				// Commits only after all three passes; an exception skips the commit.
				builder.CurrentConnection.Commit();
				return retVal;
			}
		}
		protected abstract long BeginUpdate(Connection con);

		/// <summary>
		/// Returns the raw reader value; overrides can convert it using resultType.
		/// </summary>
		public virtual object GetResultValue(IDataReader rd, int pos, System.Type resultType)
		{
			return rd.GetValue(pos);
		}
		public virtual void OnBeforeExecuteCommand(SQLCommandEventArgs args)
		{
			if (BeforeExecuteCommand != null)
				BeforeExecuteCommand(this, args);
		}
		public virtual void OnAfterExecuteCommand(SQLCommandEventArgs args)
		{
			if (AfterExecuteCommand != null)
				AfterExecuteCommand(this, args);
		}

		string	schemaName;
		public string SchemaName
		{
			get
			{
				return schemaName;
			}
			set
			{
				schemaName = value;
			}
		}
		/// <summary>
		/// Static and shared by all instances; EnumConnectionInfo returns an empty array until
		/// SetConnectionInfos is called.
		/// </summary>
		static string[] availableConnections;
		[System.ComponentModel.Browsable(false)]
		public string[] EnumConnectionInfo
		{
			get
			{
				if (availableConnections != null)
					return availableConnections;
				return new string[0];
			}
		}

		public static void SetConnectionInfos(string[] p_availableConnections)
		{
			availableConnections = p_availableConnections;
		}

	}
}
