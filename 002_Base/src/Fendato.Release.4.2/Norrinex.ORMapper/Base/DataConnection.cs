/*
 * Manages the thread's login identity and starts the mapper up. Login replaces
 * Thread.CurrentPrincipal with a generic principal for the given name and roles, then raises
 * LoginChanged. HasRight and CurrentLogin read that principal back. Initialize can connect every
 * configured data connection through the "dataConnections" configuration section, and it registers
 * assemblies with OdbClassManager so their mapped classes become known. The event's delegate field
 * is only read or changed under loginLock.
 */
using System;
using System.Reflection;
using Norrinex.ORMapper.Loading;
using System.Security.Principal;
using System.Threading;
using Norrinex.ORMapper.DataProviders;
using Norrinex.ORMapper.Collection;
using Norrinex.ORMapper.Exceptions;

namespace Norrinex.ORMapper.Base
{
	public class DataConnection
	{

		static EventHandler loginEvent;
		static readonly object loginLock = new object();
		#region Resources
		[Translatable]
		private const string errNoConnectionConfig = "No connection configured.";
		#endregion

		public static void Login(string userName, params string[] roles)
		{
            GenericPrincipal principal = new GenericPrincipal(new GenericIdentity(userName), roles);
            Thread.CurrentPrincipal = principal;
			// The handler is copied under the lock and invoked outside it. Handlers therefore run
			// without holding loginLock, and a concurrent add or remove cannot change the delegate
			// while it is being called.
			EventHandler handler;
			lock (loginLock)
			{
				handler = loginEvent;
			}
			if (handler != null)
				handler(null, EventArgs.Empty);
		}

		public static void WinLogin(params string[] roles)
		{
            Login(System.Security.Principal.WindowsIdentity.GetCurrent().Name, roles);
		}

		public static void Logout(bool fResetCache)
		{
            // Logging out means logging in with an empty name and no roles. CurrentLogin then
            // returns an empty string instead of throwing, and IsInRole is false for every role.
            Login("");
			// Setting the cache to null makes ObDataCache.Current build a fresh, empty cache for
			// this thread on its next access.
			if (fResetCache)
				ObDataCache.Current = null;
		}


		public static string CurrentLogin
		{
			get { 
					if(System.Threading.Thread.CurrentPrincipal.Identity == null ||
					   System.Threading.Thread.CurrentPrincipal.Identity.Name == null)
						throw new SequenceException(NNError2.errNoLogin);
                    return System.Threading.Thread.CurrentPrincipal.Identity.Name;
					
			}
		}

        /// <summary>
        /// Initializes ORMApper.
        /// </summary>
        /// <param name="fConnect">Should we connect to all providers</param>
        /// <param name="asm">This assembly will be registered as an ORMapper assembly</param>
		public static void Initialize(bool fConnect, Assembly asm)
		{
			if (fConnect)
			{
				// The section's type is not referenced at compile time, so its ConnectAll method
				// is looked up and invoked through reflection.
				object o = System.Configuration.ConfigurationManager.GetSection("dataConnections");
				if (o == null)
					throw new FendatoException("errNoConnectionConfig", errNoConnectionConfig);
                MethodInfo mi = o.GetType().GetMethod("ConnectAll");
                mi.Invoke(o, null);
			}
			if (asm != null)
				OdbClassManager.RegisterAssembly(asm);
		}

        public static void RegisterAssembly(Assembly asm)
        {
			OdbClassManager.RegisterAssembly(asm);
        }
		/// <summary>
		/// Auto initializes Fendato. This should be called once before anything
		/// Fendato is used.
		/// </summary>
		public static void Initialize()
		{
            Initialize(true, null);
			// This registers the assembly that called Initialize, which is the application's own
			// assembly, before the referenced assemblies are scanned.
			Assembly exeAssembly = Assembly.GetCallingAssembly();
            OdbClassManager.RegisterAssembly(exeAssembly);

			// If the refrenced assembly is also a Fendato, add that too
            foreach (AssemblyName aName in exeAssembly.GetReferencedAssemblies())
            {
                Assembly asm = Assembly.Load(aName);
				if (FendatoDll(asm))
					OdbClassManager.RegisterAssembly(asm);
            }
		}

		static public void InitWebRequest()
		{
			// a new request starts with an empty object cache; the request's principal stays
			ObDataCache.Current = null;
		}

		/// <summary>
		/// Returns true when asm references the engine assembly, compared by name without case. Any
		/// exception while reading references counts as false.
		/// </summary>
		static bool FendatoDll(Assembly asm)
		{
			try
			{
				foreach (AssemblyName aName in asm.GetReferencedAssemblies())
				{
					if (string.Compare(aName.Name, "Norrinex.Engine.V4.2", true) == 0)
						return true;
				}
			}
			catch (Exception)
			{
			}
			return false;
		}

		public static bool HasRight(string roleToCheck)
		{
			// A null role means no restriction, so access is granted.
			if (roleToCheck == null)
				return true;
            return Thread.CurrentPrincipal.IsInRole(roleToCheck);
		}


		/// <summary>
		/// The accessors take the same lock that Login uses when it reads the delegate.
		/// </summary>
		public static event EventHandler LoginChanged
		{
			add
			{
				lock (loginLock)
				{
					loginEvent += value;
				}
			}
			remove
			{
				lock (loginLock)
				{
					loginEvent -= value;
				}
			}
		}
	}
}
