using System.Net;
using System.Net.Sockets;
using Renci.SshNet;

namespace SeamlessKVM.Net.Ssh
{
    /// <summary>
    /// The local end of a connection, which the SSH package's ConnectionInfo does not expose: the
    /// address this machine routes to the remote host from, with port 0.
    /// </summary>
    static class ConnectionInfoExtensions
    {
        extension(ConnectionInfo info)
        {
            public IPEndPoint LocalEndPoint
            {
                get
                {
                    if (info == null || !IPAddress.TryParse(info.Host, out var remote)) return null;
                    using var probe = new Socket(remote.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
                    probe.Connect(remote, info.Port);
                    return new IPEndPoint(((IPEndPoint)probe.LocalEndPoint).Address, 0);
                }
            }
        }
    }
}
