/*
 * Adapts the common SQL statement builder to PostgreSQL: it maps names, emits quotes and
 * parameters, reads the schema from information_schema and pg_catalog, and writes PostgreSQL DDL
 * and query endings. While EmitCondition emits one condition, conditionColumn holds the compared
 * column, and EmitParameter and EmitText read it to cast parameters and to turn LIKE into ILIKE.
 * EmitCondition clears the field on each of its exits, so text emitted outside a condition is left
 * as it is. The schema queries all go through CatalogCommand with the schema that SchemaOf
 * resolves, and that falls back to "public".
 */
using System;
using System.Collections.Generic;
using System.Data;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Base.Special;

namespace Norrinex.ORMapper.DataProviders
{
	/// <summary>
	/// Statement builder for PostgreSQL, used by SQLCommonProvider.
	/// Names are mapped to lower case (so that the unquoted names of ORDER BY clauses and view
	/// bodies match them) and cut to 63 characters; identifiers are quoted with the provider's
	/// QuoteFormat, parameters named with its ParamNameFormat. There are no stored procedures:
	/// declared queries run as the SELECT the builder generates.
	/// </summary>
	public class PostgreSqlStmtBuilder : SQLBlockBuilder
	{
		/// <summary>
		/// Longest name the builder emits; MapName passes every name through ShortenName with this
		/// limit.
		/// </summary>
		private const int MaxNameLength = 63;

		/// <summary>
		/// Lists tables and views of one schema; GetTablesOfType separates them by table_type.
		/// </summary>
		private const string TableQuery =
			"SELECT table_schema, table_name, table_type FROM information_schema.tables WHERE table_schema = @s";

		private const string ColumnsQuery =
			"SELECT column_name, udt_name, character_maximum_length, numeric_precision, numeric_scale " +
			"FROM information_schema.columns WHERE table_schema = @s AND table_name = @n";

		/// <summary>
		/// One row per index column, ordered by position through WITH ORDINALITY, so a two-column
		/// index yields ordinals 1 and 2.
		/// </summary>
		private const string IndexQuery =
			"SELECT i.relname, a.attname, k.ord, ix.indisunique, ix.indisprimary " +
			"FROM pg_index ix JOIN pg_class t ON t.oid = ix.indrelid " +
			"JOIN pg_namespace ns ON ns.oid = t.relnamespace JOIN pg_class i ON i.oid = ix.indexrelid " +
			"CROSS JOIN LATERAL unnest(ix.indkey::int2[]) WITH ORDINALITY AS k(attnum, ord) " +
			"JOIN pg_attribute a ON a.attrelid = t.oid AND a.attnum = k.attnum " +
			"WHERE ns.nspname = @s AND t.relname = @n ORDER BY i.relname, k.ord";

		/// <summary>
		/// One row per foreign key column; confdeltype is PostgreSQL's ON DELETE action code, of
		/// which only 'c' (cascade) is told apart.
		/// </summary>
		private const string ForeignKeyQuery =
			"SELECT c.conname, a.attname, k.ord, c.confdeltype, rn.nspname, rt.relname " +
			"FROM pg_constraint c JOIN pg_class t ON t.oid = c.conrelid " +
			"JOIN pg_namespace ns ON ns.oid = t.relnamespace JOIN pg_class rt ON rt.oid = c.confrelid " +
			"JOIN pg_namespace rn ON rn.oid = rt.relnamespace " +
			"CROSS JOIN LATERAL unnest(c.conkey) WITH ORDINALITY AS k(attnum, ord) " +
			"JOIN pg_attribute a ON a.attrelid = t.oid AND a.attnum = k.attnum " +
			"WHERE c.contype = 'f' AND ns.nspname = @s AND t.relname = @n ORDER BY c.conname, k.ord";

		private string quoteBegin;
		private string quoteEnd;
		private string paramNameFormat;
		// The column the condition being emitted compares; its parameters are cast to the column's type
		private FieldValueAttribute conditionColumn;

		public PostgreSqlStmtBuilder(SQLCommonProvider provider, Connection con)
			: base(provider, con)
		{
			// QuoteFormat must contain {0}. For a format of "\"{0}\"", quoteBegin and quoteEnd are
			// each a double quote, while the default "{0}" gives two empty strings and so no
			// quoting.
			string quote = provider.QuoteFormat != null ? provider.QuoteFormat : "{0}";
			int pos = quote.IndexOf("{0}");
			quoteBegin = quote.Substring(0, pos);
			quoteEnd = quote.Substring(pos + 3);
			// The default format turns the parameter userid into @userid.
			paramNameFormat = provider.ParamNameFormat != null ? provider.ParamNameFormat : "@{0}";
		}

		/// <summary>
		/// The PostgreSQL types of the persisted values. The names are the catalog's udt_name, so that
		/// a column found in the database matches its map and an upgrade leaves it alone.
		/// </summary>
		public static void FillTypeMap(SQLTypeMapCollection typeMaps)
		{
			List<SQLTypeMap> maps = new List<SQLTypeMap>();
			// varchar carries a maximum length; the other maps do not.
			maps.Add(new SQLTypeMapWithLength("varchar", typeof(string), DbType.String, 10485760));
			SQLTypeMap map = new SQLTypeMap("text", typeof(string), DbType.String);
			map.DefaultValue = "''";
			maps.Add(map);
			map = new SQLTypeMap("bool", typeof(bool), DbType.Boolean);
			map.DefaultValue = "false";
			maps.Add(map);
			maps.Add(new SQLTypeMap("int2", typeof(short), DbType.Int16));
			maps.Add(new SQLTypeMap("int4", typeof(int), DbType.Int32));
			maps.Add(new SQLTypeMap("int8", typeof(long), DbType.Int64));
			maps.Add(new SQLTypeMap("float8", typeof(double), DbType.Double));
			maps.Add(new SQLTypeMapForDecimal("numeric", typeof(decimal), DbType.Decimal));
			map = new SQLTypeMap("timestamp", typeof(DateTime), DbType.DateTime);
			map.DefaultValue = "now()";
			maps.Add(map);
			map = new SQLTypeMap("uuid", typeof(Guid), DbType.Guid);
			map.DefaultValue = "'00000000-0000-0000-0000-000000000000'";
			maps.Add(map);
			map = new SQLTypeMap("bytea", typeof(byte[]), DbType.Binary);
			map.DefaultValue = "''";
			maps.Add(map);
			// XmlReader values share the text column type with strings.
			map = new SQLTypeMap("text", typeof(System.Xml.XmlReader), DbType.String);
			map.DefaultValue = "''";
			maps.Add(map);
			// The PostgreSQL maps go in front of any maps the collection already holds.
			typeMaps.InsertRange(0, maps);
		}

		#region Names

		protected override string MapName(string name, NameTypes nameType)
		{
			name = base.MapName(name, nameType);
			// Parameter names keep their case; every other name is lower-cased, so UserName
			// becomes username, which also matches PostgreSQL's folding of the unquoted names in
			// ORDER BY clauses and view bodies.
			if (nameType != NameTypes.ParamName && nameType != NameTypes.ParamNameForOriginal)
				name = name.ToLowerInvariant();
			return ShortenName(name, MaxNameLength);
		}

		protected override string GetDefaultSchema()
		{
			return "public";
		}

		protected override void EmitBeginQuote()
		{
			EmitText(quoteBegin);
		}

		protected override void EmitEndQuote()
		{
			EmitText(quoteEnd);
		}

		protected override void EmitParamName(FieldValueAttribute field, StmtContext context, bool oldValue)
		{
			EmitParameter(MapName(field.EffectiveFieldName, oldValue ? NameTypes.ParamNameForOriginal : NameTypes.ParamName));
		}

		protected override void EmitDynamicParamName(string paramName, OdbClassManager.OdbQueryInfo dbqueryInfo)
		{
			EmitParameter(paramName);
		}

		/// <summary>
		/// Every parameter, static or dynamic, passes through here, so the cast applies to both
		/// kinds inside a condition.
		/// </summary>
		private void EmitParameter(string name)
		{
			if (conditionColumn == null)
			{
				EmitText(String.Format(paramNameFormat, name));
				return;
			}
			// PostgreSQL compares only equal types: a query parameter declared int against a bool column
			SQLTypeMap stm = CurrentConnection.Provider.TypeMaps.FindMap(conditionColumn, true);
			// Inside a condition the parameter @active becomes CAST(@active AS <definition>), with
			// the definition taken from the compared column's type map.
			EmitText("CAST(" + String.Format(paramNameFormat, name) + " AS " + stm.FieldDefinition(conditionColumn) + ")");
		}

		protected override void EmitCondition(QueryConditionAttribute condition, FieldValueAttribute field,
			OdbClassManager.OdbQueryInfo dbqueryInfo, DataRow queryData, int parCount)
		{
			// Set before any text of the condition is emitted, so that the base method's LIKE and
			// parameter output are rewritten.
			conditionColumn = condition.ConditionFieldInfo(dbqueryInfo.ClassInfo);
			// The IS NULL form is used only for a mandatory EQ condition whose saved parameter
			// value is DBNull; optional conditions and other operators go to the base method.
			if (field != null && !(field is NullValueAttribute) && queryData != null && !condition.Optional && condition.Condition == QueryCondition.EQ &&
				queryData[field.EffectiveFieldName] == DBNull.Value)
			{
				// an empty link (Guid.Empty) is stored as NULL: "= NULL" would find nothing
				OdbClassManager.OdbClassInfo info = condition.TargetClass(dbqueryInfo.ClassInfo);
				EmitTableName(info.DeclaringClass(conditionColumn));
				EmitText(".");
				EmitFieldName(conditionColumn, info);
				EmitText(" IS NULL ");
				// Cleared on this path as well, because the finally below does not cover it.
				conditionColumn = null;
				return;
			}
			try
			{
				base.EmitCondition(condition, field, dbqueryInfo, queryData, parCount);
			}
			finally
			{
				// Cleared even when the base method throws, so a failed condition does not leave
				// casts or ILIKE on later text.
				conditionColumn = null;
			}
		}

		protected override void EmitText(string textToAppend)
		{
			// a condition's LIKE compares without case, as SQL Server's usual collation does
			base.EmitText(conditionColumn != null && textToAppend == " LIKE " ? " ILIKE " : textToAppend);
		}

		#endregion

		#region Schema discovery

		private IDbCommand CatalogCommand(string sql, string schema, string name)
		{
			IDbCommand cmd = CurrentConnection.CreateCommand();
			cmd.CommandText = sql;
			AddParameter(cmd, "s", schema);
			// The table query takes no name, so only @s is bound for it.
			if (name != null)
				AddParameter(cmd, "n", name);
			return cmd;
		}

		private static void AddParameter(IDbCommand cmd, string name, string value)
		{
			IDbDataParameter p = cmd.CreateParameter();
			p.ParameterName = name;
			p.DbType = DbType.String;
			p.Value = value;
			cmd.Parameters.Add(p);
		}

		private List<ObjectName> GetTablesOfType(bool fViews)
		{
			List<ObjectName> list = new List<ObjectName>();
			using (IDbCommand cmd = CatalogCommand(TableQuery, SchemaOf(null), null))
			using (IDataReader rd = cmd.ExecuteReader())
			{
				while (rd.Read())
				{
					// Views have table_type VIEW, and every other type counts as a table; the
					// returned names are "schema.name".
					if ((rd.GetString(2) == "VIEW") == fViews)
						list.Add(new ObjectName(rd.GetString(0) + "." + rd.GetString(1), NameTypes.Table, this));
				}
			}
			return list;
		}

		private string SchemaOf(ObjectName name)
		{
			if (name != null && name.SchemaName != null)
				return name.SchemaName;
			string schema = CurrentConnection.Provider.SchemaName;
			// A configured schema name is mapped like any other name, so it is lower-cased as
			// well.
			return schema != null ? MapName(schema, NameTypes.Schema) : GetDefaultSchema();
		}

		public override List<ObjectName> GetTables()
		{
			return GetTablesOfType(false);
		}

		public override List<ObjectName> GetViews()
		{
			return GetTablesOfType(true);
		}

		protected override bool HasTable(ObjectName objectName)
		{
			foreach (ObjectName table in GetTablesOfType(false))
			{
				// A name without a schema is compared against the default schema; each call reads
				// the whole table list again.
				if (table.Name == objectName.Name && table.SchemaName == SchemaOf(objectName))
					return true;
			}
			return false;
		}

		public override List<SQLFieldInfo> GetFields(ObjectName tableName)
		{
			List<SQLFieldInfo> list = new List<SQLFieldInfo>();
			using (IDbCommand cmd = CatalogCommand(ColumnsQuery, SchemaOf(tableName), tableName.Name))
			using (IDataReader rd = cmd.ExecuteReader())
			{
				while (rd.Read())
				{
					SQLFieldInfo info = new SQLFieldInfo(rd.GetString(0), rd.GetString(1));
					// Length, precision and scale are NULL for types that lack them, and they are
					// then left unset.
					if (!rd.IsDBNull(2))
						info.Length = Convert.ToInt32(rd.GetValue(2));
					if (!rd.IsDBNull(3))
						info.Precision = Convert.ToInt32(rd.GetValue(3));
					if (!rd.IsDBNull(4))
						info.Scale = Convert.ToInt32(rd.GetValue(4));
					list.Add(info);
				}
			}
			return list;
		}

		protected override SQLFieldInfo HasField(OdbClassManager.OdbClassInfo dbClassInfo, FieldValueAttribute fva)
		{
			string column = MapName(fva.EffectiveFieldName, NameTypes.Column);
			foreach (SQLFieldInfo info in GetFields(GetTableName(dbClassInfo)))
			{
				// The model name is mapped first, so UserName is found as the catalog column
				// username.
				if (info.FieldName == column)
				{
					// The found column is tied to the model field before it is returned; null
					// means the column has to be added.
					info.FieldInfo = fva;
					return info;
				}
			}
			return null;
		}

		protected override string HasView(ObjectName viewName)
		{
			using (IDbCommand cmd = CatalogCommand("SELECT definition FROM pg_views WHERE schemaname = @s AND viewname = @n",
				SchemaOf(viewName), viewName.Name))
			{
				object body = cmd.ExecuteScalar();
				// No matching row gives null from ExecuteScalar, and a DBNull also becomes null
				// through the as cast, so null means the view is missing.
				return body as string;
			}
		}

		protected override string HasProcedure(ObjectName procedureName)
		{
			// No stored procedures are ever reported.
			return null;
		}

		protected override SQLConstraints HasConstraints(ObjectName tableName)
		{
			SQLConstraints constraints = new SQLConstraints();
			using (IDbCommand cmd = CatalogCommand(IndexQuery, SchemaOf(tableName), tableName.Name))
			using (IDataReader rd = cmd.ExecuteReader())
			{
				while (rd.Read())
				{
					SQLConstraintInfo info = new SQLConstraintInfo();
					info.ConstraintName = rd.GetString(0);
					info.FieldName = rd.GetString(1);
					info.Ordinal = Convert.ToInt32(rd.GetValue(2));
					info.ConstraintType = SQLConstraintInfo.ContraintTypes.Index;
					if (rd.GetBoolean(3))
						info.ConstraintType = SQLConstraintInfo.ContraintTypes.UniqueIndex;
					// Checked after the unique flag: a primary key index is also unique, and the
					// stronger type wins.
					if (rd.GetBoolean(4))
						info.ConstraintType = SQLConstraintInfo.ContraintTypes.PrimaryKey;
					constraints.Add(info);
				}
			}
			using (IDbCommand cmd = CatalogCommand(ForeignKeyQuery, SchemaOf(tableName), tableName.Name))
			using (IDataReader rd = cmd.ExecuteReader())
			{
				while (rd.Read())
				{
					SQLConstraintInfo info = new SQLConstraintInfo();
					info.ConstraintName = rd.GetString(0);
					info.FieldName = rd.GetString(1);
					info.Ordinal = Convert.ToInt32(rd.GetValue(2));
					// Any ON DELETE action other than cascade is recorded as restrict.
					info.ConstraintType = Convert.ToChar(rd.GetValue(3)) == 'c' ?
						SQLConstraintInfo.ContraintTypes.ForeignKeyCascade : SQLConstraintInfo.ContraintTypes.ForeignKeyRestrict;
					info.ReferencedTable = rd.GetString(4) + "." + rd.GetString(5);
					constraints.Add(info);
				}
			}
			return constraints;
		}

		#endregion

		#region DDL

		protected override void EmitDropConstraint(SQLConstraintInfo ci, OdbClassManager.OdbClassInfo dbClassInfo)
		{
			// Primary and foreign keys are table constraints and go to the base statement.
			if (ci.ConstraintType != SQLConstraintInfo.ContraintTypes.Index && ci.ConstraintType != SQLConstraintInfo.ContraintTypes.UniqueIndex)
			{
				base.EmitDropConstraint(ci, dbClassInfo);
				return;
			}
			// Index names belong to the schema, not to the table
			NewStatement();
			EmitText("DROP INDEX ");
			EmitObjectName(new ObjectName(ci.ConstraintName, NameTypes.Index, this));
			EndStatement();
		}

		protected override void EmitAlterField(FieldValueAttribute fva, OdbClassManager.OdbClassInfo dbClassInfo)
		{
			SQLTypeMap stm = CurrentConnection.Provider.TypeMaps.FindMap(fva, true);
			NewStatement();
			EmitText("ALTER TABLE ");
			EmitTableName(dbClassInfo);
			EmitText(" ALTER COLUMN ");
			EmitFieldName(fva, dbClassInfo);
			// Produces ALTER TABLE t ALTER COLUMN c TYPE def USING c::def, with an explicit USING
			// cast so that the column's values are converted to the new type.
			EmitText(" TYPE " + stm.FieldDefinition(fva) + " USING ");
			EmitFieldName(fva, dbClassInfo);
			EmitText("::" + stm.FieldDefinition(fva));
			EndStatement();
		}

		protected override void EmitAlterView(OdbClassManager.OdbClassInfo dbClassInfo, string viewDefinition)
		{
			// The stored body of a view never equals its source text: drop and create it anew
			EmitDropView(dbClassInfo);
			EmitCreateView(dbClassInfo, viewDefinition);
		}

		protected override void EmitDropView(OdbClassManager.OdbClassInfo dbClassInfo)
		{
			NewStatement();
			// IF EXISTS lets EmitAlterView drop a view that is not there yet without failing.
			EmitText("DROP VIEW IF EXISTS ");
			EmitViewName(dbClassInfo);
			EndStatement();
		}

		#endregion

		#region Statements

		protected override void EmitEndQuery(StmtContext context, DataRow queryData, int maxRows, string groupName)
		{
			// The provider skips $fromElement rows of the result before it takes maxRows
			if (maxRows > 0)
			{
				int from = 0;
				if (queryData != null && queryData.Table.Columns.Contains("$fromElement"))
					from = (int)queryData["$fromElement"];
				// With maxRows 20 and $fromElement 40 this emits LIMIT 60, and skipping 40 rows
				// then leaves 20. With maxRows 0 no LIMIT is emitted.
				EmitText(" LIMIT " + (maxRows + from).ToString());
			}
		}

		protected override void EmitFormulaDatetime(StmtContext context)
		{
			EmitText("now()");
		}

		protected override void EmitFormulaVersion(StmtContext context)
		{
			EmitText(CurrentVersion.ToString());
		}

		protected override void EmitFormulaUser(StmtContext context)
		{
			if (threadUser)
			{
				// With a thread user the base formula is used; otherwise the database session's
				// current_user.
				base.EmitFormulaUser(context);
				return;
			}
			EmitText("current_user");
		}

		protected override void EmitCommandDelimiter()
		{
			EmitText(";\n");
		}

		#endregion
	}
}
