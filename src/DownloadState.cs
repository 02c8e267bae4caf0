/*
 * Enumerates download stages, from Undefined (zero, the default) through started, in progress and
 * completed.
 */
namespace BurracoWebUpdaterZIP
{
    public enum DownloadState
    {
        Undefined = 0,

        DownloadStarted,

        Downloading,

        DownloadCompleted
    }
    
}
