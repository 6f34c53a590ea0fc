using SeamlessKVM.Common;

namespace SeamlessKVM.FileTransfer
{
    /// <summary>
    /// Downloads files from other clients into a folder of this client.
    /// </summary>
    public interface IDownloadManager
    {
        event EventHandler<SKvmFileDownloadForUi> Downloading;
        event EventHandler<SKvmFileOverwritePromptArg> OverwritePrompt;

        void Start(int port);
        void Stop();
        uint Request(string sourceClientId, List<string> sourcePaths, string dstFolder);
        void ErrorRequest(string sourceClientId, List<string> sourcePaths, string dstFolder, SKvmFileDownloadForUi.DownloadStatus status);
        void CancelRequest(uint requestId, string host, string srcPath, string destPath);
        void CancelAllRequests();
        Dictionary<string, int> GetEventHandlersSubscribeCount();
    }
}
