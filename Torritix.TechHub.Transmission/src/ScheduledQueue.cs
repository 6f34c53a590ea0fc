using System.Collections;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.TechHub.Transmission
{
    /// <summary>
    /// Items kept in buckets by the time they are due. Once started, the monitor hands each due item to
    /// <see cref="QueueItemAvailable"/>, oldest bucket first, while the network check passes.
    /// </summary>
    internal interface IScheduledQueue<T> : IEnumerable<KeyValuePair<DateTimeOffset, List<T>>>
    {
        event Func<DateTimeOffset, T, Task> QueueItemAvailable;

        bool IsStarted { get; }

        void Enqueue(DateTimeOffset time, T item);

        /// <summary>
        /// The number of items in the queue.
        /// </summary>
        int Count();

        /// <summary>
        /// The number of items due at that time.
        /// </summary>
        int CountBucket(DateTimeOffset time);

        void RemoveWhere(Func<T, bool> predicate);

        /// <summary>
        /// Takes out the earliest item that matches, with its time.
        /// </summary>
        bool TryPopWhere(Func<T, bool> predicate, out (DateTimeOffset, T) record);

        void StartMonitor(TimeSpan interval, Func<Task<bool>> canProcess, ITimeManager timeManager);

        void Stop(CancellationToken ct);
    }

    internal class ScheduledQueue<T> : IScheduledQueue<T>
    {
        private readonly SortedDictionary<DateTimeOffset, List<T>> _buckets = new();
        private readonly object _sync = new();
        private CancellationTokenSource _monitorCts;
        private Task _monitor;

        public event Func<DateTimeOffset, T, Task> QueueItemAvailable;

        public bool IsStarted => _monitor is { IsCompleted: false };

        public void Enqueue(DateTimeOffset time, T item)
        {
            lock (_sync)
            {
                if (!_buckets.TryGetValue(time, out var bucket))
                {
                    _buckets[time] = bucket = new List<T>();
                }

                bucket.Add(item);
            }
        }

        public int Count()
        {
            lock (_sync)
            {
                return _buckets.Values.Sum(b => b.Count);
            }
        }

        public int CountBucket(DateTimeOffset time)
        {
            lock (_sync)
            {
                return _buckets.TryGetValue(time, out var bucket) ? bucket.Count : 0;
            }
        }

        public void RemoveWhere(Func<T, bool> predicate)
        {
            lock (_sync)
            {
                foreach (var (time, bucket) in _buckets.ToList())
                {
                    bucket.RemoveAll(i => predicate(i));
                    if (bucket.Count == 0)
                    {
                        _buckets.Remove(time);
                    }
                }
            }
        }

        public bool TryPopWhere(Func<T, bool> predicate, out (DateTimeOffset, T) record)
        {
            lock (_sync)
            {
                foreach (var (time, bucket) in _buckets)
                {
                    int index = bucket.FindIndex(i => predicate(i));
                    if (index >= 0)
                    {
                        record = (time, bucket[index]);
                        bucket.RemoveAt(index);
                        if (bucket.Count == 0)
                        {
                            _buckets.Remove(time);
                        }

                        return true;
                    }
                }
            }

            record = default;
            return false;
        }

        public void StartMonitor(TimeSpan interval, Func<Task<bool>> canProcess, ITimeManager timeManager)
        {
            Stop(CancellationToken.None);
            _monitorCts = new CancellationTokenSource();
            var ct = _monitorCts.Token;
            _monitor = Task.Run(async () =>
            {
                while (!ct.IsCancellationRequested)
                {
                    await ProcessDueItemsAsync(canProcess, timeManager, ct).ConfigureAwait(false);
                    await Task.Delay(interval, ct).ConfigureAwait(false);
                }
            }, ct);
        }

        public void Stop(CancellationToken ct)
        {
            _monitorCts?.Cancel();
            try
            {
                _monitor?.Wait(ct);
            }
            catch (AggregateException e) when (e.InnerExceptions.All(x => x is OperationCanceledException))
            {
            }

            _monitorCts?.Dispose();
            _monitorCts = null;
            _monitor = null;
        }

        /// <summary>
        /// Hands on every item due by now, one after the other; stops when the check fails.
        /// </summary>
        internal async Task ProcessDueItemsAsync(Func<Task<bool>> canProcess, ITimeManager timeManager, CancellationToken ct)
        {
            while (!ct.IsCancellationRequested && await canProcess().ConfigureAwait(false))
            {
                var now = timeManager.GetCurrentUtcTime();
                (DateTimeOffset, T) record;
                lock (_sync)
                {
                    if (_buckets.Count == 0 || _buckets.First().Key > now)
                    {
                        return;
                    }

                    TryPopWhere(_ => true, out record);
                }

                var handler = QueueItemAvailable;
                if (handler != null)
                {
                    await handler(record.Item1, record.Item2).ConfigureAwait(false);
                }
            }
        }

        public IEnumerator<KeyValuePair<DateTimeOffset, List<T>>> GetEnumerator()
        {
            lock (_sync)
            {
                return _buckets.Select(b => new KeyValuePair<DateTimeOffset, List<T>>(b.Key, b.Value.ToList())).ToList().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
