using System.Collections;
using System.Collections.Concurrent;

namespace Torritix.TechHub.Transmission
{
    /// <summary>
    /// A set that threads may change and read at once.
    /// </summary>
    internal class ConcurrentHashSet<T> : IEnumerable<T>
    {
        private readonly ConcurrentDictionary<T, byte> _items = new();

        public bool Add(T item) => _items.TryAdd(item, 0);

        public bool Remove(T item) => _items.TryRemove(item, out _);

        public IEnumerator<T> GetEnumerator() => _items.Keys.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
