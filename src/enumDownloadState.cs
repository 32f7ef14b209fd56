/*
 * eConversonFormat picks the output extension and argument template in cVideoConvertor, and
 * eProgressState is the state carried by each ProgressEventArgs.
 */
namespace FastVideoConvertor
{
    public enum enumDownloadState
    {
        NotStarted = 0,
        Downloading = 1,
        Paused = 2,
        Stopped = 3,
        Completed = 4,
        ErrorOccured = 5,
    }

    public enum eConversonFormat
    {
        eIphone,
        eAndroid,
        e3gp,
        ePSP,
        eAVI,
        eMP3,
    }

    public enum eProgressState
    {
        eNone = 0,
        eProgress = 1,
        eCompleted = 2,
        eStopped = 3,
        eError = 4,
    }
}
