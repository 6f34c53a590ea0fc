using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Globalization;
using System.Linq;
using System.Threading;
using Google.Protobuf.WellKnownTypes;
using Torritix.TechHub.Common.Utilities.Helpers;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Plugins.EventLog.Common;
using Torritix.TechHub.Plugins.EventLog.Utilities;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.TechHub.Plugins
{
    /// <summary>
    /// Reads the values of event-log entries as the datatypes hold them.
    /// </summary>
    internal static class EventRecordValues
    {
        public static object Value(this EventRecord record, int index) =>
            index < record.Properties.Count ? record.Properties[index]?.Value : null;

        public static string Text(this EventRecord record, int index) => record.Value(index)?.ToString();

        /// <summary>
        /// A number, as a number or as its text (decimal, or hexadecimal with 0x); null where there is none.
        /// </summary>
        public static ulong? Number(this EventRecord record, int index) => record.Value(index) switch
        {
            null => null,
            string s when s.StartsWith("0x", StringComparison.OrdinalIgnoreCase) =>
                ulong.TryParse(s[2..], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var h) ? h : null,
            string s => Parser.TryParseDecimalToUlong(s, out var d) ? d : null,
            bool b => b ? 1ul : 0ul,
            var v => Convert.ToUInt64(v, CultureInfo.InvariantCulture),
        };

        public static Timestamp Time(this EventRecord record, int index) => record.Value(index) switch
        {
            DateTime t => Timestamp.FromDateTime(t.ToUniversalTime()),
            var v when record.Number(index) is ulong fileTime and > 0 && v is not string => Timestamp.FromDateTime(DateTime.FromFileTimeUtc((long)fileTime)),
            _ => null,
        };

        public static Timestamp Created(this EventRecord record) =>
            Timestamp.FromDateTime(record.TimeCreated.GetValueOrDefault().ToUniversalTime());

        /// <summary>
        /// Minutes to add to the entry's local time to reach UTC (UTC+2 gives -120).
        /// </summary>
        public static int BiasInMin(this EventRecord record) =>
            -1 * Convert.ToInt32(TimeZoneInfo.Local.GetUtcOffset(record.TimeCreated.GetValueOrDefault()).TotalMinutes);

        public static EventSeverityLevel Severity(this EventRecord record) =>
            record.Level is byte level && EventLogHandler<BsodEvent>.ServerityLUT.TryGetValue(level, out var severity) ? severity : EventSeverityLevel.LogAlways;
    }

    /// <summary>
    /// Bug checks (WER-SystemErrorReporting 1001 of the System log) as <see cref="BsodEvent"/>, read like
    /// <see cref="BsodEventListHandler"/>; the collector adds what the dump tells.
    /// </summary>
    internal class BsodHandler(IDtpLog log, DateTime collectedFromTime) : EventLogHandler<BsodEvent>
    {
        private readonly BsodEventListHandler _listHandler = new(log, collectedFromTime);

        protected override int[] EventId => [1001];
        protected override string ProviderName => "Microsoft-Windows-WER-SystemErrorReporting";
        protected override string EventLocation => "System";
        public override string EventType => "BsodEvent";
        public override DateTime CollectedFromTime => collectedFromTime;

        public override BsodEvent ParseEvent(EventRecord eventRecord)
        {
            var bugCheck = _listHandler.ParseEvent(eventRecord);
            return bugCheck == null ? null : new BsodEvent
            {
                BugCheckTime = bugCheck.EventTime,
                Severity = bugCheck.Severity,
                OriginalRecordId = bugCheck.OriginalRecordId,
                BugCheckCode = bugCheck.BugCheckCode,
                BugCheckDescription = bugCheck.BugCheckDescription,
                BugCheckParam1 = bugCheck.BugCheckParam1,
                BugCheckParam2 = bugCheck.BugCheckParam2,
                BugCheckParam3 = bugCheck.BugCheckParam3,
                BugCheckParam4 = bugCheck.BugCheckParam4,
                BugCheckReportID = bugCheck.BugCheckReportID,
                DumpFilePath = bugCheck.DumpFilePath,
                BugCheckString = bugCheck.BugCheckString,
            };
        }
    }

    /// <summary>
    /// Bug checks that error reporting reported (Windows Error Reporting 1001 "BlueScreen" of the Application log):
    /// bucket, report, the bug check code and parameters (P1 to P5) and the system (P6 to P8).
    /// </summary>
    internal class WERBsodEventHandler(IDtpLog log, DateTime collectedFromTime) : EventLogHandler<WERBsodEvent>
    {
        protected override int[] EventId => [1001];
        protected override string ProviderName => "Windows Error Reporting";
        protected override string EventLocation => "Application";
        public override string EventType => "WERBsodEvent";
        public override DateTime CollectedFromTime => collectedFromTime;

        public override bool IsValid(EventRecord eventRecord) =>
            base.IsValid(eventRecord) && eventRecord.Properties.Count > 22 && eventRecord.Text(2) == "BlueScreen";

        public override WERBsodEvent ParseEvent(EventRecord eventRecord)
        {
            if (!IsValid(eventRecord))
            {
                log.Debug($"eventRecord is not a blue screen report, id : {eventRecord?.Id}");
                return null;
            }

            var result = new WERBsodEvent
            {
                EventTime = eventRecord.Created(),
                Severity = eventRecord.Severity(),
                OriginalRecordId = eventRecord.RecordId,
                FaultBucket = eventRecord.Text(0),
                BucketType = eventRecord.Text(1),
                EventName = eventRecord.Text(2),
                Response = eventRecord.Text(3),
                CabId = eventRecord.Text(4),
                BugCheckCode = eventRecord.Text(5),
                BugCheckParam1 = eventRecord.Text(6),
                BugCheckParam2 = eventRecord.Text(7),
                BugCheckParam3 = eventRecord.Text(8),
                BugCheckParam4 = eventRecord.Text(9),
                OSVersion = eventRecord.Text(10),
                ServicePack = eventRecord.Text(11),
                Product = eventRecord.Text(12),
                P9 = eventRecord.Text(13),
                P10 = eventRecord.Text(14),
                AttachedFilesLocation = eventRecord.Text(16),
                AnalysisSymbol = eventRecord.Text(17),
                RecheckingForSolution = eventRecord.Text(18),
                ReportId = eventRecord.Text(19),
                ReportStatus = eventRecord.Text(20),
                HashedBucket = eventRecord.Text(21),
                CabGuid = eventRecord.Text(22),
            };
            result.AttachedFiles.AddRange((eventRecord.Text(15) ?? "").Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
            if (uint.TryParse(result.BugCheckCode, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var code))
            {
                result.BugCheckDescription = BugCheckCodes.GetErrorString(code);
            }

            return result;
        }
    }

    /// <summary>
    /// Boot and shutdown times and their slow parts (Diagnostics-Performance): 100 (boot) and 200 (shutdown) carry the
    /// start and end times, the others the slow application or service (name, friendly name, version, total and
    /// degradation time in ms).
    /// </summary>
    internal class DiagnosticPerformanceHandler(IDtpLog log, DateTime collectedFromTime) : EventLogHandler<DiagnosticPerformanceEvent>
    {
        protected override int[] EventId => [100, 101, 102, 103, 200, 201, 202, 203];
        protected override string ProviderName => "Microsoft-Windows-Diagnostics-Performance";
        protected override string EventLocation => "Microsoft-Windows-Diagnostics-Performance/Operational";
        public override string EventType => "DiagnosticPerformanceEvent";
        public override DateTime CollectedFromTime => collectedFromTime;

        public override DiagnosticPerformanceEvent ParseEvent(EventRecord eventRecord)
        {
            if (!IsValid(eventRecord))
            {
                log.Debug($"eventRecord is not valid, id : {eventRecord?.Id}");
                return null;
            }

            var result = new DiagnosticPerformanceEvent
            {
                EventTime = eventRecord.Created(),
                Severity = eventRecord.Severity(),
                OriginalRecordId = eventRecord.RecordId,
                EventID = eventRecord.Id,
                EventDescription = eventRecord.TaskDisplayName,
            };
            if (eventRecord.Id is 100 or 200)
            {
                result.StartTime = eventRecord.Time(1);
                result.IsDegradation = false;
                if (result.StartTime != null && eventRecord.Time(2) is Timestamp end)
                {
                    result.DurationInMs = (ulong)Math.Max(0, (end - result.StartTime).ToTimeSpan().TotalMilliseconds);
                    result.TotalTimeInMs = result.DurationInMs;
                }
            }
            else
            {
                result.DiagnosticsName = eventRecord.Text(0);
                result.DiagnosticsFriendlyName = eventRecord.Text(1);
                result.DiagnosticsVersion = eventRecord.Text(2);
                result.TotalTimeInMs = eventRecord.Number(3);
                result.DegradationTimeInMs = eventRecord.Number(4);
                result.IsDegradation = true;
            }

            return result;
        }
    }

    /// <summary>
    /// Reboots without a clean shutdown (Kernel-Power 41): the bug check, sleep and power-button state; a bug check
    /// code marks a bug check, a pressed power button a hard reset, else a random restart.
    /// </summary>
    internal class UnexpectedShutdownHandler(IDtpLog log, DateTime collectedFromTime) : EventLogHandler<UnexpectedShutdownEvent>
    {
        protected override int[] EventId => [41];
        protected override string ProviderName => "Microsoft-Windows-Kernel-Power";
        protected override string EventLocation => "System";
        public override string EventType => "UnexpectedShutdownEvent";
        public override DateTime CollectedFromTime => collectedFromTime;

        public override bool IsValid(EventRecord eventRecord) => base.IsValid(eventRecord) && eventRecord.Properties.Count > 8;

        public override UnexpectedShutdownEvent ParseEvent(EventRecord eventRecord)
        {
            if (!IsValid(eventRecord))
            {
                log.Debug($"eventRecord is not valid, id : {eventRecord?.Id}");
                return null;
            }

            var code = (uint)(eventRecord.Number(0) ?? 0);
            var powerButton = eventRecord.Number(6) ?? 0;
            var result = new UnexpectedShutdownEvent
            {
                EventTime = eventRecord.Created(),
                Severity = eventRecord.Severity(),
                OriginalRecordId = eventRecord.RecordId,
                EventTimeBiasInMin = eventRecord.BiasInMin(),
                BugcheckCode = code,
                BugcheckCodeString = code == 0 ? null : BugCheckCodes.GetErrorString(code),
                BugcheckParameter1 = $"0x{eventRecord.Number(1) ?? 0:x}",
                BugcheckParameter2 = $"0x{eventRecord.Number(2) ?? 0:x}",
                BugcheckParameter3 = $"0x{eventRecord.Number(3) ?? 0:x}",
                BugcheckParameter4 = $"0x{eventRecord.Number(4) ?? 0:x}",
                SleepInProgress = (uint?)eventRecord.Number(5),
                PowerButtonTimestamp = powerButton > 0 ? Timestamp.FromDateTime(DateTime.FromFileTimeUtc((long)powerButton)) : null,
                BootAppStatus = (uint?)eventRecord.Number(7),
                Checkpoint = (uint?)eventRecord.Number(8),
                ConnectedStandbyInProgress = eventRecord.Number(9) is ulong standby ? standby != 0 : null,
                SystemSleepTransitionsToOn = (uint?)eventRecord.Number(10),
                CsEntryScenarioInstanceId = (uint?)eventRecord.Number(11),
                BugCheckInfoFromEfi = eventRecord.Number(12) is ulong efi ? efi != 0 : null,
                CheckpointStatus = (uint?)eventRecord.Number(13),
                UnexpectedShutdownType = code != 0 ? UnexpectedShutdownEvent.Types.ShutdownType.Bugcheck
                    : powerButton > 0 ? UnexpectedShutdownEvent.Types.ShutdownType.HardReset
                    : UnexpectedShutdownEvent.Types.ShutdownType.RandomRestart,
            };
            return result;
        }
    }

    /// <summary>
    /// Wireless networks connected (WLAN-AutoConfig 8001; the SSID is its fifth value).
    /// </summary>
    internal class WiFiConnectHandler(IDtpLog log, DateTime collectedFromTime) : EventLogHandler<WiFiConnectEvent>
    {
        protected override int[] EventId => [8001];
        protected override string ProviderName => "Microsoft-Windows-WLAN-AutoConfig";
        protected override string EventLocation => "Microsoft-Windows-WLAN-AutoConfig/Operational";
        public override string EventType => "WiFiConnectEvent";
        public override DateTime CollectedFromTime => collectedFromTime;

        public override WiFiConnectEvent ParseEvent(EventRecord eventRecord)
        {
            if (!IsValid(eventRecord))
            {
                log.Debug($"eventRecord is not valid, id : {eventRecord?.Id}");
                return null;
            }

            return new WiFiConnectEvent
            {
                EventTime = eventRecord.Created(),
                Severity = eventRecord.Severity(),
                OriginalRecordId = eventRecord.RecordId,
                Ssid = eventRecord.Text(4),
                EventTimeBiasInMin = eventRecord.BiasInMin(),
            };
        }
    }

    /// <summary>
    /// Wireless security started on a network (WLAN-AutoConfig 11005: adapter, interface, local MAC, SSID, SSID length,
    /// access point's BSSID).
    /// </summary>
    internal class WirelessSecurityHandler(IDtpLog log, DateTime collectedFromTime) : EventLogHandler<WirelessSecurityEvent>
    {
        protected override int[] EventId => [11005];
        protected override string ProviderName => "Microsoft-Windows-WLAN-AutoConfig";
        protected override string EventLocation => "Microsoft-Windows-WLAN-AutoConfig/Operational";
        public override string EventType => "WirelessSecurityEvent";
        public override DateTime CollectedFromTime => collectedFromTime;

        public override WirelessSecurityEvent ParseEvent(EventRecord eventRecord)
        {
            if (!IsValid(eventRecord))
            {
                log.Debug($"eventRecord is not valid, id : {eventRecord?.Id}");
                return null;
            }

            return new WirelessSecurityEvent
            {
                EventTime = eventRecord.Created(),
                Severity = eventRecord.Severity(),
                OriginalRecordId = eventRecord.RecordId,
                Ssid = eventRecord.Text(3),
                Bssid = eventRecord.Text(5),
                EventTimeBiasInMin = eventRecord.BiasInMin(),
            };
        }
    }

    /// <summary>
    /// Starts of the operating system (Kernel-General 12; the start time is its seventh value).
    /// </summary>
    internal class OsBootInfoHandler(IDtpLog log, DateTime collectedFromTime, DateTimePersistentStore dateTimePersistentStore)
        : EventLogHandler<OsBootInfo>
    {
        protected override int[] EventId => [12];
        protected override string ProviderName => "Microsoft-Windows-Kernel-General";
        protected override string EventLocation => "System";
        public override string EventType => "OsBootInfo";
        public override DateTime CollectedFromTime => collectedFromTime;

        public override OsBootInfo ParseEvent(EventRecord eventRecord)
        {
            if (!IsValid(eventRecord))
            {
                log.Debug($"eventRecord is not valid, id : {eventRecord?.Id}");
                return null;
            }

            return new OsBootInfo { LastStartTime = eventRecord.Time(6) ?? eventRecord.Created() };
        }
    }

    /// <summary>
    /// Restarts and shutdowns that a process asked for (User32 1074; its fifth value tells restart or power off).
    /// </summary>
    internal class OsRestartShutdownInfoHandler(IDtpLog log, DateTime collectedFromTime, DateTimePersistentStore dateTimePersistentStore)
        : EventLogHandler<OsRestartShutdownInfo>
    {
        protected override int[] EventId => [1074];
        protected override string ProviderName => "User32";
        protected override string EventLocation => "System";
        public override string EventType => "OsRestartShutdownInfo";
        public override DateTime CollectedFromTime => collectedFromTime;

        public override OsRestartShutdownInfo ParseEvent(EventRecord eventRecord)
        {
            if (!IsValid(eventRecord))
            {
                log.Debug($"eventRecord is not valid, id : {eventRecord?.Id}");
                return null;
            }

            var restart = eventRecord.Text(4)?.Contains("restart", StringComparison.OrdinalIgnoreCase) == true;
            return restart
                ? new OsRestartShutdownInfo { LastRestartTime = eventRecord.Created() }
                : new OsRestartShutdownInfo { LastShutdownTime = eventRecord.Created() };
        }
    }

    /// <summary>
    /// The boots (Kernel-General 12), shutdowns (Kernel-General 13), suspends (Kernel-Power 42) and resumes
    /// (Power-Troubleshooter 1) of the System log, summed into one <see cref="OperatingSystemUptimeInfo"/>.
    /// </summary>
    internal class OSUptimeInfoHandler(IDtpLog log, DateTimePersistentStore dateTimePersistentStore, AutoResetEvent signal,
        CancellationToken cancellationToken) : EventLogHandler<OperatingSystemUptimeInfo>
    {
        private static readonly Dictionary<(string, int), OperatingSystemStateChange.Types.StateType> States = new()
        {
            [("Microsoft-Windows-Kernel-General", 12)] = OperatingSystemStateChange.Types.StateType.Boot,
            [("Microsoft-Windows-Kernel-General", 13)] = OperatingSystemStateChange.Types.StateType.Shutdown,
            [("Microsoft-Windows-Kernel-Power", 42)] = OperatingSystemStateChange.Types.StateType.Suspend,
            [("Microsoft-Windows-Power-Troubleshooter", 1)] = OperatingSystemStateChange.Types.StateType.Resume,
        };

        internal DateTime _collectedFromTime;

        protected override int[] EventId => [1, 12, 13, 42];
        protected override string ProviderName => null;
        protected override string EventLocation => "System";
        public override string EventType => "OperatingSystemUptimeInfo";
        public override DateTime CollectedFromTime => _collectedFromTime;

        public override bool IsValid(EventRecord eventRecord) =>
            base.IsValid(eventRecord) && States.ContainsKey((eventRecord.ProviderName, eventRecord.Id));

        public override OperatingSystemUptimeInfo ParseEvent(EventRecord eventRecord)
        {
            if (cancellationToken.IsCancellationRequested || !IsValid(eventRecord))
            {
                return null;
            }

            var result = new OperatingSystemUptimeInfo();
            result.StateChanges.Add(new OperatingSystemStateChange
            {
                Time = eventRecord.Created(),
                State = States[(eventRecord.ProviderName, eventRecord.Id)],
            });
            return result;
        }

        /// <summary>
        /// One item, <c>OperatingSystemUptimeInfo_0</c>, holds every state change of the collection in time order.
        /// </summary>
        public override void SummarizeResult(ref List<KeyValuePair<ItemId, (OperatingSystemUptimeInfo, DateTimeOffset)>> results)
        {
            if (results.Count == 0)
            {
                return;
            }

            var all = new OperatingSystemUptimeInfo();
            all.StateChanges.AddRange(results.SelectMany(r => r.Value.Item1.StateChanges).OrderBy(c => c.Time));
            results = [new(new ItemId($"{EventType}_0"), (all, results[0].Value.Item2))];
        }
    }
}
