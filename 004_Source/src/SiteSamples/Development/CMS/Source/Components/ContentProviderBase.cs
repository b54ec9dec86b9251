using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration.Provider;

using Telerik.Cms.Engine.Security;
using Telerik.Versioning;

namespace Telerik.Cms.Engine
{
	/// <summary>
	/// Base functionality for content providers.
	/// </summary>
	public abstract class ContentProviderBase : ProviderBase
	{
		private IDictionary<String, IMetaInfo> metaKeys = new Dictionary<String, IMetaInfo>();
		private String	listTemplate,
						insertTemplate,
						editTemplate,
						permissionsTemplate,
						editorTemplate,
						shareContentDialogTemplate,
						selectContentDialogTemplate,
						commandPanelTemplate,
						securityProviderName,
						versioningProviderName,
						contentVersionViewUrl;
		private Boolean visible,
						allowVersioning,
						allowWorkflow;

		/// <summary>
		/// Gets the provider base Application path.
		/// </summary>
		public abstract String Application { get; }

		/// <summary>
		/// Gets the list of meta keys.
		/// </summary>
		public virtual IDictionary<String, IMetaInfo> MetaKeys
		{
			get
			{
				return metaKeys;
			}
		}

		/// <summary>
		/// Retrieves the specified system variable.
		/// </summary>
		/// <param name="name">Variable name.</param>
		public abstract String GetVariable(String name);

		/// <summary>
		/// Sets the specified system variable.
		/// </summary>
		/// <param name="name">Variable name.</param>
		/// <param name="value">Value.</param>
		public abstract void SetVariable(String name, String value);

		/// <summary>
		/// Creates a Content item.
		/// </summary>
		/// <param name="mimeType">MIME type (text/html).</param>
		/// <returns></returns>
		public abstract IContent CreateContent(String mimeType);

		/// <summary>
		/// Creates a Content item.
		/// </summary>
		/// <param name="mimeType">MIME type (text/html).</param>
		/// <param name="id">Item identifier.</param>
		/// <returns></returns>
		public abstract IContent CreateContent(String mimeType, Guid id);

		/// <summary>
		/// Saves the specified Content item.
		/// </summary>
		/// <param name="content">The Content item to save.</param>
		public abstract void SaveContent(IContent content);

		/// <summary>
		/// Deletes the specified Content item.
		/// </summary>
		/// <param name="id">The Content item ID.</param>
		public abstract void DeleteContent(Guid id);

		/// <summary>
		/// Deletes the specified Content item.
		/// </summary>
		/// <param name="id">The Content item ID.</param>
		public abstract void DeleteContent(IContent id);

		/// <summary>
		/// Retrieves the specified Content item.
		/// </summary>
		/// <param name="id">The Content item ID.</param>
		/// <returns></returns>
		public abstract IContent GetContent(Guid id);

		#region GetContent
		/// <summary>
		/// Gets all of the content items.
		/// </summary>
		/// <returns></returns>
		public abstract IList GetContent();

		/// <summary>
		/// Gets all of the content items, sorted by a specified expression.
		/// </summary>
		/// <param name="sortExp">Sorting expression.</param>
		/// <returns></returns>
		public abstract IList GetContent(String sortExp);

		/// <summary>
		/// Gets all of the content items within a specified range.
		/// </summary>
		/// <param name="from">The starting index.</param>
		/// <param name="max">Number of the items to retrieve.</param>
		/// <param name="total">Selected items count.</param>
		/// <returns></returns>
		public abstract IList GetContent(Int32 from, Int32 max, ref Int32 total);

		/// <summary>
		/// Gets all of the content items within a specified range, sorted by a specified expression.
		/// </summary>
		/// <param name="from">The starting index.</param>
		/// <param name="max">Number of the items to retrieve.</param>
		/// <param name="total">Selected items count.</param>
		/// <param name="sortExp">Sorting expression.</param>
		/// <returns></returns>
		public abstract IList GetContent(Int32 from, Int32 max, ref Int32 total, String sortExp);

		/// <summary>
		/// Gets all of the content items, filtered by a list of meta fields.
		/// </summary>
		/// <param name="filter">The list of meta fields to filter the collection by.</param>
		/// <returns></returns>
		public abstract IList GetContent(params IMetaSearchInfo[] filter);

		/// <summary>
		/// Gets all of the content items, filtered by a list of meta fields and sorted by a specified expression.
		/// </summary>
		/// <param name="sortExp">Sorting expression.</param>
		/// <param name="filter">The list of meta fields to filter the collection by.</param>
		/// <returns></returns>
		public abstract IList GetContent(String sortExp, params IMetaSearchInfo[] filter);

		/// <summary>
		/// Gets all of the content items within a specified range, and filtered by a list of META fields.
		/// </summary>
		/// <param name="from">The starting index.</param>
		/// <param name="max">Number of the items to retrieve.</param>
		/// <param name="total">Selected items count.</param>
		/// <param name="filter">The list of meta fields to filter the collection by.</param>
		/// <returns></returns>
		public abstract IList GetContent(Int32 from, Int32 max, ref Int32 total, params IMetaSearchInfo[] filter);

		/// <summary>
		/// Gets all of the content items within a specified range, sorted by a specified expression, and filtered by a list of META fields.
		/// </summary>
		/// <param name="from">The starting index.</param>
		/// <param name="max">Number of the items to retrieve.</param>
		/// <param name="total">Selected items count.</param>
		/// <param name="sortExp">Sorting expression.</param>
		/// <param name="filter">The list of meta fields to filter the collection by.</param>
		/// <returns></returns>
		public abstract IList GetContent(Int32 from, Int32 max, ref Int32 total, String sortExp, params IMetaSearchInfo[] filter);

		/// <summary>
		/// Gets the meta data from all of the content items, filtered by a list of meta key/value pairs.
		/// </summary>
		/// <remarks>
		/// This method is using the ContentManager.MetaKeys collection of IMetaInfo items as filter collection. 
		/// The collection contains key/value pairs.
		/// </remarks>
		/// <param name="filter">The list of meta fields to filter the collection by.</param>
		/// <returns></returns>
		public abstract IList GetMetaData(params IMetaSearchInfo[] filter);
		#endregion

		/// <summary>
		/// Gets the CRUD dialog template path.
		/// </summary>
		public virtual String ListTemplate
		{
			get
			{
				return listTemplate;
			}
		}

		/// <summary>
		/// Gets the insert dialog template path.
		/// </summary>
		public virtual String InsertTemplate
		{
			get
			{
				return insertTemplate;
			}
		}

		/// <summary>
		/// Gets the edit dialog template path.
		/// </summary>
		public virtual String EditTemplate
		{
			get
			{
				return editTemplate;
			}
		}

		/// <summary>
		/// Gets the permissions dialog template path.
		/// </summary>
		public virtual String PermissionsTemplate
		{
			get
			{
				return permissionsTemplate;
			}
		}

		/// <summary>
		/// Gets the editor dialog template path.
		/// </summary>
		public virtual String EditorTemplate
		{
			get
			{
				return editorTemplate;
			}
		}

		/// <summary>
		/// Gets the share dialog template path.
		/// </summary>
		public virtual String ShareContentDialogTemplate
		{
			get
			{
				return shareContentDialogTemplate;
			}
		}

		/// <summary>
		/// Gets the select dialog template path.
		/// </summary>
		public virtual String SelectContentDialogTemplate
		{
			get
			{
				return selectContentDialogTemplate;
			}
		}

		/// <summary>
		/// Gets the command panel dialog template path.
		/// </summary>
		public virtual String CommandPanelTemplate
		{
			get
			{
				return commandPanelTemplate;
			}
		}

		/// <summary>
		/// Gets the security provider name.
		/// </summary>
		public virtual String SecurityProviderName
		{
			get
			{
				return securityProviderName;
			}
		}

		/// <summary>
		/// Gets the versioning provider name.
		/// </summary>
		public virtual String VersioningProviderName
		{
			get
			{
				return versioningProviderName;
			}
		}

		/// <summary>
		/// Gets the content version view URL.
		/// </summary>
		public virtual String ContentVersionViewUrl
		{
			get
			{
				return contentVersionViewUrl;
			}
		}

		/// <summary>
		/// Gets if the source provider content stage is allowed.
		/// </summary>
		public virtual Boolean AllowVersioning
		{
			get { return allowVersioning; }
		}

		/// <summary>
		/// Gets if the workflow stage is allowed.
		/// </summary>
		public virtual Boolean AllowWorkflow
		{
			get { return allowWorkflow; }
		}

		/// <summary>
		/// Gets whether the source provider service is visible (default dialogs are accessible).
		/// </summary>
		public virtual Boolean Visible
		{
			get { return visible; }
		}

		/// <summary>
		/// Initializes the provider.
		/// </summary>
		/// <param name="name">The friendly name of the provider.</param>
		/// <param name="config">A collection of the name/value pairs representing the provider-specific attributes specified in the configuration for this provider.</param>
		public override void Initialize(string name, NameValueCollection config)
		{
			base.Initialize(name, config);

			// loads the dialog templates
			listTemplate = config["listTemplate"];
			insertTemplate = config["insertTemplate"];
			editTemplate = config["editTemplate"];
			permissionsTemplate = config["permissionsTemplate"];
			editorTemplate = config["editorTemplate"];
			shareContentDialogTemplate = config["shareContentDialogTemplate"];
			selectContentDialogTemplate = config["selectContentDialogTemplate"];
			commandPanelTemplate = config["commandPanelTemplate"];

			securityProviderName = config["securityProviderName"];
			versioningProviderName = config["versioningProviderName"];

			String s = config["visible"];
			if (!String.IsNullOrEmpty(s)) visible = Boolean.Parse(s);
			s = config["allowVersioning"];
			if (!String.IsNullOrEmpty(s)) allowVersioning = Boolean.Parse(s);
			s = config["allowWorkflow"];
			if (!String.IsNullOrEmpty(s)) allowWorkflow = Boolean.Parse(s);
			contentVersionViewUrl = config["contentVersionViewUrl"];
		}
	}
}
