using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Web;
using Telerik.Versioning.Resources;
using Telerik.Versioning.Configuration;

namespace Telerik.Versioning
{
    public class VersionManager : ManagerBase<VersioningProvider>
    {
        private int count;
        private string filterExpression;

        /// <summary>
        /// Initializes a new instance of the <see cref="VersionManager"/> class.
        /// </summary>
        public VersionManager() {}

        /// <summary>
        /// Initializes a new instance of the <see cref="VersionManager"/> class.
        /// </summary>
        /// <param name="providerName">Name of the provider.</param>
        public VersionManager(string providerName) : base(providerName) { }
        #region properties
        
        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <value>The count.</value>
        public int Count
        {
            get { return count; }
        }

        /// <summary>
        /// Gets or sets the filter expression.
        /// </summary>
        /// <value>The filter expression.</value>
        public string FilterExpression
        {
            get { return filterExpression; }
            set { filterExpression = value; }
        }
        #endregion

        #region data manipulation
        /// <summary>
        /// Creates the item.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public IVersionItem CreateItem(Guid id)
        {
            return Provider.CreateItem(id);
        }

        /// <summary>
        /// Creates the item.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public IVersionItem CreateItem(Guid id, IVersionData[] data)
        {
            return Provider.CreateItem(id, data);
        }

        /// <summary>
        /// Creates the item.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="data">The data.</param>
        /// <param name="save">
        /// if set to <c>true</c> [save].</param>
        /// <returns></returns>
        public IVersionItem CreateItem(Guid id, IVersionData[] data, bool save)
        {
            return Provider.CreateItem(id, data, save);
        }

        /// <summary>
        /// Saves the item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void SaveItem(IVersionItem item)
        {
            Provider.SaveItem(item);
        }

        /// <summary>
        /// Rollbacks the item.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="version">The version.</param>
        public void RollbackItem(Guid id, int version)
        {
            Provider.RollbackItem(id, version);
        }

        /// <summary>
        /// Deletes the item.
        /// </summary>
        /// <param name="id">The id.</param>
        public void DeleteItem(Guid id)
        {
            Provider.DeleteItem(id);
        }

        /// <summary>
        /// Deletes the item.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="version">The version.</param>
        public void DeleteItem(Guid id, int version)
        {
            Provider.DeleteItem(id, version);
        }

        /// <summary>
        /// Deletes the item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void DeleteItem(IVersionItem item)
        {
            Provider.DeleteItem(item);
        }

        /// <summary>
        /// Deletes the last version.
        /// </summary>
        /// <param name="id">The id.</param>
        public void DeleteLastVersion(Guid id)
        {
            Provider.DeleteLastVersion(id);
        }

        /// <summary>
        /// Gets the new version.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public IVersionItem GetNewVersion(Guid id)
        {
            return Provider.GetNewVersion(id);
        }
        #endregion

        #region query
        /// <summary>
        /// Gets the item.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public IVersionItem GetItem(Guid id)
        {
            return Provider.GetItem(id);
        }

        /// <summary>
        /// Gets the item.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="version">The version.</param>
        /// <returns></returns>
        public IVersionItem GetItem(Guid id, int version)
        {
            return Provider.GetItem(id, version);
        }

        /// <summary>
        /// Gets the items.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public IList GetItems(Guid id)
        {
            return Provider.GetItems(id);
        }
        
        /// <summary>
        /// Gets the items.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="version">The version.</param>
        /// <returns></returns>
        public IList GetItems(Guid id, int version)
        {
            return Provider.GetItems(id, version);
        }
        
        /// <summary>
        /// Gets the items.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="from">The from.</param>
        /// <param name="max">The max.</param>
        /// <returns></returns>
        public IList GetItems(Guid id, int from, int max)
        {
            return Provider.GetItems(id, from, max, ref count);
        }

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public int GetVersion(Guid id)
        {
            return Provider.GetVersion(id);
        }

        /// <summary>
        /// Selects the count.
        /// </summary>
        /// <returns></returns>
        public int SelectCount()
        {
            return count;
        }

        /// <summary>
        /// Selects the count.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public int SelectCount(Guid id)
        {
            return count;
        }
        #endregion

        #region implementing ManagerBase
        
        public override string DefaultProvider
        {
            get { return ConfigHelper.Handler.DefaultProvider; }
        }

        protected override ProviderSettingsCollection ProvidersSettings
        {
            get { return ConfigHelper.Handler.Providers; }
        }

        public override string ModuleName
        {
            get { return "Versioning"; }
        }
        #endregion
    }
}
