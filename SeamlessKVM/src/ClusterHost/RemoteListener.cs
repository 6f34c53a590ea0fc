/*
 * Accepts incoming direct connections, each arriving as two SSH channels from one peer: one on
 * NetworkPort and one on NetworkWritePort. Start opens a listener per port and launches three
 * tasks. Two accept loops file each new stream into a pool keyed by the peer's IP address. Monitor
 * wakes when an accept loop fills the second half of an entry, takes every complete pair out of
 * the pool and runs a PendingConnection handshake on each on its own task, tracking it until
 * OnComplete. Stop cancels the loops, stops the listeners and handshakes, closes unpaired streams
 * and waits for the tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Net;
using System.Threading.Tasks;
using System.Threading;
using App.Kvm;
using AuthHandlers;
using SeamlessKVM;
using SeamlessKVM.Net;
using SeamlessKVM.Net.Ssh;

namespace ClusterHost
{
    /// <summary>
    /// Listen for incoming connection request from remote connection manager
    /// </summary>
    internal class RemoteListener
    {

        private readonly IAppController _core;

        private readonly int _port;
        private TcpListener _listener;

        /// <summary>
        /// Listener on NetworkPort; streams it accepts fill the StreamClientRead slot, the side the
        /// remote connector reads replies from.
        /// </summary>
        private SshListener _securedListenerRX;
        /// <summary>
        /// Listener on NetworkWritePort; streams it accepts fill the StreamServerRead slot.
        /// </summary>
        private SshListener _securedListenerTX;

        private Task _task;

        private JoinHandler _joinhandler;

        private IRemoteConnectionManager _remoteConnectionManager;

        /// <summary>
        /// Makes a second Start a no-op; set only after both listeners and the tasks are up, and
        /// cleared at the end of Stop.
        /// </summary>
        private bool _running = false;

        /// <summary>
        /// Shared by all three tasks; Start replaces it once cancelled, because a cancelled source
        /// cannot be un-cancelled.
        /// </summary>
        CancellationTokenSource _cts = new CancellationTokenSource();

        private object _pendingConnectionLock = new object();
        /// <summary>
        /// Handshakes started by Monitor and not yet complete; OnPendingConnectionComplete removes
        /// entries and Stop stops whatever remains.
        /// </summary>
        private List<PendingConnection> _pendingConnections = new List<PendingConnection>();
   
        // try and match a stream pair
        public class StreamPair
        {
            /// <summary>
            /// Either field stays null until its side from that peer address has been accepted.
            /// </summary>
            public SshListenerStream StreamClientRead;
            public SshListenerStream StreamServerRead;
            public StreamPair(SshListenerStream rxc, SshListenerStream txs)
            {
                StreamClientRead = rxc;
                StreamServerRead = txs;
            }
            public void CloseStreams()
            {
                StreamClientRead?.Close();
                StreamServerRead?.Close();
            }
        }

        private object _streamPairPoolLock = new object();
        /// <summary>
        /// Holds at most one pair per IPAddress, so streams are matched by address alone, not by
        /// port; always accessed under _streamPairPoolLock.
        /// </summary>
        private Dictionary<IPAddress, StreamPair> _streamPairPool = new Dictionary<IPAddress, StreamPair>();

        /// <summary>
        /// Holds the ContinueWith tasks, which complete once their loop has ended, whatever its
        /// outcome.
        /// </summary>
        private Task[] _tasks = new Task[3];

        /// <summary>
        /// Set by an accept loop that completes an existing entry and by Stop; several Sets before
        /// Monitor waits collapse into one wake, which is enough because Monitor scans the whole
        /// pool.
        /// </summary>
        AutoResetEvent _streamPairAdded = new AutoResetEvent(false);

        public RemoteListener(IAppController core, int port, JoinHandler j, RemoteConnectionManager r)
        {
            _core = core;
            _port = port;
            _joinhandler = j;

            _remoteConnectionManager = r;
        }

        /// <summary>
        /// Returns true when already running or when both listeners started; on any exception it
        /// logs, returns false and leaves _running false.
        /// </summary>
        public bool Start()
        {
            if (_running)
            {
                return true;
            }

            if (_cts.IsCancellationRequested)
            {
                _cts = new CancellationTokenSource();
            }

            try
            {
                _securedListenerRX = new DevTunnelsSshListener(IPAddress.Any, _core.NetworkPort, _core.GetSessionState(), null);
                _securedListenerRX.Start();

                _securedListenerTX = new DevTunnelsSshListener(IPAddress.Any, _core.NetworkWritePort, _core.GetSessionState(), null);
                _securedListenerTX.Start();

                AddMonitor();

                _running = true;
                return true;
            }
            catch (Exception e)
            {
                SKvmLogger.Error(e, "Remote listener Start() error");
                return false;
            }

        }

        private void AddMonitor()
        {
            SKvmLogger.Debug("Remote secure listener start");
            // Clears any signal still pending, for example from Stop, so Monitor's first wait
            // blocks until a pair is actually completed.
            _streamPairAdded.Reset();

            //repeatedly accept tcp connections until cancellation is requested
            _tasks[0] = Task.Factory.StartNew(AddStreamClientRead, _cts.Token).ContinueWith(LogClientReadStatus);
            // If the token is already cancelled, StartNew does not run the loop, but the
            // continuation still runs and logs the Canceled status.
            _tasks[1] = Task.Factory.StartNew(AddStreamServerRead, _cts.Token).ContinueWith(LogServerReadStatus);
            _tasks[2] = Task.Factory.StartNew(Monitor, _cts.Token).ContinueWith(LogPendingStatus);
        }

        private void AddStreamClientRead()
        {
            while (!_cts.IsCancellationRequested)
            {
                try
                {
                    // Blocks until a peer opens a channel on NetworkPort; an exception here is
                    // logged and the loop goes on until cancellation.
                    var streamClientRead = _securedListenerRX.AcceptSocket();
                    SKvmLogger.Debug($"Add streamClientRead {streamClientRead}");

                    lock (_streamPairPoolLock)
                    {
                        var ip = streamClientRead.RemoteEp.Address;
                        // An entry for this address means a write-port stream from the same peer
                        // came first. Example: peer A's write stream creates {null, tx}, then A's
                        // read stream fills the slot and Set lets Monitor take the pair. If the
                        // slot was already filled, the new stream replaces it.
                        if (_streamPairPool.ContainsKey(ip))
                        {
                            _streamPairPool[ip].StreamClientRead = streamClientRead;
                            _streamPairAdded.Set();
                        }
                        else
                        {
                            var p = new StreamPair(streamClientRead, null);
                            _streamPairPool.Add(ip, p);
                        }
                    }
                }
                catch (Exception ex)
                {
                    SKvmLogger.Error(ex, "excetpion in Add-streamClientRead task");
                }
            }
        }
        private void AddStreamServerRead()
        {
            while (!_cts.IsCancellationRequested)
            {
                try
                {
                    var streamServerRead = _securedListenerTX.AcceptSocket();
                    SKvmLogger.Debug($"Add streamServerRead {streamServerRead}");

                    lock (_streamPairPoolLock)
                    {
                        var ip = streamServerRead.RemoteEp.Address;
                        // Mirrors the read side: this fills the server-read slot of an existing
                        // entry and wakes Monitor, or parks a new half pair.
                        if (_streamPairPool.ContainsKey(ip))
                        {
                            _streamPairPool[ip].StreamServerRead = streamServerRead;
                            _streamPairAdded.Set();
                        }
                        else
                        {
                            var p = new StreamPair(null, streamServerRead);
                            _streamPairPool.Add(ip, p);
                        }
                    }
                }
                catch (Exception ex)
                {
                    SKvmLogger.Error(ex, "excetpion in Add-streamServerRead task");
                }
            }
        }

        private void Monitor()
        {
            while (!_cts.IsCancellationRequested)
            {
                // After a wake caused by Stop the pool is empty, so the loop condition sees the
                // cancellation and Monitor returns.
                _streamPairAdded.WaitOne();

                // put it in private pool to improve process continuiety 
                List<KeyValuePair<IPAddress, StreamPair>> l = new List<KeyValuePair<IPAddress, StreamPair>>();
                lock (_streamPairPoolLock)
                {
                    // Only entries with both sides set are removed, and half pairs stay parked;
                    // removing them under the lock hands each pair to exactly one
                    // PendingConnection.
                    l = _streamPairPool.Where(a => a.Value.StreamClientRead != null && a.Value.StreamServerRead != null).ToList();
                    foreach (var p in l)
                    {
                        _streamPairPool.Remove(p.Key);
                    }
                }

                foreach(var p in l)
                {
                    SKvmLogger.Debug("Start PendingConnection " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.IP, p.Key) }));

                    PendingConnection pc = new PendingConnection(p.Value.StreamClientRead, p.Value.StreamServerRead, _core, _joinhandler);
                    // Subscribed before the handshake starts, so its completion takes it off
                    // _pendingConnections.
                    pc.OnComplete += OnPendingConnectionComplete;

                    lock (_pendingConnectionLock)
                    {
                        _pendingConnections.Add(pc);
                    }

                    // put starting pending connection in separate thread because ability to accept a new connection should not be affected by the hanshake of this current pending connection
                    Task.Run(() => pc.RunPendingConnection());
                }
            }
        }

        private void LogClientReadStatus(Task t)
        {
            SKvmLogger.Debug($"Add-streamClientRead task status={t.Status}");
        }

        private void LogServerReadStatus(Task t)
        {
            SKvmLogger.Debug($"Add-streamServerRead task status={t.Status}");
        }

        /// <summary>
        /// Senders that are not a PendingConnection are ignored.
        /// </summary>
        private void OnPendingConnectionComplete(object sender, EventArgs e)
        {
            PendingConnection p = sender as PendingConnection;
            if (p != null)
            {
                p.OnComplete -= OnPendingConnectionComplete;
                lock (_pendingConnectionLock)
                {
                    SKvmLogger.Debug("Pending connection complete " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(p.RemoteEp) }));
                    _pendingConnections.Remove(p);
                }
            }
        }

        private void LogPendingStatus(Task t)
        {
            SKvmLogger.Debug($"Start-PendingConnection task status={t.Status}");
        }

        /// <summary>
        /// Cancels first so each loop ends at its next check, then stops the listeners and running
        /// handshakes. It closes parked half pairs and finally sets the event so Monitor can return
        /// before WaitAll.
        /// </summary>
        public void Stop()
        {
            _cts?.Cancel();
            _listener?.Stop();
            try
            {
                _securedListenerRX?.Stop();
            }
            catch (Exception e)
            {
                SKvmLogger.Error(e, "Remote secure listener error on stop _securedListenerRX");
            }

            try
            {
                _securedListenerTX?.Stop();
            }
            catch (Exception e)
            {
                SKvmLogger.Error(e, "Remote secure listener error on stop _securedListenerTX");
            }

            lock (_pendingConnectionLock)
            {
                // Iterates over a copy so the loop is unaffected if stopping a connection removes
                // it through OnComplete on this thread, which the reentrant lock allows.
                List<PendingConnection> l = new List<PendingConnection>(_pendingConnections);
                foreach (var c in l)
                    c.Stop();
            }

            lock (_streamPairPoolLock)
            {
                foreach(var p in _streamPairPool)
                    p.Value.CloseStreams();
                // Unpaired streams are closed before the entries are dropped, since after Clear
                // nothing here refers to them.
                _streamPairPool.Clear();

                _streamPairAdded.Set(); // let go child task
            }

            try
            {
                // Any exception, including the one raised for a null slot when Start never reached
                // AddMonitor, is logged rather than thrown.
                Task.WaitAll(_tasks);
            }
            catch (Exception e)
            {
                SKvmLogger.Error(e, "Remote secure listener error");
            }

            SKvmLogger.Debug("Remote secure listener end");
            _running = false;
        }
    }
}
