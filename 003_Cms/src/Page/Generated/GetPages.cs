/*
 * Query for CmsPage rows under one parent that runs through sf_GetPages ordered by Ordinal.
 * ParentID is a required equality condition and Application an optional one. nn_SaveQueryData
 * passes both after the base values, and GetResults sets both, calls LoadAll and returns the
 * loaded query.
 */
using System;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Application;

namespace Telerik.Cms
{
	[QueryProcedure("GetPages", ProcedureName = "sf_GetPages", OrderBy = "Ordinal")]
	[System.ComponentModel.ToolboxItem(false)]
	public class GetPages : QueryProcedure<CmsPage>
	{
		#region " Constructor "

		public GetPages() : base()
		{
		}

		#endregion

		#region " Parameters "

		private string _fld__Application;
		[QueryCondition(QueryCondition.Equal, ConditionField = "Application", Optional = true)]
		[StringValue(Length = 50)]
		public virtual string Application
		{
			get
			{
				return _fld__Application;
			}
			set
			{
				_fld__Application = value;
			}
		}
		/// <summary>
		/// Defaults to Guid.Empty when not set; unlike Application, its condition is not marked
		/// optional.
		/// </summary>
		private global::System.Guid _fld__ParentID;
		[GuidValue]
		[QueryCondition(QueryCondition.Equal, ConditionField = "ParentID")]
		public virtual global::System.Guid ParentID
		{
			get
			{
				return _fld__ParentID;
			}
			set
			{
				_fld__ParentID = value;
			}
		}

		#endregion

		#region " Set Parameters "

		protected override void nn_SaveQueryData(Norrinex.ORMapper.Base.OdbQuerySerialization serInfo)
		{
			base.nn_SaveQueryData(serInfo);
			serInfo.SetValue("Application", this, _fld__Application, _fld__Application, typeof(string));
			// The Guid goes through GuidValueAttribute.ValueToDS, as the CmsUrl columns do, and
			// fills both value slots.
			serInfo.SetValue("ParentID", this, GuidValueAttribute.ValueToDS(_fld__ParentID), GuidValueAttribute.ValueToDS(_fld__ParentID), typeof(global::System.Guid));
		}

		#endregion

		#region " Get Results "

		public static GetPages GetResults(string p__Application, global::System.Guid p__ParentID)
		{
			GetPages query = new GetPages();
			query.Application = p__Application;
			query.ParentID = p__ParentID;
			query.LoadAll();
			return query;
		}

		#endregion
	}
}
