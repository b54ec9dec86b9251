using System;
using System.Reflection;

namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// Settings helpers of the mapper.
	/// </summary>
	public static class NNSettings
	{
		/// <summary>
		/// Loads a type by its name, using the assembly name as a hint only: configuration files
		/// name driver assemblies of older versions, so a type that isn't found there is looked up
		/// by its full name in the assemblies of the application domain.
		/// </summary>
		public static Type LoadHintedType(string assemblyName, string typeName, bool fThrow)
		{
			Type t = null;
			if (assemblyName != null)
			{
				try
				{
					t = Assembly.Load(assemblyName).GetType(typeName, false);
				}
				catch (System.IO.IOException)
				{
				}
			}
			if (t == null)
				t = Type.GetType(typeName, false);
			if (t == null)
			{
				foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
				{
					t = asm.GetType(typeName, false);
					if (t != null)
						break;
				}
			}
			if (t == null && fThrow)
				throw new TypeLoadException(string.Format("Unable to load type {0} from assembly {1}", typeName, assemblyName));
			return t;
		}
	}
}
