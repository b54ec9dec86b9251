using System;

namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// Arguments of an EditObjectHandler: the object to edit.
	/// </summary>
	public class EditObjectArgs : EventArgs
	{
		private IOdbClass obj;

		public EditObjectArgs(IOdbClass obj)
		{
			this.obj = obj;
		}

		public IOdbClass Object
		{
			get { return obj; }
		}
	}
}
