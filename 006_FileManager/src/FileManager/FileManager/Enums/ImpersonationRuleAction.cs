namespace Telerik.FileManager

{
	/// <summary>
	/// Denies or allows impersonation.
	/// </summary>
	public enum ImpersonationRuleAction
	{	
		/// <summary>
		/// No impersonation.
		/// </summary>
		Deny,

        /// <summary>
        /// Allows requests by some users to impersonate others.
        /// </summary>
		Allow
	}
}
