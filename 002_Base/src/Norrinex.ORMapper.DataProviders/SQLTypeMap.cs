/*
 * Maps a CLR persisted type to an SQL type name and DbType. Providers use these mappings to write
 * column and parameter definitions, create typed command parameters and check whether an existing
 * column fits a field. The variable-length subclass appends a size, falling back to (max) when no
 * usable length is given.
 */
using System;
using System.Data;
using Norrinex.ORMapper.Base;

namespace Norrinex.ORMapper.DataProviders
{
	public class SQLTypeMap
	{
		public SQLTypeMap(string dbTypeName, Type persistType, DbType dbType)
		{
			this.dbTypeName = dbTypeName;
			this.persistType = persistType;
			this.dbType = dbType;
			// Every map defaults to "0" unless a provider overwrites DefaultValue.
			this.defaultValue = "0";
		}
		DbType dbType;
		string dbTypeName;
		Type	persistType;
		public string DbTypeName
		{
			get
			{
				return dbTypeName;
			}
		}
		public Type PersistType
		{
			get
			{
				return persistType;
			}
		}
		string defaultValue;
		public string DefaultValue
		{
			get
			{
				return defaultValue;
			}
			set
			{
				defaultValue = value;
			}
		}
		public virtual IDbDataParameter CreateParamFor(IDbCommand command, object paramValue)
		{
			IDbDataParameter retVal = command.CreateParameter();
			retVal.DbType = dbType;
			retVal.Value = paramValue;
			return retVal;
		}
		public virtual bool IsSuitableFor(FieldValueAttribute field)
		{
			return field.GetPersistType()==persistType;
		}
		/// <summary>
		/// A column matches when the CLR type is equal and the type name matches, ignoring case.
		/// </summary>
		public virtual bool IsSuitableFor(FieldValueAttribute field, SQLFieldInfo fieldInfo)
		{
			if (!IsSuitableFor(field))
				return false;
			if (String.Compare(dbTypeName, fieldInfo.FieldType, true) == 0)
				return true;
			return false;
		}
		public virtual string FieldDefinition(FieldValueAttribute field)
		{
			return dbTypeName;
		}
		public virtual string ParamDefinition(FieldValueAttribute field)
		{
			return FieldDefinition(field);
		}
	}

	public class SQLTypeMapWithVarLength : SQLTypeMap
	{
		int lenLimit;
		public SQLTypeMapWithVarLength(string dbTypeName, Type persistType, DbType dbType, int lenLimit) : base(dbTypeName, persistType, dbType)
		{
			this.DefaultValue = "''";
			this.lenLimit = lenLimit;
		}

		/// <summary>
		/// Fields that are neither strings nor binaries report length 0.
		/// </summary>
		private static int GetLength(FieldValueAttribute field)
		{
			int len = 0;
			if (field is StringValueAttribute)
				len = ((StringValueAttribute)field).Length;
			if (field is BinaryValueAttribute)
				len = ((BinaryValueAttribute)field).Length;
			return len;
		}
		/// <summary>
		/// With lenLimit 2000, a length of 100 gives "nvarchar(100)", while 0 or 3000 gives
		/// "nvarchar(max)".
		/// </summary>
		public override string FieldDefinition(FieldValueAttribute field)
		{
			if (GetLength(field) == 0 || GetLength(field) > lenLimit)
				return base.FieldDefinition(field)+"(max)";
			else
				return base.FieldDefinition(field)+"("+GetLength(field).ToString()+")";
		}
		/// <summary>
		/// A sized column must be at least as long as the field. A column of length 0 is treated as
		/// max and rejected for a field sized under the limit; for example, a field of 100 against
		/// a column of 0 returns false.
		/// </summary>
		public override bool IsSuitableFor(FieldValueAttribute field, SQLFieldInfo fieldInfo)
		{
			int fieldLength = GetLength(field);
			if (fieldInfo.Length > 0)
			{
				if (fieldInfo.Length < fieldLength)
					return false;
			}
			else if (fieldInfo.Length == 0)
			{
				if (fieldLength > 0 && fieldLength < lenLimit)
					return false;
			}
			return base.IsSuitableFor(field, fieldInfo);
		}
	}
}
