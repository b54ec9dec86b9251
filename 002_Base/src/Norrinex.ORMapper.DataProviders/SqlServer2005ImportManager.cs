/*
 * Supplies SQL Server catalog queries to ImportManager: all tables with their schema, and all
 * views with their schema and definition text, each ordered by name.
 */
using System.Data;
using System.Data.SqlClient;

namespace Norrinex.ORMapper.DataProviders
{
	internal class SqlServer2005ImportManager : ImportManager
	{
		internal SqlServer2005ImportManager(SqlServer2005Provider provider) : base(provider)
		{
		}

		protected override void FillTablesQuery(IDbCommand cmd)
		{
			cmd.CommandText = "SELECT t.name AS tableName, s.name AS schemaName, t.type " +
				" FROM   sys.tables AS t INNER JOIN" +
				" sys.schemas AS s ON t.schema_id = s.schema_id" +
				" ORDER BY t.name";
		}

		protected override string FillViewsQuery(IDbCommand cmd)
		{
			cmd.CommandText = "SELECT v.name AS viewName, s.name AS schemaName, m.definition" +
				" FROM   sys.views AS v INNER JOIN" +
				" sys.schemas AS s ON v.schema_id = s.schema_id INNER JOIN" +
                "   sys.sql_modules AS m ON m.object_id = v.object_id" +
				" ORDER BY v.name";
			// Unlike the table query, this also hands a string back to ImportManager along with
			// setting the command.
			return " as ";
		}
	}
}
