using System;
using System.Collections.Generic;
using Telerik.Versioning;

namespace Telerik.Cms.Engine
{
	/// <summary>
	/// A content item as it is staged in the version store: its MIME type, content and meta fields,
	/// taken from a version of the item (or from a content item) and published to a version
	/// (ContentManager.SaveContent) or to the provider's content item (ContentManager.PublishContent).
	/// </summary>
	public class StagedContent : IContent
	{
		private Guid id;
		private string mimeType;
		private object content;
		private string providerName;
		private bool locked;
		private string modifier;
		private IContent contentObject;
		private Dictionary<string, object> metaData = new Dictionary<string, object>();

		/// <summary>
		/// Stages a content item of a provider (not yet published: ContentObject is the item itself).
		/// </summary>
		public StagedContent(IContent content)
		{
			if (content == null)
				throw new ArgumentNullException("content");
			this.contentObject = content;
			this.id = content.ID;
			this.mimeType = content.MimeType;
			this.content = content.Content;
			this.providerName = content.ProviderName;
			foreach (string key in ContentManager.Providers[this.providerName].MetaKeys.Keys)
				this.metaData[key] = content.GetMetaData(key);
		}

		/// <summary>
		/// The staged state of a content item kept in a version of the version store.
		/// </summary>
		public StagedContent(IVersionItem item, ContentProviderBase provider)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			this.id = item.ID;
			this.locked = item.Locked;
			this.modifier = item.Modifier;
			this.providerName = provider.Name;
			foreach (IVersionData data in item.Data)
			{
				if (data.Key == "MimeType")
					this.mimeType = (string)data.Data;
				else if (data.Key == "Content")
					this.content = data.Data;
				else
					this.metaData[data.Key] = data.Data;
			}
		}

		/// <summary>
		/// The provider's content item this one was staged from, or null when it comes from the version store.
		/// </summary>
		public IContent ContentObject
		{
			get { return contentObject; }
		}

		/// <summary>
		/// True while the version is being edited (not yet saved).
		/// </summary>
		public bool Locked
		{
			get { return locked; }
		}

		/// <summary>
		/// The user who made (or is editing) the version.
		/// </summary>
		public string Modifier
		{
			get { return modifier; }
		}

		public Guid ID
		{
			get { return id; }
			set { id = value; }
		}

		public string MimeType
		{
			get { return mimeType; }
			set { mimeType = value; }
		}

		public object Content
		{
			get { return content; }
			set { content = value; }
		}

		public string ProviderName
		{
			get { return providerName; }
		}

		public object GetMetaData(string key)
		{
			object value;
			if (metaData.TryGetValue(key, out value))
				return value;
			return null;
		}

		public void SetMetaData(string key, object value)
		{
			metaData[key] = value;
		}

		/// <summary>
		/// Writes the staged state into a version of the item.
		/// </summary>
		public void Publish(IVersionItem item)
		{
			List<IVersionData> data = new List<IVersionData>();
			data.Add(new VersionData("MimeType", mimeType));
			data.Add(new VersionData("Content", content));
			foreach (KeyValuePair<string, object> meta in metaData)
				data.Add(new VersionData(meta.Key, meta.Value));
			item.Data = data.ToArray();
		}

		/// <summary>
		/// Writes the staged state into the provider's content item.
		/// </summary>
		public void Publish(IContent cnt)
		{
			cnt.MimeType = mimeType;
			cnt.Content = content;
			foreach (string key in ContentManager.Providers[providerName].MetaKeys.Keys)
				cnt.SetMetaData(key, GetMetaData(key));
		}
	}
}
