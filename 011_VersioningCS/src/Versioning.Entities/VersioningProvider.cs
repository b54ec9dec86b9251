using System;
using System.Collections;
using System.Configuration.Provider;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Telerik.Versioning
{
	/// <summary>
	/// A base class for versioning providers. Custom providers should implement this type.
	/// </summary>
	public abstract class VersioningProvider : ProviderBase
	{
		/// <summary>
		/// Gets the name of the versioning application. It is used to distinct various item collections.
		/// </summary>
		public abstract string Application { get; }

		/// <summary>
		/// Creates a new <see cref="IVersionItem"/> instance and returns it.
		/// </summary>
		public abstract IVersionItem CreateItem(Guid id);

		/// <summary>
		/// Creates a new <see cref="IVersionItem"/> instance, persists it and returns it.
		/// </summary>
		public abstract IVersionItem CreateItem(Guid id, IVersionData[] data);

		/// <summary>
		/// Creates a new <see cref="IVersionItem"/> instance and returns it.
		/// </summary>
		/// <param name="save">Specifies whether this method should save the item after creation. If a local transaction is used, this must be set to <b>true</b>.</param>
		public abstract IVersionItem CreateItem(Guid id, IVersionData[] data, bool save);

		/// <summary>
		/// Persists the item changes.
		/// </summary>
		public abstract void SaveItem(IVersionItem item);

		/// <summary>
		/// Rollback the item to its previous version.
		/// </summary>
		public abstract void RollbackItem(Guid id, int version);

		/// <summary>
		/// Delete the item.
		/// </summary>
		public abstract void DeleteItem(Guid id);

		/// <summary>
		/// Delete the item with the specified version.
		/// </summary>
		public abstract void DeleteItem(Guid id, int version);

		/// <summary>
		/// Delete the item version.
		/// </summary>
		public abstract void DeleteItem(IVersionItem item);

		/// <summary>
		/// Deletes the latest version of the item.
		/// </summary>
		public abstract void DeleteLastVersion(Guid id);

		/// <summary>
		/// Gets the latest version of the item.
		/// </summary>
		public abstract IVersionItem GetItem(Guid id);

		/// <summary>
		/// Gets item with the specified version.
		/// </summary>
		public abstract IVersionItem GetItem(Guid id, int version);

		/// <summary>
		/// Gets an item with incremented version number from the latest.
		/// </summary>
		public abstract IVersionItem GetNewVersion(Guid id);

		/// <summary>
		/// Gets all the items versions.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames")]
		public abstract IList GetItems(Guid id);

		/// <summary>
		/// Gets the specified number of items starting at the provided item version number.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames")]
		public abstract IList GetItems(Guid id, int version);

		/// <summary>
		/// Gets the specified number of items starting at the provided item version number.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames")]
		public abstract IList GetItems(Guid id, int from, int max, ref int count);

		/// <summary>
		/// Returns the current version of the item.
		/// </summary>
		public abstract int GetVersion(Guid id);
	}
}
