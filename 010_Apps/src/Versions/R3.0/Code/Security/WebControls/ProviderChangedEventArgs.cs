/*
 * Carries a provider name as an event argument, set once in the constructor and exposed read-only.
 */
using System;

namespace Telerik.Security.WebControls
{
    public class ProviderChangedEventArgs: EventArgs
    {
        private string providerName;

        public ProviderChangedEventArgs(string providerName)
        {
            this.providerName = providerName;
        }

        public string ProviderName
        {
            get { return providerName; }
        }
    }
}
