namespace SeamlessKVM.FileTransfer.DownloadManagerState
{
    /// <summary>
    /// What the download manager's states act on.
    /// </summary>
    public interface IContext
    {
        BaseState State { get; set; }
        int ConnectionCount { get; }
        void StartManager(int port);
        void StopManager();
        void CancelNonStartedRequest();
    }

    public enum Status
    {
        Invalid,
        Init,
        Offline,
        Online,
        Locked,
    }
}
