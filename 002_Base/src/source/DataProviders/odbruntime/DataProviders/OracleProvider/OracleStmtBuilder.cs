/*
 * Produces Oracle-specific DDL and PL/SQL text for the shared block builder, and reads Oracle data
 * dictionary views to find which tables, views, columns, procedures and constraints already exist.
 * The constructor copies provider options into fields that later decide whether procedures and
 * constraints are needed and how the user formula is written. Each emit method wraps its text in
 * NewStatement and EndStatement, so every Oracle command becomes a separate statement. Query
 * methods run commands on the current connection with bound :p1/:p2 parameters and turn the rows
 * into ObjectName, SQLFieldInfo or SQLConstraintInfo values, which the overridden base members
 * return.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.OracleClient;
using System.Text;
using NNLib = Norrinex.ORMapper.Base;

namespace Norrinex.ORMapper.DataProviders
{
	/// <summary>
	/// Summary description for OracleStmtBuilder.
	/// </summary>
	public class OracleStmtBuilder : SQLBlockBuilder
	{
		/// <summary>
		/// Name of the version function: DefineSchema creates it and EmitFormulaVersion emits calls
		/// to it.
		/// </summary>
		protected const string NNGetVersion = "NN_GetVersion";
		/// <summary>
		/// Returns one row per constrained column, ordered by position inside each constraint. The
		/// (+) outer join keeps constraints that reference no other constraint, and
		/// REFERENCED_TABLE is null for those rows. The table name is bound through the parameter
		/// added as "p1".
		/// </summary>
		protected const string ConstraintsQueryCmd = "SELECT U1.CONSTRAINT_NAME, U1.CONSTRAINT_TYPE, U1.TABLE_NAME, U2.COLUMN_NAME, U2.POSITION, " +
			"U1.DELETE_RULE, U1.R_OWNER AS REFERENCED_SCHEMA, U3.TABLE_NAME AS REFERENCED_TABLE " +
			"FROM SYS.USER_CONSTRAINTS U1, SYS.USER_CONS_COLUMNS U2, SYS.USER_CONSTRAINTS U3 " +
			"WHERE U1.TABLE_NAME = :P1 AND U1.TABLE_NAME = U2.TABLE_NAME AND U1.CONSTRAINT_NAME = U2.CONSTRAINT_NAME " +
			"AND U3.CONSTRAINT_NAME(+) = U1.R_CONSTRAINT_NAME ORDER BY U1.CONSTRAINT_NAME, U2.POSITION";
		/// <summary>
		/// Returns one row per indexed column, ordered by index name and then column position, for
		/// the table bound to :P1.
		/// </summary>
		protected const string IndexQueryCmd = "SELECT I1.INDEX_NAME, I1.INDEX_TYPE, I1.TABLE_NAME, I1.UNIQUENESS, I2.COLUMN_NAME, I2.COLUMN_POSITION " +
			"FROM SYS.USER_INDEXES I1, SYS.USER_IND_COLUMNS I2 " +
			"WHERE I1.TABLE_NAME = :P1 AND I1.INDEX_NAME = I2.INDEX_NAME AND I1.TABLE_NAME = I2.TABLE_NAME " +
			"ORDER BY I1.INDEX_NAME, I2.COLUMN_POSITION";
		/// <summary>
		/// Copied from provider.Constraints; when false, NeedConstraint answers No for every link.
		/// </summary>
		protected bool isConstrained;
		/// <summary>
		/// When true, NeedProcedure answers No for every context, so no CRUD procedures are
		/// requested.
		/// </summary>
		protected bool noProcedures;

		/// <summary>
		/// threadUser and ProviderType are inherited members; they are set here from the provider
		/// so that later emit calls can read them.
		/// </summary>
		protected internal OracleStmtBuilder(OracleProvider provider, Connection con) : base(provider, con)
		{
			isConstrained = provider.Constraints;
			noProcedures = provider.NoProcedures;
			threadUser = provider.ThreadUser;
			ProviderType = provider.GetType().Name;
		}

		/// <summary>
		/// Stops and returns false if the base schema step fails. Otherwise it queues five
		/// statements in order: create the counter procedure, compile it, grant execute on it to
		/// CONNECT, create the version function, and grant execute on that function.
		/// </summary>
		public override bool DefineSchema()
		{
			if (!base.DefineSchema())
				return false;
			ObjectName stmtName = new ObjectName("NN_NextValue" , NameTypes.Procedure, this);
			ObjectName getVersion = new ObjectName(NNGetVersion , NameTypes.Procedure, this);
			ObjectName cntTable = new ObjectName(NNCounterTable , NameTypes.Schema, this);	
			
			NewStatement();
			EmitText("CREATE PROCEDURE ");
			EmitObjectName(stmtName);
			// The procedure reserves a block of p_CacheSize values and returns the first one.
			// Example: the counter is 100 and the cache size is 10, so the row becomes 110 and
			// nextvalue = 110 - 10 + 1 = 101, which leaves 101 to 110 to the caller.
			EmitText("(p_CounterID nvarchar2, p_CacheSize int, nextvalue out number) AS BEGIN \n");
			EmitText("UPDATE ");
			EmitObjectName(cntTable);
			EmitText(" SET CounterValue  = CounterValue + p_CacheSize WHERE CounterID = p_CounterID ;\n");
			EmitText("SELECT CounterValue - p_CacheSize + 1 INTO nextvalue \nFROM ");
			EmitObjectName(cntTable);
			EmitText(" WHERE CounterID = p_CounterID;\nEND;\n");
			EndStatement();

			NewStatement();
			EmitText("ALTER PROCEDURE ");
			EmitObjectName(stmtName);
			EmitText(" COMPILE");
			EndStatement();

			NewStatement();
			EmitText("GRANT EXECUTE ON ");
			EmitObjectName(stmtName);
			EmitText(" TO CONNECT");
			EndStatement();
			
			NewStatement();
			EmitText("CREATE OR REPLACE FUNCTION ");
			EmitObjectName(getVersion);
			EmitText("\nRETURN number \nAS CurValue NUMBER; BEGIN \n");
			EmitText("    SELECT CounterValue INTO CurValue FROM ");
			EmitObjectName(cntTable);
			// The function returns the CounterValue of the row whose CounterID is 'VERSION' in the
			// counter table.
			EmitText(" WHERE CounterID = 'VERSION';\nRETURN CurValue;\nEND;");
			EndStatement();

			NewStatement();
			EmitText("GRANT EXECUTE ON ");
			EmitObjectName(getVersion);
			EmitText(" TO CONNECT");
			EndStatement();
			return true;
		}

		/// <summary>
		/// The cast expects ExecuteScalar to return the COUNT as a decimal. Any nonzero count means
		/// the name is found among the current user's tables.
		/// </summary>
		protected override bool HasTable(ObjectName tn)
		{
			using (IDbCommand cmd  = this.CurrentConnection.CreateCommand())
			{
				cmd.CommandText = "SELECT COUNT(TABLE_NAME) FROM SYS.USER_TABLES WHERE TABLE_NAME = :p1";
				cmd.Parameters.Add(new OracleParameter("p1", tn.Name));
				decimal result = (decimal) cmd.ExecuteScalar();
				return result != 0;
			}
		}

		public override List<ObjectName> GetTables()
		{
			return getTablesOrViews(NameTypes.Table);
		}

		public override List<ObjectName> GetViews()
		{
			return getTablesOrViews(NameTypes.View);
		}

		private List<ObjectName> getTablesOrViews(NameTypes nameType)
		{
			List<ObjectName> tables = new List<ObjectName>();
			using (IDbCommand cmd  = this.CurrentConnection.CreateCommand())
			{
				// TABTYPE is bound to TABLE for NameTypes.Table and to VIEW for every other value,
				// so GetViews and any other caller receive view names.
				cmd.CommandText = "SELECT TNAME FROM TAB WHERE TABTYPE = :p1";
				cmd.Parameters.Add(new OracleParameter("p1", nameType == NameTypes.Table ? "TABLE" : "VIEW"));
				using (IDataReader reader = cmd.ExecuteReader())
					while (reader.Read())
						tables.Add(new ObjectName(reader.GetString(0), nameType, this));
				return tables;
			}
		}


		protected override SQLFieldInfo HasField(NNLib.OdbClassManager.OdbClassInfo dbClassInfo, NNLib.FieldValueAttribute fva)
		{
			// The field name is passed through MapName, which uppercases it, before it is compared
			// with COLUMN_NAME. The method returns null when no column matches.
			ObjectName tableName = GetTableName(dbClassInfo);
			using (IDbCommand cmd  = this.CurrentConnection.CreateCommand())
			{
				cmd.CommandText = "SELECT TABLE_NAME, COLUMN_NAME, DATA_TYPE, " +
					"DATA_LENGTH, DATA_PRECISION, DATA_SCALE FROM SYS.USER_TAB_COLS " +
					"WHERE TABLE_NAME = :p1 and COLUMN_NAME = :p2";
				cmd.Parameters.Add(new OracleParameter("p1", tableName.Name));
				cmd.Parameters.Add(new OracleParameter("p2", MapName(fva.EffectiveFieldName, NameTypes.Column)));
				using (IDataReader reader = cmd.ExecuteReader())
					if (reader.Read())
						return GetFieldInfo(reader);
					else
						return null;
			}
		}


		public override List<SQLFieldInfo> GetFields(ObjectName tableName)
		{
			List<SQLFieldInfo> fields = new List<SQLFieldInfo>();
			using (IDbCommand cmd  = this.CurrentConnection.CreateCommand())
			{
				cmd.CommandText = "SELECT TABLE_NAME, COLUMN_NAME, DATA_TYPE, " +
					"DATA_LENGTH, DATA_PRECISION, DATA_SCALE FROM COLS WHERE TABLE_NAME = :p1";
				cmd.Parameters.Add(new OracleParameter("p1", tableName.Name));
				using(IDataReader reader = cmd.ExecuteReader())
					while (reader.Read())
						fields.Add(GetFieldInfo(reader));
				return fields;
			}
		}

		/// <summary>
		/// The column indexes 1 to 5 must match the select lists in HasField and GetFields;
		/// TABLE_NAME at index 0 is not read. Null length, precision or scale leaves those
		/// properties unset. The NUMBER values are read as decimal and cast to int.
		/// </summary>
		private static SQLFieldInfo GetFieldInfo(IDataReader reader)
		{
			SQLFieldInfo fi = new SQLFieldInfo(reader.GetString(1), reader.GetString(2));
			if (!reader.IsDBNull(3))
				fi.Length = (int)reader.GetDecimal(3);
			if (!reader.IsDBNull(4))
				fi.Precision = (int)reader.GetDecimal(4);
			if (!reader.IsDBNull(5))
				fi.Scale = (int)reader.GetDecimal(5);
			return fi;
		}




		
		protected override void EmitCreateView(NNLib.OdbClassManager.OdbClassInfo dbClassInfo, string viewDefinition)
		{
			NewStatement();
			EmitText("CREATE OR REPLACE VIEW ");
			EmitViewName(dbClassInfo);
			EmitText(" AS \n");
			EmitText(viewDefinition);
			EndStatement();
		}

		/// <summary>
		/// CREATE OR REPLACE VIEW handles both a new view and a changed one, so altering reuses the
		/// create path.
		/// </summary>
		protected override void EmitAlterView(NNLib.OdbClassManager.OdbClassInfo dbClassInfo, string viewDefinition)
		{
			EmitCreateView(dbClassInfo, viewDefinition);
		}

		protected override string HasProcedure(ObjectName procedureName)
		{
			return HasViewOrProcedure(procedureName, "PROCEDURE");
		}

		/// <summary>
		/// Returns null when no row matches. Otherwise it concatenates the TEXT of every row read.
		/// </summary>
		protected override string HasView(ObjectName viewName)
		{
			using (IDbCommand cmd  = this.CurrentConnection.CreateCommand())
			{
				cmd.CommandText = "SELECT TEXT FROM SYS.USER_VIEWS WHERE VIEW_NAME = :p1";
				cmd.Parameters.Add(new OracleParameter("p1", viewName.Name));
				string defn = null;
				using (IDataReader reader = cmd.ExecuteReader())
				{
					while (reader.Read())
					{
						if (defn == null)
							defn = reader.GetString(0);
						else
							defn += reader.GetString(0);
					}
					return defn;
				}
			}
		}

		/// <summary>
		/// USER_SOURCE stores stored-program source one row per line, so the loop joins the rows
		/// into one string. It returns null when nothing of that type and name exists.
		/// </summary>
		private string HasViewOrProcedure(ObjectName procedureName, string itemType)
		{
			using (IDbCommand cmd  = this.CurrentConnection.CreateCommand())
			{
				cmd.CommandText = "SELECT TEXT, LINE FROM SYS.USER_SOURCE WHERE TYPE = :p2 and NAME = :p1";
				cmd.Parameters.Add(new OracleParameter("p1", procedureName.Name));
				cmd.Parameters.Add(new OracleParameter("p2", itemType));
				string defn = null;
				using (IDataReader reader = cmd.ExecuteReader())
				{
					while (reader.Read())
					{
						if (defn == null)
							defn = reader.GetString(0);
						else
							defn += reader.GetString(0);
					}
					return defn;
				}
			}
		}

		/// <summary>
		/// Indexes are collected first and constraints second. When a constraint row arrives, every
		/// Index or UniqueIndex entry already collected under the same name is removed before that
		/// row is added, so a name shared by an index and a constraint is reported through the
		/// constraint rows.
		/// </summary>
		protected override SQLConstraints HasConstraints(ObjectName tn)
		{
			SQLConstraints rslt=new SQLConstraints();
			//Get indexes first
			using (IDbCommand cmd = this.CurrentConnection.CreateCommand())
			{
				cmd.CommandText = IndexQueryCmd;
				cmd.Parameters.Add(new OracleParameter("p1", tn.Name));
				using(IDataReader reader = cmd.ExecuteReader())
				{
					while (reader.Read())
					{
						SQLConstraintInfo ci = new SQLConstraintInfo();
						ci.ConstraintName = reader.GetString(0);
						ci.ConstraintType = SQLConstraintInfo.ContraintTypes.Index;
						// UNIQUENESS reads UNIQUE or NONUNIQUE; only UNIQUE upgrades the entry to
						// UniqueIndex.
						if (reader.GetString(3) == "UNIQUE")
							ci.ConstraintType = SQLConstraintInfo.ContraintTypes.UniqueIndex;
						ci.FieldName = reader.GetString(4);
						ci.Ordinal = reader.GetInt32(5);
						rslt.Add(ci);
					}
				}

			}

			using (IDbCommand cmd = this.CurrentConnection.CreateCommand())
			{
				cmd.CommandText = ConstraintsQueryCmd;
				cmd.Parameters.Add(new OracleParameter("p1", tn.Name));
				using(IDataReader reader = cmd.ExecuteReader())
				{
					while (reader.Read())
					{
						SQLConstraintInfo ci = new SQLConstraintInfo();
						ci.ConstraintName = reader.GetString(0);
						// Type code mapping: C becomes DefaultValue, R becomes ForeignKeyRestrict,
						// U becomes UniqueIndex, and P or any other code stays PrimaryKey.
						ci.ConstraintType = SQLConstraintInfo.ContraintTypes.PrimaryKey;
						if (reader.GetString(1) == "C")
							ci.ConstraintType = SQLConstraintInfo.ContraintTypes.DefaultValue;	
						if (reader.GetString(1) == "R")
							ci.ConstraintType = SQLConstraintInfo.ContraintTypes.ForeignKeyRestrict;
						if (reader.GetString(1) == "U")
							ci.ConstraintType = SQLConstraintInfo.ContraintTypes.UniqueIndex;
						
						ci.FieldName = reader.GetString(3);
						// DefaultValue entries skip POSITION, so GetInt32 is never called for
						// them.
						if (ci.ConstraintType != SQLConstraintInfo.ContraintTypes.DefaultValue)
							ci.Ordinal = reader.GetInt32(4);
						// A foreign key whose DELETE_RULE is CASCADE is upgraded to
						// ForeignKeyCascade; any other rule keeps Restrict.
						if (!reader.IsDBNull(5) && ci.ConstraintType == SQLConstraintInfo.ContraintTypes.ForeignKeyRestrict)
							if (reader.GetString(5) == "CASCADE")
								ci.ConstraintType = SQLConstraintInfo.ContraintTypes.ForeignKeyCascade;
					
						// ReferencedTable is set only when both the referenced schema and the
						// referenced table are present.
						if (!reader.IsDBNull(6) && !reader.IsDBNull(7))
							ci.ReferencedTable = reader.GetString(7);
						List<SQLConstraintInfo> dupIdx = rslt.FindAll(delegate(SQLConstraintInfo c)
				            {
					            if (c.ConstraintType == SQLConstraintInfo.ContraintTypes.Index ||
						            c.ConstraintType == SQLConstraintInfo.ContraintTypes.UniqueIndex)
						        {
							        if (c.ConstraintName == ci.ConstraintName)
								        return true;
						        }
						        return false;
				            }
		              	);
		              	if (dupIdx != null)
		              	{
		              		foreach (SQLConstraintInfo id in dupIdx)
		              			rslt.Remove(id);
		              	}
		              	rslt.Add(ci);
					}
				}
			}
			return rslt;
		}

		/// <summary>
		/// The body is emitted straight after the name and a space, so it must begin with the
		/// parameter list or AS. The separate ALTER ... COMPILE statement follows the replace.
		/// </summary>
		protected override void EmitAlterProcedure(ObjectName procName,
			string body, NNLib.OdbClassManager.OdbClassInfo forClass)
		{
			NewStatement();
			EmitText("CREATE OR REPLACE PROCEDURE ");
			EmitObjectName(procName);
			EmitSpace();
			EmitText(body);
			EndStatement();
			NewStatement();
			EmitText("ALTER PROCEDURE ");
			EmitObjectName(procName);
			EmitText(" COMPILE");
			EndStatement();
		}

		protected override void EmitDropConstraint(SQLConstraintInfo ci, NNLib.OdbClassManager.OdbClassInfo dbClassInfo)
		{
			// Indexes are dropped by name with DROP INDEX; every other constraint type goes to the
			// base implementation.
			if (ci.ConstraintType == SQLConstraintInfo.ContraintTypes.Index ||
				ci.ConstraintType == SQLConstraintInfo.ContraintTypes.UniqueIndex)
			{
				NewStatement();	
				EmitText("DROP INDEX ");
				EmitText(ci.ConstraintName);
				EndStatement();
			}
			else
				base.EmitDropConstraint(ci, dbClassInfo);
		}

		/// <summary>
		/// CREATE OR REPLACE covers both cases, so create reuses the alter path.
		/// </summary>
		protected override void EmitCreateProcedure(ObjectName procName,
			string body, NNLib.OdbClassManager.OdbClassInfo forClass)
		{
			EmitAlterProcedure(procName, body, forClass);
		}

		/// <summary>
		/// Update and delete procedures declare update_conflict, which EmitCheckRows raises. Insert
		/// procedures omit the declaration.
		/// </summary>
		protected override void EmitBeginProcedure(NNLib.OdbClassManager.OdbClassInfo dbclassInfo, SQLCrudOperations operation)
		{
			EmitText("\nAS ");
			if (operation != SQLCrudOperations.Insert)
				EmitText("update_conflict EXCEPTION; ");
			EmitText("\nBEGIN\n");			
		}

		protected override void EmitEndProcedure(NNLib.OdbClassManager.OdbClassInfo dbclassInfo, SQLCrudOperations operation)
		{
			EmitText("\nEND");	
		}

		protected override void EmitCommandDelimiter()
		{
			EmitText(";\n    ");
		}

		/// <summary>
		/// Raises when the preceding statement changed zero rows or more than one row.
		/// </summary>
		protected override void EmitCheckRows(StmtContext context)
		{
			EmitText("\n    if SQL%ROWCOUNT <> 1 then raise update_conflict; end if;\n");
		}


		/// <summary>
		/// Each check can veto on its own. A procedure is needed only for non-query contexts on
		/// classes that need a table, and only when neither the provider nor the class disables
		/// procedures.
		/// </summary>
		protected override NeedItem NeedProcedure(StmtContext context)
		{
			if (noProcedures)
				return NeedItem.No;
			if (context.IsQuery)
				return NeedItem.No;
			if (NeedTable(context.ClassInfo) != NeedItem.Yes)
				return NeedItem.No;
			if (context.ClassInfo.NObjectInfo.NoProcedures)
				return NeedItem.No;
			return NeedItem.Yes;
		}
		
		protected override NeedItem NeedConstraint(NNLib.LinkToAttribute lta)
		{
			if (!isConstrained)
				return NeedItem.No;				
			return NeedItem.Yes;
		}


		/// <summary>
		/// Every mapped name is uppercased. Index and constraint names are also passed to
		/// ShortenName with a limit of 30.
		/// </summary>
		protected override string MapName(string name, NameTypes nameType)
		{
			string s = base.MapName(name, nameType).ToUpper();
			if (nameType == NameTypes.Index || nameType == NameTypes.Constraint)
				return ShortenName(s, 30);
			return s;
		}

		protected override void EmitBeginQuote()
		{
			// Double quotes delimit identifiers in Oracle.
			EmitText("\"");
		}

		protected override void EmitEndQuote()
		{
			EmitText("\"");
		}

		protected override void EmitFormulaDatetime(StmtContext context)
		{
			EmitText(" SYSDATE ");
		}

		protected override void EmitFormulaVersion(StmtContext context)
		{
			EmitObjectName(new ObjectName(NNGetVersion, NameTypes.Procedure, this));
			EmitText("()");
		}

		/// <summary>
		/// With threadUser set, the base formula is used. Otherwise Oracle's USER function, which
		/// gives the session user, is emitted.
		/// </summary>
		protected override void EmitFormulaUser(StmtContext context)
		{
			if (threadUser)
			{
				base.EmitFormulaUser(context);
				return;
			}
			EmitText(" USER ");
		}

		protected override void EmitNotNullWithDefault(SQLTypeMap typeMap)
		{
			// The DEFAULT clause comes before NOT NULL, the order Oracle's column definition
			// syntax expects.
			EmitText(" DEFAULT ");
			EmitText(typeMap.DefaultValue);
			EmitText(" NOT NULL ");
		}

		/// <summary>
		/// Oracle procedures get no extra parameters, so emitCount is left unchanged.
		/// </summary>
		protected override void EmitCustomParameters(NNLib.OdbClassManager.OdbClassInfo dbclassInfo, SQLCrudOperations operation, ref Int32 emitCount)
		{
			
		}

		protected override void EmitStmtParamName(NNLib.FieldValueAttribute fva, StmtContext context, bool oldValue)
		{
			// The colon marks an Oracle bind variable; the base method writes the name itself.
			EmitText(":");
			base.EmitStmtParamName (fva, context, oldValue);
		}

		protected override void EmitDynamicParamName(string paramName, NNLib.OdbClassManager.OdbQueryInfo dbqueryInfo)
		{
			EmitText(":"); 
			base.EmitDynamicParamName (paramName, dbqueryInfo);
		}

		/// <summary>
		/// Example: maxRows 5 emits " WHERE (ROWNUM &lt;= 5) " and returns true. Zero or a negative
		/// value emits nothing and returns false.
		/// </summary>
		protected override bool EmitWhereLimit(int maxRows)
		{
			if (maxRows <= 0)
				return false;
			EmitText(" WHERE ");
			EmitText("(ROWNUM <= " + maxRows + ") ");
			return true;

		}
	}
}
