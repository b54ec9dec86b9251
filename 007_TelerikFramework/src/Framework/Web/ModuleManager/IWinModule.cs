namespace Telerik
{
	/// <summary>
	/// Module interface for modules of Windows (desktop) tools
	/// </summary>
	public interface IWinModule : IModule
	{
	}
}
