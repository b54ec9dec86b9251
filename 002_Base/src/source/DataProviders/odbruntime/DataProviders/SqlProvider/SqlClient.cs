/*
 * Describes SQL Server 2000 to the mapper through a provider built on the 2005 provider, and
 * overrides the statement builder, the import tree and the type maps. GetImports creates an empty
 * root node and has a SqlServer2000ImportManager fill it. The import manager's overrides supply
 * catalog queries that read table and view names from sysobjects, schema names from sysusers and
 * view text from syscomments.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using NNLib = Norrinex.ORMapper.Base;

namespace Norrinex.ORMapper.DataProviders
{
	/// <summary>
	/// Data provider for SQL Server 2000.
	/// </summary>
	[SQLProviderGuid("C2648405-CE8B-4e98-8F66-0AE192A99228")]
	public class SqlServer2000Provider : SqlServer2005Provider
	{
		public SqlServer2000Provider(string name) : base(name)
		{
		}

		public override SQLBlockBuilder GetSQLBuilder()
		{
			// The builder receives this provider and a connection taken from GetConnection at the
			// time of the call.
			return new SqlServer2000StmtBuilder(this, GetConnection());
		}

		public override ImportDBObject GetImports()
		{
			ImportDBObject root = new ImportDBObject("SQL Server 2000 imports", false);
			ImportManager mgr = new SqlServer2000ImportManager(this);
			mgr.FillRoot(root);
			return root;
		}

		protected override void FillVersionSpecificTypes()
		{
			// The nvarchar and varbinary maps carry a length of 2000, while ntext and image carry
			// no length.
			TypeMaps.Add(new SQLTypeMapWithLength("nvarchar",   typeof(string),     DbType.String, 2000));
			TypeMaps.Add(new SQLTypeMap(          "ntext",	    typeof(string),     DbType.String));
			TypeMaps.Add(new SQLTypeMapWithLength("varbinary",  typeof(byte[]),     DbType.Binary, 2000));
			TypeMaps.Add(new SQLTypeMap(          "image",      typeof(byte[]),     DbType.Binary));
			// XmlReader values are mapped to ntext with DbType.String, so XML is stored as text.
			TypeMaps.Add(new SQLTypeMap(          "ntext",	    typeof(XmlReader),  DbType.String));
		}
	}



	internal class SqlServer2000ImportManager : ImportManager
	{
		internal SqlServer2000ImportManager(SqlServer2000Provider provider) : base(provider)
		{
		}

		protected override void FillTablesQuery(IDbCommand cmd)
		{
			// Type 'U' selects user tables, and joining on uid gives each table the name of its
			// owning user as its schema.
			cmd.CommandText = "SELECT sobjects.name AS tableName, susers.name AS schemaName "+
				"FROM dbo.sysobjects AS sobjects INNER JOIN dbo.sysusers AS susers ON "+
				"sobjects.uid = susers.uid WHERE (sobjects.type = 'U')";
		}

		protected override string FillViewsQuery(IDbCommand cmd)
		{
			// Type 'V' selects views; a view whose text spans several syscomments rows produces
			// one result row per row.
			cmd.CommandText = "SELECT sobjects.name AS viewName, susers.name AS schemaName, scomments.text AS definition "+
				"FROM dbo.sysobjects AS sobjects INNER JOIN dbo.sysusers AS susers ON sobjects.uid = susers.uid " +
				"INNER JOIN dbo.syscomments AS scomments ON sobjects.id = scomments.id " +
				"WHERE sobjects.type = 'V'";
			return "as";
		}
		
	}
}
