/*
 * Generates SQL from class metadata for two jobs: defining a schema (counter table, tables,
 * history tables, views, keys, indexes, foreign keys, stored procedures) and running inserts,
 * updates, deletes and queries through ADO.NET. Every statement goes through NewStatement, then
 * EmitText calls into one shared buffer, then EndStatement, and the current mode decides the
 * outcome: DefineSchema collects the text in Statements, DefineProcedure keeps it as a procedure
 * body, and the execution modes run CurrentCommand at once. NeedField, NeedStmtParam and
 * NeedProcedureParam choose columns and parameters, while CurrentPhase switches names and
 * constraint caches between base and history tables. Dialect pieces are virtual, and several throw
 * until a driver supplies them.
 */
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Base.DataProviders;
using Norrinex.ORMapper.Base.Special;
using Norrinex.ORMapper.Collection;
using Norrinex.ORMapper.Exceptions;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Norrinex.ORMapper.DataProviders
{
    /// <summary>
    /// Steering class for building, creating and modifying a database schema and executing SQL commands.
    /// </summary>
    /// <remarks>
    /// A driver will internally implement its own Builder which does the ADO.NET specific operations.  
    /// This class MAY be reused for another connection instance (so see the CurrentConnectionProperty) but it's
    /// uncommon as one only will have one Provider instance.
    /// </remarks>
    public abstract class SQLBlockBuilder : IDisposable
    {
        /// <summary>
        /// Required prefix for queries using $auto-match
        /// </summary>
        public const String TableIDPrefix = "NN_TABLE_ID_";

        /// <summary>
        /// Name of automatically managed Counter table.
        /// </summary>
        public const String NNCounterTable = "NN_Counters";

        /// <summary>
        /// Alphabet from which ShortenName takes the six suffix characters; each character is
        /// chosen by one byte of an MD5 hash taken modulo 32.
        /// </summary>
        private const String Choices = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        /// <summary>
        /// CurrentConnection Version number from NN_Counters
        /// </summary>
        private long currentVersion = 0;

        /// <summary>
        /// Schema phase being emitted; starts at TableBase. In TableHistory it makes EmitTableName,
        /// GetTableName, HasTable and GetConstraints use the history table, and DefineIndexes and
        /// NeedField read it to pick history-only indexes and columns. DefineClass and
        /// DefineQueryProcedure overwrite it on every call.
        /// </summary>
        private EmitPhases currentPhase = EmitPhases.TableBase;

        /// <summary>
        /// Simple type name of the provider passed to the constructor; GetViewBody compares it with
        /// SQLViewAttribute.ProviderType so that a view body written for this driver wins over the
        /// generic one.
        /// </summary>
        private String providerType;

        /// <summary>
        /// StringBuilder for underlying SQL statements.
        /// </summary>
        private StringBuilder sqlCmd = null;

        /// <summary>
        /// List of SQL statements (if statement are generated)
        /// </summary>
        private List<String> statements = null;

        /// <summary>
        /// Connection this builder is tied to. Its Provider supplies the type maps, default source,
        /// schema name and the before/after execute events, and its underlying ADO.NET connection
        /// answers every GetSchema call.
        /// </summary>
        private Connection currentConnection = null;

        /// <summary>
        /// Command that NewStatement creates in the execution modes. Parameters are added to it
        /// while the SQL text is still being emitted, so text and parameters stay paired.
        /// EndStatement disposes it after a non-query, but after a reader query it stays here until
        /// RelaseCommand or Dispose.
        /// </summary>
        private IDbCommand currentCommand = null;

        /// <summary>
        /// Instance stores the mode for the SQL Generator
        /// </summary>
        protected SQLBlockModes mode;

        /// <summary>
        /// Map stating the field's action incase of sync.
        /// </summary>
        private Map<FieldValueAttribute, FieldStates> fieldStates = new Map<FieldValueAttribute, FieldStates>();

        /// <summary>
        /// Constraints of the current table.
        /// </summary>
        private Map<OdbClassManager.OdbClassInfo, SQLConstraints> constraints = new Map<OdbClassManager.OdbClassInfo, SQLConstraints>();

        /// <summary>
        /// Constraint sets for history tables, kept apart from constraints because a class's base
        /// table and history table carry different keys and indexes; DefineTableFields fills the
        /// one matching CurrentPhase and GetConstraints reads from it.
        /// </summary>
        private Map<OdbClassManager.OdbClassInfo, SQLConstraints> historyConstraints = new Map<OdbClassManager.OdbClassInfo, SQLConstraints>();

        /// <summary>
        /// Set of roles for a new globally defined link
        /// </summary>
        /// <remarks>
        /// This triggers that a constraint is build to the first encountered table.
        /// </remarks>
        private Set<String> newRoles = new Set<String>();
        /// <summary>
        /// Copied from the provider. When true, creator and modifier columns are filled from
        /// DataConnection.CurrentLogin through an extra nn_user parameter; when false,
        /// EmitFormulaUser refuses to emit a user formula.
        /// </summary>
        protected bool threadUser;

        /// <summary>
        /// c-tor. Instance is tied to an Connection instance.
        /// </summary>
        /// <param name="provider">Reference to the commonly used provider</param>
        /// <param name="sqlConnection">Connection to use.</param>
        protected SQLBlockBuilder(SQLDataProvider provider, Connection sqlConnection)
        {
            // Only the connection is stored; the provider is read for two values here, and every
            // later provider access goes through CurrentConnection.Provider.
            currentConnection = sqlConnection;
            statements = new List<string>();
            fieldStates = new Map<FieldValueAttribute, FieldStates>();
            constraints = new Map<OdbClassManager.OdbClassInfo, SQLConstraints>();
            historyConstraints = new Map<OdbClassManager.OdbClassInfo, SQLConstraints>();

            threadUser = provider.ThreadUser;
            // GetType().Name gives the unqualified runtime class name of the provider, which
            // becomes ProviderType; the public setter can replace it later.
            providerType = provider.GetType().Name;
        }

        /// <summary>
        /// Current Version number during commit/sync.
        /// </summary>
        public long CurrentVersion
        {
            get
            {
                return currentVersion;
            }

            set
            {
                currentVersion = value;
            }
        }

        /// <summary>
        /// Description to execute a SQL Command.
        /// </summary>
        /// <param name="context">Database class description</param>
        /// <param name="data">DataRow for this class</param>
        public virtual void ExecuteCommand(StmtContext context, DataRow data)
        {
            try
            {
                // NeedProcedure returns No in this class, so only a driver that overrides it
                // routes writes through stored procedures. On the inline path, ExecCmd mode makes
                // every EndStatement inside EmitCommand run its statement at once: one per table
                // of the class hierarchy, plus any history copies.
                if (NeedProcedure(context) == NeedItem.Yes)
                    ExecCommandProcedure(context, data);
                else
                {
                    mode = SQLBlockModes.ExecCmd;
                    EmitCommand(context, data);
                }
            }
            finally
            {
                // Disposes any command still held by the builder, whether execution succeeded or
                // threw; a statement that completed normally has already released its command in
                // EndStatement, so this then does nothing.
                RelaseCommand();
            }
        }

        /// <summary>
        /// Execute a PK Query
        /// </summary>
        /// <param name="classInfo">Database class description</param>
        /// <param name="pkData">keys</param>
        /// <returns></returns>
        public virtual IDataReader ExecutePKQuery(OdbClassManager.OdbClassInfo classInfo, DataRow pkData)
        {
            // The mode is set before the procedure check so that NewStatement inside EmitPKQuery
            // creates a command. The procedure branch switches to ExecQueryProcedure, whose
            // EndStatement runs ExecuteReader without touching CommandText.
            mode = SQLBlockModes.ExecQuery;
            if (NeedProcedure(new StmtContext(classInfo, SQLCrudOperations.PKSelect)) == NeedItem.Yes)
            {
                mode = SQLBlockModes.ExecQueryProcedure;
                return ExecCommandProcedure(new StmtContext(classInfo, SQLCrudOperations.PKSelect), pkData);
            }

            // The inline path emits SELECT over the class's inheritance tables with a WHERE on
            // each primary key column. The command is not disposed after ExecuteReader and stays
            // in CurrentCommand while the caller reads.
            return EmitPKQuery(new StmtContext(classInfo, SQLCrudOperations.PKSelect), pkData);
        }

        /// <summary>
        /// Performs a FK Query
        /// </summary>
        /// <param name="clInfo">Database class description</param>
        /// <param name="pkData">keys.</param>
        /// <returns></returns>
        public virtual System.Data.IDataReader ExecuteFKQuery(OdbClassManager.OdbClassInfo clInfo, DataRow pkData)
        {
            mode = SQLBlockModes.ExecQuery;
            // The key row must carry a $linkProperty column naming the link property on clInfo,
            // and the property found is cast to LinkToAttribute. FK queries are emitted inline
            // here and never dispatched to a stored procedure.
            LinkToAttribute lta = (LinkToAttribute)clInfo.Find((string)pkData["$linkProperty"], true);
            return EmitFKQuery(new StmtContext(clInfo, lta), pkData);
        }

        [Obsolete]
        public virtual String GetSchemaQuery(String objectName)
        {
            // Wraps the raw name as a table ObjectName, which splits it on dots and applies the
            // provider schema, then uses the ObjectName overload.
            ObjectName on = new ObjectName(objectName, NameTypes.Table, this);
            return GetSchemaQuery(on);
        }

        /// <summary>
        /// Encapsulate the desired schema select into a SQL Query.
        /// </summary>
        /// <param name="oName">Database Name</param>
        /// <returns>SQL Query</returns>
        public virtual String GetSchemaQuery(ObjectName oName)
        {
            // DefineSchema mode makes EndStatement append the text to statements instead of
            // running it, so this only builds and returns the newest collected statement; nothing
            // reaches the database.
            mode = SQLBlockModes.DefineSchema;
            NewStatement();
            EmitText("SELECT * FROM ");
            EmitObjectName(oName);
            EndStatement();
            return statements[statements.Count - 1];
        }

        /// <summary>
        /// Execute a Query.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="queryData">Descriptive DataRow for query</param>
        /// <param name="maxRows">Max. rows to retrive</param>
        /// <param name="group">Group clause for Select</param>
        /// <returns>DataReader for Result</returns>
        public virtual IDataReader ExecuteQuery(StmtContext context, DataRow queryData, int maxRows, string group)
        {
            // Predefined query procedures are called by name with their own parameters; maxRows
            // and group are not passed on along that path.
            if (NeedProcedure(context) == NeedItem.Yes)
                return ExecQueryProcedure(context, queryData);

            // For inline queries the mode is set only after the procedure check, because
            // ExecQueryProcedure sets its own mode.
            mode = SQLBlockModes.ExecQuery;
            return EmitQuery(context, queryData, maxRows, group);
        }

        public virtual List<ObjectName> GetTables()
        {
            // Lists base tables only, by reading the provider's "Tables" schema collection.
            List<ObjectName> retVal = new List<ObjectName>();
            GetTablesOrViews(retVal, false);
            return retVal;
        }

        private void GetTablesOrViews(List<ObjectName> list, bool fViews)
        {
            // The unrestricted "Tables" collection can return both tables and views; the loop
            // keeps one kind, depending on fViews.
            DataTable tables = GetSchema("Tables");
            foreach (DataRow row in tables.Rows)
            {
                string schemaName = null;
                // TABLE_SCHEMA may come back as DBNull or as a non-string value, in which case the
                // name is left unqualified.
                if (row["TABLE_SCHEMA"] is String)
                    schemaName = (string)row["TABLE_SCHEMA"];
                string tableName = (string)row["TABLE_NAME"];
                string type = (string)row["TABLE_TYPE"];
                // A TABLE_TYPE starting with "V" counts as a view; every other type counts as a
                // table.
                if (type.StartsWith("V"))
                {
                    if (!fViews)
                        continue;
                }
                else
                {
                    if (fViews)
                        continue;
                }

                // The joined "schema.table" text is parsed again by ObjectName, which splits it on
                // the dot into SchemaName and Name and maps each part through MapName.
                if (schemaName != null)
                    list.Add(new ObjectName(schemaName + "." + tableName, NameTypes.Table, this));
                else
                    list.Add(new ObjectName(tableName, NameTypes.Table, this));
            }
        }

        public virtual List<ObjectName> GetViews()
        {
            List<ObjectName> retVal = new List<ObjectName>();
            GetTablesOrViews(retVal, true);
            return retVal;
        }

        public SQLConstraints GetContraints(ObjectName tableName)
        {
            // HasConstraints returns an empty set in this class, so real constraint data only
            // comes from a driver override.
            return HasConstraints(tableName);
        }

        public string GetViewBody(SQLBlockBuilder.ObjectName viewName)
        {
            // Returns the definition text stored in the database, or null when the view does not
            // exist.
            return HasView(viewName);
        }

        public virtual List<SQLFieldInfo> GetFields(ObjectName tableName)
        {
            // GetSchema restrictions follow the collection's order of catalog, schema and table; a
            // null part leaves that restriction open.
            DataTable columns = GetSchema("Columns", tableName.CatalogName, tableName.SchemaName, tableName.Name);

            List<SQLFieldInfo> fields = new List<SQLFieldInfo>();
            foreach (DataRow row in columns.Rows)
            {
                SQLFieldInfo fnew = new SQLFieldInfo((string)row["COLUMN_NAME"], (string)row["DATA_TYPE"]);
                // Length, precision and scale are copied only when the value is a boxed int;
                // DBNull, or a number boxed as another type, leaves the property unset.
                if (row["CHARACTER_MAXIMUM_LENGTH"] is int)
                    fnew.Length = (int)row["CHARACTER_MAXIMUM_LENGTH"];
                if (row["NUMERIC_PRECISION"] is int)
                    fnew.Precision = (int)row["NUMERIC_PRECISION"];
                if (row["NUMERIC_SCALE"] is int)
                    fnew.Scale = (int)row["NUMERIC_SCALE"];

                fields.Add(fnew);
            }

            return fields;
        }

        /// <summary>
        /// Emit command statements from an instance for a database class.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="context.ClassInfo">Database class definition</param>
        /// <param name="data">DataRow to proceed, may be null</param>
        protected virtual void EmitCommand(StmtContext context, DataRow data)
        {
            // Each table of the inheritance chain gets its own statement, walking from the
            // concrete class up to its base class. For a class C deriving from B, which derives
            // from base class A, statements go to C's table, then B's, then A's, all bracketed by
            // the before and after hooks.
            OdbClassManager.OdbClassInfo info = context.ClassInfo;

            EmitCustom(context, TableCustomExtensions.BeforeCRDStatements, data);
            do
            {
                // context.ClassInfo, the most derived class, is passed on as parentInfo, so
                // calculated values such as the class type name use the concrete class even while
                // a base table is written.
                EmitCommandForTable(context.ClassInfo, new StmtContext(info, context.Operation), data);
                // The loop stops once the class is its own base class; otherwise Parent supplies
                // the next table up.
                if (info.ActualClass == info.BaseClass)
                    info = null;
                else
                    info = info.Parent;
            } while (info != null);
            EmitCustom(context, TableCustomExtensions.AfterCRDStatements, data);
        }

        /// <summary>
        /// Emit base statement for a table which is stored in a driver specific way.
        /// This may be an embedd array, multiple tables, (struct) arrays, and so on.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="context.ClassInfo">Database class definition</param>
        /// <param name="data">DatARow to procees, may be null</param>
        protected virtual void EmitCommandForTable(OdbClassManager.OdbClassInfo parentInfo, StmtContext context, DataRow data)
        {
            // Builds and ends one INSERT, UPDATE or DELETE for a single table, or adds it to a
            // procedure body when data is null. The statement header is written lazily, so a table
            // with no applicable column produces no statement at all.
            EmitCustom(context, TableCustomExtensions.BeforeCRDStatement, data);
            int fieldsEmited = 0;
            SQLCrudOperations operation = context.Operation;
            OdbClassManager.OdbClassInfo info = context.ClassInfo;

            // Delete => from table
            if (operation == SQLCrudOperations.Delete)
            {
                // A history-tracked row is copied before it is deleted, with the delete flag set
                // to 1, so its last state survives in the history table.
                if (info.DataSourceInfo.History)
                    EmitCopyHistory(context, data);
                NewStatement();
                EmitText("    DELETE FROM ");
                EmitTableName(info);
                // Counting the DELETE header as an emitted field makes sure the WHERE clause and
                // the statement end below are reached.
                fieldsEmited++;
            }
            else
            {
                // otherwise iterate over all fields and check whether they apply.
                foreach (FieldValueAttribute fva in info.AllFields)
                {
                    // Insert columns come from NeedField with InsertField, which drops readonly
                    // columns. Update columns use UpdateField, which also drops the primary key,
                    // class type, creator and created columns.
                    if (NeedField(fva, info, operation == SQLCrudOperations.Insert ? NeedFieldFor.InsertField : NeedFieldFor.UpdateField) == NeedItem.Yes)
                    {
                        // The first qualifying column opens the statement and later ones add a
                        // comma. With Name and Age qualifying for an update, the text grows as
                        // UPDATE [T] SET [Name] = ..., [Age] = ...
                        if (fieldsEmited++ == 0)
                        {
                            NewStatement();
                            EmitText(operation == SQLCrudOperations.Insert ? "    INSERT INTO " : "    UPDATE ");
                            EmitTableName(info);
                            if (operation == SQLCrudOperations.Insert)
                                EmitText(" (");
                            else
                                EmitText(" SET ");
                        }
                        else
                        {
                            EmitText(", ");
                        }

                        EmitFieldName(fva, info);
                        // Update => create SET a = @b
                        if (operation == SQLCrudOperations.Update)
                        {
                            EmitText(" = ");
                            // When NeedStmtParam says No, the column gets a formula from
                            // EmitCalculatedValue instead of a bound value, such as the version,
                            // current time or current user.
                            if (NeedStmtParam(fva, info, NeedParamFor.UpdateParam, false) == NeedItem.Yes)
                            {
                                // A data row means direct execution, so the Current value is bound
                                // to CurrentCommand. A null row means a procedure body is being
                                // generated, and only the parameter name is written, to match the
                                // procedure's declared parameters.
                                if (data != null)
                                {
                                    SQLTypeMap stm = CurrentConnection.Provider.TypeMaps.FindMap(fva, true);
                                    IDbDataParameter par = stm.CreateParamFor(CurrentCommand, data[fva.EffectiveFieldName, DataRowVersion.Current]);
                                    // The parameter name must equal what EmitStmtParamName writes
                                    // into the text. Both go through MapName with ParamName, so a
                                    // column Name becomes P_Name in this class.
                                    par.ParameterName = MapName(fva.EffectiveFieldName, NameTypes.ParamName);
                                    CurrentCommand.Parameters.Add(par);
                                    EmitStmtParamName(fva, context, false);
                                }
                                else
                                    EmitParamName(fva, context, false);
                            }
                            else
                                EmitCalculatedValue(fva, new StmtContext(parentInfo, operation));
                        }
                    }
                }
            }

            // No column qualified, so no statement was started and there is nothing to end; a
            // history-tracked table still gets its copy statement.
            if (fieldsEmited == 0)
            {
                if (info.DataSourceInfo.History)
                    EmitCopyHistory(context, data);
                return;
            }
            // The VALUES list repeats the same NeedField test over the same field order, so each
            // value lines up with its column by position.
            if (operation == SQLCrudOperations.Insert)
            {
                // Insert => create VALUES Clause, too
                EmitText(") VALUES (");
                fieldsEmited = 0;
                foreach (FieldValueAttribute fva in info.AllFields)
                {
                    if (NeedField(fva, info, NeedFieldFor.InsertField) == NeedItem.Yes)
                    {
                        if (fieldsEmited++ > 0)
                            EmitText(", ");
                        if (NeedStmtParam(fva, info, NeedParamFor.InsertParam, false) == NeedItem.Yes)
                        {
                            if (data != null)
                            {
                                SQLTypeMap stm = CurrentConnection.Provider.TypeMaps.FindMap(fva, true);
                                IDbDataParameter par = stm.CreateParamFor(CurrentCommand, data[fva.EffectiveFieldName, DataRowVersion.Current]);
                                par.ParameterName = MapName(fva.EffectiveFieldName, NameTypes.ParamName);
                                CurrentCommand.Parameters.Add(par);
                                EmitStmtParamName(fva, context, false);
                            }
                            else
                                EmitParamName(fva, context, false);
                        }
                        else
                            EmitCalculatedValue(fva, new StmtContext(parentInfo, operation));
                    }
                }

                EmitText(")\n");
            }
            else
            {
                // Update and Delete => create WHERE Clause
                fieldsEmited = 0;
                // Only UPDATE and DELETE reach here. The WHERE columns are the primary key plus
                // the version column, or the modified timestamp when the class has no version, so
                // a row changed elsewhere since it was loaded no longer matches.
                EmitText(" WHERE ");
                foreach (FieldValueAttribute fva in info.AllFields)
                {
                    if (NeedField(fva, info, operation == SQLCrudOperations.Update ? NeedFieldFor.UpdateWhere : NeedFieldFor.DeleteWhere) == NeedItem.Yes)
                    {
                        if (fieldsEmited++ > 0)
                            EmitText(" AND ");

                        EmitFieldName(fva, info);
                        EmitText(" = ");
                        if (data != null)
                        {
                            SQLTypeMap stm = CurrentConnection.Provider.TypeMaps.FindMap(fva, true);
                            // Keys and version come from the Original row version, the state as
                            // loaded, and are named with the PO_ prefix so one column can appear
                            // in SET as P_x and in WHERE as PO_x on the same command.
                            IDbDataParameter par = stm.CreateParamFor(CurrentCommand, data[fva.EffectiveFieldName, DataRowVersion.Original]);
                            par.ParameterName = MapName(fva.EffectiveFieldName, NameTypes.ParamNameForOriginal);
                            CurrentCommand.Parameters.Add(par);
                            EmitStmtParamName(fva, context, true);
                        }
                        else
                            EmitParamName(fva, context, true);
                    }
                }
            }

            // Store command or set command element
            if (data != null)
            {
                // The command type tags the event args; EndStatement runs the one-row conflict
                // check only for DeleteDirect and UpdateDirect.
                SQLCommandEventArgs sceArgs = null;
                if (operation == SQLCrudOperations.Insert) sceArgs = new SQLCommandEventArgs(SQLCommandTypes.InsertDirect, CurrentCommand, info);
                if (operation == SQLCrudOperations.Delete) sceArgs = new SQLCommandEventArgs(SQLCommandTypes.DeleteDirect, CurrentCommand, info);
                if (operation == SQLCrudOperations.Update) sceArgs = new SQLCommandEventArgs(SQLCommandTypes.UpdateDirect, CurrentCommand, info);
                EndStatement(sceArgs, data);
            }
            else
            {
                // Without data this is a procedure body. EndStatement in DefineProcedure mode
                // appends the delimiter and keeps the buffer, and for update and delete
                // EmitCheckRows adds the driver's own affected-rows check.
                EndStatement();
                if (operation != SQLCrudOperations.Insert)
                    EmitCheckRows(context);
            }

            // After an insert or update the copy runs after the main statement, so its SELECT
            // reads the new values; for a delete it already ran before the row was removed.
            if (operation == SQLCrudOperations.Insert || operation == SQLCrudOperations.Update)
                if (info.DataSourceInfo.History)
                    EmitCopyHistory(context, data);
            EmitCustom(context, TableCustomExtensions.AfterCRSStatement, data);

        }

        /// <summary>
        /// Copy Data into History table.
        /// </summary>
        /// <param name="context">Database class definition</param>
        /// <param name="data">DataRow to proceed, may be null</param>
        protected virtual void EmitCopyHistory(StmtContext context, DataRow data)
        {
            // Emits INSERT INTO history (columns[, deleteflag]) SELECT columns[, 0 or 1] FROM
            // table WHERE key = parameters. It is a separate statement, so in direct execution it
            // gets its own command and binds the key parameters again.
            SQLCrudOperations operation = context.Operation;

            NewStatement();
            EmitText("INSERT INTO ");
            OdbClassManager.OdbClassInfo info = context.ClassInfo;
            EmitHistoryTableName(info);
            int fieldsEmited = 0;
            foreach (FieldValueAttribute f in info.AllFields)
            {
                // TableCopy selects every non-transient column declared on the class except the
                // delete flag, and on a derived table also the inherited primary key and version.
                // Both passes use the same test, so the column list and the SELECT list match.
                if (NeedField(f, info, NeedFieldFor.TableCopy) == NeedItem.Yes)
                {
                    if (fieldsEmited++ > 0)
                        EmitText(", ");
                    else
                        EmitText("(");
                    EmitFieldName(f, info);
                }
            }
            // The delete flag belongs only to the base class's history table, so it is added there
            // explicitly after the regular columns.
            if (info.DeleteFlagProperty != null && info.ActualClass == info.BaseClass)
            {
                EmitText(", ");
                EmitFieldName(info.DeleteFlagProperty, info);
            }
            EmitText(") \nSELECT ");

            fieldsEmited = 0;
            foreach (FieldValueAttribute f in info.AllFields)
            {
                if (NeedField(f, info, NeedFieldFor.TableCopy) == NeedItem.Yes)
                {
                    if (fieldsEmited++ > 0)
                        EmitText(", ");
                    // The version column is written as a formula rather than copied, so the
                    // history row carries the version computed for this change.
                    if (f == info.VersionProperty)
                        EmitCalculatedValue(f, context);
                    else
                        EmitFieldName(f, info);
                }
            }
            if (info.DeleteFlagProperty != null && info.ActualClass == info.BaseClass)
            {
                // Delete flag value: 1 for a delete, 0 for an insert or update.
                if (context.Operation == SQLCrudOperations.Delete)
                    EmitText(", 1");
                else
                    EmitText(", 0");
            }

            fieldsEmited = 0;
            EmitText("\n    FROM ");
            EmitTableName(info);
            EmitText("\n    WHERE ");
            foreach (FieldValueAttribute fva in info.PrimaryKeyProperties)
            {
                if (fieldsEmited++ > 0)
                    EmitText(" AND ");
                EmitFieldName(fva, info);
                EmitText(" = ");
                // Insert copies find the row by its Current key value under the P_ name. Update
                // and delete copies use the Original value under the PO_ name, because the key as
                // loaded identifies the stored row.
                if (data != null)
                {
                    SQLTypeMap stm = CurrentConnection.Provider.TypeMaps.FindMap(fva, true);
                    IDbDataParameter par = stm.CreateParamFor(CurrentCommand, data[fva.EffectiveFieldName, operation == SQLCrudOperations.Insert ? DataRowVersion.Current : DataRowVersion.Original]);
                    par.ParameterName = MapName(fva.EffectiveFieldName, operation == SQLCrudOperations.Insert ? NameTypes.ParamName : NameTypes.ParamNameForOriginal);
                    CurrentCommand.Parameters.Add(par);
                    EmitStmtParamName(fva, context, operation != SQLCrudOperations.Insert);
                }
                else
                    EmitParamName(fva, context, operation != SQLCrudOperations.Insert);
            }
            // InsertHistory commands are not subject to the one-row conflict check in
            // EndStatement.
            if (data != null)
                EndStatement(new SQLCommandEventArgs(SQLCommandTypes.InsertHistory, CurrentCommand, info), data);
            else
                EndStatement();
        }

        /// <summary>
        /// Added for special cases where rowsAffected result in some surprises.
        /// </summary>
        /// <param name="context"></param>
        protected virtual void EmitCheckRows(StmtContext context)
        {
            // Only reached while generating update and delete procedure bodies; this class throws,
            // so a driver that uses procedures must supply the check.
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Get the calculated value (if it is a attribute which will get its calucalted value in the driver or not)
        /// </summary>
        /// <param name="fva"></param>
        /// <param name="context.ClassInfo">Dataase class description</param>
        protected virtual void EmitCalculatedValue(FieldValueAttribute fva, StmtContext context)
        {
            // The field's control attribute picks the formula; a control type outside the handled
            // cases raises MetadataException with "(Unknown)".
            NControlPropertyAttribute npa = fva.LocateAttribute<NControlPropertyAttribute>();
            switch (npa.ControlType)
            {
                case NControlPropertyTypes.ClassType:
                    // The class name is written as a single-quoted literal, so a class whose
                    // effective name is Customer yields 'Customer'.
                    EmitText("'" + context.ClassInfo.EffectiveClassName + "'");
                    break;
                case NControlPropertyTypes.Version:
                    EmitFormulaVersion(context);
                    break;
                case NControlPropertyTypes.Modified:
                case NControlPropertyTypes.Created:
                    EmitFormulaDatetime(context);
                    break;
                case NControlPropertyTypes.Modifier:
                case NControlPropertyTypes.Creator:
                    EmitFormulaUser(context);
                    break;
                case NControlPropertyTypes.SchemaVersion:
                    // The schema version from the class's data source metadata is written as a
                    // literal number.
                    EmitText(context.ClassInfo.DataSourceInfo.SchemaVersion.ToString());
                    break;
                default:
                    throw new MetadataException(Provider_errors2.errFormula, "(Unknown)");
            }
        }

        /// <summary>
        /// Emit the current user.
        /// </summary>
        /// <param name="context"></param>
        protected virtual void EmitFormulaUser(StmtContext context)
        {
            // Without thread-user support there is no value to fill creator or modifier columns,
            // so generation stops here with MetadataException.
            if (!threadUser)
                throw new MetadataException(Provider_errors2.errFormula, "User");

            StringValueAttribute fieldInfo = GetThreadUserField();
            SQLTypeMap map = CurrentConnection.Provider.TypeMaps.FindMap((FieldValueAttribute)fieldInfo, true);
            // The placeholder is the parameter name of the nn_user field; in direct execution its
            // value is the current login.
            EmitParamName(fieldInfo, context, false);
            // CurrentCommand is null in schema and procedure modes, where only the name is
            // written. The Contains check adds the parameter once, even when both creator and
            // modifier columns use it in one statement.
            if (CurrentCommand != null && !CurrentCommand.Parameters.Contains(MapName(fieldInfo.FieldName, NameTypes.ParamName)))
            {
                IDbDataParameter param = map.CreateParamFor(CurrentCommand, DataConnection.CurrentLogin);
                param.ParameterName = MapName(fieldInfo.FieldName, NameTypes.ParamName);
                CurrentCommand.Parameters.Add(param);
            }
        }

        /// <summary>
        /// Emit Datetime.
        /// </summary>
        /// <param name="context"></param>
        protected virtual void EmitFormulaDatetime(StmtContext context) { throw new MetadataException(Provider_errors2.errFormula, "Datetime"); }

        /// <summary>
        /// Emit version info, usually from NN_Counters table.
        /// </summary>
        /// <param name="context"></param>
        protected virtual void EmitFormulaVersion(StmtContext context) { throw new MetadataException(Provider_errors2.errFormula, "Version"); }

        /// <summary>
        /// Proceed with the given Query statement.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="context.QueryInfo">Query description</param>
        /// <param name="queryData">Query data</param>
        /// <param name="maxRows">Max. rows</param>
        /// <returns></returns>
        protected virtual IDataReader EmitQuery(StmtContext context, DataRow queryData, int maxRows, string groupName)
        {
            // Conditions come from two sources: a predefined procedure query brings its own list
            // and row limit, while an ad-hoc query describes its conditions in numbered columns of
            // queryData.
            NewStatement();
            int cnt;
            OdbClassManager.OdbQueryInfo info = context.QueryInfo;

            List<OdbClassManager.QueryConditionInfo> conditions = new List<OdbClassManager.QueryConditionInfo>();
            if (info.IsProcedureQuery)
            {
                // A maxRows of 0 means the query's own MaxRows applies.
                if (maxRows == 0)
                    maxRows = info.MaxRows;
                if (info.Conditions != null)
                    conditions.AddRange(info.Conditions);
            }
            else
            {
                cnt = 0;
                // Conditions are read from $cond_type1, $cond_type2 and so on until the first
                // missing index, so numbering must run without gaps from 1. Each entry also needs
                // $cond_or and $cond_property columns with the same number.
                for (int i = 1;
                     queryData.Table.Columns.Contains(String.Format("$cond_type{0}", i)); i++)
                {
                    OdbClassManager.QueryConditionInfo condInfo = new OdbClassManager.QueryConditionInfo();

                    conditions.Add(condInfo);
                    // The type text is parsed into QueryCondition, ignoring case; an unknown name
                    // makes Enum.Parse throw.
                    condInfo.Condition = new QueryConditionAttribute((QueryCondition)Enum.Parse(typeof(QueryCondition),
                                                                    ((string)queryData[String.Format("$cond_type{0}", i)]),
                                                                    true));
                    // A true $cond_orN starts a new OR group. With or flags false, false, true for
                    // three conditions the groups are 0, 0 and 1, which the loop below renders as
                    // ( (c1 AND c2 ) OR ( c3 ) ).
                    if (i > 0 && ((bool)queryData[String.Format("$cond_or{0}", i)]))
                        cnt++;
                    condInfo.Condition.ConditionSet = cnt;
                    condInfo.Condition.ConditionField = (string)queryData[String.Format("$cond_property{0}", i)];
                }
            }

            // Step #1: Build SELECT Clause
            EmitSelect(context, conditions, maxRows, groupName);

            // Step #2: Build WHERE conditions
            bool hasWhere = EmitWhereLimit(maxRows);

            // -1 marks that no condition has been written yet, so the first one opens the double
            // parenthesis.
            cnt = -1;
            int cntParams = 0;
            foreach (OdbClassManager.QueryConditionInfo qc in conditions)
            {
                if (cnt == -1)
                {
                    if (hasWhere)
                        EmitText(" AND ( (");
                    else
                        EmitText(" WHERE ( (");
                }
                else if (qc.Condition.ConditionSet != cnt)
                    EmitText(" ) OR ( ");
                else
                    EmitText(" AND ");

                cnt = qc.Condition.ConditionSet;
                // cntParams is 1 for the first condition, which matches the p1 value column that
                // ad-hoc conditions read.
                EmitCondition(qc.Condition, qc.Field, info, queryData, ++cntParams);
            }

            // The double parenthesis is closed only when at least one condition opened it.
            if (cnt != -1)
                EmitText(" ) ) ");
            EmitCustomWhere(context, hasWhere, queryData);

            if (info.IsProcedureQuery)
            {
                if (info.OrderBy != null)
                {
                    EmitText(" ORDER BY ");
                    EmitText(info.OrderBy);
                }
            }
            else
            {
                // The $orderBy column's text is appended to the statement unchanged; an empty
                // value adds no ORDER BY.
                string orderBy = (string)queryData["$orderBy"];
                if (!String.IsNullOrEmpty(orderBy))
                {
                    EmitText(" ORDER BY ");
                    EmitText(orderBy);
                }
            }

            EmitEndQuery(context, queryData, maxRows, groupName);
            // Without a data row no event args are built; in procedure mode EndStatement only
            // appends the delimiter and returns null.
            return EndStatement(((queryData != null) ?
                                     new SQLCommandEventArgs(SQLCommandTypes.QueryDirect, CurrentCommand, info) : null),
                                    queryData);
        }

        /// <summary>
        /// Emit the final part of a query
        /// </summary>
        /// <param name="context"></param>
        /// <param name="queryData"></param>
        /// <param name="maxRows"></param>
        /// <param name="groupName"></param>
        protected virtual void EmitEndQuery(StmtContext context, DataRow queryData, int maxRows, string groupName)
        {
        }
        /// <summary>
        /// Emit a "Query-PK-Statement"
        /// </summary>
        /// <param name="context"></param>
        /// <param name="context.ClassInfo">OdbClassInfo of the class</param>
        /// <param name="queryData">DataRow used to lookup PK</param>
        /// <returns></returns>
        protected virtual IDataReader EmitPKQuery(StmtContext context, DataRow queryData)
        {
            // SELECT over the class's inheritance tables, then one equality per primary key column
            // joined by AND, then the driver's custom WHERE part.
            NewStatement();

            EmitSelect(context, null, 0, null);

            int cntParams = 0;
            OdbClassManager.OdbClassInfo info = context.ClassInfo;
            foreach (FieldValueAttribute fva in info.PrimaryKeyProperties)
            {
                if (cntParams++ > 0)
                    EmitText(" AND ");
                else
                    EmitText(" WHERE ");
                // Columns are qualified by table name because the joined parent and child tables
                // share the primary key column names.
                EmitTableName(info); EmitText(".");
                EmitFieldName(fva, info);
                EmitText(" = ");
                if (queryData != null)
                {
                    SQLTypeMap stm = CurrentConnection.Provider.TypeMaps.FindMap(fva, true);
                    // The key is read with the row's default version and named with the PO_
                    // prefix, so it matches a procedure parameter declared for original values.
                    IDbDataParameter par = stm.CreateParamFor(CurrentCommand, queryData[fva.EffectiveFieldName]);
                    par.ParameterName = MapName(fva.EffectiveFieldName, NameTypes.ParamNameForOriginal);
                    CurrentCommand.Parameters.Add(par);
                    EmitStmtParamName(fva, context, true);
                }
                else
                    EmitParamName(fva, context, true);
            }
            EmitCustomWhere(context, true, queryData);
            return EndStatement((queryData != null) ? new SQLCommandEventArgs(SQLCommandTypes.QueryPKDirect, CurrentCommand, info) : null,
                                    queryData);
        }

        /// <summary>
        /// Emit a FK Query
        /// </summary>
        /// <param name="context">Statement context holding the class and the link</param>
        /// <param name="pkData">Key fields</param>
        /// <returns></returns>
        protected virtual IDataReader EmitFKQuery(StmtContext context, DataRow pkData)
        {
            // The mode is set here as well, so the method also emits a runnable query when called
            // on its own.
            OdbClassManager.OdbClassInfo info = context.ClassInfo;
            mode = SQLBlockModes.ExecQuery;
            NewStatement();

            EmitSelect(context, null, 0, null);

            int cntParams = 0;
            // Build statement
            foreach (
                FieldValueAttribute fva in info.ForeignKeyProperties(context.Link.PropertyName))
            {
                // The WHERE matches the link's foreign key columns on the class's table, one AND
                // per column, with values taken from pkData by field name.
                if (cntParams++ > 0)
                    EmitText(" AND ");
                else
                    EmitText(" WHERE ");
                EmitTableName(info); EmitText(".");
                EmitFieldName(fva, info);
                EmitText(" = ");
                if (pkData != null)
                {
                    SQLTypeMap stm = CurrentConnection.Provider.TypeMaps.FindMap(fva, true);
                    IDbDataParameter par = stm.CreateParamFor(CurrentCommand, pkData[fva.EffectiveFieldName]);
                    par.ParameterName = MapName(fva.EffectiveFieldName, NameTypes.ParamNameForOriginal);
                    CurrentCommand.Parameters.Add(par);
                    EmitStmtParamName(fva, context, true);
                }
                else
                    EmitParamName(fva, context, true);
            }
            EmitCustomWhere(context, true, pkData);
            return EndStatement(new SQLCommandEventArgs(SQLCommandTypes.QueryFKDirect, CurrentCommand, info), pkData);
        }

        /// <summary>
        /// Emit a condition part of a query
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="field"></param>
        /// <param name="dbqueryInfo"></param>
        /// <param name="queryData"></param>
        /// <param name="parCount"></param>
        protected virtual void EmitCondition(QueryConditionAttribute condition, FieldValueAttribute field,
                                             OdbClassManager.OdbQueryInfo dbqueryInfo, DataRow queryData, int parCount)
        {
            // The condition may refer to a column of a linked class. TargetClass resolves the
            // class that holds it, and DeclaringClass below picks the table in that class's
            // hierarchy that actually stores the column.
            OdbClassManager.OdbClassInfo info = condition.TargetClass(dbqueryInfo.ClassInfo);
            FieldValueAttribute fva = condition.ConditionFieldInfo(dbqueryInfo.ClassInfo);
            bool history = false;
            if ((dbqueryInfo != null) && dbqueryInfo.IsHistory)
                history = true;

            // Null tests take no parameter. Null, or EQ against a NullValueAttribute field, gives
            // IS NULL; NotNull or NE gives IS NOT NULL; any other operator on a null value throws.
            if (condition.Condition == QueryCondition.Null || condition.Condition == QueryCondition.NotNull || field is NullValueAttribute)
            {
                // Ignore parameter, is NULL
                if (history)
                    EmitHistoryTableName(info.DeclaringClass(fva));
                else
                    EmitTableName(info.DeclaringClass(fva));
                EmitText(".");
                EmitFieldName(fva, info);
                if (condition.Condition == QueryCondition.EQ || condition.Condition == QueryCondition.Null)
                    EmitText(" IS NULL ");
                else if (condition.Condition == QueryCondition.NE || condition.Condition == QueryCondition.NotNull)
                    EmitText(" IS NOT NULL ");
                else
                    throw new MetadataException(Provider_errors2.errConditionForNull, condition.Condition);
                return;
            }

            // If optional, add parameter OR parameter == NULL
            if (condition.Optional)
                EmitText("(");

            if (history)
                EmitHistoryTableName(info.DeclaringClass(fva));
            else
                EmitTableName(info.DeclaringClass(fva));

            EmitText(".");
            EmitFieldName(fva, info);
            // Null and NotNull were handled above; the remaining operators map one to one, and any
            // other value throws NotImplementedException.
            switch (condition.Condition)
            {
                case QueryCondition.EQ:
                    EmitText(" = ");
                    break;
                case QueryCondition.GE:
                    EmitText(" >= ");
                    break;
                case QueryCondition.GT:
                    EmitText(" > ");
                    break;
                case QueryCondition.LE:
                    EmitText(" <= ");
                    break;
                case QueryCondition.LT:
                    EmitText(" < ");
                    break;
                case QueryCondition.NE:
                    EmitText(" <> ");
                    break;
                case QueryCondition.Like:
                    EmitText(" LIKE ");
                    break;
                default:
                    throw new NotImplementedException();
            }

            if (queryData != null)
            {
                SQLTypeMap stm = null;
                IDbDataParameter par = null;
                // A condition with its own field binds queryData[field name] as P_field. One
                // without a field reads the positional column "p" plus its number, so the third
                // condition reads column p3 and becomes parameter P_p3 in this class.
                if (field != null)
                {
                    stm = CurrentConnection.Provider.TypeMaps.FindMap(field, true);
                    par = stm.CreateParamFor(CurrentCommand, queryData[field.EffectiveFieldName]);
                    par.ParameterName = MapName(field.EffectiveFieldName, NameTypes.ParamName);
                    EmitStmtParamName(field, new StmtContext(dbqueryInfo), false);
                }
                else
                {
                    stm = CurrentConnection.Provider.TypeMaps.FindMap(fva, true);
                    par = stm.CreateParamFor(CurrentCommand, queryData["p" + parCount.ToString()]);
                    par.ParameterName = MapName("p" + parCount.ToString(), NameTypes.ParamName);
                    // Positional parameter names are written as given, without the quoting
                    // EmitParamName applies.
                    EmitDynamicParamName(par.ParameterName, dbqueryInfo);
                }
                CurrentCommand.Parameters.Add(par);
            }
            else
            {
                // In a procedure body only the declared parameter name is written.
                EmitParamName(field, new StmtContext(dbqueryInfo), false);
            }

            if (condition.Optional)
            {
                // The optional tail repeats the parameter name through the condition's field.
                EmitText(" OR ");
                if (queryData != null)
                    EmitStmtParamName(field, new StmtContext(dbqueryInfo), false);
                else
                    EmitParamName(field, new StmtContext(dbqueryInfo), false);
                EmitText(" IS NULL)");
            }
        }

        /// <summary>
        /// Emit WHERE clause for limited query. 
        /// </summary>
        /// <param name="maxRows">Max. rows</param>
        /// <returns>True if where clause is used (or must be emitted), false if no limits are set.</returns>
        protected virtual bool EmitWhereLimit(int maxRows)
        {
            // This class adds no row limit here and returns false, so the conditions open their
            // own WHERE.
            return false;
        }

        /// <summary>
        /// Emit the SELECT part of a statement, which range over all related tables (also linked tables)
        /// Supports basic security and a special treatment for user-level join.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="dbqueryInfo">OdbQueryInfo structure</param>
        protected virtual void EmitSelect(StmtContext context, List<OdbClassManager.QueryConditionInfo> conditions,
                                          int maxRows, string group)
        {
            // The column list comes first, then FROM with joins. EmitSelectTable and the
            // related-table helpers fill tablesInSelect while writing columns, and EmitSelectFrom
            // then turns that list into the FROM clause, so the list order is the join order.
            EmitText("SELECT ");
            // A row limit is requested only when maxRows is positive; this class emits nothing for
            // it.
            if (maxRows > 0)
                EmitSelectMax(context, maxRows);

            OdbClassManager.OdbClassInfo info = context.ClassInfo;

            SelectTableList tablesInSelect = new SelectTableList();
            // Select all tables recursive
            EmitSelectTable(context.QueryInfo, info, info, tablesInSelect, null, SelectDirection.Base);

            // Add related tables
            if (context.Operation == SQLCrudOperations.Query && !context.QueryInfo.IsHistory)
                EmitRelatedTables(context.QueryInfo, info, tablesInSelect, group);

            if (conditions != null)
                foreach (OdbClassManager.QueryConditionInfo qc in conditions)
                {
                    // Conditions on columns of other classes need their link path joined, so that
                    // the column can be referenced.
                    if (qc.Condition.TargetClass(context.ClassInfo) != context.ClassInfo)
                        EmitRelatedTablesForCondition(context, tablesInSelect, qc.Condition);
                }

            EmitText("\n    FROM ");
            EmitSelectFrom(context, tablesInSelect);
        }

        /// <summary>
        /// Emit joins for field selectors which are From" into some embedding object
        /// </summary>
        /// <param name="context"></param>
        /// <param name="tablesInSelect"></param>
        /// <param name="queryConditionAttribute"></param>
        private void EmitRelatedTablesForCondition(StmtContext context, SelectTableList tablesInSelect,
                                                   QueryConditionAttribute queryConditionAttribute)
        {
            // Walks the chain of links a condition path crosses and adds each linked class not yet
            // listed, plus its ancestor tables as mandatory entries. info moves along the chain,
            // so each hop joins from the previous class. History queries cannot follow links and
            // throw.
            OdbClassManager.OdbClassInfo info = context.ClassInfo;
            OdbClassManager.OdbQueryInfo qinfo = context.QueryInfo;

            foreach (LinkToAttribute lta in queryConditionAttribute.ConditionFieldLinks(context.ClassInfo))
            {
                OdbClassManager.OdbClassInfo lclInfo = OdbClassManager.GetClassInfo(lta.PropertyType, true);
                // Exists throws when the same class is already joined through another parent or
                // link, since each table appears once without role-specific aliases.
                if (!tablesInSelect.Exists(info, lclInfo, lta))
                {
                    if ((qinfo != null) && qinfo.IsHistory)
                        throw new MetadataException(Provider_errors2.errLinkedFieldInHistoryQuery,
                                                    qinfo.QueryClass.Name);
                    tablesInSelect.Add(new SelectTableInfo(info, lclInfo, lta, false));
                    info = lclInfo;
                    while (lclInfo.ActualClass != lclInfo.BaseClass)
                    {
                        lclInfo = lclInfo.Parent;
                        if (!tablesInSelect.Exists(null, lclInfo, null))
                            tablesInSelect.Add(new SelectTableInfo(null, lclInfo, null, true));
                    }
                }
                else
                    info = lclInfo;
            }
        }

        /// <summary>
        /// Emit Query limiter in the select statement.
        /// </summary>
        /// <param name="maxRows">Max. rows</param>
        protected virtual void EmitSelectMax(StmtContext context, int maxRows)
        {
        }

        /// <summary>
        /// Emit the from part of the statement
        /// </summary>
        /// <param name="context"></param>
        /// <param name="context.QueryInfo">Query info.</param>
        /// <param name="tableInSelect">List of tables used in the SELECT part</param>
        protected virtual void EmitSelectFrom(StmtContext context, SelectTableList tableInSelect)
        {
            // The first list entry becomes the FROM table. Every further entry becomes a join:
            // linked classes by LEFT OUTER JOIN on link columns, inheritance tables on matching
            // primary keys.
            int fieldsEmited = 0;
            bool history = false;
            // History tables replace base tables only for Query operations marked IsHistory.
            if ((context.Operation == SQLCrudOperations.Query) && context.QueryInfo.IsHistory)
                history = true;

            foreach (SelectTableInfo sci in tableInSelect)
            {
                if (fieldsEmited++ == 0)
                {
                    if (history)
                        EmitHistoryTableName(sci.Child);
                    else
                        EmitTableName(sci.Child);
                }
                else
                {
                    int cntEmitted = 0;
                    if (sci.Link != null)
                    {
                        EmitText(" LEFT OUTER JOIN ");
                        EmitTableName(sci.Child);
                        EmitText(" ON (");

                        // Foreign key relationship
                        string[] lnk = sci.Link.LinkFields.Split(',');
                        for (int i = 0; i < sci.Child.PrimaryKeyProperties.Length; i++)
                        {
                            FieldValueAttribute fv = sci.Parent.Find(lnk[i], true);
                            if (cntEmitted++ > 0)
                                EmitText(" AND ");
                            // DeclaringClass picks the table in the parent's hierarchy that holds
                            // the link column.
                            EmitTableName(sci.Parent.DeclaringClass(fv));
                            EmitText(".");
                            EmitFieldName(fv, sci.Parent);
                            EmitText(" = ");
                            EmitTableName(sci.Child);
                            EmitText(".");
                            EmitFieldName(sci.Child.PrimaryKeyProperties[i], sci.Child);
                        }
                        EmitText(") ");
                    }
                    else
                    {
                        // Mandatory inheritance entries, such as ancestors of a class, use INNER
                        // JOIN. Others, such as subclass tables, use LEFT OUTER JOIN so rows
                        // without a subclass row are kept.
                        if (sci.IsMandatory)
                            EmitText(" INNER JOIN ");
                        else
                            EmitText(" LEFT OUTER JOIN ");

                        if (history)
                            EmitHistoryTableName(sci.Child);
                        else
                            EmitTableName(sci.Child);
                        EmitText(" ON (");
                        OdbClassManager.OdbClassInfo parentInfo = sci.Parent;
                        for (int i = 0; i < parentInfo.PrimaryKeyProperties.Length; i++)
                        {
                            if (cntEmitted++ > 0)
                                EmitText(" AND ");

                            if (history)
                                EmitHistoryTableName(parentInfo);
                            else
                                EmitTableName(parentInfo);

                            EmitText(".");
                            EmitFieldName(parentInfo.PrimaryKeyProperties[i], parentInfo);
                            EmitText(" = ");
                            if (history)
                                EmitHistoryTableName(sci.Child);
                            else
                                EmitTableName(sci.Child);
                            EmitText(".");
                            EmitFieldName(sci.Child.PrimaryKeyProperties[i], sci.Child);
                        }

                        // History tables hold one row per version for each key, so the join also
                        // matches the version column.
                        if (history)
                        {
                            if (cntEmitted++ > 0)
                                EmitText(" AND ");

                            EmitHistoryTableName(parentInfo);
                            EmitText(".");
                            EmitFieldName(parentInfo.VersionProperty, parentInfo);
                            EmitText(" = ");
                            EmitHistoryTableName(sci.Child);
                            EmitText(".");
                            EmitFieldName(sci.Child.VersionProperty, sci.Child);
                        }
                        EmitText(") ");
                    }
                }
            }
        }

        /// <summary>
        /// Emit a single table in a SELECT clause.
        /// Supports basic security (CurrentConnection.CurrentLogin field) and a special treatment of user-level joins
        /// </summary>
        /// <param name="context.QueryInfo">Query structure</param>
        /// <param name="context.from">Parent class</param>
        /// <param name="context.info">Current class</param>
        /// <param name="tablesInSelect">Tables in the Select clause</param>
        /// <param name="parentLink">Link to the parent class</param>
        /// <param name="isParent">Supects whether this info instancen is a parent or child.</param>
        protected virtual void EmitSelectTable(OdbClassManager.OdbQueryInfo dbqueryInfo, OdbClassManager.OdbClassInfo from,
                                               OdbClassManager.OdbClassInfo curInfo, SelectTableList tablesInSelect,
                                               LinkToAttribute link, SelectDirection selDir)
        {
            // Writes one table's share of the column list: a string literal describing its layout,
            // an alias, and its columns. Ancestors are written first and descendants after,
            // recursively.
            bool history = false;
            if ((dbqueryInfo != null) && dbqueryInfo.IsHistory)
                history = true;

            // A base class is never descended into as a child.
            if (selDir == SelectDirection.Child && (curInfo.ActualClass == curInfo.BaseClass))
                return;

            // When starting a class or climbing, ancestors are written first so their columns come
            // before this class's. For a linked class the ancestors join to it; otherwise they
            // keep the original from.
            if (selDir == SelectDirection.Base || selDir == SelectDirection.Parent)
                if (curInfo.ActualClass != curInfo.BaseClass)
                {
                    if (link != null)
                        EmitSelectTable(dbqueryInfo, curInfo, curInfo.Parent, tablesInSelect, null, SelectDirection.Parent);
                    else
                        EmitSelectTable(dbqueryInfo, from, curInfo.Parent, tablesInSelect, null, SelectDirection.Parent);
                }

            StringBuilder sb = new StringBuilder();
            bool needDummy = false;
            // Layout literal: "C" plus the class name for a derived class; "B" plus the class
            // name, ";" and the class-type column for a base class with such a column; "D" plus
            // the class name otherwise. Each applicable column name then follows, ending in ";".
            if (curInfo.ActualClass != curInfo.BaseClass)
            {
                sb.Append("C");
                sb.Append(curInfo.EffectiveClassName);
            }
            else
            {
                if (curInfo.ClassTypeProperty != null)
                {
                    // A base class with a class-type column also emits that column's value right
                    // after the literal.
                    needDummy = true;

                    sb.Append("B");
                    sb.Append(curInfo.EffectiveClassName);
                    sb.Append(";");
                    sb.Append(curInfo.ClassTypeProperty.EffectiveFieldName);
                }
                else
                {
                    sb.Append("D");
                    sb.Append(curInfo.EffectiveClassName);
                }
            }
            sb.Append(";");

            foreach (FieldValueAttribute f in curInfo.AllFields)
            {
                if (f != curInfo.ClassTypeProperty)
                    if (NeedField(f, curInfo, dbqueryInfo != null && dbqueryInfo.IsHistory ? NeedFieldFor.QueryHistoryField : NeedFieldFor.QueryField) == NeedItem.Yes)
                    {
                        sb.Append(f.EffectiveFieldName);
                        sb.Append(";");
                    }
            }

            // A comma separates this part from the previous table's columns; the count is taken
            // before this table is added.
            if (tablesInSelect.Count > 0)
                EmitText(", ");

            SelectTableInfo newSci = new SelectTableInfo(from, curInfo, link, selDir == SelectDirection.Parent);
            // The class a query starts from goes to position 0, so EmitSelectFrom uses it as the
            // FROM table even though its ancestors were added before it.
            if (selDir == SelectDirection.Base && link == null)
                tablesInSelect.Insert(0, newSci);
            else
                tablesInSelect.Add(newSci);

            EmitText("'");
            EmitText(sb.ToString());
            EmitText("'");
            if (needDummy)
            {
                EmitText(", ");
                if (history)
                    EmitHistoryTableName(curInfo);
                else
                    EmitTableName(curInfo);
                EmitText(".");
                EmitFieldName(curInfo.ClassTypeProperty, curInfo);
            }
            // The alias number is the list count after adding, so it follows emit order. A base
            // Person with class-type column Kind and fields Id and Name, without schema, yields
            // 'BPerson;Kind;Id;Name;', [Person].[Kind] AS NN_TABLE_ID_1, [Person].[Id],
            // [Person].[Name].
            EmitAlias(tablesInSelect.Count);
            
            // Emit Applicable fields.
            foreach (FieldValueAttribute f in curInfo.AllFields)
            {
                if (f != curInfo.ClassTypeProperty)
                    if (NeedField(f, curInfo, dbqueryInfo != null && dbqueryInfo.IsHistory ? NeedFieldFor.QueryHistoryField : NeedFieldFor.QueryField) == NeedItem.Yes)
                    {
                        EmitText(", ");

                        if (history)
                            EmitHistoryTableName(curInfo);
                        else
                            EmitTableName(curInfo);

                        EmitText(".");
                        EmitFieldName(f, curInfo);

                    }
            }

            EmitText("\n    ");
            // Crawl into child class (if not a PARENT Query)
            if (selDir != SelectDirection.Parent)
            {
                foreach (OdbClassManager.OdbClassInfo child in OdbClassManager.GetChildClassInfo(curInfo.ActualClass))
                {
                    if (link != null)
                        EmitSelectTable(dbqueryInfo, curInfo, child, tablesInSelect, null, SelectDirection.Child);
                    else
                        EmitSelectTable(dbqueryInfo, from, child, tablesInSelect, null, SelectDirection.Child);
                }
            }
        }

        /// <summary>
        /// Emit statement for linked tables
        /// </summary>
        /// <param name="dbqueryInfo"></param>
        /// <param name="from"></param>
        /// <param name="tablesInSelect"></param>
        protected virtual void EmitRelatedTables(OdbClassManager.OdbQueryInfo dbqueryInfo,
                                                 OdbClassManager.OdbClassInfo from, SelectTableList tablesInSelect,
                                                 string group)
        {
            // For each link on the class that NeedSelectLink accepts, the linked class and its
            // hierarchy are added and its own links are followed, so chains of eager links are
            // joined transitively; Exists keeps each class to a single entry.
            foreach (FieldValueAttribute fva in from.AllFields)
            {
                LinkToAttribute lta = fva as LinkToAttribute;
                if ((lta != null) &&
                    (NeedSelectLink(lta, new StmtContext(dbqueryInfo), group) == NeedItem.Yes))
                {
                    OdbClassManager.OdbClassInfo lclInfo = OdbClassManager.GetClassInfo(lta.PropertyType, true);
                    if (!tablesInSelect.Exists(from, lclInfo, lta))
                    {
                        EmitSelectTable(dbqueryInfo, from, lclInfo, tablesInSelect, lta, SelectDirection.Base);
                        EmitRelatedTables(dbqueryInfo, lclInfo, tablesInSelect, group);
                    }
                }
            }
        }

        /// <summary>
        /// Defines whether to use a link property for auto-loading during SELECT 
        /// </summary>
        /// <param name="lta">LinkToAttribute</param>
        /// <param name="dbqueryInfo">Current QueryInfo structure (may be null)</param>
        /// <param name="group"></param>
        /// <returns>True, if link has to be resolved</returns>
        private NeedItem NeedSelectLink(LinkToAttribute lta, StmtContext context, string group)
        {
            // Non-lazy links are always joined; other links only when they belong to the query's
            // group or to the group passed by the caller.
            if (lta.NonLazy)
                return NeedItem.Yes;

            if ((context.QueryInfo != null) && (context.QueryInfo.QueryGroup != null) && lta.BelongToGroup(context.QueryInfo.QueryGroup))
                return NeedItem.Yes;

            if ((group != null) && (lta.BelongToGroup(group)))
                return NeedItem.Yes;

            return NeedItem.No;
        }

        protected virtual void EmitAlias(int emitCount)
        {
            // Aliases are NN_TABLE_ID_ followed by the running table count.
            EmitText(" AS " + TableIDPrefix + emitCount.ToString());
        }

        /// <summary>
        /// Define the DBMS schema
        /// </summary>
        /// <param name="schemaObjectName"></param>
        /// <returns></returns>
        public String DefineSchemaQuery(string schemaObjectName)
        {
            // Same as GetSchemaQuery: builds and collects SELECT * FROM name without running it.
            mode = SQLBlockModes.DefineSchema;
            NewStatement();
            EmitText("SELECT * FROM ");
            EmitObjectName(new ObjectName(schemaObjectName, NameTypes.Table, this));
            EndStatement();
            return statements[statements.Count - 1];
        }

        /// <summary>
        /// Define the DBMS schema (accoring to the current database metadata).
        /// This method may also Perform migrations (for instance copy data between steps)
        /// </summary>
        /// <returns>True, if something was created, false if no operation was performed.</returns>
        public virtual bool DefineSchema()
        {
            // Creates the counter table only when it is missing and returns false otherwise; the
            // statements are collected in DefineSchema mode, not executed.
            mode = SQLBlockModes.DefineSchema;
            // If special table doesn't exists, create.
            if (HasTable(new ObjectName(NNCounterTable, NameTypes.Table, this)))
                return false;

            NewStatement();
            EmitText("CREATE TABLE ");
            EmitObjectName(new ObjectName(NNCounterTable, NameTypes.Table, this));
            EmitText(" (\n");
            EmitText("    CounterID ");

            // CounterID is a 50-character string key and CounterValue a long; both SQL types come
            // from the provider's type maps.
            StringValueAttribute sva = new StringValueAttribute();
            sva.Length = 50;
            SQLTypeMap stm = CurrentConnection.Provider.TypeMaps.FindMap((FieldValueAttribute)sva, true);
            EmitText(stm.FieldDefinition(sva));
            EmitText(" NOT NULL PRIMARY KEY,\n");

            EmitText("    CounterValue ");
            stm = CurrentConnection.Provider.TypeMaps.FindMap((FieldValueAttribute)new LongValueAttribute(), true);
            EmitText(stm.FieldDefinition(new LongValueAttribute()));
            EmitText(" NOT NULL)\n");
            EndStatement();

            // insert first records into new table
            NewStatement();
            // Two seed rows, VERSION and ID, both start at 1.
            EmitText("INSERT INTO ");
            EmitObjectName(new ObjectName(NNCounterTable, NameTypes.Table, this));
            EmitText("(CounterID, CounterValue) VALUES ('VERSION', 1)");
            EndStatement();

            NewStatement();
            EmitText("INSERT INTO ");
            EmitObjectName(new ObjectName(NNCounterTable, NameTypes.Table, this));
            EmitText("(CounterID, CounterValue) VALUES ('ID', 1)");
            EndStatement();

            return true;
        }

        public virtual void DefineClass(OdbClassManager.OdbClassInfo dbClassInfo, EmitPhases phase)
        {
            // Every call sets the phase, which other methods read to choose between base and
            // history tables.
            currentPhase = phase;

            // A view class goes through DefineView, which acts only in the Views phase; NeedTable
            // then returns No for it, so no table work follows.
            if (dbClassInfo.IsView)
                DefineView(dbClassInfo);

            NeedItem item = NeedTable(dbClassInfo);
            if (item == NeedItem.No)
                return;

            if (phase == EmitPhases.TableBase || phase == EmitPhases.TableHistory)
            {
                // In the TableHistory phase HasTable checks the history table.
                bool fTableExists = HasTable(dbClassInfo);

                mode = SQLBlockModes.DefineSchema;
                // Remove drops the table only when it exists.
                if (item == NeedItem.Remove)
                {
                    if (fTableExists)
                        EmitDropTable(dbClassInfo);
                    return;
                }

                // Create the table command.
                if (!fTableExists)
                    EmitCreateTable(dbClassInfo);
                else
                    DefineTableFields(dbClassInfo);

                // A new table's constraint cache was never loaded, so GetConstraints yields an
                // empty set and the primary key and indexes are all created; an existing table's
                // cache was loaded by DefineTableFields, so only differences are emitted.
                DefinePrimaryKey(dbClassInfo);
                DefineIndexes(dbClassInfo);
            }

            // Foreign keys and command procedures come in the Procedures phase, after the table
            // phases, so all referenced tables are defined by then when the caller runs the phases
            // in that order.
            if (phase == EmitPhases.Procedures)
            {
                DefineForeignKeys(dbClassInfo);
                DefineCommandProcedure(dbClassInfo, SQLCrudOperations.Insert);
                DefineCommandProcedure(dbClassInfo, SQLCrudOperations.Update);
                DefineCommandProcedure(dbClassInfo, SQLCrudOperations.Delete);
                DefineCommandProcedure(dbClassInfo, SQLCrudOperations.PKSelect);
                DefineCommandProcedure(dbClassInfo, SQLCrudOperations.FKSelect);
            }
        }

        protected virtual void DefineView(OdbClassManager.OdbClassInfo dbClassInfo)
        {
            if (CurrentPhase != EmitPhases.Views)
                return;
            NeedItem item = NeedView(dbClassInfo);
            if (item == NeedItem.No)
                return;

            // Current definition from the database, or null when the view does not exist.
            String sqlViewBody = HasView(new ObjectName(dbClassInfo.FullViewName, NameTypes.View, this));
            string newViewBody = null;
            if (dbClassInfo.NViewInfo is NDbViewAttribute)
            {
                // The generated view SELECT is built in DefineProcedure mode so no command is
                // created; the buffer is read and cleared directly, without EndStatement.
                mode = SQLBlockModes.DefineProcedure;
                NewStatement();
                EmitViewSelect(dbClassInfo);
                newViewBody = sqlCmd.ToString();
                sqlCmd = null;
            }
            else
                newViewBody = GetViewBody(dbClassInfo);

            // Back to DefineSchema mode, so the following CREATE, ALTER or DROP is collected as a
            // statement.
            mode = SQLBlockModes.DefineSchema;
            if (item == NeedItem.Remove)
            {
                EmitDropView(dbClassInfo);
                return;
            }

            if (sqlViewBody != null)
            {
                // Bodies are compared from their first SELECT, ignoring whitespace and case, and
                // the view is altered only when they differ.
                if (!CompareBody(sqlViewBody, newViewBody, "SELECT"))
                    EmitAlterView(dbClassInfo, newViewBody);
            }
            else
                EmitCreateView(dbClassInfo, newViewBody);
        }

        /// <summary>
        /// Emit an Alter View Statement
        /// </summary>
        /// <param name="dbClassInfo"></param>
        /// <param name="viewDefinition"></param>
        protected virtual void EmitAlterView(OdbClassManager.OdbClassInfo dbClassInfo, String viewDefinition)
        {
            // The new body follows "AS" unchanged, replacing the stored definition.
            NewStatement();
            EmitText("ALTER VIEW ");
            EmitViewName(dbClassInfo);
            EmitText(" AS \n");
            EmitText(viewDefinition);
            EndStatement();
        }

        /// <summary>
        /// Emit a CREATE VIEW statement
        /// </summary>
        /// <param name="dbClassInfo"></param>
        /// <param name="viewDefinition"></param>
        protected virtual void EmitCreateView(OdbClassManager.OdbClassInfo dbClassInfo, String viewDefinition)
        {
            NewStatement();
            EmitText("CREATE VIEW ");
            EmitViewName(dbClassInfo);
            EmitText(" AS \n");
            EmitText(viewDefinition);
            EndStatement();
        }

        /// <summary>
        /// Emit a DROP VIEW statement
        /// </summary>
        /// <param name="dbClassInfo"></param>
        protected virtual void EmitDropView(OdbClassManager.OdbClassInfo dbClassInfo)
        {
            NewStatement();
            EmitText("DROP VIEW ");
            EmitViewName(dbClassInfo);
            EndStatement();
        }

        /// <summary>
        /// Emit a SELECT statement for a view
        /// </summary>
        /// <param name="dbClassInfo"></param>
        protected virtual void EmitViewSelect(OdbClassManager.OdbClassInfo dbClassInfo)
        {
            // Builds the view's table list in two passes: first the root view classes and all
            // ancestor chains, then the classes linked to a parent view class, so root tables are
            // listed before the joins that refer to them.
            EmitText("SELECT ");

            SelectTableList tablesInSelect = new SelectTableList();
            foreach (DBViewClassAttribute dbca in dbClassInfo.ViewClasses)
            {
                OdbClassManager.OdbClassInfo parentInfo = OdbClassManager.GetClassInfo(dbca.DatabaseClass, true);
                // A root class enters as a table with no link; each ancestor is then added as a
                // mandatory entry joined from its subclass.
                if (!dbca.HasParent)
                    tablesInSelect.Add(new SelectTableInfo(null, parentInfo, null, true));
                while (parentInfo.ActualClass != parentInfo.BaseClass)
                {
                    tablesInSelect.Add(new SelectTableInfo(parentInfo, parentInfo.Parent, null, true));
                    parentInfo = parentInfo.Parent;
                }
            }
            foreach (DBViewClassAttribute dbca in dbClassInfo.ViewClasses)
            {
                OdbClassManager.OdbClassInfo childInfo = OdbClassManager.GetClassInfo(dbca.DatabaseClass, true);
                // A linked view class joins from its parent view class through the link, and is
                // mandatory only when the view class attribute says so.
                if (dbca.HasParent)
                    tablesInSelect.Add(new SelectTableInfo(OdbClassManager.GetClassInfo(dbca.GetParent(dbClassInfo.ActualClass).DatabaseClass, true), childInfo, dbca.GetLink(dbClassInfo.ActualClass), dbca.Mandatory));
                while (childInfo.ActualClass != childInfo.BaseClass)
                {
                    tablesInSelect.Add(new SelectTableInfo(childInfo, childInfo.Parent, null, true));
                    childInfo = childInfo.Parent;
                }
            }

            EmitViewSelectColumns(dbClassInfo);
            EmitText("\n FROM ");
            // The custom view hook runs between " FROM " and the table list, so anything it writes
            // appears right after FROM.
            EmitCustomViewWhere(dbClassInfo);
            // A PKSelect context keeps EmitSelectFrom on base tables, since the history switch
            // applies only to Query operations.
            EmitSelectFrom(new StmtContext(dbClassInfo, SQLCrudOperations.PKSelect), tablesInSelect);
            EmitGroupBy(dbClassInfo);
        }

        /// <summary>
        /// Emit GROUP BY for view 
        /// </summary>
        /// <param name="dbClassInfo"></param>
        protected virtual void EmitGroupBy(OdbClassManager.OdbClassInfo dbClassInfo)
        {
            // Only grouped view properties that pass NeedViewField are listed, each resolved to
            // the source column of the class it comes from.
            int cnt = 0;
            foreach (FieldValueAttribute fva in dbClassInfo.AllFields)
            {
                DBViewPropertyAttribute dbpa = fva.LocateAttribute<DBViewPropertyAttribute>();
                if ((dbpa == null) || (NeedViewField(fva, dbClassInfo) != NeedItem.Yes))
                    continue;
                if (!dbpa.Grouped)
                    continue;
                if (cnt++ == 0)
                    EmitText("\nGROUP BY ");
                else
                    EmitText(", ");

                DBViewClassAttribute dbClassAttr = DBViewClassAttribute.GetViewFor(dbClassInfo.ActualClass,
                                                                                   dbpa.FromDatabaseClass);
                OdbClassManager.OdbClassInfo info = OdbClassManager.GetClassInfo(dbClassAttr.DatabaseClass, true);
                FieldValueAttribute baseField = info.Find(dbpa.EffectiveTargetName(fva), true);

                EmitTableName(info.DeclaringClass(baseField));
                EmitText(".");
                EmitFieldName(baseField, info);
            }
        }

        /// <summary>
        /// Emit the SELECT statement of a given class
        /// </summary>
        protected virtual void EmitViewSelectColumns(OdbClassManager.OdbClassInfo dbClassInfo)
        {
            // Each view property becomes a formula or a source column, aliased with the property's
            // mapped column name.
            int cntFields = 0;
            foreach (FieldValueAttribute fva in dbClassInfo.AllFields)
            {
                DBViewPropertyAttribute dbpa = fva.LocateAttribute<DBViewPropertyAttribute>();
                if ((dbpa == null) || (NeedViewField(fva, dbClassInfo) != NeedItem.Yes))
                    continue;
                if (cntFields++ > 0)
                    EmitText(", ");

                if (dbpa.IsFormula)
                {
                    EmitViewFormula(dbpa, fva, dbClassInfo);
                }
                else
                {
                    DBViewClassAttribute dbca = DBViewClassAttribute.GetViewFor(dbClassInfo.ActualClass,
                                                                                dbpa.FromDatabaseClass);
                    OdbClassManager.OdbClassInfo info = OdbClassManager.GetClassInfo(dbca.DatabaseClass, true);
                    FieldValueAttribute baseField = null;
                    // Target names the source property when given; otherwise the view property's
                    // own name is looked up.
                    if (dbpa.Target != null)
                        baseField = info.Find(dbpa.Target, true);
                    else
                        baseField = info.Find(fva.PropertyName, true);

                    EmitTableName(info.DeclaringClass(baseField));
                    EmitText(".");
                    EmitFieldName(baseField, info);
                }
                EmitText(" AS ");
                EmitText(MapName(fva.EffectiveFieldName, NameTypes.Column));
            }
        }

        /// <summary>
        /// Emit the formula for a driver-specific function using the view property.
        /// </summary>
        /// <param name="viewProp"></param>
        /// <param name="fva"></param>
        /// <param name="dbClassInfo"></param>
        protected virtual void EmitViewFormula(DBViewPropertyAttribute viewProp, FieldValueAttribute fva,
                                               OdbClassManager.OdbClassInfo dbClassInfo)
        {
            // The formula text is taken from Target and emitted unchanged.
            EmitText(viewProp.Target);
        }

        /// <summary>
        /// Check, if Attribute is applicable for this kind of view
        /// </summary>
        /// <param name="fva">Field</param>
        /// <param name="dbClassInfo">Database Class drescription (has NDbView Attribute)</param>
        /// <returns></returns>
        protected virtual NeedItem NeedViewField(FieldValueAttribute fva, OdbClassManager.OdbClassInfo dbClassInfo)
        {
            if (fva.Transient)
                return NeedItem.No;
            return NeedItem.Yes;
        }

        /// <summary>
        /// DEfine the indexes of the given metadata class.
        /// </summary>
        /// <param name="dbClassInfo">Metadata class info structure.</param>
        protected virtual void DefineIndexes(OdbClassManager.OdbClassInfo dbClassInfo)
        {
            // Indexes are checked against the table's cached constraints. One that already covers
            // the same columns in the same order with the same uniqueness is kept; otherwise an
            // index of the same name is dropped and a new one is created.
            SQLConstraints ci = GetConstraints(dbClassInfo);

            // create new index commands from attributes
            foreach (IndexAttribute ia in dbClassInfo.Indexes)
            {
                // History indexes are handled only in the TableHistory phase, all others only
                // outside it.
                if (CurrentPhase == EmitPhases.TableHistory && !ia.History)
                    continue;
                if (CurrentPhase != EmitPhases.TableHistory && ia.History)
                    continue;

                List<FieldValueAttribute> fieldList = dbClassInfo.IndexFields(ia);

                if (HasIndex(ci, ia.Unique, fieldList))
                    continue;

                // Find by name returns the constraint's rows, one per column; the first row
                // identifies it for the drop.
                List<SQLConstraintInfo> liCommand = ci.Find(MapName(ia.Index, NameTypes.Index));

                if (liCommand != null)
                    EmitDropConstraint(liCommand[0], dbClassInfo);

                EmitCreateIndex(dbClassInfo, ia.Unique, dbClassInfo.IndexFields(ia), ia.Index);
            }

            // Link indexes are created only on base tables.
            if (CurrentPhase == EmitPhases.TableHistory)
                return;

            // Search all embedded link tables, and create missing index, too.
            foreach (FieldValueAttribute fieldItem in dbClassInfo.AllDeclaredFields)
            {
                LinkToAttribute lta = fieldItem as LinkToAttribute;
                if (lta != null)
                {                    
                    // Only Yes builds an index; Remove, returned for links not marked indexed,
                    // does nothing here.
                    NeedItem item = NeedIndex(lta, dbClassInfo);
                    if (item == NeedItem.Yes)
                    {
                        String indexName = lta.IndexName;
                        if (indexName == null)
                            indexName = dbClassInfo.EffectiveClassName + "_" + lta.EffectiveFieldName +
                                        "_idx";
                        indexName = MapName(indexName, NameTypes.Index);
                        List<SQLConstraintInfo> ll = ci.Find(indexName);

                        if (HasIndex(ci, false, lta.LinkFieldList))
                            continue;

                        if (ll != null)
                            EmitDropConstraint(ll[0], dbClassInfo);

                        EmitCreateIndex(dbClassInfo, false, lta.LinkFieldList, indexName);
                    }
                }
            }
        }

        protected virtual NeedItem NeedIndex(LinkToAttribute lta, OdbClassManager.OdbClassInfo dbClassInfo)
        {
            if (! lta.Indexed)
                return NeedItem.Remove;
            
            return NeedItem.Yes;
        }

        protected virtual bool HasIndex(SQLConstraints clList, bool fUnique, List<FieldValueAttribute> indexFields)
        {
            // Candidates are constraints of the right type whose first column (ordinal 1) is the
            // first index field; each candidate's full column list is then compared in order. An
            // index on (A, B) matches wanted (A, B) but not wanted (A).
            List<String> names = new List<string>();
            // add constraint
            foreach (SQLConstraintInfo ci in clList.Find(fUnique ? SQLConstraintInfo.ContraintTypes.UniqueIndex : SQLConstraintInfo.ContraintTypes.Index, MapName(indexFields[0].EffectiveFieldName, NameTypes.Column)))
            {
                if (ci.Ordinal == 1)
                    names.Add(ci.ConstraintName);
            }

            foreach (string constName in names)
            {
                List<SQLConstraintInfo> liCommand = clList.Find(constName);
                if (CompareKeys(liCommand, indexFields))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Create the module's foreign keys.
        /// </summary>
        /// <param name="dbClassInfo">Database class description</param>
        protected virtual void DefineForeignKeys(OdbClassManager.OdbClassInfo dbClassInfo)
        {
            // Get constraint infos
            SQLConstraints ci = GetConstraints(dbClassInfo);

            // Emit FK constraints
            foreach (FieldValueAttribute fi in dbClassInfo.AllDeclaredFields)
            {
                // Foreign keys are checked only for links declared on this class.
                LinkToAttribute lta = fi as LinkToAttribute;
                if (lta == null)
                    continue;

                // NeedConstraint returns No in this class, so no foreign key is emitted unless a
                // driver overrides it.
                if (NeedConstraint(lta) != NeedItem.Yes)
                    continue;
                String constraintName = lta.ContraintName;
                if (constraintName == null)
                    constraintName = dbClassInfo.EffectiveClassName + "_" + lta.EffectiveFieldName + "_fk";

                // Default name is the class name, "_", the link field and "_fk", mapped as a
                // constraint name.
                constraintName = MapName(constraintName, NameTypes.Constraint);
                List<SQLConstraintInfo> constraint = ci.Find(constraintName);
                // ConstraintModes.None drops an existing constraint of that name and adds none.
                if (lta.Constraint == ConstraintModes.None)
                {
                    if (constraint != null)
                        EmitDropConstraint(constraint[0], dbClassInfo);
                    continue;
                }

                // Check if changes are required
                if (HasFKContraint(dbClassInfo, (lta.Constraint == ConstraintModes.AutoCascade), lta.LinkFieldList))
                    continue;

                // drop old constraint (with error => modified constraint, too.
                if (constraint != null)
                    EmitDropConstraint(constraint[0], dbClassInfo);

                // An existing constraint with the same name but different columns or cascade mode
                // has been dropped above and is recreated here.
                EmitCreateConstraint(dbClassInfo, lta, constraintName, ( lta.Constraint == ConstraintModes.AutoCascade ));
            }
        }

        protected virtual NeedItem NeedConstraint(LinkToAttribute lta)
        {
            return NeedItem.No;
        }

        protected virtual void EmitCreateConstraint(OdbClassManager.OdbClassInfo dbClassInfo, LinkToAttribute lta, String consName, bool isCascade)
        {
            // Emits ALTER TABLE ... ADD CONSTRAINT name FOREIGN KEY (link columns) REFERENCES
            // target (target key columns), with ON DELETE CASCADE for cascading links.
            OdbClassManager.OdbClassInfo targetClassInfo = OdbClassManager.GetClassInfo(lta.PropertyType, true);

            NewStatement();
            EmitText("ALTER TABLE ");
            EmitTableName(dbClassInfo);
            EmitText(" ADD CONSTRAINT ");
            EmitBeginQuote(); EmitText(consName); EmitEndQuote();
            EmitText(" FOREIGN KEY ");

            // Scan through Source Class
            SQLConstraints ci = GetConstraints(dbClassInfo);

            int cntEmbededFields = 0;
            foreach (FieldValueAttribute fieldItem in lta.LinkFieldList)
            {
                if (cntEmbededFields++ > 0)
                    EmitText(", ");
                else
                    EmitText("(");
                EmitFieldName(fieldItem, dbClassInfo);
                // Each column is recorded in the cached set with a 1-based ordinal, so later
                // HasFKContraint calls in the same run see the new constraint.
                ci.Add(isCascade ? SQLConstraintInfo.ContraintTypes.ForeignKeyCascade : SQLConstraintInfo.ContraintTypes.ForeignKeyRestrict, consName, cntEmbededFields, MapName(fieldItem.EffectiveFieldName, NameTypes.Column));
            }
            EmitText(") REFERENCES ");
            EmitTableName(targetClassInfo);
            cntEmbededFields = 0;
            foreach (FieldValueAttribute fi in targetClassInfo.PrimaryKeyProperties)
            {
                if (cntEmbededFields++ > 0)
                    EmitText(", ");
                else
                    EmitText("(");
                EmitFieldName(fi, targetClassInfo);
            }
            EmitText(")");
            if (isCascade)
                EmitText(" ON DELETE CASCADE");
            EndStatement();
        }

        protected virtual bool HasFKContraint(OdbClassManager.OdbClassInfo dbClassInfo, bool isCascade,
                                              List<FieldValueAttribute> fieldList)
        {
            // Same matching as HasIndex, but for foreign key constraints of the requested cascade
            // mode.
            SQLConstraints cl = GetConstraints(dbClassInfo);

            // find constraint
            List<String> names = new List<string>();
            foreach (SQLConstraintInfo ci in
                cl.Find(
                    isCascade ? SQLConstraintInfo.ContraintTypes.ForeignKeyCascade : SQLConstraintInfo.ContraintTypes.ForeignKeyRestrict,
                    MapName(fieldList[0].EffectiveFieldName, NameTypes.Column)))
            {
                if (ci.Ordinal == 1)
                    names.Add(ci.ConstraintName);
            }

            foreach (string constName in names)
            {
                List<SQLConstraintInfo> liCommand = cl.Find(constName);
                if (CompareKeys(liCommand, fieldList))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Emit the creation of an index.
        /// </summary>
        /// <param name="dbClassInfo">Database Class DEfinition</param>
        /// <param name="fieldList"></param>
        protected virtual void EmitCreateIndex(OdbClassManager.OdbClassInfo dbClassInfo, bool fUnique, List<FieldValueAttribute> indexFields, string indexName)
        {
            NewStatement();

            if (fUnique)
                EmitText("CREATE UNIQUE INDEX ");
            else
                EmitText("CREATE INDEX ");

            EmitText(MapName(indexName, NameTypes.Index));
            EmitText(" ON ");
            EmitTableName(dbClassInfo);

            // Scan through Source Class
            int cntEmbededFields = 0;

            SQLConstraints cl = GetConstraints(dbClassInfo);

            foreach (FieldValueAttribute fieldItem in indexFields)
            {
                if (cntEmbededFields++ > 0)
                    EmitText(", ");
                else
                    EmitText("(");
                EmitFieldName(fieldItem, dbClassInfo);

                // The new index is recorded with 1-based ordinals under its unmapped name.
                cl.Add(fUnique ? SQLConstraintInfo.ContraintTypes.UniqueIndex : SQLConstraintInfo.ContraintTypes.Index, indexName, cntEmbededFields, MapName(fieldItem.EffectiveFieldName, NameTypes.Column));
            }
            EmitText(")");
            EndStatement();
        }

        public virtual void DefineQueryProcedure(OdbClassManager.OdbQueryInfo dbQueryInfo, EmitPhases phase)
        {
            // Query procedures are built only in the Procedures phase; Remove is not supported and
            // throws.
            currentPhase = phase;
            if (phase != EmitPhases.Procedures)
                return;
            NeedItem op = NeedProcedure(new StmtContext(dbQueryInfo));
            if (op == NeedItem.Remove)
                throw new NotImplementedException("");

            if (op == NeedItem.No)
                return;

            // Existing procedure body, or null when absent; HasProcedure throws in this class, so
            // a driver must supply it.
            string body = HasProcedure(new ObjectName(dbQueryInfo.EffectiveProcedureName, NameTypes.Procedure, this));

            mode = SQLBlockModes.DefineProcedure;

            NewStatement();
            int cnt = 0;
            // A parameter is declared for each condition field except null tests, which take no
            // value.
            if (dbQueryInfo.Conditions != null)
            {
                foreach (OdbClassManager.QueryConditionInfo qc in dbQueryInfo.Conditions)
                {
                    if (qc.Field is NullValueAttribute)
                        continue;
                    EmitProcedureParamSeparator(ref cnt);
                    EmitParamDefinition(qc.Field, new StmtContext(dbQueryInfo), false);

                }
            }

            // With the base NeedThreadUser a Query context always yields No, so this block only
            // acts if a driver changes that rule.
            if (NeedThreadUser((new StmtContext(dbQueryInfo))) == NeedItem.Yes)
            {
                EmitProcedureParamSeparator(ref cnt);
                StringValueAttribute fieldInfo = GetThreadUserField();

                SQLTypeMap typeMap = CurrentConnection.Provider.TypeMaps.FindMap((FieldValueAttribute)fieldInfo, true);
                EmitParamDefinition(fieldInfo, new StmtContext(dbQueryInfo), false);
            }

            EmitProcedureParamEnd(cnt);
            EmitBeginProcedure(dbQueryInfo);
            // queryData is null, so EmitQuery writes parameter names only; the query's MaxRows
            // limits the rows.
            EmitQuery(new StmtContext(dbQueryInfo), null, dbQueryInfo.MaxRows, null);
            EmitEndProcedure(dbQueryInfo);

            // EndStatement in DefineProcedure mode appended the delimiter but kept the buffer, so
            // the whole body is read here and then cleared.
            String bodyGeneric = sqlCmd.ToString();
            mode = SQLBlockModes.DefineSchema;
            sqlCmd = null;

            if (body != null)
            {
                // The procedure is altered only when the stored body differs, ignoring whitespace
                // and case; a missing one is created.
                if (!CompareProcedure(body, bodyGeneric))
                    EmitAlterProcedure(new ObjectName(dbQueryInfo.EffectiveProcedureName, NameTypes.Procedure, this),
                                       bodyGeneric, dbQueryInfo.ClassInfo);
            }
            else
                EmitCreateProcedure(new ObjectName(dbQueryInfo.EffectiveProcedureName, NameTypes.Procedure, this),
                                    bodyGeneric, dbQueryInfo.ClassInfo);
        }

        /// <summary>
        /// Check, if something is required.
        /// </summary>
        /// <param name="dbClassInfo"></param>
        /// <param name="operation"></param>
        /// <returns></returns>
        protected virtual NeedItem NeedThreadUser(StmtContext context)
        {
            // Insert and update need the user parameter for a modifier column, and insert also for
            // a creator column; nothing applies without thread-user support.
            if ((context.Operation == SQLCrudOperations.Insert) || (context.Operation == SQLCrudOperations.Update))
            {
                if (threadUser && (context.ClassInfo.ModifierProperty != null))
                {
                    return NeedItem.Yes;
                }
            }
            if ((context.Operation == SQLCrudOperations.Insert) && threadUser &&
                (context.ClassInfo.CreatorProperty != null))
                return NeedItem.Yes;

            return NeedItem.No;
        }

        /// <summary>
        /// DEfine the primary key (a special kind of index)
        /// </summary>
        /// <param name="dbClassInfo">Class info structure</param>
        protected virtual void DefinePrimaryKey(OdbClassManager.OdbClassInfo dbClassInfo)
        {
            // The cached primary key columns are compared in order with the metadata key, or the
            // history key in the TableHistory phase; only a difference leads to a drop and
            // re-create.
            SQLConstraints sqlConstraints = GetConstraints(dbClassInfo);

            SQLConstraintInfo[] pk = sqlConstraints.Find(SQLConstraintInfo.ContraintTypes.PrimaryKey);

            if (CompareKeys(pk, (CurrentPhase == EmitPhases.TableHistory) ? dbClassInfo.HistoryPrimaryKeyProperties : dbClassInfo.PrimaryKeyProperties))
                return;

            if (pk.Length > 0)
            {
                // Drop the array
                EmitDropConstraint(pk[0], dbClassInfo);
                // The dropped key is removed from the cache as well.
                sqlConstraints.Remove(pk[0].ConstraintName);
            }

            EmitPrimaryKey(dbClassInfo);
        }

        /// <summary>
        /// Compare the primary key field infos
        /// </summary>
        protected virtual bool CompareKeys(IEnumerable<SQLConstraintInfo> fromSchema, IEnumerable<FieldValueAttribute> fromMetadata)
        {
            // Walks both sequences in step and compares mapped metadata names with schema names,
            // ignoring case; true only when every pair matches and both end together. Schema (ID)
            // against metadata (Id) gives true, schema (ID, Ver) against (ID) gives false.
            IEnumerator<SQLConstraintInfo> fSchema = fromSchema.GetEnumerator();
            IEnumerator<FieldValueAttribute> fClass = fromMetadata.GetEnumerator();

            bool moveOn = fClass.MoveNext();
            while (moveOn)
            {
                if (!fSchema.MoveNext())
                    return false;
                if (String.Compare(MapName(fClass.Current.EffectiveFieldName, NameTypes.Column), fSchema.Current.FieldName, true) != 0)
                    return false;

                moveOn = fClass.MoveNext();
            }
            return !fSchema.MoveNext();
        }

        protected virtual SQLConstraints GetConstraints(OdbClassManager.OdbClassInfo dbClassInfo)
        {
            // A class without a cached set gets a new empty set on each call, and that set is not
            // stored.
            SQLConstraints retVal = null;
            if (CurrentPhase == EmitPhases.TableHistory)
                retVal = historyConstraints.Lookup(dbClassInfo);
            else
                retVal = constraints.Lookup(dbClassInfo);
            if (retVal != null)
                return retVal;
            return new SQLConstraints();
        }

        /// <summary>
        /// Emit an Alter Table Command to ad a primary key constraint to the current table.
        /// </summary>
        /// <param name="dbClassInfo">Database Class Definition</param>
        protected virtual void EmitPrimaryKey(OdbClassManager.OdbClassInfo dbClassInfo)
        {
            // Make new array
            int cntEmbededFields = 0;
            NewStatement();
            EmitText("ALTER TABLE ");
            EmitTableName(dbClassInfo);
            EmitText(" ADD CONSTRAINT ");
            // The constraint name is PK_ plus the table name, or PK_ plus the history table name
            // in the TableHistory phase.
            if (CurrentPhase == EmitPhases.TableHistory)
                EmitConstraintName("PK_" + dbClassInfo.HistoryTableName, dbClassInfo);
            else
                EmitConstraintName("PK_" + dbClassInfo.TableName, dbClassInfo);
            EmitText(" PRIMARY KEY (");
            foreach (FieldValueAttribute fi in CurrentPhase == EmitPhases.TableHistory ?
                dbClassInfo.HistoryPrimaryKeyProperties : dbClassInfo.PrimaryKeyProperties)
            {
                if (cntEmbededFields++ > 0)
                    EmitText(", ");

                EmitFieldName(fi, dbClassInfo);
            }
            EmitText(")\n");

            EndStatement();
        }

        /// <summary>
        /// Check all attributes (fields) of the meta class
        /// </summary>
        private void DefineTableFields(OdbClassManager.OdbClassInfo dbClassInfo)
        {
            // The table's current constraints are loaded into this phase's cache before any column
            // changes, because DefineRemoveContraints, DefinePrimaryKey and DefineIndexes all read
            // it.
            if (CurrentPhase == EmitPhases.TableHistory)
                historyConstraints.SetAt(dbClassInfo, HasConstraints(dbClassInfo));
            else
                constraints.SetAt(dbClassInfo, HasConstraints(dbClassInfo));

            foreach (FieldValueAttribute fva in dbClassInfo.AllFields)
            {
                // Each column ends one of three ways, recorded in fieldStates for drivers: dropped
                // when marked for removal, added when missing, or altered when its type no longer
                // fits.
                NeedItem item = NeedField(fva, dbClassInfo, NeedFieldFor.TableDefinition);

                if (item == NeedItem.No)
                    continue;

                SQLFieldInfo fi = HasField(dbClassInfo, fva);
                if (item == NeedItem.Remove)
                {
                    fieldStates.SetAt(fva, FieldStates.Remove);
                    if (fi != null)
                        EmitDropField(fva, dbClassInfo);
                    continue;
                }

                if (fi == null)
                {
                    fieldStates.SetAt(fva, FieldStates.Added);
                    EmitAddField(fva, dbClassInfo);
                }
                else
                {
                    // FindMap with the schema column returns null when no map fits the existing
                    // definition; constraints on that column are then dropped first so the ALTER
                    // can proceed.
                    SQLTypeMap stm = CurrentConnection.Provider.TypeMaps.FindMap(fva, fi);
                    if (stm == null)
                    {
                        fieldStates.SetAt(fva, FieldStates.Alter);
                        DefineRemoveContraints(fva, dbClassInfo);
                        EmitAlterField(fva, dbClassInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Check all constraints of a table
        /// </summary>
        /// <param name="dbClassInfo">Current Table</param>
        protected SQLConstraints HasConstraints(OdbClassManager.OdbClassInfo dbClassInfo)
        {
            ObjectName name = GetTableName(dbClassInfo);
            return HasConstraints(name);
        }

        protected virtual SQLConstraints HasConstraints(ObjectName tableName)
        {
            // This class knows no constraints; a driver returns the real set.
            return new SQLConstraints();
        }

        /// <summary>
        /// Check for a database field
        /// </summary>
        protected virtual SQLFieldInfo HasField(OdbClassManager.OdbClassInfo dbClassInfo, FieldValueAttribute fva)
        {
            ObjectName name = GetTableName(dbClassInfo);
            // The restriction includes the mapped column name, so only the matching column comes
            // back; the first row is used.
            DataTable columns = GetSchema("Columns", name.CatalogName, name.SchemaName, name.Name, MapName(fva.EffectiveFieldName, NameTypes.Column));
            DataRow column = null;
            if (columns.Rows.Count > 0)
            {
                column = columns.Rows[0];
                SQLFieldInfo info = new SQLFieldInfo((string)column["COLUMN_NAME"], (string)column["DATA_TYPE"]);
                info.FieldInfo = fva;
                if (column["CHARACTER_MAXIMUM_LENGTH"] is int)
                    info.Length = (int)column["CHARACTER_MAXIMUM_LENGTH"];
                if (column["NUMERIC_PRECISION"] is int)
                    info.Precision = (int)column["NUMERIC_PRECISION"];
                if (column["NUMERIC_SCALE"] is int)
                    info.Scale = (int)column["NUMERIC_SCALE"];

                return info;
            }
            return null;
        }

        /// <summary>
        /// Emit SQL for removing
        /// </summary>
        /// <param name="fva"></param>
        /// <param name="dbClassInfo"></param>
        protected virtual void DefineRemoveContraints(FieldValueAttribute fva, OdbClassManager.OdbClassInfo dbClassInfo)
        {
            // Drops every cached constraint entry on this column and removes it from the cache;
            // looping over a copy allows removal during the loop.
            string fieldName = MapName(fva.EffectiveFieldName, NameTypes.Column);
            SQLConstraints cl = GetConstraints(dbClassInfo);

            List<SQLConstraintInfo> removelist = new List<SQLConstraintInfo>();
            removelist.AddRange(cl);
            foreach (SQLConstraintInfo ci in removelist)
            {
                if (ci.FieldName == fieldName)
                {
                    EmitDropConstraint(ci, dbClassInfo);
                    cl.Remove(ci.ConstraintName);
                }
            }
        }

        /// <summary>
        /// Emit a constraint drop.
        /// Implemetation depends heavily on target DBMS.
        /// </summary>
        /// <param name="ci"></param>
        /// <param name="dbClassInfo"></param>
        protected virtual void EmitDropConstraint(SQLConstraintInfo ci, OdbClassManager.OdbClassInfo dbClassInfo)
        {
            // Indexes are dropped with DROP INDEX table.index, other constraints with ALTER TABLE
            // ... DROP CONSTRAINT and the quoted mapped name.
            if (ci.ConstraintType == SQLConstraintInfo.ContraintTypes.Index || ci.ConstraintType == SQLConstraintInfo.ContraintTypes.UniqueIndex)
            {
                NewStatement();
                EmitText("DROP INDEX ");
                EmitTableName(dbClassInfo);
                EmitText(".");
                EmitText(ci.ConstraintName);
                EndStatement();
            }
            else
            {
                NewStatement();
                EmitText("ALTER TABLE ");
                EmitTableName(dbClassInfo);
                EmitText(" DROP CONSTRAINT ");
                EmitBeginQuote();
                EmitText(MapName(ci.ConstraintName, NameTypes.Constraint));
                EmitEndQuote();
                EndStatement();
            }
        }

        /// <summary>
        /// Emit an ADD FIELD Statement
        /// </summary>
        /// <param name="fva"></param>
        /// <param name="dbClassInfo"></param>
        protected virtual void EmitAddField(FieldValueAttribute fva, OdbClassManager.OdbClassInfo dbClassInfo)
        {
            // Custom hooks run before and after the ALTER TABLE ... ADD statement.
            EmitCustom(fva, dbClassInfo, ColumnCustomExtensions.BeforeAddColumn);
            NewStatement();
            EmitText("ALTER TABLE ");
            EmitTableName(dbClassInfo);
            EmitText(" ADD ");
            EmitFieldDefinition(fva, dbClassInfo);
            EndStatement();
            EmitCustom(fva, dbClassInfo, ColumnCustomExtensions.AfterAddColumn);
        }

        /// <summary>
        /// Emit an ALTER FIELD statement
        /// </summary>
        /// <param name="fva"></param>
        /// <param name="dbClassInfo"></param>
        protected virtual void EmitAlterField(FieldValueAttribute fva, OdbClassManager.OdbClassInfo dbClassInfo)
        {
            // Column changes use ALTER COLUMN with a full new definition, bracketed by the
            // define-column hooks.
            EmitCustom(fva, dbClassInfo, ColumnCustomExtensions.BeforeDefineColumn);
            NewStatement();
            EmitText("ALTER TABLE ");
            EmitTableName(dbClassInfo);
            EmitText(" ALTER COLUMN ");
            EmitFieldDefinition(fva, dbClassInfo);
            EndStatement();
            EmitCustom(fva, dbClassInfo, ColumnCustomExtensions.AfterDefineColumn);
        }

        /// <summary>
        /// Emit a DROP COLUMN statement
        /// </summary>
        /// <param name="fva"></param>
        /// <param name="dbClassInfo"></param>
        protected virtual void EmitDropField(FieldValueAttribute fva, OdbClassManager.OdbClassInfo dbClassInfo)
        {
            EmitCustom(fva, dbClassInfo, ColumnCustomExtensions.BeforeDropColumn);
            NewStatement();
            EmitText("ALTER TABLE ");
            EmitTableName(dbClassInfo);
            EmitText(" DROP COLUMN ");
            EmitFieldName(fva, dbClassInfo);
            EndStatement();
            EmitCustom(fva, dbClassInfo, ColumnCustomExtensions.AfterDropColumn);
        }

        /// <summary>
        /// Emit a CREATE TABLE Statement
        /// </summary>
        /// <param name="dbClassInfo">MetaClass description</param>
        protected virtual void EmitCreateTable(OdbClassManager.OdbClassInfo dbClassInfo)
        {
            // Every column passing the TableDefinition test is recorded as Create and added,
            // comma-separated; hooks can add text around the statement and before and after the
            // column list.
            EmitCustomDefinition(dbClassInfo, TableCustomExtensions.BeforeCreateTable);
            NewStatement();
            EmitText("CREATE TABLE ");
            EmitTableName(dbClassInfo);
            EmitText("(\n");
            EmitCustomDefinition(dbClassInfo, TableCustomExtensions.BeforeCreateFields);
            // scan for field, skip constraints, where possible
            int cntFields = 0;
            foreach (FieldValueAttribute fva in dbClassInfo.AllFields)
            {
                if (NeedField(fva, dbClassInfo, NeedFieldFor.TableDefinition) != NeedItem.Yes)
                    continue;

                fieldStates.SetAt(fva, FieldStates.Create);
                if (cntFields++ > 0)
                    EmitText(",\n");

                EmitFieldDefinition(fva, dbClassInfo);
            }

            EmitCustomDefinition(dbClassInfo, TableCustomExtensions.AfterCreateFields);
            EmitText("\n)");
            EndStatement();
            EmitCustomDefinition(dbClassInfo, TableCustomExtensions.AfterCreateTable);
        }

        protected virtual void EmitCustomDefinition(OdbClassManager.OdbClassInfo dbClassInfo, TableCustomExtensions tableCustomExtensions)
        {
        }

        protected virtual void EmitCustom(StmtContext context, TableCustomExtensions ext, DataRow data)
        {
        }

        protected virtual void EmitCustomWhere(StmtContext context, bool hasWhere, DataRow data)
        {
        }

        protected virtual void EmitCustomViewWhere(OdbClassManager.OdbClassInfo dbClassInfo)
        {
        }

        /// <summary>
        /// Check whether a Field is applicable and if it is generated or must be created via some formula.
        /// </summary>
        /// <param name="field">Current FieldValueAttribute</param>
        /// <param name="dbClassInfo">Current Database Class Description</param>
        /// <param name="needFor">Requested CRUD Statement</param>
        /// <returns>NeedItem item with an apropriate value</returns>
        protected virtual NeedItem NeedField(FieldValueAttribute field, OdbClassManager.OdbClassInfo dbClassInfo, NeedFieldFor needFor)
        {
            // A persist type of void marks a column to drop, so the table definition removes it.
            if (field.GetPersistType() == typeof(void))
                return NeedItem.Remove;

            if (field.Transient)                    // Attribute is transient, no need
                return NeedItem.No;

            NControlPropertyAttribute npa = field.LocateAttribute<NControlPropertyAttribute>();

            // Readonly columns are left out of inserts.
            if (needFor == NeedFieldFor.InsertField && field.Readonly)
                return NeedItem.No;

            // ignore field (always created) if not in the current class
            if ((field.DeclaringType != dbClassInfo.ActualClass) && (dbClassInfo.ActualClass != dbClassInfo.BaseClass))
            {
                // for derived tables (an continue, if not applicable as all other are identical for derived tables
                if (needFor == NeedFieldFor.PKQueryWhere || needFor == NeedFieldFor.UpdateWhere || needFor == NeedFieldFor.DeleteWhere || needFor == NeedFieldFor.TableDefinition || needFor == NeedFieldFor.InsertField || needFor == NeedFieldFor.TableCopy)
                {
                    // On a derived table an inherited column appears only when it is part of the
                    // primary key shared with the base table, for keys, definition, insert and
                    // copy.
                    if (dbClassInfo.Contains(dbClassInfo.PrimaryKeyProperties, field))
                        return NeedItem.Yes;
                }

                // History copies and history table definitions of a derived table also carry the
                // inherited version column.
                if (needFor == NeedFieldFor.TableCopy && field == dbClassInfo.VersionProperty)
                    return NeedItem.Yes;

                if (CurrentPhase == EmitPhases.TableHistory && needFor == NeedFieldFor.TableDefinition && field == dbClassInfo.VersionProperty)
                    return NeedItem.Yes;
                return NeedItem.No;
            }

            // Main class
            if (needFor == NeedFieldFor.TableDefinition)
            {
                // The delete flag exists only in history tables.
                if ((CurrentPhase != EmitPhases.TableHistory) && dbClassInfo.DeleteFlagProperty == field)
                    return NeedItem.No;
                return NeedItem.Yes;
            }

            // Outside table definitions, the delete flag is read only by history queries.
            if (dbClassInfo.DeleteFlagProperty == field)
            {
                if (needFor == NeedFieldFor.QueryHistoryField)
                    return NeedItem.Yes;
                else
                    return NeedItem.No;
            }

            // WHERE columns are the primary key; update and delete also use the version, or the
            // modified timestamp when there is no version. A PK query uses the key alone.
            if (needFor == NeedFieldFor.DeleteWhere || needFor == NeedFieldFor.UpdateWhere || needFor == NeedFieldFor.PKQueryWhere)
            {
                if (dbClassInfo.Contains(dbClassInfo.PrimaryKeyProperties, field))
                    return NeedItem.Yes;
                if (needFor == NeedFieldFor.PKQueryWhere)
                    return NeedItem.No;

                if (dbClassInfo.VersionProperty == field)
                    return NeedItem.Yes;

                if ((dbClassInfo.VersionProperty == null) && (dbClassInfo.ModifiedProperty == field))
                    return NeedItem.Yes;

                return NeedItem.No;
            }

            // Update leaves out readonly, key, class-type, creator and created columns; every
            // other usage accepts the column.
            if (needFor == NeedFieldFor.UpdateField)
            {
                if (field.Readonly)
                    return NeedItem.No;
                if (dbClassInfo.Contains(dbClassInfo.PrimaryKeyProperties, field))
                    return NeedItem.No;
                if (dbClassInfo.ClassTypeProperty == field)
                    return NeedItem.No;

                if (npa != null)
                {
                    if (npa.ControlType == NControlPropertyTypes.Creator || npa.ControlType == NControlPropertyTypes.Created)
                        return NeedItem.No;
                }
            }
            return NeedItem.Yes;
        }

        /// <summary>
        /// Emit a fields definition
        /// </summary>
        protected virtual void EmitFieldDefinition(FieldValueAttribute field, OdbClassManager.OdbClassInfo dbClassInfo)
        {
            // A column definition is the name, the SQL type from the type map, and, for control
            // columns, NOT NULL with the map's default.
            EmitFieldName(field, dbClassInfo);
            EmitSpace();

            SQLTypeMap stm = CurrentConnection.Provider.TypeMaps.FindMap(field, true);
            EmitText(stm.FieldDefinition(field));
            EmitSpace();
            NControlPropertyAttribute npa = field.LocateAttribute<NControlPropertyAttribute>();

            if (npa != null)
            {
                EmitNotNullWithDefault(field, stm);
            }
            EmitCustom(field, dbClassInfo, ColumnCustomExtensions.AfterDefineColumn);
        }

        protected virtual void EmitNotNullWithDefault(FieldValueAttribute fattr, SQLTypeMap typeMap)
        {
            EmitNotNullWithDefault(typeMap);
        }

        protected virtual void EmitNotNullWithDefault(SQLTypeMap typeMap)
        {
            EmitText(" NOT NULL DEFAULT ");
            // The default text comes from the type map and is written unchanged.
            EmitText(typeMap.DefaultValue);
            EmitSpace();
        }

        protected virtual void EmitCustom(FieldValueAttribute field, OdbClassManager.OdbClassInfo dbClassInfo, ColumnCustomExtensions columnCustomExtensions)
        {
        }

        protected virtual void EmitFieldName(FieldValueAttribute field, OdbClassManager.OdbClassInfo dbClassInfo)
        {
            // Names pass through MapName as columns and are wrapped in the quote characters,
            // giving [Name] in this class.
            EmitBeginQuote(); EmitText(MapName(field.EffectiveFieldName, NameTypes.Column)); EmitEndQuote();
        }

        protected virtual void EmitConstraintName(String constraint, OdbClassManager.OdbClassInfo dbClassInfo)
        {
            EmitBeginQuote(); EmitText(MapName(constraint, NameTypes.Constraint)); EmitEndQuote();
        }

        /// <summary>
        /// Emit parameter in a statement.
        /// </summary>
        /// <param name="fva">AttrValue to emit</param>
        /// <param name="context"></param>
        /// <param name="oldValue">Include prefix for the original values</param>
        protected virtual void EmitParamName(FieldValueAttribute field, StmtContext context, bool oldValue)
        {
            // Parameter names are quoted the same way here, giving [P_Name] or [PO_Name]; a driver
            // can override this with its own parameter syntax.
            EmitBeginQuote(); EmitText(MapName(field.EffectiveFieldName, oldValue ? NameTypes.ParamNameForOriginal : NameTypes.ParamName)); EmitEndQuote();
        }

        protected virtual void EmitStmtParamName(FieldValueAttribute fva, StmtContext context, bool oldValue)
        {
            // Statement parameter names are written the same way as procedure parameters in this
            // class.
            EmitParamName(fva, context, oldValue);
        }

        protected virtual void EmitDynamicParamName(String paramName, OdbClassManager.OdbQueryInfo dbqueryInfo)
        {
            EmitText(paramName);
        }
        /// <summary>
        /// Emit a drop Table statement
        /// </summary>
        /// <param name="dbClassInfo">Database class description</param>
        protected virtual void EmitDropTable(OdbClassManager.OdbClassInfo dbClassInfo)
        {
            EmitCustomDefinition(dbClassInfo, TableCustomExtensions.BeforeDropTable);
            NewStatement();
            EmitText("DROP TABLE ");
            EmitTableName(dbClassInfo);
            EndStatement();
            EmitCustomDefinition(dbClassInfo, TableCustomExtensions.AfterDropTable);
        }

        protected virtual void EmitTableName(OdbClassManager.OdbClassInfo dbClassInfo)
        {
            // Views use their full view name; in the TableHistory phase the history table replaces
            // the table name, so the same emit code writes history DDL.
            if (dbClassInfo.IsView)
            {
                EmitObjectName(new ObjectName(dbClassInfo.FullViewName, NameTypes.Table, this));
                return;
            }
            if (CurrentPhase == EmitPhases.TableHistory)
                EmitObjectName(new ObjectName(dbClassInfo.HistoryTableName, NameTypes.Table, this));
            else
                EmitObjectName(new ObjectName(dbClassInfo.TableName, NameTypes.Table, this));
        }

        protected virtual void EmitViewName(OdbClassManager.OdbClassInfo dbClassInfo)
        {
            EmitObjectName(new ObjectName(dbClassInfo.FullViewName, NameTypes.View, this));
        }

        protected virtual void EmitHistoryTableName(OdbClassManager.OdbClassInfo dbClassInfo)
        {
            EmitObjectName(new ObjectName(dbClassInfo.HistoryTableName, NameTypes.Table, this));
        }
        protected virtual void EmitObjectName(ObjectName name)
        {
            // Writes [catalog].[schema].[name], leaving out the parts that are null.
            if (name.CatalogName != null)
            {
                EmitBeginQuote();
                EmitText(name.CatalogName);
                EmitEndQuote();
                EmitText(".");
            }
            if (name.SchemaName != null)
            {
                EmitBeginQuote();
                EmitText(name.SchemaName);
                EmitEndQuote();
                EmitText(".");
            }
            EmitBeginQuote();
            EmitText(name.Name);
            EmitEndQuote();
        }

        protected virtual void EmitBeginQuote()
        {
            EmitText("[");
        }

        protected virtual void EmitEndQuote()
        {
            EmitText("]");
        }

        protected void EmitSpace()
        {
            EmitText(" ");
        }


        /// <summary>
        /// Append text to the stringbuilder
        /// </summary>
        protected virtual void EmitText(string textToAppend)
        {
            // Every emit call needs an open statement; text written before NewStatement raises
            // SequenceException.
            if (sqlCmd == null)
                throw new SequenceException(Provider_errors2.errNoStatement);
            sqlCmd.Append(textToAppend);
        }

        /// <summary>
        /// Check if the current table exists.
        /// </summary>
        /// <returns></returns>
        protected virtual bool HasTable(OdbClassManager.OdbClassInfo dbClassInfo)
        {
            if (CurrentPhase == EmitPhases.TableHistory)
                return HasTable(new ObjectName(dbClassInfo.HistoryTableName, NameTypes.Table, this));
            return HasTable(new ObjectName(dbClassInfo.TableName, NameTypes.Table, this));
        }

        protected virtual bool HasTable(ObjectName objectName)
        {
            // A table exists when the "Tables" collection restricted to its catalog, schema and
            // name returns any row.
            DataTable tables = GetSchema("Tables", objectName.CatalogName, objectName.SchemaName, objectName.Name);
            return tables.Rows.Count > 0;
        }

        protected virtual String HasProcedure(ObjectName procedureName)
        {
            throw new NotImplementedException("Driver builder must implement this");
        }

        protected virtual string HasView(ObjectName viewName)
        {
            DataTable views = GetSchema("Views", viewName.CatalogName, viewName.SchemaName, viewName.Name);
            if (views.Rows.Count == 0)
                return null;

            // The stored definition is read from the VIEW_DEFINITION column of the first row.
            return (string)views.Rows[0]["VIEW_DEFINITION"];
        }

        protected virtual string MapName(string name, NameTypes nameType)
        {
            // Parameter names get prefixes: Name becomes P_Name for a new value and PO_Name for an
            // original value; all other name types pass through unchanged here.
            if (nameType == NameTypes.ParamName)
                return "P_" + name;
            if (nameType == NameTypes.ParamNameForOriginal)
                return "PO_" + name;

            return name;
        }

        protected virtual string GetDefaultSchema()
        {
            return null;
        }

        protected virtual DataTable GetSchema(string schemaType, params string[] restrictions)
        {
            return currentConnection.GetConnection().GetSchema(schemaType, restrictions);
        }

        protected virtual NeedItem NeedTable(OdbClassManager.OdbClassInfo dbClassInfo)
        {
            // A table is needed only for non-view classes, in the history phase only for
            // history-tracked classes, not for manually upgraded ones, and only when the class's
            // source matches the provider's default source; a RemoveAttribute on the class asks
            // for the table to be dropped.
            if (dbClassInfo.IsView)
                return NeedItem.No;

            if ((CurrentPhase == EmitPhases.TableHistory) && !dbClassInfo.DataSourceInfo.History)
                return NeedItem.No;

            if (dbClassInfo.DataSourceInfo.ManualUpgrade)
                return NeedItem.No;
            
            if (!CompareSource(currentConnection.Provider.DefaultSource, dbClassInfo.DataSourceInfo.Provider))
                return NeedItem.No;

            if (dbClassInfo.ActualClass.GetCustomAttributes(typeof(RemoveAttribute), false).Length > 0)
                return NeedItem.Remove;

            return NeedItem.Yes;
        }

        protected virtual NeedItem NeedView(OdbClassManager.OdbClassInfo dbClassInfo)
        {
            if (!dbClassInfo.IsView)
                return NeedItem.No;

            if (dbClassInfo.DataSourceInfo.ManualUpgrade)
                return NeedItem.No;

            if (dbClassInfo.IsVirtualView)
                return NeedItem.No;
            
            if (dbClassInfo.NViewInfo is NDbViewAttribute)
                return NeedItem.Yes;
            return NeedItem.Yes;
        }

        protected virtual string GetViewBody(OdbClassManager.OdbClassInfo dbClassInfo)
        {
            // A view body marked for this provider type wins; otherwise one with no provider type
            // is used; with neither, MetadataException is thrown.
            foreach (SQLViewAttribute att in dbClassInfo.ActualClass.GetCustomAttributes(typeof(SQLViewAttribute), false))
            {
                if (att.ProviderType == ProviderType)
                    return att.ViewContents;
            }
            foreach (SQLViewAttribute att in dbClassInfo.ActualClass.GetCustomAttributes(typeof(SQLViewAttribute), false))
            {
                if (att.ProviderType == null)
                    return att.ViewContents;
            }

            throw new MetadataException(Provider_errors2.errNoViewBody, dbClassInfo.ActualClass.FullName);
        }

        // service method
        protected bool CompareSource(string source1, string source2)
        {
            // Null and empty count as the same default source; otherwise names match ignoring
            // case.
            if (String.IsNullOrEmpty(source1) && String.IsNullOrEmpty(source2))
                return true;
            if (String.IsNullOrEmpty(source1) || String.IsNullOrEmpty(source2))
                return false;
            return String.Compare(source1, source2, true) == 0;
        }
        
        #region Command, Query and Input procedures
        /// <summary>
        /// This class never uses stored procedures; drivers override this to enable them.
        /// </summary>
        protected virtual NeedItem NeedProcedure(StmtContext context) { return NeedItem.No; }

        /// <summary>
        /// Generates or updates one stored procedure for a class operation: the parameter list, the
        /// driver's procedure header, the same statements as direct execution but with parameter
        /// names only, and the footer. The result is compared with the stored body and then altered
        /// or created.
        /// </summary>
        protected virtual void DefineCommandProcedure(OdbClassManager.OdbClassInfo dbclassInfo, SQLCrudOperations operation)
        {
            StmtContext context = new StmtContext(dbclassInfo, operation);
            if (NeedProcedure(context) != NeedItem.Yes)
                return; // No need

            mode = SQLBlockModes.DefineProcedure;

            int cntParams = 0;
            NewStatement();

            foreach (FieldValueAttribute fva in dbclassInfo.AllFields)
            {
                // Emit old and new data params
                if (NeedProcedureParam(fva, dbclassInfo, operation, false) == NeedItem.Yes)
                {
                    // Each field may declare both a new-value and an original-value parameter;
                    // ExecCommandProcedure binds them with the same test, so declaration and
                    // binding match.
                    EmitProcedureParamSeparator(ref cntParams);
                    EmitParamDefinition(fva, context, false);
                }
                if (NeedProcedureParam(fva, dbclassInfo, operation, true) == NeedItem.Yes)
                {
                    EmitProcedureParamSeparator(ref cntParams);
                    EmitParamDefinition(fva, context, true);
                }
            }

            if (NeedThreadUser(context) == NeedItem.Yes)
            {
                EmitProcedureParamSeparator(ref cntParams);
                StringValueAttribute fieldInfo = GetThreadUserField();

                SQLTypeMap typeMap = CurrentConnection.Provider.TypeMaps.FindMap((FieldValueAttribute)fieldInfo, true);
                EmitParamDefinition(fieldInfo, context, false);
            }
            EmitCustomParameters(dbclassInfo, operation, ref cntParams);
            EmitProcedureParamEnd(cntParams);

            EmitBeginProcedure(dbclassInfo, operation);
            // Insert, update and delete bodies come from EmitCommand; PK and FK selects come from
            // EmitPKQuery.
            if (operation != SQLCrudOperations.PKSelect && operation != SQLCrudOperations.FKSelect)
                EmitCommand(context, null);
            else
                EmitPKQuery(context, null);

            EmitEndProcedure(dbclassInfo, operation);
            EndStatement();

            // The body is read from the buffer, then the builder returns to DefineSchema mode so
            // the CREATE or ALTER is collected as a statement.
            String bodyGeneric = sqlCmd.ToString();
            mode = SQLBlockModes.DefineSchema;
            sqlCmd = null;
            ObjectName procName = GetProcedureName(context);
            String body = HasProcedure(procName);

            if (body != null)
            {
                if (!CompareProcedure(body, bodyGeneric))
                    EmitAlterProcedure(procName, bodyGeneric, dbclassInfo);
            }
            else
                EmitCreateProcedure(procName, bodyGeneric, dbclassInfo);
        }

        protected virtual StringValueAttribute GetThreadUserField()
        {
            // The user value uses a 100-character string field named nn_user, so its parameter is
            // P_nn_user in this class.
            StringValueAttribute retVal = new StringValueAttribute();
            retVal.Length = 100;
            retVal.FieldName = "nn_user";
            return retVal;
        }

        protected virtual void EmitProcedureParamEnd(int emitCount)
        {
            // The closing parenthesis is written only if some parameter opened the list.
            if (emitCount > 0)
                EmitText(")");
        }

        protected virtual void EmitProcedureParamSeparator(ref int emitCount)
        {
            // The first parameter opens the list with "(", later ones are separated by ", ".
            if (emitCount++ == 0)
                EmitText("(");
            else
                EmitText(", ");
        }

        protected virtual void EmitCustomParameters(OdbClassManager.OdbClassInfo dbclassInfo, SQLCrudOperations operation, ref int emitCount)
        {
        }

        protected virtual bool CompareProcedure(string oldBody, string body)
        {
            // The first ten characters of the new body, uppercased, mark where comparison starts
            // in both bodies, so any text before that point in the stored body is skipped.
            return CompareBody(oldBody, body, body.Substring(0, 10).ToUpper());
        }

        protected virtual void EmitCreateProcedure(ObjectName procName, string body, OdbClassManager.OdbClassInfo forClass)
        {
            NewStatement();
            EmitText("CREATE PROCEDURE ");
            EmitObjectName(procName);
            EmitSpace();
            EmitText(body);
            EndStatement();
        }

        protected virtual void EmitAlterProcedure(ObjectName procName, string body, OdbClassManager.OdbClassInfo forClass)
        {
            NewStatement();
            EmitText("ALTER PROCEDURE ");
            EmitObjectName(procName);
            EmitSpace();
            EmitText(body);
            EndStatement();
        }

        protected virtual void EmitEndProcedure(OdbClassManager.OdbClassInfo dbclassInfo, SQLCrudOperations operation)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        protected virtual void EmitBeginProcedure(OdbClassManager.OdbClassInfo dbclassInfo, SQLCrudOperations operation)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        protected virtual void EmitEndProcedure(OdbClassManager.OdbQueryInfo dbqueryInfo)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        protected virtual void EmitBeginProcedure(OdbClassManager.OdbQueryInfo dbqueryInfo)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Emit a parameter definition in a stored procedure
        /// </summary>
        /// <param name="fva">Field to emit parameter definition</param>
        /// <param name="context"></param>
        /// <param name="oldValue">Emit parameter for the old values</param>
        protected virtual void EmitParamDefinition(FieldValueAttribute field, StmtContext context, bool oldValue)
        {
            // A parameter declaration is its name followed by the type map's parameter type.
            EmitParamName(field, context, oldValue);
            EmitSpace();

            SQLTypeMap stm = CurrentConnection.Provider.TypeMaps.FindMap(field, true);
            EmitText(stm.ParamDefinition(field));
        }

        protected virtual ObjectName GetProcedureName(StmtContext context)
        {
            OdbClassManager.OdbClassInfo dbClassInfo = context.ClassInfo;
            string procName = GetBaseProcedureName(context);
            // An unqualified procedure name takes the schema part of a qualified table name: table
            // "sales.Order" and procedure "Order_ins" give "sales.Order_ins".
            if (procName.IndexOf('.') < 0 && dbClassInfo.TableName.IndexOf('.') > 0)
                procName = dbClassInfo.TableName.Substring(0, dbClassInfo.TableName.LastIndexOf('.')) + "." + procName;
            return new ObjectName(procName, NameTypes.Procedure, this);
        }

        protected virtual string GetBaseProcedureName(StmtContext context)
        {
            OdbClassManager.OdbClassInfo dbClassInfo = context.ClassInfo;
            // Only insert, delete, PK select and update have procedure names; FK select and Query
            // throw ArgumentException.
            switch (context.Operation)
            {
                case SQLCrudOperations.Insert:
                    return dbClassInfo.InsertProcedure;
                case SQLCrudOperations.Delete:
                    return dbClassInfo.DeleteProcedure;
                case SQLCrudOperations.PKSelect:
                    return dbClassInfo.PrimaryKeyQueryProcedure;
                case SQLCrudOperations.Update:
                    return dbClassInfo.UpdateProcedure;
                default:
                    throw new ArgumentException("Invalid operation " + context.Operation.ToString(), "operation");
            }
        }

        protected virtual string GetProcedureName(OdbClassManager.OdbQueryInfo dbqueryInfo)
        {
            return MapName(dbqueryInfo.EffectiveProcedureName, NameTypes.Procedure);
        }
        protected ObjectName GetTableName(OdbClassManager.OdbClassInfo dbClassInfo)
        {
            if (CurrentPhase != EmitPhases.TableHistory)
                return new ObjectName(dbClassInfo.TableName, NameTypes.Table, this);
            else
                return new ObjectName(dbClassInfo.HistoryTableName, NameTypes.Table, this);
        }

        /// <summary>
        /// Execute a query given by a stored procedure
        /// </summary>
        /// <param name="dbqueryInfo"></param>
        /// <param name="queryData"></param>
        /// <returns></returns>
        protected virtual IDataReader ExecQueryProcedure(StmtContext context, DataRow queryData)
        {
            // Calls a predefined query procedure by name and binds each condition value from the
            // row's Current version under its P_ name; null tests take no parameter. The command
            // stays in CurrentCommand while the returned reader is read.
            OdbClassManager.OdbQueryInfo dbqueryInfo = context.QueryInfo;
            mode = SQLBlockModes.ExecQueryProcedure;
            NewStatement();
            CurrentCommand.CommandType = CommandType.StoredProcedure;
            CurrentCommand.CommandText = GetProcedureName(dbqueryInfo);
            if (dbqueryInfo.Conditions != null)
            {
                foreach (OdbClassManager.QueryConditionInfo qc in dbqueryInfo.Conditions)
                {
                    FieldValueAttribute fva = qc.Field;
                    if (fva is NullValueAttribute)
                        continue;
                    SQLTypeMap stm = CurrentConnection.Provider.TypeMaps.FindMap(fva, true);

                    IDbDataParameter par = stm.CreateParamFor(CurrentCommand, queryData[fva.EffectiveFieldName, DataRowVersion.Current]);
                    par.ParameterName = MapName(fva.EffectiveFieldName, NameTypes.ParamName);
                    CurrentCommand.Parameters.Add(par);
                }
            }

            if (NeedThreadUser(context) == NeedItem.Yes)
            {
                StringValueAttribute fieldInfo = GetThreadUserField();
                SQLTypeMap typeMap = CurrentConnection.Provider.TypeMaps.FindMap((FieldValueAttribute)fieldInfo, true);
                IDbDataParameter param = typeMap.CreateParamFor(CurrentCommand, DataConnection.CurrentLogin);
                param.ParameterName = MapName(fieldInfo.FieldName, NameTypes.ParamName);
                CurrentCommand.Parameters.Add(param);
            }
            return EndStatement(new SQLCommandEventArgs(SQLCommandTypes.QueryProcedure, CurrentCommand, dbqueryInfo),
                                queryData);
        }

        /// <summary>
        /// Execute a command like "Insert", "Delete" or "Update" or a "QueryPK"
        /// </summary>
        /// <param name="dbClassInfo"></param>
        /// <param name="data"></param>
        /// <param name="operation"></param>
        /// <returns></returns>
        protected virtual IDataReader ExecCommandProcedure(StmtContext context, DataRow data)
        {
            // Calls a class's command procedure, binding new values from the Current version as P_
            // and original values from the Original version as PO_; PK and FK selects switch to
            // ExecQueryProcedure, so a reader is returned instead of running a non-query.
            mode = SQLBlockModes.ExecProcedure;
            SQLCrudOperations operation = context.Operation;
            OdbClassManager.OdbClassInfo dbClassInfo = context.ClassInfo;
            if (operation == SQLCrudOperations.PKSelect || operation == SQLCrudOperations.FKSelect)
                mode = SQLBlockModes.ExecQueryProcedure;
            NewStatement();
            CurrentCommand.CommandType = CommandType.StoredProcedure;
            CurrentCommand.CommandText = GetProcedureName(context).ToString();

            // Add parameters
            foreach (FieldValueAttribute fva in dbClassInfo.AllFields)
            {
                // Emit old and new data params
                if (NeedProcedureParam(fva, dbClassInfo, operation, false) == NeedItem.Yes)
                {
                    SQLTypeMap stm = CurrentConnection.Provider.TypeMaps.FindMap(fva, true);

                    IDbDataParameter par = stm.CreateParamFor(CurrentCommand, data[fva.EffectiveFieldName, DataRowVersion.Current]);
                    par.ParameterName = MapName(fva.EffectiveFieldName, NameTypes.ParamName);
                    CurrentCommand.Parameters.Add(par);
                }
                if (NeedProcedureParam(fva, dbClassInfo, operation, true) == NeedItem.Yes)
                {
                    SQLTypeMap stm = CurrentConnection.Provider.TypeMaps.FindMap(fva, true);

                    IDbDataParameter par = stm.CreateParamFor(CurrentCommand, data[fva.EffectiveFieldName, DataRowVersion.Original]);
                    par.ParameterName = MapName(fva.EffectiveFieldName, NameTypes.ParamNameForOriginal);
                    CurrentCommand.Parameters.Add(par);
                }
            }
            if (NeedThreadUser(context) == NeedItem.Yes)
            {
                StringValueAttribute fieldInfo = GetThreadUserField();
                SQLTypeMap typeMap = CurrentConnection.Provider.TypeMaps.FindMap((FieldValueAttribute)fieldInfo, true);
                IDbDataParameter param = typeMap.CreateParamFor(CurrentCommand, DataConnection.CurrentLogin);
                param.ParameterName = MapName(fieldInfo.FieldName, NameTypes.ParamName);
                CurrentCommand.Parameters.Add(param);
            }
            // Hook for drivers to bind extra parameters, the counterpart of those declared in
            // EmitCustomParameters.
            ExecCustomCommandParameter(dbClassInfo, operation, data);
            return EndStatement(new SQLCommandEventArgs(GetProcedureCommandType(operation), CurrentCommand, dbClassInfo), data);
        }

        protected virtual void ExecCustomCommandParameter(OdbClassManager.OdbClassInfo dbclassInfo, SQLCrudOperations operation, DataRow data)
        {
        }

        private SQLCommandTypes GetProcedureCommandType(SQLCrudOperations operation)
        {
            // Maps operations to the procedure command types reported in the event args; Query has
            // no mapping and throws.
            switch (operation)
            {
                case SQLCrudOperations.Insert:
                    return SQLCommandTypes.InsertProcedure;
                case SQLCrudOperations.Delete:
                    return SQLCommandTypes.DeleteProcedure;
                case SQLCrudOperations.PKSelect:
                    return SQLCommandTypes.QueryPKProcedure;
                case SQLCrudOperations.FKSelect:
                    return SQLCommandTypes.QueryFKProcedure;
                case SQLCrudOperations.Update:
                    return SQLCommandTypes.UpdateProcedure;
                default:
                    throw new ArgumentException("Invalid operation " + operation.ToString(), "operation");
            }
        }


        /// <summary>
        /// Check if a field is used in a statement.
        /// </summary>
        /// <param name="field">Attribute to check</param>
        /// <param name="context.ClassInfo">Database class description</param>
        /// <param name="context.Operation">Current DB Operaation to be performed</param>
        /// <param name="oldValue">Emit ORIGINAL value</param>
        /// <returns></returns>
        protected virtual NeedItem NeedStmtParam(FieldValueAttribute field, OdbClassManager.OdbClassInfo dbclassInfo,
                                                NeedParamFor usage, bool oldValue)
        {
            // Decides whether a column is bound as a parameter, by usage and by whether the new or
            // the original value is meant. Columns of type void, transient columns, the delete
            // flag and inherited non-key columns on derived tables never are.
            if (field.GetPersistType() == typeof(void))
                return NeedItem.No;

            if (field.Transient)                    // Attribute is transient, no need
                return NeedItem.No;

            // ignore field (always created) if not in the current class
            if ((field.DeclaringType != dbclassInfo.ActualClass) && (dbclassInfo.ActualClass != dbclassInfo.BaseClass)
                 && !dbclassInfo.Contains(dbclassInfo.PrimaryKeyProperties, field))
                return NeedItem.No;

            if (dbclassInfo.DeleteFlagProperty == field)
                return NeedItem.No;

            switch (usage)
            {
                case NeedParamFor.UpdateWhere:
                case NeedParamFor.DeleteWhere:
                    // WHERE usages only take original values; they bind the key plus the version,
                    // or the modified timestamp when no version exists.
                    if (!oldValue)
                        return NeedItem.No;
                    if (dbclassInfo.Contains(dbclassInfo.PrimaryKeyProperties, field))
                        return NeedItem.Yes;

                    if (dbclassInfo.VersionProperty == field)
                        return NeedItem.Yes;

                    if (dbclassInfo.ModifiedProperty == field && dbclassInfo.VersionProperty == null)
                        return NeedItem.Yes;
                    return NeedItem.No;
                case NeedParamFor.PKQueryWhere:
                    if (!oldValue)
                        return NeedItem.No;
                    if (dbclassInfo.Contains(dbclassInfo.PrimaryKeyProperties, field))
                        return NeedItem.Yes;
                    return NeedItem.No;

                case NeedParamFor.InsertParam:
                case NeedParamFor.UpdateParam:
                    // Insert and update take new values only; a control column is filled by a
                    // formula instead, except an identity column on insert, which is bound.
                    if (oldValue)
                        return NeedItem.No;
                    NControlPropertyAttribute npa = field.LocateAttribute<NControlPropertyAttribute>();
                    if (npa != null)
                    {
                        if (usage == NeedParamFor.InsertParam && npa.ControlType == NControlPropertyTypes.Identity)
                            return NeedItem.Yes;
                        return NeedItem.No;
                    }
                    return NeedItem.Yes;
            }

            // FKQueryWhere, and any other usage not handled above, throws.
            throw new ArgumentException("Invalid NeedParamFor " + usage.ToString(), "usage");
        }

        /// <summary>
        /// Check if a field is used in a procedure
        /// </summary>
        /// <param name="fva">Attribute to check</param>
        /// <param name="context.ClassInfo">Database class description</param>
        /// <param name="context.Operation">Current DB Operaation to be performed</param>
        /// <param name="oldValue">Emit ORIGINAL value</param>
        /// <returns></returns>
        protected virtual NeedItem NeedProcedureParam(FieldValueAttribute field, OdbClassManager.OdbClassInfo dbclassInfo,
                                                      SQLCrudOperations operation, bool oldValue)
        {
            // Climbs from the class to its base, asking NeedStmtParam at each level, because on a
            // derived class NeedStmtParam rejects inherited columns; an inherited column becomes a
            // parameter if any ancestor table needs it.
            OdbClassManager.OdbClassInfo cur = dbclassInfo;
            do
            {
                if ((operation == SQLCrudOperations.PKSelect) &&
                    (NeedStmtParam(field, cur, NeedParamFor.PKQueryWhere, oldValue) == NeedItem.Yes))
                    return NeedItem.Yes;
                if ((operation == SQLCrudOperations.Delete) &&
                    (NeedStmtParam(field, cur, NeedParamFor.DeleteWhere, oldValue) == NeedItem.Yes))
                    return NeedItem.Yes;
                if (operation == SQLCrudOperations.Insert && NeedStmtParam(field, cur, NeedParamFor.InsertParam, oldValue) == NeedItem.Yes)
                    return NeedItem.Yes;
                if (operation == SQLCrudOperations.Update)
                {
                    if (NeedStmtParam(field, cur, NeedParamFor.UpdateParam, oldValue) == NeedItem.Yes)
                        return NeedItem.Yes;
                    if (NeedStmtParam(field, cur, NeedParamFor.UpdateWhere, oldValue) == NeedItem.Yes)
                        return NeedItem.Yes;
                }
                // The loop ends after checking the base class.
                if (cur.ActualClass == dbclassInfo.BaseClass)
                    return NeedItem.No;
            } while ((cur = cur.Parent) != null);

            return NeedItem.No;
        }
        #endregion Procedures
        #region Command execution

        /// <summary>
        /// Prepare for a new command
        /// </summary>
        protected virtual void NewStatement()
        {
            // Outside the procedure modes an open statement means the previous one was not ended,
            // which throws errNoEnd; DefineProcedure and ExecQueryProcedure keep adding to the
            // same buffer.
            if (mode != SQLBlockModes.DefineProcedure && mode != SQLBlockModes.ExecQueryProcedure)
                if ((sqlCmd != null))
                    throw new SequenceException(Provider_errors2.errNoEnd);
            if (sqlCmd == null)
                sqlCmd = new StringBuilder();

            switch (mode)
            {
                // The mode must be set before a statement starts; None throws. Execution modes get
                // a fresh command from the connection, replacing any previous one; schema and
                // procedure modes need none.
                case SQLBlockModes.None:
                    throw new SequenceException(Provider_errors2.errInvalidMode);
                case SQLBlockModes.ExecCmd:
                case SQLBlockModes.ExecQuery:
                case SQLBlockModes.ExecProcedure:
                case SQLBlockModes.ExecQueryProcedure:
                    currentCommand = CurrentConnection.CreateCommand();
                    break;
            }
        }

        protected void EndStatement()
        {
            // Shorthand for statements with no event args or data row, mostly in schema and
            // procedure modes.
            EndStatement(null, null);
        }

        protected virtual IDataReader EndStatement(SQLCommandEventArgs args, DataRow row)
        {
            // With no open statement there is nothing to finish.
            if (sqlCmd == null)
                return null;

            IDataReader reader = null;

            switch (mode)
            {
                // DefineSchema collects the text for later execution, readable through Statements.
                case SQLBlockModes.DefineSchema:
                    if (statements == null)
                        statements = new List<string>();
                    statements.Add(sqlCmd.ToString());
                    break;
                case SQLBlockModes.DefineProcedure:
                    // A procedure body keeps growing: the delimiter is appended and the buffer is
                    // kept.
                    EmitCommandDelimiter();
                    return null; // Do not drop
                case SQLBlockModes.ExecCmd:
                    currentCommand.CommandText = sqlCmd.ToString();
                    // Inline commands set their text and share the execution steps with
                    // procedures, whose CommandText was already set to the procedure name.
                    goto case SQLBlockModes.ExecProcedure;
                case SQLBlockModes.ExecProcedure:
                    try
                    {
                        CurrentConnection.Provider.OnBeforeExecuteCommand(args);
                        // Any exception, including an update conflict, is stored in the args so
                        // OnAfterExecuteCommand sees it; the command is disposed and the buffer
                        // cleared before the exception is thrown again.
                        int rows = currentCommand.ExecuteNonQuery();
                        if (args.CommandType == SQLCommandTypes.DeleteDirect || args.CommandType == SQLCommandTypes.UpdateDirect)
                            CheckUpdateDeleteConflict(args, row, rows);
                    }
                    catch (Exception e)
                    {
                        args.QueryException = e;
                    }
                    CurrentConnection.Provider.OnAfterExecuteCommand(args);
                    currentCommand.Dispose();
                    currentCommand = null;
                    sqlCmd = null;
                    if (args.QueryException != null)
                        throw args.QueryException;
                    break;
                case SQLBlockModes.ExecQuery:
                    currentCommand.CommandText = sqlCmd.ToString();
                    goto case SQLBlockModes.ExecQueryProcedure;
                case SQLBlockModes.ExecQueryProcedure:
                    // The buffer is cleared before execution; the command is not disposed here and
                    // stays in CurrentCommand while the caller reads.
                    sqlCmd = null;
                    CurrentConnection.Provider.OnBeforeExecuteCommand(args);
                    reader = currentCommand.ExecuteReader();
                    CurrentConnection.Provider.OnAfterExecuteCommand(args);
                    break;
                default:
                    throw new SequenceException(Provider_errors2.errInvalidMode);
            }

            sqlCmd = null;
            return reader;
        }

        protected virtual void CheckUpdateDeleteConflict(SQLCommandEventArgs args, DataRow row, int rows)
        {
           // Direct updates and deletes must affect exactly one row: zero means no row matched the
           // key, version or timestamp, and more than one means the WHERE matched several rows.
           if (rows != 1)
               throw new UpdateConflictException(row);
        }

        /// <summary>
        /// Emit the end of statement delimiter for the current provider.
        /// This may be empty, ";" or "/". An exception will be thrown for unknown providers.
        /// </summary>
        protected virtual void EmitCommandDelimiter()
        {
            throw new NotImplementedException(String.Format(Provider_errors2.errNotImplemented, "EmitCommandDelimiter"));
        }

        /// <summary>
        /// Compare two procedures while ompitting any whitespaces
        /// </summary>
        /// <param name="oldBody"></param>
        /// <param name="newBody"></param>
        /// <param name="compareFrom"></param>
        /// <returns></returns>
        protected virtual bool CompareBody(string oldBody, string newBody, string compareFrom)
        {
            // Finds the anchor text in both bodies regardless of case, then compares character by
            // character ignoring case, skipping whitespace and control characters after each
            // compared character; equal only when both reach their end together. "SELECT a,  b"
            // and "select a,b" compare equal.
            int ioldBody = newBody.ToUpper().IndexOf(compareFrom);
            int ioldBody1 = oldBody.ToUpper().IndexOf(compareFrom);

            if (ioldBody < 0 || ioldBody1 < 0)
                return false;
            while (ioldBody < newBody.Length && ioldBody1 < oldBody.Length)
            {
                if (Char.ToLower(newBody[ioldBody]) != Char.ToLower(oldBody[ioldBody1]))
                    return false;
                ioldBody++; ioldBody1++;
                while (ioldBody < newBody.Length && newBody[ioldBody] <= ' ')
                    ioldBody++;
                while (ioldBody1 < oldBody.Length && oldBody[ioldBody1] <= ' ')
                    ioldBody1++;
            }

            return (ioldBody >= newBody.Length) && (ioldBody1 >= oldBody.Length);
        }

        protected string ShortenName(string name, int maxLen)
        {
            // Names longer than maxLen keep their first maxLen - 6 characters plus six characters
            // from an MD5 hash of the whole name, so a 40-character name with maxLen 30 becomes 24
            // plus 6 characters, and the same name always yields the same suffix; maxLen must be
            // at least 6.
            if (name.Length > maxLen)
            {
                string retVal = name.Substring(0, maxLen - 6);
                MemoryStream ms = new MemoryStream();
                using (StreamWriter sw = new StreamWriter(ms))
                {
                    sw.Write(name);
                    sw.Flush();
                    byte[] data = MD5.Create().ComputeHash(ms.GetBuffer());
                    for (int i = 0; i < 6; i++)
                    {
                        string c = Choices.Substring(((int)(data[i])) % 32, 1);
                        retVal += c;
                    }
                }
                return retVal;
            }
            return name;
        }

        #endregion        
        /// <summary>
        /// Open statement's buffer for drivers, or null when no statement is open.
        /// </summary>
        protected StringBuilder CurrentStatement
        {
            get
            {
                return sqlCmd;
            }
        }

        /// <summary>
        /// Returns statements for the Driver. This may be used by the IDE.
        /// </summary>
        public String[] Statements
        {
            get
            {
                // Copy of the statements collected in DefineSchema mode.
                return statements.ToArray();
            }
        }


        /// <summary>
        /// Returns current  CurrentConnection
        /// </summary>
        /// <seealso cref="Connection"/>
        public Connection CurrentConnection
        {
            get
            {
                return currentConnection;
            }
        }
        public EmitPhases CurrentPhase
        {
            get { return currentPhase; }
            set { currentPhase = value; }
        }

        public IDbCommand CurrentCommand
        {
            get { return currentCommand; }
            set { currentCommand = value; }
        }

        public string ProviderType
        {
            get { return providerType; }
            set { providerType = value; }
        }                

        // Helper method to clean-up the current command.
        public void RelaseCommand()
        {
            // Does nothing when no command is held.
            if (currentCommand == null)
                return;
            currentCommand.Dispose();
            currentCommand = null;
        }

        /// <summary>
        /// Returns the state recorded for a field during schema synchronisation.
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        protected virtual FieldStates GetFieldState(FieldValueAttribute field)
        {
            // State recorded for the field by DefineTableFields or EmitCreateTable during this
            // run.
            return fieldStates.Lookup(field);
        }

        #region Helper classes, Enums, Structures
        /// <summary>
        /// Added marks a column added to an existing table, Create a column of a newly created
        /// table, Alter a changed column and Remove a dropped one.
        /// </summary>
        public enum FieldStates
        {
            None,
            Added,
            Create,
            Alter,
            Remove
        }


        /// <summary>
        /// Current SQL Mode
        /// </summary>
        public enum SQLBlockModes
        {
            /// <summary>
            /// Mode that decides what NewStatement and EndStatement do: execute at once, collect
            /// schema text, or build a procedure body.
            /// </summary>
            None, ExecCmd, ExecQuery, ExecProcedure, ExecQueryProcedure, DefineSchema, DefineProcedure
        }
        public enum MigrationType
        {
            None, UpdateSchema, ManualUpgrade
        }

        /// <summary>
        /// Type of DB Operation
        /// </summary>
        public enum SQLCrudOperations
        {
            /// <summary>
            /// Insert starts at 1.
            /// </summary>
            Insert = 1, Update, Delete, PKSelect, FKSelect, Query
        }




        /// <summary>
        /// Purpose for which a field is checked
        /// </summary>
        public enum NeedFieldFor
        {
            TableDefinition, TableCopy, InsertField, UpdateField, UpdateWhere, DeleteWhere, HistoryCopy, PKQueryWhere, QueryField, QueryHistoryField
        }

        public enum NeedParamFor
        {
            InsertParam, UpdateParam, UpdateWhere, DeleteWhere, PKQueryWhere, FKQueryWhere
        }
        /// <summary>
        /// Base is the class a select starts from or a linked class, Parent an ancestor reached by
        /// climbing, Child a subclass reached by descending.
        /// </summary>
        protected enum SelectDirection
        {
            Base, Parent, Child
        }

        public enum NameTypes
        {
            Other, Table, View, Column, Index, Procedure, Constraint, ParamName, ParamNameForOriginal, Schema
        }
        public enum NeedItem
        {
            /// <summary>
            /// Remove asks for an existing object to be dropped.
            /// </summary>
            No, Yes, Remove
        }

        public class ObjectName
        {
            NameTypes nameType;
            string objectName;
            string schemaName;
            string catalogName;

            /// <summary>
            /// Parses a dotted name. The schema starts as the provider's schema name or, without
            /// one, GetDefaultSchema. One part is mapped with the given name type; "schema.name"
            /// and "catalog.schema.name" override the schema, with the last part mapped as a table;
            /// more parts throw MetadataException. "dbo.Orders" gives SchemaName dbo and Name
            /// Orders.
            /// </summary>
            public ObjectName(string name, NameTypes nameType, SQLBlockBuilder builder)
            {
                this.nameType = nameType;
                this.schemaName = builder.CurrentConnection.Provider.SchemaName;
                if (schemaName == null)
                    schemaName = builder.GetDefaultSchema();
                string[] parts = name.Split('.');
                if (parts.Length == 1)
                    objectName = builder.MapName(parts[0], nameType);
                else if (parts.Length == 2)
                {
                    schemaName = builder.MapName(parts[0], NameTypes.Schema);
                    objectName = builder.MapName(parts[1], NameTypes.Table);
                }
                else if (parts.Length == 3)
                {
                    catalogName = builder.MapName(parts[0], NameTypes.Schema);
                    schemaName = builder.MapName(parts[1], NameTypes.Schema);
                    objectName = builder.MapName(parts[2], NameTypes.Table);
                }
                else
                    throw new MetadataException(Provider_errors2.errTableName, name);
            }

            public override string ToString()
            {
                // Joins the parts with dots, leaving out null leading parts.
                if (catalogName != null)
                    return catalogName + "." + schemaName + "." + objectName;
                else if (schemaName != null)
                    return schemaName + "." + objectName;
                else
                    return objectName;
            }
            public NameTypes NameType
            {
                get { return nameType; }
                set { nameType = value; }
            }

            public string Name
            {
                get { return objectName; }
                set { objectName = value; }
            }

            public string SchemaName
            {
                get { return schemaName; }
                set { schemaName = value; }
            }

            public string CatalogName
            {
                get { return catalogName; }
                set { catalogName = value; }
            }
        }
        public enum ColumnCustomExtensions
        {
            BeforeDefineColumn,
            AfterDefineColumn,
            BeforeDropColumn,
            AfterDropColumn,
            BeforeAddColumn,
            AfterAddColumn
        }

        public enum TableCustomExtensions
        {
            BeforeCreateTable,
            AfterCreateTable,
            BeforeDropTable,
            AfterDropTable,
            BeforeCreateFields,
            AfterCreateFields,
            BeforeCRDStatements,
            BeforeCRDStatement,
            AfterCRDStatements,
            AfterCRSStatement
        }
        protected class SelectTableInfo
        {
            /// <summary>
            /// Parent is the class the table joins from, Child the table itself, Link the link used
            /// for a foreign key join or null for an inheritance join, and isMandatory chooses
            /// INNER over LEFT OUTER for inheritance joins.
            /// </summary>
            private OdbClassManager.OdbClassInfo parent, child;
            private LinkToAttribute link;
            private bool isMandatory;

            public SelectTableInfo(OdbClassManager.OdbClassInfo parent, OdbClassManager.OdbClassInfo child, LinkToAttribute link, bool isMandatory)
            {
                this.parent = parent;
                this.child = child;
                this.link = link;
                this.isMandatory = isMandatory;
            }

            public OdbClassManager.OdbClassInfo Parent
            {
                get { return parent; }
            }

            public OdbClassManager.OdbClassInfo Child
            {
                get { return child; }
            }

            public LinkToAttribute Link
            {
                get { return link; }
            }
            public bool IsMandatory
            {
                get { return isMandatory; }
                set { isMandatory = value; }
            }
        }

        protected class SelectTableList : List<SelectTableInfo>
        {
            /// <summary>
            /// Looks for the class by Child; finding it reached through a different parent or link
            /// throws, because each class can appear only once in a select.
            /// </summary>
            public bool Exists(OdbClassManager.OdbClassInfo from, OdbClassManager.OdbClassInfo ltInfo, LinkToAttribute lta)
            {
                foreach (SelectTableInfo sti in this)
                {
                    if (sti.Child == ltInfo)
                    {
                        if ((sti.Parent != from) || (sti.Link != lta))
                            throw new MetadataException(Provider_errors2.errTableRole, ltInfo, from, lta.PropertyName);
                        return true;
                    }
                }
                return false;
            }
        }

        public struct StmtContext
        {
            /// <summary>
            /// Bundles the operation with the class, query and link a statement is built for; each
            /// constructor sets the operation its kind of statement needs.
            /// </summary>
            private SQLCrudOperations operation;
            private OdbClassManager.OdbQueryInfo queryInfo;
            private OdbClassManager.OdbClassInfo classInfo;
            private LinkToAttribute link;

            /// <summary>
            /// Create a StmtContext for a normal query
            /// </summary>
            /// <param name="query"></param>
            public StmtContext(OdbClassManager.OdbQueryInfo query)
            {
                // Query context: the class is taken from the query.
                operation = SQLCrudOperations.Query;
                queryInfo = query;
                classInfo = query.ClassInfo;
                link = null;
            }

            /// <summary>
            /// Create a StmtContext for a PK or "empty" context.
            /// </summary>
            /// <param name="classInfo"></param>
            /// <param name="operation"></param>
            public StmtContext(OdbClassManager.OdbClassInfo classInfo, SQLCrudOperations operation)
            {
                this.operation = operation;
                this.classInfo = classInfo;
                this.link = null;
                this.queryInfo = null;
            }

            /// <summary>
            /// Create a StmtContext for a FK Query
            /// </summary>
            /// <param name="classInfo"></param>
            /// <param name="link"></param>
            public StmtContext(OdbClassManager.OdbClassInfo classInfo, LinkToAttribute link)
            {
                // FK context: FKSelect plus the link whose foreign key columns are matched.
                this.operation = SQLCrudOperations.FKSelect;
                this.classInfo = classInfo;
                this.queryInfo = null;
                this.link = link;
            }

            public SQLCrudOperations Operation
            {
                get { return operation; }
            }

            public bool IsQuery
            {
                // PK and FK selects count as queries as well.
                get { return operation == SQLCrudOperations.Query || operation == SQLCrudOperations.PKSelect || operation == SQLCrudOperations.FKSelect; }
            }

            public OdbClassManager.OdbQueryInfo QueryInfo
            {
                get { return queryInfo; }
            }

            public OdbClassManager.OdbClassInfo ClassInfo
            {
                get { return classInfo; }
            }

            public LinkToAttribute Link
            {
                get { return link; }
                set { link = value; }
            }
        }
        #endregion
        #region IDisposable Member

        public virtual void Dispose()
        {
            // Disposes any held command and hands the builder back to the provider.
            if (currentCommand != null)
                currentCommand.Dispose();
            CurrentConnection.Provider.ReleaseSQLBuilder(this);
        }

        #endregion
    }
}
