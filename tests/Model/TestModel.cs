using System;
using Norrinex.ORMapper.Base;

namespace Tests.Model
{
	/// <summary>
	/// Registers the test model with the mapper once per process (OdbClassManager is static).
	/// Every test that needs the model's metadata calls TestModel.Register() first.
	/// </summary>
	public static class TestModel
	{
		private static readonly object gate = new object();
		private static bool registered;

		public static void Register()
		{
			lock (gate)
			{
				if (registered)
					return;
				OdbClassManager.RegisterAssembly(typeof(TestOrder).Assembly);
				registered = true;
			}
		}
	}
}
