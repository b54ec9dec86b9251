/*
 * Builds the providers of type T once from the configuration a derived manager supplies, and lets
 * each manager instance pick one by name. The first construction runs Initialize, which fills a
 * static dictionary keyed by provider name and shared by all managers with the same T. Later
 * constructions reuse that dictionary or rethrow the stored failure. Each instance then holds its
 * chosen provider and an optional Transaction, whose commit events go to OnBeginCommit and
 * OnEndCommit.
 */
namespace Telerik
{
	using System;
	using System.Resources;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.Configuration;
	using System.Configuration.Provider;

	using Telerik.Resources;

	using Norrinex.ORMapper.Base;

	/// <summary>
	/// Base of the managers of the modules: the providers of type T are built once from the
	/// module's configuration (ProvidersSettings) and shared by all managers of that type.
	/// </summary>
	public abstract class ManagerBase<T> where T : ProviderBase
	{
		/// <summary>
		/// Static fields exist per closed type ManagerBase&lt;T&gt;, so managers with different T
		/// keep separate providers and initialization state.
		/// </summary>
		private static bool _initialized = false;
		/// <summary>
		/// A failed build is kept here and rethrown to every later caller instead of being retried.
		/// </summary>
		private static Exception _initializeException;
		protected static object Lock = new object();

		private static IDictionary<string, T> _providers;

		private T _provider;
		private Transaction _transaction;
		private bool _autoTransaction = false;

		protected ManagerBase() : this(String.Empty) { }
		protected ManagerBase(string provider)
		{
			Initialize();
			// An empty or null name falls back to DefaultProvider; an unknown name makes
			// SetProvider throw.
			if (String.IsNullOrEmpty(provider))
				provider = DefaultProvider;
			
			SetProvider(provider);
		}
        
		protected ManagerBase(Transaction transaction) : this(String.Empty, transaction) { }
		/// <summary>
		/// Chaining to this(provider) builds the providers and picks one before the transaction's
		/// events are hooked.
		/// </summary>
		protected ManagerBase(string provider, Transaction transaction)
			: this(provider)
		{
			_transaction = transaction;
			if (_transaction != null)
			{
				_transaction.BeginCommit += OnBeginCommit;
				_transaction.EndCommit += OnEndCommit;
			}
		}

		/// <summary>
		/// Reads the field, so no transaction is auto-created, and with none it returns false.
		/// Types must match exactly: a subclass of a listed type does not count.
		/// </summary>
		public virtual bool TransactionContains(params Type[] types)
		{
			if (_transaction != null)
			{
				foreach (IOdbClass item in _transaction)
					foreach (Type type in types)
						if (item.GetType().Equals(type))
							return true;
			}

			return false;
		}

		protected virtual void OnBeginCommit(object sender, EventArgs e)
		{ }

		protected virtual void OnEndCommit(object sender, EventArgs e)
		{ }

		public T Provider
		{
			get { return _provider; }
		}

		public bool AutoCreateTransaction
		{
			get { return _autoTransaction; }
			set	{ _autoTransaction = value;}
		}

		public Transaction Transaction
		{
			get
			{
				// Created lazily only when AutoCreateTransaction is on; otherwise null comes back
				// until one is assigned.
				if (_transaction == null && _autoTransaction)
				{
					_transaction = new Transaction();
					_transaction.BeginCommit += OnBeginCommit;
					_transaction.EndCommit += OnEndCommit;
				}

				return _transaction;
			}
			set
			{
				// Unhooks the old transaction so its commits stop reaching this manager; assigning
				// the same one again still leaves a single subscription.
				if (_transaction != null)
				{
					_transaction.BeginCommit -= OnBeginCommit;
					_transaction.EndCommit -= OnEndCommit;
				}
				_transaction = value;
				if (_transaction != null)
				{
					_transaction.BeginCommit += OnBeginCommit;
					_transaction.EndCommit += OnEndCommit;
				}
			}
		}

		protected void SetProvider(string provider)
		{
			// On a miss TryGetValue leaves _provider null, which becomes a
			// ConfigurationErrorsException.
			_providers.TryGetValue(provider, out _provider);

			if (_provider == null)
				throw new ConfigurationErrorsException(Messages.E0002);
		}

		protected virtual void Initialize()
		{
			if (!_initialized)
			{
				if (_initializeException != null)
					throw _initializeException;

				lock (Lock)
				{
					// Checked again under the lock, because another thread may have finished the
					// build while this one waited.
					if (_initialized)
						return;
					try
					{
						_providers = new Dictionary<string, T>();
						InstantiateProviders(ProvidersSettings, _providers, typeof(T));
					}
					catch (Exception ex)
					{
						// _initialized stays false, so every later call rethrows this exception
						// before taking the lock.
						_initializeException = ex;
						throw;
					}
					// set before OnInitialized, which may create another manager
					_initialized = true;
					OnInitialized();
				}
			}
			else if (_initializeException != null)
				throw _initializeException;
		}

		/// <summary>
		/// The same shared dictionary as GetProviders; null until a manager of this T has been
		/// constructed.
		/// </summary>
		public static IDictionary<string, T> Providers
		{
			get { return _providers; }
		}

		/// <summary>
		/// The providers of the module by name.
		/// </summary>
		public IDictionary<string, T> GetProviders()
		{
			return _providers;
		}

		/// <summary>
		/// Runs once, after the providers have been built.
		/// </summary>
		protected virtual void OnInitialized()
		{
		}

		private static void InstantiateProviders(ProviderSettingsCollection configProviders, IDictionary<string, T> providers, Type providerType)
		{
			foreach (ProviderSettings settings in configProviders)
			{
				T provider = InstantiateProvider(settings, providerType);
				// Keyed by the name given to provider.Initialize; a duplicate name makes Add
				// throw, and Initialize records that as the build failure.
				providers.Add(provider.Name, provider);
			}
		}

		private static T InstantiateProvider(ProviderSettings providerSettings, Type providerType)
		{
			T provider = default(T);

			try
			{
				string providerTypeName = (providerSettings.Type == null) ? null : providerSettings.Type.Trim();
				if (String.IsNullOrEmpty(providerTypeName))
				{
					throw new ArgumentException(Messages.E0000);
				}

				// Case-sensitive lookup that throws if the type is not found; CreateInstance
				// further needs a public parameterless constructor.
				Type type = Type.GetType(providerTypeName, true, false);
				if (!providerType.IsAssignableFrom(type))
				{
					throw new ArgumentException(Messages.E0001 + " " + providerType.ToString());
				}

				provider = (T)Activator.CreateInstance(type);
			}
			catch (Exception ex)
			{
				// ConfigurationErrorsException derives from ConfigurationException and passes
				// through unchanged; anything else is rewrapped with the file and line of the type
				// attribute.
				if (ex is ConfigurationException)
				{
					throw;
				}
				throw new ConfigurationErrorsException(
					ex.Message,
					providerSettings.ElementInformation.Properties["type"].Source,
					providerSettings.ElementInformation.Properties["type"].LineNumber);
			}
			NameValueCollection param = providerSettings.Parameters;
			// The provider gets its own ordinal copy, so what it does to the parameters leaves the
			// settings element unchanged.
			NameValueCollection cloneParam = new NameValueCollection(param.Count, StringComparer.Ordinal);
			foreach (string str2 in param)
			{
				cloneParam[str2] = param[str2];
			}
			provider.Initialize(providerSettings.Name, cloneParam);

			return provider;
		}

		/// <summary>
		/// Read from the base constructor, before a derived constructor's body runs, so it must not
		/// rely on state set there.
		/// </summary>
		protected abstract ProviderSettingsCollection ProvidersSettings { get; }

		/// <summary>
		/// abstract property. should hold the provider name from the configuration file.
		/// </summary>
		public abstract string DefaultProvider { get; }

		/// <summary>
		/// The name of the module the manager belongs to.
		/// </summary>
		public abstract string ModuleName { get; }
	}
}
