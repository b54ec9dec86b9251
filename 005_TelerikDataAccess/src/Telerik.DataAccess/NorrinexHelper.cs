using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.DataProviders;

namespace Telerik.DataAccess
{
	/// <summary>
	/// Connects the data providers of the site to the mapper: one open mapper provider per
	/// connection string of &lt;connectionStrings&gt;, whose providerName names the ADO.NET factory.
	/// </summary>
	public static class NorrinexHelper
	{
		private static Dictionary<string, OdbDataProvider> connections = new Dictionary<string, OdbDataProvider>();

		public static OdbDataProvider SetConnection(string connectionStringName)
		{
			return SetConnection(connectionStringName, null);
		}

		/// <summary>
		/// Returns the mapper provider of the connection string, opening it the first time. It is
		/// registered under the connection string's name and as the default provider "" that the
		/// persistent classes without a named data source use.
		/// </summary>
		/// <param name="connectionStringName">Name of the connection string</param>
		/// <param name="name">Name of the calling provider</param>
		public static OdbDataProvider SetConnection(string connectionStringName, string name)
		{
			lock (connections)
			{
				OdbDataProvider provider;
				if (connections.TryGetValue(connectionStringName, out provider))
					return provider;

				ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[connectionStringName];
				if (settings == null)
					throw new ConfigurationErrorsException(String.Format("The connection string {0} of the provider {1} is missing.", connectionStringName, name));
				SQLCommonProvider sql = new SQLCommonProvider(connectionStringName);
				sql.FactoryName = settings.ProviderName;
				sql.QuoteFormat = "\"{0}\"";
				sql.Open(DbProviderFactories.GetFactory(settings.ProviderName), settings.ConnectionString);
				OdbDataProvider.SetProvider("", sql);
				connections.Add(connectionStringName, sql);
				return sql;
			}
		}
	}
}
