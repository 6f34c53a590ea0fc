namespace SeamlessKVM.FileTransfer.DownloadServerState
{
    /// <summary>
    /// What the download server's states act on.
    /// </summary>
    public interface IContext
    {
        BaseState State { get; set; }
        bool ServerLocked { get; set; }
        bool ServerStarted { get; }
        int ConnectionCount { get; }
        void StartServer(int port);
        void StopServer();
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
