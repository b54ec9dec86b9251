namespace Telerik.Cms.Web.UI
{
	/// <summary>
	/// Represents a data-bound source control that can supply MainMenu data to data-bound controls.
	/// </summary>
	public class MainMenuDataSource : System.Web.UI.DataSourceControl
	{
		private MainMenuSourceView sourceView;

		/// <summary>
		/// Gets a specific named view of the data associated with the main menu data source.
		/// </summary>
		/// <param name="viewName">A specific view name to return.</param>
		/// <returns>The MainMenuSourceView for getting the main menu records</returns>
		override protected System.Web.UI.DataSourceView GetView(string viewName)
		{
			if ( sourceView == null ) 
				sourceView = new MainMenuSourceView(this, string.Empty);
			return sourceView;
		}

		/// <summary>
		/// Gets a collection of all the available data views of the main menu data source.
		/// </summary>
		/// <returns>Names of data-bound views</returns>
		override protected System.Collections.ICollection GetViewNames()
		{
			return new string[] { MainMenuSourceView.DefaultViewName };
		}
	}
}
