/*
 * Turns Windows Event Log records for Application Hang event 1002 into ApplicationHangEvent
 * objects. The overrides declare the event ID, provider name and log name. ParseEvent rechecks
 * IsValid, copies nine positional properties, and adds version details read from the hung
 * executable on disk. EventIndex hands out a new sequence number on each read, so that counter is
 * state shared across everything this instance handles.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Globalization;
using Google.Protobuf.WellKnownTypes;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Datatypes;

namespace Torritix.TechHub.Plugins
{
    /// <summary>
    /// Parses Application Hang event 1002; needs at least 9 properties because the parser reads up
    /// to index 8.
    /// </summary>
    internal class ApplicationHangHandler : EventLogHandler<ApplicationHangEvent>
    {
        private readonly IDtpLog _log;

        /// <summary>
        /// Starts at 0 and advances on each read of EventIndex, not on each parsed event.
        /// </summary>
        private int _applicationHangEventIndex;
        private readonly DateTime _collectedFromTime;

        public ApplicationHangHandler(IDtpLog log, DateTime collectedFromTime)
        {
            _log = log;
            _collectedFromTime = collectedFromTime;
        }

        /// <summary>
        /// A new array is allocated on every access.
        /// </summary>
        protected override int[] EventId => new[] { 1002 };
        protected override string ProviderName => "Application Hang";
        protected override string EventLocation => "Application";
        public override string EventType => "ApplicationHangEvent";

        /// <summary>
        /// Post-increment: the first read returns 0, the next 1, and so on. Any read, even one only
        /// for logging, uses up an index.
        /// </summary>
        public override int EventIndex => _applicationHangEventIndex++;

        public override DateTime CollectedFromTime => _collectedFromTime;

        public override bool IsValid(EventRecord eventRecord)
        {
            // Index 8 is the highest property ParseEvent reads, so Count must be at least 9 for
            // every indexed read below to stay in range.
            return base.IsValid(eventRecord) && eventRecord.Properties.Count > 8;
        }

        public override ApplicationHangEvent ParseEvent(EventRecord eventRecord)
        {
            if (!IsValid(eventRecord))
            {
                _log.Error("Failure during the collection of Events from Windows Event Log.").Debug($"eventRecord is not valid, id : {eventRecord?.Id}");
                return null;
            }

            _log.Trace($"Get properties for {this} => {eventRecord.Properties.Count}");

            // Property 5 holds the application path. It feeds the FileVersionInfo lookup, the
            // product version helper and ApplicationPath.
            var appPath = eventRecord.Properties[5]?.Value?.ToString();

            FileVersionInfo fileVersionInfo = null;

            // A blank path, or a file that cannot be read, leaves fileVersionInfo null. The three
            // FaultingProcess fields from it then stay null, but the event is still returned.
            try
            {
                if (!string.IsNullOrWhiteSpace(appPath))
                {
                    fileVersionInfo = FileVersionInfo.GetVersionInfo(appPath);
                }
            }
            catch (Exception ex)
            {
                _log.Error("failed to read file version of the faulting application").Debug(ex);
            }

            (var productVersion, var converterError) = FileVersionInfoHelper.GetProductVersion(appPath);

            // A converter error is only logged. Whatever productVersion the helper returned is
            // still assigned below.
            if (!string.IsNullOrEmpty(converterError))
            {
                _log.Error("Failure during the collection of Events from Windows Event Log.").Debug("ParseEvent: " + converterError);
            }

            // Receives the parsed FILETIME from property 3, which the event logs as hex digits; it
            // stays 0 and StartTime stays null when the value is missing or not hex.
            var startTime = 0ul;

            // Property values that are missing or null become null strings rather than failing the
            // parse. A StartTime value that is not hex, such as one containing "-", makes TryParse
            // fail and gives null.
            var result = new ApplicationHangEvent
            {
                // Events are logged in local time and need to be converted to UTC for the Timestamp
                EventTime = Timestamp.FromDateTime(eventRecord.TimeCreated.GetValueOrDefault().ToUniversalTime()),
                OriginalRecordId = eventRecord.RecordId,
                Name = eventRecord.Properties[0]?.Value?.ToString(),
                AppVersion = eventRecord.Properties[1]?.Value?.ToString(),
                ProcessId = eventRecord.Properties[2]?.Value?.ToString(),
                StartTime = eventRecord.Properties[3]?.Value is { } t && ulong.TryParse(t.ToString(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out startTime)
                    ? Timestamp.FromDateTime(DateTime.FromFileTimeUtc((long)startTime))
                    : null,
                TerminationTime = eventRecord.Properties[4]?.Value?.ToString(),
                ApplicationPath = appPath,
                ReportId = eventRecord.Properties[6]?.Value?.ToString(),
                FaultingPackageName = eventRecord.Properties[7]?.Value?.ToString(),
                FaultingPackageRelativeId = eventRecord.Properties[8]?.Value?.ToString(),
                FaultingProcessVersion = fileVersionInfo?.FileVersion,
                FaultingProcessDescription = fileVersionInfo?.FileDescription,
                FaultingProcessProductName = fileVersionInfo?.ProductName,
                FaultingProcessProductVersion = productVersion,
            };

            // Severity is left unset when the record has no level or the level is not a key in
            // ServerityLUT.
            if (eventRecord.Level.HasValue)
            {
                if (ServerityLUT.TryGetValue(eventRecord.Level.Value, out EventSeverityLevel severityLevel))
                {
                    result.Severity = severityLevel;
                }
            }

            // Null is returned only for records that fail IsValid. Otherwise the event is
            // returned, even if some fields are null.
            return result;
        }
    }
}
