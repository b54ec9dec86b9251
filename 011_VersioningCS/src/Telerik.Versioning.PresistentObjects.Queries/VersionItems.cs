/*
 * Defines a query over the sf_GetVersionItems procedure that returns VersionItem rows ordered by
 * Version, newest first. Application, Modifier and ID are equality conditions, each marked
 * optional. A caller sets the filters and then loads, and GetResults does both in one call.
 * nn_SaveQueryData passes the three filter values to the query serialization, converting the Guid
 * with GuidValueAttribute.ValueToDS.
 */
using System;
using Norrinex.ORMapper.Base;
using System.ComponentModel;

namespace Telerik.Versioning.PresistentObjects {
[QueryProcedure("VersionItems", ProcedureName="sf_GetVersionItems", OrderBy="Version DESC")]
[ToolboxItem(false)]
public class VersionItems : QueryProcedure<VersionItem>
{
	
	private System.String _fld__Application;
	private System.String _fld__Modifier;
	private System.Guid _fld__ID;
	
	public VersionItems() { }
	
	[QueryCondition(QueryCondition.Equal, ConditionField = "Application", Optional = true)]
	[StringValue(Length = 50)]
	public virtual System.String Application { get { return _fld__Application; } set { _fld__Application = value; } }

	[QueryCondition(QueryCondition.Equal, ConditionField = "Modifier", Optional = true)]
	[StringValue(Length = 50)]
	public virtual System.String Modifier { get { return _fld__Modifier; } set { _fld__Modifier = value; } }

	[QueryCondition(QueryCondition.Equal, ConditionField = "ID", Optional = true)]
	[GuidValue()]
	public virtual System.Guid ID { get { return _fld__ID; } set { _fld__ID = value; } }

	protected override void nn_SaveQueryData(OdbQuerySerialization serInfo)
	{
		base.nn_SaveQueryData(serInfo);
	serInfo.SetValue("Application", this, _fld__Application, _fld__Application, typeof(System.String));
	serInfo.SetValue("Modifier", this, _fld__Modifier, _fld__Modifier, typeof(System.String));
	// Only the Guid goes through ValueToDS; the two strings are handed over as they are, in both
	// value arguments.
	serInfo.SetValue("ID", this, GuidValueAttribute.ValueToDS(_fld__ID), GuidValueAttribute.ValueToDS(_fld__ID), typeof(System.Guid));
	}
	
	
	public static VersionItems GetResults(string p__Application
	, string p__Modifier
	, System.Guid p__ID
	)
	{
 
		VersionItems instance = new VersionItems();
		instance.Application = p__Application;
 
		instance.Modifier = p__Modifier;
 
		instance.ID = p__ID;
		// LoadAll runs only after all three filters are assigned, so the query sees them; a null
		// string or Guid.Empty is passed on like any other value.
		instance.LoadAll(); 
		return instance;
	}
}
}
