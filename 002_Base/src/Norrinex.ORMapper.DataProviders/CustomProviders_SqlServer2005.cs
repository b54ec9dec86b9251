/*
 * Reads SQL Server catalog views to describe the tables, columns, indexes, defaults, foreign keys,
 * procedures and views that already exist, and emits T-SQL fragments for generated procedures plus
 * the counter procedure and version function. SqlServer2005StmtBuilder runs each catalog query as
 * its own command on CurrentConnection and turns the rows into SQLFieldInfo and SQLConstraintInfo
 * objects. SQLConstraints collects those rows and offers lookups by type, field and constraint
 * name. SQLTypeMapCollection returns the first map in list order that accepts a field, and the two
 * map subclasses add length or precision and scale to DDL and check that an existing column can
 * hold the field. EmitBeginProcedure records a position in the current statement that
 * EmitEndProcedure reads, so the two must be called in that order on the same statement.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Data.SqlClient;
using Norrinex.ORMapper.Base;
using static Norrinex.ORMapper.Base.OdbClassManager;
using Norrinex.ORMapper.Exceptions;
using Norrinex.ORMapper.Wrapper;

namespace Norrinex.ORMapper.DataProviders
{
	/// <summary>
	/// Schema builder for SqlServer2005
	/// </summary>
	public class SqlServer2005StmtBuilder: SQLBlockBuilder
	{
		protected const string IndexQueryCmd =
"SELECT     sys.schemas.name AS SchemaName, sys.tables.name AS TableName, sys.indexes.name AS IndexName, sys.index_columns.key_ordinal AS Ordinal,  sys.columns.name AS ColumnName, sys.indexes.is_unique AS IsUnique, sys.indexes.is_primary_key AS IsPK,  sys.indexes.is_unique_constraint AS IsUniqueContraint  FROM  sys.indexes INNER JOIN  sys.tables ON sys.indexes.object_id = sys.tables.object_id INNER JOIN  sys.schemas ON sys.tables.schema_id = sys.schemas.schema_id INNER JOIN  sys.index_columns ON sys.tables.object_id = sys.index_columns.object_id AND sys.indexes.index_id = sys.index_columns.index_id INNER JOIN  sys.columns ON sys.tables.object_id = sys.columns.object_id AND sys.index_columns.column_id = sys.columns.column_id  WHERE     (sys.schemas.name = @p1) AND (sys.tables.name = @p2)";

		/// <summary>
		/// Describes one column, found by schema, table and column name. GetFieldInfo reads
		/// positions 2 to 6 by index. max_length is in bytes, and the join on user_type_id yields
		/// the alias type name for columns of user-defined types.
		/// </summary>
		protected const string ColumnsQuery =
"SELECT s.name AS schemaName, t.name AS tableName, c.name AS columnName, tp.name AS typeName, c.max_length, c.precision, c.scale FROM sys.tables AS t INNER JOIN sys.columns AS c ON t.object_id = c.object_id INNER JOIN sys.schemas AS s ON t.schema_id = s.schema_id INNER JOIN sys.types AS tp ON c.user_type_id = tp.user_type_id WHERE (s.name = @p1) AND (t.name = @p2) AND (c.name = @p3)";

		/// <summary>
		/// Same shape as ColumnsQuery without the column filter, so it returns every column of the
		/// table and GetFieldInfo can read each row.
		/// </summary>
		protected const string ColumnsQuery2 =
"SELECT s.name AS schemaName, t.name AS tableName, c.name AS columnName, tp.name AS typeName, c.max_length, c.precision, c.scale FROM sys.tables AS t INNER JOIN sys.columns AS c ON t.object_id = c.object_id INNER JOIN sys.schemas AS s ON t.schema_id = s.schema_id INNER JOIN sys.types AS tp ON c.user_type_id = tp.user_type_id WHERE (s.name = @p1) AND (t.name = @p2)";

		/// <summary>
		/// One row per default constraint, matched to its column through parent_column_id. The
		/// column name is at position 2 and the constraint name at position 3.
		/// </summary>
		protected const string DefaultConstraintCmd =
"SELECT sys.schemas.name AS SchemaName, sys.tables.name AS TableName, sys.columns.name AS ColumName,  sys.default_constraints.name AS ConstaintName  FROM sys.tables INNER JOIN sys.schemas ON sys.tables.schema_id = sys.schemas.schema_id INNER JOIN  sys.columns ON sys.tables.object_id = sys.columns.object_id INNER JOIN  sys.default_constraints ON sys.tables.object_id = sys.default_constraints.parent_object_id  AND sys.columns.column_id = sys.default_constraints.parent_column_id  WHERE (sys.schemas.name = @p1) AND (sys.tables.name = @p2)";




		/// <summary>
		/// One row per column of each foreign key. The delete action (tinyint) is at 4, the
		/// column's position in the key (int) at 5, and the referenced table's schema and name at 6
		/// and 7.
		/// </summary>
		protected const string FKConstraintCmd =
"SELECT     sys.schemas.name AS SchemaName, sys.tables.name AS TableName, sys.columns.name AS ColumName,            sys.foreign_keys.name AS ConstraintName, sys.foreign_keys.delete_referential_action AS DeleteAction,            sys.foreign_key_columns.constraint_column_id AS Ordinal, s.name AS ReferencedSchema,            t.name AS ReferencedTable FROM       sys.tables INNER JOIN            sys.schemas ON sys.tables.schema_id = sys.schemas.schema_id INNER JOIN            sys.columns ON sys.tables.object_id = sys.columns.object_id INNER JOIN            sys.foreign_keys ON sys.tables.object_id = sys.foreign_keys.parent_object_id INNER JOIN            sys.foreign_key_columns ON sys.tables.object_id = sys.foreign_key_columns.parent_object_id AND            sys.foreign_keys.object_id = sys.foreign_key_columns.constraint_object_id AND            sys.columns.column_id = sys.foreign_key_columns.parent_column_id INNER JOIN            sys.tables AS t ON t.object_id = sys.foreign_keys.referenced_object_id INNER JOIN            sys.schemas AS s ON s.schema_id = t.schema_id WHERE     (sys.schemas.name = @p1) AND (sys.tables.name = @p2)";

		/// <summary>
		/// Database function name to get counter version
		/// </summary>
		public const string NNGetVersion = "NN_GetVersion";

		/// <summary>
		/// Database procedure name to get next value for counter with Id
		/// </summary>
		public const string NNGetValue = "NN_NextValue";


		/// <summary>
		/// Length of CurrentStatement just after "AS BEGIN" was written. EmitEndProcedure compares
		/// it with the current length to tell whether the body is still empty.
		/// </summary>
		int beginPos;
		/// <summary>
		/// Copies of the provider's settings, taken once in the constructor, so later changes on
		/// the provider do not reach this builder.
		/// </summary>
		protected bool isConstrained;
		protected bool noProcedures;
		protected bool useRowCount;


		/// <summary>
		/// Copies the provider's constraint, procedure and row-count switches into fields before
		/// any statement is built.
		/// </summary>
		internal protected SqlServer2005StmtBuilder(SqlServer2005Provider provider, Connection con)
			: base(provider, con)
		{
			isConstrained = provider.Constraints;
			noProcedures = provider.NoProcedures;
			useRowCount = provider.UseRowCount;
			// ProviderType is the runtime class name of the provider, not a fixed string.
			ProviderType = provider.GetType().Name;
		}

		/// <summary>
		/// Returns the catalog description of the single column that the field maps to in the
		/// class's table, or null when the table or that column does not exist.
		/// </summary>
		protected override SQLFieldInfo HasField(OdbClassInfo dbClassInfo, FieldValueAttribute fva)
		{
			ObjectName tableName = GetTableName(dbClassInfo);
			using (SqlCommand comm = (SqlCommand)CurrentConnection.CreateCommand())
			{
				comm.CommandText = ColumnsQuery;
				SqlParameter p;
				// SqlClient binds parameters by name, so adding @p2 before @p1 does not change
				// which value fills which placeholder.
				p = comm.Parameters.Add("@p2", SqlDbType.NVarChar);
				p.Value = tableName.Name;
				p = comm.Parameters.Add("@p1", SqlDbType.NVarChar);
				p.Value = tableName.SchemaName;
				p = comm.Parameters.Add("@p3", SqlDbType.NVarChar);
				// The catalog is searched with the name produced by MapName for a column, not with
				// the raw field name.
				p.Value = MapName(fva.EffectiveFieldName, NameTypes.Column);
				using (SqlDataReader rr = comm.ExecuteReader())
				{
					if (rr.Read())
					{
						return GetFieldInfo(rr);
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Returns every column of the table in reader order. If the table does not exist, the loop
		/// never runs and the list comes back empty rather than null.
		/// </summary>
		public override List<SQLFieldInfo> GetFields(ObjectName tableName)
		{
			List<SQLFieldInfo> list = new List<SQLFieldInfo>();

			using (SqlCommand comm = (SqlCommand)CurrentConnection.CreateCommand())
			{
				comm.CommandText = ColumnsQuery2;
				SqlParameter p;
				p = comm.Parameters.Add("@p2", SqlDbType.NVarChar);
				p.Value = tableName.Name;
				p = comm.Parameters.Add("@p1", SqlDbType.NVarChar);
				p.Value = tableName.SchemaName;
				using (SqlDataReader rr = comm.ExecuteReader())
				{
					while (rr.Read())
					{
						list.Add(GetFieldInfo(rr));
					}
				}
			}

			return list;
		}

		/// <summary>
		/// Expects the reader to be on a row shaped like ColumnsQuery. max_length is smallint,
		/// hence GetInt16, and precision and scale are tinyint, hence GetByte.
		/// </summary>
		static SQLFieldInfo GetFieldInfo(SqlDataReader rr)
		{
			SQLFieldInfo fieldInfo;
			fieldInfo = new SQLFieldInfo(rr.GetString(2), rr.GetString(3));
			fieldInfo.Length = rr.GetInt16(4);
			fieldInfo.Precision = rr.GetByte(5);
			fieldInfo.Scale = rr.GetByte(6);
			// For nvarchar, max_length counts two bytes per character, so it is halved to get
			// characters. For example, nvarchar(50) reports 100 and is stored as 50.
			if (fieldInfo.FieldType == "nvarchar")
			{
				fieldInfo.Length = fieldInfo.Length / 2;
			}
			return fieldInfo;
		}

		protected override string HasProcedure(ObjectName procName)
		{
			using (SqlCommand comm = (SqlCommand)CurrentConnection.CreateCommand())
			{
				comm.CommandText =
"SELECT M.definition as DEFINITION  FROM sys.procedures AS p INNER JOIN  sys.schemas AS s ON p.schema_id = s.schema_id INNER JOIN  sys.sql_modules AS m ON m.object_id = p.object_id  WHERE p.name = @p1 and s.name = @p2";
				SqlParameter p;
				p = comm.Parameters.Add("@p1", SqlDbType.NVarChar);
				p.Value = procName.Name;
				p = comm.Parameters.Add("@p2", SqlDbType.NVarChar);
				p.Value = procName.SchemaName;

				using (SqlDataReader dr = comm.ExecuteReader())
				{
					if (dr.Read())
					{
						return dr.GetString(0);
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Same lookup as HasProcedure but against sys.views. It returns the view's definition text
		/// or null.
		/// </summary>
		protected override string HasView(ObjectName viewName)
		{
			using (SqlCommand comm = (SqlCommand)CurrentConnection.CreateCommand())
			{
				comm.CommandText =
"SELECT M.definition as DEFINITION  FROM sys.views AS v INNER JOIN  sys.schemas AS s ON v.schema_id = s.schema_id INNER JOIN  sys.sql_modules AS m ON m.object_id = v.object_id  WHERE v.name = @p1 and s.name = @p2";
				SqlParameter p;
				p = comm.Parameters.Add("@p1", SqlDbType.NVarChar);
				p.Value = viewName.Name;
				p = comm.Parameters.Add("@p2", SqlDbType.NVarChar);
				p.Value = viewName.SchemaName;

				using (SqlDataReader dr = comm.ExecuteReader())
				{
					if (dr.Read())
					{
						return dr.GetString(0);
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Runs three catalog queries one after another and appends all their rows to a single
		/// list: index columns first, then default constraints, then foreign key columns. Each
		/// reader is disposed before the next command runs, because a SqlConnection without MARS
		/// allows only one open reader at a time.
		/// </summary>
		protected override SQLConstraints HasConstraints(ObjectName tableName)
		{
			SQLConstraints constraints = new SQLConstraints();

			using (SqlCommand comm = (SqlCommand)CurrentConnection.CreateCommand())
			{
				comm.CommandText = IndexQueryCmd;
				SqlParameter p;

				p = comm.Parameters.Add("@p2", SqlDbType.NVarChar);
				p.Value = tableName.Name;
				p = comm.Parameters.Add("@p1", SqlDbType.NVarChar);
				p.Value = tableName.SchemaName;

				using (SqlDataReader rr = comm.ExecuteReader())
				{
					while (rr.Read())
					{
						SQLConstraintInfo info = new SQLConstraintInfo();
						info.ConstraintName = rr.GetString(2);
						// key_ordinal is the column's position within the index key, and SQL
						// Server reports 0 for included columns.
						info.Ordinal = rr.GetByte(3);
						info.FieldName = rr.GetString(4);
						// The type starts as Index, becomes UniqueIndex if the index is unique,
						// then PrimaryKey if it backs the primary key. The primary key check comes
						// last so that a primary key, which also has is_unique set, ends up as
						// PrimaryKey.
						info.ConstraintType = SQLConstraintInfo.ContraintTypes.Index;
						if (rr.GetBoolean(5))
						{
							info.ConstraintType = SQLConstraintInfo.ContraintTypes.UniqueIndex;
						}

						if (rr.GetBoolean(6))
						{
							info.ConstraintType = SQLConstraintInfo.ContraintTypes.PrimaryKey;
						}

						constraints.Add(info);
					}
				}
			}


			using (SqlCommand comm = (SqlCommand)CurrentConnection.CreateCommand())
			{
				comm.CommandText = DefaultConstraintCmd;
				SqlParameter p;

				p = comm.Parameters.Add("@p2", SqlDbType.NVarChar);
				p.Value = tableName.Name;
				p = comm.Parameters.Add("@p1", SqlDbType.NVarChar);
				p.Value = tableName.SchemaName;

				using (SqlDataReader rr = comm.ExecuteReader())
				{
					while (rr.Read())
					{
						SQLConstraintInfo info = new SQLConstraintInfo();
						info.FieldName = rr.GetString(2);
						info.ConstraintName = rr.GetString(3);
						// A default constraint always covers one column, so its ordinal is fixed
						// at 1.
						info.Ordinal = 1;
						info.ConstraintType = SQLConstraintInfo.ContraintTypes.DefaultValue;
						constraints.Add(info);
					}
				}
			}

			using (SqlCommand comm = (SqlCommand)CurrentConnection.CreateCommand())
			{
				comm.CommandText = FKConstraintCmd;
				SqlParameter p;

				p = comm.Parameters.Add("@p2", SqlDbType.NVarChar);
				p.Value = tableName.Name;
				p = comm.Parameters.Add("@p1", SqlDbType.NVarChar);
				p.Value = tableName.SchemaName;

				using (SqlDataReader rr = comm.ExecuteReader())
				{
					while (rr.Read())
					{
						SQLConstraintInfo info = new SQLConstraintInfo();
						info.FieldName = rr.GetString(2);
						info.ConstraintName = rr.GetString(3);
						info.ConstraintType = SQLConstraintInfo.ContraintTypes.ForeignKeyRestrict;
						// delete_referential_action is 0 for NO ACTION, 1 for CASCADE, 2 for SET
						// NULL and 3 for SET DEFAULT. Only 1 becomes ForeignKeyCascade, and every
						// other value stays ForeignKeyRestrict.
						int i = rr.GetByte(4);
						if (i == 1)
						{
							info.ConstraintType = SQLConstraintInfo.ContraintTypes.ForeignKeyCascade;
						}
						info.Ordinal = rr.GetInt32(5);
						// Stored unquoted as "schema.table", for example "dbo.Orders".
						info.ReferencedTable = rr.GetString(6) + "." + rr.GetString(7);
						constraints.Add(info);
					}
				}
			}


			return constraints;
		}

		/// <summary>
		/// Adds four statements after the base schema: the counter procedure, a grant on it, the
		/// version function, and a grant on that. If the base returns false, nothing is added and
		/// false is passed on.
		/// </summary>
		public override bool DefineSchema()
		{
			if (!base.DefineSchema())
			{
				return false;
			}
			NewStatement();
			EmitText("CREATE PROCEDURE ");
			EmitObjectName(new ObjectName(NNGetValue, NameTypes.Procedure, this));
			// The procedure reserves a block of counter values. It adds @CacheSize first and then
			// returns the first and last values of the block. For example, counter 100 with cache
			// size 10 is updated to 110 and returns CURRENTVALUE 101 and MAXVALUE 110.
			EmitText("(@CounterID nvarchar(50), @CacheSize int)\nAS BEGIN \n");

			EmitText("update ");
			EmitObjectName(new ObjectName(NNCounterTable, NameTypes.Table, this));
			EmitText("SET COUNTERVALUE = COUNTERVALUE + @CACHESIZE WHERE COUNTERID = @COUNTERID\n");
			EmitText("SELECT COUNTERVALUE - @CACHESIZE + 1 AS CURRENTVALUE, COUNTERVALUE AS MAXVALUE\n"
				+ "   FROM ");
			EmitObjectName(new ObjectName(NNCounterTable, NameTypes.Table, this));
			EmitText(" WHERE COUNTERID = @COUNTERID\n"
				+ "END");
			EndStatement();

			NewStatement();
			EmitText("GRANT EXECUTE ON ");
			EmitObjectName(new ObjectName(NNGetValue, NameTypes.Procedure, this));
			EmitText(" TO PUBLIC");
			EndStatement();

			NewStatement();
			// The function returns the CounterValue of the row whose CounterID is 'VERSION'.
			// EmitFormulaVersion emits calls to it.
			EmitText("CREATE FUNCTION ");
			EmitObjectName(new ObjectName(NNGetVersion, NameTypes.Procedure, this));
			EmitText("()\nRETURNS bigint \nAS BEGIN \n");
			EmitText("    RETURN (SELECT CounterValue "
				+ " FROM ");
			EmitObjectName(new ObjectName(NNCounterTable, NameTypes.Table, this));
			EmitText(" WHERE CounterID = 'VERSION')\n"
				+ "END\n");
			EndStatement();

			NewStatement();
			EmitText("GRANT EXECUTE ON ");
			EmitObjectName(new ObjectName(NNGetVersion, NameTypes.Procedure, this));
			EmitText(" TO PUBLIC");
			EndStatement();


			return true;
		}

		/// <summary>
		/// Checks run in a fixed order. The provider-wide NoProcedures switch wins, then foreign
		/// key selects never get a procedure. A query on a non-view class first needs its table and
		/// then follows the query's HasProcedure flag. Any other operation needs its table and the
		/// class must not opt out through NoProcedures.
		/// </summary>
		protected override NeedItem NeedProcedure(StmtContext context)
		{
			if (noProcedures)
			{
				return NeedItem.No;
			}
			if (context.Operation == SQLCrudOperations.FKSelect) 
			{ 
				return NeedItem.No; 
			}
			if (context.Operation == SQLCrudOperations.Query)
			{
				if (! context.QueryInfo.ClassInfo.IsView 
					&& NeedTable(context.ClassInfo) != NeedItem.Yes)
				{
					return NeedItem.No;
				}
				if (context.QueryInfo.HasProcedure)
				{
					return NeedItem.Yes;
				}
				else
				{
					return NeedItem.No;
				}
			}

			if (NeedTable(context.ClassInfo) != NeedItem.Yes)
			{
				return NeedItem.No;
			}
			if (context.ClassInfo.NObjectInfo.NoProcedures)
			{
				return NeedItem.No;
			}
			return NeedItem.Yes;
		}

		/// <summary>
		/// The link attribute is not examined. The answer depends only on the provider's
		/// Constraints setting copied in the constructor.
		/// </summary>
		protected override NeedItem NeedConstraint(LinkToAttribute lta)
		{
			{
				if (!isConstrained)
				{
					return NeedItem.No;
				}
				return NeedItem.Yes;
			}
		}

		/// <summary>
		/// Writes the body opener and records where the body starts, for the matching
		/// EmitEndProcedure.
		/// </summary>
		protected override void EmitBeginProcedure(OdbClassInfo dbclassInfo, SQLCrudOperations operation)
		{
			EmitText("\nAS BEGIN\n");
			beginPos = CurrentStatement.Length;
		}

		protected override void EmitBeginProcedure(OdbQueryInfo dbqueryInfo)
		{
			EmitText("\nAS BEGIN\n");
			beginPos = CurrentStatement.Length;
		}


		/// <summary>
		/// T-SQL rejects an empty BEGIN...END block. If nothing was written since
		/// EmitBeginProcedure, a harmless DECLARE is added so the generated procedure still
		/// compiles.
		/// </summary>
		protected override void EmitEndProcedure(OdbClassInfo dbclassInfo, SQLCrudOperations operation)
		{
			if (beginPos == CurrentStatement.Length)
			{
				EmitText("    DECLARE @dummy int\n");
			}
			EmitText("\nEND");
		}

		/// <summary>
		/// Same empty-body guard as the class overload, for query procedures.
		/// </summary>
		protected override void EmitEndProcedure(OdbQueryInfo dbqueryInfo)
		{
			if (beginPos == CurrentStatement.Length)
			{
				EmitText("    DECLARE @dummy int\n");
			}
			EmitText("\nEND");
		}

		/// <summary>
		/// Ends a statement inside a procedure body with a semicolon and starts the next one on a
		/// new, indented line.
		/// </summary>
		protected override void EmitCommandDelimiter()
		{
			EmitText(";\n    ");
		}


		/// <summary>
		/// Emits a row limit only for positive counts. For example, 5 gives " TOP 5 ", while 0 or a
		/// negative value emits nothing and leaves the select unlimited. T-SQL expects TOP directly
		/// after SELECT or DISTINCT.
		/// </summary>
		protected override void EmitSelectMax(StmtContext context, int maxRows)
		{
			if (maxRows > 0)
			{
				EmitText(" TOP " + maxRows.ToString() + " ");
			}
		}


		protected override void EmitCheckRows(StmtContext context)
		{
			EmitText("    if @@rowcount <> 1 raiserror('Update conflict', 16, 1);\n");
		}

		/// <summary>
		/// getdate() is evaluated on the server, giving the server's local time.
		/// </summary>
		protected override void EmitFormulaDatetime(StmtContext context)
		{
			EmitText("getdate()");
		}

		protected override void EmitFormulaVersion(StmtContext context)
		{
			EmitObjectName(new ObjectName(NNGetVersion, NameTypes.Procedure, this));
			EmitText("()");
		}

		/// <summary>
		/// When threadUser is set, the base class supplies the user value. Otherwise the database
		/// user name comes from user_name() on the server.
		/// </summary>
		protected override void EmitFormulaUser(StmtContext context)
		{
			if (threadUser)
			{
				base.EmitFormulaUser(context);
				return;
			}
			EmitText("user_name()");
		}

		protected override string GetDefaultSchema()
		{
			return "dbo";
		}

		/// <summary>
		/// Prefixes the mapped name with @. oldValue selects the ParamNameForOriginal name type, so
		/// a field's original-value parameter is named through a different mapping than its
		/// new-value parameter.
		/// </summary>
		protected override void EmitParamName(FieldValueAttribute field, StmtContext context, bool oldValue)
		{
			EmitText("@");
			EmitText(MapName(field.EffectiveFieldName, oldValue ? NameTypes.ParamNameForOriginal : NameTypes.ParamName));
		}

		/// <summary>
		/// Dynamic query parameters are written as given with only the @ prefix and are not passed
		/// through MapName.
		/// </summary>
		protected override void EmitDynamicParamName(string paramName, OdbQueryInfo dbqueryInfo)
		{
			EmitText("@");
			EmitText(paramName);
		}

		/// <summary>
		/// For a field in the Alter state, only NOT NULL is written and the base handling of
		/// defaults is skipped. All other states go to the base.
		/// </summary>
		protected override void EmitNotNullWithDefault(FieldValueAttribute fattr, SQLTypeMap typeMap)
		{
			if (GetFieldState(fattr)==FieldStates.Alter)
			{
				EmitText(" NOT NULL ");
				return;
			}
			base.EmitNotNullWithDefault(fattr, typeMap);
		}

		protected override void CheckUpdateDeleteConflict(SQLCommandEventArgs args, DataRow row, int rows)
		{
			if (useRowCount)
			{
				using (IDbCommand comm = CurrentConnection.CreateCommand())
				{
					comm.CommandText = "select @@rowcount";
					int ii = (int)comm.ExecuteScalar();
					if (ii != 1)
					{
						throw new UpdateConflictException(row);
					}
				}
			}
			else
			{
				base.CheckUpdateDeleteConflict(args, row, rows);
			}
		}

	}

	/// <summary>
	/// Sql Server field info
	/// </summary>
	public class SQLFieldInfo
	{
		/// <summary>
		/// Filled from catalog rows by GetFieldInfo. The type map IsSuitableFor overloads compare
		/// Length, Precision and Scale against a field's requirements.
		/// </summary>
		private string fieldName;
		private string fieldType;
		private FieldValueAttribute fieldInfo;
		/// <summary>
		/// After GetFieldInfo, this is in characters for nvarchar and in bytes as reported by the
		/// catalog for every other type.
		/// </summary>
		private int length;
		private int precision;
		private int scale;

		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="fName">Name</param>
		/// <param name="fieldType">Type</param>
		public SQLFieldInfo(string fName, string fieldType)
		{
			this.fieldType = fieldType;
			this.fieldName = fName;
		}

		/// <summary>
		/// Column name
		/// </summary>
		public string FieldName { get { return fieldName; } set { fieldName = value; } }
		/// <summary>
		/// Column type name
		/// </summary>
		public string FieldType { get { return fieldType; } set { fieldType = value; } }
		/// <summary>
		/// Corresponding field value attribute in cache
		/// </summary>
		public FieldValueAttribute FieldInfo { get { return fieldInfo; } set { fieldInfo = value; } }
		/// <summary>
		/// Column length
		/// </summary>
		public int Length { get { return length; } set { length = value; } }
		/// <summary>
		/// Column Precision
		/// </summary>
		public int Precision { get { return precision; } set { precision = value; } }
		/// <summary>
		/// Column Scale
		/// </summary>
		public int Scale { get { return scale; } set { scale = value; } }
	}


	/// <summary>
	/// Sql server constraint info
	/// </summary>
	public class SQLConstraintInfo
	{
		/// <summary>
		/// Constraint type
		/// </summary>
		public enum ContraintTypes
		{
			/// <summary>Unknown or empty</summary>
			Unknown,
			/// <summary>Default value</summary>
			DefaultValue,
			/// <summary>Index</summary>
			Index,
			/// <summary>Unique index</summary> 
			UniqueIndex,
			/// <summary>Primary key</summary>
			PrimaryKey,
			/// <summary>Cascade foreign key</summary>
			ForeignKeyCascade,
			/// <summary>Restrict foreign key</summary>
			ForeignKeyRestrict
		}

		/// <summary>
		/// Position of the column within a multi-column constraint. Find(string) sorts on it.
		/// </summary>
		private int ordinal;
		private string fieldName;
		private string constraintName;
		private ContraintTypes constraintType;
		/// <summary>
		/// Set only for foreign key rows, in the "schema.table" form built by HasConstraints.
		/// </summary>
		private string referencedTable;

		/// <summary>
		/// Ordinals
		/// </summary>
		public int Ordinal
		{
			get { return ordinal; }
			set { ordinal = value; }
		}
		/// <summary>
		/// Field name
		/// </summary>
		public string FieldName
		{
			get { return fieldName; }
			set { fieldName = value; }
		}

		/// <summary>
		/// Constraint name
		/// </summary>
		public string ConstraintName
		{
			get { return constraintName; }
			set { constraintName = value; }
		}

		/// <summary>
		/// Constraint type
		/// </summary>
		public ContraintTypes ConstraintType
		{
			get { return constraintType; }
			set { constraintType = value; }
		}

		/// <summary>
		/// Referenced table for foreign key
		/// </summary>
		public string ReferencedTable
		{
			get { return referencedTable; }
			set { referencedTable = value; }
		}
	}

	/// <summary>
	/// List of sql constraints
	/// </summary>
	public class SQLConstraints : List<SQLConstraintInfo>
	{
		/// <summary>
		/// Just adds new SQLConstraintInfo to list
		/// </summary>
		/// <param name="constraintType">Constraint type</param>
		/// <param name="constraintName">Constraint name</param>
		/// <param name="ordinal">Ordinal for multi-column constraint</param>
		/// <param name="fieldName">Field name</param>
		public void Add(SQLConstraintInfo.ContraintTypes constraintType,
			string constraintName, int ordinal, string fieldName)
		{
			// ReferencedTable is not set by this overload, so it stays null.
			SQLConstraintInfo info = new SQLConstraintInfo();
			info.Ordinal = ordinal;
			info.ConstraintName = constraintName;
			info.ConstraintType = constraintType;
			info.FieldName = fieldName;
			Add(info);
		}

		/// <summary>
		/// Finds constraints in Array by type and field name
		/// </summary>
		/// <param name="constraintType">Constraint type</param>
		/// <param name="fieldName">Field name</param>
		/// <returns>Array of matched constraints</returns>
		public SQLConstraintInfo[] Find(SQLConstraintInfo.ContraintTypes constraintType, string fieldName)
		{
			// The type must match exactly, while the field name is compared ignoring case with the
			// current culture. When nothing matches, an empty array is returned.
			List<SQLConstraintInfo> list = new List<SQLConstraintInfo>();
			ForEach(info => 
				{
					if (info.ConstraintType == constraintType
						&& string.Compare(info.FieldName, fieldName, true) == 0)
					{
						list.Add(info);
					}
				});
			return list.ToArray();
		}

		/// <summary>
		/// Finds all constraints with specified name
		/// </summary>
		/// <param name="constaintName">constraint name</param>
		/// <returns>List of found constraints sorted by ordinals</returns>
		public List<SQLConstraintInfo> Find(string constaintName)
		{
			// Names are compared case-sensitively. Unlike the other Find overloads, this returns
			// null rather than an empty list when nothing matches. Matches come back in ascending
			// Ordinal order, for example ordinals 2, 1 become 1, 2.
			List<SQLConstraintInfo> list = new List<SQLConstraintInfo>();
			ForEach(info =>
				{
					if (info.ConstraintName == constaintName)
					{
						list.Add(info);
					}
				});
			if (list.Count == 0)
			{
				return null;
			}
			list.Sort(delegate(SQLConstraintInfo info1, SQLConstraintInfo info2)
				{
					return info1.Ordinal - info2.Ordinal;
				});

			return list;
		}

		/// <summary>
		/// Finds all constraints with specified type
		/// </summary>
		/// <param name="constraintType">constraint type</param>
		/// <returns>Array of found constraints</returns>
		public SQLConstraintInfo[] Find(SQLConstraintInfo.ContraintTypes constraintType)
		{
			// Returns every entry of the given type in list order, or an empty array.
			List<SQLConstraintInfo> list = new List<SQLConstraintInfo>();
			ForEach(info => 
				{
					if (info.ConstraintType == constraintType)
					{
						list.Add(info);
					}
				});
			return list.ToArray();
		}

		/// <summary>
		/// Remove all constraints with specified name
		/// </summary>
		/// <param name="constraintName"></param>
		public void Remove(string constraintName)
		{
			// FindIndex restarts from the front after each removal, so every entry with the name
			// is removed, including duplicates. When there is none, the loop exits at once.
			int ii = 0;
			while ((ii = FindIndex(info => { return info.ConstraintName == constraintName; })) >= 0)
			{
				RemoveAt(ii);
			}
		}
	}

	/// <summary>
	/// List of type maps
	/// </summary>
	public class SQLTypeMapCollection : List<SQLTypeMap>
	{

		/// <summary>
		/// Insert in the top of the list
		/// </summary>
		/// <param name="typeMap">Map</param>
		public void InsertHigh(SQLTypeMap typeMap)
		{
			// Maps are checked in list order and the first suitable one wins, so inserting at
			// index 0 gives this map precedence over all existing ones.
			Insert(0, typeMap);
		}

		/// <summary>
		/// Finds the map for specified field
		/// </summary>
		/// <param name="field">Field value attribute in cache</param>
		/// <param name="fMustFind">Must find</param>
		/// <returns>Found type map</returns>
		public SQLTypeMap FindMap(FieldValueAttribute field, bool fMustFind)
		{
			// Returns the first map that accepts the field. With none, it throws MetadataException
			// carrying the attribute's runtime type when fMustFind is true, and returns null
			// otherwise.
			foreach (SQLTypeMap map in this)
			{
				if (map.IsSuitableFor(field))
					return map;
			}
			if (fMustFind)
			{
				throw new MetadataException(Base.DataProviders.Provider_errors2.errTypeMap, field.GetType());
			}
			return null;
		}

		/// <summary>
		/// Finds a map that matches lower information from database schema
		/// </summary>
		/// <param name="field">Field value attribute in cache</param>
		/// <param name="fieldInfo">Field infomation from DB</param>
		/// <returns>Found type map</returns>
		public SQLTypeMap FindMap(FieldValueAttribute field, SQLFieldInfo fieldInfo)
		{
			// Same first-match search, but each map also checks the existing column's description.
			// It never throws and returns null when nothing fits.
			foreach (SQLTypeMap map in this)
			{
				if (map.IsSuitableFor(field, fieldInfo))
					return map;
			}
			return null;
		}


	}

	/// <summary>
	/// Sql type map for types that need length in DDL
	/// </summary>
	public class SQLTypeMapWithLength : SQLTypeMap
	{
		private int maxLength;

		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="dbTypeName">Type name</param>
		/// <param name="persistType">Attribute type</param>
		/// <param name="dbType">Parameter type</param>
		/// <param name="maxLength">maximum allowed length</param>
		public SQLTypeMapWithLength(string dbTypeName, Type persistType, DbType dbType, int maxLength)
			: base(dbTypeName, persistType, dbType)
		{
			this.maxLength = maxLength;
			DefaultValue = "''";
		}

		/// <summary>
		/// Maximum allowed field length
		/// </summary>
		public int MaxLength
		{
			get { return maxLength; }
		}

		/// <summary>
		/// Checks whether it is suitable for field
		/// </summary>
		/// <param name="field">Attribute</param>
		/// <returns>True if suitable</returns>
		public override bool IsSuitableFor(FieldValueAttribute field)
		{
			// A length of 0, from a field that is neither a string nor a binary attribute or that
			// has no length, or a length over MaxLength, rejects this map so a later one in the
			// collection can match. For example, with MaxLength 4000, a 5000-character string is
			// rejected.
			int len = GetLength(field);

			if (len == 0 || len > MaxLength)
			{
				return false;
			}

			return base.IsSuitableFor(field);
		}

		/// <summary>
		/// Gets length
		/// </summary>
		/// <param name="field">Field value attribute</param>
		/// <returns>Max Length</returns>
		static int GetLength(FieldValueAttribute field)
		{
			// Only string and binary attributes carry a length, and every other attribute type
			// yields 0.
			int length = 0;
			if (field is StringValueAttribute)
			{
				length = ((StringValueAttribute)field).Length;
			}
			if (field is BinaryValueAttribute)
			{
				length = ((BinaryValueAttribute)field).Length;
			}
			return length;
		}

		/// <summary>
		/// Gets DDL definition
		/// </summary>
		/// <param name="field">Field value attribute</param>
		/// <returns></returns>
		public override string FieldDefinition(FieldValueAttribute field)
		{
			// Appends the field's length in parentheses to the base definition, for example "(50)"
			// for a length of 50.
			return base.FieldDefinition(field) + "(" + GetLength(field).ToString() + ")";
		}

		/// <summary>
		/// Checks whether it is suitable for field
		/// </summary>
		/// <param name="field">Attribute</param>
		/// <param name="fieldInfo">DB information</param>
		/// <returns>True if suitable</returns>
		public override bool IsSuitableFor(FieldValueAttribute field, SQLFieldInfo fieldInfo)
		{
			// The existing column must be at least as long as the field needs. For example, a
			// 100-character column accepts a 50-character field, while a 30-character column
			// rejects it.
			int length = GetLength(field);
			if (fieldInfo.Length < length)
			{
				return false;
			}
			return base.IsSuitableFor(field, fieldInfo);
		}
	}

	/// <summary>
	/// Type map for DECIMAL
	/// </summary>
	public class SQLTypeMapForDecimal : SQLTypeMap
	{
		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="dbTypeName">Type name</param>
		/// <param name="persistType">Attribute type</param>
		/// <param name="dbType">Parameter type</param>
		public SQLTypeMapForDecimal(string dbTypeName, Type persistType, DbType dbType)
			: base(dbTypeName, persistType, dbType)
		{
		}

		/// <summary>
		/// Checks whether it is suitable for field
		/// </summary>
		/// <param name="field">Attribute</param>
		/// <returns>True if suitable</returns>
		public override bool IsSuitableFor(FieldValueAttribute field)
		{
			// Only decimal attributes qualify, because FieldDefinition reads their precision and
			// scale.
			if (!(field is DecimalValueAttribute))
			{
				return false;
			}
			return base.IsSuitableFor(field);
		}
		/// <summary>
		/// Gets DDL definition
		/// </summary>
		/// <param name="field">Field value attribute</param>
		/// <returns></returns>
		public override string FieldDefinition(FieldValueAttribute field)
		{
			// Appends precision and scale to the base definition, for example "(18,4)".
			DecimalValueAttribute attr = (DecimalValueAttribute)field;
			return base.FieldDefinition(field) + "(" + attr.Precision.ToString() + "," + attr.Scale.ToString() + ")";
		}

		/// <summary>
		/// Checks whether it is suitable for field
		/// </summary>
		/// <param name="field">Attribute</param>
		/// <param name="fieldInfo">DB information</param>
		/// <returns>True if suitable</returns>
		public override bool IsSuitableFor(FieldValueAttribute field, SQLFieldInfo fieldInfo)
		{
			// Only decimal attributes qualify for an existing-column check.
			if (!(field is DecimalValueAttribute))
			{
				return false;
			}
			DecimalValueAttribute attr = (DecimalValueAttribute)field;
			// The existing column must have at least the field's precision and at least its scale.
			// For example, a column of (18,2) rejects a field of (18,4) because of its scale.
			if (fieldInfo.Precision < attr.Precision || fieldInfo.Scale < attr.Scale)
			{
				return false;
			}
			return base.IsSuitableFor(field, fieldInfo);
		}
	}
	
}
