/*
 * Runs the query procedure named sf_ControlsByType for CmsWebControl rows, matching the Type field
 * against TypeName with a Like condition. GetResults sets TypeName before LoadAll, so the
 * condition has its value when the rows load. nn_SaveQueryData adds TypeName after the base query
 * data.
 */
using System;
using System.ComponentModel;

using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Base.Collections;

namespace Telerik.Cms {

	[QueryProcedure ( "ControlsByType", 
		ProcedureName = "sf_ControlsByType")]
	[ToolboxItem(false)]
	public class ControlsByType : QueryProcedure<CmsWebControl> {

		private string _fld__TypeName;

		public ControlsByType()
		{}

		[QueryCondition(QueryCondition.Like, 
			ConditionField = "Type")]
		[StringValue(Length=256)]
		public virtual string TypeName
		{
			get
			{
				return _fld__TypeName;
			}
			set
			{
				_fld__TypeName = value;
			}
		}

		protected override void nn_SaveQueryData (OdbQuerySerialization serInfo)
		{
			base.nn_SaveQueryData (serInfo);
			serInfo.SetValue("TypeName", this,
				_fld__TypeName, 
				_fld__TypeName, 
				typeof(string));
		}

		public static ControlsByType GetResults(System.String p__TypeName)
		{
			ControlsByType query = new ControlsByType();
			// Must come before LoadAll, which reads the condition.
			query.TypeName = p__TypeName;
			query.LoadAll();
			return query;
		}
	}
}
