/*
 * Wraps EventLogReader so one instance can run queries one after another. AddQuery drops the
 * current reader and opens a new one for the query, ReadEvent pulls the next record, and Dispose
 * releases the reader. ReadEvent returns null both when no query has been added and when reading
 * throws, so callers treat null as the end.
 */
using System;
using System.Diagnostics.Eventing.Reader;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.TechHub.Plugins
{
    public class EventReader : DebugExProperty, IEventReader, IDisposable
    {
        private EventLogReader _reader;
        private readonly IDtpLog _log;
        private readonly object _disposeSync = new object();

        public EventReader(IDtpLog log) : base(log)
        {
            // A null log throws ArgumentException at construction.
            _log = log ?? throw new ArgumentException(nameof(log));
        }

        public IEventReader AddQuery(EventLogQuery query)
        {
            // The old reader is released under the same lock as Dispose, so the two cannot dispose
            // it at the same time. The new reader is assigned after the lock is left.
            lock (_disposeSync)
            {
                if (_reader != null)
                {
                    _reader.Dispose();
                    _reader = null;
                }
            }

            _reader = new EventLogReader(query);
            return this;
        }

        public EventRecord ReadEvent()
        {
            try
            {
                // Errors are logged and reported as null.
                return _reader?.ReadEvent();
            }
            catch (Exception ex)
            {
                _log.Error("Failure during the collection of Events from Windows Event Log.").Debug(ex, nameof(ReadEvent));
                return null;
            }
        }

        public void Dispose()
        {
            // Repeat calls return early once the reader is gone.
            lock (_disposeSync)
            {
                if (_reader == null)
                {
                    return;
                }

                _reader.Dispose();
                _reader = null;
            }
        }
    }
}
