namespace Telerik.FileManager

{ 
    /// <summary>
    /// Specifies the type of the file system instance.
    /// </summary>
    public enum FileSystemObjectType : byte
    {
        Unknown = 0,
        Folder = 1,
        File = 2
    }
}
