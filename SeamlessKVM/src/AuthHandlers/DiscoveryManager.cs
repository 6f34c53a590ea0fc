/*
 * Runs UDP discovery over every available network interface and turns broadcast probes into timed
 * reports. Start records the port and creates one DiscoveryListener per interface, keyed by
 * interface Id in _subnets. Refresh, Stop and the listener error handlers rebuild or tear down
 * that map, all under _pendingListenerChange. Each scan refreshes the listeners, registers a tag
 * with the shared ReportCollector, and encodes a command carrying the local client's protocol
 * version. It sends that command on one interface and returns a task that waits REPORT_TIMEOUT
 * before taking the collected report. Listener lock errors are forwarded to OnSecurityLockChanged
 * subscribers.
 */
using App.Kvm;
using ClusterHost;
using SeamlessKVM.Common;
using SeamlessKVM.Common.Proto;
using SeamlessKVM.Net.Discovery;
using SeamlessKVM.Utils;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace AuthHandlers
{
    class DiscoveryManager : IDiscoveryManager
    {
        private readonly IAppController _core;
        private readonly ReportCollector _reportCollector;
        /// <summary>
        /// Set by Start and reused whenever listeners are rebuilt; the same port serves as the
        /// local bind port and the broadcast target port.
        /// </summary>
        private int _port;
        /// <summary>
        /// Maps interface Id to its running listener; it is read and changed only while
        /// _pendingListenerChange is held.
        /// </summary>
        private Dictionary<string, DiscoveryListener> _subnets = [];

#pragma warning disable IDE0044 // Add readonly modifier
        /// <summary>
        /// Gates Start, Refresh, Stop and the event handlers; when false they return without
        /// touching the listeners.
        /// </summary>
        private bool _started = false;
        public event EventHandler<DateTime>? OnSecurityLockChanged;
        /// <summary>
        /// Monitor lock shared by every method that reads or rebuilds _subnets. Because it is
        /// reentrant, scans can call Refresh and SendDiscoveryRequest while already holding it.
        /// </summary>
        private object _pendingListenerChange = new();
        /// <summary>
        /// Snapshot of the interfaces taken at construction and replaced after each address change,
        /// so CheckNetworkChange compares against the previous list.
        /// </summary>
        private List<NetworkItem> networks = NetworkUtils.GetInstance().GetAvailableNetworks();
#pragma warning restore IDE0044

        public DiscoveryManager(IAppController core, ReportCollector reportCollector)
        {
            _core = core;
            _reportCollector = reportCollector;
        }

        public void Start(int port)
        {
            // A second Start while running is ignored, which keeps StartListeners' Add calls from
            // meeting keys already in the map.
            if (_started) return;
            lock (_pendingListenerChange) {
                SKvmLogger.Debug("Start Discovery");
                _port = port;
                _started = true;
                StartListeners();
            }
            NetworkChange.NetworkAddressChanged += OnNetworkAddressChanged;
        }

        /// <summary>
        /// Builds one listener per current interface, binding to the interface address and sending
        /// to its broadcast address on _port, and wires its restart and lock events before starting
        /// it. Callers must hold _pendingListenerChange and must have emptied _subnets first, since
        /// Dictionary.Add throws on a key already present, including when two interfaces report the
        /// same Id.
        /// </summary>
        private void StartListeners()
        {
            var interfaces = NetworkUtils.GetInstance().GetAvailableNetworks();
            foreach (var item in interfaces) {
                SKvmLogger.Verbose(" StartListeners  " + item.Name);
                IPEndPoint localEp = new(item.IpAddress!, _port);
                IPEndPoint broadcastEp = new(item.BroadcastAddress!, _port);

                DiscoveryListener subnet = new(_core, localEp, broadcastEp, _reportCollector);
                subnet.ErrorRestart += SubnetErrorRestart;
                subnet.ErrorLock += SubnetErrorLock;
                _subnets.Add(item.Id!, subnet);
                subnet.Start();
            }
        }

        /// <summary>
        /// Rebuilds every listener from the current interface list, which gives each scan
        /// up-to-date addresses before it probes. Does nothing when discovery is not started,
        /// leaving _subnets empty.
        /// </summary>
        public void Refresh()
        {
            if (!_started) return;

            lock (_pendingListenerChange) {
                SKvmLogger.Debug("Refresh Discovery");
                StopListeners();
                StartListeners();
            }
        }

        /// <summary>
        /// Stops each listener and empties the map, which StartListeners relies on.
        /// </summary>
        private void StopListeners()
        {
            foreach (var subnet in _subnets.Values) subnet.Stop();
            _subnets.Clear();
        }

        /// <summary>
        /// Probes one interface and collects replies for REPORT_TIMEOUT. The optional handler is
        /// registered under the new tag before any probe is sent; if a handler already exists for
        /// that tag, the first one is kept.
        /// </summary>
        public Task<DiscoveryReport> ScanSameMonitor(string interfaceId, DiscoveryReportHandler scanResultHandler, CancellationToken ct)
        {
            var tag = _reportCollector.CreateReport();
            if (scanResultHandler != null) {
                if (!_reportCollector.DicScanResultHandler.ContainsKey(tag))
                    _reportCollector.DicScanResultHandler.Add(tag, scanResultHandler);
            }

            lock (_pendingListenerChange) {
                Refresh();
                byte[] data;
                lock (SyncLocks.CLUSTER) {
                    var local = _core.GetLocalClient();
                    // The probe carries the local MonitorId and an empty client list, passing true
                    // where ScanAll passes false.
                    var cmd = DiscoveryCommandFactory.GetBaseDiscoveryCommand(tag, local.ProtocolMajorVersion,
                        local.ProtocolMinorVersion, true, local.MonitorId, []);
                    data = DiscoveryMessageCodec.Encode(cmd)!;
                }

                void transmissionCommand()
                {
                    // Spreads repeated probes over the report window. With REPORT_TIMEOUT at 10
                    // seconds, 10 / 3 is 3.33, truncated to 3 sends, each followed by a 3000 ms
                    // wait. Probes therefore leave at about 0, 3 and 6 seconds, before the report
                    // is read at 10.
                    var shortBetween = DiscoveryConstants.REPORT_TIMEOUT.TotalSeconds / 3;
                    for (int i = 0; i < (int)shortBetween; i++) {
                        SendDiscoveryRequest(interfaceId, data);
                        Task.Delay((int)shortBetween * 1000).Wait();
                    }
                }
                // Sending runs on a pool thread so the report task is returned at once;
                // SendDiscoveryRequest takes the lock again for each send.
                Task.Run(transmissionCommand);
            }
            return GetReportTask(tag, ct);
        }

        /// <summary>
        /// Waits the full REPORT_TIMEOUT, then removes the tag's handler, takes the report and
        /// drops it from the collector. Cancelling ct during the wait ends the task as cancelled
        /// without running these steps. With excludeAdded, entries for this machine and for
        /// connected cluster members are stripped so only new candidates remain.
        /// </summary>
        private Task<DiscoveryReport> GetReportTask(string tag, CancellationToken ct, bool excludeAdded = true)
        {
            SKvmLogger.Debug("GetReportTask : " + tag);
            return Task.Run(async () => {
                await Task.Delay(DiscoveryConstants.REPORT_TIMEOUT, ct);

                if (_reportCollector.DicScanResultHandler.ContainsKey(tag))
                    _reportCollector.DicScanResultHandler.Remove(tag);

                DiscoveryReport? report = _reportCollector.GetReport(tag);
                _reportCollector.RemoveReport(tag);
                if (report != null && excludeAdded) RemoveLocalAndTrustedReport(report);
                if (SKvmLogger.VERBOSE_DISCOVERY) SKvmLogger.Verbose("GetReport done");

                return report!;
            }, ct);
        }


        /// <summary>
        /// Holds the cluster lock so the local client and remote Id list are read together; remote
        /// clients that are known but not currently connected stay in the report.
        /// </summary>
        private void RemoveLocalAndTrustedReport(DiscoveryReport report)
        {
            lock (SyncLocks.CLUSTER) {
                var local = _core.GetLocalClient();
                var cluster = _core.GetCluster();

                report.RemoveItemWithClientId(local.ClientId);
                foreach (var rId in cluster.GetRemoteClientIds()) {
                    if (_core.IsClientConnected(rId))
                        report.RemoveItemWithClientId(rId);
                }
            }
        }

        /// <summary>
        /// Probes for every device on an interface, with the same send schedule and report
        /// collection as ScanSameMonitor.
        /// </summary>
        public Task<DiscoveryReport> ScanAll(string interfaceId,
            DiscoveryReportHandler scanResultHandler, CancellationToken ct)
        {
            var tag = _reportCollector.CreateReport();

            if (scanResultHandler != null) {
                if (!_reportCollector.DicScanResultHandler.ContainsKey(tag))
                    _reportCollector.DicScanResultHandler.Add(tag, scanResultHandler);
            }

            lock (_pendingListenerChange) {
                Refresh();
                byte[] data;
                lock (SyncLocks.CLUSTER) {
                    var local = _core.GetLocalClient();

                    // The local MonitorId goes into the probe only when the local client supports
                    // exactly one monitor; otherwise an empty Id is sent.
                    string monitorId = string.Empty;
                    if (local.SupportMoniterCount == 1) {
                        monitorId = local.MonitorId;
                    }
                    var cmd = DiscoveryCommandFactory.GetBaseDiscoveryCommand(tag, local.ProtocolMajorVersion,
                        local.ProtocolMinorVersion, false, monitorId, new List<string>());

                    data = DiscoveryMessageCodec.Encode(cmd)!;
                }

                void transmissionCommand()
                {
                    var shortBetween = DiscoveryConstants.REPORT_TIMEOUT.TotalSeconds / 3;
                    for (int i = 0; i < (int)shortBetween; i++) {
                        SendDiscoveryRequest(interfaceId, data);
                        Task.Delay((int)shortBetween * 1000).Wait();
                    }
                }
                Task.Run(transmissionCommand);
            }

            return GetReportTask(tag, ct);
        }

        /// <summary>
        /// probe remote clients for client list
        /// </summary>
        public Task<DiscoveryReport> ScanForClients(List<string> clientIds, string interfaceId, CancellationToken ct)
        {
            // No result handler is registered for this tag, and the probe is sent once,
            // synchronously, instead of on a repeating schedule.
            var tag = _reportCollector.CreateReport();
            lock (_pendingListenerChange) {
                Refresh();

                BaseDiscoveryCommand cmd;
                lock (SyncLocks.CLUSTER) {
                    var local = _core.GetLocalClient();
                    cmd = DiscoveryCommandFactory.GetBaseDiscoveryCommand(tag, local.ProtocolMajorVersion,
                        local.ProtocolMinorVersion, true, string.Empty, clientIds);
                }

                SendDiscoveryRequest(interfaceId, DiscoveryMessageCodec.Encode(cmd)!);
            }

            // exclude added == false because will send keepalive once got clients
            return GetReportTask(tag, ct, false);
        }

        /// <summary>
        /// Sends an encoded probe through the listener for subnetId. A null or unknown Id sends
        /// nothing and calls ClearReports on the collector instead; while discovery is stopped,
        /// every Id is unknown.
        /// </summary>
        private void SendDiscoveryRequest(string? subnetId, byte[] command)
        {
            lock (_pendingListenerChange) {
                if (subnetId == null)
                    _reportCollector.ClearReports();
                else {
                    if (_subnets.TryGetValue(subnetId, out var i))
                        i.Send(command);
                    else
                        _reportCollector.ClearReports();
                }
            }
        }

        public void Stop()
        {
            if (!_started) return;
            SKvmLogger.Debug("Stop Discovery");

            // Clearing _started inside the lock means a scan entering afterwards finds Refresh a
            // no-op and no listeners to send on.
            lock (_pendingListenerChange) {
                _started = false;

                _reportCollector.ClearReports();

                StopListeners();
            }
        }

        /// <summary>
        /// Replaces the listener that raised the event. It is stopped, and if an interface with the
        /// same Id still exists, a new listener is built from that interface's current addresses
        /// and stored under the same key. If no interface matches, the stopped listener stays in
        /// the map until the next Refresh.
        /// </summary>
        private void SubnetErrorRestart(object? item, EventArgs e)
        {
            if (!_started) return;
            SKvmLogger.Debug("Subnet restart Refresh Discovery");

            lock (_pendingListenerChange) {
                foreach (var i in _subnets) {
                    if (i.Value == (DiscoveryListener)item!) {
                        i.Value.Stop();
                        foreach (var network in NetworkUtils.GetInstance().GetAvailableNetworks()) {
                            if (string.Equals(i.Key, network.Id)) {
                                IPEndPoint localEp = new(network.IpAddress!, _port);
                                IPEndPoint broadcastEp = new(network.BroadcastAddress!, _port);

                                DiscoveryListener subnet = new(_core, localEp, broadcastEp, _reportCollector);
                                subnet.ErrorRestart += SubnetErrorRestart;
                                subnet.ErrorLock += SubnetErrorLock;
                                _subnets[i.Key] = subnet;

                                subnet.Start();
                                break;
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Forwards the listener's lock time to OnSecurityLockChanged subscribers, but only while
        /// discovery is running.
        /// </summary>
        private void SubnetErrorLock(object? sender, DateTime e)
        {
            if (!_started) return;

            SKvmLogger.Debug("SubnetErrorLock Lock Security before " + e.ToString("dd/MM/yyyy H:mm:ss"));
            OnSecurityLockChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Passes the previous snapshot to CheckNetworkChange, then stores the current interface
        /// list as the new snapshot; listeners are not rebuilt here.
        /// </summary>
        private void OnNetworkAddressChanged(object? sender, EventArgs e)
        {
            if (!_started) return;
            SKvmLogger.Debug("NetworkAddressChanged, Refresh Discovery");
            NetworkUtils.GetInstance().CheckNetworkChange(networks);
            networks = NetworkUtils.GetInstance().GetAvailableNetworks();
        }

        /// <summary>
        /// Reports, for each public event of the runtime type, how many handlers are attached, or 0
        /// when there are none. It reads each event's delegate from a private instance field with
        /// the event's name. Events without such a field are left out, and a failure on one event
        /// is logged without stopping the rest.
        /// </summary>
        public Dictionary<string, int> GetEventHandlersSubscribeCount()
        {
            Dictionary<string, int> eventHandlers = [];

            // Get all events in the class
            EventInfo[] events = GetType().GetEvents();

            foreach (EventInfo eventInfo in events) {
                try {
                    if (eventInfo == null) {
                        continue;
                    }

                    FieldInfo? field = GetEventField(eventInfo);
                    if (field == null) {
                        continue;
                    }
                    Delegate? eventDelegate = (Delegate?)field.GetValue(this);

                    eventHandlers.Add(eventInfo.Name, eventDelegate?.GetInvocationList()?.Length ?? 0);
                } catch (Exception ex) {
                    SKvmLogger.Error(ex, "list EventHandler failed");
                }
            }

            return eventHandlers;
        }

        FieldInfo? GetEventField(EventInfo eventInfo)
        {
            return GetType().GetField(eventInfo.Name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField);
        }
    }
}
