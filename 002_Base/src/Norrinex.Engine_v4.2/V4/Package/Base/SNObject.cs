using System;

namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// obsolate - nu mai exista suport pentru update by apply history
	/// </summary>
	[Obsolete()]
	[NObject()]
	public abstract class SNObject
	{
		public SNObject()
		{
		}


	}
}
