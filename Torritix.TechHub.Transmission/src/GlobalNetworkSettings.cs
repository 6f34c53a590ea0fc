using System;
using System.ComponentModel;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Torritix.DTM.ConfigurationManager.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.PluginInterfaces.Transmission;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using NGA.Manager.Interfaces;
using Newtonsoft.Json;

namespace Torritix.TechHub.Transmission
{
    /// <summary>
    /// Holds the allowed network traffic and the current proxy for transmissions, and switches
    /// between a proxy the user saved and the system proxy.
    /// </summary>
    internal class GlobalNetworkSettings : NetworkSettings, IDisposable
    {
        private const string UserDefinedProxySettingsKey = "UserDefinedProxySettings";

        private readonly INetworkHelper _networkHelper;
        private readonly ITelemetryConsent _telemetryConsent;
        private readonly IDtpLog _logger;
        private readonly IPersistentStore _persistentStore;
        private readonly Torritix.Client.Framework.Interfaces.IAgent _agent;
        private readonly Torritix.TechHub.Sdk.Common.Utilities.Helpers.IConfigurationManager _configurationManager;
        private ISupportAssistTransmissionFlagsProvider _supportAssistTransmissionFlagsProvider;

        /// <summary>
        /// Written from thread pool tasks without the lock, so a reader may briefly see the value
        /// from before the latest consent or entitlement change.
        /// </summary>
        private NetworkTrafficRules _allowedNetworkTraffic;
        private WebProxyWatcher _webProxyWatcher;
        private readonly ReaderWriterLockSlim _userDefinedProxySettingsLock = new ReaderWriterLockSlim();
        private readonly SecureStringJsonConverter _secureStringJsonConverter = new SecureStringJsonConverter();

        /// <summary>
        /// Callers keep this wrapper while its inner proxy is swapped, so a proxy change reaches
        /// them without handing out a new object.
        /// </summary>
        private WebProxyProxy _webProxy;
        private NetworkProxySettings _userDefinedProxySettings;
        private bool _initialized = false;
        private bool _disposed = false;

        public override NetworkTrafficRules AllowedNetworkTraffic => _allowedNetworkTraffic;

        /// <inheritdoc/>
        public override IWebProxy WebProxy
        {
            // Takes the read lock so a caller never sees the proxy while a refresh holds the write
            // lock.
            get
            {
                _userDefinedProxySettingsLock.EnterReadLock();
                try
                {
                    return _webProxy;
                }
                finally
                {
                    _userDefinedProxySettingsLock.ExitReadLock();
                }
            }
        }

        public GlobalNetworkSettings(
            INetworkHelper networkHelper,
            ITelemetryConsent telemetryConsent,
            IPersistentStore persistentStore,
            IDtpLog logger,
            Torritix.Client.Framework.Interfaces.IAgent agent,
            Torritix.TechHub.Sdk.Common.Utilities.Helpers.IConfigurationManager configurationManager,
            ISupportAssistTransmissionFlagsProvider supportAssistTransmissionFlagsProvider)
        {
            _networkHelper = networkHelper;
            _telemetryConsent = telemetryConsent;
            _logger = logger;
            _persistentStore = persistentStore;
            _agent = agent;
            _configurationManager = configurationManager;
            _supportAssistTransmissionFlagsProvider = supportAssistTransmissionFlagsProvider;
        }

        /// <summary>
        /// Raised when SupportAssistTransmissionFlags is updated.
        /// </summary>
        private void SupportAssistTransmissionFlagsChangedHandler(object sender, EventArgs e)
        {
            // Fire and forget; any exception from the refresh stays on the task and is never
            // observed here.
            Task.Run(async () =>
            {
                await SetAllowedNetworkTrafficAsync().ConfigureAwait(false);
            });
        }

        /// <summary>
        /// Initializes the global network settings. We use this rather
        /// than the ctor as it has access to the parameters it needs.
        /// This method can only be called once.
        /// </summary>
        /// <param name="ct">Token used to request cancellation</param>
        public virtual async Task InitializeAsync(CancellationToken ct = default)
        {
            // Repeat calls are no-ops, but the flag is set only at the end, so two concurrent
            // first calls can both subscribe the handlers.
            if (_initialized)
            {
                return;
            }

            // Hook up event handler
            _telemetryConsent.TelemetryConsentChanged += TelemetryConsentChanged;
            // Saved settings are loaded before the watcher exists, so the first proxy already
            // honours what the user stored.
            LoadUserDefinedProxySettings();
            // Traffic rules start at their default until this completes, so nothing is allowed
            // before the first consent check.
            await SetAllowedNetworkTrafficAsync(ct).ConfigureAwait(false);
            _webProxyWatcher = CreateProxyWatcher();
            _webProxyWatcher.WebProxyChanged += WebProxyChanged;
            _webProxyWatcher.Initialize();
            _supportAssistTransmissionFlagsProvider.SupportAssistTransmissionFlagsChanged += SupportAssistTransmissionFlagsChangedHandler;
            // Set last so that WebProxyChanged ignores events raised by the watcher while it is
            // still initializing.
            _initialized = true;
        }

        /// <summary>
        /// Method to acquire proxy details from the environment or configuration file
        /// </summary>
        public virtual void RefreshProxy()
        {
            _userDefinedProxySettingsLock.EnterWriteLock();
            try
            {
                InternalRefreshProxy();
            }
            finally
            {
                _userDefinedProxySettingsLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Method is used for saving proxy settings in flat file.
        /// </summary>
        /// <param name="proxySettings">Proxy Setting provided from UI</param>
        public void SaveAndUpdateProxySettings(NetworkProxySettings proxySettings)
        {
            // Saving and refreshing share one write lock, so no reader sees the stored settings
            // and the active proxy disagree.
            _userDefinedProxySettingsLock.EnterWriteLock();
            try
            {
                // Invalid host or port input throws here, before the settings are persisted or
                // kept in memory.
                if (proxySettings != null)
                {
                    ConstructProxyUri(proxySettings.Host, proxySettings.Port);
                }
                SaveUserDefinedProxyData(proxySettings);
                InternalRefreshProxy();
            }
            finally
            {
                _userDefinedProxySettingsLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Method to reset the proxy settings to the system default proxy settings.
        /// </summary>
        public void ResetProxySettings()
        {
            _userDefinedProxySettingsLock.EnterWriteLock();
            try
            {
                // clear flat file settings
                if (_persistentStore.ContainsKey(UserDefinedProxySettingsKey))
                {
                    _persistentStore.Remove(UserDefinedProxySettingsKey);
                    _logger.Info("Proxy data deleted from the persistent store.");
                }
                else
                {
                    _logger.Trace("No proxy data found in persistent store. Skipping.");
                }

                // Clear the in-memory proxy object
                _userDefinedProxySettings = null;

                // Update proxy settings
                InternalRefreshProxy();
                _logger.Info("Proxy settings reset successful");
            }
            finally
            {
                _userDefinedProxySettingsLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Create the proxy watcher for noting when the proxy address changes.
        /// </summary>
        /// <returns>A <see cref="WebProxyWatcher"/></returns>
        internal virtual WebProxyWatcher CreateProxyWatcher()
        {
            return new WebProxyWatcher(_agent, _configurationManager, _logger);
        }
        
        /// <summary>
        /// Setting Network credentials in WebProxy.
        /// </summary>
        private IWebProxy UpdateProxySettings()
        {
            // Only reached from InternalRefreshProxy when user settings exist; the write lock must
            // already be held.
            if (_userDefinedProxySettings == null)
            {
                throw new ArgumentNullException(nameof(_userDefinedProxySettings));
            }

            // Constructing Proxy host address
            Uri proxyHost = ConstructProxyUri(_userDefinedProxySettings.Host, _userDefinedProxySettings.Port);

            // Setting WebProxy address
            if (_webProxy == null)
            {
                // The first call creates the wrapper; later calls replace only the inner proxy so
                // existing holders keep working.
                _webProxy = new WebProxyProxy(new WebProxy(proxyHost));
            }
            else
            {
                _webProxy.SetWebProxy(new WebProxy(proxyHost));
            }

            //Setting Proxy credentials
            if (!string.IsNullOrEmpty(_userDefinedProxySettings.Username))
            {
                // Without a username the credentials are left unchanged, and since SetWebProxy is
                // not shown here, credentials from an earlier configuration may remain.
                _webProxy.Credentials = new NetworkCredential(_userDefinedProxySettings.Username, _userDefinedProxySettings.Password, _userDefinedProxySettings.Domain);
            }

            _logger.Info($"New Proxy settings updated: {proxyHost}");

            return _webProxy;
        }


        /// <summary>
        /// This method load the user defined proxy settings from the flat file
        /// </summary>
        private void LoadUserDefinedProxySettings()
        {
            _userDefinedProxySettingsLock.EnterWriteLock();
            try
            {
                RestoreUserDefinedProxySettings();
                InternalRefreshProxy();
            }
            finally
            {
                _userDefinedProxySettingsLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Uses flags to check telemetry setting and SupportAssist entitlement and updates allowed network traffic accordingly.
        /// </summary>
        /// <param name="ct">An optional token to cancel the work</param>
        private async Task SetAllowedNetworkTrafficAsync(CancellationToken ct = default)
        {
            ct.ThrowIfCancellationRequested();

            // Defaults to false, so a failed consent lookup falls through to the entitlement check
            // instead of enabling uploads.
            bool transmissionEnabled = false;

            try
            {
                var telemetryConsentResult = await _telemetryConsent.GetTelemetryConsentAsync(ct).ConfigureAwait(false);
                transmissionEnabled = telemetryConsentResult.TelemetryConsentValue;
            }
            catch (NGA.Manager.Interfaces.GetTelemetryConsentException ex)
            {
                // Only this exception type is handled; any other exception from the consent call
                // propagates to the caller.
                _logger.Error(ex, "Failed to get telemetry consent.");
            }

            if (!transmissionEnabled)
            {
                // An active support entitlement can require transmission even without telemetry
                // consent.
                transmissionEnabled = await _supportAssistTransmissionFlagsProvider.IsTransmissionRequiredAsync(ct).ConfigureAwait(false);
            }

            _allowedNetworkTraffic = transmissionEnabled ? NetworkTrafficRules.TorritixCommunicationsOnly : NetworkTrafficRules.None;
        }

        /// <summary>
        /// Raised when the telemetry setting changes. This allows us to update the 
        /// allowed network traffic prior to making a transmission that should be blocked.
        /// </summary>
        private void TelemetryConsentChanged(object sender, EventArgs e)
        {
            Task.Run(async () =>
            {
                await SetAllowedNetworkTrafficAsync().ConfigureAwait(false);
            });
        }

        /// <summary>
        /// Constructs proxy uri path with portNumber and validates the
        /// proxy host path for any errors.
        /// </summary>
        /// <param name="proxyHost">Proxy host path</param>
        /// <param name="proxyPort">Proxy port number</param>
        /// <returns>Returns the valid uri object</returns>
        private static Uri ConstructProxyUri(string proxyHost, int? proxyPort)
        {
            if (string.IsNullOrWhiteSpace(proxyHost))
            {
                throw new ArgumentException("ProxyHost is required.", nameof(proxyHost));
            }

            // Create a Uri object based on proxy host path.
            if (Uri.TryCreate(proxyHost, UriKind.Absolute, out Uri proxyHostUri))
            {
                // A port equal to the scheme default counts as "no port" and is overridden by
                // proxyPort.
                if (proxyHostUri.IsDefaultPort && proxyPort.HasValue)
                {
                    // Rebuilding from scheme and host drops any path, query or user info in
                    // proxyHost.
                    return new Uri($"{proxyHostUri.Scheme}://{proxyHostUri.Host}:{proxyPort.Value}");
                }
                else if (!proxyHostUri.IsDefaultPort && proxyPort.HasValue && proxyHostUri.Port != proxyPort.Value)
                {
                    // The port is embedded in the URI AND provided as a separate property, but they do not match, which is not allowed.
                    throw new ArgumentException("Conflicting port information provided in proxyHost and proxyPort.");
                }
                return proxyHostUri;
            }
            else
            {
                // Relative or malformed values such as "proxy:8080" without a scheme fail to parse
                // as absolute and end here.
                throw new ArgumentException("Invalid host : " + proxyHost);
            }
        }

        /// <summary>
        /// The implementation of the method <see cref="RefreshProxy"/>.
        /// When calling this method, ensure that you have already taken the write lock on the 
        /// _userDefinedProxySettingsLock
        /// </summary>
        private void InternalRefreshProxy()
        {
            _logger.Info("Refreshing the proxy settings.");
            // User-defined settings always take precedence over the system proxy.
            if (_userDefinedProxySettings != null)
            {
                UpdateProxySettings();
                return;
            }

            IWebProxy newProxy;
            try
            {
                newProxy = _networkHelper.GetWebProxy();
            }
            catch (UriFormatException ex)
            {
                _logger.Error(ex, "Unable to parse the proxy address.");
                // A WebProxy with no address makes requests go direct, so parse or lookup errors
                // never stop transmissions.
                newProxy = new WebProxy(); // Empty proxy will bypass proxy setting
            }
            catch (Win32Exception ex)
            {
                _logger.Error(ex, "Unable to retrieve the proxy configuration.");
                newProxy = new WebProxy(); // Empty proxy will bypass proxy setting
            }

            if (_webProxy == null)
            {
                _webProxy = new WebProxyProxy(newProxy);
            }
            else
            {
                _webProxy.SetWebProxy(newProxy);
            }
        }

        /// <summary>
        /// This method is UI triggered and save provided proxy settings to the flat file.
        /// </summary>
        private void SaveUserDefinedProxyData(NetworkProxySettings proxySettings)
        {
            // The SecureString converter handles the password property during serialization.
            var serializedProxyData = JsonConvert.SerializeObject(proxySettings, _secureStringJsonConverter);

            // Setting previous proxy data to empty
            if (_persistentStore.ContainsKey(UserDefinedProxySettingsKey))
            {
                _persistentStore.Remove(UserDefinedProxySettingsKey);
            }

            _persistentStore.SetValue(UserDefinedProxySettingsKey, serializedProxyData);
            _logger.Info("Proxy data Saved in the persistent store.");
            // Memory is updated only after a successful store write, so a storage failure leaves
            // the previous settings active.
            _userDefinedProxySettings = proxySettings;
        }

        /// <summary>
        /// This method retreives the user defined proxy settings from the flat file.
        /// This needs to be called only once during the agent initialization
        /// </summary>
        private void RestoreUserDefinedProxySettings()
        {
            if (!_persistentStore.ContainsKey(UserDefinedProxySettingsKey))
            {
                _logger.Info("Proxy data does not exists in the persistent store.");
                return; // nothing to do
            }

            var serializedProxyData = _persistentStore.GetValue<string>(UserDefinedProxySettingsKey);
            // An empty stored value would deserialize to null, so it is purged instead of being
            // kept as a stored key.
            if (string.IsNullOrEmpty(serializedProxyData))
            {
                // This should not happen, but if we have an empty key or missing
                // value for this key, clean up and move on.
                _logger.Warning("Proxy data has empty value in persistent store. Purging value from persistent store.");
                _persistentStore.Remove(UserDefinedProxySettingsKey);
                return;
            }

            try
            {
                _userDefinedProxySettings = JsonConvert.DeserializeObject<NetworkProxySettings>(serializedProxyData, _secureStringJsonConverter);
            }
            catch (Exception ex)
            {
                // Corrupt data is deleted so that every later start does not fail on the same
                // value again.
                _logger.Warning(ex, "Proxy data has malformed value in persistent store. Purging value from persistent store.");
                _persistentStore.Remove(UserDefinedProxySettingsKey);
                return; // nothing to do as we have no settings to restore
            }

            // JSON "null" deserializes without throwing, leaves the settings null, and keeps the
            // key in the store.
            if (_userDefinedProxySettings != null)
            {
                _logger.Info("Proxy Data retreived from the persistent store");
            }
        }

        public virtual void Dispose()
        {
            // The handler and lock would otherwise be released twice; later use of WebProxy after
            // this throws ObjectDisposedException.
            if (_disposed)
            {
                return;
            }

            if (_webProxyWatcher != null)
            {
                _webProxyWatcher.WebProxyChanged -= WebProxyChanged;
                _webProxyWatcher.Dispose();
            }
            _telemetryConsent.TelemetryConsentChanged -= TelemetryConsentChanged;

            _supportAssistTransmissionFlagsProvider.SupportAssistTransmissionFlagsChanged -= SupportAssistTransmissionFlagsChangedHandler;

            // Disposed after unsubscribing, so no new change events arrive, but a handler task
            // already running may still try to take it.
            _userDefinedProxySettingsLock.Dispose();

            _disposed = true;
        }

        /// <summary>
        /// Raised when WebProxyWatcher detected a change.
        /// </summary>
        private void WebProxyChanged(object sender, WebProxyChangedEventArgs e)
        {
            // Events that arrive before initialization finishes are dropped, because
            // InitializeAsync has already loaded the proxy.
            if (_initialized)
            {
                RefreshProxy();
            }
        }
    }
}
