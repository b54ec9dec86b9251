namespace Telerik.Cms
{
    /// <summary>
    /// Identifies the site variables.
    /// </summary>
    public enum Variables
    {
        HomePage,
        HomePageID,
    }
}
