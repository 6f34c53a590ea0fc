/*
 * Turns Windows "Application Error" crash records (event 1000 in the Application log) into
 * ApplicationCrashEvent messages. EventLogGetter drives the work: it builds a query through the
 * base class, reads records and calls ParseEvent. ParseEvent rechecks IsValid, maps the record's
 * positional properties to fields, and reads version data from disk for the faulting process and
 * module paths. Because the mapping is by position, a record must carry at least 15 properties.
 * EventIndex is a counter shared by every call on one instance, so IDs keep rising for the
 * handler's lifetime.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Globalization;
using System.IO;
using Torritix.TechHub.Plugins.EventLog.Utilities;
using Torritix.TechHub.Sdk.Common.Utilities.Extensions;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Plugins.EventLog.Common;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Google.Protobuf.WellKnownTypes;
using Torritix.TechHub.Datatypes;

namespace Torritix.TechHub.Plugins
{
    internal class ApplicationCrashHandler : EventLogHandler<ApplicationCrashEvent>
    {
        private readonly IDtpLog _log;

        /// <summary>
        /// Next number handed out by EventIndex; it starts at 0 and only grows.
        /// </summary>
        private int _applicationCrashEventIndex;
        private readonly DateTime _collectedFromTime;

        public ApplicationCrashHandler(IDtpLog log, DateTime collectedFromTime)
        {
            _log = log;
            _collectedFromTime = collectedFromTime;
        }

        protected override int[] EventId => new[] { 1000 };
        protected override string ProviderName => "Application Error";
        protected override string EventLocation => "Application";
        public override string EventType => "ApplicationCrashEvent";

        /// <summary>
        /// Each read returns the current value and then increments it (0, 1, 2, ...), so read it
        /// only once per stored event.
        /// </summary>
        public override int EventIndex => _applicationCrashEventIndex++;

        public override DateTime CollectedFromTime => _collectedFromTime;

        protected static string BadModuleInfo => "bad_module_info";

        public override bool IsValid(EventRecord eventRecord)
        {
            if (!base.IsValid(eventRecord))
            {
                return false;
            }

            // ParseEvent reads properties 0 through 14 by position, so a record with fewer than 15
            // fails here. Records whose first property equals BadModuleInfo are also rejected.
            return eventRecord.Properties.Count > 14
                   && eventRecord.Properties[0]?.Value?.ToString() != BadModuleInfo;
        }

        public override ApplicationCrashEvent ParseEvent(EventRecord eventRecord)
        {
            // Local helper: strings and null pass through unchanged, and any other value is
            // converted to long and written as lowercase hex without a prefix, so 4660 becomes
            // "1234". A value that cannot convert to long throws.
            string ToHex(object input)
            {
                if ((input is string) || (input == null))
                {
                    return (string)input;
                }

                return Convert.ToString((long)Convert.ChangeType(input, typeof(long)), 16);
            }

            // An invalid record gives null, which GetEventLog skips without adding a result.
            if (!IsValid(eventRecord))
            {
                _log.Error("Failure during the collection of Events from Windows Event Log.").Debug($"eventRecord is not valid, id : {eventRecord?.Id}");
                return null;
            }

            _log.Trace($"Get properties for {this} => {eventRecord.Properties.Count}");

            // A missing creation time falls back to DateTime.MinValue instead of failing.
            var eventTime = eventRecord.TimeCreated ?? DateTime.MinValue;

            var result = new ApplicationCrashEvent()
            {
                EventTime = Timestamp.FromDateTime(eventTime.ToUniversalTime()),
                OriginalRecordId = eventRecord.RecordId
            };

            // Stored as the minutes to add to local time to reach UTC, so the sign is flipped: a
            // machine at UTC+2 at event time gives -120, and one at UTC-5 gives 300.
            result.EventTimeBiasInMin = -1 * Convert.ToInt32(TimeZoneInfo.Local.GetUtcOffset(eventTime).TotalMinutes);

            result.Name = eventRecord.Properties[0]?.Value?.ToString();
            result.AppVersion = eventRecord.Properties[1]?.Value?.ToString();
            // Property 2 is parsed as unsigned hex and turned into a UTC time; if it does not
            // parse, the field stays null. Property 5 is handled the same way below and reuses the
            // same out variable.
            result.AppTimeStamp = (ulong.TryParse(eventRecord.Properties[2]?.Value?.ToString(), NumberStyles.HexNumber, null, out ulong convertedTimeStamp))
                ? Timestamp.FromDateTime(convertedTimeStamp.UnixTimestampToUtcDateTime()) : null;
            result.ModuleName = eventRecord.Properties[3]?.Value?.ToString();
            result.ModuleVersion = eventRecord.Properties[4]?.Value?.ToString();
            result.ModuleTimeStamp = (ulong.TryParse(eventRecord.Properties[5]?.Value?.ToString(), NumberStyles.HexNumber, null, out convertedTimeStamp))
                ? Timestamp.FromDateTime(convertedTimeStamp.UnixTimestampToUtcDateTime()) : null;
            result.ProcessId = ToHex(eventRecord.Properties[8]?.Value);
            result.ReportId = eventRecord.Properties[12]?.Value?.ToString();
            result.PackageName = eventRecord.Properties[13]?.Value?.ToString();
            result.PackageAppId = eventRecord.Properties[14]?.Value?.ToString();
            // Property 9 goes through ToHex and is parsed back as hex, so a numeric value
            // round-trips to the same long. If parsing fails, 0 is used, which gives the file-time
            // epoch rather than null.
            result.AppStartTimeStamp = Timestamp.FromDateTime((DateTime.FromFileTimeUtc(long.TryParse(ToHex(eventRecord.Properties[9]?.Value), NumberStyles.HexNumber, null, out long converted) ? converted : 0)).ToUniversalTime());

            if (eventRecord.Level.HasValue)
            {
                // Only levels found in ServerityLUT set Severity; any other level leaves it at its
                // default.
                if (ServerityLUT.TryGetValue(eventRecord.Level.Value, out EventSeverityLevel severityLevel))
                {
                    result.Severity = severityLevel;
                }
            }

            // Getting exception code and string
            var exceptionCode = eventRecord.Properties[6]?.Value?.ToString();
            if (!string.IsNullOrWhiteSpace(exceptionCode))
            {
                // Property 6 is parsed as hex with no "0x" prefix. Text that is not hex throws out
                // of ParseEvent, and GetEventLog logs it and drops the record.
                result.ExceptionCode = uint.Parse(exceptionCode, NumberStyles.AllowHexSpecifier);
                result.ExceptionString = NtStatusCodes.GetErrorString((uint)result.ExceptionCode);
            }

            // Get Fault Offset
            var faultOffset = eventRecord.Properties[7]?.Value?.ToString();
            if (!string.IsNullOrWhiteSpace(faultOffset))
            {
                result.FaultOffset = faultOffset;
            }

            // Get App Product Name and Version
            var appName = eventRecord.Properties[10]?.Value?.ToString();
            if (!string.IsNullOrWhiteSpace(appName))
            {
                result.FaultingProcessName = appName;

                // Property 10 is used as a file path, and FileVersionInfo reads version resources
                // from that file on this machine, so a path that no longer exists raises
                // FileNotFoundException. Failures are only logged: the name is kept and the
                // version fields stay unset.
                try
                {
                    var faultingProcessInfo = FileVersionInfo.GetVersionInfo(appName);
                    result.FaultingProcessVersion = faultingProcessInfo.FileVersion;
                    result.FaultingProcessDescription = faultingProcessInfo.FileDescription;
                    result.FaultingProcessProductName = faultingProcessInfo.ProductName;
                    (result.FaultingProcessProductVersion, var converterError) = FileVersionInfoHelper.GetProductVersion(appName);

                    if (!string.IsNullOrEmpty(converterError))
                    {
                        _log.Error("Failure during the collection of Events from Windows Event Log.").Debug("ParseEvent: " + converterError);
                    }
                }
                catch (FileNotFoundException fnfExcp)
                {
                    _log.Error("Failure during the collection of Events from Windows Event Log.").Debug(fnfExcp, "Unable to locate file info for \"" + appName + '"');
                }
                catch (Exception ex)
                {
                    _log.Error("Failure during the collection of Events from Windows Event Log.").Debug(ex, "While obtaining file info for \"" + appName + '"');
                }
            }

            // Get Faulting Module Path from Application crash to pass to its FileVersionInfo
            var moduleName = eventRecord.Properties[11]?.Value?.ToString();
            // Same lookup as for the faulting process, applied to the module path in property 11.
            if (!string.IsNullOrWhiteSpace(moduleName))
            {
                result.FaultingModuleName = moduleName;

                try
                {
                    var faultingModuleInfo = FileVersionInfo.GetVersionInfo(moduleName);
                    result.FaultingModuleVersion = faultingModuleInfo.FileVersion;
                    result.FaultingModuleDescription = faultingModuleInfo.FileDescription;
                    result.FaultingModuleProductName = faultingModuleInfo.ProductName;
                    (result.FaultingModuleProductVersion, var converterError) = FileVersionInfoHelper.GetProductVersion(moduleName);

                    if (!string.IsNullOrEmpty(converterError))
                    {
                        _log.Error("Failure during the collection of Events from Windows Event Log.").Debug("ParseEvent: " + converterError);
                    }
                }
                catch (FileNotFoundException fnfExcp)
                {
                    _log.Error("Failure during the collection of Events from Windows Event Log.").Debug(fnfExcp, "Unable to locate file info for \"" + moduleName + '"');
                }
                catch (Exception ex)
                {
                    _log.Error("Failure during the collection of Events from Windows Event Log.").Debug(ex, "While obtaining file info for \"" + moduleName + '"');
                }
            }

            // Fields whose properties were blank keep their defaults.
            return result;
        }
    }
}
