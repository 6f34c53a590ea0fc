/*
 * Client side of a command, response and event exchange over an IClientServerCommon link. Start
 * subscribes to the link's three message events and starts three background loops. Each handler
 * only adds the message to a BlockingCollection, and the matching loop takes it off, checks its
 * checksum and delivers it. Outgoing commands get a fresh correlation id and a
 * TaskCompletionSource in _pendingResponses. The response loop completes that source when a reply
 * with the same cid arrives, and ReceiveResponse waits on it synchronously. Stop, or a Start that
 * fails, tears everything down through Cleanup, and a later Start builds it all again.
 */
using DdmCommon.CommunicationStream;
using DdmCommon.Exceptions;
using DdmCommon.JSON;
using DdmCommon.Utilities;
using DdmCommon.VCP;
using DorreTia;
using SoltarixJsonCommon;
using System.Collections.Concurrent;
using System.Text;

namespace DdmCommon.JsonCommunicationStream
{
    /// <summary>
    /// Start, Stop, SendCommand and SendResponse take _lock, so setup, teardown and outgoing writes
    /// are serialized. ReceiveResponse and the monitor queries do not take it, so a caller can wait
    /// for a reply while the response loop keeps running.
    /// </summary>
    public class DdmAccess : IDdmAccess
    {
        private IClientServerCommon _clientServerCommon;
        /// <summary>
        /// Created by each Start and set to null by Cleanup; while it is null,
        /// _isCancellationRequested reads true, so the send paths and the loops treat the instance
        /// as stopped.
        /// </summary>
        private CancellationTokenSource? _cancellationTokenSource;
        /// <summary>
        /// Inbound commands, added by OnDdmCommandReceived and drained by ProcessCommandQueue;
        /// recreated by each Start, then completed, disposed and nulled by Cleanup.
        /// </summary>
        private BlockingCollection<IDDM_COMMAND>? _commandQueue;
        /// <summary>
        /// Inbound replies, added by OnDdmResponseReceived and drained by ProcessResponseQueue,
        /// which matches them to waiters.
        /// </summary>
        private BlockingCollection<IDDM_RESPONSE>? _responseQueue;
        /// <summary>
        /// Inbound events, added by OnDdmEventReceived and drained by ProcessEventQueue.
        /// </summary>
        private BlockingCollection<IDDM_EVENT>? _eventQueue;
        /// <summary>
        /// Task handles for the three loops; Cleanup does not await them, and each loop ends on its
        /// own once it sees cancellation.
        /// </summary>
        private Task? _processCommandTask;
        private Task? _processResponseTask;
        private Task? _processEventTask;

        public event EventHandler<Exception>? ErrorOccurred;
        public event EventHandler<IDdmNotification>? DdmChanged;
        public event EventHandler<IDDM_COMMAND>? CommandReceived;

        /// <summary>
        /// Reads true when no token source exists, which is before the first Start and after
        /// Cleanup, so "not cancelled" means a live session.
        /// </summary>
        private bool _isCancellationRequested => _cancellationTokenSource?.IsCancellationRequested ?? true;
        /// <summary>
        /// Each read sends a GET_CURRENT_MONITOR_INDEX command and blocks for its reply; nothing is
        /// cached.
        /// </summary>
        public int CurrentMonitorIndex => GetCurrentMonitorIndex();
        /// <summary>
        /// Each read runs GetMonitorInfos, which can send several commands and builds new
        /// MonitorInfo and VCP objects every time.
        /// </summary>
        public List<IMonitorInfo> MonitorInfos => GetMonitorInfos();
        public Timeouts Timeouts { get; }
        public bool IsConnected => _clientServerCommon?.IsConnected ?? false;

        /// <summary>
        /// Serializes session setup, teardown and the two send methods so they never interleave.
        /// </summary>
        private object _lock = new object();
        private SyncOverAsync _syncOverAsync = new();
        /// <summary>
        /// When true, commands and events with a bad checksum are rejected; when false they are
        /// logged and delivered anyway. Replies are only logged either way.
        /// </summary>
        private bool _validateChecksum = true;
        /// <summary>
        /// Maps a correlation id to the completion source that ProcessResponseQueue completes and
        /// ReceiveResponse waits on. SendCommand adds entries, and ReceiveResponse or Cleanup
        /// removes them.
        /// </summary>
        private ConcurrentDictionary<int, TaskCompletionSource<IDDM_RESPONSE>> _pendingResponses = new();

        /// <summary>
        /// Last id handed out; GetCorrelationId increments it before use, so the first command sent
        /// gets cid 1.
        /// </summary>
        private int _correlationId = 0;
        /// <summary>
        /// Number of unusable GET_MONITOR_INFO replies GetMonitorInfos accepts before it gives up
        /// and returns an empty list.
        /// </summary>
        private int _getMonitorInfoRetryCount = 3;

        // Constructor
        public DdmAccess(ICommunicationStream communicationStream)
            : this(new ClientServerCommon(communicationStream) as IClientServerCommon)
        { }

        // Constructor
        public DdmAccess(IClientServerCommon clientServerCommon)
        {
            // The wait limits for the connect, send, receive and stop calls below come from this
            // one Timeouts instance.
            Timeouts = new Timeouts();
            _clientServerCommon = clientServerCommon;
        }

        // Client function
        public bool Start()
        {
            lock (_lock)
            {
                try
                {
                    // A link that is already connected counts as started, so a repeated Start does
                    // not rebuild the queues or subscribe the handlers a second time.
                    if (IsConnected)
                    {
                        Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][Start] started");
                        return true;
                    }

                    // A leftover token source means an earlier session was never torn down;
                    // Cleanup unsubscribes its handlers and completes its queues before new ones
                    // are made.
                    if (_cancellationTokenSource != null)
                    {
                        Cleanup();
                    }
                    // Ids from an earlier session are dropped, so a late reply to one of them is
                    // treated as unexpected.
                    _pendingResponses.Clear();
                    _cancellationTokenSource = new CancellationTokenSource();
                    _commandQueue = new BlockingCollection<IDDM_COMMAND>();
                    _responseQueue = new BlockingCollection<IDDM_RESPONSE>();
                    _eventQueue = new BlockingCollection<IDDM_EVENT>();
                    // The queues and the token must exist before the handlers below are attached,
                    // because each handler adds to a queue with that token.
                    _processCommandTask = Task.Run(() => ProcessCommandQueue());
                    _processResponseTask = Task.Run(() => ProcessResponseQueue());
                    _processEventTask = Task.Run(() => ProcessEventQueue());

                    // Handlers are attached before StartAsync so that messages arriving right
                    // after connecting are not missed.
                    _clientServerCommon.DdmCommandReceived += OnDdmCommandReceived;
                    _clientServerCommon.DdmResponseReceived += OnDdmResponseReceived;
                    _clientServerCommon.DdmEventReceived += OnDdmEventReceived;
                    _clientServerCommon.ErrorOccurred += OnErrorOccurred;

                    // The outer wait is twice the connect timeout. For example, with Connect at
                    // 3000 the synchronous wait gives up after 6000, which leaves StartAsync its
                    // own connect limit plus a margin.
                    var started = _syncOverAsync.Run(() => _clientServerCommon.StartAsync(Timeouts.Connect), Timeouts.Connect * 2);
                    if (started)
                    {
                        Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][Start] success");
                        return true;
                    }
                    else
                    {
                        Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][Start] failed");
                        // A failed start removes the queues, loops and subscriptions before it
                        // reports through ErrorOccurred.
                        Cleanup();
                        ErrorOccurred?.Invoke(this, new Exception("Start failed"));
                        return false;
                    }


                }
                catch (Exception ex)
                {
                    // An exception during start is only logged; unlike the false-result path, it
                    // does not raise ErrorOccurred.
                    Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][Start] error " + ex.Message);
                    Cleanup();
                    return false;
                }
            }
        }

        // Client function
        public bool Stop()
        {
            lock (_lock)
            {
                try
                {
                    Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][Stop] stopping IsConnected={IsConnected}");

                    // Cleanup runs even when the link is not connected, so Stop also releases a
                    // half-started session.
                    Cleanup();

                    return true;
                }
                catch (Exception ex)
                {
                    Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][Stop] error " + ex.Message);
                    return false;
                }
            }
        }

        public TResponse? SendCommandAndWaitForResponse<TCommand, TResponse>(TCommand command, int timeout)
            where TCommand : IDDM_COMMAND
            where TResponse : IDDM_RESPONSE
        {
            TResponse? response = default;

            if (SendCommand(command))
            {
                // SendCommand has just written the new cid into the command, so it is read from
                // there. An unknown cid comes back as INVALID_RESPONSE and a timeout as
                // TIMEOUT_RESPONSE. Both fail the type test below and give default, the same
                // result as a failed send or a reply of another type.
                var res = ReceiveResponse(command.cid, timeout);
                if (res is TResponse resTt)
                {
                    response = resTt;

                    Logger.LogLine(LogLevel.DEBUG_INFORM, $"[SKVM][CLT] rcv response of {typeof(TResponse).Name}. success:{res.Success}");
                    return response;
                }
                else
                {
                    Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT] expected " + typeof(TResponse).Name + ", got " + res?.GetType().Name);

                    return default;
                }
            }

            return default;
        }

        public bool SendResponse(IDDM_RESPONSE response)
        {
            lock (_lock)
            {
                try
                {
                    // Unlike SendCommand, trying to send while stopped returns false without
                    // raising ErrorOccurred.
                    if (!IsConnected || _isCancellationRequested)
                    {
                        Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][SendResponse] not started or canceled");
                        return false;
                    }

                    if (response == null)
                    {
                        Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][SendResponse] null rsp");
                        ErrorOccurred?.Invoke(this, new ArgumentNullException(nameof(response)));
                        return false;
                    }

                    Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][SendResponse] send rsp {response.type} with cid {response.cid}...");
                    // The result of Run is ignored; true only means that the Run call returned
                    // without throwing.
                    _syncOverAsync.Run(() => _clientServerCommon.SendAsync(response), Timeouts.SEND_RESPONSE);

                    return true;
                }
                catch (Exception ex)
                {
                    Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][SendResponse] {response.type}:{response.cid} error " + ex.Message);
                    ErrorOccurred?.Invoke(this, ex);
                    return false;
                }
            }
        }

        public void Handle(IStateMachInput input)
        {

        }

        public bool SendCommand(IDDM_COMMAND ddmCommand)
        {
            lock (_lock)
            {
                try
                {
                    // The stopped state is reported twice: by returning false and by raising an
                    // InvalidOperationException through ErrorOccurred.
                    if (!IsConnected || _isCancellationRequested)
                    {
                        Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][SendCommand] not started or canceled");
                        ErrorOccurred?.Invoke(this, new InvalidOperationException());
                        return false;
                    }

                    if (ddmCommand == null)
                    {
                        Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][SendCommand] null command");
                        ErrorOccurred?.Invoke(this, new ArgumentNullException(nameof(ddmCommand)));
                        return false;
                    }

                    // Any cid the caller set is overwritten, so the caller must read command.cid
                    // after this call to wait for the reply.
                    var correlationId = GetCorrelationId();
                    ddmCommand.cid = correlationId;
                    // The waiter is registered before the send, so a reply that arrives at once on
                    // the response loop already finds its entry.
                    var completionSource = new TaskCompletionSource<IDDM_RESPONSE>();


                    // TryAdd fails only if the same id is still pending, which needs the counter
                    // to wrap around onto an id still in use.
                    if (_pendingResponses.TryAdd(correlationId, completionSource))
                    {
                        Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][SendCommand] {ddmCommand.type}:{correlationId}");
                        _syncOverAsync.Run(() => _clientServerCommon.SendAsync(ddmCommand), Timeouts.SEND_COMMAND);
                    }
                    else
                    {
                        // The existing entry belongs to an earlier command, so it is left in
                        // place.
                        Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][SendCommand] cmd {ddmCommand.type} duplicated {correlationId}...");
                        ErrorOccurred?.Invoke(this, new DuplicatedCommand());

                        return false;
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][SendCommand] {ddmCommand.type}:{ddmCommand.cid} error {ex.Message}");
                    if (ddmCommand != null)
                    {
                        // The entry is removed so that a send that threw does not leave a waiter
                        // that no reply will complete.
                        _pendingResponses.TryRemove(ddmCommand.cid, out var tcs);
                    }
                    ErrorOccurred?.Invoke(this, ex);

                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Blocks on the completion source for cid for up to timeout. It does not throw: an unknown
        /// cid gives INVALID_RESPONSE, a timeout gives TIMEOUT_RESPONSE (both carry the cid), and
        /// any other failure gives null.
        /// </summary>
        public IDDM_RESPONSE? ReceiveResponse(int cid, int timeout)
        {
            // A cid is unknown if it was never sent, was already received, or was cleared by
            // Cleanup in the meantime.
            if (!_pendingResponses.TryGetValue(cid, out var tcs))
            {
                Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][ReceiveResponse] no pending rsp with cid {cid}.");
                ErrorOccurred?.Invoke(this, new UnexpectedResponse());

                var res = new INVALID_RESPONSE { cid = cid, Reason = "Invalid cid" };

                return res;
            }

            try
            {
                var response = _syncOverAsync.Run(() => tcs.Task, timeout);
                Logger.LogLine(LogLevel.DEBUG_INFORM, $"[SKVM][CLT][ReceiveResponse] rcv rsp for cid {cid}.");
                // The entry is removed once it is consumed, so each cid can be received only once.
                _pendingResponses.TryRemove(cid, out _);

                return response;
            }
            catch (TimeoutException)
            {
                Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][ReceiveResponse] timeout occurred for cid {cid}.");
                // With the entry gone, a reply that arrives after the timeout is reported by the
                // response loop as unexpected.
                _pendingResponses.TryRemove(cid, out _);
                var res = new TIMEOUT_RESPONSE { cid = cid, Timeout = timeout };
                return res;
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][ReceiveResponse] cid {cid} error:{ex.Message}");
                ErrorOccurred?.Invoke(this, ex);

                return null;
            }
        }

        /// <summary>
        /// Returns -1 when stopped, when the send fails, on timeout and on an unsuccessful reply,
        /// so callers must read -1 as "unknown" and not as a monitor index.
        /// </summary>
        public int GetCurrentMonitorIndex()
        {
            try
            {
                if (!IsConnected || _isCancellationRequested)
                {
                    Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT] GetCurrentMonitorIndex not started or canceled");
                    return -1;
                }
                Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT] send GET_CURRENT_MONITOR_INDEX...");

                var cmd = new GET_CURRENT_MONITOR_INDEX();
                var res = SendCommandAndWaitForResponse<GET_CURRENT_MONITOR_INDEX, GET_CURRENT_MONITOR_INDEX_RESPONSE>(cmd, Timeouts.GET_CURRENT_MONITOR_INDEX_RESPONSE);

                if (res != null && res.Success)
                {
                    Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][GetCurrentMonitorIndex] index:{res.MonitorIndex}");
                    return res.MonitorIndex;
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][GetCurrentMonitorIndex] error " + ex.Message);
                ErrorOccurred?.Invoke(this, ex);
            }

            Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][GetCurrentMonitorIndex] invalid index");

            return -1;
        }

        /// <summary>
        /// Retries until a successful reply has at least one non-empty capability string, or the
        /// retry count runs out. With a count of 3, a timeout, then a reply whose capability
        /// strings are all empty, then a good reply gives a list built from the third reply. Three
        /// bad replies give an empty list.
        /// </summary>
        public List<IMonitorInfo> GetMonitorInfos()
        {
            try
            {
                if (!IsConnected || _isCancellationRequested)
                {
                    Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][GetMonitorInfos] not started or canceled");
                    return new List<IMonitorInfo>();
                }


                Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][GetMonitorInfos] send GET_MONITOR_INFO...");
                // i goes up only on the two bad-reply paths below; otherwise the loop leaves
                // through break or return.
                for (var i = 0; i < _getMonitorInfoRetryCount;)
                {
                    var cmd = new GET_MONITOR_INFO();
                    var res = SendCommandAndWaitForResponse<GET_MONITOR_INFO, GET_MONITOR_INFO_RESPONSE>(cmd, Timeouts.GET_MONITOR_INFO_RESPONSE);
                    Logger.LogLine(LogLevel.INFORM
                        , $"[SKVM][CLT][GetMonitorInfos] null response?{res == null} Success={res?.Success ?? false}, null monitorinfo?${res?.Monitors == null} monitorinfo.Count={res?.Monitors?.Count ?? 0} try-count={i}");

                    if (res == null || !res.Success)
                    {
                        ++i;
                        continue;
                    }

                    // A successful reply with no monitor list is final: it gives an empty list
                    // without a retry.
                    if (res.Monitors == null)
                    {
                        break;
                    }
                    
                    // Stays true only if no monitor has a capability string. One usable monitor is
                    // enough to accept the reply, and an empty Monitors list also leaves it true,
                    // which causes a retry.
                    var checkEmptyCapabilityString = true;
                    foreach (var item in res.Monitors)
                    {
                        if (string.IsNullOrEmpty(item.CapabilityString))
                        {
                            Logger.LogLine(LogLevel.INFORM, "[SKVM][CLT][GetMonitorInfos] " + item.ModelName + ": null or empty capability string. It may be connected by MST");
                        }
                        else
                        {
                            checkEmptyCapabilityString = false;
                        }
                    }

                    if (checkEmptyCapabilityString)
                    {
                        Logger.LogLine(LogLevel.INFORM, "[SKVM][CLT][GetMonitorInfos] all null or empty capability string");
                        ++i;
                        continue;
                    }

                    var sb = new StringBuilder();
                    sb.AppendLine("[SKVM][CLT][GetMonitorInfos] Monitors:");
                    foreach (var item in res.Monitors)
                    {
                        sb.AppendLine($"[{item.Index}].ModelName:{item.ModelName} LimitedSW:{item.LimitedSW} iMST:{item.iMST}");
                    }

                    Logger.LogLine(LogLevel.INFORM, sb.ToString());

                    foreach (var item in res.Monitors)
                    {
                        // Names are upper-cased before RemovePrefix because its prefix match is
                        // case-sensitive.
                        item.ModelName = item.ModelName.ToUpper();
                        item.ModelName = RemovePrefix(item.ModelName, "TORRITIX");
                    }

                    // A monitor equal to an earlier one on DeviceName, ModelName, SerialNumber and
                    // ServiceTag is skipped, so the first one's Index is kept. The names are
                    // compared after normalization, so names that differed only in case or by the
                    // prefix count as equal.
                    var monitorList = new List<MonitorInfo>();
                    foreach (var monitor in res.Monitors)
                    {
                        if (!monitorList.Any(m => m.DeviceName == monitor.DeviceName &&
                                              m.ModelName == monitor.ModelName &&
                                              m.SerialNumber == monitor.SerialNumber &&
                                              m.ServiceTag == monitor.ServiceTag))
                        {
                            Logger.LogLine(LogLevel.INFORM, "[SKVM][CLT][GetMonitorInfos] adding " + monitor.ModelName);

                            IVCP? vCP = null;

                            // Monitors flagged LimitedSW get no VCP and their capability string is
                            // not parsed. The others get a VCP that sends through this instance
                            // using the monitor's Index.
                            if (!monitor.LimitedSW)
                            {
                                var capability = new Capability(monitor.CapabilityString);
                                vCP = new VCP(this, monitor.Index, capability, this.Timeouts);
                            }

                            var m = new MonitorInfo(monitor) { VCP = vCP };
                            monitorList.Add(m);
                        }

                    }

                    // The first accepted reply ends the method; no further attempts are made.
                    return monitorList.Cast<IMonitorInfo>().ToList();

                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][GetMonitorInfos] error " + ex.Message);
                ErrorOccurred?.Invoke(this, ex);
            }

            return new List<IMonitorInfo>();
        }

        /// <summary>
        /// Unsubscribes first so that no handler adds to a queue that is about to be completed and
        /// disposed. It then stops the link, closes adding and cancels the token, which releases
        /// blocked Take calls, and then disposes. The fields are nulled so that
        /// _isCancellationRequested reads true and the next Start rebuilds everything. A caller
        /// already blocked in ReceiveResponse keeps its source, so it ends only by timeout.
        /// </summary>
        private void Cleanup()
        {
            _clientServerCommon.DdmCommandReceived -= OnDdmCommandReceived;
            _clientServerCommon.DdmResponseReceived -= OnDdmResponseReceived;
            _clientServerCommon.DdmEventReceived -= OnDdmEventReceived;
            _clientServerCommon.ErrorOccurred -= OnErrorOccurred;

            _syncOverAsync.Run(() => _clientServerCommon.StopAsync(), Timeouts.Disconnect);

            _commandQueue?.CompleteAdding();
            _responseQueue?.CompleteAdding();
            _eventQueue?.CompleteAdding();
            _cancellationTokenSource?.Cancel();

            _commandQueue?.Dispose();
            _responseQueue?.Dispose();
            _eventQueue?.Dispose();
            _cancellationTokenSource?.Dispose();

            _commandQueue = null;
            _responseQueue = null;
            _eventQueue = null;
            _cancellationTokenSource = null;
            _pendingResponses?.Clear();
        }

        /// <summary>
        /// Forwards link errors with the link as sender, not this instance.
        /// </summary>
        private void OnErrorOccurred(object? sender, Exception e)
        {
            ErrorOccurred?.Invoke(sender, e);
        }

        /// <summary>
        /// Runs on whatever thread the link raises events on and only queues the event, so
        /// DdmChanged subscribers never run on the link's thread.
        /// </summary>
        private void OnDdmEventReceived(object? sender, IDDM_EVENT ddmEvent)
        {
            if (ddmEvent == null)
            {
                Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT] rcv event. null event");
                ErrorOccurred?.Invoke(this, new ArgumentNullException());
            }
            else
            {
                Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][OnDdmEventReceived] " + ddmEvent.type);
                try
                {
                    // If adding fails, for example while the session is being torn down, the
                    // failure is only logged and the event is dropped.
                    _eventQueue.Add(ddmEvent, _cancellationTokenSource.Token);
                }
                catch (Exception ex)
                {
                    Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][OnDdmEventReceived] " + ddmEvent.type + " error " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Runs on its own task until cancellation. The outer catch keeps the loop alive after any
        /// error, including the exception Take throws on cancellation, after which the loop
        /// condition ends it.
        /// </summary>
        private void ProcessEventQueue()
        {
            while (!_isCancellationRequested)
            {
                try
                {
                    var ddmEvent = _eventQueue.Take(_cancellationTokenSource.Token);
                    Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][ProcessEventQueue] " + ddmEvent.type);
                    try
                    {
                        if (!ddmEvent.IsChecksumValid())
                        {
                            Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][OnDdmEventReceived] " + ddmEvent.type + " invalid checksum");
                            // With checking on, a bad event is reported and skipped; with it off,
                            // the event falls through and is delivered.
                            if (_validateChecksum)
                            {
                                ErrorOccurred?.Invoke(this, new InvalidChecksum());
                                continue;
                            }
                        }

                        // An event that produces no notification is consumed without raising
                        // anything.
                        var notification = ddmEvent.GetDdmNotification();
                        if (notification != null)
                        {
                            DdmChanged?.Invoke(this, notification);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT]DdmChanged?.Invoke error " + ex.Message);
                        ErrorOccurred?.Invoke(this, ex);
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][ProcessEventQueue] error " + ex.Message);
                }
            }
        }

        private void OnDdmCommandReceived(object? sender, IDDM_COMMAND command)
        {
            if (command == null)
            {
                Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][OnDdmCommandReceived] rcv cmd. null cmd");
                ErrorOccurred?.Invoke(this, new ArgumentNullException());
            }
            else
            {
                Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][OnDdmCommandReceived] {command.type} cid={command.cid}");
                try
                {
                    // If adding fails during teardown, the failure is only logged and the command
                    // is dropped without a reply.
                    _commandQueue.Add(command, _cancellationTokenSource.Token);
                }
                catch (Exception ex)
                {
                    Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][OnDdmCommandReceived] {command.type} {command.cid} error {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Hands inbound commands to CommandReceived one at a time, in arrival order, so a
        /// subscriber that blocks holds up every later command.
        /// </summary>
        private void ProcessCommandQueue()
        {
            while (!_isCancellationRequested)
            {
                try
                {
                    var command = _commandQueue.Take(_cancellationTokenSource.Token);
                    Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][ProcessCommandQueue] {command.type} {command.cid}");

                    try
                    {
                        if (!command.IsChecksumValid())
                        {
                            Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][OnDdmCommandReceived] {command.type} {command.cid} IsChecksumValid is false");
                            if (_validateChecksum)
                            {
                                // A bad command is answered at once with INVALID_RESPONSE under
                                // its own cid, so the sender's wait ends instead of timing out.
                                // SendResponse takes _lock, so this waits for any send already in
                                // progress.
                                SendResponse(new INVALID_RESPONSE { cid = command.cid, Reason = "invalid checksum" });
                                continue;
                            }
                            
                        }

                        // An exception thrown by a subscriber is reported through ErrorOccurred,
                        // and the loop moves on to the next command.
                        CommandReceived?.Invoke(this, command);

                    }
                    catch (Exception ex)
                    {
                        Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT]CommandReceived?.Invoke error {command.type} {command.cid} " + ex.Message);
                        ErrorOccurred?.Invoke(this, ex);
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][ProcessCommandQueue] error " + ex.Message);
                }
            }
        }
       
        private void OnDdmResponseReceived(object? sender, IDDM_RESPONSE ddmResponse)
        {
            if (ddmResponse == null)
            {
                Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT] rcv rsp. null rsp");
                ErrorOccurred?.Invoke(this, new ArgumentNullException());
            }
            else
            {
                Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][OnDdmResponseReceived] {ddmResponse.type} cid={ddmResponse.cid} success={ddmResponse.Success}");
                try
                {
                    // Replies are queued and not matched here, so the link's event thread never
                    // completes a waiter directly.
                    _responseQueue.Add(ddmResponse, _cancellationTokenSource.Token);
                }
                catch (Exception ex)
                {
                    Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][OnDdmResponseReceived] {ddmResponse.type} cid={ddmResponse.cid} error {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Matches each reply to its waiter by cid. A bad checksum is only logged, and the reply is
        /// still delivered. The entry stays in _pendingResponses until ReceiveResponse removes it.
        /// </summary>
        private void ProcessResponseQueue()
        {
            while (!_isCancellationRequested)
            {
                try
                {
                    var ddmResponse = _responseQueue.Take(_cancellationTokenSource.Token);
                    Logger.LogLine(LogLevel.DEBUG_INFORM, $"[SKVM][CLT][ProcessResponseQueue] {ddmResponse.type} cid={ddmResponse.cid}");

                    if (!ddmResponse.IsChecksumValid())
                    {
                        Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][OnDdmResponseReceived] {ddmResponse.type} {ddmResponse.cid} IsChecksumValid is false");
                    }

                    var cid = ddmResponse.cid;

                    // A cid of -1 is treated as unmatched. So is a cid whose waiter has already
                    // gone after a timeout or cleanup; both are reported as UnexpectedResponse.
                    if (cid != -1 && _pendingResponses.ContainsKey(cid))
                    {
                        Logger.LogLine(LogLevel.DEBUG_INFORM, $"[SKVM][CLT] try take TaskCompletionSource with cid={cid}");
                        try
                        {
                            if (_pendingResponses.TryGetValue(cid, out var tcs))
                            {
                                Logger.LogLine(LogLevel.DEBUG_INFORM, $"[SKVM][CLT] set result to TaskCompletionSource with cid={cid}");
                                // SetResult throws if the source already has a result, for example
                                // when a second reply carries the same cid; the catch below
                                // reports that.
                                tcs.SetResult(ddmResponse);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][ProcessResponseQueue] cid={cid} 0 error " + ex.Message);
                            ErrorOccurred?.Invoke(this, ex);
                        }
                    }
                    else
                    {
                        Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT] unexpected response cid={cid}");
                        ErrorOccurred?.Invoke(this, new UnexpectedResponse());
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogLine(LogLevel.INFORM, $"[SKVM][CLT][ProcessResponseQueue] 1 error " + ex.Message);
                }
            }
        }

        private int GetCorrelationId()
        {
            // The increment is atomic, so concurrent senders each get a distinct id, for example
            // 1, 2 and 3 for the first three commands.
            return Interlocked.Increment(ref _correlationId);
        }

        /// <summary>
        /// Example: " TORRITIXU2720Q " with prefix "TORRITIX" becomes "U2720Q"; a null or empty
        /// input returns an empty string.
        /// </summary>
        private string RemovePrefix(string input, string prefix)
        {
            if (string.IsNullOrEmpty(input))
                return string.Empty;
            // An empty prefix returns input as given, without the trimming that the other paths
            // apply.
            if (string.IsNullOrEmpty(prefix))
                return input;

            // 공백을 먼저 제거
            input = input.Trim();
            prefix = prefix.Trim();

            // The match is case-sensitive, so an input that has the prefix in another case is
            // returned trimmed but unchanged.
            if (input.StartsWith(prefix))
            {
                string strippedString = input.Substring(prefix.Length);
                return strippedString.Trim(); // 단어를 제거한 후 양 끝의 공백 제거
            }

            return input; // 접두사가 없는 경우 원래 문자열 반환
        }
    }
}
