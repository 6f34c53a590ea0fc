using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using Google.Protobuf;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Plugins
{
    /// <summary>
    /// What one kind of event-log entry is: the log, provider and event ids that the query names, and how an entry
    /// turns into the datatype <typeparamref name="T"/>.
    /// </summary>
    public abstract class EventLogHandler<T> where T : class, IMessage<T>
    {
        /// <summary>
        /// The entry's level (0 log always ... 5 verbose) as the datatypes' severity.
        /// </summary>
        public static readonly IReadOnlyDictionary<byte, EventSeverityLevel> ServerityLUT = new Dictionary<byte, EventSeverityLevel>
        {
            [0] = EventSeverityLevel.LogAlways,
            [1] = EventSeverityLevel.Critical,
            [2] = EventSeverityLevel.Error,
            [3] = EventSeverityLevel.Warning,
            [4] = EventSeverityLevel.Informational,
            [5] = EventSeverityLevel.Verbose,
        };

        protected abstract int[] EventId { get; }

        protected abstract string ProviderName { get; }

        protected abstract string EventLocation { get; }

        public abstract string EventType { get; }

        private int _eventIndex;

        /// <summary>
        /// The number of the next read entry: it counts up on every read.
        /// </summary>
        public virtual int EventIndex => _eventIndex++;

        public abstract DateTime CollectedFromTime { get; }

        public abstract T ParseEvent(EventRecord eventRecord);

        /// <summary>
        /// An entry of one of the handler's event ids, from its provider.
        /// </summary>
        public virtual bool IsValid(EventRecord eventRecord) =>
            eventRecord != null && EventId.Contains(eventRecord.Id) && (ProviderName == null || eventRecord.ProviderName == ProviderName);

        /// <summary>
        /// The handler's entries logged since <paramref name="collectedFromTime"/>, oldest first.
        /// </summary>
        public virtual EventLogQuery GetSearchQuery(DateTime collectedFromTime)
        {
            var provider = ProviderName == null ? "" : $"Provider[@Name='{ProviderName}'] and ";
            var ids = string.Join(" or ", EventId.Select(id => $"EventID={id}"));
            return new EventLogQuery(EventLocation, PathType.LogName,
                $"*[System[{provider}({ids}) and TimeCreated[@SystemTime>='{collectedFromTime.ToUniversalTime():o}']]]");
        }

        /// <summary>
        /// Lets a handler merge or drop the results of one collection; they stay as they are by default.
        /// </summary>
        public virtual void SummarizeResult(ref List<KeyValuePair<ItemId, (T, DateTimeOffset)>> results)
        {
        }
    }
}
