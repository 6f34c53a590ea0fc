/*
 * Keeps one process-wide broker connection alive by polling from a timer and publishes every
 * status change through StatusEvent. Start or StartImpersonator sets the status to Starting and
 * arms the timer. Each tick either tries ConnectionHelper.Connect, optionally as the logged-on
 * user, or pings an existing connection. It maps the returned code to a ClientStatus and, on
 * success, wraps the COM object in a Client that builds the managers. All static state is read and
 * written only under ThisLock, so start, stop, ticks and user-change notifications are serialized.
 */
using System;
using System.Runtime.InteropServices;
using System.Timers;
using PelneVio.Common;
using PelneVio.Common.Enums;

namespace JalraRix.DPeM.Broker
{
    public sealed class Client : IClient
    {
        /// <summary>
        /// Codes returned by ConnectionHelper.Connect and Ping; anything other than these three
        /// falls into the ErrorUnknow branch of the tick handler.
        /// </summary>
        private const uint HrSuccess = 0;
        private const uint HrConnectionClosed = 1722;
        private const uint HrAccessDenied = 5;

        /// <summary>
        /// Guards every static field below, because timer ticks run on pool threads while Start,
        /// Stop and settings callbacks may run on callers' threads.
        /// </summary>
        private static readonly object ThisLock = new object();

        /// <summary>
        /// Null whenever the client is stopped; the tick handler restarts it only while it is
        /// non-null, so Stop ends polling by clearing it.
        /// </summary>
        private static System.Timers.Timer? _connectionHelperTimer;
        private static ClientStatus _status = ClientStatus.Stopped;
        /// <summary>
        /// Chosen at start time and read on every connect attempt to decide whether Connect runs
        /// through UserImpersonator.
        /// </summary>
        private static bool _connectWithImpersonator = false;
        private static bool _isLogInitialized = false;
        private static Client? _client;

        /// <summary>
        /// SID recorded at the last successful connect, compared against
        /// ImpersonatorSettingsChanged to detect a user switch.
        /// </summary>
        private static string _currentUserSID = "";

        /// <summary>
        /// Raised inside the lock with the new status; the IClient argument is non-null only when
        /// the status becomes Connected.
        /// </summary>
        public static event Action<ClientStatus, IClient?>? StatusEvent;
        private static ClientStatus Status
        {
            get { return _status; }
        }

        public static IClient? Start()
        {
            return StartInternal(false);
        }

        public static IClient? StartImpersonator()
        {
            return StartInternal(true);
        }

        /// <summary>
        /// Returns null on a fresh start, because connecting happens later on the timer; callers
        /// get the Client through StatusEvent. If already started, it returns the current client,
        /// which is still null until a connect succeeds.
        /// </summary>
        private static IClient? StartInternal(bool connectWithImpersonator)
        {
            lock (ThisLock)
            {
                // The logger is initialized once per process, with the SID of the user logged in
                // at the first start.
                if (!_isLogInitialized)
                {
                    Logger.Initialize(UserImpersonator.GetLoggedInUserSid());
                    Logger.LogInformation($"************************ Log initialized at {DateTime.Now} ************************");
                    _isLogInitialized = true;
                }
                // Any state other than Stopped counts as running, so a second Start keeps the
                // original impersonation choice.
                if (_status != ClientStatus.Stopped)
                {
                    return _client;
                }
                Logger.LogInformation("Client Status is Starting, impersonate = " + connectWithImpersonator);
                _connectWithImpersonator = connectWithImpersonator;
                _status = ClientStatus.Starting;
                StatusEvent?.Invoke(_status, null);

                _connectionHelperTimer = new System.Timers.Timer();
                _connectionHelperTimer.Elapsed += ConnectionHelperTimer_Elapsed;
                // A 1 ms first interval makes the first connect attempt happen almost immediately;
                // later ticks use 3000 ms.
                _connectionHelperTimer.Interval = 1;
                _connectionHelperTimer.Start();

                return null;
            }
        }

        /// <summary>
        /// Idempotent: a second call while stopped returns without touching the connection.
        /// </summary>
        public static void Stop()
        {
            lock (ThisLock)
            {
                if (_status == ClientStatus.Stopped)
                {
                    return;
                }
                Logger.LogInformation("Client Status is Stopping");
                // Disposing the timer and clearing the field keeps a tick that is already queued
                // from rearming it; that tick also exits on the Stopped check.
                _connectionHelperTimer?.Stop();
                _connectionHelperTimer?.Dispose();
                _connectionHelperTimer = null;
                _status = ClientStatus.Stopped;
                StatusEvent?.Invoke(_status, null);
                if (_client != null)
                {
                    _client.Dispose();
                    _client = null;
                }
                ConnectionHelper.Disconnect();
            }
        }

        /// <summary>
        /// Runs one poll step. When not connected it tries to connect; when connected it pings. In
        /// both cases it rearms the timer, so ticks never overlap.
        /// </summary>
        private static void ConnectionHelperTimer_Elapsed(object? sender, ElapsedEventArgs e)
        {
            lock (ThisLock)
            {
                if (_status == ClientStatus.Stopped)
                {
                    Logger.LogInformation("Client Status is Stopped");
                    return;
                }
                // Stopping the timer first means a slow Connect cannot trigger a second tick
                // concurrently; polling resumes only at the end of this handler.
                _connectionHelperTimer?.Stop();

                if (_status != ClientStatus.Connected)
                {
                    object? comObject = null;
                    uint result = HrConnectionClosed;
                    // In impersonation mode every attempt starts from a clean state, dropping any
                    // previous client and connection before connecting as the logged-on user.
                    if (_connectWithImpersonator)
                    {
                        if (_client != null)
                        {
                            _client.Dispose();
                            _client = null;
                        }
                        ConnectionHelper.Disconnect();
                        try
                        {
                            // If impersonation throws, result keeps its initial HrConnectionClosed
                            // value, so the attempt is reported as Disconnected and retried after
                            // 3 s.
                            result = UserImpersonator.RunAsLoggedOnUser<uint>(() => ConnectionHelper.Connect(out comObject));
                        }
                        catch (Exception ex)
                        {
                            Logger.LogError("UserImpersonator.RunAsLoggedOnUser exception: " + ex.Message);
                        }
                    }
                    else
                    {
                        result = ConnectionHelper.Connect(out comObject);
                    }
                    // Each failure branch raises StatusEvent only when the status actually
                    // changes, so repeated failed retries every 3 s do not flood subscribers.
                    switch (result)
                    {
                        case HrSuccess:
                            // A success code with no COM object leaves the status unchanged, and
                            // the next tick tries again.
                            if (comObject != null)
                            {
                                Logger.LogInformation("Client Status is Connected");

                                _currentUserSID = UserImpersonator.GetLoggedInUserSid();
                                Logger.LogInformation($"Updated logged in userSID = {_currentUserSID}");
                                try
                                {
                                    // The constructor can throw, for example when it rethrows a
                                    // COMException from reading the API version. The catch then
                                    // rolls back to Disconnected and the next tick reconnects.
                                    _client = new Client(comObject);
                                    _status = ClientStatus.Connected;
                                    StatusEvent?.Invoke(_status, _client);
                                }
                                catch (Exception ex)
                                {
                                    Logger.LogError("Cleint create exception: " + ex.Message);
                                    if (_status != ClientStatus.Disconnected)
                                    {
                                        _status = ClientStatus.Disconnected;
                                        StatusEvent?.Invoke(_status, null);
                                    }
                                    if (_client != null)
                                    {
                                        _client.Dispose();
                                        _client = null;
                                    }
                                    ConnectionHelper.Disconnect();
                                }
                            }
                            break;
                        case HrConnectionClosed:
                            if (_status != ClientStatus.Disconnected)
                            {
                                Logger.LogInformation("Client Status is Disconnected");
                                _status = ClientStatus.Disconnected;
                                StatusEvent?.Invoke(_status, null);
                            }
                            break;
                        case HrAccessDenied:
                            if (_status != ClientStatus.AccessDenied)
                            {
                                Logger.LogInformation("Client Status is Access Denied");
                                _status = ClientStatus.AccessDenied;
                                StatusEvent?.Invoke(_status, null);
                            }
                            break;
                        default:
                            if (_status != ClientStatus.ErrorUnknow)
                            {
                                Logger.LogInformation("Client Status is ErrorUnknow");
                                _status = ClientStatus.ErrorUnknow;
                                StatusEvent?.Invoke(_status, null);
                            }
                            break;
                    }
                }
                else
                {
                    // A failed ping raises Disconnected even if nothing else changed. Because the
                    // status is no longer Connected, the next tick takes the reconnect path.
                    if (ConnectionHelper.Ping() != HrSuccess)
                    {
                        Logger.LogInformation("Client Status is Disconnected");
                        _status = ClientStatus.Disconnected;
                        StatusEvent?.Invoke(_status, null);
                        if (_client != null)
                        {
                            _client.Dispose();
                            _client = null;
                        }
                        ConnectionHelper.Disconnect();
                    }
                }

                if (_connectionHelperTimer != null)
                {
                    // Every tick after the first waits 3000 ms, including retries after failures
                    // and pings while connected.
                    _connectionHelperTimer.Interval = 3000;
                    _connectionHelperTimer.Start();
                }
            }
        }

        public int APIVersion { get; }

        public ServiceStatus ServiceStatus { get; }

        public IDeviceManager DeviceManager
        {
            get { return _deviceManager; }
        }

        public IUpdateManager UpdateManager
        {
            get { return _updateManager; }
        }

        public IOverlayManager OverlayManager
        {
            get { return _overlayManager; }
        }

        public ICTKMessageHelper CTKMessageHelper
        {
            get { return _cTKMessageHelper; }
        }

        public IRawInputManager RawInputManager
        {
            get { return _rawInputManager; }
        }

        public ISettingsManager SettingsManager
        {
            get { return _settingsManager; }
        }

        internal ProfileManager ProfileManager { get; private set; }

        private bool _disposed = false;
        /// <summary>
        /// Accessed late-bound. The constructor reads its brokerApiVersion, serviceStatus and
        /// manager properties by name.
        /// </summary>
        private dynamic _comObject;
        private DeviceManager _deviceManager;
        private UpdateManager _updateManager;
        private OverlayManager _overlayManager;
        private CTKMessageHelper _cTKMessageHelper;
        private RawInputManager _rawInputManager;
        private SettingsManager _settingsManager;

        /// <summary>
        /// Only the tick handler creates instances, with a COM object returned by a successful
        /// Connect.
        /// </summary>
        private Client(object comObject)
        {
            Logger.LogDebug("Enter");

            _comObject = comObject;

            // Only COMException is logged here before being rethrown; other exceptions propagate
            // to the tick handler without this log line.
            try
            {
                APIVersion = _comObject.brokerApiVersion;
                ServiceStatus = (ServiceStatus)_comObject.serviceStatus;
            }
            catch (COMException comException)
            {
                Logger.LogError("COM call failed: " + comException.Message);
                throw;
            }

            // SettingsManager is created first because OverlayManager and CTKMessageHelper take it
            // as a dependency.
            _settingsManager = new SettingsManager(this, _comObject.appSettingsManager);
            this.ProfileManager = new ProfileManager(this, _comObject.profileManager);
            _deviceManager = new DeviceManager(this, _comObject.deviceManager);
            _updateManager = new UpdateManager(this, _comObject.updateManager);
            _overlayManager = new OverlayManager(this, _settingsManager);
            _cTKMessageHelper = new CTKMessageHelper(this, _settingsManager);
            _rawInputManager = new RawInputManager(this);
            // Subscribing last means a user-change notification can only arrive once all managers
            // exist.
            _settingsManager.ImpersonatorSettingsChanged += SettingsManager_ImpersonatorSettingsChanged;

            Logger.LogDebug("Exit");
        }

        /// <summary>
        /// When the reported SID differs from the one recorded at connect, comparing trimmed and
        /// lower-cased, the status goes back to Starting. Since Starting is not Connected, the next
        /// tick reconnects instead of pinging.
        /// </summary>
        private void SettingsManager_ImpersonatorSettingsChanged(string userSID, bool isInUserContext, bool isInLockContext)
        {
            lock (ThisLock)
            {
                if (_currentUserSID.Trim().ToLower() != userSID.Trim().ToLower())
                {
                    Logger.LogInformation("New user detected, userSID = " + userSID);
                    _status = ClientStatus.Starting;
                    StatusEvent?.Invoke(_status, null);
                }
            }
        }

        /// <summary>
        /// The finalizer path only marks the object disposed; the managers and the COM object are
        /// released only by an explicit Dispose.
        /// </summary>
        ~Client()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Repeated calls, from Stop, the tick handler or the finalizer, do nothing after the
            // first.
            if (_disposed)
                return;

            _disposed = true;

            if (disposing)
            {
                _deviceManager.Dispose();
                _updateManager.Dispose();
                _settingsManager.Dispose();
                this.ProfileManager.Dispose();

                // The dynamic field is released only if it really is a runtime-callable wrapper,
                // because ReleaseComObject rejects other objects.
                if (Marshal.IsComObject(_comObject)) Marshal.ReleaseComObject(_comObject);
            }
        }
    }
}
