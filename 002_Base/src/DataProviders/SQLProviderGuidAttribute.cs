using System;

namespace Norrinex.ORMapper.DataProviders
{
	/// <summary>
	/// Identifies a data provider class to the designer by a fixed Guid.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class SQLProviderGuidAttribute : Attribute
	{
		private Guid guid;

		public SQLProviderGuidAttribute(string guid)
		{
			this.guid = new Guid(guid);
		}

		public Guid Guid
		{
			get { return guid; }
		}
	}
}
