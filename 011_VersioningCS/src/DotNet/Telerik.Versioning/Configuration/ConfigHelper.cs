/*
 * Reads the "telerik/versioning" section from the application configuration once, into a static
 * field, and exposes it as a typed section holding a default provider name and a collection of
 * provider settings.
 */
using System.Configuration;

using System.Web.UI;
using System.Web.UI.WebControls;


using Telerik.Versioning;
using Telerik.Versioning.Configuration;
using Telerik.Versioning.Providers;

namespace Telerik.Versioning.Configuration
{
    public class ConfigHelper
    {
        /// <summary>
        /// Runs once on first use of the type; yields null if the section is missing, and fails
        /// type initialization if the section has another type.
        /// </summary>
        private static SectionHandler handler = (SectionHandler)ConfigurationManager.GetSection("telerik/versioning");

        public static SectionHandler Handler
        {
            get
            {
                return handler;
            }
        }

        public ConfigHelper() {
        }

    }

    // versioning section handler
    public class SectionHandler : ConfigurationSection
    {
        public SectionHandler()
        {
        }

        [StringValidator()]
        [ConfigurationProperty("defaultProvider")]
        public string DefaultProvider
        {
            get { return (string)this["defaultProvider"]; }
            set { this["defaultProvider"] = value; }
        }

        [ConfigurationProperty("providers")]
        public ProviderSettingsCollection Providers
        {
            // Has no setter, so entries come only from the providers element in configuration.
            get { return (ProviderSettingsCollection)this["providers"]; }
        }
    }
}
