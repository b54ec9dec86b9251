using System;
using System.ComponentModel;

namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// Arguments of an AssignErrorHandler: the property whose assignment failed and the error.
	/// </summary>
	public class AssignErrorArgs : EventArgs
	{
		private PropertyDescriptor property;
		private Exception error;

		public AssignErrorArgs(PropertyDescriptor property, Exception error)
		{
			this.property = property;
			this.error = error;
		}

		public PropertyDescriptor Property
		{
			get { return property; }
		}

		public Exception Error
		{
			get { return error; }
		}
	}
}
