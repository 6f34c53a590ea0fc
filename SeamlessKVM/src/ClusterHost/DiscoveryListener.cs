/*
 * Answers and collects UDP discovery traffic on one socket. Start binds LocalEp and runs
 * ListenLoop on the thread pool, which hands each datagram to HandleDatagram on its own task.
 * Pings that pass MatchesCriteria get a pong sent back to the sender, and pongs are filed into the
 * ReportCollector under their report tag. Send puts prepared bytes on BroadcastEp from the same
 * socket. Failures are reported upward through ErrorRestart, and a UDP flood in the loop stops the
 * listener and raises ErrorLock with a time one day ahead.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using App.Kvm;
using SeamlessKVM.Common;
using SeamlessKVM.Common.Proto;

namespace ClusterHost;

internal class DiscoveryListener
{
    private readonly IAppController _core;

    public readonly IPEndPoint LocalEp; // private listen endpoint to receive response, assigned by OS
    public readonly IPEndPoint BroadcastEp; // global multicast endpoint for cluster discovery

    private ReportCollector _reportCollector;

    private UdpClient _udpClient;
    private CancellationTokenSource _listenCts;
    public event EventHandler ErrorRestart;
    public event EventHandler<DateTime> ErrorLock;
    /// <summary>
    /// Guards Start and Stop so that repeated calls are no-ops. Stop resets it, so a stopped
    /// listener can be started again with a new socket.
    /// </summary>
    private bool _started = false;

    public DiscoveryListener(IAppController coreService, IPEndPoint localEp, IPEndPoint broadcastEp, ReportCollector reportCollector)
    {
        _core = coreService;
        LocalEp = localEp;
        BroadcastEp = broadcastEp;
        _reportCollector = reportCollector;
    }


    public void Start()
    {
        if (_started) return;
        _started = true;
        // Multicast loopback is off and broadcast is on, so Send can reach BroadcastEp from this
        // socket.
        _udpClient = new UdpClient(LocalEp)
        {
            MulticastLoopback = false,
            EnableBroadcast = true
        };
        _listenCts = new CancellationTokenSource();
        Task.Run(() => ListenLoop(_listenCts.Token));
    }


    /// <summary>
    /// Runs on one thread-pool task per datagram. An exception is not thrown; it is stored through
    /// the two ref parameters, which point at ListenLoop's locals.
    /// </summary>
    private void HandleDatagram(byte[] data, IPEndPoint remoteEp, ref bool _hasError, ref Exception taskException)
    {
        try
        {
            SKvmLogger.Debug($"ListenerTask_CmdPcs local={SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(LocalEp) })} remote={SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(remoteEp) })} length={data.Length}");
            // A datagram whose source equals LocalEp is only logged, so this host ignores its own
            // traffic.
            if (LocalEp.Equals(remoteEp))
            {
                if (SKvmLogger.VERBOSE_DISCOVERY)
                    SKvmLogger.Verbose($"Discovery receive local={SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(LocalEp) })} remote={SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(remoteEp) })} length={data.Length}");
            }
            else
            {
                if (SKvmLogger.VERBOSE_DISCOVERY)
                    SKvmLogger.Verbose($"Discovery receive local={SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(LocalEp) })} remote={SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(remoteEp) })} length={data.Length}");

                var message = DiscoveryMessageCodec.Decode(data);
                // Data that cannot be decoded gives null and is dropped; discovery types other
                // than Ping and Pong are ignored.
                if (message == null)
                    return;
                if (message.Type == BaseDiscoveryCommand.Types.Type.Ping)
                    HandlePing(message.ReportTag, message.Ping, remoteEp);
                else if (message.Type == BaseDiscoveryCommand.Types.Type.Pong)
                    HandlePong(message.ReportTag, message.Pong, remoteEp);
            }
        }
        catch (Exception ex)
        {
            _hasError = true;
            taskException = ex;
        }
    }


    private void ListenLoop(CancellationToken token)
    {
        SKvmLogger.Info("Discovery listener start ep=" + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(LocalEp) }));
        var _hasError = false;
        Exception taskException = null;
        // The loop runs until Stop cancels the token. Stop also closes the socket, which makes the
        // blocking Receive throw, and the cancellation check in the general catch then ends the
        // loop.
        while (!token.IsCancellationRequested)
            try
            {
                var remoteEp = new IPEndPoint(IPAddress.Any, 0);
                var data = _udpClient.Receive(ref remoteEp);

                // Handling does not hold up the next Receive. An error stored by a handler task is
                // rethrown here on a later pass, once it is visible, which routes it to the catch
                // blocks below.
                Task.Run(() => HandleDatagram(data, remoteEp, ref _hasError, ref taskException));

                if (_hasError && taskException != null)
                {
                    var pending = taskException;
                    _hasError = false;
                    taskException = null;
                    throw pending;
                }
            }
            catch (SKvmException.UDPFloodException ex)
            {
                // A flood stops the listener, which cancels the token and ends this loop, and
                // applies a UDPFlood security action that lasts until now plus one day; for
                // example, a flood at 10:00 locks until 10:00 the next day.
                SKvmLogger.Error(ex, "UDP flood ep=" + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(LocalEp) }));
                Stop();
                var dt = DateTime.Now;
                dt = dt.AddDays(1);
                _core.ApplySecurity(new SKvmSecurityForUi(SKvmSecurityForUi.SecurityAction.UDPFlood, dt));
                ErrorLock?.Invoke(this, dt); //通知上层
            }
            catch (Exception ex)
            {
                // An error caused by Stop ends the loop quietly. Any other error is logged and
                // raises ErrorRestart, and the loop keeps receiving.
                if (token.IsCancellationRequested) break;
                SKvmLogger.Error(ex, "Discovery listener error ep=" + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(LocalEp) }));
                ErrorRestart?.Invoke(this, null); //通知上层
            }

        SKvmLogger.Info("Discovery listener stop ep=" + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(LocalEp) }));
    }


    private void HandlePing(string tag, CommandPing ping, IPEndPoint remoteEp)
    {
        SKvmLogger.Debug("Receive ping remote=" + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(remoteEp) }));

        // The pong is built under the cluster lock, so its client and cluster fields come from one
        // state. A ping that fails MatchesCriteria returns here with no reply.
        BaseDiscoveryCommand response = null;
        lock (SyncLocks.CLUSTER)
        {
            if (!MatchesCriteria(ping)) return;

            var cl = _core.GetLocalClient();
            var cluster = _core.GetCluster();
            response = DiscoveryCommandFactory.GetPongDiscoveryCommand(tag, cl.ClientId, cl.ClientName, cluster.ClusterId, cluster.ClusterName,
                _core.IsRunning(), IsSameMonitor(ping));
        }
        // 全局锁外进行网络操作

        try
        {
            // The send runs outside the lock. A flood here raises ErrorRestart after stopping, not
            // ErrorLock as in ListenLoop.
            var data = DiscoveryMessageCodec.Encode(response);
            SKvmLogger.Debug("Reply pong remote=" + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(remoteEp) }));
            _udpClient.Send(data, data.Length, remoteEp);
        }
        catch (SKvmException.UDPFloodException ex)
        {
            SKvmLogger.Error(ex, "UDP flood ep=" + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(LocalEp) }));
            Stop();
            ErrorRestart?.Invoke(this, null); //通知上层
        }
        catch (Exception ex)
        {
            SKvmLogger.Error(ex, "Discovery listener error ep=" + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(LocalEp) }));
            ErrorRestart?.Invoke(this, null); //通知上层
        }
    }

    private bool IsSameMonitor(CommandPing ping)
    {
        lock (SyncLocks.CLUSTER)
        {
            var local = _core.GetLocalClient();
            // A blank monitor id in the ping never matches; a match needs exactly one supported
            // monitor and an equal id.
            if (string.IsNullOrWhiteSpace(ping.MonitorId)) return false;
            if (local.SupportMoniterCount == 1 && local.MonitorId == ping.MonitorId) return true;
        }

        return false;
    }

    private bool MatchesCriteria(CommandPing ping)
    {
        lock (SyncLocks.CLUSTER)
        {
            var local = _core.GetLocalClient();
            // The protocol major version must always match. A ping without criteria is then
            // accepted, and one with criteria is refused only when its ClientIds list is non-empty
            // and lacks this client, so an empty list accepts everyone.
            if (local.ProtocolMajorVersion != ping.ProtocolMajorVersion) return false;
            if (!ping.HasCriteria) return true;
            if (ping.ClientIds.Count > 0 && !ping.ClientIds.Contains(local.ClientId)) return false;
        }

        return true;
    }

    private void HandlePong(string tag, CommandPong pong, IPEndPoint remoteEp)
    {
        SKvmLogger.Debug("Receive pong tag=" + tag + " remote =" + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(remoteEp) }));

        // The address comes from the datagram's source, not from the pong's contents.
        var item = new DiscoveryReport.Item
        {
            ClientId = pong.ClientId,
            ClientName = pong.ClientName,
            ClusterId = pong.ClusterId,
            ClusterName = pong.ClusterName,
            IpAddress = remoteEp.Address,
            IsOnline = pong.IsOnline,
            IsSameMoniter = pong.IsSameMonitor
        };
        // AddItem stores nothing for a tag that has no report.
        _reportCollector.AddItem(tag, item);
    }


    public void Send(byte[] broadcastData)
    {
        // Calls before Start, or with null data, are ignored.
        if (!_started || broadcastData == null) return;
        try
        {
            _udpClient.Send(broadcastData, broadcastData.Length, BroadcastEp);
        }
        catch (Exception ex)
        {
            SKvmLogger.Error(ex, "Discovery send error ep=" + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(BroadcastEp) }));
            ErrorRestart?.Invoke(this, null); //通知上层
        }
    }

    // 清理资源和停止监听
    public void Stop()
    {
        if (!_started) return;
        // Cancelling before closing lets ListenLoop treat the Receive failure caused by Close as a
        // stop rather than an error.
        _listenCts?.Cancel();
        _udpClient?.Close();
        _started = false;
    }
}
