/*
 * Builds a tree of database tables and views for import, and turns a chosen leaf into declaration
 * text. FillRoot stores the root, then runs FillTables and FillViews. Each of these lets the
 * derived class fill a command, reads one row per object and wraps each object in a leaf tagged
 * with an ImportTable or ImportView. It adds a group node to the root only when rows came back.
 * GetLines later asks the leaf's tag for its text: a subclass header, then one line per column
 * from a schema-only query, then a closing brace.
 */
using System;
using System.Data;
using System.Text;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Collection;




namespace Norrinex.ORMapper.DataProviders
{
	public abstract class ImportManager
	{
		private SQLDataProvider provider;
		/// <summary>
		/// Set by FillRoot and used by FillTables and FillViews as the parent for their group
		/// nodes.
		/// </summary>
		private ImportDBObject root;

		/// <summary>
		/// Sets the provider
		/// </summary>
		public ImportManager(SQLDataProvider provider) 
		{
			this.provider = provider;
		}

		/// <summary>
		/// Fills root with Tables and Views.
		/// </summary>
		public void FillRoot(ImportDBObject root) {
			// The root must be stored before the fill calls, because both add their groups to it;
			// the tables group always comes before the views group.
			this.root = root;
			FillTables();
			FillViews();
		}

		/// <summary>
		/// Fill database-specific Tables
		/// </summary>
		/// <remarks>Assume that field order is ObjectName, SchemaName</remarks>
		protected abstract void FillTablesQuery(IDbCommand cmd);
		/// <summary>
		/// Fill database-specific Views
		/// </summary>
		/// <returns>Text after which the view body starts in the definition, or null.</returns>
		/// <remarks>Assume that field order is ObjectName, SchemaName, ObjectDefinition.</remarks>
		protected abstract string FillViewsQuery(IDbCommand cmd);

		/// <summary>
		/// Returns code for a specified leaf
		/// </summary>
		public string[] GetLines(ImportDBObject leaf) {
			// A leaf whose tag is not an import item yields a single comment line naming the tag's
			// type.
			if (leaf.Tag is ImportItem) {
				return ((ImportItem)leaf.Tag).GetLines().Split('\n');
			}
			return new string[] { "// Unknown leaf type " + leaf.Tag.GetType().FullName };
		}


		private void FillTables()
		{
			// This is a non-leaf group node; it joins the root only if the query returned at least
			// one row.
			ImportDBObject dball = new ImportDBObject("Schema tables", false);
			Connection cn = null;
			IDataReader drd = null;
			int count = 0;
			try {
				cn = provider.GetConnection();
				IDbCommand prd = cn.CreateCommand();
				FillTablesQuery(prd);

				drd = prd.ExecuteReader();

				while (drd.Read())
				{
					count++;
					// Column 0 is the object name and column 1 is the schema, which may be DB
					// null.
					ImportDBObject dbobj = new ImportDBObject(drd.GetString(0), true);
					String schemaName = null;
					if (!drd.IsDBNull(1)) {
						schemaName = drd.GetString(1);
					}

					// With schema "dbo" and table "Orders", the queried name becomes "dbo.Orders"
					// while the generated class is still named "Orders".
					if (schemaName != null)
						dbobj.Tag = new ImportTable(drd.GetString(0), schemaName + "." + drd.GetString(0), this.provider);
					else
						dbobj.Tag = new ImportTable(drd.GetString(0), drd.GetString(0), this.provider);

					dball.Childrens.Add(dbobj);
				}
				cn.Commit();
			} finally {
				if (drd != null) 
					drd.Dispose();
				provider.ReleaseConnection(cn);
			}
			if (count > 0)
				root.Childrens.Add(dball);

		}

		private void FillViews()
		{
			ImportDBObject dball = new ImportDBObject("Schema views", false);
			Connection cn = null;
			IDataReader drd = null;
			Map<string, ImportView> views = new Map<string, ImportView>();
			int count = 0;
			try {
				cn = provider.GetConnection();
				IDbCommand prd = cn.CreateCommand();
				string bodyStart = FillViewsQuery(prd);

				drd = prd.ExecuteReader();

				while (drd.Read())
				{
					count++;
					string viewName = drd.GetString(0);
					ImportDBObject dbobj = new ImportDBObject(viewName, true);
					string definition = drd.GetString(2);
					if (bodyStart != null) {
						// The search runs on the lowercased definition, and the text is cut just
						// after the match. For example, " as " in "CREATE VIEW V AS SELECT 1" is
						// found at 13, which leaves "SELECT 1". A match at position 0 leaves the
						// definition unchanged.
						int pos = definition.ToLower().IndexOf(bodyStart);
						if (pos > 0)
							definition = definition.Substring(pos + bodyStart.Length);
					}

					// A view name seen before adds no new leaf; that row's definition goes to the
					// existing view instead.
					if (views.Lookup(viewName) != null) {
						views.Lookup(viewName).AppendDefinition(definition);
					} else {
						String schemaName = null;
						if (!drd.IsDBNull(1)) {
							schemaName = drd.GetString(1);
						}

						ImportView view = null;
						if (schemaName != null)
							view = new ImportView(viewName, definition, schemaName + "." + viewName, this.provider);
						else
							view = new ImportView(viewName, definition, viewName, this.provider);

						// The map is keyed by the bare view name, so views with the same name in
						// different schemas share one entry.
						views.SetAt(viewName, view);
						dbobj.Tag = view;
						dball.Childrens.Add(dbobj);
					}
				}
				cn.Commit();
			} finally {
				if (drd != null) 
					drd.Dispose();
				provider.ReleaseConnection(cn);
			}
			if (count > 0)
				root.Childrens.Add(dball);

		}

		class ImportView : ImportItem
		{
			string[] viewLines;
			string viewName;
			
			internal ImportView(string viewName, string definition, string objectName, SQLDataProvider provider) : base(objectName, provider)
			{
				// Carriage returns are removed first, so both CRLF and LF definitions split into
				// the same lines.
				viewLines = definition.Replace("\r", "").Split('\n');
				
				this.viewName = viewName;
			}

			internal void AppendDefinition(string definition) {
			}

			protected override void BeginDecl() {
				cmd.AppendFormat("view {0} [ManualUpgrade=true] SQLView[", viewName);
				cmd.AppendLine();
				foreach (string line in viewLines) {
					cmd.Append("\"");
					// Each line becomes a quoted string with inner quotes backslash-escaped, so a
					// "b" becomes "a \"b\" ".
					cmd.Append(line.Replace("\"", @"\"""));
					cmd.AppendLine(" \"");
				}
				cmd.AppendLine("] {");

			}
		}

		class ImportTable : ImportItem
		{
			string className;

			internal ImportTable(string className, string objectName, SQLDataProvider provider) : base(objectName, provider) 
			{
				this.className = className;
			}

			protected override void BeginDecl()
			{
				cmd.AppendFormat("dbclass {0} [ManualUpgrade=true, NoProcedures=true] ", className);
				cmd.AppendLine("{");
			}
		}

		/// <summary>
		/// GetLines fills a fresh builder in a fixed order: the subclass header, then the column
		/// lines, then the closing brace.
		/// </summary>
		class ImportItem
		{
			internal ImportItem(string objectName, SQLDataProvider provider) 
			{
				this.provider = provider;
				this.objectName = objectName;
			}

			protected SQLDataProvider provider;
			protected StringBuilder cmd;
			protected string objectName;
			/// <summary>
			/// Counts the attributes written for the current column, so the code knows whether a
			/// bracket is open.
			/// </summary>
			int attrCount;

			internal string GetLines()
			{
				// A new builder on each call stops repeated GetLines calls from adding to earlier
				// output.
				cmd = new StringBuilder();
				BeginDecl();
				BuildBody();
				EndDecl();
				return cmd.ToString();
			}

			protected virtual void BeginDecl()
			{

			}

			protected virtual void EndDecl() 
			{
				cmd.AppendLine("}");
			}

			void BuildBody()
			{
				Connection cn = null;
				IDataReader drd = null;
				try {
					cn = provider.GetConnection();
					IDbCommand prd = cn.CreateCommand();
					using (SQLBlockBuilder builder = provider.GetSQLBuilder()) {
						prd.CommandText = builder.GetSchemaQuery(objectName);
					}
					
					// The SchemaOnly behavior returns only column metadata, which GetSchemaTable
					// exposes as one row per column.
					drd = prd.ExecuteReader(CommandBehavior.SchemaOnly);
					DataTable dt = drd.GetSchemaTable();
					DataSet ds = new DataSet();
					ds.Tables.Add(dt);
					
					foreach (DataRow row in dt.Rows)
					{
						// Resetting per column makes the first attribute open a new "[".
						attrCount = 0;
						string colname = (string)row["ColumnName"];
						bool pk = false;

						cmd.Append("    ");
						if (pk) 
							cmd.Append("primary key ");
						ParseField(row);
						// A nonzero count means a bracket was opened, so the line must close it
						// before the semicolon.
						if (attrCount > 0) {
							cmd.AppendLine("];");
						} else {
							cmd.AppendLine(";");
						}

					}
					
				} finally {
					if (drd != null)
						drd.Dispose();
					provider.ReleaseConnection(cn);
				}
			}

			void ParseField(DataRow row) {
				string name = (string)row["ColumnName"];
				int size = (int)row["ColumnSize"];
				bool nullable = (bool)row["AllowDBNull"];
				int scale = (short)row["NumericScale"];
				int precision = 0;
				// When precision is not stored as a short, it stays 0 and is left out for
				// decimals.
				if (row["NumericPrecision"] is short)
					precision = (short) row["NumericPrecision"];
				Type type = (Type) row["DataType"];

				if (type == typeof(string) || type == typeof(byte[])) {
					if (type == typeof(string))
						cmd.Append("string " + name);
					if (type == typeof(byte[]))
						cmd.Append("binary " + name);
					// The size is written without a name. A non-null 50-character column gives "
					// string Name[50, Mandatory = true];".
					if (size > 0)
						this.AddAttribute(null, size);
					if (!nullable)
						this.AddAttribute("Mandatory", true);
				} else if (type == typeof(bool) || type == typeof(short) || type == typeof(int) || type == typeof(long) || type == typeof(float) || type == typeof(double)) {
					if (type == typeof(bool))
						cmd.Append("bool ");
					if (type == typeof(short))
						cmd.Append("short ");
					if (type == typeof(int))
						cmd.Append("int ");
					if (type == typeof(long))
						cmd.Append("long ");
					// Both float and double map to double, and nullability is the only attribute
					// written.
					if (type == typeof(float) || type == typeof(double))
						cmd.Append("double ");
					cmd.Append(name);
					if (nullable)
						this.AddAttribute("Nullable", true);
				} else if (type == typeof(DateTime) || type == typeof(Guid)) {
					// Dates and GUIDs get no attributes, whatever their nullability.
					if (type == typeof(DateTime))
						cmd.Append("date ");
					if (type == typeof(Guid))
						cmd.Append("guid ");
					cmd.Append(name);
				} else if (type == typeof(decimal)) {
					cmd.Append("decimal ");
					cmd.Append(name);
					if (nullable)
						AddAttribute("Nullable", true);
					// Precision is left out when it is 0, and scale is left out when it is 255. A
					// nullable column with precision 18 and scale 2 gives "decimal Amount[Nullable
					// = true, Precision = 18, Scale = 2];".
					if (precision != 0)
						AddAttribute("Precision", precision);
					if (scale != 255)
						AddAttribute("Scale", scale);
				} else {
					// Unmapped types write a comment text in place of a field; with no attributes,
					// the line still ends with ";".
					cmd.Append("// undefined type " + type.ToString() + " for column " + name);
				}

			}

			/// <summary>
			/// The first attribute opens the bracket and later ones are separated by commas. A null
			/// name writes the bare value.
			/// </summary>
			private void AddAttribute(string name, object value)
			{
				if (attrCount == 0) {
					cmd.Append("[");
				} else {
					cmd.Append(", ");
				}
				if (name != null) {
					cmd.Append(name + " = ");
				}
				if (value is string) 
					cmd.AppendFormat("\"{0}\"", value);
				if (value is bool) 
					cmd.Append((bool)value ? "true" : "false");
				else
					cmd.Append(value.ToString());
				attrCount++;
			}

		}
	}

}
