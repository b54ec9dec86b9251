using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Configuration.Provider;
using System.ComponentModel;

using Telerik.Cms.Engine.Configuration;
using Telerik.Cms.Engine.Security;
using Telerik.Cms.Engine.Resources;
using Telerik.Security.Permissions;
using Telerik.Versioning;

namespace Telerik.Cms.Engine
{
	/// <summary>
	/// Provides as a specific access to the different content providers.
	/// </summary>
	public class ContentManager : ManagerBase<ContentProviderBase>
	{
		/// <summary>
		/// Total from the most recent GetContent call on this instance. Count and SelectCount both
		/// return it.
		/// </summary>
		private Int32 count;
		private String filterExpression;
		private VersionManager versionManger;
		/// <summary>
		/// Static caches, filled on first access and shared by every instance for the life of the
		/// app domain; they are never refreshed.
		/// </summary>
		private static IDictionary<String, ContentProviderBase> providers;
		private static Dictionary<String, ISecured> securityRoots;

		/// <summary>
		/// Initializes a new instance of the <see cref="ContentManager"/> class.
		/// </summary>
		public ContentManager()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ContentManager"/> class,
		/// with a specified provider.
		/// </summary>
		/// <param name="providerName">Name of the provider.</param>
		public ContentManager(String providerName) : base(providerName)
		{
		}
	
		/// <summary>
		/// Gets a Content counter from the last select (GetContent(int from, int max)). 
		/// </summary>
		public Int32 Count
		{
			get
			{
				return count;
			}
		}

		/// <summary>
		/// Gets or sets advanced query expression to filter the collection.
		/// </summary>
		public String FilterExpression
		{
			get
			{
				return filterExpression;
			}
			set
			{
				filterExpression = value;
			}
		}

		/// <summary>
		/// Gets the list of meta keys.
		/// </summary>
		public IDictionary<String, IMetaInfo> MetaKeys
		{
			get
			{
				return Provider.MetaKeys;
			}
		}

		/// <summary>
		/// Gets the permissions root.
		/// </summary>
		public Telerik.Cms.Engine.Security.GlobalPermissions Permissions
		{
			get
			{
				// SecurityRoots holds exactly one GlobalPermissions per provider name, so the cast
				// holds. A provider absent from Providers has no entry.
				return (Telerik.Cms.Engine.Security.GlobalPermissions)SecurityRoots[Provider.Name];
			}
		}

		/// <summary>
		/// Gets a registered source providers.
		/// </summary>
		public static IDictionary<String, ContentProviderBase> Providers
		{
			get
			{
				if (providers == null) providers = new ContentManager().GetProviders();
				return providers;
			}
		}

		/// <summary>
		/// Gets a default security root objects dictionary.
		/// </summary>
		public static Dictionary<String, ISecured> SecurityRoots
		{
			get
			{
				if (securityRoots == null)
				{
					// One GlobalPermissions root per registered provider, keyed by the provider
					// name.
					securityRoots = new Dictionary<String, ISecured>(Providers.Count);
					foreach (String key in Providers.Keys)
						securityRoots.Add(key, new Telerik.Cms.Engine.Security.GlobalPermissions(key));
				}
				return securityRoots;
			}
		}

		private VersionManager Version
		{
			get
			{
				// Created lazily, using the versioning provider named by the current content
				// provider.
				if (versionManger == null)
					versionManger = new VersionManager(Provider.VersioningProviderName);
				return versionManger;
			}
		}

		/// <summary>
		/// Sets the specified system variable.
		/// </summary>
		/// <param name="name">Variable name.</param>
		/// <param name="value">Value.</param>
		public void SetVariable(Variables name, String value)
		{
			// The enum member's name is the storage key, so renaming a Variables member orphans
			// its stored value.
			Provider.SetVariable(name.ToString(), value);
		}

		/// <summary>
		/// Retrieves the specified system variable.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <returns></returns>
		public String GetVariable(Variables name)
		{
			return Provider.GetVariable(name.ToString());
		}

		/// <summary>
		/// Gets the general purpose permissions object.
		/// </summary>
		/// <returns></returns>
		public GlobalPermission GetPermission()
		{
			return new GlobalPermission(Permissions);
		}

		/// <summary>
		/// Gets the general purpose permissions object for a specific operation.
		/// </summary>
		/// <param name="requestRights">The request rights.</param>
		/// <returns></returns>
		public GlobalPermission GetPermission(Int32 requestRights)
		{
			return new GlobalPermission(Permissions, requestRights);
		}

		/// <summary>
		/// Gets the permission to the specified content.
		/// </summary>
		/// <param name="contentOwnerId">The content owner id.</param>
		/// <returns></returns>
		public GlobalPermission GetPermission(Guid contentOwnerId)
		{
			// GetCurrentState returns null when the item has no version history, and that null is
			// passed on as the owner.
			IContent contentOwner = GetCurrentState(contentOwnerId);
			return GetPermission(contentOwner);
		}

		/// <summary>
		/// Gets the permission to the specified content for a specific operation.
		/// </summary>
		/// <param name="contentOwnerId">The content owner id.</param>
		/// <param name="requestRights">The request rights.</param>
		/// <returns></returns>
		public GlobalPermission GetPermission(Guid contentOwnerId, Int32 requestRights)
		{
			IContent contentOwner = GetCurrentState(contentOwnerId);
			return GetPermission(contentOwner, requestRights);
		}

		/// <summary>
		/// Gets the permission to the specified content.
		/// </summary>
		/// <param name="contentOwner">The content owner.</param>
		/// <returns></returns>
		public GlobalPermission GetPermission(IContent contentOwner)
		{
			return new GlobalPermission(Permissions, contentOwner);
		}

		/// <summary>
		/// Gets the permission to the specified content for a specific operation.
		/// </summary>
		/// <param name="contentOwner">The content owner.</param>
		/// <param name="requestRights">The request rights.</param>
		/// <returns></returns>
		public GlobalPermission GetPermission(IContent contentOwner, Int32 requestRights)
		{
			return new GlobalPermission(Permissions, requestRights, contentOwner);
		}

		/// <summary>
		/// Creates a new staged Content item.
		/// </summary>
		/// <param name="mimeType">MIME type (text/html).</param>
		/// <returns></returns>
		public IContent CreateContent(String mimeType)
		{
			// A first version is recorded from the new item before it is returned as staged
			// content.
			IContent cntItem = Provider.CreateContent(mimeType);
			IVersionItem item = CreateVersion(cntItem);

			return new StagedContent(cntItem);
		}

		/// <summary>
		/// Creates a new staged Content item.
		/// </summary>
		/// <param name="mimeType">MIME type (text/html).</param>
		/// <param name="id">Item identifier.</param>
		/// <returns></returns>
		public IContent CreateContent(String mimeType, Guid id)
		{
			IContent cntItem = Provider.CreateContent(mimeType, id);
			IVersionItem item = CreateVersion(cntItem);

			return new StagedContent(item, Provider);
		}

		/// <summary>
		/// Saves the Content item.
		/// </summary>
		/// <param name="content">The content item.</param>
		public void SaveContent(IContent content)
		{
			if (content == null)
				throw new ArgumentNullException("content");

			// Staged content goes through versioning: fetch or create the version item, copy the
			// changes into it, unlock it and save it.
			if (content is StagedContent)
			{
				StagedContent staged = (StagedContent)content;
				IVersionItem item = Version.GetItem(staged.ID);
				if (item == null) item = CreateVersion(staged);

				staged.Publish(item);
				// Unlocking marks the edit as committed. The next GetStagedContent then starts a
				// fresh version instead of reusing this one.
				item.Locked = false;

				Version.SaveItem(item);

				// workflow - approves and publishes the change
				if (!Provider.AllowWorkflow)
					PublishContent(staged);
			}
			else
			{
				// Non-staged content bypasses versioning and goes straight to the provider.
				Provider.SaveContent(content);
			}
		}

		/// <summary>
		/// Approves and publishes the specified Content item.
		/// </summary>
		/// <param name="id">The Content item ID.</param>
		public void PublishContent(Guid id)
		{
			IVersionItem item = Version.GetItem(id);
			// An ID with no version history is silently ignored.
			if (item == null) return;

			PublishContent(new StagedContent(item, Provider));
		}

		/// <summary>
		/// This member overrides ContentManager.PublishContent.
		/// </summary>
		/// <param name="staged">The Staged item.</param>
		public void PublishContent(StagedContent staged)
		{
			if (staged == null)
				throw new ArgumentNullException("staged");

			IContent cnt = staged.ContentObject;
			// No content object means the item may never have reached the provider. It is loaded,
			// or created with the same ID and MIME type, so the ID stays stable.
			if (cnt == null)
			{
				// NOTE: if not saved, save it first
				cnt = Provider.GetContent(staged.ID);
				if (cnt == null) cnt = Provider.CreateContent(staged.MimeType, staged.ID);
			}
			staged.Publish(cnt);
			Provider.SaveContent(cnt);
		}

		/// <summary>
		/// Deletes the specified Content item.
		/// </summary>
		/// <param name="id">The Content item ID.</param>
		public void DeleteContent(Guid id)
		{
			Provider.DeleteContent(id);
		}

		/// <summary>
		/// Deletes the specified Content item.
		/// </summary>
		/// <param name="content">The content item to delete.</param>
		public void DeleteContent(IContent content)
		{
			Provider.DeleteContent(content);
		}

		/// <summary>
		/// Retrieves the specified Content item.
		/// </summary>
		/// <param name="id">The Content item ID.</param>
		/// <returns></returns>
		public IContent GetContent(Guid id)
		{
			return Provider.GetContent(id);
		}

		/// <summary>
		/// Retrieves the commited content.
		/// </summary>
		/// <param name="id">ID of the content.</param>
		/// <returns></returns>
		public StagedContent GetCurrentState(Guid id)
		{
			IVersionItem cnt = Version.GetItem(id);
			if (cnt != null) return new StagedContent(cnt, Provider);
			return null;
		}

		/// <summary>
		/// Retrieves the specified Staged Content item.
		/// </summary>
		/// <param name="id">The Content item ID.</param>
		/// <returns></returns>
		public IContent GetStagedContent(Guid id)
		{
			IVersionItem item = Version.GetItem(id);

			// Three cases. No version: snapshot the provider's content as the first version, and
			// throw ArgumentException if the provider lacks it too. Unlocked: start a new version.
			// Locked: reuse the edit already in progress.
			if (item == null)
			{
				IContent cnt = Provider.GetContent(id);
				if (cnt == null) throw new ArgumentException(Messages.ContentWasNotFound);
				item = CreateVersion(cnt);
			}
			else if (!item.Locked)
			{
				item = Version.GetNewVersion(id);
			}
			return new StagedContent(item, Provider);
		}

		/// <summary>
		/// Cancels the changes made to the specified Content item.
		/// </summary>
		/// <param name="id">The Content item ID.</param>
		public void CancelChanges(Guid id)
		{
			IVersionItem cnt = Version.GetItem(id);
			// Only a locked, uncommitted last version is dropped. Committed versions are never
			// touched.
			if (cnt != null && cnt.Locked) Version.DeleteLastVersion(id);
		}

		private IVersionItem CreateVersion(IContent cntItem)
		{
			if (cntItem == null)
				throw new ArgumentNullException("cntItem");

			// Layout is [0] MimeType, [1] Content, then one slot per meta key in MetaKeys order.
			// For example, 3 meta keys give an array of 5.
			VersionData[] data = new VersionData[Provider.MetaKeys.Count + 2];
			data[0] = new VersionData("MimeType", cntItem.MimeType);
			data[1] = new VersionData("Content", cntItem.Content);

			Int32 i = 2;
			foreach (String key in Provider.MetaKeys.Keys)
				data[i++] = new VersionData(key, cntItem.GetMetaData(key));
			
			return Version.CreateItem(cntItem.ID, data, true);
		}

		#region GetContent
		/// <summary>
		/// Gets all of the content items.
		/// </summary>
		/// <returns></returns>
		public IList GetContent() 
		{
			// Once FilterExpression is set, the unfiltered overloads are routed through the
			// expression parser with from and max both 0.
			if (String.IsNullOrEmpty(filterExpression))
			{
				IList cnt = Provider.GetContent();
				count = cnt.Count;
				return cnt;
			}
			else
				return GetContent(0, 0, String.Empty, filterExpression);
		}

		/// <summary>
		/// Gets all of the content items, sorted by a specified expression.
		/// </summary>
		/// <param name="sortExp">Sorting expression.</param>
		/// <returns></returns>
		public IList GetContent(String sortExp) 
		{
			if (String.IsNullOrEmpty(filterExpression))
			{
				IList cnt = Provider.GetContent(sortExp);
				count = cnt.Count;
				return cnt;
			}
			else
				return GetContent(0, 0, sortExp, filterExpression);
		}

		/// <summary>
		/// Gets all of the content items within a specified range.
		/// </summary>
		/// <param name="from">The starting index.</param>
		/// <param name="max">Number of the items to retrieve.</param>
		/// <returns></returns>
		public IList GetContent(Int32 from, Int32 max) 
		{
			// The provider writes the total through ref count, which Count and SelectCount report
			// afterwards.
			if (String.IsNullOrEmpty(filterExpression))
				return Provider.GetContent(from, max, ref count);
			else
				return GetContent(from, max, String.Empty, filterExpression);
		}

		/// <summary>
		/// Gets all of the content items within a specified range, sorted by a specified expression.
		/// </summary>
		/// <param name="from">The starting index.</param>
		/// <param name="max">Number of the items to retrieve.</param>
		/// <param name="sortExp">Sorting expression.</param>
		/// <returns></returns>
		public IList GetContent(Int32 from, Int32 max, String sortExp) 
		{
			if (String.IsNullOrEmpty(filterExpression))
				return Provider.GetContent(from, max, ref count, sortExp);
			else
				return GetContent(from, max, sortExp, filterExpression);
		}

		/// <summary>
		/// Gets all of the content items, filtered by a list of meta fields.
		/// </summary>
		/// <param name="filter">The list of meta fields to filter the collection by.</param>
		/// <returns></returns>
		public IList GetContent(params IMetaSearchInfo[] filter) 
		{
			IList cnt = Provider.GetContent(filter);
			count = cnt.Count;
			return cnt;
		}

		/// <summary>
		/// Gets all of the content items, filtered by a list of meta fields and sorted by a specified expression.
		/// </summary>
		/// <param name="filter">The list of meta fields to filter the collection by.</param>
		/// <param name="sortExp">Sorting expression.</param>
		/// <returns></returns>
		public IList GetContent(String sortExp, params IMetaSearchInfo[] filter) 
		{
			IList cnt = Provider.GetContent(sortExp, filter);
			count = cnt.Count;
			return cnt;
		}

		/// <summary>
		/// Gets all of the content items within a specified range, and filtered by a list of META fields.
		/// </summary>
		/// <param name="from">The starting index.</param>
		/// <param name="max">Number of the items to retrieve.</param>
		/// <param name="filter">The list of meta fields to filter the collection by.</param>
		/// <returns></returns>
		public IList GetContent(Int32 from, Int32 max, params IMetaSearchInfo[] filter) 
		{
			return Provider.GetContent(from, max, ref count, filter);
		}

		/// <summary>
		/// Gets all of the content items within a specified range, sorted by a specified expression, and filtered by a list of META fields.
		/// </summary>
		/// <param name="from">The starting index.</param>
		/// <param name="max">Number of the items to retrieve.</param>
		/// <param name="sortExp">Sorting expression.</param>
		/// <param name="filter">The list of meta fields to filter the collection by.</param>
		/// <returns></returns>
		public IList GetContent(Int32 from, Int32 max, String sortExp, params IMetaSearchInfo[] filter) 
		{
			return Provider.GetContent(from, max, ref count, sortExp, filter);
		}

		/// <summary>
		/// Gets all of the content items within a specified range, sorted by a specified expression, and filtered by a expression.
		/// </summary>
		/// <param name="from">The starting index.</param>
		/// <param name="max">Number of the items to retrieve.</param>
		/// <param name="sortExp">Sorting expression.</param>
		/// <param name="filterExp">Filter expression.</param>
		/// <returns></returns>
		public IList GetContent(Int32 from, Int32 max, String sortExp, String filterExp) 
		{
			// filter expression
			// name:[condition]value[,[condition]value--for between condition][;...]
			IMetaSearchInfo[] filter = null;
			// An empty or null expression passes a null filter, so no meta filtering is applied.
			if (!String.IsNullOrEmpty(filterExp))
			{
				Int32 k = 0;
				
				// prepare query expression
				String expr = filterExp.Trim();
				// Terms are separated by ';'. A trailing ';' is dropped, so "Title:news;" yields
				// one term. A term without ':' throws IndexOutOfRangeException.
				String[] terms = expr.TrimEnd(';').Split(';');
				filter = new IMetaSearchInfo[terms.Length];
				foreach (String exp in terms)
				{
					String term = exp.Trim();
					String[] pair = term.Split(':');
					String name = pair[0].Trim();
					// A value may hold a range "low,high". Only the first two parts are read.
					String[] range = pair[1].Trim().Split(',');
					String value1 = range[0], value2 = (range.Length > 1 ? range[1] : String.Empty);

					// prepare cast variables
					MetaValueTypes type = MetaKeys[name].ValueType;
					Object o1 = null, o2 = null;
					SearchCondition c1 = SearchCondition.Equal, c2 = SearchCondition.Equal;
					switch (type)
					{
						case MetaValueTypes.ShortText:
						case MetaValueTypes.LongText:
							// Text matches with Like on the first value only; a second value is
							// ignored.
							o1 = value1;
							c1 = SearchCondition.Like;
							break;
						case MetaValueTypes.DateTime:
							// Parsing uses the current culture. A single date is a lower bound
							// (>=), and an optional second date adds an upper bound (<=).
							o1 = DateTime.Parse(value1);
							c1 = SearchCondition.GreaterOrEqual;
							if (!String.IsNullOrEmpty(value2))
							{
								o2 = DateTime.Parse(value2);
								c2 = SearchCondition.LessOrEqual;
							}
							break;
						case MetaValueTypes.Integer:
							// One number means Equal. Two numbers make an inclusive range:
							// "Price:10,20" gives Price >= 10 and Price <= 20.
							o1 = Int32.Parse(value1);
							if (!String.IsNullOrEmpty(value2))
							{
								o2 = Int32.Parse(value2);
								c1 = SearchCondition.GreaterOrEqual;
								c2 = SearchCondition.LessOrEqual;
							}
							break;
						case MetaValueTypes.FloatingPoint:
							o1 = Double.Parse(value1);
							if (!String.IsNullOrEmpty(value2))
							{
								o2 = Double.Parse(value2);
								c1 = SearchCondition.GreaterOrEqual;
								c2 = SearchCondition.LessOrEqual;
							}
							break;
					}
					filter[k++] = new MetaSearchInfo(type, name, o1, c1, o2, c2);
				}
			}
			return Provider.GetContent(from, max, ref count, sortExp, filter);
		}
		#endregion

		/// <summary>
		/// Gets the meta data from all of the content items, filtered by a list of meta key/value pairs.
		/// </summary>
		/// <remarks>
		/// This method is using the ContentManager.MetaKeys collection of IMetaInfo items as filter collection. 
		/// The collection contains key/value pairs.
		/// </remarks>
		/// <param name="filter">The list of meta fields to filter the collection by.</param>
		/// <returns></returns>
		public IList GetMetaData(params IMetaSearchInfo[] filter)
		{
			return Provider.GetMetaData(filter);
		}

		/// <summary>
		/// Selects the count of accessible records from last Select query.
		/// </summary>
		/// <returns></returns>
		public Int32 SelectCount()
		{
			return count;
		}

		/// <summary>
		/// This member overrides ManagerBase[T].DefaultProvider.
		/// </summary>
		public override String DefaultProvider
		{
			get
			{
				return Telerik.Cms.Engine.Configuration.ConfigHelper.Handler.DefaultProvider;
			}
		}

		/// <summary>
		/// This member overrides ManagerBase[T].ProvidersSettings.
		/// </summary>
		protected override ProviderSettingsCollection ProvidersSettings
		{
			get
			{
				return Telerik.Cms.Engine.Configuration.ConfigHelper.Handler.Providers;
			}
		}

		/// <summary>
		/// This member overrides ManagerBase[T].ModuleName.
		/// </summary>
		public override String ModuleName
		{
			get
			{
				return "_GenericContent";
			}
		}

		/// <summary>
		/// This member overrides ManagerBase[T].OnInitialized.
		/// </summary>
		protected override void OnInitialized()
		{
			String name;
			Int32 i;

			// отваря се конфигурацията 
			foreach (MetaFieldElement info in Telerik.Cms.Engine.Configuration.ConfigHelper.Handler.MetaFields)
			{
				String providerName = null;

				// name can contain a provider name that
				// separates with a dot from the field name
				i = info.Key.IndexOf('.');
				if (i > -1)
				{
					name = info.Key.Substring(i + 1);
					providerName = info.Key.Substring(0, i);
				}
				else
				{
					name = info.Key;
				}

				IMetaInfo mi = 
					new MetaInfo(name, info.ValueType, info.Visible, info.Searchable,
							info.Sortable, info.Mandatory, info.DefaultValue);

				// ProviderNames is consulted only when the key carries no provider prefix. A key
				// with neither is registered nowhere.
				if (String.IsNullOrEmpty(providerName) && !String.IsNullOrEmpty(info.ProviderNames))
				{
					if (info.ProviderNames.IndexOf(',') > -1)
					{
						// Each non-empty, trimmed name in a comma list receives the same MetaInfo
						// instance.
						foreach (String s in info.ProviderNames.Split(','))
						{
							String tmp = s.Trim();
							if (tmp.Length > 0)
								Providers[tmp].MetaKeys[name] = mi;
						}
					}
					else
					{
						// A single name is used as written, without trimming.
						providerName = info.ProviderNames;
					}
				}

				if (!String.IsNullOrEmpty(providerName))
					Providers[providerName].MetaKeys[name] = mi;
			}

			// override default type description provider
			Type type = typeof(Object);
			// The new provider wraps the existing one for Object, so its description covers every
			// type and falls back to the previous provider.
			TypeDescriptor.AddProvider(new ContentTypeDescriptionProvider(TypeDescriptor.GetProvider(type)), type);
		}
	}
}
