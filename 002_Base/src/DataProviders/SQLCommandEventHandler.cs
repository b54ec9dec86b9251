using System;

namespace Norrinex.ORMapper.DataProviders
{
	/// <summary>
	/// Delegate for command events (Inserting, Updating, Selecting)
	/// </summary>
	public delegate void SQLCommandEventHandler(object sender, SQLCommandEventArgs sqlEventArgs);
}
