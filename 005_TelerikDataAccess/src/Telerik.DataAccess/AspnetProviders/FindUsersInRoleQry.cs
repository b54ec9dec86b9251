/*
 * Loads the UsersInRole rows returned by the stored procedure telerik_FindUsersInRole for one
 * application, one role name and a user-name pattern. GetResults sets the three criteria and then
 * calls LoadAll. Each criterion's QueryCondition names the linked column it is matched against,
 * and nn_SaveQueryData passes the same values on as named parameters.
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
	[QueryProcedure("FindUsersInRoleQry", ProcedureName = "telerik_FindUsersInRole")]
	public class FindUsersInRoleQry : QueryProcedure<UsersInRole>
	{
		private Guid _fld__Application;
		private string _fld__RoleName;
		private string _fld__Username;

		public FindUsersInRoleQry() 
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
		/// Matched for equality against the lowered role-name column of the linked Role; the value
		/// goes in as given, since nothing here lowers it.
		/// </summary>
		[StringValueAttribute(Length=256)]

		[QueryCondition(QueryCondition.Equals, ConditionField="Role_lnk.LoweredRoleName")]
		public virtual string RoleName
		{
			get { return this._fld__RoleName; }
			set { this._fld__RoleName = value; }
		}
		
		/// <summary>
		/// Matched with Like against the lowered user name, so any wildcard comes from the caller;
		/// this class adds none.
		/// </summary>
		[StringValueAttribute(Length=256)]

		[QueryCondition(QueryCondition.Like, ConditionField="User_lnk.LoweredUserName")]
		public virtual string Username
		{
			get { return this._fld__Username; }
			set { this._fld__Username = value; }
		}
		protected override void nn_SaveQueryData(OdbQuerySerialization serInfo)
		{
			base.nn_SaveQueryData(serInfo);
			// A query parameter has no original value to track, so the current value fills both
			// value slots; only the Guid is converted with ValueToDS.
			serInfo.SetValue("Application", this, GuidValueAttribute.ValueToDS(this._fld__Application), GuidValueAttribute.ValueToDS(this._fld__Application), typeof(Guid));
			serInfo.SetValue("RoleName", this, this._fld__RoleName, this._fld__RoleName, typeof(String));
			serInfo.SetValue("Username", this, this._fld__Username, this._fld__Username, typeof(String));
		}
		public static FindUsersInRoleQry GetResults(System.Guid p__Application, string p__RoleName, string p__Username) 
		{
			FindUsersInRoleQry Result = new FindUsersInRoleQry();
			Result.Application = p__Application;
			Result.RoleName = p__RoleName;
			Result.Username = p__Username;
			Result.LoadAll();
			return Result;
		}
	}
}
