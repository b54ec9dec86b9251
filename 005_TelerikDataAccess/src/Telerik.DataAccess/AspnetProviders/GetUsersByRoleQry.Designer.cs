namespace Telerik.DataAccess.AspnetProviders
{
	using System;
	using System.ComponentModel;
	using Norrinex.ORMapper.Base;
	using Norrinex.ORMapper.Base.Join;
	using Norrinex.ORMapper.Base.Procedures;
	using Dw = Norrinex.ORMapper.Base.Designer;

	[System.Diagnostics.CodeAnalysis.SuppressMessage ("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	[ToolboxItem(typeof(Dw.QueryToolBoxItem))]
	public class GetUsersByRoleQry_TB : Dw.Query
	{
		public override Type ActualType()
		{
			return typeof(Telerik.DataAccess.AspnetProviders.GetUsersByRoleQry);
		}
	}
}
