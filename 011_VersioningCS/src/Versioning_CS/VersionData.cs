using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Telerik.Versioning.Resources;
using Telerik.Versioning.Configuration;

namespace Telerik.Versioning
{
    public class VersionData : IVersionData
    {
        private string key;
        private Object data;

        /// <summary>
        /// Initializes a new instance of the <see cref="VersionData"/> class.
        /// </summary>
        public VersionData() {}

        /// <summary>
        /// Initializes a new instance of the <see cref="VersionData"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="data">The data.</param>
        public VersionData(string key , object data)
        {
            this.key = key;
            this.data = data;
        }
  
        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>The key.</value>
        public virtual string Key
        {
            get { return key; }
            set { key = value; }
        }
        
        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>The data.</value>
        public virtual Object Data
        {
            get { return data; }
            set { data = value; }
        }

        /// <summary>
        /// Copies this instance.
        /// </summary>
        /// <returns></returns>
        public virtual IVersionData Copy()
        {
            IVersionData data = new VersionData();

            data.Key = key;
            data.Data = this.data;

            return data;
        }
    }
}
