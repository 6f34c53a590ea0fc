/*
 * Runs one collection pass for any event handler. It asks the handler for a query starting at its
 * CollectedFromTime, then reads records through EventReader until ReadEvent returns null, keeping
 * each record the handler parses into a non-null message. Each kept message is keyed by the
 * handler's event type and next index, and all are stamped with one shared collection time. A
 * record that throws while parsing is logged and skipped, so one bad record does not stop the
 * pass.
 */
using System;
using System.Collections.Generic;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Google.Protobuf;

namespace Torritix.TechHub.Plugins
{
    public class EventLogGetter : DebugExProperty, IDisposable
    {
        private readonly IEventReader _eventReader;
        private readonly IDtpLog _log;

        public EventLogGetter(IDtpLog log) : base(log)
        {
            _log = log;
            _eventReader = new EventReader(_log);
        }

        public List<KeyValuePair<ItemId, (T, DateTimeOffset)>> GetEventLog<T>(EventLogHandler<T> handler) where T : class, IMessage<T>
        {
            // Taken once, so every result from this call carries the same collection time.
            var dataCollected = DateTimeOffset.UtcNow;
            // Only used in the trace message.
            var now = DateTime.UtcNow;
            var collectionLogTime = handler.CollectedFromTime;
            _log.Trace($"collects data for \"{handler.EventType}\" from {collectionLogTime} to {now}");

            var results = new List<KeyValuePair<ItemId, (T, DateTimeOffset)>>();
            // AddQuery replaces any reader left from an earlier call, so each call starts a fresh
            // read over the new query.
            var eventRecord = _eventReader
                .AddQuery(handler.GetSearchQuery(collectionLogTime)).ReadEvent();
            // ReadEvent returns null both at the end of the records and after a read error, so
            // either case ends the loop.
            while (eventRecord != null)
            {
                T readEvent = null;
                try
                {
                    readEvent = handler.ParseEvent(eventRecord);
                }
                catch (Exception ex)
                {
                    _log.Error("Failure during the collection of Events from Windows Event Log.").Debug("Exception thrown when parsing eventRecord: " + ex.Message);
                }

                if (readEvent != null)
                {
                    // EventIndex is read only here, for kept events, so IDs run without gaps, e.g.
                    // "BugCheck_0", "BugCheck_1".
                    results.Add(new KeyValuePair<ItemId, (T, DateTimeOffset)>(new ItemId($"{handler.EventType}_{handler.EventIndex}"), (readEvent, dataCollected)));
                }

                eventRecord = _eventReader.ReadEvent();
            }

            // Passed by ref so the handler can change or replace the list before it is returned.
            handler.SummarizeResult(ref results);
            return results;
        }

        public void Dispose()
        {
            (_eventReader as IDisposable)?.Dispose();
        }
    }
}
