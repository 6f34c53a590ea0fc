namespace DorreTia.Utility
{
    /// <summary>
    /// Provides functionality to manage windows positions and move them between screens
    /// </summary>
    public interface IWindowManager
    {
        /// <summary>
        /// Sets the screen management service used by this manager
        /// </summary>
        /// <param name="screenService">The screen service to use</param>
        void SetScreenService(IScreenService screenService);

        /// <summary>
        /// Sets window position on a specific monitor
        /// </summary>
        /// <param name="window">Window to move</param>
        /// <param name="monitorIndex">Target monitor index</param>
        /// <param name="x">X position relative to the target monitor</param>
        /// <param name="y">Y position relative to the target monitor</param>
        void SetWindowPositionOnMonitor(IWindowWrapper window, int monitorIndex, int x, int y);
    }
}
