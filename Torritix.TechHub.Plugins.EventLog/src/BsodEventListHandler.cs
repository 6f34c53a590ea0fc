/*
 * Turns bug check records (event 1001 from the WER system error reporting provider in the System
 * log) into BsodEventList messages. ParseEvent takes the text in property 0, expected as a hex
 * code followed by four comma-separated hex parameters in parentheses, and cuts it apart with
 * successive IndexOf slices. Property 1 becomes the dump path and property 2 the report ID.
 * Numeric fields default to zero, so a partly parsed string still yields an event. EventIndex
 * counts up for the lifetime of the instance.
 */
using System;
using System.Diagnostics.Eventing.Reader;
using Google.Protobuf.WellKnownTypes;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Plugins.EventLog.Common;
using Torritix.TechHub.Datatypes;

namespace Torritix.TechHub.Plugins
{
    internal class BsodEventListHandler : EventLogHandler<BsodEventList>
    {
        private readonly IDtpLog _log;

        private int _bsodEventListIndex;
        private readonly DateTime _collectedFromTime;

        public BsodEventListHandler(IDtpLog log, DateTime collectedFromTime)
        {
            _log = log;
            _collectedFromTime = collectedFromTime;
        }

        protected override int[] EventId => new[] { 1001 };
        protected override string ProviderName => "Microsoft-Windows-WER-SystemErrorReporting";
        protected override string EventLocation => "System";

        public override string EventType => "BugCheck";

        /// <summary>
        /// Each read returns the current number and then increments it.
        /// </summary>
        public override int EventIndex => _bsodEventListIndex++;

        public override DateTime CollectedFromTime => _collectedFromTime;

        public override BsodEventList ParseEvent(EventRecord eventRecord)
        {
            if (!IsValid(eventRecord))
            {
                _log.Error("Failure during the collection of Events from Windows Event Log.").Debug($"eventRecord is not valid, id : {eventRecord?.Id}");
                return null;
            }

            // Zero stays in any field the parse below does not reach.
            var bugCheckCode = (uint)0;
            var bugCheckParam1 = ((ulong)0);
            var bugCheckParam2 = ((ulong)0);
            var bugCheckParam3 = ((ulong)0);
            var bugCheckParam4 = ((ulong)0);
            if (eventRecord.Properties[0] != null)
            {
                _log.Info($"{nameof(ParseEvent)} - Get {eventRecord.Properties.Count} properties from {nameof(EventRecord)}");

                var bugCheckinfo = eventRecord.Properties[0].Value?.ToString();

                // Everything before " (" is the code. If the text has no " (", IndexOf returns -1
                // and the range throws here, before the try; GetEventLog then logs the exception
                // and drops the record.
                var bugCheckCodeString = bugCheckinfo?[..bugCheckinfo.IndexOf(" (")];

                if (bugCheckCodeString != null)
                {
                    try
                    {
                        // Trace with "0x1 (0x2, 0x3, 0x4, 0x5)": the code is "0x1", and Convert
                        // with base 16 accepts the 0x prefix. Skipping past the first space plus
                        // one more character drops " (" and leaves "0x2, 0x3, 0x4, 0x5)". The text
                        // before its first comma is parameter 1.
                        bugCheckCode = Convert.ToUInt32(bugCheckCodeString, 16);

                        bugCheckinfo = bugCheckinfo?[(bugCheckinfo.IndexOf(" ") + 2)..];

                        bugCheckCodeString = bugCheckinfo?[..bugCheckinfo.IndexOf(",")];
                        if (bugCheckCodeString != null)
                        {
                            bugCheckParam1 = Convert.ToUInt64(bugCheckCodeString, 16);
                        }

                        // Skipping past the next space leaves "0x3, 0x4, 0x5)". The same step
                        // repeats for parameters 2 and 3.
                        bugCheckinfo = bugCheckinfo?[(bugCheckinfo.IndexOf(" ") + 1)..];

                        bugCheckCodeString = bugCheckinfo?[..bugCheckinfo.IndexOf(",")];
                        if (bugCheckCodeString != null)
                        {
                            bugCheckParam2 = Convert.ToUInt64(bugCheckCodeString, 16);
                        }

                        bugCheckinfo = bugCheckinfo?[(bugCheckinfo.IndexOf(" ") + 1)..];

                        bugCheckCodeString = bugCheckinfo?[..bugCheckinfo.IndexOf(",")];
                        if (bugCheckCodeString != null)
                        {
                            bugCheckParam3 = Convert.ToUInt64(bugCheckCodeString, 16);
                        }

                        bugCheckinfo = bugCheckinfo?[(bugCheckinfo.IndexOf(" ") + 1)..];

                        // The last parameter ends at ")" instead of a comma, giving "0x5".
                        bugCheckCodeString = bugCheckinfo?[..bugCheckinfo.IndexOf(")")];
                        if (bugCheckCodeString != null)
                        {
                            bugCheckParam4 = Convert.ToUInt64(bugCheckCodeString, 16);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure partway keeps the values parsed so far and leaves the later
                        // ones at zero.
                        _log.Error(ex, "Failure during the collection of Events from Windows Event Log.").Debug("Unable to Parse the Bug Check Event in BSOD - ParseEvent");
                    }
                }
            }

            var result = new BsodEventList
            {
                EventTime = Timestamp.FromDateTime(eventRecord.TimeCreated.GetValueOrDefault().ToUniversalTime()),
                BugCheckCode = bugCheckCode,
                OriginalRecordId = eventRecord.RecordId,
                BugCheckDescription = BugCheckCodes.GetErrorString(bugCheckCode),
                BugCheckParam1 = bugCheckParam1,
                BugCheckParam2 = bugCheckParam2,
                BugCheckParam3 = bugCheckParam3,
                BugCheckParam4 = bugCheckParam4,
                BugCheckString = eventRecord.Properties[0] != null ? eventRecord.Properties[0].Value.ToString() : null,
                BugCheckReportID = eventRecord.Properties[2] != null ? eventRecord.Properties[2].Value.ToString() : null,
                DumpFilePath = eventRecord.Properties[1] != null ? eventRecord.Properties[1].Value.ToString() : null
            };

            if (eventRecord.Level.HasValue)
            {
                if (ServerityLUT.TryGetValue(eventRecord.Level.Value, out EventSeverityLevel severityLevel))
                {
                    result.Severity = severityLevel;
                }
            }

            return result;
        }
    }
}
