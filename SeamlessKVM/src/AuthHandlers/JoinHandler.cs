using System.Net;
using App.Kvm;
using SeamlessKVM.Common.Proto;

namespace AuthHandlers
{
    /// <summary>
    /// Builds and answers the join exchange that adds a client to the cluster.
    /// </summary>
    internal interface JoinHandler
    {
        BaseClusterCommand CreateJoinCommand(IAppController core, IPEndPoint remoteEp, SetupType type, bool useRemoteBitmap, string clusterId);

        BaseClusterCommand HandleJoin(ulong messageId, CommandJoin message, IAppController core, IPEndPoint remoteEp,
            IPEndPoint remoteTcpEp, Stream streamWrite, Stream streamRead);

        void HandleJoinResponse(BaseClusterCommand response, IAppController core, IPEndPoint remoteUdpEp, IPEndPoint remoteEp, Stream streamRead,
            Stream streamWrite);
    }
}
