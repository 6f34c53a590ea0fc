/*
 * Builds and reads the hello handshake that comes before joining. BuildHello creates the local
 * client's Hello, and HandleHello answers one on the receiving host with the cluster id, protocol
 * version, active state and active client address. ParseHelloResponse turns the reply into a
 * HelloResult or throws.
 */
using System;
using System.Net;
using App.Kvm;
using SeamlessKVM.Common;
using SeamlessKVM.Common.Proto;

namespace ClusterHost;

internal class HelloCommands
{
    /// <summary>
    /// Carries the parse result; isOnline and clusterid are set only when the responder reports
    /// itself online.
    /// </summary>
    public class HelloResult
    {
        public bool HasRedirect = false;
        public IPAddress RedirectIp;
        public bool isOnline;
        public string clusterid;
    }

    public static BaseClusterCommand BuildHello(IAppController core, string tag, long timestamp)
    {
        var cl = core.GetLocalClient();
        return CommandFactory.CreateHello(cl.ClientId, cl.ProtocolMajorVersion, cl.ProtocolMinorVersion, tag, timestamp);
    }


    public static BaseClusterCommand HandleHello(BaseClusterCommand command, IAppController core)
    {
        if (command.Type == BaseClusterCommand.Types.Type.Hello)
            lock (SyncLocks.CLUSTER)
            {
                var cluster = core.GetCluster();
                (uint major, uint minor) = cluster.GetLatestProtocolVersion();
                // A resuming client is refused with ClientNotExist only when this host's timestamp
                // for that cluster is not older than the hello's and IsClusterMatch fails. A
                // stored 8 against a hello at 8 or 5 checks membership, while a hello at 9 skips
                // the check.
                if (!string.Empty.Equals(command.Hello.ResumeClusterId))
                {
                    var clusterId = command.Hello.ResumeClusterId;
                    var clusterTs = core.GetClusterTimestamp(clusterId);
                    if (!(clusterTs < command.Hello.ResumeClusterTimestamp))
                        if (!core.IsClusterMatch(clusterId, command.Hello.ClientId))
                            return CommandFactory.CreateErrorWithMessage(command.Id, ErrorType.ClientNotExist, "", "");
                }

                return CommandFactory.CreateHelloResponse(command.Id, cluster.ClusterId, cluster.Local.ClientId, major, minor,
                    cluster.IsActive(), GetActiveClientIp(cluster), core.IsRunning());
            }

        // Any command other than Hello gets a BadProtocol error carrying the same id.
        return CommandFactory.CreateErrorWithMessage(command.Id, ErrorType.BadProtocol, "", "");
    }

    //获取当前连接的ip地址
    private static string GetActiveClientIp(Cluster cluster)
    {
        // When the cluster reports itself active, the address is empty. Otherwise the remote that
        // matches ActiveClientId supplies it, and a missing remote is logged and also gives an
        // empty string.
        if (cluster.IsActive())
            return string.Empty;
        var remoteClient = cluster.GetRemote(cluster.ActiveClientId);
        if (remoteClient != null)
        {
            return remoteClient.Ep.Address.ToString();
        }

        SKvmLogger.Error("Failed to get active client ip");
        return string.Empty;
    }

    public static HelloResult ParseHelloResponse(BaseClusterCommand response)
    {
        if (response.Type == BaseClusterCommand.Types.Type.HelloResponse)
            return ProcessHelloResponse(response.HelloResponse);
        if (response.Type == BaseClusterCommand.Types.Type.Error) throw ErrorMapper.ToException(response.Error);
        throw new SKvmException.BadProtocolException();
    }

    private static HelloResult ProcessHelloResponse(CommandHelloResponse message)
    {
        CreateResult(message);
        // Only the major version must equal this build's PROTOCOL_MAJOR_VERSION; a mismatch throws
        // IncompatibleProcotolException.
        CheckProtocolVersion(message);
        return CreateResult(message);
    }

    private static void CheckProtocolVersion(CommandHelloResponse message)
    {
        if (CommandFactory.PROTOCOL_MAJOR_VERSION != message.ProtocolMajorVersion)
            throw new SKvmException.IncompatibleProcotolException();
    }

    private static HelloResult CreateResult(CommandHelloResponse message)
    {
        var result = new HelloResult();
        if (message.IsOnline)
        {
            result.isOnline = true;
            // An empty cluster id leaves clusterid null.
            if (!string.IsNullOrEmpty(message.ClusterId)) result.clusterid = message.ClusterId;
        }

        return result;
    }
}
