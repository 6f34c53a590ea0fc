using SeamlessKVM.Common.Proto;
using SeamlessKVM.Net.Connect;

namespace AuthHandlers
{
    /// <summary>
    /// Runs one connect exchange with the options given and keeps the peer's answer.
    /// </summary>
    internal interface IRemoteConnector
    {
        BaseClusterCommand Response { get; }
        void StartWithOptions(RemoteConnectorOptions options);
    }

    /// <summary>
    /// Runs one connect exchange over streams already open and keeps the peer's answer.
    /// </summary>
    internal interface IRemoteConnectTask
    {
        BaseClusterCommand Response { get; }
        void StartWithStream(Stream streamClientRead, Stream streamServerRead, string clusterId = "", long ClusterTimeStamp = 0L);
    }
}
