using System.Collections;

namespace Torritix.TechHub.Sdk.Common;

/// <summary>A sequence whose items are disposed together with it.</summary>
public class DisposableEnumerable<T> : IEnumerable<T>, IDisposable
{
    private readonly List<T> _items;

    public DisposableEnumerable(IEnumerable<T> items)
    {
        _items = items?.ToList() ?? new List<T>();
    }

    public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public void Dispose()
    {
        foreach (var item in _items.OfType<IDisposable>())
        {
            item.Dispose();
        }
        _items.Clear();
    }
}
