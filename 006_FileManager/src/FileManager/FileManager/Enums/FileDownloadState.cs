/*
 * Each download-state value contains the fsLocked bit, so a fsLocked test matches them.
 */
namespace Telerik.FileManager

{ 
    using System;

    [Flags]
    public enum FileDownloadState
    {
        fsClear = 0x0001,
        fsLocked = 0x0002,
        fsDownloadInProgress = 0x0006,
        fsDownloadBroken = 0x000A,
        fsDownloadFinished = 0x0012
    }
}
