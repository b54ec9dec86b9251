using System;
using System.Data;

namespace Norrinex.ORMapper.DataProviders
{
	/// <summary>
	/// Arguments of the BeforeExecuteCommand and AfterExecuteCommand events
	/// </summary>
	public class SQLCommandEventArgs : EventArgs
	{
		private SQLCommandTypes commandType;
		private IDbCommand command;
		private object info;
		private Exception queryException;

		/// <param name="info">The OdbClassInfo or OdbQueryInfo the command is for</param>
		public SQLCommandEventArgs(SQLCommandTypes commandType, IDbCommand command, object info)
		{
			this.commandType = commandType;
			this.command = command;
			this.info = info;
		}

		public SQLCommandTypes CommandType
		{
			get { return commandType; }
		}

		public IDbCommand Command
		{
			get { return command; }
		}

		public object Info
		{
			get { return info; }
		}

		public Exception QueryException
		{
			get { return queryException; }
			set { queryException = value; }
		}
	}
}
