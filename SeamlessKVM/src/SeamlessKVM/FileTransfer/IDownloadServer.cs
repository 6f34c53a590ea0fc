using SeamlessKVM.Common.Proto;

namespace SeamlessKVM.FileTransfer
{
    /// <summary>
    /// Serves the files this client offers to the others, limited to a white list of paths.
    /// </summary>
    public interface IDownloadServer
    {
        void Start(int port);
        void Stop();
        void Lock();
        void Unlock();
        void SetWhiteListPaths(List<FileItem> paths);
        bool IsInWhiteListPaths(string path, out int reason);
        BaseClusterCommand GetResponse(ulong cId, string requestClientId, string filePath);
    }
}
