/*
 * Collects records about Windows events and turns them into collection datatype items: application
 * crashes and hangs, bug checks and their dump files, WER bug-check reports, diagnostic
 * performance, unexpected shutdowns, Wi-Fi and wireless security events, boot, restart/shutdown
 * and OS uptime. Most collection methods read a per-event "last collecting time" watermark from a
 * persistent store and seed a handler with it. They then run the handler through CollectDataHelper
 * and store the current UTC time as the new watermark. Crash and hang records come from Abi
 * bucketize calls over the interval from the watermark to now. OnStart also subscribes to event
 * IDs 1002 and 1000, which raise value-changed notifications, and starts a suspend/resume
 * pipeline. In that pipeline a timer task and power notifications set an AutoResetEvent, a
 * background thread collects OS uptime data into a queue, and CollectOsUptimeInfo drains the
 * queue.
 */
namespace Torritix.TechHub.Plugins {
    using Torritix.Client.Framework.Common;
    using Torritix.Client.Framework.Interfaces;
    using Torritix.DeviceQuery;
    using Torritix.Serdes.Wevt;
    using Torritix.TechHub.Common;
    using Torritix.TechHub.Common.Attributes;
    using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;
    using Torritix.TechHub.Common.Utilities;
    using Torritix.TechHub.Common.Utilities.BaseClasses;
    using Torritix.TechHub.Common.Utilities.Helpers;
    using Torritix.TechHub.Datatypes;
    using Torritix.TechHub.Metadata;
    using Torritix.TechHub.Plugins.EventLog.Utilities;
    using Torritix.TechHub.Plugins.SystemNotification;
    using Torritix.TechHub.Plugins.SystemNotification.Events;
    using Torritix.TechHub.Sdk.Common.Identifiers;
    using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
    using Torritix.TechHub.Sdk.ClientCoreExtensions;
    using Torritix.TechHub.Sdk.Exceptions;
    using Torritix.TechHub.Sdk.Metadata;
    using Google.Protobuf;
    using Google.Protobuf.WellKnownTypes;
    using Microsoft.Win32;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using global::System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    using static Torritix.TechHub.Common.Utilities.BaseClasses.BaseCollector;
    using DatatypeMetadata = Torritix.TechHub.Sdk.Metadata.DatatypeMetadata<Torritix.TechHub.Metadata.CollectionDatatypeMetadata>;
    using Time = Torritix.DeviceQuery.Time;

    /// <summary>
    /// The plugin to collect the data of Event Logs from Windows.
    /// </summary>
    ///
    [DtpPlugin(Id, Name, Description)]
    [PluginRequires(Id = "{b06f1a67-adc4-44e2-9cb8-d178e3d5f0c5}", Version = "3.6.7.9056")]
    public class EventLogCollector : BaseCollectorPlugin {
        /// <summary>
        /// The ID of the plugin.
        /// </summary>
        ///
        private const string Id = "{feba3e40-957a-4852-8d28-03220601e1fe}";

        /// <summary>
        /// The name of the plugin.
        /// </summary>
        ///
        private const string Name = "EventLog Collector Plugin";

        /// <summary>
        /// The ID of Event Log data.
        /// </summary>
        ///
        private const string LogId = "EventLog";

        /// <summary>
        /// The description of the plugin.
        /// </summary>
        ///
        private const string Description = "Collect the information of Event Logs";

        /// <summary>
        /// The instance of the BSOD retriever.
        /// </summary>
        private readonly IBsodRetriever _bsodRetriever;
        private const double ThirtySecondsInMs = 30 * 1000;
        private readonly IEventLogGetterCreator _getterCreator;
        private readonly DateTimePersistentStore _dateTimePersistentStore;
        private const string LastCollectingTimeKeyPostfix = "LastCollectingTime";

        /// <summary>
        /// Gets error message.
        /// </summary>
        internal const string ErrorMessage = "Failure during the collection of Events from Windows Event Log.";

        /// <summary>
        /// Initializes a new instance of the <see cref="EventLogCollector"/> class.
        /// </summary>
        ///
        /// <param name="agent">
        /// The agent.
        /// </param>
        public EventLogCollector(IAgent agent) : base(LogId) {
            // The constructor only stores collaborators; no listener, task or thread is started
            // until OnStart.
            _agent = agent;
            _getterCreator = new EventLogGetterCreator(_log);
            // The same store instance serves every watermark key in this class and is also handed
            // to the boot, restart/shutdown and uptime handlers.
            _dateTimePersistentStore = new DateTimePersistentStore(_log, new PersistentStore(_log));
            _bsodRetriever = new BsodRetriever(_log);
        }

        #region For Application Hang and Application Crash
        private IEventListener? _appHangEventListener;
        private IEventListener? _appCrashEventListener;
        /// <summary>
        /// Requires _sns, which InitializeSuspendResume assigns. If it is still null, the
        /// NullReferenceException is caught below and logged, and both listeners stay null.
        /// </summary>
        private void OnStartOfEventLogChangedEventRegistration() {
            try {
                // Listens only for event ID 1002. The callback does not collect data; it only
                // tells the framework that the hang datatype has changed.
                this._appHangEventListener = this._sns!.GetEventListener<EventLogChangedEvent>(this.OnAppHangEvent,
                    new EventLogChangedEvent.UserArgument(EventLogChangedEvent.EventListenType.CertainEventIds,
                        new List<long> { 1002 }));
                this._appHangEventListener.RunAsync();

                // Same registration for event ID 1000, routed to the crash callback.
                this._appCrashEventListener = this._sns!.GetEventListener<EventLogChangedEvent>(this.OnAppCrashEvent,
                    new EventLogChangedEvent.UserArgument(EventLogChangedEvent.EventListenType.CertainEventIds,
                        new List<long> { 1000 }));
                this._appCrashEventListener.RunAsync();
            }
            catch (Exception ex) {
                _log.Error("OnStartOfEventLogChangedEventRegistration" + ": " + "Failed to register event listener").Debug(ex);
            }
        }

        /// <summary>
        /// Order matters: the suspend/resume setup assigns _sns, and the event-ID registration that
        /// follows dereferences it.
        /// </summary>
        public override void OnStart() {
            using (DebugEx.TraceEntryAndExit()) {
                base.OnStart();
                OnStartOfEventLogSuspendResume();
                OnStartOfEventLogChangedEventRegistration();
            }
        }

        /// <summary>
        /// Reports a change for every item of the hang datatype, timestamped with the event's
        /// occurrence time. The datatype ID is read from the metadata of a throwaway instance.
        /// </summary>
        private void OnAppHangEvent(EventLogChangedEvent e) {
            _log.Debug($"OnAppHangEvent: Received event id {e.EventId}");
            this.OnDatatypeValueChanged(new DatatypeValueChangedArg(e.OccurrenceTime,
               ((DatatypeMetadata)new ApplicationHangEvent().Metadata).DatatypeId, ItemId.All));
        }

        /// <summary>
        /// Same as the hang callback but for the crash datatype; the framework is expected to call
        /// CollectCrashData afterwards.
        /// </summary>
        private void OnAppCrashEvent(EventLogChangedEvent e) {
            _log.Debug($"OnAppCrashEvent: Received event {e.EventId}");
            this.OnDatatypeValueChanged(new DatatypeValueChangedArg(e.OccurrenceTime,
               ((DatatypeMetadata)new ApplicationCrashEvent().Metadata).DatatypeId, ItemId.All));
        }



        /// <summary>
        /// Stops the suspend/resume pipeline first, which cancels the shared token and joins the
        /// polling thread. The null-conditional disposes cope with listeners whose registration
        /// failed.
        /// </summary>
        public override void OnStop() {
            using (DebugEx.TraceEntryAndExit()) {
                base.OnStop();
                OnStopOfEventLogSuspendResume();
                this._appCrashEventListener?.Dispose();
                this._appHangEventListener?.Dispose();
            }
        }
        #endregion

        /// <summary>
        /// The key is the event name plus "LastCollectingTime", e.g. "BsodEvent" becomes
        /// "BsodEventLastCollectingTime". The 7u argument is passed through unchanged to the
        /// store's normalization.
        /// </summary>
        private DateTime GetLastCollectingTimeByEvent(string eventName) {
           return _dateTimePersistentStore.GetTimeInfoAndNormalizeDate(eventName + LastCollectingTimeKeyPostfix, 7u);
        }

        private void SetLastCollectingTimeByEvent(string eventName, DateTime collectingTime) {
            _dateTimePersistentStore.SetTimeInfo(eventName + LastCollectingTimeKeyPostfix, collectingTime);
        }

        /// <summary>
        /// Maps one crash sample into a record. The record is returned even when file-version
        /// lookups fail, so those fields are simply left unset.
        /// </summary>
        private ApplicationCrashEvent? CreateApplicationCrashEvent(AppCrashEventType sample)
        {
            var record = new ApplicationCrashEvent
            {
                EventTime = sample.System.TimeCreated.SystemTime
            };

            // Severity is assigned only when the sample's level is in the lookup table; any other
            // level leaves the record's default severity.
            if (EventLogHandler<ApplicationCrashEvent>.ServerityLUT.TryGetValue(sample.System.Level, out var severity))
            {
                record.Severity = severity;
            }

            record.OriginalRecordId = sample.System.EventRecordID;
            record.Name = sample.AppName;
            record.AppVersion = sample.AppVersion;
            record.AppTimeStamp = sample.AppTimeStamp;
            record.ModuleName = sample.ModuleName;
            record.ModuleVersion = sample.ModuleVersion;
            record.ModuleTimeStamp = sample.ModuleTimeStamp;
            record.ExceptionCode = sample.ExceptionCode;
            // The fault offset is hex without a prefix, while the process ID gets one: a process
            // ID of 4660 becomes "0x1234", and an offset of 4660 becomes "1234".
            record.FaultOffset = $"{sample.FaultingOffset:x}";
            record.ProcessId = $"0x{sample.ProcessId:x}";
            record.AppStartTimeStamp = sample.ProcessCreationTime;
            record.FaultingProcessName = sample.AppPath;
            record.FaultingModuleName = sample.ModulePath;
            record.ReportId = sample.IntegratorReportId;
            record.PackageName = sample.PackageFullName;
            record.PackageAppId = sample.PackageRelativeAppId;
            record.Occurrence = sample.Occurrence;
            // Stores minutes to add to local time to reach UTC, using the offset in force at the
            // event time. A UTC+2 zone gives -120, and a UTC-5 zone gives 300.
            record.EventTimeBiasInMin = (-1) * Convert.ToInt32(
               TimeZoneInfo.Local.GetUtcOffset(
                   record.EventTime.ToDateTime()).TotalMinutes
               );
            record.ExceptionString = EventLog.Common.NtStatusCodes.GetErrorString(sample.ExceptionCode);

            // Enrichment runs only for a non-blank path. A missing file or any other exception is
            // logged and swallowed, so one unreadable binary does not drop the crash record.
            if (record.FaultingProcessName is string processName && (!string.IsNullOrWhiteSpace(processName))) {
                try {
                    FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(processName);
                    record.FaultingProcessVersion = fileVersionInfo.FileVersion;
                    record.FaultingProcessDescription = fileVersionInfo.FileDescription;
                    record.FaultingProcessProductName = fileVersionInfo.ProductName;
                    (record.FaultingProcessProductVersion, string fileVersionErrorString) = FileVersionInfoHelper.GetProductVersion(processName);

                    if (!string.IsNullOrEmpty(fileVersionErrorString)) {
                        _log.Error(ErrorMessage).Debug("CollectCrashData: " + fileVersionErrorString);
                    }
                }
                catch (FileNotFoundException ex) {
                    _log.Error(ErrorMessage).Debug(ex, $"Unable to locate file info for \"{processName}\"");
                }
                catch (Exception ex) {
                    _log.Error(ErrorMessage).Debug(ex, $"While obtaining file info for \"{processName}\"");
                }
            }

            // Same enrichment applied to the faulting module path, independent of whether the
            // process lookup succeeded.
            if (record.FaultingModuleName is string moduleName && (!string.IsNullOrWhiteSpace(moduleName))) {
                try {
                    FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(moduleName);
                    record.FaultingModuleVersion = fileVersionInfo.FileVersion;
                    record.FaultingModuleDescription = fileVersionInfo.FileDescription;
                    record.FaultingModuleProductName = fileVersionInfo.ProductName;
                    (record.FaultingModuleProductVersion, string fileVersionErrorString) = FileVersionInfoHelper.GetProductVersion(moduleName);

                    if (!string.IsNullOrEmpty(fileVersionErrorString)) {
                        _log.Error(ErrorMessage).Debug("CollectCrashData: " + fileVersionErrorString);
                    }
                }
                catch (FileNotFoundException ex) {
                    _log.Error(ErrorMessage).Debug(ex, $"Unable to locate file info for \"{moduleName}\"");
                }
                catch (Exception ex) {
                    _log.Error(ErrorMessage).Debug(ex, $"While obtaining file info for \"{moduleName}\"");
                }
            }

            return record;
        }

        /// <summary>
        /// The lock makes the read-watermark, query and write-watermark sequence atomic against
        /// another crash collection on this instance.
        /// </summary>
        [CollectionMethod]
        private List<CollectionDatatypeItem<ApplicationCrashEvent>> CollectCrashData(ItemId itemId, CancellationToken cancellationToken)
        {
            lock (this._lockForApplicationCrash)
            {
                // The counter advances for every sample, including ones skipped by the filter, so
                // IDs follow response order: the third event is always "ApplicationCrashEvent_2".
                uint i = 0;
                var retVal = new List<CollectionDatatypeItem<ApplicationCrashEvent>>();
                DateTime lastCollectingTime = GetLastCollectingTimeByEvent("ApplicationCrashEvent");
                DateTime now = DateTime.UtcNow;
                // The query window runs from the stored watermark to this run's start, both
                // converted to nanosecond time.
                var response = Abi.BucketizeAppCrashEvents(lastCollectingTime.ToNanoTime(), now.ToNanoTime());

                foreach (var sample in response.Events)
                {
                    try
                    {
                        var itemIdWrap = new ItemId($"ApplicationCrashEvent_{i++}");
                        // For a specific ID, only the matching sample is built. If none matches,
                        // an empty list is returned rather than an exception.
                        if (itemId != ItemId.All && itemId != itemIdWrap) continue;

                        var item = this.CreateApplicationCrashEvent(sample);
                        if (item != null)
                        {
                            retVal.Add(new CollectionDatatypeItem<ApplicationCrashEvent>(item, itemIdWrap, now));
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one sample is logged and the loop continues with the next
                        // one.
                        _log.Error(ex, ErrorMessage);
                    }
                }

                // The watermark moves to this run's start regardless of the requested item or
                // per-sample failures, so later calls query only newer events.
                SetLastCollectingTimeByEvent("ApplicationCrashEvent", now);
                return retVal;
            }
        }

        /// <summary>
        /// Mirrors the crash mapping for hang samples, with fewer fields and a single file-version
        /// lookup on the executable path.
        /// </summary>
        private ApplicationHangEvent? CreateApplicationHangEvent(AppHangEventType sample)
        {
            var record = new ApplicationHangEvent
            {
                EventTime = sample.System.TimeCreated.SystemTime
            };
            if (EventLogHandler<ApplicationHangEvent>.ServerityLUT.TryGetValue(sample.System.Level, out var severity))
            {
                record.Severity = severity;
            }

            record.OriginalRecordId = sample.System.EventRecordID;
            record.Name = sample.AppName;
            record.AppVersion = sample.AppVersion;
            // Hex with a "0x" prefix, e.g. 255 becomes "0xff".
            record.ProcessId = $"0x{sample.ProcessId:x}";
            record.StartTime = sample.StartTime;
            record.TerminationTime = sample.TerminationTime;
            record.ApplicationPath = sample.ExeFileName;
            record.ReportId = sample.ReportId;
            record.FaultingPackageName = sample.PackageFullName;
            record.FaultingPackageRelativeId = sample.PackageRelativeAppId;
            record.Occurrence = sample.Occurrence;

            // Blank paths skip the lookup entirely; lookup failures are logged and the record is
            // still returned.
            if (record.ApplicationPath is string processName && (!string.IsNullOrWhiteSpace(processName)))
            {
                try
                {
                    FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(processName);
                    record.FaultingProcessVersion = fileVersionInfo.FileVersion;
                    record.FaultingProcessDescription = fileVersionInfo.FileDescription;
                    record.FaultingProcessProductName = fileVersionInfo.ProductName;
                    (record.FaultingProcessProductVersion, string fileVersionErrorString) = FileVersionInfoHelper.GetProductVersion(processName);

                    if (!string.IsNullOrEmpty(fileVersionErrorString))
                    {
                        _log.Error(ErrorMessage).Debug("CollectCrashData: " + fileVersionErrorString);
                    }
                }
                catch (FileNotFoundException ex)
                {
                    _log.Error(ErrorMessage).Debug(ex, $"Unable to locate file info for \"{processName}\"");
                }
                catch (Exception ex)
                {
                    _log.Error(ErrorMessage).Debug(ex, $"While obtaining file info for \"{processName}\"");
                }
            }

            return record;
        }

        [CollectionMethod]
        private List<CollectionDatatypeItem<ApplicationHangEvent>> CollectHangData(ItemId itemId, CancellationToken cancellationToken)
        {
            // Has its own lock, so hang collection can overlap crash collection but not another
            // hang collection.
            lock (this._lockForApplicationHang)
            {
                uint i = 0;
                var retVal = new List<CollectionDatatypeItem<ApplicationHangEvent>>();
                DateTime lastCollectingTime = GetLastCollectingTimeByEvent("ApplicationHangEvent");
                DateTime now = DateTime.UtcNow;
                var response = Abi.BucketizeAppHangEvents(lastCollectingTime.ToNanoTime(), now.ToNanoTime());

                foreach (var sample in response.Events)
                {
                    try
                    {
                        // IDs are positional as in the crash path, e.g. "ApplicationHangEvent_0"
                        // for the first sample returned.
                        var itemIdWrap = new ItemId($"ApplicationHangEvent_{i++}");
                        if (itemId != ItemId.All && itemId != itemIdWrap) continue;

                        var item = this.CreateApplicationHangEvent(sample);
                        if (item != null)
                        {
                            retVal.Add(new CollectionDatatypeItem<ApplicationHangEvent>(item, itemIdWrap, now));
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error(ex, ErrorMessage);
                    }
                }

                // Advances the hang watermark to this run's start even when only one item was
                // requested.
                SetLastCollectingTimeByEvent("ApplicationHangEvent", now);
                return retVal;
            }
        }

        /// <summary>
        /// Collect the data of the BSOD Event from the local Event Log.
        /// </summary>
        ///
        /// <param name="itemId">
        /// The item ID to collect.
        /// </param>
        ///
        /// <param name="cancellationToken">
        /// The cancellation token.
        /// </param>
        ///
        /// <returns>
        /// The collected BSOD event list.
        /// </returns>
        ///
        [CollectionMethod]
        private List<CollectionDatatypeItem<BsodEventList>> CollectBsodEventList(ItemId itemId, CancellationToken cancellationToken)
        {
            // The handler receives the watermark as its lower bound. If the helper throws, for
            // example on an unknown specific item, the watermark line below is not reached and the
            // old value stays.
            List < CollectionDatatypeItem<BsodEventList>> retVal = CollectDataHelper<BsodEventList, BsodEventListHandler>(
            new BsodEventListHandler(_log,
               GetLastCollectingTimeByEvent("BsodEventList")
                ),
            itemId, cancellationToken);

            // The new watermark is the time after collection finished, not the time collection
            // started.
            SetLastCollectingTimeByEvent("BsodEventList", DateTime.UtcNow);
            return retVal;
        }

        [CollectionMethod]
        private List<CollectionDatatypeItem<DiagnosticPerformanceEvent>> CollectDiagnosticPerformanceData(ItemId itemId, CancellationToken cancellationToken)
        {
            // Same watermark-handler-watermark pattern, keyed on "DiagnosticPerformanceEvent".
            List<CollectionDatatypeItem<DiagnosticPerformanceEvent>> retVal = CollectDataHelper<DiagnosticPerformanceEvent, DiagnosticPerformanceHandler>(
            new DiagnosticPerformanceHandler(_log,
                GetLastCollectingTimeByEvent("DiagnosticPerformanceEvent")
                ),
            itemId, cancellationToken);

            SetLastCollectingTimeByEvent("DiagnosticPerformanceEvent", DateTime.UtcNow);
            return retVal;
        }

        [CollectionMethod]
        private List<CollectionDatatypeItem<UnexpectedShutdownEvent>> CollectUnexpectedShutdownData(ItemId itemId, CancellationToken cancellationToken)
        {
            // Same pattern, keyed on "UnexpectedShutdownEvent".
            List<CollectionDatatypeItem<UnexpectedShutdownEvent>> retVal =  CollectDataHelper<UnexpectedShutdownEvent, UnexpectedShutdownHandler>(
            new UnexpectedShutdownHandler(_log,
               GetLastCollectingTimeByEvent("UnexpectedShutdownEvent")
                ),
            itemId, cancellationToken);

            SetLastCollectingTimeByEvent("UnexpectedShutdownEvent", DateTime.UtcNow);
            return retVal;
        }

        [CollectionMethod]
        private List<CollectionDatatypeItem<WiFiConnectEvent>> CollectWifiConnectData(ItemId itemId, CancellationToken cancellationToken)
        {
            // Same pattern, keyed on "WiFiConnectEvent".
            List<CollectionDatatypeItem<WiFiConnectEvent>> retVal = CollectDataHelper<WiFiConnectEvent, WiFiConnectHandler>(
            new WiFiConnectHandler(_log,
               GetLastCollectingTimeByEvent("WiFiConnectEvent")
                ),
            itemId, cancellationToken);

            SetLastCollectingTimeByEvent("WiFiConnectEvent", DateTime.UtcNow);
            return retVal;
        }

        [CollectionMethod]
        private List<CollectionDatatypeItem<WirelessSecurityEvent>> CollectWirelessSecurityData(ItemId itemId, CancellationToken cancellationToken)
        {
            // Same pattern, keyed on "WirelessSecurityEvent".
            List<CollectionDatatypeItem<WirelessSecurityEvent>> retVal =  CollectDataHelper<WirelessSecurityEvent, WirelessSecurityHandler>(
            new WirelessSecurityHandler(_log,
               GetLastCollectingTimeByEvent("WirelessSecurityEvent")
                ),
            itemId, cancellationToken);
            SetLastCollectingTimeByEvent("WirelessSecurityEvent", DateTime.UtcNow);
            return retVal;

        }

        [CollectionMethod]
        private List<CollectionDatatypeItem<OsBootInfo>> CollectOSUptimeData(ItemId itemId, CancellationToken cancellationToken)
        {
            // The boot handler also gets the persistent store, in addition to the watermark.
            List<CollectionDatatypeItem<OsBootInfo>> retVal = CollectDataHelper<OsBootInfo, OsBootInfoHandler>(
            new OsBootInfoHandler(_log,
               GetLastCollectingTimeByEvent("OsBootInfo")
               , _dateTimePersistentStore
                ),
            itemId, cancellationToken);

            SetLastCollectingTimeByEvent("OsBootInfo", DateTime.UtcNow);
            return retVal;
        }

        [CollectionMethod]
        private List<CollectionDatatypeItem<OsRestartShutdownInfo>> CollectRestartShutdownData(ItemId itemId, CancellationToken cancellationToken)
        {
            // Like the boot handler, this handler receives the persistent store as well as the
            // watermark.
            List<CollectionDatatypeItem<OsRestartShutdownInfo>> retVal = CollectDataHelper<OsRestartShutdownInfo, OsRestartShutdownInfoHandler>(
            new OsRestartShutdownInfoHandler(_log,
                GetLastCollectingTimeByEvent("OsRestartShutdownInfo"),
                _dateTimePersistentStore
                ),
            itemId, cancellationToken);

            SetLastCollectingTimeByEvent("OsRestartShutdownInfo", DateTime.UtcNow);
            return retVal;
        }

        [CollectionMethod]
        private List<CollectionDatatypeItem<BsodEvent>> CollectBsodData(ItemId itemId, CancellationToken cancellationToken)
        {
            // Shares its lock with CollectWERBsodEvent, so the two BSOD-related collections never
            // run at the same time on this instance.
            lock (this._lockForBsod)
            {
                var retVal = new List<CollectionDatatypeItem<BsodEvent>>();
                // The dump setting and the small-dump file list are read once per run. The list is
                // shrunk as files get matched to events.
                string kernelModeMemoryDumpSetting = _bsodRetriever.GetKernelModeMemoryDumpSetting();
                List<FileInfo> smallDumpFiles = _bsodRetriever.GetSmallMemoryDumpFiles();
                DateTime lastCollectingTime = GetLastCollectingTimeByEvent("BsodEvent");

                // Each item from the helper is round-tripped through its serialized blob so its
                // fields, including the dump path, can be edited before re-emitting.
                foreach (var cdi in this.CollectDataHelper<BsodEvent, BsodHandler>(
                new BsodHandler(_log, GetLastCollectingTimeByEvent("BsodEvent")),
                itemId, cancellationToken))
                {
                    try
                    {
                        // Throws on cancellation. The exception is caught by the per-item handler
                        // below, so every remaining item fails fast until the loop ends.
                        cancellationToken.ThrowIfCancellationRequested();
                        var bugCheckEventLogData = BsodEvent.Parser.ParseFrom(cdi.SerializedBlob);

                        if (bugCheckEventLogData == null)
                        {
                            _log.Error("CollectBsodData: parsing BSOD event failed");
                            continue;
                        }

                        if (string.IsNullOrEmpty(bugCheckEventLogData.DumpFilePath))
                        {
                            _log.Error("CollectBsodData: BSOD DumpFilePath null or empty");
                            continue;
                        }

                        // The ID is the bug-check time's diagnostic text with quotes and every 'Z'
                        // removed, so the same crash always maps to the same ID across runs.
                        var itemIdWrap = new ItemId("BsodEvent_" + bugCheckEventLogData.BugCheckTime.ToDiagnosticString().Trim('"').Replace("Z", ""));

                        var timestamp = lastCollectingTime.ToTimestamp();
                        // Events older than the stored watermark are dropped, so a crash is
                        // reported once even if the handler returns it again.
                        if (timestamp > bugCheckEventLogData.BugCheckTime)
                        {
                            _log.Error($"CollectBsodData: Skip the ItemId [{itemIdWrap}] since has been processed before");
                            continue;
                        }

                        DateTime bugCheckTimeUTC = bugCheckEventLogData.BugCheckTime.ToDateTime().ToUniversalTime();
                        string smallMemoryDumpFilePath = string.Empty;
                        // Starting at double.MinValue makes its absolute value the largest double,
                        // so the first file that qualifies always replaces it.
                        double timeDifferenceSmallDumpInMs = double.MinValue;

                        if (smallDumpFiles is not null)
                        {
                            int fileIndexToRemove = -1;
                            foreach (FileInfo smallDumpFile in smallDumpFiles)
                            {
                                // The difference is file write time minus bug-check time. A file
                                // qualifies only if it was written at or up to 30 s before the bug
                                // check, and the closest one wins. For a bug check at T, files at
                                // T-5 s and T-20 s both qualify and T-5 s is chosen, while a file
                                // at T+1 s is rejected.
                                double timeDifferenceInMs = (smallDumpFile.LastWriteTimeUtc.Subtract(bugCheckTimeUTC)).TotalMilliseconds;

                                if (timeDifferenceInMs <= 0 && Math.Abs(timeDifferenceInMs) <= ThirtySecondsInMs && (Math.Abs(timeDifferenceInMs) < Math.Abs(timeDifferenceSmallDumpInMs)))
                                {
                                    // Only the index is recorded here, because the list cannot be
                                    // modified while the foreach is running over it.
                                    fileIndexToRemove = smallDumpFiles.IndexOf(smallDumpFile);
                                    smallMemoryDumpFilePath = smallDumpFile.FullName;
                                    timeDifferenceSmallDumpInMs = timeDifferenceInMs;
                                }
                            }

                            // Prevent the same Small Memory Dump file is used for multiple BSOD events.
                            if (fileIndexToRemove != -1)
                            {
                                smallDumpFiles.RemoveAt(fileIndexToRemove);
                            }
                        }

                        FileInfo bugCheckEventLogDumpFilePathInfo = new FileInfo(bugCheckEventLogData.DumpFilePath);
                        // The path recorded in the event is judged by the same 30-second,
                        // not-after-bug-check window. A missing file gets double.MinValue and
                        // never belongs.
                        double bugCheckEventLogDumpFilePathTimeDifferenceInMs = bugCheckEventLogDumpFilePathInfo.Exists ? (bugCheckEventLogDumpFilePathInfo.LastWriteTimeUtc.Subtract(bugCheckTimeUTC)).TotalMilliseconds : double.MinValue;
                        bool belongsToThisBsod = bugCheckEventLogDumpFilePathInfo.Exists && (bugCheckEventLogDumpFilePathTimeDifferenceInMs <= 0 && Math.Abs(bugCheckEventLogDumpFilePathTimeDifferenceInMs) <= ThirtySecondsInMs);

                        // With no match the path is empty, and File.Exists on an empty string is
                        // false, so this branch covers "no small dump found".
                        if (!File.Exists(smallMemoryDumpFilePath))
                        {
                            // With no usable dump at all, the parsed event-log data is emitted
                            // unchanged instead of being dropped.
                            if (!bugCheckEventLogDumpFilePathInfo.Exists)
                            {
                                _log.Error("CollectBsodData: BSOD 'MEMORY.DMP' and 'small memory dump file' not found");
                                retVal.Add(new CollectionDatatypeItem<BsodEvent>(bugCheckEventLogData, itemIdWrap, DateTimeOffset.UtcNow));
                                continue;
                            }
                            else if (!belongsToThisBsod)
                            {
                                // The event's dump file exists but was written outside the window,
                                // so it is not parsed and the event-log data alone is emitted.
                                _log.Error("CollectBsodData: " + bugCheckEventLogData.DumpFilePath + " doesn't belong to this BSOD");
                                retVal.Add(new CollectionDatatypeItem<BsodEvent>(bugCheckEventLogData, itemIdWrap, DateTimeOffset.UtcNow));
                                continue;
                            }
                        }
                        else
                        {
                            // A matched small dump replaces the event's path only when the two
                            // differ and the event's own file is missing or outside the window; a
                            // valid original path is kept.
                            if (!smallMemoryDumpFilePath.Equals(bugCheckEventLogData.DumpFilePath, StringComparison.OrdinalIgnoreCase))
                            {
                                if (!bugCheckEventLogDumpFilePathInfo.Exists || !belongsToThisBsod)
                                {
                                    bugCheckEventLogData.DumpFilePath = smallMemoryDumpFilePath;
                                }
                            }
                        }

                        // Parses whichever dump path survived the checks above, passing the
                        // bug-check time along.
                        BsodEvent bsodEvent = _bsodRetriever.GetBsodDataFromDump(bugCheckEventLogData.DumpFilePath, bugCheckEventLogData.BugCheckTime);

                        if (bsodEvent == null)
                        {
                            // A dump that yields nothing still produces an item, built from the
                            // event-log fields only.
                            _log.Error("CollectBsodData: " + bugCheckEventLogData.DumpFilePath + " null BSOD dump data");
                            retVal.Add(new CollectionDatatypeItem<BsodEvent>(bugCheckEventLogData, itemIdWrap, DateTimeOffset.UtcNow));
                            continue;
                        }

                        // Severity always comes from the event log. The other fields are copied
                        // only where the dump left them null, so values from the dump take
                        // precedence.
                        bsodEvent.Severity = bugCheckEventLogData.Severity;
                        bsodEvent.OriginalRecordId ??= bugCheckEventLogData.OriginalRecordId;
                        bsodEvent.BugCheckCode ??= bugCheckEventLogData.BugCheckCode;
                        bsodEvent.BugCheckDescription ??= bugCheckEventLogData.BugCheckDescription;
                        bsodEvent.BugCheckParam1 ??= bugCheckEventLogData.BugCheckParam1;
                        bsodEvent.BugCheckParam2 ??= bugCheckEventLogData.BugCheckParam2;
                        bsodEvent.BugCheckParam3 ??= bugCheckEventLogData.BugCheckParam3;
                        bsodEvent.BugCheckParam4 ??= bugCheckEventLogData.BugCheckParam4;
                        bsodEvent.BugCheckReportID ??= bugCheckEventLogData.BugCheckReportID;
                        bsodEvent.BugCheckString ??= bugCheckEventLogData.BugCheckString;
                        // The registry dump setting read at the start of the run is attached to
                        // every dump-backed item.
                        bsodEvent.KernelModeCrashDumpSetting = kernelModeMemoryDumpSetting;

                        retVal.Add(new CollectionDatatypeItem<BsodEvent>(bsodEvent, itemIdWrap, DateTimeOffset.UtcNow));
                    }
                    catch (Exception ex)
                    {
                        // Per-item failures, including cancellation thrown above, are logged and
                        // the loop moves on.
                        _log.Error("CollectBsodData Unable to get BSOD data from BugCheck event log or Kernel-Mode Memory Dump file").Debug(ex);
                    }
                }

                // A cancelled run discards everything gathered and leaves the watermark untouched,
                // so the same events are retried next time.
                if (cancellationToken.IsCancellationRequested)
                {
                    _log.Error($"CollectBsodData: The current collection task has been canceled");
                    return new List<CollectionDatatypeItem<BsodEvent>>();
                }

                // The watermark advances only after a run that was not cancelled.
                SetLastCollectingTimeByEvent("BsodEvent", DateTime.UtcNow);
                return retVal;
            }
        }

        [CollectionMethod]
        private List<CollectionDatatypeItem<WERBsodEvent>> CollectWERBsodEvent(ItemId itemId, CancellationToken cancellationToken)
        {
            lock (this._lockForBsod)
            {
                // Plain watermark pattern, but run under the BSOD lock.
                List<CollectionDatatypeItem<WERBsodEvent>> retVal =  CollectDataHelper<WERBsodEvent, WERBsodEventHandler>(
                new WERBsodEventHandler(_log,
                    GetLastCollectingTimeByEvent("WERBsodEvent")
                    ),
                itemId, cancellationToken);

                SetLastCollectingTimeByEvent("WERBsodEvent", DateTime.UtcNow);
                return retVal;
            }
        }

        /// <summary>
        /// Shared by most collection methods. It creates a fresh getter per call, disposed on
        /// return, and the getter yields pairs of item ID and (record, timestamp).
        /// </summary>
        private List<CollectionDatatypeItem<T>> CollectDataHelper<T, H>(H handler, ItemId itemId, CancellationToken cancellationToken)
    where T : class, IMessage<T>, IMetadataProvider<ICollectionDatatypeMetadata>, new()
    where H : EventLogHandler<T> {

            using var getter = _getterCreator.Create();
            var items = getter.GetEventLog(handler);

            // A null result from the getter is treated as "nothing found", not as an error.
            if (items == null) {
                return new List<CollectionDatatypeItem<T>>();
            }

            if (itemId.IsAll) {
                // For all items, every pair becomes an item carrying the getter's own key and
                // timestamp.
                return items.Select(e => new CollectionDatatypeItem<T>(e.Value.Item1, e.Key, e.Value.Item2)).ToList();
            }
            else {
                var specificData = items.Where(e => e.Key == itemId).Select(e => new CollectionDatatypeItem<T>(e.Value.Item1, e.Key, e.Value.Item2));
                // A specific request must match exactly one entry; zero or duplicate matches throw
                // ArgumentOutOfRangeException. The filtered query is enumerated once here and
                // again by ToList.
                if (specificData.Count() != 1) {
                    throw new ArgumentOutOfRangeException($"got no or more than 1 specific data by item ID: {itemId}");
                }

                return specificData.ToList();
            }
        }
        #region For Suspend-Resume

        /// <summary>
        /// The timer fires first 30 s after start, then every 30 s for 15 minutes, then every 60
        /// minutes. A successful uptime collection also switches straight to the 60-minute
        /// interval.
        /// </summary>
        private static readonly TimeSpan _initialRetrievingDelay = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan _phaseOneRetrievingInterval = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan _phaseTwoRetrievingInterval = TimeSpan.FromMinutes(60);
        private static readonly TimeSpan _phaseOneRetrievingDuration = TimeSpan.FromMinutes(15);

        private const int PBT_APMRESUMEAUTOMATIC = 18;
        private const int PBT_APMSUSPEND = 4;

        /// <summary>
        /// OS uptime data is always exposed under this single item ID.
        /// </summary>
        private readonly ItemId _defaultOSUptimeItemId = new ItemId("OperatingSystemUptimeInfo_0");
        private readonly DatatypeId _suspendResumeDatatypeId = ((DatatypeMetadata)new OperatingSystemUptimeInfo().Metadata).DatatypeId;

        /// <summary>
        /// Null means the auditpol check has not finished or could not start. Only an explicit
        /// false makes an empty uptime collection throw.
        /// </summary>
        private bool? _isProcessCreationEnabled;
        private TimeSpan _retrievingInterval = _phaseOneRetrievingInterval;
        private DateTime _collectionProcessStartUtcTime;
        private readonly object _lockForBsod = new object();
        private readonly object _lockForApplicationHang = new object();
        private readonly object _lockForApplicationCrash = new object();
        private ISystemNotificationSupport? _sns;
        private IEventListener? _powerModeEventListener;
        private IEventListener? _suspendResumeEventListener;
        /// <summary>
        /// An AutoResetEvent releases one waiter per Set, so several triggers that arrive before
        /// the thread waits again collapse into a single collection run.
        /// </summary>
        private readonly AutoResetEvent _signal = new(initialState: false);
        /// <summary>
        /// Filled by the background thread and drained by CollectOsUptimeInfo; all access is under
        /// a lock on the queue itself.
        /// </summary>
        private readonly Queue<List<CollectionDatatypeItem<OperatingSystemUptimeInfo>>> _queuedCollectionData = new();
        /// <summary>
        /// One token stops the timer task, the auditpol process, the polling thread and the uptime
        /// handler.
        /// </summary>
        private readonly CancellationTokenSource _cancallation = new();
        private Thread? _retrieveThread;


        /// <summary>
        /// The default DateTime value stands for "use the current UTC time".
        /// </summary>
        void UpdateCollectionProcessStartTime(DateTime now = default) {
            _collectionProcessStartUtcTime = now == default ? DateTime.UtcNow : now;
        }

        DateTime CollectionProcessStartTime => _collectionProcessStartUtcTime;

        /// <summary>
        /// An automatic resume wakes the polling thread so uptime data is gathered after the
        /// machine comes back.
        /// </summary>
        void OnSuspendResumeNotification(SuspendResumeNotificationEvent e) {
            if (e.Type == SuspendResumeNotificationEvent.SuspendResumeType.ResumeAutomatic) {
                _signal.Set();
            }
        }

        /// <summary>
        /// Entering suspend also wakes the thread, so a collection is attempted around both edges
        /// of a sleep.
        /// </summary>
        void OnPowerModeChanged(PowerModeChangedEvent e) {
            if (e.Mode == PowerModeChangedEvent.PowerMode.Suspend) {
                _signal.Set();
            }
        }

        /// <summary>
        /// The finder is created only on first access of Value.
        /// </summary>
        readonly Lazy<IRegistryCrashDumpFinder> _crashDumpFinder = new(() => {
            return new RegistryCrashDumpFinder();
        });

        /// <summary>
        /// If the notification plugin is absent, the thrown PluginNotReadyException is caught and
        /// logged. _sns stays null, and later registrations that dereference it fail in turn.
        /// </summary>
        void InitializeSuspendResume() {
            using var _ = DebugEx.TraceEntryAndExit();

            try {
                _sns = _agent.PluginManager.FindPlugin<ISystemNotificationSupport>()
                    ?? throw new PluginNotReadyException("plugin of ISystemNotificationSupport is not found");

                _powerModeEventListener = _sns.GetEventListener<PowerModeChangedEvent>(OnPowerModeChanged);
                _powerModeEventListener.RunAsync();
                _suspendResumeEventListener = _sns.GetEventListener<SuspendResumeNotificationEvent>(OnSuspendResumeNotification);
                // Suspend/resume notifications are delivered with a 20-second delay interval.
                _suspendResumeEventListener.SetDelayInterval(TimeSpan.FromSeconds(20));
                _suspendResumeEventListener.RunAsync();
            } catch (Exception ex) {
                _log.Error("failed to subscribe the power mode change event").Debug(ex);
            }
        }

        async Task PeriodicRetrievingTriggerAsync() {
            try {
                // Cancellation during any delay ends the loop through TaskCanceledException, which
                // is logged only at debug level.
                await Task.Delay(_initialRetrievingDelay, _cancallation.Token);
                DateTime start = DateTime.Now;
                while (!_cancallation.Token.IsCancellationRequested) {
                    _signal.Set();
                    // The phase switch is measured by wall-clock time since the first trigger,
                    // using local time.
                    if (DateTime.Now - start >= _phaseOneRetrievingDuration) {
                        _retrievingInterval = _phaseTwoRetrievingInterval;
                    }

                    await Task.Delay(_retrievingInterval, _cancallation.Token);
                }
            } catch (TaskCanceledException) {
                _log.Debug($"task {nameof(PeriodicRetrievingTriggerAsync)} is cancelled");
            } catch (Exception ex) {
                _log.Error($"unexpected error in {nameof(PeriodicRetrievingTriggerAsync)}").Debug(ex);
            }
        }

        /// <summary>
        /// The audit check and the timer task are started without being awaited, so they run
        /// concurrently with the thread started next.
        /// </summary>
        void OnStartOfEventLogSuspendResume() {
            InitializeSuspendResume();
            UpdateProcessCreationAuditStateAsync();
            PeriodicRetrievingTriggerAsync();

            _retrieveThread = new Thread(RetrieveOsUptimeInfoInBackground) {
                IsBackground = true,
                Name = "OsUpTimePollingThread"
            };
            _retrieveThread.Start();
        }

        void OnStopOfEventLogSuspendResume() {
            using var _ = DebugEx.TraceEntryAndExit();

            // Cancel first and then Set, so a thread blocked in WaitOne wakes up, sees
            // cancellation and returns, letting Join complete.
            _cancallation.Cancel();
            _signal.Set();
            // The null-forgiving operator assumes OnStart created the thread before OnStop is
            // called.
            _retrieveThread!.Join();

            try {
                _powerModeEventListener?.Dispose();
            } catch (Exception ex) {
                _log.Error($"failed to unsubscribe power mode change event").Debug(ex);
            }

            try {
                _suspendResumeEventListener?.Dispose();
            } catch (Exception ex) {
                _log.Error($"failed to unsubscribe suspend resume event").Debug(ex);
            }
        }

        /// <summary>
        /// Runs auditpol from the system directory and gathers its output lines. The result is
        /// written to _isProcessCreationEnabled rather than returned.
        /// </summary>
        async Task UpdateProcessCreationAuditStateAsync() {
            ProcessRunner runner = new(Environment.SystemDirectory);

            var cancellationToken = _cancallation.Token;
            StringBuilder output = new();

            IAsyncProcess? process = await runner.RunProcess("auditpol.exe", "/get /subcategory:\"Process Creation\"", (_, outLine) => {
                output.Append(outLine.Data);
            }, null, cancellationToken);

            // If the process cannot start, the flag stays null, so uptime collection never reports
            // the policy as disabled.
            if (process == null) {
                _log.Error("The ProcessRunner failed to start.");
                return;
            }

            // Registered after start, so stopping the plugin kills auditpol. The kill is blocked
            // on so that the callback completes it.
            using var _ = cancellationToken.Register(() => {
                _log.Debug("Stopping auditpol.exe");
                // make it sync
                process.Kill().GetAwaiter().GetResult();
            });

            await process.WaitForExitAsync();
            string outText = output.ToString().TrimEnd();
            // Enabled when the trimmed output ends in "Success and Failure" or "Success". Both
            // checks are needed because the first ends in "Failure"; output ending in "No
            // Auditing" or "Failure" gives false.
            _isProcessCreationEnabled = outText.EndsWith("Success and Failure") || outText.EndsWith("Success");
        }

        /// <summary>
        /// Collect the data of Operating System uptime infomation from the local Event Log.
        /// </summary>
        [CollectionMethod]
        private List<CollectionDatatypeItem<OperatingSystemUptimeInfo>> CollectOsUptimeInfo(ItemId itemId, CancellationToken cancellationToken) {
            // Any specific ID other than "OperatingSystemUptimeInfo_0" is rejected before the
            // queue is touched.
            if (itemId.IsSpecific && itemId != _defaultOSUptimeItemId) {
                throw new ArgumentOutOfRangeException($"the item '{itemId}' does not exist");
            }

            List<CollectionDatatypeItem<OperatingSystemUptimeInfo>> retVal;
            lock (_queuedCollectionData) {
                retVal = [];

                // An empty queue throws only when the audit policy is known to be disabled; an
                // unknown or enabled policy returns an empty list.
                if (!_queuedCollectionData.Any()) {
                    if (_isProcessCreationEnabled == false) {
                        throw new DtpException("audit policy of 'Process Creation' is disabled");
                    }

                    return [];
                }

                // Drains every batch queued since the last call into one list, keeping queue
                // order.
                while (_queuedCollectionData.Any()) {
                    var prepared = _queuedCollectionData.Dequeue();
                    retVal.AddRange(prepared);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Runs on the background thread for the plugin's lifetime. One handler is built once and
        /// reused, and its lower bound is reset from the watermark before each run.
        /// </summary>
        void RetrieveOsUptimeInfoInBackground() {
            var handler = new OSUptimeInfoHandler(_log, _dateTimePersistentStore, _signal, _cancallation.Token);

            var cancellationToken = _cancallation.Token;
            while (!cancellationToken.IsCancellationRequested) {
                // Blocks until the timer, a power event or OnStop sets the signal.
                _signal.WaitOne();

                // Rechecked after waking, because OnStop sets the signal only to release this
                // wait.
                if (cancellationToken.IsCancellationRequested) {
                    return;
                }

                // The start time is recorded before collecting and later used as the
                // change-notification timestamp.
                UpdateCollectionProcessStartTime();
                handler._collectedFromTime = GetLastCollectingTimeByEvent("OperatingSystemUptimeInfo");

                try {
                    // Using the fixed item ID sends the helper down its specific-item path, so
                    // anything other than exactly one result throws and nothing is queued.
                    List<CollectionDatatypeItem<OperatingSystemUptimeInfo>> retVal = CollectDataHelper<OperatingSystemUptimeInfo, OSUptimeInfoHandler>(handler, _defaultOSUptimeItemId, cancellationToken)!;
                    SetLastCollectingTimeByEvent("OperatingSystemUptimeInfo", DateTime.UtcNow);
                    // After any successful collection the timer moves to its 60-minute interval,
                    // even within the first 15 minutes.
                    _retrievingInterval = _phaseTwoRetrievingInterval;

                    lock (_queuedCollectionData) {
                        _queuedCollectionData.Enqueue(retVal);
                    }

                    // Tells the framework new uptime data is ready; the framework is then expected
                    // to call CollectOsUptimeInfo, which drains the queue.
                    OnDatatypeValueChanged(new DatatypeValueChangedArg(CollectionProcessStartTime, _suspendResumeDatatypeId, _defaultOSUptimeItemId));
                } catch (Exception) {
                }
            }
        }

        /// <summary>
        /// Reads the crash dump path from the "DumpFile" value under the CrashControl registry key.
        /// </summary>
        class RegistryCrashDumpFinder : IRegistryCrashDumpFinder {
            const string RegistryPath = @"HKLM\SYSTEM\CurrentControlSet\Control\CrashControl";

            public RegistryCrashDumpFinder() {
            }

            public string? GetCrashDumpPath() {
                // The key is disposed when the method returns, whichever return path runs.
                using var key = RegistryHelper.OpenRegistryKeyFromFullName(RegistryPath);
                if (key != null) {
                    var l = key.GetValue("DumpFile");
                    if (l != null) {
                        // A value that exists but is not a string yields null through the "as"
                        // cast, the same as a missing key or value.
                        return l as string;
                    }
                }

                return null;
            }
        }
        #endregion
    }
}
