using System.Net;
using System.Net.Sockets;
using Renci.SshNet;
using Renci.SshNet.Security;
using Renci.SshNet.Security.Cryptography;
using System.Security.Cryptography;

namespace SeamlessKVM.Net.Ssh
{
    /// <summary>
    /// The local end of a connection, which the SSH package's ConnectionInfo does not expose: the
    /// address this machine routes to the remote host from, with port 0.
    /// </summary>
    static class ConnectionInfoExtensions
    {
        /// <summary>
        /// The listeners' SSH package names an RSA host key by its signature algorithm
        /// (rsa-sha2-512, rsa-sha2-256) inside the key data, where this package expects ssh-rsa; the
        /// key is read whatever its name and checked with the signature the algorithm names.
        /// </summary>
        public static void AcceptRsaHostKeysNamedBySignature(this ConnectionInfo info)
        {
            foreach (var (name, hash) in new[] { ("rsa-sha2-512", HashAlgorithmName.SHA512), ("rsa-sha2-256", HashAlgorithmName.SHA256) })
            {
                info.HostKeyAlgorithms[name] = data =>
                {
                    var key = new RsaKey(new SshKeyData("ssh-rsa", new SshKeyData(data).Keys));
                    return new KeyHostAlgorithm("ssh-rsa", key, new RsaDigitalSignature(key, hash));
                };
            }
        }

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
