using System;
using System.Xml;

namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// A declared query: its conditions are the [QueryCondition] parameters of the query class.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public class QueryProcedureAttribute : QueryAttribute
	{
		/// <summary>Name of the stored procedure, the query name if not given</summary>
		public string ProcedureName;
		/// <summary>ORDER BY clause of the query</summary>
		public string OrderBy;
		/// <summary>Default row limit, 0 for all rows</summary>
		public int MaxRows;
		/// <summary>Generate a web binder (X_WB) for the query</summary>
		public bool WebBinder;
		/// <summary>Group whose links are loaded with the results</summary>
		public string Group;
		/// <summary>Query the history tables</summary>
		public bool History;
		/// <summary>Never run as a stored procedure</summary>
		public bool NoProcedure;
		/// <summary>The schema is maintained by hand</summary>
		public bool ManualUpgrade;

		public QueryProcedureAttribute(string queryName) : base(queryName)
		{
		}

		internal void WriteAttributes(XmlElement classElement, Type boundToClass)
		{
			WriteXmlStruct.CreateAttribute(classElement, "name", boundToClass.FullName);
			WriteXmlStruct.CreateAttribute(classElement, "QueryName", QueryName);
			WriteXmlStruct.CreateAttribute(classElement, "ProcedureName", ProcedureName != null ? ProcedureName : QueryName);
			WriteXmlStruct.CreateAttribute(classElement, "ItemClass", OdbClassManager.QueryType(boundToClass).FullName);
			if (OrderBy != null)
				WriteXmlStruct.CreateAttribute(classElement, "OrderBy", OrderBy);
			if (MaxRows > 0)
				WriteXmlStruct.CreateAttribute(classElement, "MaxRows", MaxRows.ToString());
			if (Group != null)
				WriteXmlStruct.CreateAttribute(classElement, "Group", Group);
			WriteXmlStruct.CreateAttribute(classElement, "History", History ? "1" : "0");
			WriteXmlStruct.CreateAttribute(classElement, "NoProcedure", NoProcedure ? "1" : "0");
		}
	}
}
