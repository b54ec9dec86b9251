namespace Telerik.SystemTools
{
	public enum DotNetVersion
	{
		AlwaysInstall,
		NET1,
		NET2
	}

    /// <summary>
    /// Defines the possible EntryProperties for the virtual directory.
    /// </summary>
    public enum EntryProperties : int
    {
        None = 0x00000001,
        NotAnonymous = 0x00000002,
        AllowDebugging = 0x00000004,
        FriendlyName = 0x00000008,
        All = NotAnonymous | AllowDebugging | FriendlyName
    }
}
