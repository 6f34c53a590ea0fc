/*
 * Holds a remote peer's IP endpoint in one public field.
 */
using System.Net;

namespace ClusterHost;

internal class RemoteEndpointInfo {
    public IPEndPoint RemoteEp;
}
