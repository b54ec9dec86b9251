namespace Telerik.Cms.Web
{
	/// <summary>
	/// Database type used by the site.
	/// </summary>
	internal enum CmsDbType
	{
		/// <summary>
		/// Not set in config.
		/// </summary>
		NotSet,
		/// <summary>
		/// Microsoft SQL Server 2005 Express Edition.
		/// </summary>
		SqlExpress,
		/// <summary>
		/// Microsoft SQL Server 2000.
		/// </summary>
		SqlServer2000,
		/// <summary>
		/// Microsoft SQL Server 2005.
		/// </summary>
		SqlServer2005,
		/// <summary>
		/// Oracle.
		/// </summary>
		Oracle,
	}
}
