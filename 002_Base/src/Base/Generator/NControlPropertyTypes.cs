using System;

namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// Indicates the type of the value and indicates behaviour when dealing with the value.
	/// </summary>
	public enum NControlPropertyTypes 
	{
		/// <summary>
		/// The property has no Norrinex role
		/// </summary>
		None = 0,
		/// <summary>
		/// The property contains the PK value for the row
		/// </summary>
		Identity,
		/// <summary>
		/// The property contains the version for the row
		/// </summary>
		Version,
		/// <summary>
		/// The property contains the type of the row
		/// </summary>
		ClassType,
		/// <summary>
		/// The property contains the schemaversion
		/// </summary>
		SchemaVersion,
		/// <summary>
		/// The property contains the time of the last modificaiton
		/// </summary>
		Modified,
		/// <summary>
		/// The property contains the from that modfified the row
		/// </summary>
		Modifier,
		/// <summary>
		/// The property is true if the row is deleted
		/// </summary>
		DeleteFlag,
		/// <summary>
		/// The property contains the time of the row creaation
		/// </summary>
		Created,
		/// <summary>
		/// The property contains the from that created the row
		/// </summary>
		Creator,

		// The names other files use for the primary key role (with Ordinal for compound keys)
		PrimaryKey = Identity,
		IsPrimaryKey = Identity,
		Key = Identity,
		Primary = Identity,
		OID = Identity,
		Identifier = Identity,
		ObjectID = Identity,
		ObjectId = Identity,
		VisibleInList = Identity,
		GridData = Identity,
		String = Identity,
		NoChange = Identity,
		Mandatory = Identity,
		VerifyAssign = Identity,
		LookupTest = Identity,
		Field = Identity,
		Assigned = Identity,
		// The name PageBase uses for the type of the row
		ClassName = ClassType
	}

	/// <summary>
	/// The names of the control types: ToString() may give any of the names that share a value.
	/// </summary>
	public static class NControlPropertyNames
	{
		private static readonly string[] names = { "None", "Identity", "Version", "ClassType", "SchemaVersion",
			"Modified", "Modifier", "DeleteFlag", "Created", "Creator" };

		public static string Name(NControlPropertyTypes type)
		{
			int i = (int)type;
			return i >= 0 && i < names.Length ? names[i] : type.ToString();
		}
	}
}
