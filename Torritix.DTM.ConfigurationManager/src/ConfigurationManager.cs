/*
 * Handles configuration requests for a set of client apps and answers queries about transmission
 * and telemetry flags. JSON profiles are passed to an app-profile manager, and any failure other
 * than cancellation comes back as ConfigurationException. Flag requests write transmission flags
 * to a persistent store and privacy mode to the registry. Flag queries resolve in a fixed order: a
 * registry override first, then the stored flag, then whether a device-manager registry key
 * exists. Queries wait until initialization has been signalled. That needs a known telemetry
 * consent value and a transmission manager.
 */
using System.Diagnostics;
using System.Text;
using Torritix.DTM.ConfigurationManager;
using Torritix.DTM.ConfigurationManager.AppProfiles;
using Torritix.DTM.ConfigurationManager.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Torritix.TechHub.Sdk.Common.Utilities.Extensions;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Sdk.Exceptions;
using Torritix.TechHub.Transmission;
using Torritix.Client.Framework;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Common.Logging;
using Torritix.Client.Framework.Interfaces;
using Microsoft;
using Microsoft.Extensions.Configuration;
using Microsoft.Win32;
using NGA.Manager.Interfaces;
using System.Linq;

namespace Torritix.DTM.ConfigurationManager;

/// <summary>
/// Configuration Manager Plugin
/// </summary>
[DtpPlugin("{5B615E53-F9E3-4357-B08B-3A68CFC705B2}", "Configuration Manager Plugin", "Plugin to handle configuration requests.")]
[DtpPublisher]
[PluginRequires(Id = "{3B0E026C-40B7-4914-9067-42BEDCE5609F}", Version = "3.6.7.9056", AllowDynamicResolving = true)]
[DependencyKnownTypes(typeof(ITelemetryConsent), typeof(ITransmissionManager))]
[PublishedInterface(typeof(IConfigurationRequestHandler), typeof(IInitializationNotificationSupport), typeof(ISupportAssistTransmissionFlagsProvider), typeof(ITelemetryAuditFlagsProvider))]
public class ConfigurationManager : IAgentPlugin,
                                    IFrameworkPlugin,
                                    IInitializationNotificationSupport,
                                    IDisposableObservable,
                                    IDisposable,
                                    IConfigurationRequestHandler,
                                    ISupportAssistTransmissionFlagsProvider,
                                    ITelemetryAuditFlagsProvider
{
    #region Plugin details

    private const string Name = "Configuration Manager Plugin";
    /// <summary>
    /// Used as the log category only when the constructor gets no log.
    /// </summary>
    private const string LogId = "CfgManager";

    private const string Description = "Plugin to handle configuration requests.";

    #endregion Plugin details

    private readonly IAgent _agent;
    private readonly IDtpLog? _log;
    private readonly DebugEx DebugEx;
    private readonly ITelemetryConsent _telemetryConsent;
    private readonly InitializationNotificationSupport _notificationSupport;
    /// <summary>
    /// These names are used in three places: as persistent-store keys, as setting names under
    /// Profile:Orchestrator in flag JSON, and as value names under the transmission registry key.
    /// </summary>
    private const string MidnightTransmission = nameof(MidnightTransmission);
    private const string RealtimeTransmission = nameof(RealtimeTransmission);
    private const string TransmissionRequired = nameof(TransmissionRequired);
    private const string TelemetryAudit = nameof(TelemetryAudit);
    /// <summary>
    /// Registry key under HKLM whose string values can override each transmission flag.
    /// </summary>
    private const string TransmissionConfigKey = "SOFTWARE\\Torritix\\DTP.Transmission\\Configuration";
    /// <summary>
    /// Registry key under HKLM that holds the current privacy mode as a DWORD.
    /// </summary>
    private const string OrchestratorConfigKey = "SOFTWARE\\Torritix\\DTP.Orchestrator\\Configuration";
    /// <summary>
    /// Only the existence of this key matters; it is the last fallback for transmission flags and
    /// the value behind the audit flag.
    /// </summary>
    private const string CornerstoneRegistryKeyPath = "SOFTWARE\\TORRITIX\\CLIENTDEVICEMANAGER";
    /// <summary>
    /// Stores the tri-state consent as an int so Interlocked can be used: -1 means not yet known, 0
    /// means false and 1 means true.
    /// </summary>
    private int _isConsentGivenValue = -1;
    private bool? _isConsentGiven
    {
        get
        {
            // CompareExchange with 0 for both the new and the compared value never changes the
            // field, so it works as an atomic read.
            var value = Interlocked.CompareExchange(ref _isConsentGivenValue, 0, 0);
            return value == -1 ? null : value == 1;
        }
        // Maps null to -1, true to 1 and false to 0, the encoding the getter decodes.
        set => Interlocked.Exchange(ref _isConsentGivenValue, value.HasValue ? (value.Value ? 1 : 0) : -1);
    }
    /// <summary>
    /// Null means nothing is stored or parsed yet for this flag, so queries fall through to the
    /// next source.
    /// </summary>
    private bool? _midnightTransmissionEnabled;
    private bool? _realtimeTransmissionEnabled;
    private bool? _transmissionRequired;
    private const string TelemetryConsentPluginId = "{3B0E026C-40B7-4914-9067-42BEDCE5609F}";
    private const string PrivacyModeSection = "PrivacyMode";
    private readonly IPersistentStore _persistentStore;
    private readonly IAppConfigProfileManager _appConfigProfileManager;
    private ITransmissionManager? _transmissionManager;
    /// <summary>
    /// These integer values are what is written to and compared against the registry DWORD.
    /// </summary>
    private enum PrivacyModes
    {
        Disabled = 0,
        AnonymizeAtTransmission = 1,
        AnonymizeAtCollection = 2
    }

    private const string PrivacyModeKey = "PrivacyMode";
    private const string PrivacyModeAnonymizeAtTransmission = nameof(PrivacyModes.AnonymizeAtTransmission);
    private const string PrivacyModeAnonymizeAtCollection = nameof(PrivacyModes.AnonymizeAtCollection);
    private const string PrivacyModeDisabled = nameof(PrivacyModes.Disabled);
    /// <summary>
    /// The only app ids accepted by ApplyFlagConfiguration; any other id is rejected with
    /// UnsupportedAppException.
    /// </summary>
    private readonly ClientAppId[] _supportAssistAppIds = [ApplicationContracts.ApplicationGuid("SupportAssist"),
                                                           ApplicationContracts.ApplicationGuid("SupportAssist-Commercial"),
                                                           ApplicationContracts.ApplicationGuid("SupportAssist-Persistence")];


    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationManager"/> class.
    /// </summary>
    internal ConfigurationManager(IAgent agent, IPersistentStore? persistentStore, IDtpLog? log)
    {
        // Sets the log first, because DebugEx, the notification support and the persistent store
        // all receive it.
        _agent = agent;
        _log = log ?? DtpLog.Create(LogId);
        DebugEx = new DebugEx(_log);

        // Initialization counts as complete only when both lambdas are true: consent has been
        // resolved to a value and a transmission manager reference is set.
        _notificationSupport = new InitializationNotificationSupport(this,
                                                                     _log,
                                                                     () => { return _isConsentGiven != null; },
                                                                     () => { return _transmissionManager != null; });
        // Re-raises the helper's notifications from this plugin's own public event.
        _notificationSupport.InitializationStateNotification += (s, e) => { InitializationStateNotification.SafeInvoke(s, e); };

        // Catches a transmission manager plugin that starts after this one, so initialization can
        // still complete.
        _agent.PluginManager.PluginsStarted += PluginManager_PluginsStarted;

        // The store must exist before the profile manager is built and before flags are loaded
        // from it.
        _persistentStore = persistentStore ?? new PersistentStore(_log);
        _appConfigProfileManager = AppConfigProfileManagerFactory.CreateManager(_persistentStore);
        // Loads the stored flags up front, so queries answered after initialization can use values
        // persisted by earlier runs.
        LoadTransmissionFlags();
        LoadAuditFlags();
        _transmissionManager = PluginProxy.Create<ITransmissionManager>(_agent);
        _telemetryConsent = PluginProxy.Create<ITelemetryConsent>(_agent);
    }

    /// <summary>
    /// Looks for a transmission manager among the plugins that just started and, if one is present,
    /// re-checks whether initialization can now be signalled.
    /// </summary>
    private void PluginManager_PluginsStarted(object? sender, PluginsStartedEventArgs e)
    {
        // SingleOrDefault throws if the batch contains more than one transmission manager.
        var transmissionManagerPlugin = e.ChangedPlugins.OfType<ITransmissionManager>().SingleOrDefault();
        if (transmissionManagerPlugin == null)
        {
            return;
        }
        // A reference already held from the constructor is kept, not replaced.
        if (_transmissionManager == null)
        {
            _transmissionManager = transmissionManagerPlugin;
        }
        // The consent value may still be unknown here; in that case InitializeAsync signals later.
        if (_notificationSupport.InitializationConditionsMet())
        {
            _notificationSupport.SignalInitialization();
        }
    }

    public event EventHandler<InitializationStateEventArgs>? InitializationStateNotification;

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationManager"/> class.
    /// </summary>
    /// <param name="agent">The agent.</param>
    public ConfigurationManager(IAgent agent)
        : this(agent, null, null)
    { }

    /// <summary>
    /// Gets the agent plugin information.
    /// </summary>
    /// <returns>The agent plugin information</returns>
    public AgentPluginInfo GetAgentPluginInfo()
    {
        // The plugin guid comes from a shared constant, not from the guid in the DtpPlugin
        // attribute.
        return new AgentPluginInfo
        {
            PluginName = Name,
            PluginGuid = Torritix.TechHub.Common.PluginInformation.Configuration.Manager.Guid,
            PluginVersion = "3.6.7.9056",
            PluginDescription = Description,
            PluginEnabled = true,
            PluginApiVersion = "3.6.7.9056"
        };
    }

    #region IFrameworkPlugin
    /// <summary>
    /// Called when [start plugin].
    /// </summary>
    public void OnStartPlugin()
    {
        // The method returns straight away; consent is read on a pool thread by InitializeAsync.
        using var functionLogger = DebugEx.TraceEntryAndExit();
        // Offload all work to a background thread so the agent startup is not blocked
        Task.Run(InitializeAsync);

    }

    /// <summary>
    /// Called when [stop plugin].
    /// </summary>
    public void OnStopPlugin()
    {
        using var functionLogger = DebugEx.TraceEntryAndExit();
        // Stopping is the same as disposing, which unsubscribes from consent changes.
        Dispose();
    }

    #endregion IFrameworkPlugin

    #region IInitializationNotificationSupport

    /// <inheritdoc/>
    public async ValueTask<InitializationState> GetCurrentInitializationStateAsync()
        => await _notificationSupport.GetCurrentInitializationStateAsync()
                                     .ConfigureAwait(false);

    /// <summary>
    /// Subscribes to consent changes, reads consent once, and signals initialization if both
    /// conditions now hold.
    /// </summary>
    private async Task InitializeAsync()
    {
        // Subscribing before the first read means a change made during the read still triggers
        // another read.
        _telemetryConsent.TelemetryConsentChanged += TelemetryConsentChanged;
        try
        {
            await CheckTelemetryValueAsync().ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _log?.Error(ex);
            // If the read failed before setting a value, consent is forced to false so the first
            // initialization condition becomes true and waiters are not blocked for ever.
            if (_isConsentGiven == null)
            {
                _isConsentGiven = false;
            }
        }
        // If the transmission manager is still missing, the PluginsStarted handler signals later.
        if (_notificationSupport.InitializationConditionsMet())
        {
            _notificationSupport.SignalInitialization();
        }
    }

    /// <summary>
    /// Starts a new consent read; the returned task is not awaited, so the handler returns before
    /// the value changes.
    /// </summary>
    private void TelemetryConsentChanged(object? k, EventArgs e)
    {
        CheckTelemetryValueAsync();
    }
    #endregion IInitializationNotificationSupport
    #region IConfigurationRequestHandler

    /// <summary>
    /// Applies core configuration asynchronous.
    /// </summary>
    /// <param name="appId">The application identifier.</param>
    /// <param name="jsonConfiguration">The json configuration.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    public async Task ApplyCoreConfigurationAsync(ClientAppId appId, string jsonConfiguration, CancellationToken cancellationToken)
    {
        // Cancellation is checked before any work and is passed through unwrapped; every other
        // exception is wrapped as ConfigurationException with the same message and the original as
        // inner.
        cancellationToken.ThrowIfCancellationRequested();
        try
        {
            await _appConfigProfileManager.ApplyDefaultAppConfigProfileAsync(appId, jsonConfiguration, cancellationToken)
                                      .ConfigureAwait(false);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            throw new ConfigurationException(ex.Message, ex);
        }
    }

    /// <summary>
    /// Applies the application configuration asynchronous.
    /// </summary>
    /// <param name="appId">The application identifier.</param>
    /// <param name="jsonConfiguration">The json configuration.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    public async Task ApplyAppConfigurationAsync(ClientAppId appId, string jsonConfiguration, CancellationToken cancellationToken)
    {
        // Same wrapping rule as ApplyCoreConfigurationAsync, but applies the app profile instead
        // of the default profile.
        cancellationToken.ThrowIfCancellationRequested();
        try
        {
            await _appConfigProfileManager.ApplyAppConfigProfileAsync(appId, jsonConfiguration, cancellationToken)
                                      .ConfigureAwait(false);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            throw new ConfigurationException(ex.Message, ex);
        }
    }

    /// <summary>
    /// Clears the application configuration asynchronous.
    /// </summary>
    /// <param name="appId">The application identifier.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <exception cref="ConfigurationException"></exception>
    public async Task ClearAppConfigurationAsync(ClientAppId appId, CancellationToken cancellationToken)
    {
        // Cancellation passes through; other failures become ConfigurationException.
        cancellationToken.ThrowIfCancellationRequested();
        try
        {
            await _appConfigProfileManager.ClearAppConfigProfileAsync(appId, cancellationToken)
                                      .ConfigureAwait(false);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            throw new ConfigurationException(ex.Message, ex);
        }
    }

    /// <summary>
    /// Validates the application configuration asynchronous.
    /// </summary>
    /// <param name="appId">The application identifier.</param>
    /// <param name="jsonConfiguration">The json configuration.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <exception cref="ConfigurationException"></exception>
    public async Task ValidateAppConfigurationAsync(ClientAppId appId, string jsonConfiguration, CancellationToken cancellationToken)
    {
        // Validates against the app profile type only; nothing is stored.
        cancellationToken.ThrowIfCancellationRequested();
        try
        {
            await _appConfigProfileManager.ValidateAsync(appId, ConfigProfileType.AppConfigProfile, jsonConfiguration, cancellationToken)
                                          .ConfigureAwait(false);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            throw new ConfigurationException(ex.Message, ex);
        }
    }

    /// <inheritdoc/>
    public async Task<HashSet<ClientAppId>> GetClientsWithCustomAppConfigProfilesAsync(CancellationToken cancellationToken)
    {
        // Returns the profile manager's set as is; failures become ConfigurationException.
        cancellationToken.ThrowIfCancellationRequested();
        try
        {
            return await _appConfigProfileManager.GetClientsWithCustomAppConfigProfiles(cancellationToken)
                                                 .ConfigureAwait(false);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            throw new ConfigurationException(ex.Message, ex);
        }
    }

    /// <summary>
    /// Applies it pro configuration.
    /// </summary>
    /// <param name="appId">The application identifier.</param>
    /// <param name="jsonConfiguration">The JSON configuration.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <exception cref="NotSupportedException"></exception>
    public Task ApplyITProConfiguration(ClientAppId appId, string jsonConfiguration, CancellationToken cancellationToken)
    {
        // Always throws, even before the returned task would exist.
        throw new NotSupportedException();
    }

    /// <summary>
    /// Applies Flag configuration.
    /// </summary>
    /// <param name="appId">The application identifier.</param>
    /// <param name="jsonConfiguration">The json configuration.</param>
    /// <param name="cancellationToken">Cancellation Token.</param>
    /// <returns>Task</returns>
    /// <exception cref="UnsupportedAppException"></exception>
    public async Task ApplyFlagConfiguration(ClientAppId appId, string jsonConfiguration, CancellationToken cancellationToken)
    {
        // Checks the app id, waits for initialization, parses the JSON, and then updates each
        // setting present under Profile:Orchestrator. Any exception is logged and rethrown
        // unchanged.
        ArgumentNullException.ThrowIfNull(appId);
        try
        {
            // The support check runs before the wait for start, so unsupported callers fail at
            // once.
            if (!_supportAssistAppIds.Contains(appId))
            {
                var message = $"The {appId} sub-agent is not supported as an DTM Configuration Request Handler consumer.";
                _log?.Error(message);
                throw new UnsupportedAppException(message);
            }
            // Wait for the Plugin to start
            await _notificationSupport.WaitForStartAsync(cancellationToken);

            // Create a MemoryStream object from the JSON string
            using var stream = new MemoryStream(Encoding.UTF8.GetBytes(jsonConfiguration));

            // Use the MemoryStream with the ConfigurationBuilder
            var config = new ConfigurationBuilder()
                .AddJsonStream(stream)
                .Build()
                .GetSection("Profile:Orchestrator");

            // Extract setting values
            var midnightTransmission = config[MidnightTransmission];
            // A missing or empty setting leaves both the in-memory flag and the stored value
            // unchanged.
            if (!String.IsNullOrEmpty(midnightTransmission))
            {
                // An unrecognized value such as "maybe" sets the in-memory flag to null but keeps
                // the stored value, so the next load restores the stored one.
                _midnightTransmissionEnabled = IsEnabled(midnightTransmission);
                if (_midnightTransmissionEnabled != null)
                {
                    SaveFlag(MidnightTransmission, _midnightTransmissionEnabled);
                }
            }
            var realtimeTransmission = config[RealtimeTransmission];
            if (!String.IsNullOrEmpty(realtimeTransmission))
            {
                _realtimeTransmissionEnabled = IsEnabled(realtimeTransmission);
                if (_realtimeTransmissionEnabled != null)
                {
                    SaveFlag(RealtimeTransmission, _realtimeTransmissionEnabled);
                }
            }
            var transmissionRequired = config[TransmissionRequired];
            if (!String.IsNullOrEmpty(transmissionRequired))
            {
                // Boolean.Parse accepts only true or false, in any case. Any other text throws
                // FormatException, which the catch below logs and rethrows. Flags saved earlier in
                // this call stay saved, and the change event is not raised.
                _transmissionRequired = Boolean.Parse(transmissionRequired);
                SaveFlag(TransmissionRequired, _transmissionRequired);
            }
            var privacyMode = config[PrivacyModeKey];
            if (!string.IsNullOrEmpty(privacyMode))
            {
                // Privacy mode goes to the registry and the transmission manager, not to the
                // persistent store.
                SavePrivacyMode(appId, privacyMode);
            }
            // Raised after every successful request, even when no setting was present or changed.
            OnSupportAssistTransmissionFlagsChanged();
        }
        catch (Exception ex)
        {
            _log?.Error(ex);
            throw;
        }
    }

    /// <summary>
    /// Replaces a stored flag: the old key is removed, then 1 or 0 is written. Passing null leaves
    /// the key absent, so IsFlagEnabled reads it as null. Errors are logged and not thrown.
    /// </summary>
    private void SaveFlag(string keyName, bool? flagValue)
    {
        _log?.Trace($"Saving flag \"{keyName}({flagValue})\" into Persistent Store.");

        // Locks on the store itself, so a save cannot interleave with LoadTransmissionFlags.
        lock (_persistentStore)
        {
            try
            {
                // Remove the key if it exists
                if (_persistentStore.ContainsKey(keyName))
                {
                    _persistentStore.Remove(keyName);
                }
                // Save null values as nothing
                if (flagValue == null)
                {
                    return;
                }
                // Written as an int so IsFlagEnabled can read it back with TryGetValue<int>.
                _persistentStore.SetValue(keyName, flagValue == true ? 1 : 0);
            }
            catch (Exception ex)
            {
                _log?.Error($"\"{ex.Message}\" in SaveFlag")
                    .Debug(ex, $"key({keyName ?? "null"}) flagValue({flagValue})");
            }
        }
    }

    /// <summary>
    ///   Loads Flags from Persisted File
    /// </summary>
    private void LoadTransmissionFlags()
    {
        // All three flags are read under one lock, so the three values come from the same store
        // state.
        lock (_persistentStore)
        {
            _midnightTransmissionEnabled = IsFlagEnabled(MidnightTransmission);
            _realtimeTransmissionEnabled = IsFlagEnabled(RealtimeTransmission);
            _transmissionRequired = IsFlagEnabled(TransmissionRequired);
        }
        _log?.Trace($"Flags value loaded from Persistent Store: _midnightTransmissionEnabled({_midnightTransmissionEnabled}) _realtimeTransmissionEnabled({_realtimeTransmissionEnabled}) _transmissionRequired({_transmissionRequired})");
    }

    private void LoadAuditFlags()
    {
        // Nothing is cached; the registry check runs only to log its current result.
        _log?.Trace($"Flags value loaded TelemetryAuditEnabled({RetrieveClientDeviceManagerEnabled()})");
    }


    /// <summary>
    /// Flag Checking Helper Function
    /// </summary>
    /// <param name="key">Key version of the flag used in the Persistent Store</param>
    private bool? IsFlagEnabled(string key)
    {
        // A missing key gives null, so callers fall through to the next source.
        var (success, value) = _persistentStore.TryGetValue<int>(key);

        if (!success)
        {
            return null;
        }
        // Any nonzero int counts as true; for example 2 reads as enabled.
        return value != 0;
    }

    /// <summary>
    /// Maps "Enabled" or "True" to true and "Disabled" or "False" to false, ignoring case. Null,
    /// empty or any other text gives null, for example "On" gives null.
    /// </summary>
    private static bool? IsEnabled(string? enabledOrDisabled)
    {
        if (string.Equals("Enabled", enabledOrDisabled, StringComparison.OrdinalIgnoreCase) ||
            string.Equals("True", enabledOrDisabled, StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }
        // PrivacyModeDisabled is nameof(PrivacyModes.Disabled), so this compares against
        // "Disabled".
        if (string.Equals(PrivacyModeDisabled, enabledOrDisabled, StringComparison.OrdinalIgnoreCase) ||
            string.Equals("False", enabledOrDisabled, StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }
        return null;
    }



    #endregion IConfigurationRequestHandler

    /// <summary>
    /// Stores the consent value from the consent plugin; this satisfies the first initialization
    /// condition.
    /// </summary>
    public async Task CheckTelemetryValueAsync(CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();

        try
        {
            _isConsentGiven = (await _telemetryConsent.GetTelemetryConsentAsync()
                                                     .ConfigureAwait(false)).TelemetryConsentValue;
        }
        catch (GetTelemetryConsentException)
        {
            // Only this exception type maps to false; other exceptions propagate to the caller,
            // and InitializeAsync catches them.
            _isConsentGiven = false;
        }
    }

    /// <summary>
    ///  get midnight transmission enabled flag
    /// </summary>
    /// <returns>IsMidnightTransmissionEnabled </returns>
    public async Task<bool> IsMidnightTransmissionEnabledAsync(CancellationToken ct)
        => await IsTransmissionEnabledAsync(MidnightTransmission, _midnightTransmissionEnabled, ct).ConfigureAwait(false);

    /// <summary>
    ///  get realtime transmission enabled flag
    /// </summary>
    /// <returns>IsRealtimeTransmissionEnabled </returns>
    public async Task<bool> IsRealtimeTransmissionEnabledAsync(CancellationToken ct)
        => await IsTransmissionEnabledAsync(RealtimeTransmission, _realtimeTransmissionEnabled, ct).ConfigureAwait(false);

    /// <summary>
    ///  get transmission required flag
    /// </summary>
    /// <returns>IsTransmissionRequired </returns>
    public async Task<bool> IsTransmissionRequiredAsync(CancellationToken ct = default)
    {
        // Unlike the other two flags, there is no device-manager fallback here: with no override
        // and no stored value the result is false.
        ct.ThrowIfCancellationRequested();
        await _notificationSupport.WaitForStartAsync(ct).ConfigureAwait(false);
        var registryOverride = CheckForRegistryOverride(TransmissionRequired);
        if (registryOverride != null)
        {
            return registryOverride.Value;
        }
        return _transmissionRequired == true;
    }

    /// <summary>
    /// Retrieves whether or not DDM is enabled.
    /// </summary>
    /// <param name="ct">The ct.</param>
    /// <returns>true if DDM is present in the registry</returns>
    public Task<bool> RetrieveClientDeviceManagerEnabledAsync(CancellationToken ct)
    {
        // Runs synchronously; the registry check happens before the task is returned.
        return Task.FromResult(RetrieveClientDeviceManagerEnabled());
    }

    /// <summary>
    /// Retrieves whether or not DDM is enabled.
    /// </summary>
    /// <returns>true if DDM is present in the registry</returns>
    internal virtual bool RetrieveClientDeviceManagerEnabled()
    {
        using RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
        using RegistryKey? subKey = baseKey?.OpenSubKey(CornerstoneRegistryKeyPath);

        // True only if the key exists in the 64-bit registry view; its values are not read.
        return subKey != null;
    }

    /// <summary>
    /// Resolution order: override, then stored flag, then device manager. For example, registry
    /// "False" with stored true gives false, and no override with no stored flag gives true only if
    /// the device-manager key exists.
    /// </summary>
    private async Task<bool> IsTransmissionEnabledAsync(string key, bool? flag, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        await _notificationSupport.WaitForStartAsync(ct).ConfigureAwait(false);
        var registryOverride = CheckForRegistryOverride(key);
        if (registryOverride != null)
        {
            return registryOverride.Value;
        }
        if (flag != null)
        {
            return flag.Value;
        }
        // Reached only when neither the registry nor the store has a value for this key.
        return await RetrieveClientDeviceManagerEnabledAsync(ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Returns the registry value parsed by IsEnabled, or null if there is no key, no value,
    /// unrecognized text, or an error.
    /// </summary>
    internal virtual bool? CheckForRegistryOverride(string key)
    {
        // A blank key returns null without touching the registry.
        if (string.IsNullOrWhiteSpace(key))
        {
            return null;
        }
        try
        {
            using RegistryKey? configKey = Registry.LocalMachine.OpenSubKey(TransmissionConfigKey);
            // Only string values count; a DWORD value fails the as-cast and is treated as no
            // override.
            string? value = configKey?.GetValue(key) as string;
            return IsEnabled(value);
        }
        catch (Exception ex)
        {
            // Registry errors are logged at Warning and give no override, so the query still falls
            // through.
            _log?.Warning($"Error occurred while checking registry override: {ex.Message}");
        }
        return null;
    }

    #region ISupportAssistTransmissionFlagsProvider

    /// <inheritdoc />
    public event EventHandler<EventArgs>? SupportAssistTransmissionFlagsChanged;

    /// <summary>
    /// Raises the <see cref="E:SupportAssistTransmissionFlagsChanged" /> event.
    /// </summary>
    protected void OnSupportAssistTransmissionFlagsChanged()
    {
        // Raised synchronously on the thread that handled the flag request, after the flags have
        // been saved.
        SupportAssistTransmissionFlagsChanged?.Invoke(this, EventArgs.Empty);
    }

    #endregion ISupportAssistTransmissionFlagsProvider

    /// <summary>
    /// Writes a new privacy mode to the registry and pushes it to the transmission manager; an
    /// unchanged mode does nothing.
    /// </summary>
    private void SavePrivacyMode(ClientAppId appId, string privacyMode)
    {
        // Invalid values are logged at Info and leave both the registry and the transmission
        // manager untouched.
        if (privacyMode == null || IsValidPrivacyMode(privacyMode) == false)
        {
            _log?.Info($"Invalid privacy mode received: {privacyMode}");
            return;
        }
        // A failed read returns null, which never equals the new mode, so the write is attempted
        // anyway.
        var currentMode = GetCurrentPrivacyMode();
        var newMode = GetPrivacyModeValue(privacyMode);
        if (currentMode == newMode)
        {
            _log?.Trace($"Privacy mode is unchanged: {privacyMode}");
            return;
        }
        _log?.Info($"Privacy mode has changed: {privacyMode}");
        try
        {
            // CreateSubKey opens the key, or creates it if missing, with write access.
            using var configKey = Registry.LocalMachine.CreateSubKey(OrchestratorConfigKey, true);
            configKey?.SetValue(PrivacyModeKey, newMode, RegistryValueKind.DWord);
            // AnonymizeAtTransmission maps to Anonymized; every other mode maps to Disabled. This
            // runs only after the registry write succeeded.
            UpdateTransmissionPrivacyMode((newMode == (int)PrivacyModes.AnonymizeAtTransmission) ? TransmissionPrivacyMode.Anonymized : TransmissionPrivacyMode.Disabled);
            _log?.Info($"Privacy mode updated successfully in registry: {newMode}");
        }
        catch (Exception ex)
        {
            _log?.Warning($"Error occurred while saving privacy mode in registry: {ex.Message}");
        }
    }

    /// <summary>
    /// Runs the call on a pool thread and blocks the caller until it finishes. Exceptions from the
    /// call are caught inside, so they are not rethrown by the wait.
    /// </summary>
    private void UpdateTransmissionPrivacyMode(TransmissionPrivacyMode privacyMode)
    {
        Task.Run(async () =>
        {
            // With no transmission manager yet, the update is skipped; only the registry holds the
            // new mode.
            if (_transmissionManager == null)
            {
                return;
            }
            try
            {
                await _transmissionManager.SetTransmissionPrivacyModeAsync(privacyMode, CancellationToken.None).ConfigureAwait(false);
                _log?.Trace($"Privacy Mode updated for Transmission : {privacyMode}");
            }
            catch (Exception ex)
            {
                _log?.Trace("Exception while trying to find plugin for Transmission Configuration : " + ex.Message);
            }
        }).Wait();
    }

    /// <summary>
    /// A missing key, a missing value or a non-int value all read as Disabled (0); only a registry
    /// error gives null.
    /// </summary>
    private int? GetCurrentPrivacyMode()
    {
        const int defaultMode = (int)PrivacyModes.Disabled;

        try
        {
            // Opens the key with write access even though it is only read here.
            using var configKey = Registry.LocalMachine.OpenSubKey(OrchestratorConfigKey, true);

            return configKey?.GetValue(PrivacyModeKey, null) is int mode ? mode : defaultMode;
        }
        catch (Exception ex)
        {
            _log?.Warning($"Error occurred while reading privacy mode from registry: {ex.Message}");
            return null;
        }
    }

    /// <summary>
    /// Validates if the privacy mode has the correct value or not
    /// </summary>
    /// <param name="privacyMode"></param>
    /// <returns></returns>
    private static bool? IsValidPrivacyMode(string? privacyMode)
    {
        // Blank input gives null; otherwise only AnonymizeAtTransmission and Disabled are
        // accepted, ignoring case.
        if (!String.IsNullOrWhiteSpace(privacyMode))
        {
            return privacyMode.Equals(PrivacyModeAnonymizeAtTransmission, StringComparison.OrdinalIgnoreCase) || privacyMode.Equals(PrivacyModeDisabled, StringComparison.OrdinalIgnoreCase);
        }
        return null;
    }

    /// <summary>
    /// Get Privacy Mode value from the options str
    /// </summary>
    /// <param name="privacyMode"></param>
    /// <returns></returns>
    private static int GetPrivacyModeValue(string privacyMode)
    {
        // Converts a mode name, ignoring case, to its integer value; any other text throws
        // ArgumentException.
        if (string.Equals(privacyMode, PrivacyModeAnonymizeAtTransmission, StringComparison.OrdinalIgnoreCase))
        {
            return (int)PrivacyModes.AnonymizeAtTransmission;
        }
        if (string.Equals(privacyMode, PrivacyModeDisabled, StringComparison.OrdinalIgnoreCase))
        {
            return (int)PrivacyModes.Disabled;
        }
        if (string.Equals(privacyMode, PrivacyModeAnonymizeAtCollection, StringComparison.OrdinalIgnoreCase))
        {
            return (int)PrivacyModes.AnonymizeAtCollection;
        }
        throw new ArgumentException("Invalid value", nameof(privacyMode));
    }

    /// <summary>
    /// Set to true by the first Dispose call; later calls return early.
    /// </summary>
    public bool IsDisposed { get; private set; }

    /// <inheritdoc />
    protected virtual void Dispose(bool disposing)
    {
        // Does nothing if already disposed or if called with disposing false.
        if (IsDisposed || !disposing)
        {
            return;
        }
        // Unsubscribing stops further consent reads triggered by change events.
        _telemetryConsent.TelemetryConsentChanged -= TelemetryConsentChanged;
        IsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        // The class declares no finalizer; SuppressFinalize here follows the standard dispose
        // pattern.
        GC.SuppressFinalize(this);
    }
}
