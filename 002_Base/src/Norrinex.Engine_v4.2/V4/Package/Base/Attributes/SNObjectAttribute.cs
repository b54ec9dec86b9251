using System;

using System.Security;

namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// Atribut pentru definirea proprietatilor care retin obiecte de tip SNObject
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class SNObjectAttribute : Attribute
	{
		/// <summary>
		/// Database identifier of the record - coloana in DBLink a proprietatii ID (daca e null e ID) 
		/// </summary>
		public string		IDProperty;

		/// <summary>
		/// This is the name of the version property (default "versionID")
		/// </summary>
		public string		VersionProperty;

		/// <summary>
		/// Constructor - simplu.
		/// </summary>
		public SNObjectAttribute()
		{
		}
	}
}
