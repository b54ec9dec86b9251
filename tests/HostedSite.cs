using System;
using System.IO;
using System.Web.Hosting;

namespace Tests
{
	/// <summary>
	/// Runs code in an ASP.NET application hosted in this process (System.Web.Hosting) whose
	/// configuration is tests/Site/web.config. Under Mono, System.Web reads its configuration
	/// (membership, roles, ...) only in a hosted application, not from the tests' App.config.
	/// The application's bin is a copy of the tests' output folder.
	/// </summary>
	public class HostedSite : MarshalByRefObject
	{
		private static HostedSite instance;
		private static readonly object syncRoot = new object();

		/// <summary>
		/// Runs a static method in the hosted application; its exceptions come back to the caller.
		/// </summary>
		public static void Run(Action code)
		{
			Instance.Invoke(code);
		}

		/// <summary>
		/// Runs a static method with an argument in the hosted application and returns its result.
		/// </summary>
		public static string Call(Func<string, string> code, string argument)
		{
			return Instance.Invoke(code, argument);
		}

		public void Invoke(Action code)
		{
			// The argument is ignored and null returned, so both overloads share one try block.
			Invoke(delegate(string argument) { code(); return null; }, null);
		}

		public string Invoke(Func<string, string> code, string argument)
		{
			// The principal the code logs in with stays in the application
			System.Security.Principal.IPrincipal principal = System.Threading.Thread.CurrentPrincipal;
			try
			{
				return code(argument);
			}
			catch (Exception e) when (!(e is Xunit.Sdk.XunitException))
			{
				// the application's exceptions need not cross application domains: their text does
				throw new Exception(e.ToString());
			}
			finally
			{
				System.Threading.Thread.CurrentPrincipal = principal;
			}
		}

		public override object InitializeLifetimeService()
		{
			// A null lease keeps the remote object alive for the whole run; otherwise remoting
			// would disconnect it once the default lease ran out.
			return null;
		}

		private static HostedSite Instance
		{
			get
			{
				// The lock keeps parallel tests from creating two hosts.
				lock (syncRoot)
				{
					if (instance == null)
					{
						string output = Path.GetDirectoryName(new Uri(typeof(HostedSite).Assembly.CodeBase).LocalPath);
						// The process id keeps concurrent runs out of each other's folders.
						string site = Path.Combine(Path.GetTempPath(), "sitefinity-tests-" + System.Diagnostics.Process.GetCurrentProcess().Id);
						string bin = Path.Combine(site, "bin");
						Directory.CreateDirectory(bin);
						File.Copy(Path.Combine(output, "Site", "web.config"), Path.Combine(site, "web.config"), true);
						foreach (string file in Directory.GetFiles(output, "*.dll"))
							File.Copy(file, Path.Combine(bin, Path.GetFileName(file)), true);
						// CreateApplicationHost loads HostedSite from the site's bin, hence the
						// copied DLLs.
						instance = (HostedSite)ApplicationHost.CreateApplicationHost(typeof(HostedSite), "/", site);
					}
					return instance;
				}
			}
		}
	}
}
