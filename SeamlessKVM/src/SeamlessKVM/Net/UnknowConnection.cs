/*
 * Holds a remote connection's endpoint, two read streams and a client-side flag, all set only
 * through the constructor.
 */
using System.IO;
using System.Net;
using System.Threading;
using Timer = System.Timers.Timer;
using Microsoft.Win32;
using System.ServiceProcess;
using System.Windows.Forms;
using SeamlessKVM.Common.Proto;
using ClusterHost;
using SeamlessKVM.Net.Connect;

namespace SeamlessKVM.Net {
    public partial class UnknowConnection : IRemoteConnection {
        public readonly IPEndPoint RemoteEp;
        private readonly Stream _streamClientRead;
        private readonly Stream _streamServerRead;
        /// <summary>
        /// Unlike the other fields, this flag is not readonly, so it can be reassigned after
        /// construction.
        /// </summary>
        private bool _isClientConnection;

        public string ClientId { get; set; }

        public bool IsDisconnect { get; set; }

        public delegate void startConnect(RemoteConnectorOptions options);

        /// <summary>
        /// Stores each argument as given, with no null checks.
        /// </summary>
        public UnknowConnection(IPEndPoint remoteEp, Stream streamClientRead, Stream streamServerRead, bool isClientConnection) {
            RemoteEp = remoteEp;
            _streamClientRead = streamClientRead;
            _streamServerRead = streamServerRead;
            _isClientConnection = isClientConnection;
        }
    }
}
