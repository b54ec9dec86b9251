using System;
using System.Collections.Generic;

namespace Telerik.Security.Permissions
{
	/// <summary>
	/// The rights a secured object knows: their names and their bits.
	/// </summary>
	public class Rights
	{
		private List<string> names = new List<string>();
		private List<int> values = new List<int>();

		protected void Add(string name, int value)
		{
			names.Add(name);
			values.Add(value);
		}

		/// <summary>
		/// The names of the rights.
		/// </summary>
		public IList<string> Keys
		{
			get { return names.AsReadOnly(); }
		}

		/// <summary>
		/// The bit of the right at the index.
		/// </summary>
		public int GetValue(int index)
		{
			return values[index];
		}

		public string GetName(int index)
		{
			return names[index];
		}
	}
}
