using DDMExtension;

namespace BRANOVIO._0_UX
{
    /// <summary>
    /// The state of the display manager's background (ready, processing, monitor not found, ...)
    /// that the notification area shows and the UI waits on: the background window's worker's
    /// status, Processing until the worker runs.
    /// </summary>
    public static class NotifyIconHandler
    {
        public static ClassMainBackground.MainBackgroundStatus status =>
            ApplicationStartUp.worker?.GetDDMStatus() ?? ClassMainBackground.MainBackgroundStatus.Processing;
    }
}
