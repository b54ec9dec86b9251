namespace Telerik.Cms
{
	/// <summary>
	/// Summary description for IContentContainer.
	/// </summary>
	public interface IContentContainer
	{
		/// <summary>
		/// Content is untyped, so callers must cast it to whatever the implementer stores.
		/// </summary>
		object Content
		{
			get;
			set;
		}
	}
}
