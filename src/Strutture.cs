/*
 * Defines the update phases, which end in completed or failed, and the server kinds, Http or Ftp,
 * that the control passes to the updater.
 */
namespace BurracoWebUpdaterZIP
{
    public enum UpdateState
    {
        PhaseUndefined = 0,

        PhaseDeleteBurracoFile,
        
        PhaseDownloadUpdateList,
        PhaseDownloadUpdateListCompleted,

        PhaseDownloadingUpdateList,
        PhaseDownloadFiles,
        PhaseCompareVersion,
        PhaseDeleteUpdateList,
        PhaseUpdateFiles,
        PhaseDecompressFiles,

        UpdateCompleted,
        UpdateFailed
    }

    public enum ServerType
    {
        Undefined = 0,
        Http,
        Ftp
    }
}
