/*
 * Loads the UsersInRole rows returned by the stored procedure telerik_FindUsersByRole for one
 * application and one role name. It works like FindUsersInRoleQry but has no user-name criterion.
 * GetResults sets both criteria and then calls LoadAll.
 */
namespace Telerik.DataAccess.AspnetProviders
{
	using System;
	using System.ComponentModel;
	using Norrinex.ORMapper.Base;
	using Norrinex.ORMapper.Base.Join;
	using Norrinex.ORMapper.Base.Procedures;
	[System.Diagnostics.CodeAnalysis.SuppressMessage ("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	[System.ComponentModel.ToolboxItem(false)]
	[QueryProcedure("GetUsersByRoleQry", ProcedureName = "telerik_FindUsersByRole")]
	public class GetUsersByRoleQry : QueryProcedure<UsersInRole>
	{
		private Guid _fld__Application;
		private string _fld__RoleName;

		public GetUsersByRoleQry() 
		{
		}
		
		[GuidValueAttribute()]

		[QueryCondition(QueryCondition.Equals, ConditionField="User_lnk.ApplicationId")]
		public virtual Guid Application
		{
			get { return this._fld__Application; }
			set { this._fld__Application = value; }
		}
		
		/// <summary>
		/// Compared for equality with Role_lnk.LoweredRoleName; the string is passed through
		/// unchanged.
		/// </summary>
		[StringValueAttribute(Length=256)]

		[QueryCondition(QueryCondition.Equals, ConditionField="Role_lnk.LoweredRoleName")]
		public virtual string RoleName
		{
			get { return this._fld__RoleName; }
			set { this._fld__RoleName = value; }
		}
		protected override void nn_SaveQueryData(OdbQuerySerialization serInfo)
		{
			base.nn_SaveQueryData(serInfo);
			// The current value fills both value slots, because a query keeps no original copy;
			// the Guid is converted with ValueToDS and the string is not.
			serInfo.SetValue("Application", this, GuidValueAttribute.ValueToDS(this._fld__Application), GuidValueAttribute.ValueToDS(this._fld__Application), typeof(Guid));
			serInfo.SetValue("RoleName", this, this._fld__RoleName, this._fld__RoleName, typeof(String));
		}
		public static GetUsersByRoleQry GetResults(System.Guid p__Application, string p__RoleName) 
		{
			GetUsersByRoleQry Result = new GetUsersByRoleQry();
			Result.Application = p__Application;
			Result.RoleName = p__RoleName;
			Result.LoadAll();
			return Result;
		}
	}
}
