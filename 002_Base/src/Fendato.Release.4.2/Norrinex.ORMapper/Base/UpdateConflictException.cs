/*
 * Application exception that carries a DataRow, set once by the constructor and read back through
 * Row.
 */
using System;
using System.Data;

namespace Norrinex.ORMapper.Base
{
	public class UpdateConflictException: ApplicationException
	{
		DataRow row;
		public UpdateConflictException(DataRow row)
		{
			this.row = row;
		}

		public DataRow Row
		{
			get
			{
				return row;
			}
		}
	}
}
