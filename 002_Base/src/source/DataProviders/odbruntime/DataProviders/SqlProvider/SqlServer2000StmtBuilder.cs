using System;

namespace Norrinex.ORMapper.DataProviders
{
	/// <summary>
	/// Statement builder for SQL Server 2000: the SQL Server 2005 builder with its provider's settings.
	/// </summary>
	public class SqlServer2000StmtBuilder : SqlServer2005StmtBuilder
	{
		internal protected SqlServer2000StmtBuilder(SqlServer2000Provider provider, Connection con)
			: base(provider, con)
		{
		}
	}
}
