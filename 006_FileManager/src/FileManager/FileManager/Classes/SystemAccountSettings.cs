namespace Telerik.FileManager

{
	using System.Configuration;

	/// <summary>
	/// Represents a service account impersonation settings.
	/// </summary>
	public sealed class SystemAccountSettings : ConfigurationElement
	{
		#region Properties

		/// <summary>
		/// Gets or sets the system account.
		/// </summary>
		/// <value>The system account.</value>
		[ConfigurationProperty("systemAccount", IsRequired = true)]
		public string SystemAccount
		{
			get
			{
				return (string)this["systemAccount"];
			}
			set
			{
				this["systemAccount"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the service account.
		/// </summary>
		/// <value>The name.</value>
		[ConfigurationProperty("name", IsRequired = true)]
		public string Name
		{
			get
			{
				return (string)this["name"];
			}
			set
			{
				this["name"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the domain of the service account.
		/// </summary>
		/// <value>The domain.</value>
		[ConfigurationProperty("domain", IsRequired = true)]
		public string Domain
		{
			get
			{
				return (string)this["domain"];
			}
			set
			{
				this["domain"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the password of the service account.
		/// </summary>
		/// <value>The password.</value>
		[ConfigurationProperty("password", IsRequired = true)]
		public string Password
		{
			get
			{
				return (string)this["password"];
			}
			set
			{
				this["password"] = value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="T:SystemAccountSettings"/> is active.
		/// </summary>
		/// <value><c>true</c> if active; otherwise, <c>false</c>.</value>
		[ConfigurationProperty("requireLogon", DefaultValue = true)]
		public bool RequireLogon
		{
			get
			{
				return (bool)this["requireLogon"];
			}
			set
			{
				this["requireLogon"] = value;
			}
		}

		#endregion
	}
}
