namespace Telerik.Cms.Web.UI
{
	using System;
	using System.Collections;
	using System.Data;
	using System.Web.UI;
	using Telerik.Cms;
	using Telerik.Cms.Resources;
	using Telerik;

	using Telerik.Security;


	public class MainMenuSourceView : System.Web.UI.DataSourceView
	{
		public static string DefaultViewName = "MainMenuView"; 

		public MainMenuSourceView(System.Web.UI.IDataSource owner, string name)
			: base(owner, MainMenuSourceView.DefaultViewName)
		{
		}

		/// <summary>
		/// Retrieves data from the associated data source.
		/// </summary>
		/// <returns>A view of the menu items</returns>
		/// <param name="arguments">A DataSourceSelectArguments instance of arguments that are passed to the SelectMethod of a DataSourceView defined by the DataSourceView.Select method.</param>
		/// <remarks>
		///		This method tells us what nodes are in our control
		/// </remarks>
		protected override IEnumerable ExecuteSelect(DataSourceSelectArguments arguments)
		{
			int nodeId = 0;
			CmsGlobalPermission p = new CmsGlobalPermission(GlobalRights.ManageUsers);
			bool manageUsersPerm = p.CheckDemand();
			bool manageFilesPerm = p.CheckDemand(8);

			int modules = 0;
			DataRow modulesRow = null;
			DataTable dt = new DataTable();
			dt.Columns.Add(new DataColumn("ID", typeof(Int32)));
			dt.Columns.Add(new DataColumn("ParentID", typeof(Int32)));
			dt.Columns.Add(new DataColumn("Text", typeof(String)));
			dt.Columns.Add(new DataColumn("NavigateUrl", typeof(String)));
			dt.Columns.Add(new DataColumn("Value", typeof(string))); // security key of menu item

			/* ** Build the site map. ** */
			dt.Rows.Add(new object[]{1, DBNull.Value, Messages.L0000/*Dashboard*/, "~/Admin/Default.aspx", "mnu_dashboard"});
			dt.Rows.Add(new object[]{2, DBNull.Value, Messages.L0001/*Site Map*/, "~/Admin/Pages.aspx", "mnu_pages_sitemap"});
			if ( ModuleManager.WebModules.Count > 0 )
			{
				modulesRow = dt.Rows.Add(new object[]{3, DBNull.Value, Messages.L0002/*Modules*/, "~/Admin/Modules.aspx", "mnu_modules"});
			}
			if ( manageFilesPerm )
			{
				dt.Rows.Add(new object[]{4, DBNull.Value, Messages.L0003/*Files*/, "~/Admin/Files.aspx", "mnu_files"});
			}
			if ( manageUsersPerm )
			{
				dt.Rows.Add(new object[]{5, DBNull.Value, Messages.L0004/*Administration*/, "~/Admin/CmsAdmin/Users.aspx", "mnu_admin"});
				nodeId = 500;
				if ( manageUsersPerm )
				{
					dt.Rows.Add(new object[]{nodeId++, 5, Messages.L0007/*User Management*/, "~/Admin/CmsAdmin/Users.aspx", "mnu_admin_users"});
				}
				dt.Rows.Add(new object[]{nodeId++, 5, "Workflow settings", "~/Admin/CmsAdmin/Default.aspx", "mnu_admin_general"});
			}
			dt.Rows.Add(new object[]{6, DBNull.Value, Messages.L0005/*Preview Site*/, "~/Admin/Live.aspx", "mnu_live"});

			/* ** Pages menu ** */
			nodeId = 200;
			dt.Rows.Add(new object[]{nodeId++, 2, Messages.L0013/*Pages*/, "~/Admin/Pages.aspx", "mnu_pages"});

			/* templates and model - pages */
			dt.Rows.Add(new object[]{nodeId++, 2, Messages.L0012/*Templates*/, "~/Admin/Templates.aspx", "mnu_pages_templates"});


			/* ** Modules menu ** */
			nodeId = 300;
			foreach( IWebModule wm in ModuleManager.WebModules.Values )
			{
				if (!Util.CheckMinimalPermissions(wm) )
					continue;
				dt.Rows.Add(new object[]{nodeId++, 3, wm.Title, "~/Admin/Modules.aspx?module=" + wm.Name, "mnu_modules_" + wm.Name});
				++modules;
			}
			if ( (modulesRow != null) && (modules == 0) )
				dt.Rows.Remove(modulesRow);

			dt.AcceptChanges();

			return new DataView(dt);

		}
	}
}
