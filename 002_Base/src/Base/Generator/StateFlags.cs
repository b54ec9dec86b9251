using System;

namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// Used to state the members behaviour to the enveloped data container at runtime. These
	/// values can be specified through interfaces IEnvelopable and IFlagProperty.<br>
	/// Ignore - tells the model that no changes are needed in the enveloped container. You actively disable default policy.<br>
	/// Hidden - the contained property should not be made visible in a container - applies both to column and rows modes.<br>
	/// ReadOnly - the contained property should be noted in the container as unmodifiable - like a primary key.<br>
	/// Const - the contained property is a constant value - like a foreign key or a calculated field.<br>
	/// Unavailable - the content is not available from the data model and should be stated as such.<br>
	/// Noupdate - indicatess that this property cannot be changed - implies hidden/readonly/const/unavailable/noread<br>
	/// Noread - the writing to property is selective but not reading<br>
	/// Changed - this property has been changed from the initial value<br>
	/// Error - an exception was raised when data was assigned to this property<br>
	/// User1 - user programmable state
	/// User2 - user programmable state
	/// </summary>
	[Flags]
	public enum StateFlags 
	{
		None = 0, Hidden = 1, Readonly = 2, Const = 4, Unavailable = 8, Noupdate = 1 + 2 + 4 + 8,
		Noread = Hidden + Unavailable, Changed = 16, Error = 32, User1 = 64, User2 = 128
	}
}
