using System.Net;
using SeamlessKVM.Common.Proto;

namespace SeamlessKVM.Net
{
    /// <summary>
    /// Keeps the links to the cluster's remote clients, queues connect tasks and runs the listener.
    /// </summary>
    public interface IRemoteConnectionManager
    {
        event EventHandler<string> RemoteConnectionStarted;

        Task<Exception> EnqueueNewConnectTask(IPEndPoint ep, SetupType setup, string ClusterId, long clustertimestamp, bool IsUserActive = false, bool InviteClientFlag = false,
            CancellationTokenSource cts = null, bool IsResume = false, bool IsKnowhost = false, string ClientId = "");
        bool Exist(string clientId);
        void Remove(string clientId);
        BaseClusterCommand GetHelloResponse(IPEndPoint ep, SetupType setup);
        void RemoveAll();
        void RemoveConnection(IRemoteConnection connection);
        void RetryToReconnect(string clientId);
        void Send(string clientId, BaseClusterCommand cmd);
        bool SendAll(BaseClusterCommand cmd);
        void SendAllandWaitResponseforDissconnect(BaseClusterCommand cmd);
        BaseClusterCommand SendAndWaitResponse(string clientId, BaseClusterCommand cmd);
        void SetConnection(string clientId, IRemoteConnection newConnection);
        void StartDirect(IPEndPoint ep, string remoteClientId);
        bool StartListen(int port);
        void StopListen();
        void cancelretry();
        string getRemotehostip(string clientId);
    }
}
