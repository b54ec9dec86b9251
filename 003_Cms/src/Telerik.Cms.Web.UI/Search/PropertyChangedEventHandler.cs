namespace Telerik.Cms.Web.UI
{
    /// <summary>
    /// Defines a callback method for the property changed event.
    /// </summary>
    public delegate void PropertyChangedEventHandler(object source, PropertyChangedEventArgs e);
}
