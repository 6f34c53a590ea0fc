using Microsoft.Win32;
using System;
using Torritix.Client.Framework.Interfaces;
using Torritix.Client.Framework.Interfaces.AgentEvents;
using Torritix.Client.Framework.Common;
using Torritix.TechHub.Common;
using System.Security.Principal;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using System.Linq;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.TechHub.Transmission
{
    /// <summary>
    /// Handles watching the proxy registry keys and eventing out changes
    /// </summary>
    internal class WebProxyWatcher : IDisposable
    {
        /// <summary>
        /// Constants for the proxy registry keys
        /// </summary>
        internal const string UserProxyRegistryKey = @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Internet Settings";
        /// <summary>
        /// Machine-wide WinHTTP proxy settings are watched here; user settings need a per-session
        /// key under HKEY_USERS, built in WatchUserProxy.
        /// </summary>
        internal const string SystemProxyRegistryKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Internet Settings\Connections";

        /// <summary>
        /// Identifier of the agent's session change event
        /// </summary>
        private const string SessionChangeEventGuid = "{B1F1608F-D309-4190-BDC0-80EBF85FD4BD}";

        private readonly IAgent _agent;
        private readonly IConfigurationManager _configurationManager;
        private readonly IDtpLog _logger;
        private bool _initialized = false;

        /// <summary>
        /// Registry watchers
        /// </summary>
        private IDisposable? _systemProxyWatch;
        private IDisposable? _userProxyServerWatch;
        private IDisposable? _userProxyEnableWatch;

        /// <summary>
        /// Event that signals when proxy has changed
        /// </summary>
        public virtual event EventHandler<WebProxyChangedEventArgs>? WebProxyChanged;

        /// <summary>
        /// Constructor
        /// </summary>
        public WebProxyWatcher(IAgent agent, IConfigurationManager configurationManager, IDtpLog logger)
        {
            _agent = agent;
            _configurationManager = configurationManager;
            _logger = logger;
        }

        /// <summary>
        /// Constructor for Mock
        /// </summary>
        internal WebProxyWatcher()
        {
            // Required for mocking support
        }

        /// <summary>
        /// Initialize the watchers for system and user proxy registry values
        /// </summary>
        public virtual void Initialize()
        {
            if (_initialized)
            {
                return;
            }

            // The user watch comes first, and it swallows InvalidOperationException, so
            // initialization continues even when no user is logged on.
            WatchUserProxy();

            _systemProxyWatch = _configurationManager.Watch(SystemProxyRegistryKey, "WinHttpSettings", ConfigurationWatchCallback);

            // The session event handler is registered last; it re-targets the user watch when a
            // logon or logoff changes which hive is current.
            _agent.RegisterForEvent(SessionChangeEventGuid, OnSessionChanged);

            _initialized = true;
        }

        /// <summary>
        /// On a session change, like login, the hive relative to the current user will change and therefore the user proxy watch
        /// </summary>
        private void OnSessionChanged(object? sender, EventManagerArgs e)
        {
            if (e is not SessionChangeEventArgs sessionChangeEventArgs)
            {
                return;
            }

            // Only logon and logoff change the current user's hive. Lock, suspend, remote and
            // other events leave the proxy watches unchanged.
            switch (sessionChangeEventArgs.Description.Reason)
            {
                case SessionChangeEventType.MachineLock:
                case SessionChangeEventType.MachineUnlock:
                case SessionChangeEventType.MachineStandby:
                case SessionChangeEventType.MachineSuspend:
                case SessionChangeEventType.RemoteConnect:
                case SessionChangeEventType.RemoteDisconnect:
                case SessionChangeEventType.MachineResume:
                    return;
                case SessionChangeEventType.SessionLogon:
                case SessionChangeEventType.SessionLogoff:
                    // The event is raised in finally, so listeners re-read the proxy even when
                    // re-watching throws an exception other than InvalidOperationException.
                    try
                    {
                        WatchUserProxy();
                    }
                    finally
                    {
                        _logger.Debug("OnSessionChanged: Raising WebProxyChanged event.");
                        OnWebProxyChanged(new WebProxyChangedEventArgs());
                    }
                    break;
                case SessionChangeEventType.SystemStart:
                default:
                    return;
            }
        }

        /// <inheritdoc />
        /// <remarks>This implementation is taken from the MS dispose pattern docs https://learn.microsoft.com/en-us/dotnet/standard/garbage-collection/implementing-dispose#implement-the-dispose-pattern </remarks>
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        private bool _disposedValue;

        /// <inheritdoc />
        /// <remarks>This implementation is taken from the MS dispose pattern docs https://learn.microsoft.com/en-us/dotnet/standard/garbage-collection/implementing-dispose#implement-the-dispose-pattern </remarks>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposedValue)
            {
                return;
            }

            if (disposing)
            {
                _agent.UnregisterForEvent(SessionChangeEventGuid, OnSessionChanged);

                _systemProxyWatch?.Dispose();
                _userProxyEnableWatch?.Dispose();
                _userProxyServerWatch?.Dispose();
            }
            _disposedValue = true;
        }

        /// <summary>
        /// Call this in the proxy watcher when a proxy event happens.
        /// </summary>
        protected virtual void OnWebProxyChanged(WebProxyChangedEventArgs webProxyChangedEventArgs)
        {
            WebProxyChanged?.Invoke(this, webProxyChangedEventArgs);
        }

        /// <summary>
        /// This is internal virtual so tests can replace the impersonation with a direct call.
        /// </summary>
        internal virtual void RunAsLoggedOnUser(Action action)
        {
            UserImpersonator.RunAsLoggedOnUser(() =>
            {
                action();
                return true;
            });
        }

        private void ConfigurationWatchCallback(string keyName, string valueName, object? newValue)
        {
            _logger.Debug($"ConfigurationWatchCallback: Raising WebProxyChanged event.");
            OnWebProxyChanged(new WebProxyChangedEventArgs());
        }

        private void WatchUserProxy()
        {
            try
            {
                // Old watches are disposed before the new ones are created, so a logoff does not
                // leave a watch on the previous user's hive.
                _userProxyServerWatch?.Dispose();
                _userProxyEnableWatch?.Dispose();

                RunAsLoggedOnUser(new Action(() =>
                {
                    // This runs under impersonation, so GetCurrent returns the logged-on user, and
                    // the HKEY_CURRENT_USER path is rewritten to that user's HKEY_USERS\SID
                    // subkey.
                    string userSid = WindowsIdentity.GetCurrent().User!.Value;
                    string key = UserProxyRegistryKey.Replace("HKEY_CURRENT_USER", "HKEY_USERS\\" + userSid);

                    _userProxyServerWatch = _configurationManager.Watch(key, "ProxyServer", ConfigurationWatchCallback);
                    _userProxyEnableWatch = _configurationManager.Watch(key, "ProxyEnable", ConfigurationWatchCallback);
                }));
            }
            catch (InvalidOperationException) { }
        }
    }
}
