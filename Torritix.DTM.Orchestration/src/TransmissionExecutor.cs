/*
 * Sends grouped datatype items to the cloud through a client request handler and keeps one local
 * record per daily bundle. Each public transmit method first checks executor status and
 * registration, then fetches the client app ids that have custom configuration profiles. It groups
 * items by collection, analysis or alert id into payload units and passes them to
 * TransmitDataAsync, which attaches bundle-id and device-manager metadata, adjusts options by
 * telemetry consent and sends. Registration holds a single app id, and a nested observer forwards
 * status updates to subscribed delegates. InitTDUConfiguration builds configurations stamped with
 * the executing assembly's signing certificate hash.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.PluginConditions;
using Torritix.Client.Framework.Plugin.Scheduler;
using Torritix.Client.Framework.Security;
using Torritix.DTM.Common;
using Torritix.DTM.ConfigurationManager.Interfaces;
using Torritix.DTM.Orchestration;
using Torritix.DTM.Workflow.Interfaces;
using Torritix.TechHub.Sdk.Exceptions;
using Torritix.TechHub.Exceptions;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common.Utilities;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Microsoft;
using NGA.Manager.Interfaces;
using Torritix.Client.Framework.Security.Interfaces;
using Torritix.TechHub.Sdk.Metadata;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Utilities.Extensions;
using Torritix.TechHub.Common.PluginInterfaces.Transmission;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Torritix.TechHub.Sdk.Common.PluginInterfaces.Orchestrator;
using Torritix.TechHub.Sdk.Common.PluginInterfaces.DataManager;
using Torritix.TechHub.Transmission;

namespace Torritix.DTM.Orchestration
{
    public class TransmissionExecutor : ITransmissionExecutor, IExecutor, IBundleTransmission
    {
        /// <summary>
        /// Values are cast to int by the first InitTDUConfiguration overload and become the
        /// configuration's schema id.
        /// </summary>
        public enum SchemaId
        {
            AlertsId = 1010,
            DTMStandardBundleId = 1012,
        }

        /// <summary>
        /// Every configuration built by InitTDUConfiguration carries this version and the
        /// classification below; callers choose only schema, priority and options.
        /// </summary>
        private static readonly int SchemaVersion = 1;

        private static readonly DataClassificationId DataClassification = DataClassificationId.Pseudo;

        /// <summary>
        /// Metadata keys: BID carries the bundle id string on every transmission, while DCDM is
        /// added with value "1" only when the client device manager flag is on.
        /// </summary>
        private const string BundleIdKey = "BID";
        private const string DcdmKey = "DCDM";

        private readonly IDtpLog _log;
        private readonly IClientRequestHandler RequestHandler;
        private readonly BundleIdGenerator _bundleIdGenerator;
        /// <summary>
        /// Set by RegisterAsync and cleared by UnregisterAsync or by a failed registration; while
        /// it is null, both transmit methods throw ExecutorNotInitializedException. IsRegistered is
        /// the only reader that takes the lock.
        /// </summary>
        private ClientAppId? RegisteredAppId;
        private readonly IConfigurationRequestHandler _configurationCrh;
        private ITelemetryAuditFlagsProvider _telemetryAuditFlagsProvider;
        private IDataManager _orchestratorDataManager;
        private readonly ISupportAssistTransmissionFlagsProvider _supportAssistTransmissionFlagsProvider;
        private readonly ITelemetryConsent _telemetryConsent;

        /// <summary>
        /// Raised only through NotifyClient, which calls each subscriber separately so one failing
        /// handler does not block the others.
        /// </summary>
        private event TransmissionNotificationCallback? TransmissionStateChanged;
        internal const string OrchestratorApplicationName = "DTMOrchestrator";

        /// <summary>
        /// Handlers receive updates only after RegisterAsync has succeeded and attached the
        /// observer.
        /// </summary>
        public void RegisterTransmissionStateChanged(TransmissionNotificationCallback func)
        {
            TransmissionStateChanged += func;
        }

        public void UnregisterTransmissionStateChanged(TransmissionNotificationCallback func)
        {
            TransmissionStateChanged -= func;
        }

        /// <summary>
        /// Taken only by IsRegistered.
        /// </summary>
        private readonly object _transmissionExecutorSync = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="TransmissionExecutor"/> class.
        /// </summary>
        public TransmissionExecutor(
            IClientRequestHandler transmissionCrh,
            ITelemetryAuditFlagsProvider telemetryAuditFlagsProvider,
            IConfigurationRequestHandler configurationCrh,
            IDataManager orchestratorDataManager,
            BundleIdGenerator bundleIdGenerator,
            IDtpLog log,
            ISupportAssistTransmissionFlagsProvider supportAssistTransmissionFlagsProvider,
            ITelemetryConsent telemetryConsent)
        {
            _log = log;
            RequestHandler = transmissionCrh;
            _bundleIdGenerator = bundleIdGenerator;
            _telemetryAuditFlagsProvider = telemetryAuditFlagsProvider;
            _configurationCrh = configurationCrh;
            _orchestratorDataManager = orchestratorDataManager;
            _supportAssistTransmissionFlagsProvider = supportAssistTransmissionFlagsProvider;
            _telemetryConsent = telemetryConsent;
        }

        /// <summary>
        /// Transmit once for the duplicated collection and analysis datatypes
        /// </summary>
        public async Task<TransmissionId?> TransmitCollectionAndAnalysisDatatypeItems(ClientInformation clientInfo, TransmissionConfiguration configuration, IEnumerable<CollectionDatatypeWithItem> collectionData, IEnumerable<AnalysisDatatypeWithItem> analysisData, DateOnly targetDate, CancellationToken ct)
        {
            bool dataIsEmpty = false;
            // A null sequence counts as empty. Missing collection data is logged but not fatal
            // while analysis data is present.
            if (!(collectionData?.Any() ?? false))
            {
                dataIsEmpty = true;
                _log.Error($"{nameof(TransmitCollectionAndAnalysisDatatypeItems)}(): the collection data is empty");
            }
            if (!(analysisData?.Any() ?? false))
            {
                _log.Error($"{nameof(TransmitCollectionAndAnalysisDatatypeItems)}(): the analysis data is empty");

                //If both (collection & analysis data) are null, there is nothing to proceed with and return early with a null
                if (dataIsEmpty)
                {
                    return null;
                }
            }
            // Runs only after the emptiness checks, so empty input returns null even when the
            // executor is unavailable; otherwise it throws before any payload is built.
            await ValidateStatusAsync(nameof(TransmitCollectionAndAnalysisDatatypeItems)).ConfigureAwait(false);

            // Lookup failures yield an empty set, so sending goes ahead without app id enrichment.
            var clientAppIds = await GetClientsWithCustomAppConfigProfilesAsync(ct).ConfigureAwait(false);

            // Each group becomes one payload unit whose datatype comes from the first item's Type;
            // for example, five items over two CollectionIds give two units. The query is
            // deferred, so every enumeration, including the counts logged below, reruns the
            // grouping.
            IEnumerable<PayloadUnit>? collectionPayloadUnits = collectionData?
                                                                 .GroupBy(x => x.DatatypeItem.CollectionId)
                                                                 .Select(item => CreatePayloadUnit(item.First().Type, item.Select(x => x.DatatypeItem), clientAppIds));

            IEnumerable<PayloadUnit>? analysisPayloadUnits = analysisData?
                                                               .GroupBy(x => x.Value.AnalysisId)
                                                               .Select(item => CreatePayloadUnit(item.First().Type, item.Select(x => x.Value), clientAppIds));

            // Missing sides become empty sequences, so a bundle may hold only collection or only
            // analysis units.
            var totalPayloadUnits = (collectionPayloadUnits ?? Enumerable.Empty<PayloadUnit>()).Concat(analysisPayloadUnits ?? Enumerable.Empty<PayloadUnit>());
            _log.Info($"{nameof(TransmitCollectionAndAnalysisDatatypeItems)}(): {(collectionPayloadUnits is not null ? collectionPayloadUnits.Count() : 0)} collection + {(analysisPayloadUnits is not null ? analysisPayloadUnits.Count() : 0)} analyses = {(totalPayloadUnits is not null ? totalPayloadUnits.Count() : 0)} payload unit(s)");

            // When the combined sequence is empty, null is returned and nothing is sent or
            // recorded.
            if (!(totalPayloadUnits?.Any() ?? false))
            {
                return null;
            }

            // Always tagged DTMDUODaily, so earlier records for the same bundle id are replaced
            // when the record is saved.
            return await TransmitAndRecordBundlePayloadAsync(clientInfo, configuration, totalPayloadUnits, BundleType.DTMDUODaily, targetDate, ct).ConfigureAwait(false);
        }

        private async Task<TransmissionId?> TransmitAndRecordBundlePayloadAsync(ClientInformation clientInfo, TransmissionConfiguration configuration, IEnumerable<PayloadUnit> totalPayloadUnits, BundleType bundleType, DateOnly targetDate, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();

            // The record keeps the transmission id, the bundle id and the schema id from the
            // configuration actually sent.
            var (transmissionId, bundleId, standardBundleSchemaId) = await TransmitDataAsync(clientInfo, configuration, totalPayloadUnits, targetDate, ct).ConfigureAwait(false);
            // Record errors are logged rather than thrown, so a completed send still returns its
            // transmission id even if no record was saved.
            var bundleTransmissionRecord = new BundleTransmissionRecord(transmissionId, bundleId, bundleType, targetDate.ToDateTimeOffsetUtc(), standardBundleSchemaId); await CreateBundleTransmissionRecordAsync(bundleTransmissionRecord, ct).ConfigureAwait(false);
            return transmissionId;
        }

        private async Task<(TransmissionId, BundleId?, int)> TransmitDataAsync(
            ClientInformation clientInfo,
            TransmissionConfiguration configuration,
            IEnumerable<PayloadUnit> totalPayloadUnits,
            DateOnly targetDate,
            CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();

            // Two dictionaries are built: application-level (DCDM) and payload-level (BID);
            // TransmissionData receives the BID dictionary before the DCDM one.
            var customPayloadMetaData = await CreateApplicationMetadataAsync(ct).ConfigureAwait(false);
            (Dictionary<string, string> bundleIdCustomPayloadMetaData, BundleId? bundleId) = await CreateCustomPayloadMetaDataWithBundleIdAsync(targetDate, ct).ConfigureAwait(false);

            var isSupportAssistTransmissionAllowed = await _supportAssistTransmissionFlagsProvider.IsTransmissionRequiredAsync(ct).ConfigureAwait(false);
            // Consent defaults to false, and any failure to read it other than cancellation leaves
            // it false, which can switch on SupportAssistMode below.
            var telemetryConsentProvided = false;
            try
            {
                var telemetryConsent = await _telemetryConsent.GetTelemetryConsentAsync(ct).ConfigureAwait(false);
                telemetryConsentProvided = telemetryConsent.TelemetryConsentValue;
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown so the caller sees it instead of it being treated as
                // missing consent.
                throw;
            }
            catch (GetTelemetryConsentException)
            {
                _log.Warning($"{nameof(TransmitDataAsync)}: there is no system preference data available for the telemetry consent.");
            }
            catch (Exception ex)
            {
                _log.Error(ex, $"{nameof(TransmitDataAsync)}: failed to get telemetry consent: " + ex.Message);
            }

            var transmissionOptions = configuration.Options;
            // Example: consent false and the SupportAssist flag true adds SupportAssistMode;
            // consent true leaves the caller's options as they are whatever the flag says.
            if (!telemetryConsentProvided & isSupportAssistTransmissionAllowed)
            {
                transmissionOptions |= TransmissionOptions.SupportAssistMode;
            }

            // Only the local options value differs; every other field is copied, and the passed
            // configuration is never written to.
            var transmissionConfigurationWithConsent = new TransmissionConfiguration(configuration.SchemaId, configuration.SchemaVersion, configuration.DataClassificationId,
                configuration.Priority, configuration.Thumbprint, transmissionOptions);

            var cloudTransmissionData = new TransmissionData(clientInfo, transmissionConfigurationWithConsent, totalPayloadUnits, bundleIdCustomPayloadMetaData, customPayloadMetaData);
            // The send is made under the app id derived from the orchestrator name, not under
            // RegisteredAppId.
            var clientAppId = ApplicationContracts.ApplicationGuid(OrchestratorApplicationName);
            // The target date is passed as midnight of that day.
            var transmissionId = await RequestHandler.TransmitDataAsync(clientAppId, cloudTransmissionData, targetDate.ToDateTime(TimeOnly.MinValue), ct).ConfigureAwait(false);

            return (transmissionId, bundleId, cloudTransmissionData.Configuration.SchemaId);

        }

        private async Task<Dictionary<string, string>> CreateApplicationMetadataAsync(CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();

            // Returns an empty dictionary when the device manager flag is off.
            var customAppMetaData = new Dictionary<string, string>();
            bool clientDeviceManagerEnabled = await _telemetryAuditFlagsProvider.RetrieveClientDeviceManagerEnabledAsync(ct).ConfigureAwait(false);
            if (clientDeviceManagerEnabled)
            {
                customAppMetaData.Add(DcdmKey, "1");
            }

            return customAppMetaData;
        }

        private async Task<(Dictionary<string, string> customPayloadMetaData, BundleId? bundleId)> CreateCustomPayloadMetaDataWithBundleIdAsync(DateOnly targetDate, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();

            var customPayloadMetaData = new Dictionary<string, string>();
            // The bundle id is retrieved for midnight of the target date; a null string form is
            // stored as empty under BID.
            var bundleId = await _bundleIdGenerator.RetrieveBundleIdAsync(targetDate.ToDateTime(TimeOnly.MinValue), ct).ConfigureAwait(false);
            customPayloadMetaData.Add(BundleIdKey, bundleId.ToString() ?? string.Empty);

            return (customPayloadMetaData, bundleId);
        }

        /// <summary>
        /// Public entry for saving a record; replacing older records and creating the new one
        /// happen in DeleteAndCreateRecordAsync.
        /// </summary>
        public async Task CreateBundleTransmissionRecordAsync(BundleTransmissionRecord bundleTransmissionRecord, CancellationToken ct)
        {
            ArgumentException.ThrowIfNullOrEmpty(nameof(bundleTransmissionRecord));
            ct.ThrowIfCancellationRequested();

            await DeleteAndCreateRecordAsync(bundleTransmissionRecord, ct);
        }

        /// <summary>
        /// Deletion runs first, and its own failures are caught inside DeleteBundleRecordsAsync, so
        /// creation is still attempted. A creation failure is logged and swallowed, leaving no
        /// record for this transmission.
        /// </summary>
        private async Task DeleteAndCreateRecordAsync(BundleTransmissionRecord bundleTransmissionRecord, CancellationToken ct)
        {
            try
            {
                await DeleteBundleRecordsAsync(bundleTransmissionRecord, ct).ConfigureAwait(false);
                await _orchestratorDataManager.CreateBundleTransmissionRecordAsync(bundleTransmissionRecord, ct).ConfigureAwait(false);
                _log.Info($"Successfully created bundle transmission record for: {bundleTransmissionRecord}");
            }
            catch (Exception e)
            {
                _log.Error(e, $"Failed to create bundle transmission record. BundleId: {bundleTransmissionRecord.BundleId}, TransmissionId: {bundleTransmissionRecord.TransmissionId}.");
            }
        }

        public async Task<TransmissionId?> TransmitAlertDatatypeItems(ClientInformation clientInfo, TransmissionConfiguration configuration, IEnumerable<AlertDatatypeWithItem> data, BundleType bundleType, DateOnly targetDate, CancellationToken ct)
        {
            // Unlike the collection and analysis path, data is used directly, so a null sequence
            // throws here instead of returning null.
            if (!data.Any())
            {
                return null;
            }

            await ValidateStatusAsync(nameof(TransmitAlertDatatypeItems)).ConfigureAwait(false);

            var clientAppIds = await GetClientsWithCustomAppConfigProfilesAsync(ct).ConfigureAwait(false);

            // One payload unit per AlertId; the bundle type comes from the caller, so whether
            // older records are replaced depends on it.
            var payloadUnits = data.GroupBy(x => x.Value.AlertId)
                .Select(item => CreatePayloadUnit(item.First().Type, item.Select(x => x.Value), clientAppIds));

            return await TransmitAndRecordBundlePayloadAsync(clientInfo, configuration, payloadUnits, bundleType, targetDate, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// Status is checked before registration, so an unavailable executor reports its status
        /// even when no app is registered.
        /// </summary>
        private async Task ValidateStatusAsync(string funcName)
        {
            var status = await GetStatusAsync().ConfigureAwait(false);
            if (status != IExecutor.ExecutorStatus.Available)
            {
                throw new ExecutorNotInitializedException($"{funcName}(): Transmission is unavailable due to the status is {status}.");
            }

            if (RegisteredAppId is null)
            {
                throw new ExecutorNotInitializedException(funcName + "(): The ClientAppId is not registered.");
            }
        }

        /// <summary>
        /// Returns false when nothing is registered and true for the same id, and throws when
        /// another id holds the registration. Example: after A registers, IsRegistered(B) throws.
        /// </summary>
        public bool IsRegistered(ClientAppId clientAppId)
        {
            lock (_transmissionExecutorSync)
            {
                if (RegisteredAppId is not null)
                {
                    if (RegisteredAppId != clientAppId)
                    {
                        throw new ExecutorNotInitializedException($"{nameof(IsRegistered)}: the transmission has been registered by {RegisteredAppId}");
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// A second call while an id is held returns false without contacting the handler. If
        /// RegisterObserverAsync throws after a successful registration, RegisteredAppId stays set.
        /// </summary>
        public async Task<bool> RegisterAsync(ClientAppId clientAppId, CancellationToken ct)
        {
            // The id is stored before the remote registration is attempted. If
            // RequestHandler.RegisterAsync returns false or throws, RegisteredAppId is cleared
            // again.
            if (RegisteredAppId is null)
            {
                RegisteredAppId = clientAppId;
                bool registered;
                try
                {
                    registered = await RequestHandler.RegisterAsync(clientAppId, ct).ConfigureAwait(false);
                }
                catch
                {
                    RegisteredAppId = null;
                    throw;
                }
                if (registered)
                {
                    await RequestHandler.RegisterObserverAsync(clientAppId, new TransmissionStateObserver(this), ct).ConfigureAwait(false);
                    return true;
                }
                RegisteredAppId = null;
            }

            return false;
        }

        /// <summary>
        /// Always returns true. Observer removal comes before unregistration, handler errors are
        /// only logged, and the id is cleared in every case.
        /// </summary>
        public async Task<bool> UnregisterAsync(CancellationToken ct)
        {
            if (RegisteredAppId != null)
            {
                try
                {
                    await RequestHandler.UnregisterObserverAsync(RegisteredAppId, ct).ConfigureAwait(false);
                    await RequestHandler.UnregisterAsync(RegisteredAppId, ct).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    _log?.Error(e, $"{nameof(UnregisterAsync)}: Exception during unregister the {RegisteredAppId}.");
                }
            }

            RegisteredAppId = null;

            return true;
        }

        /// <summary>
        /// A null result and any exception both become an empty set, so transmission never fails
        /// over this lookup.
        /// </summary>
        private async Task<HashSet<ClientAppId>> GetClientsWithCustomAppConfigProfilesAsync(CancellationToken cancellationToken = default)
        {
            try
            {
                return await _configurationCrh.GetClientsWithCustomAppConfigProfilesAsync(cancellationToken).ConfigureAwait(false)
                    ?? new HashSet<ClientAppId>();
            }
            catch (Exception e)
            {
                _log.Error(e, "Failed to get ClientAppIds which have custom app profiles applied.");
                return new HashSet<ClientAppId>();
            }
        }

        /// <summary>
        /// Handlers that do not report plugin conditions go straight to the initialization check.
        /// Otherwise a running condition defers to that check, an error condition gives
        /// Unavailable, and any other condition gives Unknown.
        /// </summary>
        private async Task<IExecutor.ExecutorStatus> GetStatusAsync()
        {
            if (RequestHandler is not IFrameworkPluginConditionNotification frameworkPluginConditionNotification)
            {
                return await GetInitializationStatusAsync();
            }

            try
            {
                var condition = await frameworkPluginConditionNotification.CurrentConditionAsync().ConfigureAwait(false);
                return condition switch
                {
                    PluginRunningCondition => await GetInitializationStatusAsync(),
                    PluginErrorCondition => IExecutor.ExecutorStatus.Unavailable,
                    var _ => IExecutor.ExecutorStatus.Unknown,
                };
            }
            catch (InvalidOperationException ex)
            {
                _log?.Warning("GetStatusAsync is currently unavailable: " + ex.Message);
                return IExecutor.ExecutorStatus.Unavailable;
            }
            catch (Exception ex)
            {
                _log?.Warning("GetStatusAsync: An exception occurred: " + ex.Message);
                return IExecutor.ExecutorStatus.Unknown;
            }

            async Task<IExecutor.ExecutorStatus> GetInitializationStatusAsync()
            {
                try
                {
                    var initializationState = await RequestHandler.GetCurrentInitializationStateAsync().ConfigureAwait(false);
                    _log?.Trace($"{nameof(TransmissionExecutor)}.{nameof(GetStatusAsync)}: the state is {initializationState}");
                    // Only InitializationState.Running maps to Available; every other state gives
                    // Unavailable.
                    return initializationState == InitializationState.Running ? IExecutor.ExecutorStatus.Available : IExecutor.ExecutorStatus.Unavailable;
                }
                catch (InvalidOperationException ex)
                {
                    _log?.Warning("GetStatusAsync is currently unavailable: " + ex.Message);
                    return IExecutor.ExecutorStatus.Unavailable;
                }
                catch (Exception ex)
                {
                    _log?.Warning("GetStatusAsync: An exception occurred: " + ex.Message);
                    return IExecutor.ExecutorStatus.Unknown;
                }
            }
        }

        /// <summary>
        /// Forwards each OnNext to the owning executor's NotifyClient; completion and error signals
        /// are ignored.
        /// </summary>
        private class TransmissionStateObserver : IObserver<TransmissionStatus>
        {
            private readonly TransmissionExecutor _executor;

            public TransmissionStateObserver(TransmissionExecutor sdk) => _executor = sdk;

            public TransmissionStateObserver()
            {
            }

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }

            public void OnNext(TransmissionStatus value)
            {
                _executor.NotifyClient(value.Id, value.Transmitter, value.State);
            }
        }

        internal void NotifyClient(TransmissionId id, Transmitter transmitter, TransmissionState state)
        {
            // Takes a snapshot of the subscribers, so handlers added or removed during
            // notification do not affect this round; returns at once when there are none.
            if (TransmissionStateChanged?.GetInvocationList().ToList() is not List<Delegate> invocationList || invocationList is null)
            {
                return;
            }

            foreach (Delegate? clientNotificationFunc in invocationList)
            {
                try
                {
                    // DynamicInvoke wraps handler exceptions in TargetInvocationException; each
                    // one is logged as a warning and the loop moves on to the next subscriber.
                    clientNotificationFunc.DynamicInvoke([id, transmitter, state]);
                }
                catch (Exception ex)
                {
                    _log?.Warning($"A client notification delegate threw an exception: {ex}");
                }
            }
        }

        /// <summary>
        /// Only DTMStandardDaily and DTMDUODaily records are replaced; for other bundle types
        /// earlier records stay alongside the new one. Matching is by type and bundle id, and
        /// deletion is by transmission id.
        /// </summary>
        private async Task DeleteBundleRecordsAsync(BundleTransmissionRecord bundleTransmissionRecord, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();

            try
            {
                if (bundleTransmissionRecord.BundleType == BundleType.DTMStandardDaily ||
                    bundleTransmissionRecord.BundleType == BundleType.DTMDUODaily)
                {
                    var existingRecords = await _orchestratorDataManager.RetrieveBundleTransmissionRecordsAsync(bundleTransmissionRecord.BundleType, bundleTransmissionRecord.BundleId, ct).ConfigureAwait(false);
                    foreach (var existingRecord in existingRecords)
                    {
                        _log.Info($"Deleting existing bundle transmission record: {existingRecord}");
                        await _orchestratorDataManager.DeleteBundleTransmissionRecordAsync(existingRecord.TransmissionId, ct).ConfigureAwait(false);
                        _log.Info($"Successfully Deleted existing bundle transmission record: {existingRecord}");
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex, $"Failed to delete all the bundle records for {bundleTransmissionRecord}");
            }
        }
        /// <summary>
        /// True only when GetStatusAsync yields Available, so Unknown counts as unavailable.
        /// </summary>
        public async Task<bool> IsAvailableAsync() => (await GetStatusAsync().ConfigureAwait(false)) == IExecutor.ExecutorStatus.Available;

        Task<IExecutor.ExecutorStatus> IExecutor.GetStatusAsync() => GetStatusAsync();

        /// <summary>
        /// IExecutor initialization and uninitialization do no work here; the UninitializeAsync
        /// overloads report false.
        /// </summary>
        Task IExecutor.InitializeAsync(CancellationToken ct) => Task.FromResult<bool>(false);

        Task IExecutor.InitializeAsync(TimeSpan timeout, CancellationToken ct) => Task.FromResult<bool>(false);

        Task<bool> IExecutor.UninitializeAsync(CancellationToken ct) => Task.FromResult<bool>(false);

        Task<bool> IExecutor.UninitializeAsync(TimeSpan timeout, CancellationToken ct) => Task.FromResult<bool>(false);

        public static TransmissionConfiguration InitTDUConfiguration(SchemaId schemaId, Priority priority, TransmissionOptions transmissionOptions)
        {
            return InitTDUConfiguration((int)schemaId, priority, transmissionOptions);
        }

        /// <summary>
        /// Verifies the executing assembly's Authenticode signature while a read lock is held on
        /// the file, then reads the signing certificate hash as the thumbprint. Any nonzero verify
        /// result throws SecurityException, so no configuration is produced for a file that fails
        /// verification.
        /// </summary>
        public static TransmissionConfiguration InitTDUConfiguration(int schemaId, Priority priority, TransmissionOptions transmissionOptions)
        {
            var verifier = new PeAuthenticodeVerifier();
            string fullFilePath = Assembly.GetExecutingAssembly().Location;

            byte[] GetCertFromFile()
            {
                using (var certificate = X509Certificate.CreateFromSignedFile(fullFilePath))
                {
                    // GetCertHash gives the certificate's SHA-1 hash, which becomes the
                    // configuration thumbprint.
                    return certificate.GetCertHash();
                }
            }

            using (var fileLock = new FileLock(fullFilePath, default(PathCheckOption), true, new FileLockOptions(FileAccess.Read, FileShare.Read)))
            {
                int verifyResult = verifier.Verify(fileLock, false);
                if (verifyResult != 0)
                {
                    throw new SecurityException("Verify file failed: Not allowed upload data to the cloud.");
                }

                // Read while still inside the lock block, after verification has passed.
                byte[] thumbprint = GetCertFromFile();
                return new TransmissionConfiguration(schemaId, SchemaVersion, DataClassification, priority, thumbprint, transmissionOptions);
            }
        }

        /// <summary>
        /// Creates an instance of datatypeType through its parameterless constructor only to read
        /// its metadata, so the type must implement IMetadataProvider&lt;IDatatypeMetadata&gt;.
        /// Null data gives an empty unit marked Failure; otherwise the unit is marked Success.
        /// </summary>
        private static PayloadUnit CreatePayloadUnit(Type datatypeType, IEnumerable<IDatatypeItem>? data, HashSet<ClientAppId> clientAppIds)
        {
            var datatypeMetadata = ((IMetadataProvider<IDatatypeMetadata>)Activator.CreateInstance(datatypeType)!).Metadata;

            if (!ShouldEnrichPayloadUnitWithClientAppIds(datatypeMetadata))
            {
                // A fresh set is used so excluded datatypes carry no app ids, while the shared set
                // passed in stays unchanged for other units.
                clientAppIds = new();
            }

            return data != null ?
                new PayloadUnit(datatypeMetadata.DatatypeId, data, default(DataClassificationId), clientAppIds.ToArray()) { Status = new PayloadUnit.Success() } :
                new PayloadUnit(datatypeMetadata.DatatypeId, Array.Empty<IDatatypeItem>(), default(DataClassificationId), clientAppIds.ToArray()) { Status = new PayloadUnit.Failure() };
        }

        /// <summary>
        /// Custom software telemetry events are the only datatype excluded from app id enrichment.
        /// </summary>
        private static bool ShouldEnrichPayloadUnitWithClientAppIds(IDatatypeMetadata datatypeMetadata)
        {
            return datatypeMetadata.DatatypeId != CustomSoftwareTelemetryEvent.DatatypeId;
        }
    }
}
